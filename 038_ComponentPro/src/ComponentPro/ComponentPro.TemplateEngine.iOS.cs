/*
 * Defines the template engine's data model: template classes with tables of abstract templates,
 * concrete templates and base classes, and templates with their elements, nested templates and
 * required parameters. It also holds the error type, whose messages carry a line and column, a
 * helper that decides truthiness and orders values, and the lexer that turns template source into
 * tokens. The lexer keeps its current mode on a stack. Text mode yields plain text and opening
 * markers; expression, tag and nested-tag modes yield operators, literals and identifiers; string
 * mode yields pieces of quoted strings. Each opening token pushes a mode, each closing token pops
 * one, and callers pull tokens one at a time through NextToken.
 */
namespace ComponentPro {
    /// <summary>
    /// Holds three name-keyed tables: abstract templates, concrete templates and base classes. The
    /// base classes are themselves TemplateClass instances, so a hierarchy can nest. The properties
    /// return the live dictionaries, not copies, so anything added through them changes this
    /// instance.
    /// </summary>
    public sealed class TemplateClass {
        private readonly System.Collections.Generic.Dictionary<string,ComponentPro.Template> abstractTemplates;
        private readonly System.Collections.Generic.Dictionary<string,ComponentPro.Template> templates;
        private readonly System.Collections.Generic.Dictionary<string,ComponentPro.TemplateClass> baseClasses;

        /// <summary>
        /// Starts with three empty tables, so with this constructor no property returns null.
        /// </summary>
        public TemplateClass() {
            abstractTemplates = new System.Collections.Generic.Dictionary<string,ComponentPro.Template>();
            templates = new System.Collections.Generic.Dictionary<string,ComponentPro.Template>();
            baseClasses = new System.Collections.Generic.Dictionary<string,ComponentPro.TemplateClass>();
        }

        /// <summary>
        /// Keeps the caller's dictionaries by reference without copying them, so later changes made
        /// by either side are seen by both. A null argument is stored as null.
        /// </summary>
        internal TemplateClass(System.Collections.Generic.Dictionary<string,ComponentPro.TemplateClass> baseClasses, System.Collections.Generic.Dictionary<string,ComponentPro.Template> abstractTemplates, System.Collections.Generic.Dictionary<string,ComponentPro.Template> templates) {
            this.baseClasses = baseClasses;
            this.abstractTemplates = abstractTemplates;
            this.templates = templates;
        }

    public System.Collections.Generic.Dictionary<string,ComponentPro.Template> AbstractTemplates {
            get {
                return abstractTemplates;
            }
        }

    public System.Collections.Generic.Dictionary<string,ComponentPro.Template> Templates {
            get {
                return templates;
            }
        }

    public System.Collections.Generic.Dictionary<string,ComponentPro.TemplateClass> BaseClasses {
            get {
                return baseClasses;
            }
        }
    }

    /// <summary>
    /// Describes one template: its name, its enclosing template, the elements it renders, the
    /// templates declared inside it and the parameter names it needs. An abstract template has only
    /// a name, a parent and required parameters, and its element list and nested table stay null.
    /// </summary>
    public sealed class Template {
        private readonly System.Collections.Generic.List<TemplateElement> elements;
        private readonly System.Collections.Generic.Dictionary<string,ComponentPro.Template> templates;
        /// <summary>
        /// The only field that can change after construction, through TemplateSourceDir; nothing in
        /// this class reads it.
        /// </summary>
        private string templateSourceDir;
        private readonly ComponentPro.Collections.TemplateEngine.UltimateStringCollection requiredParameters;
        private readonly string name;
        /// <summary>
        /// The enclosing template, or null for a template built with the public constructor.
        /// </summary>
        private readonly ComponentPro.Template parentTemplate;
        private readonly bool isAbstract;

        /// <summary>
        /// Yields a concrete template with no name and no parent, with empty collections; Abstract
        /// is false.
        /// </summary>
        public Template() {
            elements = new System.Collections.Generic.List<TemplateElement>();
            templates = new System.Collections.Generic.Dictionary<string,ComponentPro.Template>();
            requiredParameters = new ComponentPro.Collections.TemplateEngine.UltimateStringCollection();
        }

        /// <summary>
        /// Only this constructor sets isAbstract. It leaves elements and templates null, so code
        /// that reads Elements or Templates has to check Abstract first.
        /// </summary>
        internal Template(string name, ComponentPro.Template parentTemplate, ComponentPro.Collections.TemplateEngine.UltimateStringCollection requiredParameters) {
            this.name = name;
            this.parentTemplate = parentTemplate;
            this.requiredParameters = requiredParameters;
            isAbstract = true;
        }

        /// <summary>
        /// Builds a concrete template around the caller's collections, kept by reference;
        /// isAbstract keeps its default of false.
        /// </summary>
        internal Template(string name, ComponentPro.Template parentTemplate, System.Collections.Generic.List<TemplateElement> elements, System.Collections.Generic.Dictionary<string,ComponentPro.Template> templates, ComponentPro.Collections.TemplateEngine.UltimateStringCollection requiredParameters) {
            this.name = name;
            this.parentTemplate = parentTemplate;
            this.elements = elements;
            this.templates = templates;
            this.requiredParameters = requiredParameters;
        }

    public string Name {
            get {
                return name;
            }
        }

    public ComponentPro.Template ParentTemplate {
            get {
                return parentTemplate;
            }
        }

    public string TemplateSourceDir {
            get {
                return templateSourceDir;
            }
            set {
                templateSourceDir = value;
            }
        }

    public ComponentPro.Collections.TemplateEngine.UltimateStringCollection RequiredParameters {
            get {
                return requiredParameters;
            }
        }

        /// <summary>
        /// Delegates to the required-parameter collection, so the lookup follows that collection's
        /// Contains rules. It assumes the constructor received a collection.
        /// </summary>
        public bool IsParameterRequired(string name) {
            return requiredParameters.Contains(name);
        }

        /// <summary>
        /// Null for abstract templates; visible only inside the assembly.
        /// </summary>
        internal System.Collections.Generic.List<TemplateElement> Elements {
            get {
                return elements;
            }
        }

    public System.Collections.Generic.Dictionary<string,ComponentPro.Template> Templates {
            get {
                return templates;
            }
        }

