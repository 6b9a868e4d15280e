using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The tables of the story TableStream reads at the FIB's annotation fields (PlcfandRef at c_K95/c_M95, PlcfandTxt
/// at c_L95/c_N95): the positions of the references in the main text, each with its 30-byte entry (the author's
/// initials, the author's index, the bookmark tag; kept as read), and the positions of their texts.
/// </summary>
[CLSCompliant(false)]
internal class AnnotationTables : NoteTables
{
    private const int EntrySize = 30;

    private readonly List<byte[]> entries = new List<byte[]>();

    internal AnnotationTables()
    {
    }

    internal AnnotationTables(Stream stream, Fib header)
        : base(stream, header)
    {
    }

    protected override void c_WA7()
    {
        if (c_UA7.c_M95 > 0)
        {
            c_CLO.BaseStream.Position = c_UA7.c_K95;
            c_WA7(c_UA7.c_M95, EntrySize);
        }
    }

    protected override void c_XA7(BinaryReader reader, int position, int entryIndex)
    {
        entries.Add(reader.ReadBytes(EntrySize));
        base.c_XA7(reader, position, entryIndex);
    }

    protected override void c_VA7()
    {
        if (c_UA7.c_N95 > 0)
        {
            c_CLO.BaseStream.Position = c_UA7.c_L95;
            c_VA7(c_UA7.c_N95 / 4);
        }
    }

    protected override void c_YA7()
    {
        if (entries.Count > 0)
        {
            c_UA7.c_K95 = (int)c_VGR.BaseStream.Position;
            WriteReferencePositions(c_AB7);
            foreach (byte[] entry in entries)
                c_VGR.Write(entry);
            c_UA7.c_M95 = (int)(c_VGR.BaseStream.Position - c_UA7.c_K95);
        }
    }

    protected override void c_BB7()
    {
        if (c_CB7.Count > 0)
        {
            c_UA7.c_L95 = (int)c_VGR.BaseStream.Position;
            WriteTextPositions();
            c_UA7.c_N95 = (int)(c_VGR.BaseStream.Position - c_UA7.c_L95);
        }
    }
}
