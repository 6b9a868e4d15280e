/*
 * Imports the COM service-provider interface by its standard IID. QueryService keeps PreserveSig,
 * so it returns the HRESULT as an int and hands back a raw interface pointer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ComponentPro.Html;

[ComImport]
[Guid("6d5140c1-7436-11ce-8034-00aa006009fa")]
[ComVisible(false)]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IComServiceProvider
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I4)]
	int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject);
}
