/// <summary>
/// Members carry no explicit values, so they count up 0 to 18 in declaration order, making Integer
/// the default.
/// </summary>
internal enum ExpressionKind
{
    Integer,
    Double,
    Expression,
    Identifier,
    Variable,
    For,
    ForEach,
    While,
    EndFor,
    If,
    ElseIf,
    Else,
    EndIf,
    Block,
    EndBlock,
    Set,
    Include,
    Template,
    Function
}
