// Written from their callers (the text stream DocTextStream, ParagraphFkp, DocContentWriter, DocFileWriter, c_T5A): the formatting exceptions of the .doc format as its formatted disk pages and section table hold them.
using System;
using System.IO;
using ComponentPro.DF.DocumentModel.Word.Main;
using ComponentPro.Win32;
using ComponentPro.Word;

/// <summary>
/// A paragraph's properties in a formatted disk page (PAPX in an FKP): a count byte (the words of the
/// data, or 0 and a second count byte), then the style index and the sprms.
/// </summary>
[CLSCompliant(false)]
internal class FkpParagraphProperties : Papx
{
    internal FkpParagraphProperties()
    {
    }

    internal FkpParagraphProperties(Papx source)
    {
        if (source == null) return;
        Header = source.Header;
        Grpprl = source.Sprms;
    }

    private int DataLength { get { return 2 + Sprms.c_QYB; } }

    /// <summary>The bytes taken on the page: even, counting the count bytes.</summary>
    internal override int c_QYB
    {
        get { return DataLength % 2 != 0 ? DataLength + 1 : DataLength + 2; }
    }

    internal override void c_ZCC(byte[] page, int offset)
    {
        int cb = page[offset++];
        int length = cb != 0 ? cb * 2 - 1 : page[offset++] * 2;
        Header = BitConverter.ToUInt16(page, offset);
        Sprms.c_ZCC(page, offset + 2, length - 2);
    }

    internal override int c_CBC(byte[] page, int offset)
    {
        int start = offset;
        if (DataLength % 2 != 0) page[offset++] = (byte)((DataLength + 1) / 2);
        else
        {
            page[offset++] = 0;
            page[offset++] = (byte)(DataLength / 2);
        }
        BitConverter.GetBytes(Header).CopyTo(page, offset);
        Sprms.c_CBC(page, offset + 2);
        return c_QYB;
    }

    internal void c_CBC(BinaryWriter writer, Stream stream)
    {
        byte[] data = new byte[c_QYB];
        c_CBC(data, 0);
        writer.Write(data);
    }

    /// <summary>Writes the sprms alone (as the data stream holds a paragraph's huge property list).</summary>
    internal void WriteSprms(Stream stream)
    {
        WriteGrpprl(stream);
    }
}

/// <summary>
/// A formatted disk page of character properties (CHPX FKP): the run limits, a word offset for each run
/// and each run's properties (a count byte and the sprms), the run count in the last byte.
/// </summary>
[CLSCompliant(false)]
internal class CharacterFkp
{
    private uint[] limits = new uint[1];
    private Chpx[] runs = new Chpx[0];

    internal CharacterFkp()
    {
    }

    internal CharacterFkp(c_P6A page)
    {
        byte[] data = page.c_VW5;
        int count = page.c_WLC;
        c_UW5 = count;
        Buffer.BlockCopy(data, 0, limits, 0, (count + 1) * 4);
        for (int i = 0; i < count; i++)
        {
            int offset = data[(count + 1) * 4 + i] * 2;
            runs[i] = offset == 0 ? new Chpx() : new Chpx(data, offset);
        }
    }

    internal uint[] c_TW5 { get { return limits; } }

    internal Chpx[] c_G4A { get { return runs; } }

    /// <summary>The count of runs; setting it makes the page empty with room for that many.</summary>
    internal int c_UW5
    {
        get { return runs.Length; }
        set
        {
            runs = new Chpx[value];
            limits = new uint[value + 1];
        }
    }

    /// <summary>Writes the page (512 bytes) from the stream's position: the properties placed downward from the end, a run whose properties equal an earlier one's sharing its offset.</summary>
    internal void c_BX5(BinaryWriter writer, Stream stream)
    {
        byte[] page = new byte[c_P6A.c_OT5];
        int count = runs.Length;
        Buffer.BlockCopy(limits, 0, page, 0, (count + 1) * 4);
        int top = c_P6A.c_OT5 - 1;
        for (int i = 0; i < count; i++)
        {
            Chpx run = runs[i];
            int shared = -1;
            for (int j = 0; j < i; j++)
                if (runs[j] != null && run != null && run.c_QYB == runs[j].c_QYB && run.c_JW5 == runs[j].c_JW5 && run.c_YRG(runs[j])) { shared = j; break; }
            if (shared >= 0)
            {
                page[(count + 1) * 4 + i] = page[(count + 1) * 4 + shared];
                continue;
            }
            if (run == null || run.c_QYB <= 1)
            {
                page[(count + 1) * 4 + i] = 0;
                continue;
            }
            int size = run.c_QYB;
            top -= size;
            if (top % 2 != 0) top--;
            run.c_CBC(page, top);
            page[(count + 1) * 4 + i] = (byte)(top / 2);
        }
        page[c_P6A.c_OT5 - 1] = (byte)count;
        writer.Write(page);
    }
}

/// <summary>A section's properties (SEPX): the byte count and the sprms, at the offset the section table gives.</summary>
[CLSCompliant(false)]
internal class SectionPropertiesRecord : BinaryRecord
{
    private SprmList sprms = new SprmList();

    /// <summary>Empty section properties (a section whose descriptor has none).</summary>
    internal SectionPropertiesRecord(bool empty)
    {
    }

    internal SectionPropertiesRecord(SprmList properties)
    {
        if (properties != null) sprms = properties;
    }

    internal SectionPropertiesRecord(Stream stream)
    {
        int length = c_UKE(stream);
        byte[] data = new byte[Math.Max(0, length)];
        stream.Read(data, 0, data.Length);
        if (data.Length > 0) sprms.c_ZCC(data, 0, data.Length);
    }

    internal SprmList Sprms { get { return sprms; } }

    internal override int c_QYB { get { return 2 + sprms.c_QYB; } }

    internal override int c_CBC(Stream stream)
    {
        byte[] data = new byte[sprms.c_QYB];
        sprms.c_CBC(data, 0);
        c_TKE(stream, (short)data.Length);
        stream.Write(data, 0, data.Length);
        return 2 + data.Length;
    }
}
