/*
 * Reuses c_X9A's entry list and numbering but records its tables at a second pair of locations in
 * c_UA7. c_PC6 and c_QC6 hold the text-position block's offset and length, and c_NC6 and c_OC6
 * hold the reference block's. The load methods seek c_CLO to the offsets the save methods
 * recorded.
 */
namespace ComponentPro.Word;

using System;
using System.IO;

[CLSCompliant(false)]
internal class c_Y7A : c_X9A
{
    #region Constructor Functions

    internal c_Y7A()
    {
    }
    internal c_Y7A(Stream stream, Fib header)
        : base(stream, header)
    {
    }
    #endregion Constructor Functions
    #region Methods

    protected override void c_BB7()
    {
        if (c_CB7.Count > 0)
        {
            c_UA7.c_PC6 = (int)c_VGR.BaseStream.Position;
            WriteTextPositions();
            c_UA7.c_QC6 = (int)(c_VGR.BaseStream.Position - c_UA7.c_PC6);
        }
    }

    protected override void c_YA7()
    {
        if (c_KC7.Count > 0)
        {
            c_UA7.c_NC6 = (int)c_VGR.BaseStream.Position;
            WriteReferencePositions(c_AB7);
            short i = 0;
            for (int count = 0, totalCount = c_KC7.Count; count < totalCount; count++)
            {
                i = c_KC7[count];
                c_VGR.Write(i);
            }
            // The length counts the WriteReferencePositions output plus two bytes per short value.
            c_UA7.c_OC6 = (int)(c_VGR.BaseStream.Position - c_UA7.c_NC6);
        }
    }

    protected override void c_VA7()
    {
        int size = c_UA7.c_QC6;
        if (size > 0)
        {
            c_CLO.BaseStream.Position = (long)c_UA7.c_PC6;
            // Each text position takes four bytes, so a length of 20 gives 5 entries, and any
            // remainder is dropped.
            int totalCount = size / 4;
            c_VA7(totalCount);
        }
    }

    protected override void c_WA7()
    {
        if (c_UA7.c_OC6 > 0)
        {
            c_CLO.BaseStream.Position = (long)c_UA7.c_NC6;
            int size = c_UA7.c_OC6;
            // ReadBytes moves past the block, so the position is reset to c_NC6 before c_WA7(size,
            // 2) reads from its start.
            c_CLO.ReadBytes(size);
            c_CLO.BaseStream.Position = (long)c_UA7.c_NC6;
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