    public bool Abstract {
            get {
                return isAbstract;
            }
        }
    }

    /// <summary>
    /// Carries a cache name and its data to event handlers. The name is fixed, while CacheData
    /// stays writable, so a handler can set the data on the same object that the code raising the
    /// event holds.
    /// </summary>
    public sealed class TemplateEngineCacheEventArgs : System.EventArgs {
        private readonly string cacheName;
        private object cacheData;

        internal TemplateEngineCacheEventArgs(string cacheName, object cacheData) {
            this.cacheData = cacheData;
            this.cacheName = cacheName;
        }

        /// <summary>
        /// CacheData stays null until someone sets it.
        /// </summary>
        internal TemplateEngineCacheEventArgs(string cacheName) {
            this.cacheName = cacheName;
        }

    public string CacheName {
            get {
                return cacheName;
            }
        }

    public object CacheData {
            get {
                return cacheData;
            }
            set {
                cacheData = value;
            }
        }
    }

    /// <summary>
    /// A template error that records where in the source it happened. The positional constructors
    /// build the message from the status and parameters through FormatMessage. The string
    /// constructors keep the message as given and leave position, line and column at zero and
    /// status at its enum default.
    /// </summary>
    public class TemplateEngineException : System.Exception {
        /// <summary>
        /// Unlike the location fields, the status can be changed after construction.
        /// </summary>
        private ComponentPro.TemplateEngineExceptionStatus status;
        private readonly int line;
        private readonly int column;
        /// <summary>
        /// Character offset into the source; it is stored but never shown in the message.
        /// </summary>
        private readonly int position;

    /// <summary>
    /// Reports a general failure at position, line and column zero, with an empty detail.
    /// </summary>
    public TemplateEngineException() : this(0, 0, 0, ComponentPro.TemplateEngineExceptionStatus.GeneralFailure, string.Empty) {
        }

    /// <summary>
    /// The message is fixed here, at construction, from the line, column, status and parameters.
    /// </summary>
    public TemplateEngineException(int position, int line, int column, ComponentPro.TemplateEngineExceptionStatus status, params object[] parameters) : base(FormatMessage(line, column, status, parameters)) {
            this.status = status;
            this.position = position;
            this.line = line;
            this.column = column;
        }

        public TemplateEngineException(string message) : base(message) {
        }

        public TemplateEngineException(string message, System.Exception innerException) : base(message, innerException) {
        }

    /// <summary>
    /// Same as the positional constructor above, with an inner exception attached. The argument
    /// order differs: the inner exception sits between column and status.
    /// </summary>
    public TemplateEngineException(int position, int line, int column, System.Exception innerException, ComponentPro.TemplateEngineExceptionStatus status, params object[] parameters) : base(FormatMessage(line, column, status, parameters), innerException) {
            this.position = position;
            this.column = column;
            this.line = line;
            this.status = status;
        }

