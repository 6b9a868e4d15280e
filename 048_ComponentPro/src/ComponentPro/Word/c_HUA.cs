/*
 * Has private fields: two ushorts, a uint and a string marshaled as LPWStr.
 */
using System.Runtime.InteropServices;

#nullable disable
namespace ComponentPro.Word
{
    internal struct c_HUA
    {
        private ushort c_VZV;
        private ushort c_DYV;
        private uint c_WZV;
        [MarshalAs(UnmanagedType.LPWStr)]
        private string c_XZV;
    }
}
