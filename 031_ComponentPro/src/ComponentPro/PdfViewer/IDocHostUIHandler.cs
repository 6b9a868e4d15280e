/*
 * Declares the MSHTML host UI-handler COM interface by its standard IID, using the mshtml point
 * and rectangle types. A host implements it to control context menus, host info, UI activation,
 * accelerators, drag-and-drop, the external object, URL translation and data filtering. Methods
 * must stay in native vtable order, or calls land on the wrong slot.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using mshtml;

namespace ComponentPro.PdfViewer;

[ComImport]
[Guid("bd3f23c0-d43e-11cf-893b-00aa00bdce1a")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IDocHostUIHandler
{
	/// <summary>
	/// Each PreserveSig method returns its int directly as the HRESULT.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	int ShowContextMenu(uint dwID, ref tagPOINT ppt, [MarshalAs(UnmanagedType.IUnknown)] object pcmdtReserved, [MarshalAs(UnmanagedType.IDispatch)] object pdispReserved);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int GetHostInfo(ref _S7N pInfo);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int ShowUI(uint dwID, IntPtr pActiveObject, IntPtr pCommandTarget, IntPtr pFrame, IntPtr pDoc);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int HideUI();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int UpdateUI();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int EnableModeless(int fEnable);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int OnDocWindowActivate(int fActivate);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int OnFrameWindowActivate(int fActivate);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int ResizeBorder(ref tagRECT prcBorder, [MarshalAs(UnmanagedType.Interface)] IntPtr pUIWindow, int fFrameWindow);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int TranslateAccelerator(ref _T7N lpMsg, ref Guid pguidCmdGroup, uint nCmdID);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int GetOptionKeyPath(ref string pchKey, uint dw);

	/// <summary>
	/// GetDropTarget has no PreserveSig, so interop reports success, or a thrown exception, as its
	/// HRESULT.
	/// </summary>
	void GetDropTarget(IntPtr pDropTarget, out IntPtr ppDropTarget);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int GetExternal(ref object ppDispatch);

	/// <summary>
	/// The URL arrives as a reference to its first UTF-16 code unit rather than as a string.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	int TranslateUrl(uint dwTranslate, ref ushort pchURLIn, IntPtr ppchURLOut);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int FilterDataObject(IDataObject pDO, ref IDataObject ppDORet);
}
