/*
 * Kinds of screen update, text, cursor, scroll or resize, numbered from one.
 */
namespace ComponentPro.Net.Terminal
{
    internal enum ScreenUpdateKind
    {
        Text = 1,
        Cursor = 2,
        Scroll = 3,
        Resize = 4,
    }
}
