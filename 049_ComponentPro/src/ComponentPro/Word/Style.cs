// Written from its callers in 048, 049 and 113 (no part holds it).
using System;

namespace ComponentPro.Word
{
    public interface IStyle
    {
        string Name { get; set; }

        StyleType StyleType { get; }

        IStyle Clone();
    }

    public abstract partial class Style : SerializableNode, IStyle
    {
        internal Style(WordDocument doc) : base(doc, null)
        {
        }

        public string Name { get; set; }

        public abstract StyleType StyleType { get; }

        public abstract IStyle Clone();
    }

    public partial class ParagraphStyle : Style
    {
        public ParagraphStyle(WordDocument doc) : base(doc)
        {
        }

        public override StyleType StyleType
        {
            get { return StyleType.ParagraphStyle; }
        }

        public override IStyle Clone()
        {
            return (IStyle)c_NV1();
        }
    }
}
