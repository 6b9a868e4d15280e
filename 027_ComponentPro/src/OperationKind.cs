/// <summary>
/// Seven operation kinds numbered 0 through 6.
/// </summary>
internal enum OperationKind
{
    Operation0,
    Operation1,
    Operation2,
    Operation3,
    Operation4,
    Operation5,
    Operation6
}
