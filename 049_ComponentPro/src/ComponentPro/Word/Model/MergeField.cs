// Written from its callers (048/049's readers, writers and mail merge): no part holds it.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace ComponentPro.Word
{
    /// <summary>
    /// A MERGEFIELD: the name of the data field (after a prefix such as "Image:" or "TableStart:"), the text
    /// before and after the value, and the date and number formats of its switches.
    /// </summary>
    public partial class MergeField : WordField
    {
        private static readonly Regex switchRegex = new Regex("\\\\(?<switch>[bf@#mv])\\s*(?:\"(?<arg>[^\"]*)\"|(?<arg>[^\\s\\\\]+))?", RegexOptions.Compiled);

        private string fieldName = string.Empty;
        private string prefix = string.Empty;
        private string textBefore = string.Empty;
        private string textAfter = string.Empty;
        private string dateFormat = string.Empty;
        private string numberFormat = string.Empty;
        private readonly List<ParagraphItem> textItems = new List<ParagraphItem>();
        internal string m_UnknownMergeFieldSwitchs = string.Empty;

        public MergeField(WordDocument doc) : base(doc)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.MergeField; }
        }

        /// <summary>
        /// Gets or sets the name of the data field; a name "Prefix:Name" sets the prefix too.
        /// </summary>
        public string FieldName
        {
            get { return fieldName; }
            set
            {
                string name = value ?? string.Empty;
                int colon = name.IndexOf(':');
                if (colon > 0)
                {
                    prefix = name.Substring(0, colon);
                    name = name.Substring(colon + 1);
                }
                fieldName = name;
            }
        }

        /// <summary>
        /// Gets the prefix of the field's name ("Image", "TableStart", "TableEnd", "BeginGroup" ...), or empty.
        /// </summary>
        public string Prefix
        {
            get { return prefix; }
            internal set { prefix = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets or sets the text put before a non-empty value (switch \b).
        /// </summary>
        public string TextBefore
        {
            get { return textBefore; }
            set { textBefore = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets or sets the text put after a non-empty value (switch \f).
        /// </summary>
        public string TextAfter
        {
            get { return textAfter; }
            set { textAfter = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets or sets the format of a date value (switch \@).
        /// </summary>
        public string DateFormat
        {
            get { return dateFormat; }
            set { dateFormat = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets or sets the format of a number value (switch \#).
        /// </summary>
        public string NumberFormat
        {
            get { return numberFormat; }
            set { numberFormat = value ?? string.Empty; }
        }

        /// <summary>
        /// The items of the field's result, where the result is more than its text.
        /// </summary>
        internal List<ParagraphItem> TextItems
        {
            get { return textItems; }
        }

        /// <summary>
        /// Set when a merge gave the field its value: the flag the merge raises (c_EWW) under the DOCX writer's
        /// name.
        /// </summary>
        internal bool Updated
        {
            get { return c_EWW; }
            set { c_EWW = value; }
        }

        /// <summary>
        /// Reads the name and switches of the field's code ("MERGEFIELD Name \b "x" \@ "d"").
        /// </summary>
        protected internal override void ParseFieldCode(string fieldCode)
        {
            base.ParseFieldCode(fieldCode);
            string code = (fieldCode ?? string.Empty).Trim();
            if (code.StartsWith("MERGEFIELD", StringComparison.OrdinalIgnoreCase))
            {
                code = code.Substring("MERGEFIELD".Length).Trim();
            }
            string name;
            if (code.StartsWith("\""))
            {
                int end = code.IndexOf('"', 1);
                end = end < 0 ? code.Length : end;
                name = code.Substring(1, end - 1);
                code = end < code.Length ? code.Substring(end + 1) : string.Empty;
            }
            else
            {
                int end = code.IndexOfAny(new char[] { ' ', '\\' });
                end = end < 0 ? code.Length : end;
                name = code.Substring(0, end);
                code = code.Substring(end);
            }
            FieldName = name;
            StringBuilder unknown = new StringBuilder();
            foreach (Match match in switchRegex.Matches(code))
            {
                string arg = match.Groups["arg"].Value;
                switch (match.Groups["switch"].Value)
                {
                    case "b":
                        textBefore = arg;
                        break;
                    case "f":
                        textAfter = arg;
                        break;
                    case "@":
                        dateFormat = arg;
                        break;
                    case "#":
                        numberFormat = arg;
                        break;
                    default:
                        unknown.Append(' ').Append(match.Value);
                        break;
                }
            }
            m_UnknownMergeFieldSwitchs = unknown.ToString();
        }
    }
}
