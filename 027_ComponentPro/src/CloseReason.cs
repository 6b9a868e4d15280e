/// <summary>
/// Four close reasons numbered 0 through 3.
/// </summary>
internal enum CloseReason
{
    Reason0,
    Reason1,
    Reason2,
    Reason3
}
