// Written from its callers (FormFieldData, WordDocument): ANSI text (Windows1252Text) and the document's XML schema (WordDocumentSchema).
using System;
using System.Text;
using System.Xml.Schema;
using ComponentPro.Word;

/// <summary>Text stored in the Windows ANSI code page (1252), as the short form field strings are.</summary>
internal static class Windows1252Text
{
    internal static string c_BEH(byte[] bytes)
    {
        return bytes == null ? string.Empty : Encoding.GetEncoding(1252).GetString(bytes);
    }
}

/// <summary>The schema WordDocument's IXmlSerializable gives: none, as IXmlSerializable asks.</summary>
internal static class WordDocumentSchema
{
    internal static XmlSchema c_HC2()
    {
        return null;
    }
}
