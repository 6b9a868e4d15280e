/*
 * Declares OLE close options, an IUnknown-based IOleObject COM import, and a size pair made of two
 * unsigned 32-bit values. The runtime calls the interface's methods through the vtable in
 * declaration order, so the members must keep this order. No method is PreserveSig, so a failing
 * HRESULT is raised as an exception rather than returned.
 */
using System;
using System.Runtime.InteropServices;

internal enum OleClose
{
    SaveIfDirty = 0,
    NoSave = 1,
    PromptSave = 2
}

/// <summary>
/// The runtime uses this GUID as the interface ID when it casts a COM object to this interface.
/// </summary>
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("00000112-0000-0000-C000-000000000046")]
internal interface IOleObject
{
    void SetClientSite(c_JWN clientSite);
    void GetClientSite(c_JWN clientSite);
    void SetHostNames(object containerApp, object containerObject);
    void Close(uint saveOption);
    void SetMoniker(uint whichMoniker, object moniker);
    void GetMoniker(uint assign, uint whichMoniker, object moniker);
    void InitFromData(System.Windows.Forms.IDataObject dataObject, bool creation, uint reserved);
    void GetClipboardData(uint reserved, System.Windows.Forms.IDataObject dataObject);
    void DoVerb(uint verb, uint message, object activeSite, uint index, uint parentWindow, uint positionRect);
    void EnumVerbs(object enumOleVerb);
    void Update();
    void IsUpToDate();
    void GetUserClassID(uint classId);
    void GetUserType(uint formOfType, uint userType);
    void SetExtent(uint drawAspect, uint size);
    void GetExtent(uint drawAspect, uint size);
    void Advise(object adviseSink, uint connection);
    void Unadvise(uint connection);
    void EnumAdvise(object enumAdvise);
    void GetMiscStatus(uint aspect, uint status);
    void SetColorScheme(object logPalette);
}

/// <summary>
/// The public fields are uint, which is not CLS-compliant, hence CLSCompliant(false).
/// </summary>
[ComVisible(true)]
[CLSCompliant(false)]
internal struct SizeL
{
    [MarshalAs(UnmanagedType.U4)]
    public uint Width;
    [MarshalAs(UnmanagedType.U4)]
    public uint Height;
}
