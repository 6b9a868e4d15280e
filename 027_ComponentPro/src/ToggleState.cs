/// <summary>
/// Off is 0 and On is 1, so the default value is Off.
/// </summary>
internal enum ToggleState
{
    Off,
    On
}
