/*
 * Holds the characters and options a template engine reads: an expression marker, begin, end and
 * comment characters, and a variable type-check flag. BeginEndExpressionChar also keeps a
 * one-character string and a doubled string in step, so internal code can use them without
 * rebuilding them. The other properties are plain fields. The TypeConverter and DefaultValue
 * attributes let a designer property grid expand the object and show its defaults.
 */
using System.ComponentModel;

namespace ComponentPro
{
    /// <summary>
    /// Represents the properties of a template engine.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class TemplateEngineSettings
    {
        char beginEndExpressionChar;
        /// <summary>
        /// Two copies of the marker, for example "$$" for '$'; the BeginEndExpressionChar setter
        /// keeps it consistent with the character.
        /// </summary>
        internal string beginEndExpressionCharDouble;
        internal string beginEndExpressionString;
        char beginChar;
        char endChar;
        char commentChar;
        /// <summary>
        /// Starts as true, in line with the DefaultValue(true) attribute on VariableTypeCheck.
        /// </summary>
        bool variableTypeCheck = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateEngineSettings"/> class.
        /// </summary>
        public TemplateEngineSettings()
        {
            // The constructor assigns all three forms of the marker directly instead of going
            // through the setter, so these three values must agree with each other.
            beginEndExpressionChar = '$';
            beginEndExpressionString = "$";
            beginEndExpressionCharDouble = "$$";
            beginChar = '{';
            endChar = '}';
            commentChar = '!';                    
        }

        /// <summary>
        /// Represents the start and end expression character. Default value is '$'.
        /// </summary>
        [Description("Represents the start and end expression character. Default value is '$'.")]
        [DefaultValue('$')]
        public char BeginEndExpressionChar
        {
            get { return beginEndExpressionChar; }
            set
            {
                beginEndExpressionChar = value;
                // Rebuilding both derived strings here keeps them matched to the character:
                // setting '#' gives "#" and "##".
                beginEndExpressionString = beginEndExpressionChar.ToString();
                beginEndExpressionCharDouble = beginEndExpressionString + beginEndExpressionString;
            }
        }

        /// <summary>
        /// Represents the Begin character. Default value is '{'.
        /// </summary>
        [DefaultValue('{')]
        [Description("Represents the Begin character. Default value is '{'.")]
        public char BeginChar
        {
            get { return beginChar; }
            set { beginChar = value; }
        }

        /// <summary>
        /// Represents the End character. Default value is '}'.
        /// </summary>
        [DefaultValue('}')]
        [Description("Represents the End character. Default value is '}'.")]
        public char EndChar
        {
            get { return endChar; }
            set { endChar = value; }
        }

        /// <summary>
        /// Represents the comment character. Default value is '!'.
        /// </summary>
        [DefaultValue('!')]
        [Description("Represents the comment character. Default value is '!'.")]
        public char CommentChar
        {
            get { return commentChar; }
            set { commentChar = value; }
        }

        /// <summary>
        /// Indicates whether variable type will be checked.
        /// </summary>
        [Description("Indicates whether variable type will be checked.")]
        [DefaultValue(true)]
        public bool VariableTypeCheck
        {
            get { return variableTypeCheck; }
            set { variableTypeCheck = value; }
        }
    }
}