        private static string FormatMessage(int line, int column, ComponentPro.TemplateEngineExceptionStatus status, params object[] parameters) {
            string message;
            // A format needs at least as many parameters as its highest placeholder index.
            // ParserExpectingAnotherToken uses {0} and {1}, and string.Format throws
            // FormatException when fewer are passed. Extra parameters are ignored, and formats
            // with no placeholder ignore all of them.
            switch (status) {
                case ComponentPro.TemplateEngineExceptionStatus.GeneralFailure :
                    message = string.Format((System.IFormatProvider) null, "Error at line: {0} - column: {1}, {2}.", (object) line, (object) column, (object) string.Format((System.IFormatProvider) null, "General failure. {0}.", parameters));
                    break;
                case ComponentPro.TemplateEngineExceptionStatus.ParserInvalidParsingMode :
                    message = string.Format((System.IFormatProvider) null, "Error at line: {0} - column: {1}, {2}.", (object) line, (object) column, (object) string.Format((System.IFormatProvider) null, "Invalid parsing mode: {0}.", parameters));
                    break;
                case ComponentPro.TemplateEngineExceptionStatus.ParserUnexpectedCharacter :
                    message = string.Format((System.IFormatProvider) null, "Error at line: {0} - column: {1}, {2}.", (object) line, (object) column, (object) string.Format((System.IFormatProvider) null, "Unexpected character '{0}' in expression.", parameters));
                    break;
                case ComponentPro.TemplateEngineExceptionStatus.ParserUnexpectedToken :
                    message = string.Format((System.IFormatProvider) null, "Error at line: {0} - column: {1}, {2}.", (object) line, (object) column, (object) string.Format((System.IFormatProvider) null, "Token '{0}' is not expected.", parameters));
                    break;
                case ComponentPro.TemplateEngineExceptionStatus.ParserExpectingAnotherToken :
                    message = string.Format((System.IFormatProvider) null, "Error at line: {0} - column: {1}, {2}.", (object) line, (object) column, (object) string.Format((System.IFormatProvider) null, "Token '{0}' is not expected, expecting: '{1}'.", parameters));
                    break;
                case ComponentPro.TemplateEngineExceptionStatus.ParserInvalidToken :
                    message = string.Format((System.IFormatProvider) null, "Error at line: {0} - column: {1}, {2}.", (object) line, (object) column, (object) string.Format((System.IFormatProvider) null, "The token is invalid: '{0}'.", parameters));
                    break;
                case ComponentPro.TemplateEngineExceptionStatus.TemplateInvalidOperator :
                    message = string.Format((System.IFormatProvider) null, "Error at line: {0} - column: {1}, {2}.", (object) line, (object) column, (object) string.Format((System.IFormatProvider) null, "Invalid operator '{0}'.", parameters));
                    break;
                case ComponentPro.TemplateEngineExceptionStatus.TemplateInvalidAssignment :
                    message = string.Format((System.IFormatProvider) null, "Error at line: {0} - column: {1}, {2}.", (object) line, (object) column, (object) string.Format((System.IFormatProvider) null, "Invalid assignment, left side must be a variable.", parameters));
                    break;
                case ComponentPro.TemplateEngineExceptionStatus.TemplateInvalidElseIfStatement :
                    message = string.Format((System.IFormatProvider) null, "Error at line: {0} - column: {1}, {2}.", (object) line, (object) column, (object) string.Format((System.IFormatProvider) null, "'elseif' must be placed inside 'if'.", parameters));
                    break;
                case ComponentPro.TemplateEngineExceptionStatus.TemplateInvalidElseStatement :
                    message = string.Format((System.IFormatProvider) null, "Error at line: {0} - column: {1}, {2}.", (object) line, (object) column, (object) string.Format((System.IFormatProvider) null, "'else' must be placed inside 'if'.", parameters));
                    break;
                case ComponentPro.TemplateEngineExceptionStatus.TemplateOperatorNotExpected :
                    message = string.Format((System.IFormatProvider) null, "Error at line: {0} - column: {1}, {2}.", (object) line, (object) column, (object) string.Format((System.IFormatProvider) null, "'{0}' is not expected, you must specify variable name that will be use to index.", parameters));
                    break;
                case ComponentPro.TemplateEngineExceptionStatus.TemplateInvalidForEachStatement :
                    message = string.Format((System.IFormatProvider) null, "Error at line: {0} - column: {1}, {2}.", (object) line, (object) column, (object) string.Format((System.IFormatProvider) null, "Invalid 'foreach' syntax. '{0}' is not expected.", parameters));
                    break;
                case ComponentPro.TemplateEngineExceptionStatus.TemplateInvalidDictionary :
                    message = string.Format((System.IFormatProvider) null, "Error at line: {0} - column: {1}, {2}.", (object) line, (object) column, (object) string.Format((System.IFormatProvider) null, "Invalid dictionary initialization, the number of parameters must be even.", parameters));
                    break;
                case ComponentPro.TemplateEngineExceptionStatus.TemplateInvalidForStatement :
                    message = string.Format((System.IFormatProvider) null, "Error at line: {0} - column: {1}, {2}.", (object) line, (object) column, (object) string.Format((System.IFormatProvider) null, "Invalid 'for' syntax. '{0}' is not expected.", parameters));
                    break;
                case ComponentPro.TemplateEngineExceptionStatus.TemplateUnexpectedToken :
                    message = string.Format((System.IFormatProvider) null, "Error at line: {0} - column: {1}, {2}.", (object) line, (object) column, (object) string.Format((System.IFormatProvider) null, "The token '{0}' is not expected.", parameters));
                    break;
                case ComponentPro.TemplateEngineExceptionStatus.TemplateUnexpectedEndOfFile :
                    message = string.Format((System.IFormatProvider) null, "Error at line: {0} - column: {1}, {2}.", (object) line, (object) column, (object) string.Format((System.IFormatProvider) null, "Unexpected end of file.", parameters));
                    break;
                case ComponentPro.TemplateEngineExceptionStatus.TemplateUnexpectedTokebInString :
                    message = string.Format((System.IFormatProvider) null, "Error at line: {0} - column: {1}, {2}.", (object) line, (object) column, (object) string.Format((System.IFormatProvider) null, "Unexpected token '{0}' in string.", parameters));
                    break;
                case ComponentPro.TemplateEngineExceptionStatus.PropertyRestricted :
                    message = string.Format((System.IFormatProvider) null, "Error at line: {0} - column: {1}, {2}.", (object) line, (object) column, (object) string.Format((System.IFormatProvider) null, "Property '{0}' is restricted.", parameters));
                    break;
                case ComponentPro.TemplateEngineExceptionStatus.MethodRestricted :
                    message = string.Format((System.IFormatProvider) null, "Error at line: {0} - column: {1}, {2}.", (object) line, (object) column, (object) string.Format((System.IFormatProvider) null, "Method '{0}' is restricted.", parameters));
                    break;
                case ComponentPro.TemplateEngineExceptionStatus.BaseClassNotFound :
                    message = string.Format((System.IFormatProvider) null, "Error at line: {0} - column: {1}, {2}.", (object) line, (object) column, (object) string.Format((System.IFormatProvider) null, "Template base class '{0}' not found.", parameters));
                    break;
                case ComponentPro.TemplateEngineExceptionStatus.TemplateClassDoesNotImplementInheritedAbstractTemplate :
                    message = string.Format((System.IFormatProvider) null, "Error at line: {0} - column: {1}, {2}.", (object) line, (object) column, (object) string.Format((System.IFormatProvider) null, "Template class '{0}' does not implement inherited abstract template '{1}'.", parameters));
                    break;
                // An unknown status gets no location prefix, and the enum's numeric value is shown
                // instead of a name.
                default :
                    message = string.Format((System.IFormatProvider) null, "Unrecognized Exception Status ('{0}').", (object) (int) status);
                    break;
            }
            // Only one character is removed. A GeneralFailure parameter "x." ends up as "General
            // failure. x..", because the parameter's own period stays.
            return message.EndsWith("..") ? message.Substring(0, message.Length - 1) : message;
        }

    /// <summary>
    /// Setting Status later does not rebuild Message, which the base constructor fixed at
    /// construction.
    /// </summary>
    public ComponentPro.TemplateEngineExceptionStatus Status {
            get {
                return status;
            }
            set {
                status = value;
            }
        }

    public int Line {
            get {
                return line;
            }
        }

    public int Column {
            get {
                return column;
            }
        }

    public int Position {
            get {
                return position;
            }
        }

        /// <summary>
        /// Replaces Exception.ToString, so the result has no type name, no inner exception and no
        /// stack trace. For the string constructors, the line and column shown are zero.
        /// </summary>
        public override string ToString() {
            return string.Format((System.IFormatProvider) null, "Error at line: {0} - column: {1}, {2}.", (object) line, (object) column, (object) base.Message);
        }
    }
}

/// <summary>
/// Decides whether a value counts as true, and orders two values.
/// </summary>
internal static class ValueHelper {
    /// <summary>
    /// A number counts as true when it is non-zero, a string when it is non-empty, and null counts
    /// as false. Types not tested here, such as decimal, sbyte or any other object, are true
    /// whenever they are non-null, so a boxed decimal zero is true. A float or double NaN is
    /// unequal to zero and therefore true.
    /// </summary>
    public static bool ToBoolean(object value) {
        if (value is bool) {
            return (bool) value;
        } else if (value is int) {
            return (int) value != 0;
        } else if (value is char) {
            return (char) value != 0;
        } else if (value is byte) {
            return (byte) value != 0;
        } else if (value is long) {
            return (long) value != 0L;
        } else if (value is short) {
            return (short) value != 0;
        } else if (value is uint) {
            return (uint) value != 0U;
        } else if (value is ulong) {
            return (ulong) value != 0UL;
        } else if (value is ushort) {
            return (ushort) value != 0;
        } else if (value is float) {
            return (float) value != 0f;
        } else if (value is double) {
            return (double) value != 0d;
        } else if (value is string) {
            return !string.IsNullOrEmpty((string) value);
        }
        return value != null;
    }

