/*
 * Chooses whether cursor keys work in normal or application mode.
 */
namespace ComponentPro.Net.Terminal
{
    internal enum CursorKeyMode
    {
        Normal = 0,
        Application = 1,
    }
}
