/// <summary>
/// Values 0 through 13 are explicit and follow declaration order, so Break is the default.
/// </summary>
internal enum FlowControl
{
    Break = 0,
    Continue = 1,
    Exit = 2,
    Halt = 3,
    Stop = 4,
    Return = 5,
    Yield = 6,
    Goto = 7,
    Throw = 8,
    Rethrow = 9,
    Skip = 10,
    Resume = 11,
    Custom = 12,
    Other = 13
}
