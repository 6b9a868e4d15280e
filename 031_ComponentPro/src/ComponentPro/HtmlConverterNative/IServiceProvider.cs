/*
 * Declares the COM IServiceProvider. Inside this namespace it takes precedence over
 * System.IServiceProvider. QueryService returns its HRESULT directly through PreserveSig.
 */
using System;
using System.Runtime.InteropServices;

namespace ComponentPro.HtmlConverterNative
{
    [ComImport]
    [ComVisible(false)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("6d5140c1-7436-11ce-8034-00aa006009fa")]
    public interface IServiceProvider
    {
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int QueryService(ref Guid guidService, ref Guid riid, out nint ppvObject);
    }
}
