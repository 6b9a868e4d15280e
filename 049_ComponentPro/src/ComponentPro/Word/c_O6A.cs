// Written from its only caller, 049's c_P4A: the FIB (File Information Block) of a .doc file as one record: the
// base (FibBase, then csw), the 16-bit words (fibRgW97), the 32-bit values (fibRgLw97) and the offset/length pairs
// (fibRgFcLcb97), each preceded by its count; what a later Word version adds past them is kept as read.
using System;
using System.IO;

[CLSCompliant(false)]
internal class c_O6A : FixedSizeStructure
{
    private const int BaseSize = 32;
    private const int WordCount = 14;
    private const int LongCount = 22;
    private const int PairCount = 93;

    internal readonly Base c_UTB = new Base();
    internal readonly Words c_K75 = new Words();
    internal readonly Longs c_A85 = new Longs();
    internal readonly FcLcbs c_A95 = new FcLcbs();
    /// <summary>cslw: the number of 32-bit values.</summary>
    internal ushort c_Z75 = LongCount;
    /// <summary>cbRgFcLcb: the number of offset/length pairs.</summary>
    internal ushort c_Y85 = PairCount;
    /// <summary>cswNew and what follows it (read only by the extended read), kept as read.</summary>
    private byte[] tail = new byte[0];

    internal c_O6A()
    {
        c_UTB.c_J75 = WordCount;
    }

    internal override int c_QYB
    {
        get { return BaseSize + 2 + c_UTB.c_J75 * 2 + 2 + c_Z75 * 4 + 2 + c_Y85 * 8 + tail.Length; }
    }

    internal override void c_ZCC(byte[] data, int offset)
    {
        Parse(data, offset, true);
    }

    /// <summary>Reads the FIB from the stream's position; the extended read also keeps what follows the pairs
    /// (cswNew and the newer versions' words).</summary>
    internal void c_ZCC(Stream stream, bool extended)
    {
        BinaryReader reader = new BinaryReader(stream);
        MemoryStream buffer = new MemoryStream();
        buffer.Write(reader.ReadBytes(BaseSize), 0, BaseSize);
        CopyCounted(reader, buffer, 2);
        CopyCounted(reader, buffer, 4);
        CopyCounted(reader, buffer, 8);
        if (extended && stream.Position + 2 <= stream.Length)
            CopyCounted(reader, buffer, 2);
        Parse(buffer.ToArray(), 0, extended);
    }

    private static void CopyCounted(BinaryReader reader, MemoryStream buffer, int itemSize)
    {
        ushort count = reader.ReadUInt16();
        buffer.Write(BitConverter.GetBytes(count), 0, 2);
        byte[] items = reader.ReadBytes(count * itemSize);
        buffer.Write(items, 0, items.Length);
    }

    private void Parse(byte[] data, int offset, bool extended)
    {
        c_UTB.Read(data, ref offset);
        c_K75.c_QYB = c_UTB.c_J75;
        c_K75.Read(data, ref offset);
        c_Z75 = ReadUInt16(data, ref offset);
        c_A85.c_QYB = c_Z75;
        c_A85.Read(data, ref offset);
        c_Y85 = ReadUInt16(data, ref offset);
        c_A95.c_QYB = c_Y85;
        c_A95.Read(data, ref offset);
        tail = new byte[0];
        if (extended && offset + 2 <= data.Length)
        {
            int cswNew = BitConverter.ToUInt16(data, offset);
            int size = Math.Min(2 + cswNew * 2, data.Length - offset);
            tail = c_VHE(data, size, ref offset);
        }
    }

    /// <summary>Writes the FIB at offset, each block with the count the record holds; returns the bytes written.</summary>
    internal override int c_CBC(byte[] data, int offset)
    {
        int start = offset;
        c_UTB.Write(data, ref offset);
        c_K75.c_QYB = c_UTB.c_J75;
        c_K75.Write(data, ref offset);
        WriteUInt16(data, ref offset, c_Z75);
        c_A85.c_QYB = c_Z75;
        c_A85.Write(data, ref offset);
        WriteUInt16(data, ref offset, c_Y85);
        c_A95.c_QYB = c_Y85;
        c_A95.Write(data, ref offset);
        c_B05(data, ref offset, tail);
        return offset - start;
    }

    /// <summary>A block of c_QYB items of ItemSize bytes: the fixed fields first, the items past them kept in Extra
    /// (zeros where the count asks for more than were read).</summary>
    internal abstract class CountedBlock
    {
        internal int c_QYB;
        internal byte[] Extra = new byte[0];

        protected abstract int FixedCount { get; }
        protected abstract int ItemSize { get; }
        protected abstract void ReadFields(byte[] data, ref int offset);
        protected abstract void WriteFields(byte[] data, ref int offset);

        internal void Read(byte[] data, ref int offset)
        {
            byte[] items = new byte[Math.Max(c_QYB, FixedCount) * ItemSize];
            Array.Copy(data, offset, items, 0, Math.Max(0, Math.Min(c_QYB * ItemSize, data.Length - offset)));
            offset += c_QYB * ItemSize;
            int position = 0;
            ReadFields(items, ref position);
            Extra = new byte[Math.Max(0, c_QYB - FixedCount) * ItemSize];
            Array.Copy(items, position, Extra, 0, Extra.Length);
        }

