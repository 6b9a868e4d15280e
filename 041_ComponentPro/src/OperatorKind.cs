/// <summary>
/// Implicit numbering makes Equal 0 and the default; reordering members changes every value.
/// </summary>
internal enum OperatorKind
{
    Equal,
    NotEqual,
    Less,
    LessOrEqual,
    Greater,
    GreaterOrEqual,
    Add,
    Subtract,
    Multiply,
    Divide,
    Modulo
}
