// Written from its callers (048/049's readers, writers and layout): no part holds it.
using System;

namespace ComponentPro.Word
{
    /// <summary>
    /// The separator or end of a field in a paragraph (the field itself stands for its start).
    /// </summary>
    public class FieldMark : ParagraphItem
    {
        private FieldMarkType type;

        public FieldMark(WordDocument doc) : this(doc, FieldMarkType.FieldEnd)
        {
        }

        public FieldMark(WordDocument doc, FieldMarkType type) : base(doc)
        {
            this.type = type;
        }

        /// <summary>
        /// Creates a mark of the same type as another one.
        /// </summary>
        internal FieldMark(FieldMark mark, WordDocument doc) : this(doc, mark != null ? mark.Type : FieldMarkType.FieldEnd)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.FieldMark; }
        }

        /// <summary>
        /// Gets or sets whether the mark is a field's separator or end.
        /// </summary>
        public FieldMarkType Type
        {
            get { return type; }
            set { type = value; }
        }

        // In the unit's XML: an item of its own type, with whether it is a separator or an end.
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.WriteAttribute("type", ParagraphItemType.FieldMark);
            writer.WriteAttribute("FieldMarkType", type);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            type = (FieldMarkType)reader.ReadEnum("FieldMarkType", typeof(FieldMarkType));
        }
    }
}
