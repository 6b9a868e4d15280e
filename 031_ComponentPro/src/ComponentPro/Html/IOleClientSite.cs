using System.Runtime.InteropServices;

namespace ComponentPro.Html;

/// <summary>
/// GUID and member order bind the native vtable. Calls return HRESULTs as ints.
/// </summary>
[ComImport]
[Guid("00000118-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IOleClientSite
{
	int SaveObject();

	int GetMoniker(uint dwAssign, uint dwWhichMoniker, object ppmk);

	int GetContainer(object ppContainer);

	int ShowObject();

	int OnShowWindow(bool fShow);

	int RequestNewObjectLayout();
}
