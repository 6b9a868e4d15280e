using ComponentPro.Word;

/// <summary>
/// One sprm (a property modifier: opcode and operand) under the names the .doc reader and writer use; the same
/// thing as 049's readable Sprm, which reads, writes and sizes it.
/// </summary>
[System.CLSCompliant(false)]
internal partial class c_Y5A : Sprm
{
    internal c_Y5A()
    {
    }

    internal c_Y5A(int sprmCode)
        : base(sprmCode)
    {
    }

    // The opcode.
    internal ushort c_XFB
    {
        get { return Opcode; }
        set { Opcode = value; }
    }

    // The opcode as a number (the sprm's key in a grpprl; ModKey to the WordML reader, RevisionId to the DOCX
    // writer's revision sprms).
    internal int RevisionId
    {
        get { return OpcodeValue; }
    }

    // The opcode as a number (the sprm's key in a grpprl; ModKey to the WordML reader).
    internal int ModKey
    {
        get { return OpcodeValue; }
    }

    // The opcode as a number (the sprm's key in a grpprl).

    // A copy of the sprm.
    internal c_Y5A c_HBC()
    {
        c_Y5A copy = new c_Y5A(OpcodeValue);
        copy.Operand = Operand == null ? null : (byte[])Operand.Clone();
        return copy;
    }

    // The operand bytes (also named Operand).

    // The operand as a toggle.

    // The operand as a byte.

    // The operand as a signed 16-bit value.

    // The operand as an unsigned 16-bit value.

    // The operand as a 32-bit value.

    // The operand as a number of its own size (two or four bytes).
    internal int c_DW5
    {
        get { return OperandLength == 4 ? IntValue : UShortValue; }
    }
}
