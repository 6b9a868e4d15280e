/*
 * Lists the three cursor shapes: block, underline and vertical bar.
 */
namespace ComponentPro.Net.Terminal
{
    internal enum CursorShape
    {
        Block = 0,
        Underline = 1,
        Bar = 2,
    }
}
