// Written from its callers (048/049): no part holds it.
using System;
using System.Text.RegularExpressions;

namespace ComponentPro.Word
{
    public class DropDownFormField : FormField
    {
        public DropDownFormField(WordDocument doc) : base(doc)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.DropDownFormField; }
        }
    }
}
