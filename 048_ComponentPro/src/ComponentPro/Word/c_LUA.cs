/*
 * Struct with two IntPtr fields; IPropertyStorage methods pass arrays of it.
 */
using System;

#nullable disable
namespace ComponentPro.Word
{
    [CLSCompliant(false)]
    internal struct c_LUA
    {
        public IntPtr c_G0V;
        public IntPtr c_E0V;
    }
}
