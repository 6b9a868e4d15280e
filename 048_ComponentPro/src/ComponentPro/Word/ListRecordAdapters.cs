// Written from their callers (ListTable, ListFormatConverter, the RTF and DOCX readers): the .doc list records, joined with the readable ListData, ListFormatOverride and their collections under the names the obfuscated callers use, and the list level (LVL).
using System;
using System.Collections.Generic;
using System.IO;
using ComponentPro.Word;
using ComponentPro.DF.DocumentModel.Word.Main;

/// <summary>A list definition (LSTF and its levels): the readable ListData.</summary>
internal class ListDefinitionRecord : ListData
{
    internal ListDefinitionRecord(int id) : base(id) { }
    internal ListDefinitionRecord(int id, bool hybrid, bool simpleList) : base(id, hybrid, simpleList) { }
    internal ListDefinitionRecord(Stream stream) : base(stream) { }

    internal int c_E63 { get { return Id; } set { Id = value; } }
    internal ListLevelRecordList c_H63 { get { return Levels; } }
    internal bool c_B73 { get { return IsHybrid; } }
    internal bool c_Z63 { get { return IsSimpleList; } set { IsSimpleList = value; } }

    internal void c_AM6(Stream stream) { ReadLevels(stream); }
    internal void c_BM6(Stream stream) { Write(stream); }
    internal void c_CM6(Stream stream) { WriteLevels(stream); }
}

/// <summary>One overridden level of a list override (LFOLVL): the readable ListFormatOverrideLevel under the names
/// ListFormatConverter uses (c_FV2 has a whole level c_G83, c_EV2 has a start c_DV2).</summary>
internal class ListOverrideLevelRecord : ListFormatOverrideLevel
{
    internal ListOverrideLevelRecord(bool withFormat) : base(withFormat) { }

    internal ListOverrideLevelRecord(ListFormatOverrideLevel level) : base(false)
    {
        StartAt = level.StartAt;
        Level = level.Level;
        HasStartAt = level.HasStartAt;
        HasFormat = level.HasFormat;
        Reserved1 = level.Reserved1;
        Reserved2 = level.Reserved2;
        Reserved3 = level.Reserved3;
        Format = level.Format;
    }

    internal bool c_FV2 { get { return HasFormat; } set { HasFormat = value; } }
    internal bool c_EV2 { get { return HasStartAt; } set { HasStartAt = value; } }
    internal int c_DV2 { get { return StartAt; } set { StartAt = value; } }
    internal int c_HV2 { get { return Reserved1; } set { Reserved1 = value; } }
    internal int c_JV2 { get { return Reserved2; } set { Reserved2 = value; } }
    internal int c_KV2 { get { return Reserved3; } set { Reserved3 = value; } }
    internal ListLevelRecord c_G83 { get { return Format; } }
}

/// <summary>A list override (LFO and its levels): the readable ListFormatOverride.</summary>
internal class ListOverrideRecord : ListFormatOverride
{
    internal ListOverrideRecord() { }
    internal ListOverrideRecord(Stream stream) : base(stream) { }

    internal int c_E63 { get { return Id; } set { Id = value; } }
    internal List<object> c_H63 { get { return Levels; } }
    internal int c_TU2 { get { return AutoNumberIndex; } set { AutoNumberIndex = value; } }
    internal int c_UU2 { get { return Options; } set { Options = value; } }

    /// <summary>Reads the levels, each as the ListOverrideLevelRecord the override style converter asks for.</summary>
    internal void c_JM6(Stream stream)
    {
        ReadLevels(stream);
        for (int i = 0; i < Levels.Count; i++)
            if (!(Levels[i] is ListOverrideLevelRecord))
                Levels[i] = new ListOverrideLevelRecord((ListFormatOverrideLevel)Levels[i]);
    }
    internal void c_FM6(Stream stream) { Write(stream); }
    internal void c_GM6(Stream stream) { WriteLevels(stream); }
}

/// <summary>The list definitions of a document.</summary>
internal class c_B5A : ListDataCollection
{
    /// <summary>The definition with the id, or null.</summary>
    internal ListDefinitionRecord FindDefinition(int id) { return Find(id) as ListDefinitionRecord; }

    internal ListDefinitionRecord c_MM6(int id) { return Find(id) as ListDefinitionRecord; }

    internal new ListDefinitionRecord this[int index] { get { return (ListDefinitionRecord)base[index]; } }
}

/// <summary>The list overrides of a document.</summary>
internal class c_A5A : ListFormatOverrideCollection
{
    internal new ListOverrideRecord this[int index] { get { return (ListOverrideRecord)base[index]; } }
}

/// <summary>The lists of a .doc file (definitions and overrides): the readable ListTable.</summary>
internal class c_KNA : ListTable
{
    internal c_KNA() { }
    internal c_KNA(Fib fib, Stream stream) : base(fib, stream) { }