        internal void Write(byte[] data, ref int offset)
        {
            byte[] items = new byte[Math.Max(c_QYB, FixedCount) * ItemSize];
            int position = 0;
            WriteFields(items, ref position);
            Array.Copy(Extra, 0, items, position, Math.Min(Extra.Length, items.Length - position));
            Array.Copy(items, 0, data, offset, c_QYB * ItemSize);
            offset += c_QYB * ItemSize;
        }
    }

    /// <summary>The offset/length pairs: fibRgFcLcb97 in c_B95, then the newer versions' pairs.</summary>
    internal class FcLcbs
    {
        internal readonly FcLcb97 c_B95 = new FcLcb97();
        internal int c_QYB { get { return c_B95.c_QYB; } set { c_B95.c_QYB = value; } }
        internal void Read(byte[] data, ref int offset) { c_B95.Read(data, ref offset); }
        internal void Write(byte[] data, ref int offset) { c_B95.Write(data, ref offset); }
    }

    /// <summary>FibBase (32 bytes) and csw, the number of 16-bit words that follows.</summary>
    internal class Base
    {
        internal ushort c_D65;
        internal ushort c_E65;
        internal ushort c_F65;
        internal ushort c_KFH;
        internal short c_G65;
        internal ushort c_J65;
        internal ushort c_U65;
        internal int c_V65;
        internal byte c_W65;
        internal byte c_Y65;
        internal ushort c_E75;
        internal ushort c_F75;
        internal uint c_G75;
        internal uint c_H75;
        internal ushort c_J75;

        internal void Read(byte[] data, ref int offset)
        {
            c_D65 = ReadUInt16(data, ref offset);
            c_E65 = ReadUInt16(data, ref offset);
            c_F65 = ReadUInt16(data, ref offset);
            c_KFH = ReadUInt16(data, ref offset);
            c_G65 = c_UKE(data, ref offset);
            c_J65 = ReadUInt16(data, ref offset);
            c_U65 = ReadUInt16(data, ref offset);
            c_V65 = c_SKE(data, ref offset);
            c_W65 = data[offset++];
            c_Y65 = data[offset++];
            c_E75 = ReadUInt16(data, ref offset);
            c_F75 = ReadUInt16(data, ref offset);
            c_G75 = ReadUInt32(data, ref offset);
            c_H75 = ReadUInt32(data, ref offset);
            c_J75 = ReadUInt16(data, ref offset);
        }

        internal void Write(byte[] data, ref int offset)
        {
            WriteUInt16(data, ref offset, c_D65);
            WriteUInt16(data, ref offset, c_E65);
            WriteUInt16(data, ref offset, c_F65);
            WriteUInt16(data, ref offset, c_KFH);
            c_TKE(data, ref offset, c_G65);
            WriteUInt16(data, ref offset, c_J65);
            WriteUInt16(data, ref offset, c_U65);
            c_KRC(data, ref offset, c_V65);
            data[offset++] = c_W65;
            data[offset++] = c_Y65;
            WriteUInt16(data, ref offset, c_E75);
            WriteUInt16(data, ref offset, c_F75);
            WriteUInt32(data, ref offset, c_G75);
            WriteUInt32(data, ref offset, c_H75);
            WriteUInt16(data, ref offset, c_J75);
        }
    }

    /// <summary>fibRgW97: 16-bit words (the last is lidFE).</summary>
    internal class Words : CountedBlock
    {
        internal Words() { c_QYB = WordCount; }
        protected override int FixedCount { get { return WordCount; } }
        protected override int ItemSize { get { return 2; } }
        internal ushort c_M75;
        internal ushort c_L75;
        internal ushort c_N75;
        internal ushort c_O75;
        internal short c_P75;
        internal short c_Q75;
        internal short c_R75;
        internal short c_S75;
        internal short c_T75;
        internal short c_U75;
        internal short c_V75;
        internal short c_W75;
        internal short c_X75;
        internal short c_Y75;

        protected override void ReadFields(byte[] data, ref int offset)
        {
            c_M75 = ReadUInt16(data, ref offset);
            c_L75 = ReadUInt16(data, ref offset);
            c_N75 = ReadUInt16(data, ref offset);
            c_O75 = ReadUInt16(data, ref offset);
            c_P75 = c_UKE(data, ref offset);
            c_Q75 = c_UKE(data, ref offset);
            c_R75 = c_UKE(data, ref offset);
            c_S75 = c_UKE(data, ref offset);
            c_T75 = c_UKE(data, ref offset);
            c_U75 = c_UKE(data, ref offset);
            c_V75 = c_UKE(data, ref offset);
            c_W75 = c_UKE(data, ref offset);
            c_X75 = c_UKE(data, ref offset);
            c_Y75 = c_UKE(data, ref offset);
        }

