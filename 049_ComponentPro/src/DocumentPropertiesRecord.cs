// Written from its callers (TableStream, WordDocument, c_GCB, DocFileWriter, DocWriter, DocxPartWriter, RtfDocumentReader): the document properties record (DOP) of a .doc file.
using System;
using System.IO;
using ComponentPro.Word;

/// <summary>
/// The document properties (DOP) as the table stream holds them. The bytes read are kept and written back;
/// the fields of the base part that the model reads and sets (facing pages, footnote and endnote positions,
/// restarts and starting numbers, the default tab width, the protection) are taken from and put into them; the
/// others (view, zoom, compatibility flags) are kept beside.
/// </summary>
[CLSCompliant(false)]
internal class DocumentPropertiesRecord
{
    /// <summary>The size of the record written for a new document (the Word 2000 form).</summary>
    private const int DefaultLength = 544;

    internal byte[] c_Y6W;

    internal bool c_T5W;                 // facing pages
    internal ushort c_KG1 = 720;         // default tab width
    internal byte c_N71;                 // footnote position (fpc)
    internal byte c_L71;                 // footnote numbering restart (rncFtn)
    internal int c_P71 = 1;              // first footnote number (nFtn)
    internal byte c_M71 = 3;             // endnote position (epc)
    internal byte c_K71;                 // endnote numbering restart (rncEdn)
    internal int c_Q71 = 1;              // first endnote number (nEdn)
    internal byte c_H71;                 // footnote number format
    internal byte c_J71 = 2;             // endnote number format
    internal bool c_T71;                 // track changes
    internal ProtectionType c_GJX = ProtectionType.NoProtection;
    internal string Password;
    internal byte c_Y5W;                 // view type
    internal byte c_Z5W;                 // zoom type
    internal ushort c_A6W = 100;         // zoom percent
    internal bool c_A9Y;                 // auto hyphenation
    internal bool c_YJY;                 // mirror margins
    internal bool c_B9Y = true;          // shade form data
    internal bool c_ZJY;                 // hide page boundaries
    internal bool c_G9Y;                 // do not expand shift-return
    internal bool c_F9Y;                 // balance single and double byte widths
    internal bool c_H9Y;                 // adjust line height in tables
    internal bool c_J9Y;                 // no HTML paragraph auto spacing

    internal DocumentPropertiesRecord()
    {
    }

    /// <summary>Reads length bytes of the record from the stream at offset.</summary>
    internal DocumentPropertiesRecord(Stream stream, int offset, int length, bool extended)
    {
        stream.Position = offset;
        c_Y6W = new byte[Math.Max(0, length)];
        stream.Read(c_Y6W, 0, c_Y6W.Length);
        if (c_Y6W.Length < 0x38) return;
        c_T5W = (c_Y6W[0] & 1) != 0;
        c_N71 = (byte)((c_Y6W[0] >> 5) & 3);
        ushort footnotes = BitConverter.ToUInt16(c_Y6W, 2);
        c_L71 = (byte)(footnotes & 3);
        c_P71 = footnotes >> 2;
        c_KG1 = BitConverter.ToUInt16(c_Y6W, 0x0A);
        ushort endnotes = BitConverter.ToUInt16(c_Y6W, 0x34);
        c_K71 = (byte)(endnotes & 3);
        c_Q71 = endnotes >> 2;
        c_M71 = (byte)(c_Y6W[0x36] & 3);
        // The protection: fLockAtn (comments), fProtEnabled (form fields), fLockRev (revisions).
        if ((c_Y6W[7] & 0x40) != 0) c_GJX = ProtectionType.AllowOnlyRevisions;
        else if ((c_Y6W[6] & 0x10) != 0) c_GJX = ProtectionType.AllowOnlyComments;
        else if ((c_Y6W[7] & 0x02) != 0) c_GJX = ProtectionType.AllowOnlyFormFields;
    }

    /// <summary>A record of the default size with its fields zero.</summary>
    internal byte[] c_Z6W
    {
        get { return new byte[DefaultLength]; }
    }

    /// <summary>Writes the record; returns its length.</summary>
    internal int c_FOB(Stream stream)
    {
        byte[] data = (byte[])(c_Y6W ?? c_Z6W).Clone();
        if (data.Length >= 0x38)
        {
            data[0] = (byte)((data[0] & ~0x61) | (c_T5W ? 1 : 0) | ((c_N71 & 3) << 5));
            BitConverter.GetBytes((ushort)((c_L71 & 3) | (c_P71 << 2))).CopyTo(data, 2);
            BitConverter.GetBytes(c_KG1).CopyTo(data, 0x0A);
            BitConverter.GetBytes((ushort)((c_K71 & 3) | (c_Q71 << 2))).CopyTo(data, 0x34);
            data[0x36] = (byte)((data[0x36] & ~3) | (c_M71 & 3));
            data[6] = (byte)((data[6] & ~0x10) | (c_GJX == ProtectionType.AllowOnlyComments ? 0x10 : 0));
            data[7] = (byte)((data[7] & ~0x42) | (c_GJX == ProtectionType.AllowOnlyFormFields ? 0x02 : 0)
                | (c_GJX == ProtectionType.AllowOnlyRevisions ? 0x40 : 0));
            if (words > 0) BitConverter.GetBytes(words).CopyTo(data, 0x26);
            if (characters > 0) BitConverter.GetBytes(characters).CopyTo(data, 0x2A);
            if (pages > 0) BitConverter.GetBytes((short)pages).CopyTo(data, 0x2E);
        }
        stream.Write(data, 0, data.Length);
        return data.Length;
    }

    private int words, characters, pages;

    /// <summary>Takes the statistics of the document's built-in properties (words, characters, pages), written at their offsets of the base part.</summary>
    internal void SetStatistics(BuiltinDocumentProperties properties)
    {
        if (properties == null) return;
        words = properties.WordCount;
        characters = properties.CharCount;
        pages = properties.PageCount;
    }

    /// <summary>Sets the protection and its password.</summary>
    internal void SetProtection(ProtectionType type, string password)
    {
        c_GJX = type;
        Password = password;
    }

    internal DocumentPropertiesRecord c_HBC()
    {
        DocumentPropertiesRecord copy = (DocumentPropertiesRecord)MemberwiseClone();
        if (c_Y6W != null) copy.c_Y6W = (byte[])c_Y6W.Clone();
        return copy;
    }
}
