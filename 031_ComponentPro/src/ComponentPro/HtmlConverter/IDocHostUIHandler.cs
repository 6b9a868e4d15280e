/*
 * Declares the MSHTML host UI-handler COM interface by its standard IID. A host object implements
 * it to handle context menus, host info, UI activation, accelerators, drag-and-drop, the external
 * object, URL translation and data filtering. Member order must match the native vtable, so
 * inserting or reordering methods sends calls to the wrong slot.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ComponentPro.HtmlConverter.Natives;

namespace ComponentPro.HtmlConverter;

[ComImport]
[Guid("bd3f23c0-d43e-11cf-893b-00aa00bdce1a")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IDocHostUIHandler
{
	/// <summary>
	/// Each PreserveSig method passes its int straight back as the HRESULT.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	int ShowContextMenu(uint dwID, ref _DZN ppt, [MarshalAs(UnmanagedType.IUnknown)] object pcmdtReserved, [MarshalAs(UnmanagedType.IDispatch)] object pdispReserved);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int GetHostInfo(ref DOCHOSTUIINFO pInfo);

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
	int ResizeBorder(ref _EZN prcBorder, [MarshalAs(UnmanagedType.Interface)] IntPtr pUIWindow, int fFrameWindow);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int TranslateAccelerator(ref tagMSG lpMsg, ref Guid pguidCmdGroup, uint nCmdID);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int GetOptionKeyPath(ref string pchKey, uint dw);

	/// <summary>
	/// GetDropTarget has no PreserveSig, so interop reports success, or any thrown exception, as
	/// its HRESULT.
	/// </summary>
	void GetDropTarget(IntPtr pDropTarget, out IntPtr ppDropTarget);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int GetExternal(ref object ppDispatch);

	/// <summary>
	/// The URL arrives as a reference to its first UTF-16 code unit, not as a string.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	int TranslateUrl(uint dwTranslate, ref ushort pchURLIn, IntPtr ppchURLOut);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int FilterDataObject(IDataObject pDO, ref IDataObject ppDORet);
}
