/*
 * Holds the characters that mark expressions, blocks and comments in template text, plus a
 * variable type-check flag. The defaults are '$', '{', '}' and '!', and type checking is on.
 */
namespace ComponentPro
{
    public sealed class TemplateEngineSettings
    {
        private char _beginEndExpressionChar;
        /// <summary>
        /// One- and two-character string forms of BeginEndExpressionChar, read inside the assembly.
        /// The constructor and the BeginEndExpressionChar setter keep them in step, so change the
        /// character only through the property.
        /// </summary>
        internal string _beginEndExpressionString;
        internal string _beginEndExpressionDoubleString;
        private char _beginChar;
        private char _endChar;
        private char _commentChar;
        private bool _variableTypeCheck = true;

        public TemplateEngineSettings()
        {
            _beginEndExpressionChar = '$';
            _beginEndExpressionString = "$";
            _beginEndExpressionDoubleString = "$$";
            _beginChar = '{';
            _endChar = '}';
            _commentChar = '!';
        }

        public char BeginEndExpressionChar
        {
            get { return _beginEndExpressionChar; }
            // Rebuilds both cached strings from the new character; for example, setting '#' yields
            // "#" and "##".
            set
            {
                _beginEndExpressionChar = value;
                _beginEndExpressionString = _beginEndExpressionChar.ToString();
                _beginEndExpressionDoubleString = _beginEndExpressionString + _beginEndExpressionString;
            }
        }

        public char BeginChar
        {
            get { return _beginChar; }
            set { _beginChar = value; }
        }

        public char EndChar
        {
            get { return _endChar; }
            set { _endChar = value; }
        }

        public char CommentChar
        {
            get { return _commentChar; }
            set { _commentChar = value; }
        }

        public bool VariableTypeCheck
        {
            get { return _variableTypeCheck; }
            set { _variableTypeCheck = value; }
        }
    }
}
