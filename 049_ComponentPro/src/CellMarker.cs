/*
 * Represents the formatting record of one table cell. The constructor or c_ZCC fills the
 * Properties object from a byte array through the base class, and c_DU5 hands that same object
 * back to the base, so the base and these accessors share one store. Most properties are views
 * onto bits of the 16-bit word Properties.c_P06. Each setter clears its own mask before adding the
 * new bits, so neighbouring fields keep their values. Text direction is derived from the Vertical
 * and Backward bits. The four borders live in Properties, while the four border colours are plain
 * fields of this object.
 */
using ComponentPro.Win32;
using System;
using ComponentPro.Word;

[CLSCompliant(false)]
internal class CellMarker : c_J7A
{
    /// <summary>
    /// Created together with the object, so every accessor below has a target even when no bytes
    /// have been read; its c_QYB member supplies the block length passed to the base reader.
    /// </summary>
    internal c_W6A Properties = new c_W6A();

    internal CellMarker(byte[] data, int offset)
    {
        // Calls the three-argument base overload directly, so the length check done in the
        // two-argument override below does not run on this path.
        this.c_ZCC(data, offset, Properties.c_QYB);
    }

    /// <summary>
    /// Constructor to be used for writing word file.
    /// </summary>
    internal CellMarker()
    {
    }

    internal override void c_ZCC(byte[] data, int offset)
    {
        // Throws ArgumentOutOfRangeException when the whole array is shorter than c_QYB bytes,
        // before the base reader touches it.
        if (data.Length < this.Properties.c_QYB)
        {
            throw new ArgumentOutOfRangeException();
        }
        base.c_ZCC(data, offset, Properties.c_QYB);
    }

    internal override int c_CBC(byte[] buffer, int offset)
    {
        int result = base.c_CBC(buffer, offset);
        return result;
    }

    /// <summary>
    /// Returns the Properties instance itself rather than a copy, so the base class works on the
    /// same object these accessors change.
    /// </summary>
    protected override c_N4A c_DU5
    {
        get
        {
            return Properties;
        }
    }

    internal TextDirection CellTextDirection
    {
        get
        {
            return this.GetTextDirection();
        }
        set
        {
            this.SetTextDirection(value);
        }
    }

    internal bool FirstMerged
    {
        get
        {
            // Bit 0 of c_P06; the boolean flags that follow use bits 1 through 6 in order.
            ushort bits = (ushort)(this.Properties.c_P06 & 1);
            return bits == 1;
        }
        set
        {
            ushort bits = (ushort)(value ? 1 : 0);
            // Clears bit 0 before adding, so adding 1 cannot carry into bit 1. For example, c_P06
            // = 0x0003 set to true becomes 0x0002 and then 0x0003 again.
            this.Properties.c_P06 = (ushort)(this.Properties.c_P06 & (~1));
            this.Properties.c_P06 += bits;
        }
    }

    internal bool Merged
    {
        get
        {
            ushort bits = (ushort)(this.Properties.c_P06 & 2);
            bits >>= 1;
            return bits == 1;
        }
        set
        {
            ushort bits = (ushort)(value ? 1 : 0);
            // Same clear-then-add pattern on bit 1: c_P06 = 0x0005 set to true stays 0x0005 after
            // clearing and becomes 0x0007 after adding 2.
            this.Properties.c_P06 = (ushort)(this.Properties.c_P06 & (~2));
            bits <<= 1;
            this.Properties.c_P06 += bits;
        }
    }

    internal bool Vertical
    {
        get
        {
            // Bit 2, one of the two bits read by GetTextDirection.
            ushort bits = (ushort)(this.Properties.c_P06 & 4);
            bits >>= 2;
            return bits == 1;
        }
        set
        {
            ushort bits = (ushort)(value ? 1 : 0);
            this.Properties.c_P06 = (ushort)(this.Properties.c_P06 & (~4));
            bits <<= 2;
            this.Properties.c_P06 += bits;
        }
    }

    internal bool Backward
    {
        get
        {
            // Bit 3, which only changes the text direction when Vertical is also set.
            ushort bits = (ushort)(this.Properties.c_P06 & 8);
            bits >>= 3;
            return bits == 1;
        }
        set
        {
            ushort bits = (ushort)(value ? 1 : 0);
            this.Properties.c_P06 = (ushort)(this.Properties.c_P06 & (~8));
            bits <<= 3;
            this.Properties.c_P06 += bits;
        }
    }

    internal bool RotateFont
    {
        get
        {
            ushort bits = (ushort)(this.Properties.c_P06 & 0x10);
            bits >>= 4;
            return bits == 1;
        }
        set
        {
            ushort bits = (ushort)(value ? 1 : 0);
            this.Properties.c_P06 = (ushort)(this.Properties.c_P06 & (~0x10));
            bits <<= 4;
            this.Properties.c_P06 += bits;
        }
    }

    internal bool VerticalMerge
    {
        get
        {
            ushort bits = (ushort)(this.Properties.c_P06 & 0x20);
            bits >>= 5;
            return bits == 1;
        }
        set
        {
            ushort bits = (ushort)(value ? 1 : 0);
            this.Properties.c_P06 = (ushort)(this.Properties.c_P06 & (~0x20));
            bits <<= 5;
            this.Properties.c_P06 += bits;
        }
    }

