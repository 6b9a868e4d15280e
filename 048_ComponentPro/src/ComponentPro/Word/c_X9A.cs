/*
 * Keeps one short value per note entry alongside the positions handled by NoteTables: numbered
 * entries get a running count and the others get 0. On save, c_BB7 and c_YA7 write the
 * text-position and reference-position blocks through c_VGR, then record each block's start offset
 * and byte length in c_UA7. On load, c_VA7 and c_WA7 seek c_CLO back to those recorded offsets,
 * and c_XA7 reads each entry's short before the base class handles the rest.
 */
namespace ComponentPro.Word;

using System;
using System.IO;

[CLSCompliant(false)]
internal class c_X9A : NoteTables
{
    internal int c_QS7
    {
        get
        {
            return c_RS7;
        }
        set
        {
            c_RS7 = value;
        }
    }
    #region Constructor Functions

    internal c_X9A()
    {
    }

    internal c_X9A(Stream stream, Fib header)
        : base(stream, header)
    {
    }
    #endregion Constructor Functions
    #region Methods

    /// <summary>
    /// The counter is bumped before storing, so with c_US7 at 0, adding (10, true), (20, false),
    /// (30, true) stores 1, 0, 2.
    /// </summary>
    internal void c_SS7(int position, bool numbered)
    {
        c_SA7.Add(position);
        if (numbered)
        {
            c_US7++;
        }
        c_KC7.Add((short)(numbered ? c_US7 : 0));
    }

    internal int c_OA7(int index)
    {
        return c_KC7[index];
    }

    protected override void c_BB7()
    {
        if (c_CB7.Count > 0)
        {
            // The start offset is recorded first so the length below is exactly the bytes WriteTextPositions
            // wrote.
            c_UA7.c_H95 = (int)c_VGR.BaseStream.Position;
            WriteTextPositions();
            c_UA7.c_J95 = (int)(c_VGR.BaseStream.Position - c_UA7.c_H95);
        }
    }

    protected override void c_YA7()
    {
        if (c_KC7.Count > 0)
        {
            c_UA7.c_F95 = (int)c_VGR.BaseStream.Position;
            WriteReferencePositions(c_AB7);
            // The shorts follow the reference positions, so the length computed below covers both.
            foreach (short value in c_KC7)
            {
                c_VGR.Write(value);
            }
            c_UA7.c_G95 = (int)(c_VGR.BaseStream.Position - c_UA7.c_F95);
        }
    }

    protected override void c_VA7()
    {
        int szie = c_UA7.c_J95;
        if (szie > 0)
        {
            c_CLO.BaseStream.Position = c_UA7.c_H95;
            int totalCount = szie / 4;
            c_VA7(totalCount);
        }
    }

    protected override void c_WA7()
    {
        if (c_UA7.c_G95 > 0)
        {
            c_CLO.BaseStream.Position = (long)c_UA7.c_F95;
            int size = c_UA7.c_G95;
            c_CLO.ReadBytes(size);
            c_CLO.BaseStream.Position = (long)c_UA7.c_F95;
            c_WA7(size, 2);
            base.c_WA7();
        }
    }
    #endregion

    protected override void c_XA7(BinaryReader reader, int position, int entryIndex)
    {
        c_KC7.Add(reader.ReadInt16());
        base.c_XA7(reader, position, entryIndex);
    }
}