    /// <summary>
    /// Uses only the left value's IComparable. A null or non-comparable left value gives -1,
    /// whatever the right value is. Built-in types do not widen: comparing a boxed int with a boxed
    /// long makes Int32.CompareTo throw ArgumentException.
    /// </summary>
    public static int Compare(object left, object right) {
        System.IComparable comparable = left as System.IComparable;
        if (comparable != null) {
            return comparable.CompareTo(right);
        }
        return -1;
    }
}

/// <summary>
/// Turns template source into tokens on demand. Position and column advance together in ReadChar,
/// while line breaks are counted by the callers through NewLine. MarkTokenStart records where the
/// next token begins, and CreateToken(kind) cuts the token's text from that point. The current mode
/// decides which reader runs, and PushMode and PopMode change the mode as opening and closing
/// tokens are read.
/// </summary>
internal class TemplateLexer {
    /// <summary>
    /// PeekChar returns this past the end of the content, so a real NUL character in the source
    /// reads as the end of input.
    /// </summary>
    private const char NullChar = (char) 0;
    private readonly string content;
    private int currentLine;
    private int currentColumn;
    private int contentLength;
    private int currentPos;
    private readonly ComponentPro.TemplateEngineSettings settings;
    /// <summary>
    /// Offset, line and column where the token being read begins. MarkTokenStart sets them, and
    /// CreateToken(kind) uses them for both the text and the position.
    /// </summary>
    private int tokenStart;
    private int tokenLine;
    private int tokenColumn;
    private ParseMode mode;
    /// <summary>
    /// Holds the modes to return to; its top is what PopMode restores.
    /// </summary>
    private System.Collections.Generic.Stack<ParseMode> modeStack;

    protected string Content {
        get {
            return content;
        }
    }

    public int CurrentLine {
        get {
            return currentLine;
        }
    }

    public int CurrentColumn {
        get {
            return currentColumn;
        }
    }

    protected int CurrentPos {
        get {
            return currentPos;
        }
    }

    internal ComponentPro.TemplateEngineSettings Settings {
        get {
            return settings;
        }
    }

    /// <summary>
    /// Snapshots the position, line, column, mode and token start, so a caller can look ahead and
    /// then rewind. The mode stack is not part of the snapshot, so rewinding across tokens that
    /// pushed or popped a mode leaves the stack as it is now.
    /// </summary>
    protected void SaveState(out LexerState state) {
        state = default(LexerState);
        state.Column = currentColumn;
        state.Line = currentLine;
        state.Position = currentPos;
        state.Mode = mode;
        state.TokenStart = tokenStart;
        state.TokenLine = tokenLine;
        state.TokenColumn = tokenColumn;
    }

    protected void RestoreState(LexerState state) {
        currentColumn = state.Column;
        currentLine = state.Line;
        currentPos = state.Position;
        mode = state.Mode;
        tokenStart = state.TokenStart;
        tokenLine = state.TokenLine;
        tokenColumn = state.TokenColumn;
    }

    /// <summary>
    /// Initialize reads content.Length at once, so null content throws NullReferenceException here.
    /// </summary>
    public TemplateLexer(ComponentPro.TemplateEngineSettings settings, string content) {
        this.settings = settings;
        this.content = content;
        Initialize();
    }

    private void Initialize() {
        contentLength = content.Length;
        currentPos = tokenStart = 0;
        tokenLine = currentLine = 1;
        tokenColumn = currentColumn = 1;
        modeStack = new System.Collections.Generic.Stack<ParseMode>();
        mode = ParseMode.Text;
        modeStack.Push(mode);
    }

    /// <summary>
    /// Looks ahead by offset without moving. Any index at or past the end yields NullChar, which
    /// every reader treats as the end of input.
    /// </summary>
    private char PeekChar(int offset) {
        if (currentPos + offset >= contentLength) {
            return NullChar;
        }
        return content[currentPos + offset];
    }

    /// <summary>
    /// Advances one character without a bounds check and never counts lines, even when the
    /// character is a line break.
    /// </summary>
    private char ReadChar() {
        char ch = content[currentPos++];
        currentColumn++;
        return ch;
    }

    /// <summary>
    /// Skips count characters without reading them. It does not check bounds or count lines, so
    /// callers peek at those characters first.
    /// </summary>
    private void ReadChar(int count) {
        while (count-- > 0) {
            currentPos++;
            currentColumn++;
        }
    }

    /// <summary>
    /// Called after a line break has been consumed, so the next character is column 1 of the next
    /// line.
    /// </summary>
    private void NewLine() {
        currentLine++;
        currentColumn = 1;
    }

    /// <summary>
    /// Cuts the text from the marked start to the current position and stamps the token with the
    /// marked start. String text turns each doubled quote into a single quote. String text and
    /// plain text both have the source line break replaced by the configured one. Nothing else is
    /// replaced, so a doubled expression character stays doubled.
    /// </summary>
    private Token CreateToken(TokenKind kind) {
        string text = content.Substring(tokenStart, currentPos - tokenStart);
        if (kind == TokenKind.StringText) {
            text = text.Replace("\"\"", "\"").Replace(settings.SourceNewLine, settings.NewLine);
        } else if (kind == TokenKind.Text) {
            text = text.Replace(settings.SourceNewLine, settings.NewLine);
        }
        return new Token(tokenStart, tokenLine, tokenColumn, kind, text);
    }

    /// <summary>
    /// Used when the token text differs from the source span. It stamps the current position, line
    /// and column, which lie after the token rather than at its start.
    /// </summary>
    private Token CreateToken(TokenKind kind, string text) {
        return new Token(currentPos, currentLine, currentColumn, kind, text);
    }

