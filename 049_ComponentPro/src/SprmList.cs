using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// A grpprl: the sprms (property modifiers) of a run, paragraph, section or style, in the order they were read or
/// set. A sprm is looked up by its opcode; setting a value for an opcode the list lacks appends a new sprm.
/// </summary>
[CLSCompliant(false)]
internal partial class SprmList : BinaryRecord, IEnumerable
{
    private readonly List<c_Y5A> sprms = new List<c_Y5A>();

    internal SprmList()
    {
    }

    // The sprms that fill the bytes.
    internal SprmList(byte[] data)
    {
        c_ZCC(data, 0, data.Length);
    }

    // The sprms that fill the bytes from the offset on.
    internal SprmList(byte[] data, int offset)
    {
        c_ZCC(data, offset, data.Length - offset);
    }

    // The sprms in their order.
    internal List<c_Y5A> c_XTY
    {
        get { return sprms; }
    }

    internal c_Y5A c_VTY(int index)
    {
        return sprms[index];
    }

    internal void c_JEC(c_Y5A sprm)
    {
        sprms.Add(sprm);
    }

    internal void c_KXB()
    {
        sprms.Clear();
    }

    // Removes the sprms with the opcode.
    internal void c_K4W(int sprmCode)
    {
        sprms.RemoveAll(delegate(c_Y5A sprm) { return sprm.OpcodeValue == sprmCode; });
    }

    // A copy whose sprms are read anew from these sprms' bytes.
    internal SprmList c_HBC()
    {
        byte[] data = new byte[c_QYB];
        c_CBC(data, 0);
        return new SprmList(data);
    }

    // The operand as a signed 16-bit value, or the default when the sprm is absent.
    internal short GetInt16(int sprmCode, short defaultValue)
    {
        c_Y5A sprm = this[sprmCode];
        return sprm == null ? defaultValue : sprm.ShortValue;
    }

    internal bool c_OF0(int sprmCode)
    {
        return c_S3W(sprmCode);
    }

    // The names the WordML reader gives the list (its "modifications" of a format).
    internal void AddModification(c_Y5A sprm)
    {
        sprms.Add(sprm);
    }

    internal void ClearForRevisions()
    {
        sprms.Clear();
    }

    internal bool ExistsMod(int sprmCode)
    {
        return c_S3W(sprmCode);
    }

    internal int Count
    {
        get { return sprms.Count; }
    }

    // The sprm with the opcode, or null.
    internal c_Y5A this[int sprmCode]
    {
        get
        {
            for (int i = 0; i < sprms.Count; i++)
            {
                if (sprms[i].OpcodeValue == sprmCode)
                    return sprms[i];
            }
            return null;
        }
    }

    internal override int c_QYB
    {
        get
        {
            int length = 0;
            for (int i = 0; i < sprms.Count; i++)
                length += sprms[i].Length;
            return length;
        }
    }

    // Reads the sprms that fill count bytes of data from offset.
    internal override void c_ZCC(byte[] data, int offset, int count)
    {
        sprms.Clear();
        int end = offset + count;
        while (offset < end)
        {
            c_Y5A sprm = new c_Y5A();
            offset = sprm.Parse(data, offset);
            sprms.Add(sprm);
        }
    }

    internal override int c_CBC(byte[] data, int offset)
    {
        int start = offset;
        for (int i = 0; i < sprms.Count; i++)
            offset += sprms[i].Save(data, offset);
        return offset - start;
    }

    // Writes the sprms through the writer until size bytes are written; returns the bytes written.
    internal int c_CBC(BinaryWriter writer, Stream stream, int size)
    {
        int written = 0;
        for (int i = 0; i < sprms.Count && written < size; i++)
            written += sprms[i].Save(writer, stream);
        return written;
    }

    internal bool c_S3W(int sprmCode)
    {
        return this[sprmCode] != null;
    }

    // The operand as an unsigned 16-bit value, or the default when the sprm is absent.
    internal ushort GetUInt16(int sprmCode, ushort defaultValue)
    {
        c_Y5A sprm = this[sprmCode];
        return sprm == null ? defaultValue : sprm.UShortValue;
    }

    // The operand as a toggle, or the default when the sprm is absent.
    internal bool GetToggle(int sprmCode, bool defaultValue)
    {
        c_Y5A sprm = this[sprmCode];
        return sprm == null ? defaultValue : sprm.ToggleValue;
    }

    // The operand as a byte, or the default when the sprm is absent.
    internal byte GetByte(int sprmCode, byte defaultValue)
    {
        c_Y5A sprm = this[sprmCode];
        return sprm == null ? defaultValue : sprm.ByteValue;
    }

    // The sprm with the opcode, appended when the list lacks it.
    private c_Y5A GetOrAdd(int sprmCode)
    {
        c_Y5A sprm = this[sprmCode];
        if (sprm == null)
        {
            sprm = new c_Y5A(sprmCode);
            sprms.Add(sprm);
        }
        return sprm;
    }

    internal void c_TMG(int sprmCode, ushort value)
    {
        GetOrAdd(sprmCode).UShortValue = value;
    }

    internal void c_TMG(int sprmCode, bool value)
    {
        GetOrAdd(sprmCode).ToggleValue = value;
    }

    internal void c_TMG(int sprmCode, byte value)
    {
        GetOrAdd(sprmCode).ByteValue = value;
    }

    internal void c_TMG(int sprmCode, byte[] value)
    {
        GetOrAdd(sprmCode).Operand = value;
    }

    // The operand bytes of the sprm, or null when it is absent.
    internal byte[] GetOperand(int sprmCode)
    {
        c_Y5A sprm = this[sprmCode];
        return sprm == null ? null : sprm.Operand;
    }

    public IEnumerator GetEnumerator()
    {
        return sprms.GetEnumerator();
    }
}
