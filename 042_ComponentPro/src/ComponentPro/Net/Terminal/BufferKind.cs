/*
 * Names three screen buffers: the normal, the alternate and the saved one.
 */
namespace ComponentPro.Net.Terminal
{
    internal enum BufferKind
    {
        Normal = 0,
        Alternate = 1,
        Saved = 2,
    }
}
