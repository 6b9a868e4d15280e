/*
 * The screen mode is either None or the Alternate screen.
 */
namespace ComponentPro.Net.Terminal
{
    internal enum ScreenMode
    {
        None = 0,
        Alternate = 1,
    }
}
