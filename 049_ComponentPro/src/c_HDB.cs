// Written from its callers (FormFieldData, WordDocument, c.GCB, c_EXA): small .doc helpers: ANSI text (c_HDB), the
// document's XML schema (c_JDB), the Windows property storage API (c_LTA) and the document summary's property ids
// (c_WTA).
using System;
using System.Text;
using System.Xml.Schema;
using ComponentPro.Word;

/// <summary>Text stored in the Windows ANSI code page (1252), as the short form field strings are.</summary>
internal static class c_HDB
{
    internal static string c_BEH(byte[] bytes)
    {
        return bytes == null ? string.Empty : Encoding.GetEncoding(1252).GetString(bytes);
    }
}

/// <summary>The schema WordDocument's IXmlSerializable gives: none, as IXmlSerializable asks.</summary>
internal static class c_JDB
{
    internal static XmlSchema c_HC2()
    {
        return null;
    }
}

/// <summary>The Windows property storage API (StgCreatePropSetStg) the .doc reader tries first. It is not called:
/// the result is E_NOTIMPL, so the reader parses the property streams itself, as it does when the API fails.</summary>
internal static class c_LTA
{
    private const int NotImplemented = unchecked((int)0x80004001);

    internal static int c_JXV(IntPtr storage, uint reserved, out c_FUA propertySetStorage)
    {
        propertySetStorage = null;
        return NotImplemented;
    }
}

/// <summary>The document summary's property ids (PIDDSI: 5 lines, 6 paragraphs), as the ids BuiltinDocumentProperties
/// .c_H9X takes (it stores id as BuiltInProperty, whose document summary values are 998 + the PIDDSI).</summary>
internal static class c_WTA
{
    internal const c_VTA D = (c_VTA)(998 + 5);
    internal const c_VTA E = (c_VTA)(998 + 6);
}
