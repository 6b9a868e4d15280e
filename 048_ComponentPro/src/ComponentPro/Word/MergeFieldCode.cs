/*
 * Parses a Word field code. Text that contains MERGEFIELD becomes a merge field and the name is
 * taken by regex. Any other text is kept as plain text taken from between double quotes.
 */
using System;
using System.Text.RegularExpressions;

namespace ComponentPro.Word
{
    internal class MergeFieldCode
    {
        #region field
        private bool m_isMergeField = false;
        private string m_fieldName = null;
        private string m_text = null;
        #endregion

        #region Property
        internal string FieldName
        {
            get { return m_fieldName; }
        }
        internal string Text
        {
            get { return m_text; }
            set { m_text = value; }
        }
        internal bool IsMergeField
        {
            get { return m_isMergeField; }
        }
        #endregion

        #region Function
        System.Text.RegularExpressions.Regex m_regex = null;
        System.Text.RegularExpressions.Regex FieldRegex
        {
            get
            {
                // Captures the text after MERGEFIELD and whitespace, up to a closing double quote.
                // For example, MERGEFIELD "First Name" gives First Name.
                if ( m_regex == null )
                    m_regex = new Regex( "MERGEFIELD\\s+\"?([^\"]+)\"" );
                return m_regex;
            }
        }

        internal MergeFieldCode(string fieldCode)
        {
            if (fieldCode == null)
                return;
            // Without MERGEFIELD, the code is split on double quotes. One piece (no quote) keeps
            // the trimmed whole, three pieces ("abc") keep the middle abc, and any other count
            // gives an empty string.
            if (fieldCode.IndexOf("MERGEFIELD") == -1)
            {
                char[] chars = new char[] { '\"' };
                string[] Values = fieldCode.Split(chars);
                if (Values.Length == 1)
                    m_text = fieldCode.Trim();
                else if (Values.Length == 3)
                    m_text = Values[1];
                else
                    m_text = string.Empty;
            }
            else
            {
                Match match = FieldRegex.Match(fieldCode);
                // The first capture group becomes FieldName and the code is marked as a merge
                // field.
                if (match.Groups.Count > 1)
                {
                    m_fieldName = match.Groups[1].Value;
                    m_isMergeField = true;
                }
            }
        } 
        #endregion
    }
}
