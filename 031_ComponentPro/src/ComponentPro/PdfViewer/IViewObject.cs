/*
 * Imports the COM view-object interface with only Draw declared. Draw is the first method in the
 * native vtable, so calls reach the right slot. It renders into hdcDraw within the _R7N bounds and
 * returns its HRESULT as an int.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ComponentPro.PdfViewer;

[ComImport]
[Guid("0000010d-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[ComVisible(true)]
internal interface IViewObject
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I4)]
	int Draw([MarshalAs(UnmanagedType.U4)] uint dwDrawAspect, int lindex, IntPtr pvAspect, [In] IntPtr ptd, IntPtr hdcTargetDev, IntPtr hdcDraw, [MarshalAs(UnmanagedType.Struct)] ref _R7N lprcBounds, [MarshalAs(UnmanagedType.Struct)] ref _R7N lprcWBounds, IntPtr pfnContinue, [MarshalAs(UnmanagedType.U4)] uint dwContinue);
}
