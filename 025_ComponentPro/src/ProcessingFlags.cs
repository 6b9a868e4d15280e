/// <summary>
/// Single-bit processing flag, where Enabled is 1 and None is 0.
/// </summary>
[System.Flags]
internal enum ProcessingFlags : int
{
None = 0,
Enabled = 1,
}
