/*
 * Bundles a header, a pointer-sized handle, a count and two records into one value.
 */
namespace ComponentPro.Word
{
    using System;

    internal struct NativeEntry
    {
        public c_RUA Header;
        public IntPtr Handle;
        public c_SUA Info;
        public int Count;
        public c_TUA Extra;
    }
}
