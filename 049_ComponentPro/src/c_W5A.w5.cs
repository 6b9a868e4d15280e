// Written from their callers (c_H5A): the grpprl's signed, 32-bit and row-properties accessors.
using System;

internal partial class c_W5A
{
    internal void c_TMG(int sprmCode, short value)
    {
        GetOrAdd(sprmCode).ShortValue = value;
    }

    // A number set in the operand size the opcode gives (one, two or four bytes; four where it is variable).
    internal void c_TMG(int sprmCode, int value)
    {
        c_Y5A sprm = GetOrAdd(sprmCode);
        switch (ComponentPro.Word.Sprm.GetOperandLength(sprm.OperandSize))
        {
            case 1: sprm.ByteValue = (byte)value; break;
            case 2: sprm.ShortValue = (short)value; break;
            case 3: sprm.c_JT2 = new byte[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16) }; break;
            default: sprm.IntValue = value; break;
        }
    }

    // The operand as a 32-bit value, or the default when the sprm is absent.
    internal int c_R7K(int sprmCode, int defaultValue)
    {
        c_Y5A sprm = this[sprmCode];
        return sprm == null ? defaultValue : sprm.c_CDN;
    }

    // The table row properties (TAP) the sprms hold.
    internal c_E7A c_KO6()
    {
        return new c_E7A(this);
    }

    // Writes the table row properties into the sprms.
    internal void c_MO6(c_E7A value)
    {
        if (value != null) value.c_CBC(this);
    }
}
