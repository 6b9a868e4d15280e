// Written from its callers (048/049's readers, writers and layout): no part holds it.
using System;

namespace ComponentPro.Word
{
    /// <summary>
    /// A check box form field.
    /// </summary>
    public class CheckBoxFormField : FormField
    {
        public CheckBoxFormField(WordDocument doc) : base(doc)
        {
            CheckBoxSize = 10;
        }

        public override NodeType NodeType
        {
            get { return NodeType.CheckBox; }
        }

        public override FormFieldType FormFieldType
        {
            get { return FormFieldType.CheckBox; }
        }

        /// <summary>
        /// Gets or sets whether the box is checked.
        /// </summary>
        public bool Checked { get; set; }

        /// <summary>
        /// Gets or sets whether the box is checked before it is filled in.
        /// </summary>
        public bool DefaultCheckBoxValue { get; set; }

        /// <summary>
        /// Gets or sets whether the box takes the size of its text or a size of its own.
        /// </summary>
        public CheckBoxSizeType SizeType { get; set; }

        /// <summary>
        /// Gets or sets the size of the box (points), where SizeType is Exactly.
        /// </summary>
        public int CheckBoxSize { get; set; }
    }
}
