/// <summary>
/// Five connection phases numbered 0 through 4.
/// </summary>
internal enum ConnectionPhase
{
    Phase0,
    Phase1,
    Phase2,
    Phase3,
    Phase4
}