    internal c_A5A c_A5A { get { return Lists; } }

    internal int c_SM6(Stream stream) { return WriteAbstractLists(stream); }
    internal int c_FM6(Stream stream) { return WriteLists(stream); }
    internal int c_UM6(Stream stream) { return WriteListNames(stream); }
    internal c_B5A c_B5A { get { return AbstractLists; } }
}

/// <summary>The levels of a list definition or override (list level records or override levels).</summary>
internal class ListLevelRecordList : List<object>
{
    internal new ListLevelRecord this[int index] { get { return (ListLevelRecord)base[index]; } }

    internal void c_JEC(object level) { Add(level); }
}

/// <summary>
/// A list level (LVL): the start number, number format, alignment and flags, the positions of the level
/// numbers in the number text, the follow character, the paragraph and character sprms and the number text.
/// </summary>
internal class ListLevelRecord
{
    internal int c_DV2 = 1;
    internal ListNumberType c_F73;
    internal ListNumberAlignment Alignment;
    internal bool IsLegal;           // legal numbering
    internal bool NoRestart;           // no restart after a higher level
    internal bool IndentSaved;           // indent kept (fIndentSav)
    internal bool UsePrevious;           // previous level's pattern used (fPrev)
    internal bool IsTentative;           // tentative
    internal int SavedIndent;            // saved indent (dxaIndentSav)
    internal byte[] LevelNumberPositions = new byte[9];
    internal FollowCharacterType FollowCharacter;
    internal byte RestartLimit;
    internal byte Hic;
    internal ParagraphFormatCache ParagraphProperties;
    internal c_G4A c_PW2;
    internal string NumberText = string.Empty;

    internal ListLevelRecord()
    {
    }

    internal ListLevelRecord(Stream stream)
    {
        c_DV2 = BinaryRecord.c_SKE(stream);
        c_F73 = (ListNumberType)stream.ReadByte();
        int flags = stream.ReadByte();
        Alignment = (ListNumberAlignment)(flags & 3);
        IsLegal = (flags & 4) != 0;
        NoRestart = (flags & 8) != 0;
        IndentSaved = (flags & 0x10) != 0;
        UsePrevious = (flags & 0x20) != 0;
        IsTentative = (flags & 0x80) != 0;
        stream.Read(LevelNumberPositions, 0, 9);
        FollowCharacter = (FollowCharacterType)stream.ReadByte();
        SavedIndent = BinaryRecord.c_SKE(stream);
        BinaryRecord.c_SKE(stream);
        int chpxLength = stream.ReadByte();
        int papxLength = stream.ReadByte();
        RestartLimit = (byte)stream.ReadByte();
        Hic = (byte)stream.ReadByte();
        byte[] papx = new byte[papxLength];
        stream.Read(papx, 0, papxLength);
        ParagraphProperties = new ParagraphFormatCache();
        ParagraphProperties.PropertySprms.c_ZCC(papx, 0, papxLength);
        byte[] chpx = new byte[chpxLength];
        stream.Read(chpx, 0, chpxLength);
        SprmList chpSprms = new SprmList();
        chpSprms.c_ZCC(chpx, 0, chpxLength);
        c_PW2 = new c_G4A(chpSprms, null);
        NumberText = BinaryRecord.ReadCountedString(stream);
    }

    /// <summary>Writes the level as the constructor reads it.</summary>
    internal void c_FOB(Stream stream)
    {
        SprmList papx = ParagraphProperties == null ? new SprmList() : ParagraphProperties.PropertySprms;
        SprmList chpx = c_PW2 == null ? new SprmList() : c_PW2.PropertySprms;
        byte[] papxData = new byte[papx.c_QYB];
        papx.c_CBC(papxData, 0);
        byte[] chpxData = new byte[chpx.c_QYB];
        chpx.c_CBC(chpxData, 0);
        BinaryRecord.c_KRC(stream, c_DV2);
        stream.WriteByte((byte)c_F73);
        int flags = ((int)Alignment & 3) | (IsLegal ? 4 : 0) | (NoRestart ? 8 : 0) | (IndentSaved ? 0x10 : 0) | (UsePrevious ? 0x20 : 0) | (IsTentative ? 0x80 : 0);
        stream.WriteByte((byte)flags);
        stream.Write(LevelNumberPositions, 0, 9);
        stream.WriteByte((byte)FollowCharacter);
        BinaryRecord.c_KRC(stream, SavedIndent);
        BinaryRecord.c_KRC(stream, 0);
        stream.WriteByte((byte)chpxData.Length);
        stream.WriteByte((byte)papxData.Length);
        stream.WriteByte(RestartLimit);
        stream.WriteByte(Hic);
        stream.Write(papxData, 0, papxData.Length);
        stream.Write(chpxData, 0, chpxData.Length);
        BinaryRecord.c_QKW(stream, NumberText);
    }
}
