/*
 * Struct with two uints followed by an IntPtr, in that order.
 */
using System;

#nullable disable
namespace ComponentPro.Word
{
    [CLSCompliant(false)]
    internal struct c_JUA
    {
        public uint c_YZV;
        public uint c_ZZV;
        public IntPtr c_A0V;
    }
}
