// The syntax-tree, token and parser-base types of the template engine that the parser (TemplateParser), the
// template class parser and the runtime (TemplateEngine) use and no file holds. The runtime names
// some of them otherwise; the aliases below join each such name to the class or enum that does the job.
global using TemplateElement = Element;
global using BuiltInTypeCode = BuiltinType;
global using ExpressionType = ExpressionKind;
global using ClassParser = TemplateClassParser;
global using Parser = ComponentPro.TemplateParser;
global using MemberField = FieldReference;
global using IfElement = IfStatement;
global using BlockElement = TagElement;
global using ExpressionStatementElement = SetStatement;
global using WhileElement = WhileStatement;
global using DoWhileElement = DoElement;
global using ForEachElement = ForEachStatement;
global using ForElement = ForStatement;
global using ArrayIndexExpression = IndexExpression;
global using MemberAccessExpression = FieldAccessExpression;
global using TypeExpression = BuiltInTypeExpression;
// The runtime names the evaluator slots 9-12 (ExpressionKind Integer, Long, Float, Double) after
// other value kinds; each slot returns the Value of the literal the parser puts there.
global using FixedValueExpression = IntegerLiteral;
global using BuiltinTypeExpression = LongLiteral;
global using BoolExpression = FloatExpression;
global using IntExpression = DoubleExpression;
global using RawDataExpression = StringLiteral;
global using DictionaryExpression = ListExpression;

using System.Collections.Specialized;

/// <summary>
/// Token kinds. The letters are the names the parser and the class lexer use; the readable names
/// are the ones the tokenizer uses for the same kinds.
/// </summary>
internal enum TokenType
{
    a, b, c, d, e, f, g, h, i, j, k, l, m, n, o, p, q, r, s, t, u, v, w, x, y, z,
    ba, bb, bc, bd, be, bf, bg, bh, bi, bj, bk, bl, bm, bn, bo, bp, bq, br, bs, bt, bu, bv, bw, bx, by, bz,
    ca, cb, cc, cd, ce, cf, cg, ch, ci, cj, ck, cl, cm, cn, co, cp, cq,

    EndOfContent = a, Identifier = c, Text = d, TagOpen = e, TagClose = f, SelfClosingTagEnd = g,
    OutputTagOpen = h, ExpressionBegin = i, ExpressionEnd = j, LeftParen = k, RightParen = l,
    LeftBracket = m, RightBracket = n, Dot = o, Comma = p, Plus = q, Increment = r, Minus = s,
    Decrement = t, Multiply = u, Divide = v, Modulo = w, Assign = x, PlusAssign = y, MinusAssign = z,
    MultiplyAssign = ba, DivideAssign = bb, ModuloAssign = bc, AndAssign = bd, OrAssign = be,
    XorAssign = bf, ShiftLeftAssign = bg, ShiftRightAssign = bh, Equal = bi, NotEqual = bj,
    Greater = bk, Less = bl, GreaterOrEqual = bm, LessOrEqual = bn, LogicalAnd = bo, LogicalOr = bp,
    Question = bq, Colon = br, DoubleColon = bs, Semicolon = bt, Not = bu, BitwiseAnd = bv,
    BitwiseOr = bw, BitwiseXor = bx, ShiftLeft = by, ShiftRight = bz, BitwiseNot = ca, Hash = cc,
    Integer = cd, Long = ce, Float = cf, Double = cg, CharLiteral = ch, StringBegin = ci,
    StringEnd = cj, StringText = ck, ElementBegin = cl, ElementEnd = cm
}

internal enum LexerState
{
    Text,
    InlineExpression,
    Tag,
    NestedTag,
    String
}

/// <summary>
/// What Tokenizer.SaveState keeps so that the parser can rewind after looking ahead.
/// </summary>
internal struct TokenizerState
{
    public int Column;
    public int Line;
    public int Position;
    public LexerState State;
    public int TokenStart;
    public int TokenLine;
    public int TokenColumn;
}

