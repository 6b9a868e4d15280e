/*
 * Declares the COM IAuthenticate interface. PreserveSig returns the HRESULT as an int instead of
 * throwing, and every argument is passed by reference as a native pointer.
 */
using System.Runtime.InteropServices;

namespace ComponentPro.HtmlConverterNative
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("79EAC9D0-BAF9-11CE-8C82-00AA004BA90B")]
    [ComVisible(false)]
    public interface IAuthenticate
    {
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int Authenticate(ref nint phwnd, ref nint pszUsername, ref nint pszPassword);
    }
}