        protected override void WriteFields(byte[] data, ref int offset)
        {
            WriteUInt16(data, ref offset, c_M75);
            WriteUInt16(data, ref offset, c_L75);
            WriteUInt16(data, ref offset, c_N75);
            WriteUInt16(data, ref offset, c_O75);
            c_TKE(data, ref offset, c_P75);
            c_TKE(data, ref offset, c_Q75);
            c_TKE(data, ref offset, c_R75);
            c_TKE(data, ref offset, c_S75);
            c_TKE(data, ref offset, c_T75);
            c_TKE(data, ref offset, c_U75);
            c_TKE(data, ref offset, c_V75);
            c_TKE(data, ref offset, c_W75);
            c_TKE(data, ref offset, c_X75);
            c_TKE(data, ref offset, c_Y75);
        }
    }

    /// <summary>fibRgLw97: 32-bit values (cbMac, then the stories' character counts c_E85 ...).</summary>
    internal class Longs : CountedBlock
    {
        internal Longs() { c_QYB = LongCount; }
        protected override int FixedCount { get { return LongCount; } }
        protected override int ItemSize { get { return 4; } }
        internal int c_B85;
        internal int c_C85;
        internal int c_D85;
        internal int c_E85;
        internal int c_F85;
        internal int c_G85;
        internal int c_H85;
        internal int c_J85;
        internal int c_K85;
        internal int c_M85;
        internal int c_L85;
        internal int c_N85;
        internal int c_O85;
        internal int c_P85;
        internal int c_Q85;
        internal int c_R85;
        internal int c_S85;
        internal int c_T85;
        internal int c_U85;
        internal int c_V85;
        internal int c_W85;
        internal int c_X85;

        protected override void ReadFields(byte[] data, ref int offset)
        {
            c_B85 = c_SKE(data, ref offset);
            c_C85 = c_SKE(data, ref offset);
            c_D85 = c_SKE(data, ref offset);
            c_E85 = c_SKE(data, ref offset);
            c_F85 = c_SKE(data, ref offset);
            c_G85 = c_SKE(data, ref offset);
            c_H85 = c_SKE(data, ref offset);
            c_J85 = c_SKE(data, ref offset);
            c_K85 = c_SKE(data, ref offset);
            c_M85 = c_SKE(data, ref offset);
            c_L85 = c_SKE(data, ref offset);
            c_N85 = c_SKE(data, ref offset);
            c_O85 = c_SKE(data, ref offset);
            c_P85 = c_SKE(data, ref offset);
            c_Q85 = c_SKE(data, ref offset);
            c_R85 = c_SKE(data, ref offset);
            c_S85 = c_SKE(data, ref offset);
            c_T85 = c_SKE(data, ref offset);
            c_U85 = c_SKE(data, ref offset);
            c_V85 = c_SKE(data, ref offset);
            c_W85 = c_SKE(data, ref offset);
            c_X85 = c_SKE(data, ref offset);
        }

        protected override void WriteFields(byte[] data, ref int offset)
        {
            c_KRC(data, ref offset, c_B85);
            c_KRC(data, ref offset, c_C85);
            c_KRC(data, ref offset, c_D85);
            c_KRC(data, ref offset, c_E85);
            c_KRC(data, ref offset, c_F85);
            c_KRC(data, ref offset, c_G85);
            c_KRC(data, ref offset, c_H85);
            c_KRC(data, ref offset, c_J85);
            c_KRC(data, ref offset, c_K85);
            c_KRC(data, ref offset, c_M85);
            c_KRC(data, ref offset, c_L85);
            c_KRC(data, ref offset, c_N85);
            c_KRC(data, ref offset, c_O85);
            c_KRC(data, ref offset, c_P85);
            c_KRC(data, ref offset, c_Q85);
            c_KRC(data, ref offset, c_R85);
            c_KRC(data, ref offset, c_S85);
            c_KRC(data, ref offset, c_T85);
            c_KRC(data, ref offset, c_U85);
            c_KRC(data, ref offset, c_V85);
            c_KRC(data, ref offset, c_W85);
            c_KRC(data, ref offset, c_X85);
        }
    }