/// <summary>
/// Element kinds; the value indexes the runtime's element runner table.
/// </summary>
internal enum ElementType
{
    Text, Expression, If, ElseIf, Else, ForEach, For, Template, Block, Tag, Set, While, Do, Break,
    Continue, Custom, Include,

    a = Text, c = If, f = ForEach, g = For, i = Block, k = Set, l = While, p = Custom
}

/// <summary>
/// Expression kinds; the value indexes the runtime's expression evaluator table.
/// </summary>
internal enum ExpressionKind
{
    MethodOrProperty, Index, FunctionCall, PostIncrement, PostDecrement, Binary, Unary, Assignment,
    Identifier, Integer, Long, Float, Double, RawData, String, Char, Array, List, Conditional,
    TypeName, Parenthesized, Statement,

    a = MethodOrProperty, c = FunctionCall, i = Identifier, j = Integer, k = Long, n = RawData, o = String
}

internal enum BuiltinType
{
    Float, Double, Int, Char, Bool, Long, Short, UInt, ULong, UShort, Byte, SByte, Dynamic, String,

    a = Float, b = Double, c = Int, d = Char, e = Bool, f = Long, g = Short, h = UInt, i = ULong,
    j = UShort, k = Byte, l = SByte, m = Dynamic, n = String
}

internal enum AssignmentOperator
{
    Assign, AddAssign, SubtractAssign, MultiplyAssign, DivideAssign, ModuloAssign, AndAssign,
    OrAssign, XorAssign, ShiftLeftAssign, ShiftRightAssign,

    a = Assign, b = AddAssign, c = SubtractAssign, d = MultiplyAssign, e = DivideAssign,
    f = ModuloAssign, g = AndAssign, h = OrAssign, i = XorAssign, j = ShiftLeftAssign, k = ShiftRightAssign
}

internal enum BinaryOperator
{
    Add, Subtract, Multiply, Divide, Modulo, Or, And, Equal, NotEqual, Greater, Less, GreaterOrEqual,
    LessOrEqual, ShiftLeft, ShiftRight, BitwiseAnd, BitwiseOr, BitwiseXor, DivisibleBy,

    a = Add, b = Subtract, c = Multiply, d = Divide, e = Modulo, f = Or, g = And, h = Equal,
    i = NotEqual, j = Greater, k = Less, l = GreaterOrEqual, m = LessOrEqual, n = ShiftLeft,
    o = ShiftRight, p = BitwiseAnd, q = BitwiseOr, r = BitwiseXor, s = DivisibleBy
}

internal enum UnaryOperator
{
    Plus, Minus, BitwiseNot, Not, Increment, Decrement, Cast,

    a = Plus, b = Minus, c = BitwiseNot, d = Not, e = Increment, f = Decrement
}

/// <summary>
/// A member in a member-access chain: a property or field (followed by '.'), or a method call.
/// </summary>
internal enum MemberFieldType
{
    Property, Method,

    a = Property, b = Method
}

internal sealed class PostIncrementExpression : Expression
{
    private readonly Expression exp;

    public PostIncrementExpression(int position, int line, int column, Expression exp)
        : base(position, line, column, ExpressionKind.PostIncrement)
    {
        this.exp = exp;
    }

    public Expression Exp
    {
        get { return exp; }
    }
}

internal sealed class PostDecrementExpression : Expression
{
    private readonly Expression exp;

    public PostDecrementExpression(int position, int line, int column, Expression exp)
        : base(position, line, column, ExpressionKind.PostDecrement)
    {
        this.exp = exp;
    }

    public Expression Exp
    {
        get { return exp; }
    }
}

/// <summary>
/// The dictionary a dictionary literal evaluates to: it keeps its entries in insertion order.
/// </summary>
internal sealed class SfbOrderedDictionary<TKey, TValue> : OrderedDictionary
{
}
