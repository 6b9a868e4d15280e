/*
 * Declares a COM interface, reached through IUnknown, whose methods pass byte buffers with a
 * 64-bit offset and a count, take a size, take offset, count and lock-type triples, and fill a
 * c_GUA. Every method carries PreserveSig, so each returns its HRESULT as an int.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

#nullable disable
namespace ComponentPro.Word
{
    [CLSCompliant(false)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("0000000a-0000-0000-C000-000000000046")]
    internal interface c_KTA
    {
        /// <summary>
        /// A failing call does not throw, so callers must check the returned HRESULT before
        /// trusting the out count.
        /// </summary>
        [PreserveSig]
        int c_HWV(
          ulong offset,
          [MarshalAs(UnmanagedType.LPArray)] byte[] buffer,
          uint count,
          out uint bytesRead);

        [PreserveSig]
        int c_MWV(
          ulong offset,
          [MarshalAs(UnmanagedType.LPArray)] byte[] buffer,
          uint count,
          out uint bytesWritten);

        [PreserveSig]
        int c_BOB();

        [PreserveSig]
        int c_RUN(ulong size);

        [PreserveSig]
        int c_RWV(ulong offset, ulong count, uint lockType);

        [PreserveSig]
        int c_UWV(ulong offset, ulong count, uint lockType);

        [PreserveSig]
        int c_SGU(out c_GUA statistics, uint statFlags);
    }
}