    /// <summary>fibRgFcLcb97: the offsets and lengths of the table stream's structures.</summary>
    internal class FcLcb97 : CountedBlock
    {
        internal FcLcb97() { c_QYB = PairCount; }
        protected override int FixedCount { get { return PairCount; } }
        protected override int ItemSize { get { return 8; } }
        internal int c_Z85;
        internal uint c_C95;
        internal int c_D95;
        internal uint c_E95;
        internal int c_F95;
        internal uint c_G95;
        internal int c_H95;
        internal uint c_J95;
        internal int c_K95;
        internal uint c_M95;
        internal int c_L95;
        internal uint c_N95;
        internal int c_O95;
        internal uint c_P95;
        internal int c_Q95;
        internal uint c_R95;
        internal int c_S95;
        internal uint c_T95;
        internal int c_U95;
        internal uint c_V95;
        internal int c_W95;
        internal uint c_X95;
        internal int c_Y95;
        internal uint c_Z95;
        internal int c_AA6;
        internal uint c_BA6;
        internal int c_CA6;
        internal uint c_DA6;
        internal int c_EA6;
        internal uint c_FA6;
        internal int c_GA6;
        internal uint c_HA6;
        internal int c_JA6;
        internal uint c_KA6;
        internal int c_MA6;
        internal uint c_LA6;
        internal int c_NA6;
        internal uint c_OA6;
        internal int c_PA6;
        internal uint c_QA6;
        internal int c_RA6;
        internal uint c_SA6;
        internal int c_RS5;
        internal uint c_SS5;
        internal int c_YR5;
        internal uint c_BS5;
        internal int c_CS5;
        internal uint c_DS5;
        internal int c_TA6;
        internal uint c_UA6;
        internal int c_VA6;
        internal uint c_WA6;
        internal int c_XA6;
        internal uint c_YA6;
        internal int c_ZA6;
        internal uint c_AB6;
        internal int c_BB6;
        internal uint c_CB6;
        internal int c_DB6;
        internal uint c_EB6;
        internal int c_FB6;
        internal uint c_GB6;
        internal int c_HB6;
        internal uint c_JB6;
        internal int c_KB6;
        internal uint c_MB6;
        internal int c_LB6;
        internal uint c_NB6;
        internal int c_OB6;
        internal uint c_PB6;
        internal int c_QB6;
        internal uint c_RB6;
        internal int c_SB6;
        internal uint c_TB6;
        internal int c_UB6;
        internal uint c_VB6;
        internal int c_WB6;
        internal uint c_XB6;
        internal int c_YB6;
        internal uint c_ZB6;
        internal int c_AC6;
        internal uint c_BC6;
        internal int c_CC6;
        internal uint c_DC6;
        internal int c_EC6;
        internal uint c_FC6;
        internal int c_GC6;
        internal uint c_HC6;
        internal int c_JC6;
        internal uint c_KC6;
        internal int c_MC6;
        internal uint c_LC6;
        internal int c_NC6;
        internal uint c_OC6;
        internal int c_PC6;
        internal uint c_QC6;
        internal int c_RC6;
        internal uint c_SC6;
        internal int c_TC6;
        internal uint c_UC6;
        internal int c_VC6;
        internal uint c_WC6;
        internal int c_XC6;
        internal uint c_YC6;
        internal int c_ZC6;
        internal uint c_AD6;
        internal int c_BD6;
        internal uint c_CD6;
        internal int c_DD6;
        internal uint c_ED6;
        internal int c_FD6;
        internal uint c_GD6;
        internal int c_HD6;
        internal uint c_JD6;
        internal int c_KD6;
        internal uint c_MD6;
        internal int c_LD6;
        internal uint c_ND6;
        internal int c_OD6;
        internal uint c_PD6;
        internal int c_QD6;
        internal uint c_RD6;
        internal int c_SD6;
        internal uint c_TD6;
        internal int c_UD6;
        internal uint c_VD6;
        internal int c_WD6;
        internal uint c_XD6;
        internal int c_YD6;
        internal uint c_ZD6;
        internal int c_AE6;
        internal uint c_BE6;
        internal int c_CE6;
        internal uint c_DE6;
        internal int c_EE6;
        internal uint c_FE6;
        internal int c_GE6;
        internal uint c_HE6;
        internal int c_JE6;
        internal uint c_KE6;
        internal int c_ME6;
        internal uint c_LE6;
        internal int c_NE6;
        internal uint c_OE6;
        internal int c_PE6;
        internal uint c_QE6;
        internal int c_RE6;
        internal uint c_SE6;
        internal int c_TE6;
        internal uint c_UE6;
        internal int c_VE6;
        internal uint c_WE6;
        internal int c_XE6;
        internal uint c_YE6;
        internal int c_ZE6;
        internal uint c_AF6;
        internal int c_BF6;
        internal uint c_CF6;
        internal int c_DF6;
        internal uint c_EF6;
        internal int c_FF6;
        internal uint c_GF6;
        internal int c_HF6;
        internal uint c_JF6;
        internal int c_KF6;
        internal uint c_MF6;
        internal int c_LF6;
        internal uint c_NF6;
        internal int c_OF6;
        internal uint c_PF6;
        internal int c_QF6;
        internal uint c_RF6;
        internal int c_SF6;
        internal uint c_TF6;
        internal uint c_BNE;
        internal uint c_ANE;
        internal int c_UF6;
        internal uint c_VF6;
        internal int c_WF6;
        internal uint c_XF6;
        internal int c_YF6;
        internal uint c_ZF6;
        internal int c_AG6;
        internal uint c_BG6;
        internal int c_CG6;
        internal uint c_DG6;

