using System;
using System.Collections.Generic;
using System.IO;
using ComponentPro.Word;

/// <summary>
/// One field character of a .doc field table (FLD): c_MG6 the character (19 begin, 20 separator, 21 end), c_RJA the
/// field type at a begin, c_KG6 the field is nested in another (bit 0x40) and c_GG6 it has a separator (bit 0x80)
/// at an end.
/// </summary>
internal class FieldCharacter
{
    private const byte NestedFlag = 0x40;
    private const byte SeparatorFlag = 0x80;

    internal byte c_MG6;
    internal FieldType c_RJA;
    internal bool c_KG6;
    internal bool c_GG6;
    // The end's other flags (differ, zombie embed, result dirty or edited, locked, private result), kept as read.
    internal byte OtherFlags;

    internal static FieldCharacter Read(byte character, byte value)
    {
        FieldCharacter field = new FieldCharacter();
        field.c_MG6 = (byte)(character & 0x1F);
        if (field.c_MG6 == 19)
        {
            field.c_RJA = (FieldType)value;
        }
        else
        {
            field.c_KG6 = (value & NestedFlag) != 0;
            field.c_GG6 = (value & SeparatorFlag) != 0;
            field.OtherFlags = (byte)(value & ~(NestedFlag | SeparatorFlag));
        }
        return field;
    }

    internal void Write(BinaryWriter writer)
    {
        writer.Write(c_MG6);
        if (c_MG6 == 19)
            writer.Write((byte)c_RJA);
        else
            writer.Write((byte)(OtherFlags | (c_KG6 ? NestedFlag : 0) | (c_GG6 ? SeparatorFlag : 0)));
    }
}

/// <summary>
/// The field tables of a .doc file (PlcFld, one per story, at the FIB's fcPlcfFldMom, ...Hdr, ...Ftn, ...Atn,
/// ...Edn, ...Txbx, ...HdrTxbx in the table stream): for each story the field characters by character position
/// within the story.
/// </summary>
internal class FieldTables
{
    private readonly OrderedMap<StoryType, OrderedMap<int, FieldCharacter>> stories = new OrderedMap<StoryType, OrderedMap<int, FieldCharacter>>();

    internal FieldTables()
    {
    }

    /// <summary>
    /// Reads the field table of each story the FIB gives.
    /// </summary>
    internal FieldTables(Fib fib, BinaryReader reader)
    {
        foreach (StoryType story in Stories)
        {
            int length = GetLength(fib, story);
            if (length <= 0)
                continue;
            if ((length - 4) % 6 != 0)
                throw new InvalidTableException("Invalid field table size");
            int count = (length - 4) / 6;
            reader.BaseStream.Position = GetOffset(fib, story);
            int[] positions = new int[count + 1];
            for (int i = 0; i <= count; i++)
                positions[i] = reader.ReadInt32();
            OrderedMap<int, FieldCharacter> fields = new OrderedMap<int, FieldCharacter>();
            for (int i = 0; i < count; i++)
            {
                byte character = reader.ReadByte();
                fields[positions[i]] = FieldCharacter.Read(character, reader.ReadByte());
            }
            stories[story] = fields;
        }
    }

    /// <summary>
    /// Gets a story's field characters by position, or null when it has none.
    /// </summary>
    internal OrderedMap<int, FieldCharacter> GetFieldCharacters(StoryType story)
    {
        OrderedMap<int, FieldCharacter> fields;
        return stories.TryGetValue(story, out fields) ? fields : null;
    }

    /// <summary>
    /// Gets the field character at a position of a story, or null.
    /// </summary>
    internal FieldCharacter GetFieldCharacter(StoryType story, int position)
    {
        OrderedMap<int, FieldCharacter> fields = GetFieldCharacters(story);
        FieldCharacter field;
        return fields != null && fields.TryGetValue(position, out field) ? field : null;
    }

    /// <summary>
    /// Sets the field character at a position of a story.
    /// </summary>
    internal void SetFieldCharacter(StoryType story, FieldCharacter field, int position)
    {
        OrderedMap<int, FieldCharacter> fields = GetFieldCharacters(story);
        if (fields == null)
            stories[story] = fields = new OrderedMap<int, FieldCharacter>();
        fields[position] = field;
    }

    /// <summary>
    /// Writes each story's table, the given end position closing it, and sets the FIB's offsets and lengths (0 for a
    /// story without fields).
    /// </summary>
    internal void c_FOB(Stream stream, Fib fib, int textEnd)
    {
        BinaryWriter writer = new BinaryWriter(stream);
        foreach (StoryType story in Stories)
        {
            OrderedMap<int, FieldCharacter> fields = GetFieldCharacters(story);
            int start = (int)stream.Position;
            if (fields != null && fields.Count > 0)
            {
                foreach (int position in fields.Keys)
                    writer.Write(position);
                writer.Write(textEnd);
                foreach (FieldCharacter field in fields.Values)
                    field.Write(writer);
                writer.Flush();
            }
            SetTable(fib, story, start, (int)stream.Position - start);
        }
    }

    private static readonly StoryType[] Stories = { StoryType.A, StoryType.C, StoryType.B, StoryType.D, StoryType.E, StoryType.F, StoryType.G };

    private static int GetOffset(Fib fib, StoryType story)
    {
        switch (story)
        {
            case StoryType.A: return fib.c_QG6;
            case StoryType.B: return fib.c_NA6;
            case StoryType.C: return fib.c_SG6;
            case StoryType.D: return fib.c_PA6;
            case StoryType.E: return fib.c_RC6;
            case StoryType.F: return fib.c_KD6;
            default: return fib.c_OD6;
        }
    }

    private static int GetLength(Fib fib, StoryType story)
    {
        switch (story)
        {
            case StoryType.A: return fib.c_RG6;
            case StoryType.B: return fib.c_OA6;
            case StoryType.C: return fib.c_TG6;
            case StoryType.D: return fib.c_QA6;
            case StoryType.E: return fib.c_SC6;
            case StoryType.F: return fib.c_MD6;
            default: return fib.c_PD6;
        }
    }

    private static void SetTable(Fib fib, StoryType story, int offset, int length)
    {
        switch (story)
        {
            case StoryType.A: fib.c_QG6 = offset; fib.c_RG6 = length; break;
            case StoryType.B: fib.c_NA6 = offset; fib.c_OA6 = length; break;
            case StoryType.C: fib.c_SG6 = offset; fib.c_TG6 = length; break;
            case StoryType.D: fib.c_PA6 = offset; fib.c_QA6 = length; break;
            case StoryType.E: fib.c_RC6 = offset; fib.c_SC6 = length; break;
            case StoryType.F: fib.c_KD6 = offset; fib.c_MD6 = length; break;
            default: fib.c_OD6 = offset; fib.c_PD6 = length; break;
        }
    }
}
