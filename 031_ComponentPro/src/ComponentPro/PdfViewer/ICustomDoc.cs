/*
 * Imports the MSHTML custom-document interface so a host can install its IDocHostUIHandler.
 * SetUIHandler returns its HRESULT as an int.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ComponentPro.PdfViewer;

[ComImport]
[Guid("3050f3f0-98b5-11cf-bb82-00aa00bdce0b")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface ICustomDoc
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	int SetUIHandler(IDocHostUIHandler pUIHandler);
}
