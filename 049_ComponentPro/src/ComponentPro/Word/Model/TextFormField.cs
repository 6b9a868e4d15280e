// Written from its callers (048/049's readers, writers and samples): no part holds it.
using System;

namespace ComponentPro.Word
{
    /// <summary>
    /// A text input form field: its kind (regular, number, date ...), default text, length and format; its
    /// result is the text range that follows its separator.
    /// </summary>
    public class TextFormField : FormField
    {
        private string defaultText = string.Empty;
        private string stringFormat = string.Empty;

        public TextFormField(WordDocument doc) : base(doc)
        {
            parentItemType = ParagraphItemType.TextFormField; // the type the unit's XML writes
        }

        public override NodeType NodeType
        {
            get { return NodeType.TextFormField; }
        }

        public override FormFieldType FormFieldType
        {
            get { return FormFieldType.TextInput; }
        }

        /// <summary>
        /// Gets or sets the kind of text the field takes.
        /// </summary>
        public TextFormFieldType Type { get; set; }

        /// <summary>
        /// Gets or sets the text the field shows before it is filled in.
        /// </summary>
        public string DefaultText
        {
            get { return defaultText; }
            set { defaultText = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets or sets the greatest length of the text (0: any).
        /// </summary>
        public int MaximumLength { get; set; }

        /// <summary>
        /// Gets or sets the format of the text (for a number or date, its picture; else Uppercase, Lowercase ...).
        /// </summary>
        public string StringFormat
        {
            get { return stringFormat; }
            set { stringFormat = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets the text range of the field's result (the range after its separator), or the field itself where
        /// it has none.
        /// </summary>
        public TextRange TextRange
        {
            get
            {
                for (INode node = NextSibling; node != null; node = node.NextSibling)
                {
                    FieldMark mark = node as FieldMark;
                    if (mark != null && mark.Type == FieldMarkType.FieldEnd)
                    {
                        break;
                    }
                    if (node is TextRange && !(node is WordField))
                    {
                        return (TextRange)node;
                    }
                }
                return this;
            }
        }
    }
}
