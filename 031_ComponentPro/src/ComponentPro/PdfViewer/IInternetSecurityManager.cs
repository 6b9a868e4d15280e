/*
 * Imports the URL security manager COM interface so zone and policy decisions for URLs can be
 * supplied or queried. Every method is PreserveSig and returns its HRESULT as an int.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace ComponentPro.PdfViewer;

[ComImport]
[Guid("79EAC9EE-BAF9-11CE-8C82-00AA004BA90B")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[ComVisible(true)]
internal interface IInternetSecurityManager
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I4)]
	int SetSecuritySite([In] nint pSite);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I4)]
	int GetSecuritySite(out nint pSite);

	/// <summary>
	/// The URL is marshaled as a UTF-16 string, and the zone comes back as a uint.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I4)]
	int MapUrlToZone([In][MarshalAs(UnmanagedType.LPWStr)] string pwszUrl, out uint pdwZone, [In] uint dwFlags);

	/// <summary>
	/// pbSecurityId is a raw buffer; pcbSecurityId goes in as the buffer's size and comes back as
	/// the number of bytes used.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I4)]
	int GetSecurityId([In][MarshalAs(UnmanagedType.LPWStr)] string pwszUrl, [Out] nint pbSecurityId, [In][Out] ref uint pcbSecurityId, [In] ref uint dwReserved);

	/// <summary>
	/// The policy and context are raw buffers, each passed beside its byte count.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I4)]
	int ProcessUrlAction([In][MarshalAs(UnmanagedType.LPWStr)] string pwszUrl, uint dwAction, nint pPolicy, uint cbPolicy, nint pContext, uint cbContext, uint dwFlags, uint dwReserved);

	/// <summary>
	/// Policy memory comes back through ppPolicy and its size through pcbPolicy; under COM rules
	/// the caller frees that memory with CoTaskMemFree.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I4)]
	int QueryCustomPolicy([In][MarshalAs(UnmanagedType.LPWStr)] string pwszUrl, ref Guid guidKey, out nint ppPolicy, out uint pcbPolicy, nint pContext, uint cbContext, uint dwReserved);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I4)]
	int SetZoneMapping(uint dwZone, [In][MarshalAs(UnmanagedType.LPWStr)] string lpszPattern, uint dwFlags);

	/// <summary>
	/// Zone patterns come back as a COM string enumerator.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I4)]
	int GetZoneMappings([In] uint dwZone, out IEnumString ppenumString, [In] uint dwFlags);
}
