/// <summary>
/// Actions a ProtectionHandler passes along its chain; None is 0.
/// </summary>
enum ProtectionAction
{
    None = 0,
    Open = 1,
    Read = 2,
    Write = 3,
    Close = 4
}
