/*
 * Pairs a compiled regular expression with the bounce category, type, flag and signature part it
 * assigns, and keeps error-message format strings that each take one {0} argument.
 */
using System;
using ComponentPro;
using System.Text.RegularExpressions;

namespace ComponentPro.Net.Mail
{
    class SignatureRule
    {
        public Regex Pattern;
        public BounceCategory Category;
        public BounceType Type;
        public bool Flag;
        public BounceSignaturePart Part;
        public bool Enabled;

        public SignatureRule(string pattern, BounceCategory category, BounceType type, bool flag, BounceSignaturePart part)
        {
            // Compiled mode makes construction slower but repeated matching faster; an invalid
            // pattern throws ArgumentException here.
            Pattern = new Regex(pattern, RegexOptions.Compiled);
            this.Category = category;
            this.Type = type;
            this.Flag = flag;
            this.Part = part;
            // Each new rule starts enabled.
            this.Enabled = true;
        }
    }

    static class ErrorMessages
    {
        public const string CategoryCodeNotFound = "Bounce Category Code '{0}' not found.";

        public const string TypeCodeNotFound = "Bounce Type Code '{0}' not found.";

        public const string ParameterEmpty = "Parameter '{0}' cannot be empty.";
    }
}
