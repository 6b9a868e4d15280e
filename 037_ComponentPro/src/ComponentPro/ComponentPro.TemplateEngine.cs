/*
 * Defines the syntax-tree node types for a template language, a tokenizer that cuts template text
 * into tokens, and helpers that turn runtime values into booleans or compare them. The tokenizer
 * keeps a stack of lexer states: NextToken reads in the current state, opening delimiters push a
 * new state, and closing ones pop back. This lets plain text, tags, inline expressions and string
 * literals nest inside one another. Tokens and tree nodes both carry an offset, line and column,
 * so later errors can point into the source. TemplateClass groups templates, abstract templates
 * and base classes in name-keyed dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ComponentPro;

namespace ComponentPro
{
    /// <summary>
    /// Holds three name-keyed dictionaries and hands them out directly through its properties.
    /// Callers therefore add and remove entries on the live dictionaries, not on copies.
    /// </summary>
    public sealed class TemplateClass
    {
        private readonly System.Collections.Generic.Dictionary<string, Template> abstractTemplates;
        private readonly System.Collections.Generic.Dictionary<string, Template> templates;
        private readonly System.Collections.Generic.Dictionary<string, TemplateClass> baseClasses;

        /// <summary>
        /// Starts with three empty dictionaries. Entries are added later through the properties.
        /// </summary>
        public TemplateClass()
        {
            abstractTemplates = new System.Collections.Generic.Dictionary<string, Template>();
            templates = new System.Collections.Generic.Dictionary<string, Template>();
            baseClasses = new System.Collections.Generic.Dictionary<string, TemplateClass>();
        }

        /// <summary>
        /// Keeps the dictionary references it is given. The caller and this object share the same
        /// instances, so a change made through either one is seen by both.
        /// </summary>
        internal TemplateClass(System.Collections.Generic.Dictionary<string, TemplateClass> baseClasses, System.Collections.Generic.Dictionary<string, Template> abstractTemplates, System.Collections.Generic.Dictionary<string, Template> templates)
        {
            this.baseClasses = baseClasses;
            this.abstractTemplates = abstractTemplates;
            this.templates = templates;
        }

        public System.Collections.Generic.Dictionary<string, Template> AbstractTemplates
        {
            get
            {
                return abstractTemplates;
            }
        }

        public System.Collections.Generic.Dictionary<string, Template> Templates
        {
            get
            {
                return templates;
            }
        }

        public System.Collections.Generic.Dictionary<string, TemplateClass> BaseClasses
        {
            get
            {
                return baseClasses;
            }
        }
    }
}

/// <summary>
/// Base of every tree node. It records the character offset, line and column where the node began,
/// plus an ElementType that consumers can switch on before casting to a subclass.
/// </summary>
internal class Element
{
    private readonly int position;
    private readonly int line;
    private readonly int column;
    private readonly ElementType type;

    public Element(int position, int line, int column, ElementType type)
    {
        this.position = position;
        this.line = line;
        this.column = column;
        this.type = type;
    }

    public int Position
    {
        get
        {
            return position;
        }
    }

    public int Line
    {
        get
        {
            return line;
        }
    }

    public int Column
    {
        get
        {
            return column;
        }
    }

    public ElementType Type
    {
        get
        {
            return type;
        }
    }
}

/// <summary>
/// Fixes the element type to Expression and adds an ExpressionKind. Code that walks the tree can
/// then tell expression subclasses apart without type tests.
/// </summary>
internal class Expression : Element
{
    private readonly ExpressionKind expressionType;

    public Expression(int position, int line, int column, ExpressionKind expressionType)
        : base(position, line, column, ElementType.Expression)
    {
        this.expressionType = expressionType;
    }

    public ExpressionKind ExpressionType
    {
        get
        {
            return expressionType;
        }
    }
}

/// <summary>
/// Ordered child expressions filled one at a time through Add. It has the same shape as
/// ArrayExpression and differs only in the kind it reports.
/// </summary>
internal sealed class ListExpression : Expression
{
    private readonly List<Expression> exps;

    public ListExpression(int position, int line, int column)
        : base(position, line, column, ExpressionKind.List)
    {
        // Created empty, so Exps is never null even when no child is added.
        exps = new List<Expression>();
    }

    public void Add(Expression expression)
    {
        exps.Add(expression);
    }

    /// <summary>
    /// Returns the live list, so callers can also change it directly.
    /// </summary>
    public List<Expression> Exps
    {
        get
        {
            return exps;
        }
    }
}

/// <summary>
/// A character literal node. Its value has already been decoded from the token, escapes included.
/// </summary>
internal sealed class CharExpression : Expression
{
    private readonly char character;

    public CharExpression(int position, int line, int column, char character)
        : base(position, line, column, ExpressionKind.Char)
    {
        this.character = character;
    }

    public char Character
    {
        get
        {
            return character;
        }
    }
}

/// <summary>
/// Ordered element expressions for an array literal, appended in source order through Add.
/// </summary>
internal sealed class ArrayExpression : Expression
{
    private readonly List<Expression> exps;

    public ArrayExpression(int position, int line, int column)
        : base(position, line, column, ExpressionKind.Array)
    {
        exps = new List<Expression>();
    }

    public void Add(Expression expression)
    {
        exps.Add(expression);
    }

    public List<Expression> Exps
    {
        get
        {
            return exps;
        }
    }
}

/// <summary>
/// Wraps one inner expression, so the grouping written in the source stays visible in the tree.
/// </summary>
internal sealed class ParenthesizedExpression : Expression
{
    private readonly Expression exp;

    public ParenthesizedExpression(int position, int line, int column, Expression exp)
        : base(position, line, column, ExpressionKind.Parenthesized)
    {
        this.exp = exp;
    }

    public Expression Exp
    {
        get
        {
            return exp;
        }
    }
}

/// <summary>
/// Wraps one expression with the Statement kind, marking it as a standalone statement rather than a
/// value.
/// </summary>
internal sealed class StatementExpression : Expression
{
    private readonly Expression exp;

    public StatementExpression(int position, int line, int column, Expression exp)
        : base(position, line, column, ExpressionKind.Statement)
    {
        this.exp = exp;
    }

    public Expression Exp
    {
        get
        {
            return exp;
        }
    }
}

/// <summary>
/// Not sealed, because CastExpression reuses its operand and operator slots.
/// </summary>
internal class UnaryExpression : Expression
{
    private readonly Expression exp;
    private readonly UnaryOperator unaryOperator;

    public UnaryExpression(int position, int line, int column, UnaryOperator unaryOperator, Expression exp)
        : base(position, line, column, ExpressionKind.Unary)
    {
        this.exp = exp;
        this.unaryOperator = unaryOperator;
    }

    public Expression Exp
    {
        get
        {
            return exp;
        }
    }

    public UnaryOperator Operator
    {
        get
        {
            return unaryOperator;
        }
    }
}

/// <summary>
/// A cast is stored as a unary expression with operator Cast. The target type is held as its own
/// expression beside the operand.
/// </summary>
internal sealed class CastExpression : UnaryExpression
{
    private readonly Expression expType;

    public CastExpression(int position, int line, int column, Expression expType, Expression exp)
        : base(position, line, column, UnaryOperator.Cast, exp)
    {
        this.expType = expType;
    }

    public Expression ExpType
    {
        get
        {
            return expType;
        }
    }
}

/// <summary>
/// A named tag with child elements. The children list starts empty and is filled after construction
/// through InnerElements.
/// </summary>
internal class TagElement : Element
{
    private readonly string name;
    private readonly List<Element> innerElements;

    public TagElement(int position, int line, int column, ElementType type, string name)
        : base(position, line, column, type)
    {
        this.name = name;
        innerElements = new List<Element>();
    }

    public string Name
    {
        get
        {
            return name;
        }
    }

    public List<Element> InnerElements
    {
        get
        {
            return innerElements;
        }
    }
}

/// <summary>
/// An include tag. The file name is held as an expression, not fixed text.
/// </summary>
internal sealed class IncludeElement : TagElement
{
    private readonly Expression fileNameExp;

    public IncludeElement(int position, int line, int column, string name, Expression fileNameExp)
        : base(position, line, column, ElementType.Include, name)
    {
        this.fileNameExp = fileNameExp;
    }

    public Expression FileNameExp
    {
        get
        {
            return fileNameExp;
        }
    }
}

internal sealed class BuiltInTypeExpression : Expression
{
    private readonly BuiltInTypeCode builtInType;

    /// <summary>
    /// Maps a type keyword to a BuiltInTypeCode by testing each name in turn, ignoring case, so
    /// "INT" and "Int" both give Int. A name matching none of the twelve listed leaves the field at
    /// the enum's default value. The comparison uses the current culture, so the result follows the
    /// culture of the running thread.
    /// </summary>
    public BuiltInTypeExpression(int position, int line, int column, string typeName)
        : base(position, line, column, ExpressionKind.TypeName)
    {
        if (string.Compare(typeName, "float", StringComparison.CurrentCultureIgnoreCase) == 0)
        {
            builtInType = BuiltInTypeCode.Float;
        }
        else
        {
            if (string.Compare(typeName, "string", StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                builtInType = BuiltInTypeCode.String;
            }
            else
            {
                if (string.Compare(typeName, "double", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    builtInType = BuiltInTypeCode.Double;
                }
                else
                {
                    if (string.Compare(typeName, "int", StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        builtInType = BuiltInTypeCode.Int;
                    }
                    else
                    {
                        if (string.Compare(typeName, "byte", StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            builtInType = BuiltInTypeCode.Byte;
                        }
                        else
                        {
                            if (string.Compare(typeName, "sbyte", StringComparison.CurrentCultureIgnoreCase) == 0)
                            {
                                builtInType = BuiltInTypeCode.SByte;
                            }
                            else
                            {
                                if (string.Compare(typeName, "char", StringComparison.CurrentCultureIgnoreCase) == 0)
                                {
                                    builtInType = BuiltInTypeCode.Char;
                                }
                                else
                                {
                                    if (string.Compare(typeName, "bool", StringComparison.CurrentCultureIgnoreCase) == 0)
                                    {
                                        builtInType = BuiltInTypeCode.Bool;
                                    }
                                    else
                                    {
                                        if (string.Compare(typeName, "long", StringComparison.CurrentCultureIgnoreCase) == 0)
                                        {
                                            builtInType = BuiltInTypeCode.Long;
                                        }
                                        else
                                        {
                                            if (string.Compare(typeName, "short", StringComparison.CurrentCultureIgnoreCase) == 0)
                                            {
                                                builtInType = BuiltInTypeCode.Short;
                                            }
                                            else
                                            {
                                                if (string.Compare(typeName, "uint", StringComparison.CurrentCultureIgnoreCase) == 0)
                                                {
                                                    builtInType = BuiltInTypeCode.UInt;
                                                }
                                                else
                                                {
                                                    if (string.Compare(typeName, "ulong", StringComparison.CurrentCultureIgnoreCase) == 0)
                                                    {
                                                        builtInType = BuiltInTypeCode.ULong;
                                                    }
                                                    else
                                                    {
                                                        if (string.Compare(typeName, "ushort", StringComparison.CurrentCultureIgnoreCase) == 0)
                                                        {
                                                            builtInType = BuiltInTypeCode.UShort;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds whatever the constructor chose, including the default when no name matched.
    /// </summary>
    public BuiltInTypeCode BuiltInType
    {
        get
        {
            return builtInType;
        }
    }
}

/// <summary>
/// Shared value rules for conditions and ordering comparisons.
/// </summary>
internal static class ValueHelper
{
    /// <summary>
    /// Truthiness rules: a bool is taken as it is, each listed numeric type is true when nonzero, a
    /// char is true unless it is '\0', and a string is true unless null or empty. Any other type,
    /// sbyte and decimal among them, reaches the last rule, where every non-null value is true. A
    /// float or double NaN is true, because NaN != 0 holds.
    /// </summary>
    public static bool ToBoolean(object value)
    {
        if (value is bool)
        {
            return (bool)value;
        }

        if (value is int)
        {
            return (int)value != 0;
        }

        if (value is char)
        {
            return (char)value != '\0';
        }

        if (value is byte)
        {
            return (byte)value != 0;
        }

        if (value is long)
        {
            return (long)value != 0;
        }

        if (value is short)
        {
            return (short)value != 0;
        }

        if (value is uint)
        {
            return (uint)value != 0;
        }

        if (value is ulong)
        {
            return (ulong)value != 0;
        }

        if (value is ushort)
        {
            return (ushort)value != 0;
        }

        if (value is float)
        {
            return (float)value != 0;
        }

        if (value is double)
        {
            return (double)value != 0;
        }

        // Reached only by non-numeric, non-bool values, so the as-cast separates strings from
        // other objects.
        string text;

        if ((text = value as string) != null)
        {
            return !string.IsNullOrEmpty(text);
        }

        return value != null;
    }

    /// <summary>
    /// Ordering goes through the left value's IComparable only, and the right value is passed
    /// unconverted. For example, comparing an int with a long makes Int32.CompareTo throw
    /// ArgumentException. A left value that is not comparable, null included, gives -1 and so ranks
    /// below anything.
    /// </summary>
    public static int Compare(object left, object right)
    {
        IComparable comparable = left as IComparable;

        if (comparable != null)
        {
            return comparable.CompareTo(right);
        }

        return -1;
    }
}

/// <summary>
/// A hand-written scanner over a single string. Each read of NextToken returns one token according
/// to the current LexerState. Position, line and column advance together through ReadChar, Skip and
/// NewLine.
/// </summary>
internal class Tokenizer
{
    private const char EndOfContentChar = '\0';
    private readonly string content;
    private int currentLine;
    private int currentColumn;
    /// <summary>
    /// Cached content length, set once in Initialize.
    /// </summary>
    private int length;
    /// <summary>
    /// Index of the next character to read. Every reader advances it and none ever moves it back.
    /// </summary>
    private int position;
    private readonly TemplateEngineSettings settings;
    /// <summary>
    /// Offset, line and column where the current token began. MarkTokenStart sets them, and
    /// CreateToken(TokenType) slices the token text from tokenStart to position.
    /// </summary>
    private int tokenStart;
    private int tokenLine;
    private int tokenColumn;
    /// <summary>
    /// The state that NextToken dispatches on. The stack holds the states to return to when a
    /// closing delimiter pops.
    /// </summary>
    private LexerState state;
    private Stack<LexerState> stateStack;

    protected string Content
    {
        get
        {
            return content;
        }
    }

    public int CurrentLine
    {
        get
        {
            return currentLine;
        }
    }

    public int CurrentColumn
    {
        get
        {
            return currentColumn;
        }
    }

    protected int CurrentPos
    {
        get
        {
            return position;
        }
    }

    internal TemplateEngineSettings Settings
    {
        get
        {
            return settings;
        }
    }

    /// <summary>
    /// Captures position, counters, current state and token start so that a subclass can read ahead
    /// and rewind with RestoreState. The state stack is not saved. A restore therefore only lines
    /// up if the tokens read since the save left the stack as it was.
    /// </summary>
    protected void SaveState(out TokenizerState saved)
    {
        saved = new TokenizerState();
        saved.Column = currentColumn;
        saved.Line = currentLine;
        saved.Position = position;
        saved.State = state;
        saved.TokenStart = tokenStart;
        saved.TokenLine = tokenLine;
        saved.TokenColumn = tokenColumn;
    }

    protected void RestoreState(TokenizerState saved)
    {
        currentColumn = saved.Column;
        currentLine = saved.Line;
        position = saved.Position;
        state = saved.State;
        tokenStart = saved.TokenStart;
        tokenLine = saved.TokenLine;
        tokenColumn = saved.TokenColumn;
    }

    /// <summary>
    /// Lexing starts at once from the beginning of the content, in Text state.
    /// </summary>
    public Tokenizer(TemplateEngineSettings settings, string content)
    {
        this.settings = settings;
        this.content = content;
        Initialize();
    }

    /// <summary>
    /// Lines and columns count from 1. Text is pushed as well as made current, so a spare Text
    /// entry sits at the bottom of the stack. Balanced pushes and pops therefore always return to
    /// Text.
    /// </summary>
    private void Initialize()
    {
        length = content.Length;
        position = tokenStart = 0;
        tokenLine = currentLine = 1;
        tokenColumn = currentColumn = 1;
        stateStack = new Stack<LexerState>();
        state = LexerState.Text;
        stateStack.Push(state);
    }

    /// <summary>
    /// Any offset past the end gives '\0', so every reader treats '\0' as end of content. A real
    /// '\0' inside the content looks the same.
    /// </summary>
    private char Peek(int offset)
    {
        if (position + offset >= length)
        {
            return '\0';
        }

        return content[position + offset];
    }

    /// <summary>
    /// Does no bounds check, so callers peek first. It moves the column but never the line; line
    /// breaks are counted through NewLine.
    /// </summary>
    private char ReadChar()
    {
        char current = content[position++];
        currentColumn++;
        return current;
    }

    /// <summary>
    /// Advances over characters already checked by Peek, without looking at them. It suits
    /// multi-character operators and closing delimiters, which contain no line breaks.
    /// </summary>
    private void Skip(int count)
    {
        while (count-- > 0)
        {
            position++;
            currentColumn++;
        }
    }

    private void NewLine()
    {
        currentLine++;
        currentColumn = 1;
    }

    /// <summary>
    /// Token text runs from the marked start to the current position. For string and text pieces,
    /// the readers let doubled delimiters through as literal content, and the replacements here
    /// turn them into their escaped meaning. In string pieces, two double quotes also become one.
    /// </summary>
    private Token CreateToken(TokenType type)
    {
        string text = content.Substring(tokenStart, position - tokenStart);

        if (type == TokenType.StringText)
        {
            text = text.Replace("\"\"", "\"").Replace(settings.beginEndExpressionCharDouble, settings.beginEndExpressionString);
        }
        else if (type == TokenType.Text)
        {
            text = text.Replace(settings.beginEndExpressionCharDouble, settings.beginEndExpressionString);
        }

        return new Token(tokenStart, tokenLine, tokenColumn, type, text);
    }

    /// <summary>
    /// Used when the text was built or trimmed apart from the raw slice. Its position, line and
    /// column are those after the token, not at its start.
    /// </summary>
    private Token CreateToken(TokenType type, string text)
    {
        return new Token(position, currentLine, currentColumn, type, text);
    }

    /// <summary>
    /// Consumes spaces, tabs and line breaks. "\r\n" counts as one line, and a lone '\r' or a lone
    /// '\n' counts as one each. Stops at any other character, '\0' included.
    /// </summary>
    private void SkipWhitespace()
    {
        while (true)
        {
            switch (Peek(0))
            {
                case ' ':
                case '\t':
                    ReadChar();
                    break;
                case '\r':
                    ReadChar();

                    if (Peek(0) == '\n')
                    {
                        ReadChar();
                    }

                    NewLine();
                    break;
                case '\n':
                    ReadChar();
                    NewLine();
                    break;
                default:
                    return;
            }
        }
    }

    private void MarkTokenStart()
    {
        tokenColumn = currentColumn;
        tokenLine = currentLine;
        tokenStart = position;
    }

    /// <summary>
    /// A property read that consumes input: every get advances the tokenizer by one token. A state
    /// with no reader raises an internal error.
    /// </summary>
    protected Token NextToken
    {
        get
        {
            switch (state)
            {
                case LexerState.InlineExpression:
                case LexerState.Tag:
                case LexerState.NestedTag:
                    return ReadExpressionToken();
                case LexerState.Text:
                    return ReadTextToken();
                case LexerState.String:
                    return ReadStringToken();
                default:
                    throw new TemplateEngineException(position, currentLine, currentColumn, TemplateEngineExceptionStatus.TemplateInternalError, new object[1] { state.ToString() });
            }
        }
    }

    /// <summary>
    /// The state being left is saved, so PopState returns exactly to it.
    /// </summary>
    private void PushState(LexerState newState)
    {
        stateStack.Push(state);
        state = newState;
    }

    private void PopState()
    {
        state = stateStack.Pop();
    }

    /// <summary>
    /// Reads one token inside a tag, a nested tag or an inline expression. Whitespace and comments
    /// are skipped and the start is marked again, so they never become part of a token.
    /// Multi-character operators are matched longest first by peeking one or two characters ahead.
    /// </summary>
    private Token ReadExpressionToken()
    {
        MarkTokenStart();

        while (true)
        {
            char current = Peek(0);

            // Checked before everything else. The expression delimiter ends the current expression
            // state and returns to the one that was pushed before it.
            if (current == settings.BeginEndExpressionChar)
            {
                ReadChar();
                PopState();
                return CreateToken(TokenType.ExpressionEnd);
            }

            // A begin char followed by the comment char starts a comment that produces no token.
            // Any other begin char opens a nested tag.
            if (current == settings.BeginChar)
            {
                if (Peek(1) == settings.CommentChar)
                {
                    // Each pass looks at the character under the cursor and the two after it. The
                    // opening comment char also meets the closing test, so begin, comment, end is
                    // already a whole comment. Example: for begin, comment, x, comment, end, the
                    // loop reads begin, then comment, then at x sees comment and end ahead, reads
                    // x and skips two.
                    while (true)
                    {
                        current = Peek(1);
                        char skipped = Peek(0);

                        if (current == settings.CommentChar && Peek(2) == settings.EndChar)
                        {
                            // This steps past the last skipped char, the comment char and the end
                            // char. Line breaks inside the comment count as lines.
                            ReadChar();
                            if (skipped == '\n' || (skipped == '\r' && current != '\n'))
                            {
                                NewLine();
                            }
                            Skip(2);
                            MarkTokenStart();
                            break;
                        }

                        // The check uses Peek(1), so the content ending anywhere before the
                        // closing pair raises the unclosed-comment error.
                        if (current == '\0')
                        {
                            throw new TemplateEngineException(position, currentLine, currentColumn, TemplateEngineExceptionStatus.ContentParsingUnexpectedContent, new object[2] { "EndOfContent", settings.CommentChar.ToString() + settings.EndChar + " (EndComment)" });
                        }

                        ReadChar();
                        if (skipped == '\n' || (skipped == '\r' && current != '\n'))
                        {
                            NewLine();
                        }
                    }

                    continue;
                }

                // Pushes NestedTag, and only that state lets EndChar through at the next check.
                // Nested tags therefore have to balance inside an expression.
                ReadChar();
                PushState(LexerState.NestedTag);
                return CreateToken(TokenType.ElementBegin);
            }

            // EndChar outside a nested tag throws here, so a tag must be closed with one of the
            // two-character closers below.
            if (current == settings.EndChar)
            {
                if (state == LexerState.NestedTag)
                {
                    ReadChar();
                    PopState();
                    return CreateToken(TokenType.ElementEnd);
                }

                throw new TemplateEngineException(position, currentLine, currentColumn, TemplateEngineExceptionStatus.ExpressionParsingUnexpectedCharacter, new object[1] { current });
            }

            // If BeginChar, EndChar or the expression delimiter equals one of these characters,
            // the checks above take it first and its case here is not reached.
            switch (current)
            {
                case ' ':
                case '\n':
                case '\r':
                case '\t':
                    // Whitespace is consumed and the start is marked again, so the next token's
                    // position points past it.
                    SkipWhitespace();
                    MarkTokenStart();
                    continue;
                case '\0':
                    // End of content returns a token without popping, so the state stays as it was
                    // when input ran out.
                    return CreateToken(TokenType.EndOfContent);
                case '!':

                    if (Peek(1) == '=')
                    {
                        Skip(2);
                        return CreateToken(TokenType.NotEqual);
                    }

                    ReadChar();
                    return CreateToken(TokenType.Not);
                case '#':
                    ReadChar();
                    return CreateToken(TokenType.Hash);
                // A percent sign followed by EndChar closes a tag opened in text, and it pops the
                // state. Otherwise the percent sign is a modulo operator, with or without
                // assignment.
                case '%':
                    char next;

                    if ((next = Peek(1)) == settings.EndChar)
                    {
                        Skip(2);
                        PopState();
                        return CreateToken(TokenType.TagClose);
                    }

                    if (next == '=')
                    {
                        Skip(2);
                        return CreateToken(TokenType.ModuloAssign);
                    }

                    ReadChar();
                    return CreateToken(TokenType.Modulo);
                case '&':

                    // Longest match first: "&=" and "&&" are tried before a single "&". The plus,
                    // minus and bar cases below follow the same pattern.
                    switch (next = Peek(1))
                    {
                        case '=':
                            Skip(2);
                            return CreateToken(TokenType.AndAssign);
                        case '&':
                            Skip(2);
                            return CreateToken(TokenType.LogicalAnd);
                        default:
                            ReadChar();
                            return CreateToken(TokenType.BitwiseAnd);
                    }
                case '(':
                    ReadChar();
                    return CreateToken(TokenType.LeftParen);
                case ')':
                    ReadChar();
                    return CreateToken(TokenType.RightParen);
                case '*':

                    if (Peek(1) == '=')
                    {
                        Skip(2);
                        return CreateToken(TokenType.MultiplyAssign);
                    }

                    ReadChar();
                    return CreateToken(TokenType.Multiply);
                case '+':
                    switch (next = Peek(1))
                    {
                        case '=':
                            Skip(2);
                            return CreateToken(TokenType.PlusAssign);
                        case '+':
                            Skip(2);
                            return CreateToken(TokenType.Increment);
                        default:
                            ReadChar();
                            return CreateToken(TokenType.Plus);
                    }
                case ',':
                    ReadChar();
                    return CreateToken(TokenType.Comma);
                case '-':
                    switch (next = Peek(1))
                    {
                        case '=':
                            Skip(2);
                            return CreateToken(TokenType.MinusAssign);
                        case '-':
                            Skip(2);
                            return CreateToken(TokenType.Decrement);
                        default:
                            ReadChar();
                            return CreateToken(TokenType.Minus);
                    }
                case '.':
                    ReadChar();
                    return CreateToken(TokenType.Dot);
                // A slash followed by EndChar ends a self-closing tag and pops the state, ahead of
                // the divide operators.
                case '/':

                    if ((next = Peek(1)) == settings.EndChar)
                    {
                        Skip(2);
                        PopState();
                        return CreateToken(TokenType.SelfClosingTagEnd);
                    }

                    if (next == '=')
                    {
                        Skip(2);
                        return CreateToken(TokenType.DivideAssign);
                    }

                    ReadChar();
                    return CreateToken(TokenType.Divide);
                case ':':

                    if (Peek(1) == ':')
                    {
                        Skip(2);
                        return CreateToken(TokenType.DoubleColon);
                    }

                    ReadChar();
                    return CreateToken(TokenType.Colon);
                case ';':
                    ReadChar();
                    return CreateToken(TokenType.Semicolon);
                case '<':
                    switch (next = Peek(1))
                    {
                        case '=':
                            Skip(2);
                            return CreateToken(TokenType.LessOrEqual);
                        case '<':
                            // A third character is peeked so that "<<=" wins over "<<", and "<<"
                            // wins over "<". The greater-than case does the same.
                            if (Peek(2) == '=')
                            {
                                Skip(3);
                                return CreateToken(TokenType.ShiftLeftAssign);
                            }

                            Skip(2);
                            return CreateToken(TokenType.ShiftLeft);
                        default:
                            ReadChar();
                            return CreateToken(TokenType.Less);
                    }
                case '=':

                    if (Peek(1) == '=')
                    {
                        Skip(2);
                        return CreateToken(TokenType.Equal);
                    }

                    ReadChar();
                    return CreateToken(TokenType.Assign);
                case '>':
                    switch (next = Peek(1))
                    {
                        case '=':
                            Skip(2);
                            return CreateToken(TokenType.GreaterOrEqual);
                        case '>':
                            if (Peek(2) == '=')
                            {
                                Skip(3);
                                return CreateToken(TokenType.ShiftRightAssign);
                            }

                            Skip(2);
                            return CreateToken(TokenType.ShiftRight);
                        default:
                            ReadChar();
                            return CreateToken(TokenType.Greater);
                    }
                case '?':
                    ReadChar();
                    return CreateToken(TokenType.Question);
                case '[':
                    ReadChar();
                    return CreateToken(TokenType.LeftBracket);
                // A char literal comes in two forms: a single character between quotes, or a
                // backslash escape where only 'x' and 'u' are accepted. Those are followed by hex
                // digits running up to the closing quote.
                case '\'':

                    if (Peek(1) == '\\')
                    {
                        // Example: for '\x41', Skip(3) passes the quote, backslash and x, and
                        // valueStart points at '4'. The loop stops at the closing quote, ReadChar
                        // takes that quote, and value becomes "41", which is 65, giving 'A'.
                        char escapeChar = Peek(2);
                        Skip(3);
                        // The column of the escape letter. Errors about the digits are reported
                        // one column later, where the digits begin.
                        int escapeColumn = currentColumn - 1;
                        int valueStart = position;

                        while (position < length)
                        {
                            if (content[position] == '\'')
                            {
                                break;
                            }

                            ReadChar();
                        }

                        // No closing quote before the end of content is reported as an unexpected
                        // end of file.
                        if (position == length)
                        {
                            throw new TemplateEngineException(position, currentLine, currentColumn, TemplateEngineExceptionStatus.TemplateUnexpectedEndOfFile, new object[0]);
                        }

                        current = ReadChar();
                        // The length subtracts one so that the closing quote just read is left
                        // out.
                        string value = content.Substring(valueStart, position - valueStart - 1);

                        if (escapeChar == 'x' || escapeChar == 'u')
                        {
                            try
                            {
                                // A value that does not parse as base-16 text, an empty one
                                // included, throws, and the catch below rethrows it as an invalid
                                // escape. Codes above 65535 do not fit in one char and are
                                // rejected.
                                uint code = Convert.ToUInt32(value, 16);

                                if (code > 65535)
                                {
                                    throw new TemplateEngineException(position, currentLine, escapeColumn + 1, TemplateEngineExceptionStatus.TemplateInvalidEscapedCharacter, new object[1] { value });
                                }

                                escapeChar = (char)code;
                            }
                            catch (Exception ex)
                            {
                                throw new TemplateEngineException(position, currentLine, escapeColumn + 1, ex, TemplateEngineExceptionStatus.TemplateInvalidEscapedCharacter, new object[1] { value });
                            }
                        }
                        else
                        {
                            // Any other escape letter, such as 'n' or 't', is rejected here.
                            throw new TemplateEngineException(position, currentLine, escapeColumn, TemplateEngineExceptionStatus.TemplateUnknownEscapeCharacter, new object[1] { escapeChar });
                        }

                        // The decoded character is passed as the token text, so position and
                        // column are those after the closing quote.
                        Token token = CreateToken(TokenType.CharLiteral, escapeChar.ToString());
                        return token;
                    }

                    // Skip(2) passes the opening quote and the character, and tokenStart is moved
                    // back one so the token text is just that character. Example: for 'a', the
                    // text is "a", and the next ReadChar must return the closing quote.
                    Skip(2);
                    tokenStart = position - 1;
                    Token charToken = CreateToken(TokenType.CharLiteral);

                    if ((current = ReadChar()) != '\'')
                    {
                        throw new TemplateEngineException(position, currentLine, currentColumn - 1, TemplateEngineExceptionStatus.ExpressionParsingUnexpectedCharacter, new object[1] { current });
                    }

                    return charToken;
                case ']':
                    ReadChar();
                    return CreateToken(TokenType.RightBracket);
                case '^':

                    if (Peek(1) == '=')
                    {
                        Skip(2);
                        return CreateToken(TokenType.XorAssign);
                    }

                    ReadChar();
                    return CreateToken(TokenType.BitwiseXor);
                case '|':
                    switch (next = Peek(1))
                    {
                        case '=':
                            Skip(2);
                            return CreateToken(TokenType.OrAssign);
                        case '|':
                            Skip(2);
                            return CreateToken(TokenType.LogicalOr);
                        default:
                            ReadChar();
                            return CreateToken(TokenType.BitwiseOr);
                    }
                case '~':
                    ReadChar();
                    return CreateToken(TokenType.BitwiseNot);
                // Pushes String, so the following reads go to ReadStringToken until a closing
                // quote pops back here.
                case '"':
                    ReadChar();
                    PushState(LexerState.String);
                    return CreateToken(TokenType.StringBegin);
            }

            // Numbers have to start with a digit. A leading '.' has already been taken as a Dot
            // token above.
            if (current <= '9' && current >= '0')
            {
                return ReadNumber();
            }

            // Identifiers start with an ASCII letter or an underscore. Keywords are not told apart
            // here and come out as identifiers.
            if ((current <= 'Z' && current >= 'A') || (current <= 'z' && current >= 'a') || current == '_')
            {
                return ReadIdentifier();
            }

            // Any other character, non-ASCII letters included, is an error.
            throw new TemplateEngineException(position, currentLine, currentColumn, TemplateEngineExceptionStatus.ExpressionParsingUnexpectedCharacter, new object[1] { current });
        }
    }

    /// <summary>
    /// Returns the pieces of a string literal. Text runs up to a single expression delimiter, a
    /// lone closing quote or the end. A string with an embedded expression gives StringText,
    /// ExpressionBegin, the expression's tokens, ExpressionEnd, more StringText, then StringEnd.
    /// </summary>
    private Token ReadStringToken()
    {
        MarkTokenStart();

        while (true)
        {
            char current = Peek(0);

            if (current == settings.BeginEndExpressionChar)
            {
                // A doubled delimiter stays in the text. CreateToken later reduces it to its
                // escaped form.
                if (Peek(1) == settings.BeginEndExpressionChar)
                {
                    Skip(2);
                    continue;
                }

                // Text already gathered is returned first. The next call lands here with
                // tokenStart equal to position and returns ExpressionBegin.
                if (tokenStart != position)
                {
                    break;
                }

                ReadChar();
                PushState(LexerState.InlineExpression);
                return CreateToken(TokenType.ExpressionBegin);
            }

            char symbol = current;

            switch (symbol)
            {
                case '\0':
                    {
                        Token token = CreateToken(TokenType.EndOfContent);
                        return token;
                    }

                case '\n':
                case '\r':
                    // Line breaks only update the line count. The start is not marked again, so
                    // the breaks, and any spaces and tabs after them, stay in the string text.
                    SkipWhitespace();
                    break;
                case '"':
                    // Two double quotes are an escaped quote inside the string, left in the text
                    // for CreateToken to reduce.
                    if (Peek(1) == '"')
                    {
                        Skip(2);
                        break;
                    }

                    // As with the delimiter, pending text goes out first and the closing quote is
                    // handled on the next call.
                    if (tokenStart != position)
                    {
                        return CreateToken(TokenType.StringText);
                    }

                    ReadChar();
                    PopState();
                    return CreateToken(TokenType.StringEnd);
                default:
                    ReadChar();
                    break;
            }
        }

        // Reached only through the break, when text is pending before an expression delimiter.
        return CreateToken(TokenType.StringText);
    }

    /// <summary>
    /// Returns plain template text up to the next expression delimiter, tag opener or end. Comments
    /// are cut out: the text before each comment is saved in the StringBuilder and the start is
    /// marked again after it. The token is then joined from those pieces.
    /// </summary>
    private Token ReadTextToken()
    {
        char current;
        StringBuilder text = new StringBuilder();
        MarkTokenStart();

        while (true)
        {
            current = Peek(0);

            if (current == settings.BeginEndExpressionChar)
            {
                if (Peek(1) == settings.BeginEndExpressionChar)
                {
                    Skip(2);
                    continue;
                }

                // The same pattern as in strings: pending text, raw or saved around a comment,
                // goes out first, and the delimiter is handled on the next call.
                if (tokenStart != position || text.Length > 0)
                {
                    break;
                }

                ReadChar();
                PushState(LexerState.InlineExpression);
                return CreateToken(TokenType.ExpressionBegin);
            }

            if (current == settings.BeginChar)
            {
                char next;

                // A begin char followed by '%' opens a tag, and one followed by '$' opens an
                // output tag. Both push Tag, so ReadExpressionToken reads their contents.
                if ((next = Peek(1)) == '%')
                {
                    if (tokenStart != position || text.Length > 0)
                    {
                        break;
                    }

                    Skip(2);
                    PushState(LexerState.Tag);
                    return CreateToken(TokenType.TagOpen);
                }

                if (next == '$')
                {
                    if (position != tokenStart || text.Length > 0)
                    {
                        break;
                    }

                    Skip(2);
                    PushState(LexerState.Tag);
                    return CreateToken(TokenType.OutputTagOpen);
                }

                if (next == settings.CommentChar)
                {
                    // Saves the text read so far, because marking the start again after the
                    // comment would otherwise lose it.
                    text.Append(content.Substring(tokenStart, position - tokenStart));

                    while (true)
                    {
                        next = Peek(1);
                        char skipped = Peek(0);

                        // The same end test as in ReadExpressionToken: the comment closes when the
                        // comment char and EndChar are next, and line breaks inside it are
                        // counted.
                        if (next == settings.CommentChar && Peek(2) == settings.EndChar)
                        {
                            ReadChar();
                            if (skipped == '\n' || (skipped == '\r' && next != '\n'))
                            {
                                NewLine();
                            }
                            Skip(2);
                            MarkTokenStart();
                            break;
                        }

                        if (next == '\0')
                        {
                            throw new TemplateEngineException(position, currentLine, currentColumn, TemplateEngineExceptionStatus.ContentParsingUnexpectedContent, new object[2] { "EndOfContent", this.Settings.CommentChar.ToString() + this.Settings.EndChar + " (EndComment)" });
                        }

                        ReadChar();
                        if (skipped == '\n' || (skipped == '\r' && next != '\n'))
                        {
                            NewLine();
                        }
                    }

                    continue;
                }

                // A begin char that opens no tag or comment is ordinary text.
                ReadChar();
                continue;
            }

            // At the end, pending text is returned first. The following call then returns
            // EndOfContent.
            if (current == '\0')
            {
                if (tokenStart != position || text.Length > 0)
                {
                    break;
                }

                Token token = CreateToken(TokenType.EndOfContent);
                return token;
            }

            char symbol = current;

            switch (symbol)
            {
                case '\n':
                case '\r':
                    // Line breaks only update the counters. The start is not marked again, so the
                    // breaks stay in the text.
                    SkipWhitespace();
                    break;
                default:
                    ReadChar();
                    break;
            }
        }

        // When a comment was removed, the token is built from the joined pieces, with the same
        // escaped-delimiter replacement. Its position is then the end of the text rather than its start.
        if (text.Length > 0)
        {
            text.Append(content.Substring(tokenStart, position - tokenStart));
            return CreateToken(TokenType.Text, text.ToString().Replace(settings.beginEndExpressionCharDouble, settings.beginEndExpressionString));
        }

        return CreateToken(TokenType.Text);
    }

    /// <summary>
    /// The caller has already checked the first character. The loop then takes ASCII letters,
    /// digits and underscores until anything else appears.
    /// </summary>
    private Token ReadIdentifier()
    {
        MarkTokenStart();
        ReadChar();

        while (true)
        {
            char current = Peek(0);

            if ((current > '9' || current < '0') && (current > 'Z' || current < 'A') && (current > 'z' || current < 'a') && current != '_')
            {
                break;
            }

            ReadChar();
        }

        return CreateToken(TokenType.Identifier);
    }

    /// <summary>
    /// numberKind tracks the literal's type: 0 integer, 1 float, 2 double, 3 long, as the final
    /// switch shows. trim is how many trailing characters to drop from the token text for a suffix.
    /// Examples: "12" gives Integer "12", "12L" gives Long "12", "1.5" gives Double "1.5", "1.5f"
    /// gives Float "1.5", "3d" gives Double "3", and "1.5d" gives Double "1.5".
    /// </summary>
    private Token ReadNumber()
    {
        MarkTokenStart();
        ReadChar();
        int numberKind = 0;
        int start = tokenStart;
        int trim = 1;
        char current;

        while (true)
        {
            current = Peek(0);

            if (current >= '0' && current <= '9')
            {
                ReadChar();
                continue;
            }

            if (current == 'L' || current == 'l')
            {
                if (numberKind == 0)
                {
                    numberKind = 3;
                    ReadChar();
                    continue;
                }
            }

            // Only the first dot is taken. In "1.2.3" the second dot ends the number and becomes
            // its own token.
            if (current == '.' && numberKind == 0)
            {
                // A dot alone adds no suffix, so nothing is trimmed unless a 'd' follows.
                trim = 0;
                numberKind = 2;
                ReadChar();
                continue;
            }

            // An 'f' is allowed after an integer or a decimal. It makes the literal a float, whose
            // text drops the last character.
            if (current == 'f' || current == 'F')
            {
                if (numberKind == 2 || numberKind == 0)
                {
                    numberKind = 1;
                    ReadChar();
                    continue;
                }
            }

            if (current == 'd' || current == 'D')
            {
                if (numberKind == 2 || numberKind == 0)
                {
                    numberKind = 2;
                    ReadChar();

                    // A 'd' after a decimal adds a suffix that has to be trimmed. After an
                    // integer, trim is already 1.
                    if (trim == 0)
                    {
                        trim = 1;
                    }

                    continue;
                }
            }

            break;
        }

        switch (numberKind)
        {
            case 3:
                // Drops the final 'L' or 'l', so the text holds digits only.
                return CreateToken(TokenType.Long, content.Substring(start, position - start - 1));
            case 0:
                return CreateToken(TokenType.Integer);
            case 1:
                return CreateToken(TokenType.Float, content.Substring(start, position - start - 1));
            default:
                return CreateToken(TokenType.Double, content.Substring(start, position - start - trim));
        }
    }
}

/// <summary>
/// Indexing: Exp is the value being indexed and Index is the expression inside the brackets.
/// </summary>
internal sealed class IndexExpression : Expression
{
    private readonly Expression exp;
    private readonly Expression index;

    public IndexExpression(int position, int line, int column, Expression exp, Expression index)
        : base(position, line, column, ExpressionKind.Index)
    {
        this.exp = exp;
        this.index = index;
    }

    public Expression Exp
    {
        get
        {
            return exp;
        }
    }

    public Expression Index
    {
        get
        {
            return index;
        }
    }
}

/// <summary>
/// Assignment node: Variable is the target, Rhs is the value, and Operator is kept as given.
/// </summary>
internal sealed class AssignmentExpression : Expression
{
    private readonly Expression variable;
    private readonly Expression rhs;
    private readonly AssignmentOperator assignmentOperator;

    public AssignmentExpression(int position, int line, int column, Expression variable, Expression rhs, AssignmentOperator assignmentOperator)
        : base(position, line, column, ExpressionKind.Assignment)
    {
        this.variable = variable;
        this.rhs = rhs;
        this.assignmentOperator = assignmentOperator;
    }

    public Expression Rhs
    {
        get
        {
            return rhs;
        }
    }

    public Expression Variable
    {
        get
        {
            return variable;
        }
    }

    public AssignmentOperator Operator
    {
        get
        {
            return assignmentOperator;
        }
    }
}

/// <summary>
/// Binary operation with its two operands in source order. The operator sits between them in the
/// constructor as it does in the source.
/// </summary>
internal sealed class BinaryExpression : Expression
{
    private readonly Expression lhs;
    private readonly Expression rhs;
    private readonly BinaryOperator binaryOperator;

    public BinaryExpression(int position, int line, int column, Expression lhs, BinaryOperator binaryOperator, Expression rhs)
        : base(position, line, column, ExpressionKind.Binary)
    {
        this.lhs = lhs;
        this.rhs = rhs;
        this.binaryOperator = binaryOperator;
    }

    public Expression Lhs
    {
        get
        {
            return lhs;
        }
    }

    public BinaryOperator Operator
    {
        get
        {
            return binaryOperator;
        }
    }

    public Expression Rhs
    {
        get
        {
            return rhs;
        }
    }
}

/// <summary>
/// A tag with a fixed name and no extra data. Its kind alone tells the evaluator what to do.
/// </summary>
internal sealed class BreakElement : TagElement
{
    public BreakElement(int position, int line, int column)
        : base(position, line, column, ElementType.Break, "break")
    {
    }
}

/// <summary>
/// Like BreakElement, this tag carries only its fixed name and kind.
/// </summary>
internal sealed class ContinueElement : TagElement
{
    public ContinueElement(int position, int line, int column)
        : base(position, line, column, ElementType.Continue, "continue")
    {
    }
}

/// <summary>
/// Holds the condition and both branches, each a separate expression.
/// </summary>
internal sealed class ConditionalExpression : Expression
{
    private readonly Expression condition;
    private readonly Expression trueCase;
    private readonly Expression falseCase;

    public ConditionalExpression(int position, int line, int column, Expression condition, Expression trueCase, Expression falseCase)
        : base(position, line, column, ExpressionKind.Conditional)
    {
        this.condition = condition;
        this.trueCase = trueCase;
        this.falseCase = falseCase;
    }

    public Expression Condition
    {
        get
        {
            return condition;
        }
    }

    public Expression TrueCase
    {
        get
        {
            return trueCase;
        }
    }

    public Expression FalseCase
    {
        get
        {
            return falseCase;
        }
    }
}

/// <summary>
/// A do tag with its condition expression. Any child elements go in the inherited InnerElements
/// list.
/// </summary>
internal sealed class DoElement : TagElement
{
    private readonly Expression condition;

    public DoElement(int position, int line, int column, Expression condition)
        : base(position, line, column, ElementType.Do, "do")
    {
        this.condition = condition;
    }

    public Expression Condition
    {
        get
        {
            return condition;
        }
    }
}

/// <summary>
/// Holds an already parsed double. The tokenizer's Double token text arrives without its 'd'
/// suffix.
/// </summary>
internal sealed class DoubleExpression : Expression
{
    private readonly double value;

    public DoubleExpression(int position, int line, int column, double value)
        : base(position, line, column, ExpressionKind.Double)
    {
        this.value = value;
    }

    public double Value
    {
        get
        {
            return value;
        }
    }
}

/// <summary>
/// Holds an already parsed float. The tokenizer's Float token text arrives without its 'f' suffix.
/// </summary>
internal sealed class FloatExpression : Expression
{
    private readonly float value;

    public FloatExpression(int position, int line, int column, float value)
        : base(position, line, column, ExpressionKind.Float)
    {
        this.value = value;
    }

    public float Value
    {
        get
        {
            return value;
        }
    }
}
