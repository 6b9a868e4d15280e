using System;

namespace ComponentPro.Word
{
    /// <summary>
    /// Represents an control field placeholder.
    /// </summary>
    public class ControlField : WordField
    {
        int storageLocation_ = 0;

        /// <summary>
        /// Gets the node type, that is NodeType.ControlField.
        /// </summary>
        public override NodeType NodeType
        {
            get { return NodeType.ControlField; }
        }

        internal int c_W1W
        {
            get { return storageLocation_; }
            set { storageLocation_ = value; }
        }


        internal ControlField(WordDocument doc):
            base(doc)
        {
            parentItemType = ParagraphItemType.ControlField;
        }


        internal override object c_NV1()
        {
            ControlField c = (ControlField)base.c_NV1();
            return c;
        }

        internal override void c_WNW(WordDocument doc, OwnerHolder owner)
        {
            base.c_WNW(doc, owner);
            // Only a document with no array yet gets one, so an array it already holds is never
            // replaced.
            if (doc.ObjectPool == null)
            {
                // The document gets its own copy, so writes to it do not change c_U7Q.ObjectPool.
                doc.ObjectPool = new byte[c_U7Q.ObjectPool.Length];
                c_U7Q.ObjectPool.CopyTo(doc.ObjectPool, 0);
            }
        }
    }
}
