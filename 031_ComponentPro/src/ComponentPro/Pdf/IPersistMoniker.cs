/*
 * Imports the COM persist-from-moniker interface by its standard IID, so an object can be loaded
 * from or saved to a moniker. Only IsDirty is PreserveSig. The other methods turn failing HRESULTs
 * into exceptions, and GetCurMoniker returns its out pointer as its result.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace ComponentPro.Pdf;

[ComImport]
[Guid("79eac9c9-baf9-11ce-8c82-00aa004ba90b")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[ComVisible(true)]
internal interface IPersistMoniker
{
	void GetClassID([In][Out] ref Guid pClassID);

	/// <summary>
	/// IsDirty keeps the raw HRESULT because S_OK and S_FALSE are both success codes that carry the
	/// answer.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I4)]
	int IsDirty();

	void Load([In] int fFullyAvailable, [In][MarshalAs(UnmanagedType.Interface)] IMoniker pimkName, [In][MarshalAs(UnmanagedType.Interface)] object pibc, [In][MarshalAs(UnmanagedType.U4)] uint grfMode);

	void Save([In][MarshalAs(UnmanagedType.Interface)] IMoniker pimkName, [In][MarshalAs(UnmanagedType.Interface)] object pbc, [In] int fRemember);

	void SaveCompleted([In][MarshalAs(UnmanagedType.Interface)] IMoniker pimkName, [In][MarshalAs(UnmanagedType.Interface)] object pibc);

	[return: MarshalAs(UnmanagedType.Interface)]
	IMoniker GetCurMoniker();
}