    /// <summary>
    /// Consumes spaces, tabs and line breaks. Each \n, each \r\n pair and each lone \r counts as
    /// one line.
    /// </summary>
    private void SkipWhitespace() {
        while (true) {
            char ch = PeekChar(0);
            switch (ch) {
                case '\t' :
                case ' ' :
                    {
                        ReadChar();
                        continue;
                    }
                case '\n' :
                    {
                        ReadChar();
                        NewLine();
                        continue;
                    }
                case '\r' :
                    {
                        ReadChar();
                        if (PeekChar(0) == '\n') {
                            ReadChar();
                        }
                        NewLine();
                        continue;
                    }
                default :
                    {
                        break;
                    }
            }
            break;
        }
    }

    private void MarkTokenStart() {
        tokenColumn = currentColumn;
        tokenLine = currentLine;
        tokenStart = currentPos;
    }

    /// <summary>
    /// A getter with side effects: each read consumes one token. Reading it twice, even from a
    /// debugger watch, skips a token. The default branch runs only if mode holds a value outside
    /// the five listed.
    /// </summary>
    protected Token NextToken {
        get {
            switch (mode) {
                case ParseMode.InlineExpression :
                case ParseMode.Tag :
                case ParseMode.NestedTag :
                    {
                        return ReadExpressionToken();
                    }
                case ParseMode.Text :
                    {
                        return ReadTextToken();
                    }
                case ParseMode.String :
                    {
                        return ReadStringToken();
                    }
                default :
                    {
                        throw new ComponentPro.TemplateEngineException(currentPos, currentLine, currentColumn, ComponentPro.TemplateEngineExceptionStatus.ParserInvalidParsingMode, mode.ToString());
                    }
            }
        }
    }

    private void PushMode(ParseMode newMode) {
        modeStack.Push(mode);
        mode = newMode;
    }

    /// <summary>
    /// Stack.Pop throws InvalidOperationException once the stack is empty.
    /// </summary>
    private void PopMode() {
        mode = modeStack.Pop();
    }

