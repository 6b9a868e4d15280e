/*
 * Struct of two GUIDs, a uint, three FILETIME values and a uint; IPropertyStorage's c_SGU fills it
 * by reference.
 */
using System;
using System.Runtime.InteropServices.ComTypes;

#nullable disable
namespace ComponentPro.Word
{
    [CLSCompliant(false)]
    internal struct c_KUA
    {
        public Guid c_C0V;
        public Guid c_VYV;
        public uint c_KYV;
        public FILETIME c_TCU;
        public FILETIME c_TZV;
        public FILETIME c_UCU;
        public uint c_B0V;
    }
}
