/*
 * Declares the OLE object COM interface by its standard IID. Every method returns void, so a
 * failing HRESULT surfaces as an exception. Members must stay in native vtable order, or calls
 * reach the wrong method.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ComponentPro.PdfViewer;

[ComImport]
[Guid("00000112-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IOleObject
{
	/// <summary>
	/// Passes a _M9N as the object's client site.
	/// </summary>
	void SetClientSite(_M9N pClientSite);

	void GetClientSite(_M9N ppClientSite);

	void SetHostNames(object szContainerApp, object szContainerObj);

	void Close(uint dwSaveOption);

	void SetMoniker(uint dwWhichMoniker, object pmk);

	void GetMoniker(uint dwAssign, uint dwWhichMoniker, object ppmk);

	void InitFromData(IDataObject pDataObject, bool fCreation, uint dwReserved);

	void GetClipboardData(uint dwReserved, IDataObject ppDataObject);

	void DoVerb(uint iVerb, uint lpmsg, object pActiveSite, uint lindex, uint hwndParent, uint lprcPosRect);

	void EnumVerbs(object ppEnumOleVerb);

	void Update();

	void IsUpToDate();

	void GetUserClassID(uint pClsid);

	void GetUserType(uint dwFormOfType, uint pszUserType);

	void SetExtent(uint dwDrawAspect, uint psizel);

	void GetExtent(uint dwDrawAspect, uint psizel);

	void Advise(object pAdvSink, uint pdwConnection);

	void Unadvise(uint dwConnection);

	void EnumAdvise(object ppenumAdvise);

	void GetMiscStatus(uint dwAspect, uint pdwStatus);

	void SetColorScheme(object pLogpal);
}