    /// <summary>
    /// Reads one token inside an expression, a tag or a nested tag. Whitespace and comments are
    /// skipped inside the loop, and every other path returns a token or throws. The checks for the
    /// expression character, BeginChar and EndChar run before the operator switch, so a setting
    /// that equals an operator character keeps its meaning from the settings.
    /// </summary>
    private Token ReadExpressionToken() {
        MarkTokenStart();
        while (true) {
            char ch = PeekChar(0);
            // Closes the expression in any of the three modes and returns to the mode that was
            // active before it opened.
            if (ch == settings.BeginEndExpressionChar) {
                ReadChar();
                PopMode();
                return CreateToken(TokenKind.ExpressionEnd);
            }
            if (ch == settings.BeginChar) {
                // A comment inside an expression is skipped without producing a token. The scan
                // looks one character ahead, so the opening comment character can also close the
                // comment when the end character follows it directly. Line breaks inside count as
                // lines.
                if (PeekChar(1) == settings.CommentChar) {
                    while (true) {
                        ch = PeekChar(1);
                        char skipped = PeekChar(0);
                        if (ch == settings.CommentChar && PeekChar(2) == settings.EndChar) {
                            ReadChar();
                            // Counts a line for \n, and for \r only when no \n follows it, so a
                            // \r\n pair counts once.
                            if (skipped == '\n' || (skipped == '\r' && ch != '\n')) {
                                NewLine();
                            }
                            break;
                        }
                        // Reaching the end of the content inside a comment is an error that names
                        // the expected closing pair.
                        if (ch == NullChar) {
                            throw new ComponentPro.TemplateEngineException(currentPos, currentLine, currentColumn, ComponentPro.TemplateEngineExceptionStatus.ParserExpectingAnotherToken, "EndOfContent", string.Concat(settings.CommentChar.ToString(), settings.EndChar.ToString(), " (EndComment)"));
                        }
                        ReadChar();
                        if (skipped == '\n' || (skipped == '\r' && ch != '\n')) {
                            NewLine();
                        }
                    }
                    // At the break, the closing comment character and the end character are next.
                    ReadChar(2);
                    MarkTokenStart();
                    continue;
                }
                // A BeginChar that does not start a comment opens a nested tag; a later EndChar
                // pops back out of it.
                ReadChar();
                PushMode(ParseMode.NestedTag);
                return CreateToken(TokenKind.TagStart);
            }
            // On its own, EndChar only closes a nested tag. In Tag or InlineExpression mode it is
            // an error; tags opened from text close through the two-character StatementEnd or
            // TagSelfClose forms.
            if (ch == settings.EndChar) {
                if (mode == ParseMode.NestedTag) {
                    ReadChar();
                    PopMode();
                    return CreateToken(TokenKind.TagEnd);
                }
                throw new ComponentPro.TemplateEngineException(currentPos, currentLine, currentColumn, ComponentPro.TemplateEngineExceptionStatus.ParserUnexpectedCharacter, ch);
            }
            switch (ch) {
                case '"' :
                    {
                        ReadChar();
                        PushMode(ParseMode.String);
                        return CreateToken(TokenKind.StringStart);
                    }
                // A character literal is either one plain character between quotes, or a backslash
                // escape whose letter must be x or u, followed by hex digits and a closing quote.
                case '\'' :
                    {
                        if (PeekChar(1) == '\\') {
                            char escaped = PeekChar(2);
                            ReadChar(3);
                            // Column of the escape letter, used to place the errors about it.
                            int escapeColumn = currentColumn - 1;
                            int valueStart = currentPos;
                            // Collects the hex digits up to the next quote; line breaks in between
                            // are not counted.
                            while (currentPos < contentLength && content[currentPos] != '\'') {
                                ReadChar();
                            }
                            if (currentPos == contentLength) {
                                throw new ComponentPro.TemplateEngineException(currentPos, currentLine, currentColumn, ComponentPro.TemplateEngineExceptionStatus.TemplateUnexpectedEndOfFile);
                            }
                            ReadChar();
                            // Leaves out the closing quote. For '\x41' the value is "41", which
                            // parses to 65 and becomes the character with that code.
                            string value = content.Substring(valueStart, (currentPos - valueStart) - 1);
                            if (escaped == 'x' || escaped == 'u') {
                                try {
                                    uint code = System.Convert.ToUInt32(value, 16);
                                    // Codes above 65535 do not fit one UTF-16 char. This throw
                                    // sits inside the try, so the catch below wraps it, and
                                    // callers see ParserInvalidToken with this first exception as
                                    // the inner exception.
                                    if (code > 65535) {
                                        throw new ComponentPro.TemplateEngineException(currentPos, currentLine, escapeColumn + 1, ComponentPro.TemplateEngineExceptionStatus.ParserInvalidToken, value);
                                    }
                                    escaped = (char) code;
                                }
                                catch (System.Exception ex) {
                                    // Any parse failure, such as a digit outside 0-9 and A-F,
                                    // becomes ParserInvalidToken at the column after the escape
                                    // letter.
                                    throw new ComponentPro.TemplateEngineException(currentPos, currentLine, escapeColumn + 1, ex, ComponentPro.TemplateEngineExceptionStatus.ParserInvalidToken, value);
                                }
                            } else {
                                // Any other escape letter, such as n in '\n', is rejected after
                                // the whole literal has been read.
                                throw new ComponentPro.TemplateEngineException(currentPos, currentLine, escapeColumn, ComponentPro.TemplateEngineExceptionStatus.TemplateUnexpectedToken, escaped);
                            }
                            // The token text is the decoded character, and its position lies after
                            // the closing quote.
                            return CreateToken(TokenKind.Char, escaped.ToString());
                        }
                        // Plain literal: skips the opening quote and the character, then moves the
                        // token start back one, so the text is exactly that character. The line
                        // and column still point at the opening quote, so 'a' gives Char "a".
                        ReadChar(2);
                        tokenStart = currentPos - 1;
                        Token token = CreateToken(TokenKind.Char);
                        // The token is built before the closing quote is checked. 'ab' fails here
                        // on b, and ''' yields a single-quote character.
                        if ((ch = ReadChar()) != '\'') {
                            throw new ComponentPro.TemplateEngineException(currentPos, currentLine, currentColumn - 1, ComponentPro.TemplateEngineExceptionStatus.ParserUnexpectedCharacter, ch);
                        }
                        return token;
                    }
                // Nothing is consumed and the mode is not popped, so every later call also returns
                // EndOfFile.
                case (char) 0 :
                    {
                        return CreateToken(TokenKind.EndOfFile);
                    }
                case ',' :
                    {
                        ReadChar();
                        return CreateToken(TokenKind.Comma);
                    }
                case '.' :
                    {
                        ReadChar();
                        return CreateToken(TokenKind.Dot);
                    }
                case '[' :
                    {
                        ReadChar();
                        return CreateToken(TokenKind.OpenBracket);
                    }
                case ']' :
                    {
                        ReadChar();
                        return CreateToken(TokenKind.CloseBracket);
                    }
                // Two-character operators are matched before their one-character prefix by peeking
                // ahead; the cases below follow the same pattern.
                case '=' :
                    {
                        if (PeekChar(1) == '=') {
                            ReadChar(2);
                            return CreateToken(TokenKind.Equal);
                        }
                        ReadChar();
                        return CreateToken(TokenKind.Assign);
                    }
                case '(' :
                    {
                        ReadChar();
                        return CreateToken(TokenKind.OpenParenthesis);
                    }
                case ')' :
                    {
                        ReadChar();
                        return CreateToken(TokenKind.CloseParenthesis);
                    }
                case '+' :
                    {
                        char next;
                        if ((next = PeekChar(1)) == '=') {
                            ReadChar(2);
                            return CreateToken(TokenKind.AddAssign);
                        } else if (next == '+') {
                            ReadChar(2);
                            return CreateToken(TokenKind.Increment);
                        }
                        ReadChar();
                        return CreateToken(TokenKind.Plus);
                    }
                case '-' :
                    {
                        char next;
                        if ((next = PeekChar(1)) == '=') {
                            ReadChar(2);
                            return CreateToken(TokenKind.SubtractAssign);
                        } else if (next == '-') {
                            ReadChar(2);
                            return CreateToken(TokenKind.Decrement);
                        }
                        ReadChar();
                        return CreateToken(TokenKind.Minus);
                    }
                case '*' :
                    {
                        if (PeekChar(1) == '=') {
                            ReadChar(2);
                            return CreateToken(TokenKind.MultiplyAssign);
                        }
                        ReadChar();
                        return CreateToken(TokenKind.Multiply);
                    }
                // A slash directly before EndChar closes the tag as self-closing and pops
                // whichever mode is current.
                case '/' :
                    {
                        char next;
                        if ((next = PeekChar(1)) == settings.EndChar) {
                            ReadChar(2);
                            PopMode();
                            return CreateToken(TokenKind.TagSelfClose);
                        } else if (next == '=') {
                            ReadChar(2);
                            return CreateToken(TokenKind.DivideAssign);
                        }
                        ReadChar();
                        return CreateToken(TokenKind.Divide);
                    }
                // A percent sign directly before EndChar ends a statement. Like the self-close, it
                // pops without checking the mode.
                case '%' :
                    {
                        char next;
                        if ((next = PeekChar(1)) == settings.EndChar) {
                            ReadChar(2);
                            PopMode();
                            return CreateToken(TokenKind.StatementEnd);
                        } else if (next == '=') {
                            ReadChar(2);
                            return CreateToken(TokenKind.ModuloAssign);
                        }
                        ReadChar();
                        return CreateToken(TokenKind.Modulo);
                    }
                case '#' :
                    {
                        ReadChar();
                        return CreateToken(TokenKind.Hash);
                    }
                case '!' :
                    {
                        if (PeekChar(1) == '=') {
                            ReadChar(2);
                            return CreateToken(TokenKind.NotEqual);
                        }
                        ReadChar();
                        return CreateToken(TokenKind.Not);
                    }
                case '~' :
                    {
                        ReadChar();
                        return CreateToken(TokenKind.BitwiseNot);
                    }
                case '|' :
                    {
                        char next;
                        if ((next = PeekChar(1)) == '|') {
                            ReadChar(2);
                            return CreateToken(TokenKind.LogicalOr);
                        } else if (next == '=') {
                            ReadChar(2);
                            return CreateToken(TokenKind.OrAssign);
                        }
                        ReadChar();
                        return CreateToken(TokenKind.BitwiseOr);
                    }
                // Three-character forms are tested before two-character ones, so >>= is taken
                // before >> or >=.
                case '>' :
                    {
                        char next;
                        if ((next = PeekChar(1)) == '=') {
                            ReadChar(2);
                            return CreateToken(TokenKind.GreaterOrEqual);
                        } else if (next == '>') {
                            if (PeekChar(2) == '=') {
                                ReadChar(3);
                                return CreateToken(TokenKind.ShiftRightAssign);
                            }
                            ReadChar(2);
                            return CreateToken(TokenKind.ShiftRight);
                        }
                        ReadChar();
                        return CreateToken(TokenKind.Greater);
                    }
                case '<' :
                    {
                        char next;
                        if ((next = PeekChar(1)) == '=') {
                            ReadChar(2);
                            return CreateToken(TokenKind.LessOrEqual);
                        } else if (next == '<') {
                            if (PeekChar(2) == '=') {
                                ReadChar(3);
                                return CreateToken(TokenKind.ShiftLeftAssign);
                            }
                            ReadChar(2);
                            return CreateToken(TokenKind.ShiftLeft);
                        }
                        ReadChar();
                        return CreateToken(TokenKind.Less);
                    }
                case '&' :
                    {
                        char next;
                        if ((next = PeekChar(1)) == '&') {
                            ReadChar(2);
                            return CreateToken(TokenKind.LogicalAnd);
                        } else if (next == '=') {
                            ReadChar(2);
                            return CreateToken(TokenKind.AndAssign);
                        }
                        ReadChar();
                        return CreateToken(TokenKind.BitwiseAnd);
                    }
                case '^' :
                    {
                        if (PeekChar(1) == '=') {
                            ReadChar(2);
                            return CreateToken(TokenKind.XorAssign);
                        }
                        ReadChar();
                        return CreateToken(TokenKind.BitwiseXor);
                    }
                case '?' :
                    {
                        ReadChar();
                        return CreateToken(TokenKind.Question);
                    }
                case ':' :
                    {
                        if (PeekChar(1) == ':') {
                            ReadChar(2);
                            return CreateToken(TokenKind.DoubleColon);
                        }
                        ReadChar();
                        return CreateToken(TokenKind.Colon);
                    }
                case ';' :
                    {
                        ReadChar();
                        return CreateToken(TokenKind.Semicolon);
                    }
                // Whitespace between tokens is skipped with line counting, and the token start
                // moves past it so it is not part of the next token's text.
                case '\t' :
                case '\n' :
                case '\r' :
                case ' ' :
                    {
                        SkipWhitespace();
                        MarkTokenStart();
                        continue;
                    }
                default :
                    {
                        break;
                    }
            }
            // Numbers start with a digit; a leading minus is read as a separate Minus token.
            if (ch <= '9' && ch >= '0') {
                return ReadNumber();
            }
            // Identifiers start with an ASCII letter or an underscore; any other character,
            // non-ASCII letters included, is an error.
            if (ch <= 'Z' && ch >= 'A' || ch <= 'z' && ch >= 'a' || ch == '_') {
                return ReadIdentifier();
            }
            throw new ComponentPro.TemplateEngineException(currentPos, currentLine, currentColumn, ComponentPro.TemplateEngineExceptionStatus.ParserUnexpectedCharacter, ch);
        }
    }

