/*
 * Reads and writes a 20-byte table cell record: a flags word and a width word, followed by four
 * 4-byte border codes in the order top, left, bottom, right. The two words advance the index
 * through the ref-based helpers. Each BorderCode gets a plain index instead, so the code bumps the
 * index by BorderLength after every border.
 */
using System;

/// <summary>
/// Table cell descriptor with cell flags, width and four borders.
/// </summary>
[CLSCompliant(false)]
internal class TableCellDescriptor : FibBaseDataHolder
{
    private const int TableCellDescriptorLength = 20;

    private const int BorderLength = 4;

    private ushort _flags;

    private ushort _width;

    /// <summary>
    /// The four borders start as fresh BorderCode objects so FromByteArray can fill them in place;
    /// if a setter assigns null, the next read or write throws a NullReferenceException.
    /// </summary>
    private BorderCode _borderTop = new BorderCode();

    private BorderCode _borderLeft = new BorderCode();

    private BorderCode _borderBottom = new BorderCode();

    private BorderCode _borderRight = new BorderCode();

    internal override int GetDataLength
    {
        get { return TableCellDescriptorLength; }
    }

    internal ushort Flags
    {
        get { return this._flags; }

        set { this._flags = value; }
    }

    internal ushort Width
    {
        get { return this._width; }

        set { this._width = value; }
    }

    internal BorderCode BorderTop
    {
        get { return this._borderTop; }

        set { this._borderTop = value; }
    }

    internal BorderCode BorderLeft
    {
        get { return this._borderLeft; }

        set { this._borderLeft = value; }
    }

    internal BorderCode BorderBottom
    {
        get { return this._borderBottom; }

        set { this._borderBottom = value; }
    }

    internal BorderCode BorderRight
    {
        get { return this._borderRight; }

        set { this._borderRight = value; }
    }

    internal override void FromByteArray(byte[] data, int startIndex)
    {
        this._flags = ConvertBytesToUInt16(data, ref startIndex);
        this._width = ConvertBytesToUInt16(data, ref startIndex);
        // BorderCode.FromByteArray takes the index by value and cannot advance it; without the
        // manual step below, every border would read the same four bytes.
        this._borderTop.FromByteArray(data, startIndex);
        startIndex += BorderLength;
        this._borderLeft.FromByteArray(data, startIndex);
        startIndex += BorderLength;
        this._borderBottom.FromByteArray(data, startIndex);
        startIndex += BorderLength;
        this._borderRight.FromByteArray(data, startIndex);
        startIndex += BorderLength;
    }

    internal override int ToByteArray(byte[] data, int startIndex)
    {
        ConvertUInt16ToBytes(data, ref startIndex, this._flags);
        ConvertUInt16ToBytes(data, ref startIndex, this._width);
        this._borderTop.ToByteArray(data, startIndex);
        startIndex += BorderLength;
        this._borderLeft.ToByteArray(data, startIndex);
        startIndex += BorderLength;
        this._borderBottom.ToByteArray(data, startIndex);
        startIndex += BorderLength;
        this._borderRight.ToByteArray(data, startIndex);
        startIndex += BorderLength;
        // A fixed 20 = 2 + 2 + 4 × 4, returned regardless of what the borders wrote.
        return TableCellDescriptorLength;
    }
}
