/// <summary>
/// Its 20 members take implicit values 0 to 19, making Text the default.
/// </summary>
internal enum NodeKind
{
    Text,
    Output,
    Assign,
    If,
    ElseIf,
    Else,
    ForEach,
    For,
    Break,
    Continue,
    While,
    Call,
    Include,
    Set,
    Block,
    Template,
    Function,
    Return,
    Comment,
    End
}
