// Written from its callers (048/049): no part holds it.
using System;
using System.Text.RegularExpressions;

namespace ComponentPro.Word
{
    public class FieldMark : ParagraphItem
    {
        public FieldMark(WordDocument doc) : base(doc)
        {
        }

        public FieldMark(WordDocument doc, FieldMarkType type) : base(doc)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.FieldMark; }
        }
    }
}