    /// <summary>
    /// Reads inside a double-quoted string and returns a run of text, an ExpressionStart for an
    /// embedded expression, or the closing StringEnd. When a closing quote or an expression
    /// character is reached after text has been read, the text is returned first and the marker is
    /// left unconsumed for the next call.
    /// </summary>
    private Token ReadStringToken() {
        MarkTokenStart();
        while (true) {
            char ch = PeekChar(0);
            if (ch == settings.BeginEndExpressionChar) {
                // A doubled expression character is literal text. Both characters stay in the
                // token text, because CreateToken only collapses doubled quotes.
                if (PeekChar(1) == settings.BeginEndExpressionChar) {
                    ReadChar(2);
                } else {
                    if (tokenStart != currentPos) {
                        break;
                    }
                    ReadChar();
                    PushMode(ParseMode.InlineExpression);
                    return CreateToken(TokenKind.ExpressionStart);
                }
            } else {
                switch (ch) {
                    // End of content inside a string gives no StringEnd, and any text read so far
                    // becomes the text of the EndOfFile token.
                    case (char) 0 :
                        {
                            return CreateToken(TokenKind.EndOfFile);
                        }
                    case '\n' :
                    case '\r' :
                        {
                            // SkipWhitespace consumes the line break only so that lines are
                            // counted. The break and any spaces or tabs after it still fall inside
                            // the token's span.
                            SkipWhitespace();
                            break;
                        }
                    case '"' :
                        {
                            // A doubled quote is an escaped quote that stays in the text;
                            // CreateToken later turns it into one quote.
                            if (PeekChar(1) == '"') {
                                ReadChar(2);
                            } else {
                                if (tokenStart != currentPos) {
                                    return CreateToken(TokenKind.StringText);
                                }
                                ReadChar();
                                PopMode();
                                return CreateToken(TokenKind.StringEnd);
                            }
                            break;
                        }
                    default :
                        {
                            ReadChar();
                            break;
                        }
                }
            }
        }
        return CreateToken(TokenKind.StringText);
    }

