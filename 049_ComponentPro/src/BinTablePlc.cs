/*
 * Defines two fixed-size binary records and the two-byte flag word that one of them embeds. Each
 * record's FromByteArray reads its fields in declaration order from a byte array, advancing one
 * shared index through the ConvertBytesTo helpers. ToByteArray writes the same fields back in the
 * same order, so the two methods must be changed together. BxPlcPap occupies 8 bytes: a 2-byte
 * flags word, a 4-byte FcPapx and the 2-byte BxPap. BxPlcSed occupies 12 bytes.
 */
using System;

[CLSCompliant(false)]
internal class BxPlcPap : FibBaseDataHolder
{
    private const int BxPlcPapFixedLength = 6;

    private const int BxPlcPapStructureLength = 8;

    private ushort _flags;

    private uint _fcPapx;

    /// <summary>
    /// BxPap is a struct, so the BxPap property hands out a copy; to change OHasCrun, read the
    /// value, modify the copy and assign it back, or the change is lost.
    /// </summary>
    private BxPap _bxPap = default(BxPap);

    internal ushort Flags
    {
        get { return this._flags; }

        set { this._flags = value; }
    }

    internal uint FcPapx
    {
        get { return this._fcPapx; }

        set { this._fcPapx = value; }
    }

    internal BxPap BxPap
    {
        get { return this._bxPap; }

        set { this._bxPap = value; }
    }

    internal override int GetDataLength
    {
        // 6 fixed bytes plus the embedded BxPap's 2 gives 8, the same count ToByteArray returns.
        get { return BxPlcPapFixedLength + this._bxPap.GetDataLength; }
    }

    internal override void FromByteArray(byte[] data, int startIndex)
    {
        this._flags = ConvertBytesToUInt16(data, ref startIndex);
        this._fcPapx = ConvertBytesToUInt32(data, ref startIndex);
        this._bxPap.FromByteArray(data, ref startIndex);
    }

    internal override int ToByteArray(byte[] data, int startIndex)
    {
        ConvertUInt16ToBytes(data, ref startIndex, this._flags);
        ConvertUInt32ToBytes(data, ref startIndex, this._fcPapx);
        this._bxPap.ToByteArray(data, ref startIndex);
        // Returns the constant 8 rather than the advanced index, so the caller needs 8 bytes of
        // room from startIndex.
        return BxPlcPapStructureLength;
    }
}

[CLSCompliant(false)]
internal struct BxPap
{
    private const int BitOHasCrun = 0;

    private const int BxPapLength = 2;

    private ushort _b;

    internal bool OHasCrun
    {
        // OHasCrun is bit 0 of the single stored word; the other bits of _b are carried through
        // reading and writing unchanged.
        get { return BaseWordRecord.GetBit(this._b, BitOHasCrun); }

        set { this._b = (ushort)BaseWordRecord.SetBit(this._b, BitOHasCrun, value); }
    }

    internal int GetDataLength
    {
        get { return BxPapLength; }
    }

    internal void FromByteArray(byte[] data, ref int startIndex)
    {
        this._b = FibBaseDataHolder.ConvertBytesToUInt16(data, ref startIndex);
    }

    internal void ToByteArray(byte[] data, ref int startIndex)
    {
        FibBaseDataHolder.ConvertUInt16ToBytes(data, ref startIndex, this._b);
    }
}

[CLSCompliant(false)]
internal class BxPlcSed : FibBaseDataHolder
{
    /// <summary>
    /// 2 + 4 + 2 + 4 bytes for Fn, FcSed, FnMpr and FcMpr.
    /// </summary>
    private const int BxPlcSedStructureLength = 12;

    private short _fn;

    private uint _fcSed;

    private short _fnMpr;

    private int _fcMpr;

    internal uint FcSed
    {
        get { return this._fcSed; }

        set { this._fcSed = value; }
    }

    internal short Fn
    {
        get { return this._fn; }

        set { this._fn = value; }
    }

    internal short FnMpr
    {
        get { return this._fnMpr; }

        set { this._fnMpr = value; }
    }

    internal int FcMpr
    {
        get { return this._fcMpr; }

        set { this._fcMpr = value; }
    }

    internal override int GetDataLength
    {
        get { return BxPlcSedStructureLength; }
    }

    internal override void FromByteArray(byte[] data, int startIndex)
    {
        // The field order here must match ToByteArray exactly, since both walk the same 12 bytes
        // with one advancing index.
        this._fn = ConvertBytesToInt16(data, ref startIndex);
        this._fcSed = ConvertBytesToUInt32(data, ref startIndex);
        this._fnMpr = ConvertBytesToInt16(data, ref startIndex);
        this._fcMpr = ConvertBytesToInt32(data, ref startIndex);
    }

    internal override int ToByteArray(byte[] data, int startIndex)
    {
        ConvertInt16ToBytes(data, ref startIndex, this._fn);
        ConvertUInt32ToBytes(data, ref startIndex, this._fcSed);
        ConvertInt16ToBytes(data, ref startIndex, this._fnMpr);
        ConvertInt32ToBytes(data, ref startIndex, this._fcMpr);
        return BxPlcSedStructureLength;
    }
}
