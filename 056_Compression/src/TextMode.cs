/// <summary>
/// Binary (0, the default) or Text mode.
/// </summary>
enum TextMode
{
    Binary = 0,
    Text = 1
}
