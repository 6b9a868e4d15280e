// Written from their callers (ParagraphFormatCache): the grpprl's signed, 32-bit and row-properties accessors.
using System;

internal partial class SprmList
{
    // The operand as a signed 16-bit value (a new sprm gets its operand bytes even for 0).
    internal void c_TMG(int sprmCode, short value)
    {
        GetOrAdd(sprmCode).Operand = BitConverter.GetBytes(value);
    }

    // A number set in the operand size the opcode gives (one, two, three or four bytes; four where it is variable).
    internal void c_TMG(int sprmCode, int value)
    {
        c_Y5A sprm = GetOrAdd(sprmCode);
        byte[] bytes = BitConverter.GetBytes(value);
        int length = ComponentPro.Word.Sprm.GetOperandLength(sprm.OperandSize);
        if (length < 1 || length > 4)
            length = 4;
        byte[] operand = new byte[length];
        Array.Copy(bytes, operand, length);
        sprm.Operand = operand;
    }

    // The operand as a 32-bit value, or the default when the sprm is absent.
    internal int GetInt32(int sprmCode, int defaultValue)
    {
        c_Y5A sprm = this[sprmCode];
        return sprm == null ? defaultValue : sprm.IntValue;
    }

    // The table row properties (TAP) the sprms hold.
    internal TableRowProperties GetTableRowProperties()
    {
        return new TableRowProperties(this);
    }

    // Writes the table row properties into the sprms.
    internal void SetTableRowProperties(TableRowProperties value)
    {
        if (value != null) value.c_CBC(this);
    }
}
