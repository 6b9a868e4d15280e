// Written from its callers (048/049): no part holds it.
using System;
using System.Text.RegularExpressions;

namespace ComponentPro.Word
{
    public class CheckBoxFormField : FormField
    {
        public CheckBoxFormField(WordDocument doc) : base(doc)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.CheckBox; }
        }
    }
}
