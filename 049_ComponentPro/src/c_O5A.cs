// Written from its callers (PositionTableBase, FormFieldData, WordDocument, c.GCB, c_EXA): small .doc helpers: a PLC
// reader (c_O5A), ANSI text (c_HDB), the document's XML schema (c_JDB), the Windows property storage API (c_LTA)
// and the document summary's property ids (c_WTA).
using System;
using System.IO;
using System.Text;
using System.Xml.Schema;
using ComponentPro.Word;

/// <summary>Reads a PLC (n+1 character positions, then n entries of entrySize bytes) and hands each entry to the
/// callback, with its position and the next one; the callback reads the entry from a reader over its bytes.</summary>
internal static class c_O5A
{
    internal static void c_TYB(BinaryReader reader, int length, int entrySize, c_P5A onEntry)
    {
        int count = (length - 4) / (4 + entrySize);
        if (count <= 0)
            return;
        int[] positions = new int[count + 1];
        for (int i = 0; i <= count; i++)
            positions[i] = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            byte[] entry = reader.ReadBytes(entrySize);
            using (BinaryReader entryReader = new BinaryReader(new MemoryStream(entry)))
                onEntry(entryReader, positions[i], positions[i + 1]);
        }
    }
}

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
