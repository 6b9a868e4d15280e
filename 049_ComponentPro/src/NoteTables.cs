using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The base of a note story's tables in the .doc table stream (footnotes, endnotes): the reference table (a PLC:
/// the character positions of the references in the main text, c_SA7, closed by c_AB7, then one entry each, which
/// a subclass reads in c_XA7) and the text table (the positions where each note's text starts in the story, c_CB7).
/// A subclass knows the FIB fields that place them (c_WA7, c_VA7 to read; c_YA7, c_BB7 to write).
/// </summary>
[CLSCompliant(false)]
internal abstract class NoteTables
{
    protected Fib c_UA7;
    protected BinaryReader c_CLO;
    protected BinaryWriter c_VGR;
    protected List<int> c_SA7 = new List<int>();
    protected List<short> c_KC7 = new List<short>();
    protected List<int> c_CB7 = new List<int>();
    protected int c_AB7;
    protected int c_RS7;
    protected int c_US7;

    protected NoteTables()
    {
    }

    // Reads the tables from the table stream at the FIB's offsets.
    protected NoteTables(Stream stream, Fib header)
    {
        c_UA7 = header;
        c_CLO = new BinaryReader(stream);
        c_WA7();
        c_VA7();
    }

    // The text table's entries up to the story's end: one per note and the end of the last (its one more CP left
    // out), as the story readers count them (they read c_WLC - 1 notes, and entry c_WLC - 1 ends the story).
    internal int c_WLC
    {
        get { return Math.Max(c_CB7.Count - 1, 0); }
    }

    // Whether a note's reference stands at this position of the main text (the story readers ask it per run).
    internal bool c_YS7(int position)
    {
        return c_SA7.Contains(position);
    }

    // Whether the reference at this position is auto-numbered (its entry is not 0).
    internal bool IsAutoNumbered(int position)
    {
        int index = c_SA7.IndexOf(position);
        return index >= 0 && index < c_KC7.Count && c_KC7[index] != 0;
    }

    // The position in the story where note index's text starts (the last one ends the story).
    internal int c_AT7(int index)
    {
        return c_CB7[index];
    }

    // A writer adds where a note's text starts in the story (and, last, where the story ends).
    internal void c_ZS7(int position)
    {
        c_CB7.Add(position);
    }

    // Writes the tables to the table stream, setting the FIB's offsets and lengths.
    internal void c_FOB(Stream stream, Fib header)
    {
        c_UA7 = header;
        c_VGR = new BinaryWriter(stream);
        c_YA7();
        c_BB7();
        c_VGR.Flush();
    }

    // Reads the reference table: its positions, then its entries of entrySize bytes.
    protected void c_WA7(int size, int entrySize)
    {
        int count = (size - 4) / (4 + entrySize);
        int[] positions = new int[count];
        for (int i = 0; i < count; i++)
            positions[i] = c_CLO.ReadInt32();
        c_AB7 = c_CLO.ReadInt32();
        for (int i = 0; i < count; i++)
            c_XA7(c_CLO, positions[i], i);
    }

    // Reads one reference's entry; the position joins the references.
    protected virtual void c_XA7(BinaryReader reader, int position, int entryIndex)
    {
        c_SA7.Add(position);
    }

    // Reads count text positions.
    protected void c_VA7(int count)
    {
        for (int i = 0; i < count; i++)
            c_CB7.Add(c_CLO.ReadInt32());
    }

    // Writes the references' positions and the closing one (past the last reference where none was read).
    protected void WriteReferencePositions(int last)
    {
        foreach (int position in c_SA7)
            c_VGR.Write(position);
        if (c_SA7.Count > 0 && last <= c_SA7[c_SA7.Count - 1])
            last = c_SA7[c_SA7.Count - 1] + 1;
        c_VGR.Write(last);
    }

    // Writes the text positions.
    protected void WriteTextPositions()
    {
        foreach (int position in c_CB7)
            c_VGR.Write(position);
    }

    protected virtual void c_WA7()
    {
    }

    protected abstract void c_VA7();

    protected abstract void c_YA7();

    protected abstract void c_BB7();
}