        protected override void ReadFields(byte[] data, ref int offset)
        {
            c_Z85 = c_SKE(data, ref offset);
            c_C95 = ReadUInt32(data, ref offset);
            c_D95 = c_SKE(data, ref offset);
            c_E95 = ReadUInt32(data, ref offset);
            c_F95 = c_SKE(data, ref offset);
            c_G95 = ReadUInt32(data, ref offset);
            c_H95 = c_SKE(data, ref offset);
            c_J95 = ReadUInt32(data, ref offset);
            c_K95 = c_SKE(data, ref offset);
            c_M95 = ReadUInt32(data, ref offset);
            c_L95 = c_SKE(data, ref offset);
            c_N95 = ReadUInt32(data, ref offset);
            c_O95 = c_SKE(data, ref offset);
            c_P95 = ReadUInt32(data, ref offset);
            c_Q95 = c_SKE(data, ref offset);
            c_R95 = ReadUInt32(data, ref offset);
            c_S95 = c_SKE(data, ref offset);
            c_T95 = ReadUInt32(data, ref offset);
            c_U95 = c_SKE(data, ref offset);
            c_V95 = ReadUInt32(data, ref offset);
            c_W95 = c_SKE(data, ref offset);
            c_X95 = ReadUInt32(data, ref offset);
            c_Y95 = c_SKE(data, ref offset);
            c_Z95 = ReadUInt32(data, ref offset);
            c_AA6 = c_SKE(data, ref offset);
            c_BA6 = ReadUInt32(data, ref offset);
            c_CA6 = c_SKE(data, ref offset);
            c_DA6 = ReadUInt32(data, ref offset);
            c_EA6 = c_SKE(data, ref offset);
            c_FA6 = ReadUInt32(data, ref offset);
            c_GA6 = c_SKE(data, ref offset);
            c_HA6 = ReadUInt32(data, ref offset);
            c_JA6 = c_SKE(data, ref offset);
            c_KA6 = ReadUInt32(data, ref offset);
            c_MA6 = c_SKE(data, ref offset);
            c_LA6 = ReadUInt32(data, ref offset);
            c_NA6 = c_SKE(data, ref offset);
            c_OA6 = ReadUInt32(data, ref offset);
            c_PA6 = c_SKE(data, ref offset);
            c_QA6 = ReadUInt32(data, ref offset);
            c_RA6 = c_SKE(data, ref offset);
            c_SA6 = ReadUInt32(data, ref offset);
            c_RS5 = c_SKE(data, ref offset);
            c_SS5 = ReadUInt32(data, ref offset);
            c_YR5 = c_SKE(data, ref offset);
            c_BS5 = ReadUInt32(data, ref offset);
            c_CS5 = c_SKE(data, ref offset);
            c_DS5 = ReadUInt32(data, ref offset);
            c_TA6 = c_SKE(data, ref offset);
            c_UA6 = ReadUInt32(data, ref offset);
            c_VA6 = c_SKE(data, ref offset);
            c_WA6 = ReadUInt32(data, ref offset);
            c_XA6 = c_SKE(data, ref offset);
            c_YA6 = ReadUInt32(data, ref offset);
            c_ZA6 = c_SKE(data, ref offset);
            c_AB6 = ReadUInt32(data, ref offset);
            c_BB6 = c_SKE(data, ref offset);
            c_CB6 = ReadUInt32(data, ref offset);
            c_DB6 = c_SKE(data, ref offset);
            c_EB6 = ReadUInt32(data, ref offset);
            c_FB6 = c_SKE(data, ref offset);
            c_GB6 = ReadUInt32(data, ref offset);
            c_HB6 = c_SKE(data, ref offset);
            c_JB6 = ReadUInt32(data, ref offset);
            c_KB6 = c_SKE(data, ref offset);
            c_MB6 = ReadUInt32(data, ref offset);
            c_LB6 = c_SKE(data, ref offset);
            c_NB6 = ReadUInt32(data, ref offset);
            c_OB6 = c_SKE(data, ref offset);
            c_PB6 = ReadUInt32(data, ref offset);
            c_QB6 = c_SKE(data, ref offset);
            c_RB6 = ReadUInt32(data, ref offset);
            c_SB6 = c_SKE(data, ref offset);
            c_TB6 = ReadUInt32(data, ref offset);
            c_UB6 = c_SKE(data, ref offset);
            c_VB6 = ReadUInt32(data, ref offset);
            c_WB6 = c_SKE(data, ref offset);
            c_XB6 = ReadUInt32(data, ref offset);
            c_YB6 = c_SKE(data, ref offset);
            c_ZB6 = ReadUInt32(data, ref offset);
            c_AC6 = c_SKE(data, ref offset);
            c_BC6 = ReadUInt32(data, ref offset);
            c_CC6 = c_SKE(data, ref offset);
            c_DC6 = ReadUInt32(data, ref offset);
            c_EC6 = c_SKE(data, ref offset);
            c_FC6 = ReadUInt32(data, ref offset);
            c_GC6 = c_SKE(data, ref offset);
            c_HC6 = ReadUInt32(data, ref offset);
            c_JC6 = c_SKE(data, ref offset);
            c_KC6 = ReadUInt32(data, ref offset);
            c_MC6 = c_SKE(data, ref offset);
            c_LC6 = ReadUInt32(data, ref offset);
            c_NC6 = c_SKE(data, ref offset);
            c_OC6 = ReadUInt32(data, ref offset);
            c_PC6 = c_SKE(data, ref offset);
            c_QC6 = ReadUInt32(data, ref offset);
            c_RC6 = c_SKE(data, ref offset);
            c_SC6 = ReadUInt32(data, ref offset);
            c_TC6 = c_SKE(data, ref offset);
            c_UC6 = ReadUInt32(data, ref offset);
            c_VC6 = c_SKE(data, ref offset);
            c_WC6 = ReadUInt32(data, ref offset);
            c_XC6 = c_SKE(data, ref offset);
            c_YC6 = ReadUInt32(data, ref offset);
            c_ZC6 = c_SKE(data, ref offset);
            c_AD6 = ReadUInt32(data, ref offset);
            c_BD6 = c_SKE(data, ref offset);
            c_CD6 = ReadUInt32(data, ref offset);
            c_DD6 = c_SKE(data, ref offset);
            c_ED6 = ReadUInt32(data, ref offset);
            c_FD6 = c_SKE(data, ref offset);
            c_GD6 = ReadUInt32(data, ref offset);
            c_HD6 = c_SKE(data, ref offset);
            c_JD6 = ReadUInt32(data, ref offset);
            c_KD6 = c_SKE(data, ref offset);
            c_MD6 = ReadUInt32(data, ref offset);
            c_LD6 = c_SKE(data, ref offset);
            c_ND6 = ReadUInt32(data, ref offset);
            c_OD6 = c_SKE(data, ref offset);
            c_PD6 = ReadUInt32(data, ref offset);
            c_QD6 = c_SKE(data, ref offset);
            c_RD6 = ReadUInt32(data, ref offset);
            c_SD6 = c_SKE(data, ref offset);
            c_TD6 = ReadUInt32(data, ref offset);
            c_UD6 = c_SKE(data, ref offset);
            c_VD6 = ReadUInt32(data, ref offset);
            c_WD6 = c_SKE(data, ref offset);
            c_XD6 = ReadUInt32(data, ref offset);
            c_YD6 = c_SKE(data, ref offset);
            c_ZD6 = ReadUInt32(data, ref offset);
            c_AE6 = c_SKE(data, ref offset);
            c_BE6 = ReadUInt32(data, ref offset);
            c_CE6 = c_SKE(data, ref offset);
            c_DE6 = ReadUInt32(data, ref offset);
            c_EE6 = c_SKE(data, ref offset);
            c_FE6 = ReadUInt32(data, ref offset);
            c_GE6 = c_SKE(data, ref offset);
            c_HE6 = ReadUInt32(data, ref offset);
            c_JE6 = c_SKE(data, ref offset);
            c_KE6 = ReadUInt32(data, ref offset);
            c_ME6 = c_SKE(data, ref offset);
            c_LE6 = ReadUInt32(data, ref offset);
            c_NE6 = c_SKE(data, ref offset);
            c_OE6 = ReadUInt32(data, ref offset);
            c_PE6 = c_SKE(data, ref offset);
            c_QE6 = ReadUInt32(data, ref offset);
            c_RE6 = c_SKE(data, ref offset);
            c_SE6 = ReadUInt32(data, ref offset);
            c_TE6 = c_SKE(data, ref offset);
            c_UE6 = ReadUInt32(data, ref offset);
            c_VE6 = c_SKE(data, ref offset);
            c_WE6 = ReadUInt32(data, ref offset);
            c_XE6 = c_SKE(data, ref offset);
            c_YE6 = ReadUInt32(data, ref offset);
            c_ZE6 = c_SKE(data, ref offset);
            c_AF6 = ReadUInt32(data, ref offset);
            c_BF6 = c_SKE(data, ref offset);
            c_CF6 = ReadUInt32(data, ref offset);
            c_DF6 = c_SKE(data, ref offset);
            c_EF6 = ReadUInt32(data, ref offset);
            c_FF6 = c_SKE(data, ref offset);
            c_GF6 = ReadUInt32(data, ref offset);
            c_HF6 = c_SKE(data, ref offset);
            c_JF6 = ReadUInt32(data, ref offset);
            c_KF6 = c_SKE(data, ref offset);
            c_MF6 = ReadUInt32(data, ref offset);
            c_LF6 = c_SKE(data, ref offset);
            c_NF6 = ReadUInt32(data, ref offset);
            c_OF6 = c_SKE(data, ref offset);
            c_PF6 = ReadUInt32(data, ref offset);
            c_QF6 = c_SKE(data, ref offset);
            c_RF6 = ReadUInt32(data, ref offset);
            c_SF6 = c_SKE(data, ref offset);
            c_TF6 = ReadUInt32(data, ref offset);
            c_BNE = ReadUInt32(data, ref offset);
            c_ANE = ReadUInt32(data, ref offset);
            c_UF6 = c_SKE(data, ref offset);
            c_VF6 = ReadUInt32(data, ref offset);
            c_WF6 = c_SKE(data, ref offset);
            c_XF6 = ReadUInt32(data, ref offset);
            c_YF6 = c_SKE(data, ref offset);
            c_ZF6 = ReadUInt32(data, ref offset);
            c_AG6 = c_SKE(data, ref offset);
            c_BG6 = ReadUInt32(data, ref offset);
            c_CG6 = c_SKE(data, ref offset);
            c_DG6 = ReadUInt32(data, ref offset);
        }

