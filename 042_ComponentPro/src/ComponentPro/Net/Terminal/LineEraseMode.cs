/*
 * Says how much of a line to erase: to the end, to the start, or all of it.
 */
namespace ComponentPro.Net.Terminal
{
    internal enum LineEraseMode
    {
        ToEnd = 0,
        ToStart = 1,
        All = 2,
    }
}
