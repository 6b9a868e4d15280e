/*
 * Classifies one piece of an IF field as either literal text with its quotes removed, or a
 * MERGEFIELD reference whose field name is captured.
 */
using System.Text.RegularExpressions;

namespace ComponentPro.Word
{
    internal class IfFieldPart
    {
        private bool isMergeField;
        private string mergeFieldName;
        private string text;
        private Regex mergeFieldRegex;

        internal string MergeFieldName
        {
            get { return mergeFieldName; }
        }

        internal string Text
        {
            get { return text; }
            set { text = value; }
        }

        internal bool IsMergeField
        {
            get { return isMergeField; }
        }

        private Regex MergeFieldRegex
        {
            get
            {
                if (mergeFieldRegex == null)
                {
                    mergeFieldRegex = new Regex("MERGEFIELD\\s+\"?([^\"]+)\"");
                }
                return mergeFieldRegex;
            }
        }

        internal IfFieldPart(string code)
        {
            // Null code leaves Text null and IsMergeField false.
            if (code == null) return;
            if (code.IndexOf("MERGEFIELD") == -1)
            {
                // One piece means no quotes, so the trimmed code is used; three means one quoted
                // pair, so  "yes" gives yes; other counts give empty text.
                string[] pFields = code.Split(new char[] { '\"' });
                if (pFields.Length == 1)
                    text = code.Trim();
                else
                    if (pFields.Length == 3)
                        text = pFields[1];
                    else
                        text = string.Empty;

                return;
            }
            // MERGEFIELD "City" yields City; without a closing quote there is no match, so the
            // part stays neither text nor merge field.
            Match msMatch = MergeFieldRegex.Match(code);
            if (msMatch.Success)
            {
                mergeFieldName = msMatch.Groups[1].Value;
                isMergeField = true;
            }
        }
    }
}
