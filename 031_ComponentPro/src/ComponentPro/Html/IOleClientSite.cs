/*
 * Imports the OLE client-site COM interface by its standard IID. Every method is PreserveSig, so
 * each returns its HRESULT as an int, and a failure never becomes an exception on the managed
 * side.
 */
using System.Runtime.InteropServices;

namespace ComponentPro.Html;

[ComImport]
[Guid("00000118-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IOleClientSite
{
	[PreserveSig]
	int SaveObject();

	[PreserveSig]
	int GetMoniker(uint dwAssign, uint dwWhichMoniker, [MarshalAs(UnmanagedType.Interface)] out object ppmk);

	[PreserveSig]
	int GetContainer([MarshalAs(UnmanagedType.Interface)] out object ppContainer);

	[PreserveSig]
	int ShowObject();

	[PreserveSig]
	int OnShowWindow(bool fShow);

	[PreserveSig]
	int RequestNewObjectLayout();
}