        protected override void WriteFields(byte[] data, ref int offset)
        {
            c_KRC(data, ref offset, c_Z85);
            WriteUInt32(data, ref offset, c_C95);
            c_KRC(data, ref offset, c_D95);
            WriteUInt32(data, ref offset, c_E95);
            c_KRC(data, ref offset, c_F95);
            WriteUInt32(data, ref offset, c_G95);
            c_KRC(data, ref offset, c_H95);
            WriteUInt32(data, ref offset, c_J95);
            c_KRC(data, ref offset, c_K95);
            WriteUInt32(data, ref offset, c_M95);
            c_KRC(data, ref offset, c_L95);
            WriteUInt32(data, ref offset, c_N95);
            c_KRC(data, ref offset, c_O95);
            WriteUInt32(data, ref offset, c_P95);
            c_KRC(data, ref offset, c_Q95);
            WriteUInt32(data, ref offset, c_R95);
            c_KRC(data, ref offset, c_S95);
            WriteUInt32(data, ref offset, c_T95);
            c_KRC(data, ref offset, c_U95);
            WriteUInt32(data, ref offset, c_V95);
            c_KRC(data, ref offset, c_W95);
            WriteUInt32(data, ref offset, c_X95);
            c_KRC(data, ref offset, c_Y95);
            WriteUInt32(data, ref offset, c_Z95);
            c_KRC(data, ref offset, c_AA6);
            WriteUInt32(data, ref offset, c_BA6);
            c_KRC(data, ref offset, c_CA6);
            WriteUInt32(data, ref offset, c_DA6);
            c_KRC(data, ref offset, c_EA6);
            WriteUInt32(data, ref offset, c_FA6);
            c_KRC(data, ref offset, c_GA6);
            WriteUInt32(data, ref offset, c_HA6);
            c_KRC(data, ref offset, c_JA6);
            WriteUInt32(data, ref offset, c_KA6);
            c_KRC(data, ref offset, c_MA6);
            WriteUInt32(data, ref offset, c_LA6);
            c_KRC(data, ref offset, c_NA6);
            WriteUInt32(data, ref offset, c_OA6);
            c_KRC(data, ref offset, c_PA6);
            WriteUInt32(data, ref offset, c_QA6);
            c_KRC(data, ref offset, c_RA6);
            WriteUInt32(data, ref offset, c_SA6);
            c_KRC(data, ref offset, c_RS5);
            WriteUInt32(data, ref offset, c_SS5);
            c_KRC(data, ref offset, c_YR5);
            WriteUInt32(data, ref offset, c_BS5);
            c_KRC(data, ref offset, c_CS5);
            WriteUInt32(data, ref offset, c_DS5);
            c_KRC(data, ref offset, c_TA6);
            WriteUInt32(data, ref offset, c_UA6);
            c_KRC(data, ref offset, c_VA6);
            WriteUInt32(data, ref offset, c_WA6);
            c_KRC(data, ref offset, c_XA6);
            WriteUInt32(data, ref offset, c_YA6);
            c_KRC(data, ref offset, c_ZA6);
            WriteUInt32(data, ref offset, c_AB6);
            c_KRC(data, ref offset, c_BB6);
            WriteUInt32(data, ref offset, c_CB6);
            c_KRC(data, ref offset, c_DB6);
            WriteUInt32(data, ref offset, c_EB6);
            c_KRC(data, ref offset, c_FB6);
            WriteUInt32(data, ref offset, c_GB6);
            c_KRC(data, ref offset, c_HB6);
            WriteUInt32(data, ref offset, c_JB6);
            c_KRC(data, ref offset, c_KB6);
            WriteUInt32(data, ref offset, c_MB6);
            c_KRC(data, ref offset, c_LB6);
            WriteUInt32(data, ref offset, c_NB6);
            c_KRC(data, ref offset, c_OB6);
            WriteUInt32(data, ref offset, c_PB6);
            c_KRC(data, ref offset, c_QB6);
            WriteUInt32(data, ref offset, c_RB6);
            c_KRC(data, ref offset, c_SB6);
            WriteUInt32(data, ref offset, c_TB6);
            c_KRC(data, ref offset, c_UB6);
            WriteUInt32(data, ref offset, c_VB6);
            c_KRC(data, ref offset, c_WB6);
            WriteUInt32(data, ref offset, c_XB6);
            c_KRC(data, ref offset, c_YB6);
            WriteUInt32(data, ref offset, c_ZB6);
            c_KRC(data, ref offset, c_AC6);
            WriteUInt32(data, ref offset, c_BC6);
            c_KRC(data, ref offset, c_CC6);
            WriteUInt32(data, ref offset, c_DC6);
            c_KRC(data, ref offset, c_EC6);
            WriteUInt32(data, ref offset, c_FC6);
            c_KRC(data, ref offset, c_GC6);
            WriteUInt32(data, ref offset, c_HC6);
            c_KRC(data, ref offset, c_JC6);
            WriteUInt32(data, ref offset, c_KC6);
            c_KRC(data, ref offset, c_MC6);
            WriteUInt32(data, ref offset, c_LC6);
            c_KRC(data, ref offset, c_NC6);
            WriteUInt32(data, ref offset, c_OC6);
            c_KRC(data, ref offset, c_PC6);
            WriteUInt32(data, ref offset, c_QC6);
            c_KRC(data, ref offset, c_RC6);
            WriteUInt32(data, ref offset, c_SC6);
            c_KRC(data, ref offset, c_TC6);
            WriteUInt32(data, ref offset, c_UC6);
            c_KRC(data, ref offset, c_VC6);
            WriteUInt32(data, ref offset, c_WC6);
            c_KRC(data, ref offset, c_XC6);
            WriteUInt32(data, ref offset, c_YC6);
            c_KRC(data, ref offset, c_ZC6);
            WriteUInt32(data, ref offset, c_AD6);
            c_KRC(data, ref offset, c_BD6);
            WriteUInt32(data, ref offset, c_CD6);
            c_KRC(data, ref offset, c_DD6);
            WriteUInt32(data, ref offset, c_ED6);
            c_KRC(data, ref offset, c_FD6);
            WriteUInt32(data, ref offset, c_GD6);
            c_KRC(data, ref offset, c_HD6);
            WriteUInt32(data, ref offset, c_JD6);
            c_KRC(data, ref offset, c_KD6);
            WriteUInt32(data, ref offset, c_MD6);
            c_KRC(data, ref offset, c_LD6);
            WriteUInt32(data, ref offset, c_ND6);
            c_KRC(data, ref offset, c_OD6);
            WriteUInt32(data, ref offset, c_PD6);
            c_KRC(data, ref offset, c_QD6);
            WriteUInt32(data, ref offset, c_RD6);
            c_KRC(data, ref offset, c_SD6);
            WriteUInt32(data, ref offset, c_TD6);
            c_KRC(data, ref offset, c_UD6);
            WriteUInt32(data, ref offset, c_VD6);
            c_KRC(data, ref offset, c_WD6);
            WriteUInt32(data, ref offset, c_XD6);
            c_KRC(data, ref offset, c_YD6);
            WriteUInt32(data, ref offset, c_ZD6);
            c_KRC(data, ref offset, c_AE6);
            WriteUInt32(data, ref offset, c_BE6);
            c_KRC(data, ref offset, c_CE6);
            WriteUInt32(data, ref offset, c_DE6);
            c_KRC(data, ref offset, c_EE6);
            WriteUInt32(data, ref offset, c_FE6);
            c_KRC(data, ref offset, c_GE6);
            WriteUInt32(data, ref offset, c_HE6);
            c_KRC(data, ref offset, c_JE6);
            WriteUInt32(data, ref offset, c_KE6);
            c_KRC(data, ref offset, c_ME6);
            WriteUInt32(data, ref offset, c_LE6);
            c_KRC(data, ref offset, c_NE6);
            WriteUInt32(data, ref offset, c_OE6);
            c_KRC(data, ref offset, c_PE6);
            WriteUInt32(data, ref offset, c_QE6);
            c_KRC(data, ref offset, c_RE6);
            WriteUInt32(data, ref offset, c_SE6);
            c_KRC(data, ref offset, c_TE6);
            WriteUInt32(data, ref offset, c_UE6);
            c_KRC(data, ref offset, c_VE6);
            WriteUInt32(data, ref offset, c_WE6);
            c_KRC(data, ref offset, c_XE6);
            WriteUInt32(data, ref offset, c_YE6);
            c_KRC(data, ref offset, c_ZE6);
            WriteUInt32(data, ref offset, c_AF6);
            c_KRC(data, ref offset, c_BF6);
            WriteUInt32(data, ref offset, c_CF6);
            c_KRC(data, ref offset, c_DF6);
            WriteUInt32(data, ref offset, c_EF6);
            c_KRC(data, ref offset, c_FF6);
            WriteUInt32(data, ref offset, c_GF6);
            c_KRC(data, ref offset, c_HF6);
            WriteUInt32(data, ref offset, c_JF6);
            c_KRC(data, ref offset, c_KF6);
            WriteUInt32(data, ref offset, c_MF6);
            c_KRC(data, ref offset, c_LF6);
            WriteUInt32(data, ref offset, c_NF6);
            c_KRC(data, ref offset, c_OF6);
            WriteUInt32(data, ref offset, c_PF6);
            c_KRC(data, ref offset, c_QF6);
            WriteUInt32(data, ref offset, c_RF6);
            c_KRC(data, ref offset, c_SF6);
            WriteUInt32(data, ref offset, c_TF6);
            WriteUInt32(data, ref offset, c_BNE);
            WriteUInt32(data, ref offset, c_ANE);
            c_KRC(data, ref offset, c_UF6);
            WriteUInt32(data, ref offset, c_VF6);
            c_KRC(data, ref offset, c_WF6);
            WriteUInt32(data, ref offset, c_XF6);
            c_KRC(data, ref offset, c_YF6);
            WriteUInt32(data, ref offset, c_ZF6);
            c_KRC(data, ref offset, c_AG6);
            WriteUInt32(data, ref offset, c_BG6);
            c_KRC(data, ref offset, c_CG6);
            WriteUInt32(data, ref offset, c_DG6);
        }
    }
}
