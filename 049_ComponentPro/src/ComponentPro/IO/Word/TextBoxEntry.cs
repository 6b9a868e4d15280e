using System;
using System.IO;

namespace ComponentPro.IO.Word
{
    /// <summary>
    /// A text box entry of the .doc text box tables (FTXBXS, 22 bytes, one per text box in PlcftxbxTxt): the count of
    /// text boxes in its chain (c_X56), the reuse count and flag, a reserved word (c_UZJ; Word writes all ones), the
    /// shape identifier of the text box (c_A66) and the undo identifier. Read and written field by field.
    /// </summary>
    [CLSCompliant(false)]
    internal class TextBoxEntry : BinaryRecord
    {
        internal const int c_R56 = 22;

        private int chainCount;
        private int reuseCount;
        private short reusable;
        private uint reserved;
        private int shapeId;
        private int undoId;

        internal TextBoxEntry()
        {
        }

        internal TextBoxEntry(Stream stream)
        {
            chainCount = c_SKE(stream);
            reuseCount = c_SKE(stream);
            reusable = c_UKE(stream);
            reserved = ReadUInt32(stream);
            shapeId = c_SKE(stream);
            undoId = c_SKE(stream);
        }

        internal int c_X56
        {
            get { return chainCount; }
            set { chainCount = value; }
        }

        internal uint c_UZJ
        {
            get { return reserved; }
            set { reserved = value; }
        }

        internal int c_A66
        {
            get { return shapeId; }
            set { shapeId = value; }
        }

        internal void c_FOB(Stream stream)
        {
            c_KRC(stream, chainCount);
            c_KRC(stream, reuseCount);
            c_TKE(stream, reusable);
            WriteUInt32(stream, reserved);
            c_KRC(stream, shapeId);
            c_KRC(stream, undoId);
        }
    }
}
