/*
 * Holds one bounce-matching rule: a regular expression plus the category, type, flag and message
 * parts it covers, and every new rule starts enabled.
 */
using System;
using System.ComponentModel;

namespace ComponentPro.Net.Mail
{
    class BounceSignature
    {
        public System.Text.RegularExpressions.Regex Pattern;
        public BounceCategory Category;
        public BounceType Type;
        public bool Flag;
        /// <summary>
        /// Flags value, so one rule can cover several parts, e.g. Subject | Body = 3.
        /// </summary>
        public BounceSignaturePart Parts;
        public bool Enabled;

        public BounceSignature(string pattern, BounceCategory category, BounceType type, 
            bool flag, BounceSignaturePart parts)
        {
            // With ExplicitCapture only named groups capture. An invalid pattern throws
            // ArgumentException here, when the rule is built.
            Pattern = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.ExplicitCapture);
            Category = category;
            Type = type;
            Flag = flag;
            Parts = parts;
            Enabled = true;
        }
    }
}
