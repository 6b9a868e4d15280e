/*
 * Holds a string, a c_OTA code, a 64-bit unsigned value, three FILETIME values, a uint, a c_QTA
 * code, a GUID and two uints; c_KTA's last method fills it as an out value.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;

#nullable disable
namespace ComponentPro.Word
{
    [CLSCompliant(false)]
    internal struct c_GUA
    {
        /// <summary>
        /// Marshaled as LPWStr, a pointer to a null-terminated UTF-16 string.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string c_WXV;
        public c_OTA c_RLB;
        public ulong c_U0B;
        public FILETIME c_TCU;
        public FILETIME c_TZV;
        public FILETIME c_UCU;
        public uint c_M0L;
        public c_QTA c_UZV;
        public Guid c_VYV;
        public uint c_XYV;
        public uint c_DYV;
    }
}