    internal bool VerticalRestart
    {
        get
        {
            ushort bits = (ushort)(this.Properties.c_P06 & 0x40);
            bits >>= 6;
            return bits == 1;
        }
        set
        {
            ushort bits = (ushort)(value ? 1 : 0);
            this.Properties.c_P06 = (ushort)(this.Properties.c_P06 & (~0x40));
            bits <<= 6;
            this.Properties.c_P06 += bits;
        }
    }

    internal byte VerticalAlignment
    {
        get
        {
            // Two-bit field at bits 7–8, so the values 0 to 3 round-trip; c_P06 = 0x0180 reads
            // back as 3.
            ushort bits = (ushort)(this.Properties.c_P06 & 0x180);
            bits >>= 7;
            return (byte)bits;
        }
        set
        {
            ushort bits = (ushort)value;
            // Only bits 7–8 are cleared before the shifted value is added, so a value must fit in
            // two bits to leave WidthUnit alone; 2 becomes 0x0100.
            this.Properties.c_P06 = (ushort)(this.Properties.c_P06 & (~0x180));
            bits <<= 7;
            this.Properties.c_P06 += bits;
        }
    }

    internal byte WidthUnit
    {
        get
        {
            // Three-bit field at bits 9–11, holding 0 to 7; for example c_P06 = 0x0600 gives
            // 0x0600 >> 9 = 3.
            ushort bits = (ushort)(this.Properties.c_P06 & 0xE00);
            bits >>= 9;
            return (byte)bits;
        }
        set
        {
            ushort bits = (ushort)value;
            this.Properties.c_P06 = (ushort)(this.Properties.c_P06 & (~0xE00));
            bits <<= 9;
            this.Properties.c_P06 += bits;
        }
    }

    internal bool FitText
    {
        get
        {
            // Bit 12; bits 13–15 of c_P06 are not read or written by any accessor here.
            ushort bits = (ushort)(this.Properties.c_P06 & 0x1000);
            bits >>= 0xc;
            return bits == 1;
        }
        set
        {
            ushort bits = (ushort)(value ? 1 : 0);
            this.Properties.c_P06 = (ushort)(this.Properties.c_P06 & (~0x1000));
            bits <<= 0xc;
            this.Properties.c_P06 += bits;
        }
    }

    /// <summary>
    /// The border mapping is not alphabetical: Border1 uses c_F43, Border2 c_E43, Border3 c_H43 and
    /// Border4 c_G43.
    /// </summary>
    internal c_J6A Border1
    {
        get
        {
            return this.Properties.c_F43;
        }
        set
        {
            this.Properties.c_F43 = value;
        }
    }

    internal c_J6A Border2
    {
        get
        {
            return this.Properties.c_E43;
        }
        set
        {
            this.Properties.c_E43 = value;
        }
    }

    internal c_J6A Border3
    {
        get
        {
            return this.Properties.c_H43;
        }
        set
        {
            this.Properties.c_H43 = value;
        }
    }

    internal c_J6A Border4
    {
        get
        {
            return this.Properties.c_G43;
        }
        set
        {
            this.Properties.c_G43 = value;
        }
    }

    /// <summary>
    /// The colours are not part of Properties, so they start at 0xFF000000 whatever bytes were read
    /// into this object.
    /// </summary>
    private uint _borderColor1 = 0xFF000000;
    internal uint BorderColor1
    {
        get
        {
            return this._borderColor1;
        }
        set
        {
            this._borderColor1 = value;
        }
    }

    private uint _borderColor2 = 0xFF000000;
    internal uint BorderColor2
    {
        get
        {
            return this._borderColor2;
        }
        set
        {
            this._borderColor2 = value;
        }
    }

    private uint _borderColor3 = 0xFF000000;
    internal uint BorderColor3
    {
        get
        {
            return this._borderColor3;
        }
        set
        {
            this._borderColor3 = value;
        }
    }

    private uint _borderColor4 = 0xFF000000;
    internal uint BorderColor4
    {
        get
        {
            return this._borderColor4;
        }
        set
        {
            this._borderColor4 = value;
        }
    }

    private void SetTextDirection(TextDirection direction)
    {
        // Maps each direction onto the Vertical and Backward bits. Any value other than the two
        // vertical ones, including Horizontal, clears both bits.
        switch (direction)
        {
            case TextDirection.VerticalBottomToTop:
                this.Vertical = true;
                this.Backward = true;
                break;
            case TextDirection.VerticalTopToBottom:
                this.Vertical = true;
                this.Backward = false;
                break;
            default:
                this.Vertical = false;
                this.Backward = false;
                break;
        }
    }

    private TextDirection GetTextDirection()
    {
        // When Vertical is off the result is Horizontal regardless of Backward, so a record with
        // only the Backward bit set still reads as Horizontal.
        if (!this.Vertical)
        {
            return TextDirection.Horizontal;
        }
        // Vertical is already known to be true here, so Backward alone decides between the two
        // vertical directions.
        if (Vertical && Backward)
        {
            return TextDirection.VerticalBottomToTop;
        }
        return TextDirection.VerticalTopToBottom;
    }
}
