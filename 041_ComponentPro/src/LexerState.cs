/// <summary>
/// Values 0 through 17 are explicit, so a field that has not been assigned reads as Unknown, not
/// Start, and Finished is the highest value at 17.
/// </summary>
internal enum LexerState
{
    Unknown = 0,
    Start = 1,
    InText = 2,
    InTag = 3,
    InExpression = 4,
    InString = 5,
    InChar = 6,
    InNumber = 7,
    Value = 8,
    Comment = 9,
    InIdentifier = 10,
    InOperator = 11,
    InDirective = 12,
    InEscape = 13,
    InVariable = 14,
    InFunction = 15,
    InBlock = 16,
    Finished = 17
}