    /// <summary>
    /// Reads literal template text up to the next expression character, statement start (BeginChar
    /// then %), directive start (BeginChar then $) or end of content. A marker met after text has
    /// been read stops the loop without being consumed, so the text token comes first and the
    /// marker is read on the next call. Text around a comment is joined into one token.
    /// </summary>
    private Token ReadTextToken() {
        MarkTokenStart();
        // Holds the text that came before a skipped comment. While it is empty, a marker right
        // after a leading comment is returned directly.
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        while (true) {
            char ch = PeekChar(0);
            if (ch == settings.BeginEndExpressionChar) {
                // A doubled expression character is consumed as text and both characters stay in
                // the token.
                if (PeekChar(1) == settings.BeginEndExpressionChar) {
                    ReadChar(2);
                    continue;
                }
                if (tokenStart != currentPos || text.Length > 0) {
                    break;
                }
                ReadChar();
                PushMode(ParseMode.InlineExpression);
                return CreateToken(TokenKind.ExpressionStart);
            }
            // The percent sign and dollar sign after BeginChar are fixed characters, not settings.
            if (ch == settings.BeginChar) {
                char next;
                if ((next = PeekChar(1)) == '%') {
                    if (tokenStart != currentPos || text.Length > 0) {
                        break;
                    }
                    ReadChar(2);
                    PushMode(ParseMode.Tag);
                    return CreateToken(TokenKind.StatementStart);
                } else if (next == '$') {
                    if (currentPos != tokenStart || text.Length > 0) {
                        break;
                    }
                    ReadChar(2);
                    PushMode(ParseMode.Tag);
                    return CreateToken(TokenKind.DirectiveStart);
                } else if (next == settings.CommentChar) {
                    // Saves the text before the comment, because the MarkTokenStart after the
                    // comment moves the token start past it.
                    text.Append(content.Substring(tokenStart, currentPos - tokenStart));
                    while (true) {
                        next = PeekChar(1);
                        char skipped = PeekChar(0);
                        if (next == settings.CommentChar && PeekChar(2) == settings.EndChar) {
                            ReadChar();
                            // Same line counting as for expression comments: \n counts, and \r
                            // counts only when no \n follows it.
                            if (skipped == '\n' || (skipped == '\r' && next != '\n')) {
                                NewLine();
                            }
                            break;
                        }
                        if (next == NullChar) {
                            throw new ComponentPro.TemplateEngineException(currentPos, currentLine, currentColumn, ComponentPro.TemplateEngineExceptionStatus.ParserExpectingAnotherToken, "EndOfContent", string.Concat(settings.CommentChar.ToString(), settings.EndChar.ToString(), " (EndComment)"));
                        }
                        ReadChar();
                        if (skipped == '\n' || (skipped == '\r' && next != '\n')) {
                            NewLine();
                        }
                    }
                    // At the break, the closing pair is next.
                    ReadChar(2);
                    MarkTokenStart();
                    continue;
                }
                // A BeginChar that is not followed by %, $ or the comment character is ordinary
                // text.
                ReadChar();
            } else if (ch == NullChar) {
                // If nothing has been read, the result is EndOfFile. With text pending, the text
                // is returned and the next call gives EndOfFile.
                if (tokenStart == currentPos && text.Length == 0) {
                    return CreateToken(TokenKind.EndOfFile);
                }
                break;
            } else if (ch == '\n' || ch == '\r') {
                // Line breaks go through SkipWhitespace so that lines are counted; the whitespace
                // stays in the text span.
                SkipWhitespace();
            } else {
                ReadChar();
            }
        }
        // When a comment was skipped, the text is built from the buffer plus the remaining span,
        // with the same replacement. This overload takes the current position.
        if (text.Length > 0) {
            text.Append(content.Substring(tokenStart, currentPos - tokenStart));
            return CreateToken(TokenKind.Text, text.ToString().Replace(settings.SourceNewLine, settings.NewLine));
        }
        return CreateToken(TokenKind.Text);
    }

    /// <summary>
    /// After the first character, which the caller has already checked, reads ASCII letters, digits
    /// and underscores.
    /// </summary>
    private Token ReadIdentifier() {
        MarkTokenStart();
        ReadChar();
        while (true) {
            char ch = PeekChar(0);
            if (ch <= '9' && ch >= '0' || (ch <= 'Z' && ch >= 'A' || (ch <= 'z' && ch >= 'a' || ch == '_'))) {
                ReadChar();
                continue;
            }
            break;
        }
        return CreateToken(TokenKind.Identifier);
    }

    /// <summary>
    /// numberKind tracks the literal's type: 0 for an integer, 3 for a long after L, 2 for a double
    /// after a decimal point or d, and 1 for a float after f. suffixLength is the number of
    /// trailing characters dropped from a double's text: 1 for a d suffix, 0 for a plain decimal
    /// point.
    /// </summary>
    private Token ReadNumber() {
        MarkTokenStart();
        ReadChar();
        int numberKind = 0;
        int start = tokenStart;
        int suffixLength = 1;
        while (true) {
            char ch = PeekChar(0);
            if (ch >= '0' && ch <= '9') {
                ReadChar();
                continue;
            }
            if ((ch == 'L' || ch == 'l') && numberKind == 0) {
                numberKind = 3;
                ReadChar();
                continue;
            }
            // A second point ends the number, so 1.2.3 gives Double "1.2" and then a Dot token. A
            // point followed by a letter is still taken as the decimal point, so 1.x gives Double
            // "1." and then an identifier.
            if (ch == '.' && numberKind == 0) {
                suffixLength = 0;
                numberKind = 2;
                ReadChar();
                continue;
            }
            // f is accepted after digits or after a decimal point and makes a float. After f, no
            // further point or suffix letter is taken.
            if ((ch == 'f' || ch == 'F') && (numberKind == 2 || numberKind == 0)) {
                numberKind = 1;
                ReadChar();
                continue;
            }
            if ((ch == 'd' || ch == 'D') && (numberKind == 2 || numberKind == 0)) {
                numberKind = 2;
                ReadChar();
                if (suffixLength == 0) {
                    suffixLength = 1;
                }
                continue;
            }
            break;
        }
        // Examples: 12 gives Integer "12"; 12L gives Long "12"; 1.5f and 2f give Float "1.5" and
        // "2"; 2d gives Double "2"; 1.5 and 1.5d give Double "1.5". Only the Integer token keeps
        // its start position. The others pass their own text, so they are stamped after the
        // literal.
        switch (numberKind) {
            case 3 :
                {
                    return CreateToken(TokenKind.Long, content.Substring(start, (currentPos - start) - 1));
                }
            case 0 :
                {
                    return CreateToken(TokenKind.Integer);
                }
            case 1 :
                {
                    return CreateToken(TokenKind.Float, content.Substring(start, (currentPos - start) - 1));
                }
            default :
                {
                    return CreateToken(TokenKind.Double, content.Substring(start, (currentPos - start) - suffixLength));
                }
        }
    }
}
