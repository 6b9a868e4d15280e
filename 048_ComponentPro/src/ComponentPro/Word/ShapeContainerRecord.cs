// Written from their callers (c_D8A, EscherRecordHeader, Word97ReaderBase, DocContentWriter, c_MAB, c_LAB, EscherArray, WordChunkWriter): the Escher (OfficeArt) containers and records of the .doc drawings, joined with the readable EscherContainer and ShapeContainer under the names the obfuscated callers use.
using System;
using System.Collections.Generic;
using System.IO;
using ComponentPro.Word;

/// <summary>The child records of an Escher container, as the obfuscated callers walk and change them (a view of its EscherRecordList).</summary>
internal class EscherChildRecords : System.Collections.Generic.IEnumerable<object>
{
    private readonly EscherRecordList records;

    internal EscherChildRecords(EscherRecordList records)
    {
        this.records = records;
    }

    internal int Count { get { return records.Count; } }

    internal object this[int index]
    {
        get { return records[index]; }
        set { records[index] = value; }
    }

    internal void Add(object record) { records.Add(record); }
    internal void Insert(int index, object record) { records.Insert(index, record); }
    internal bool Remove(object record) { return records.Remove(record); }
    internal void RemoveAt(int index) { records.RemoveAt(index); }
    internal int IndexOf(object record) { return records.IndexOf(record); }
    internal void Clear() { records.Clear(); }

    public System.Collections.Generic.IEnumerator<object> GetEnumerator() { return records.GetEnumerator(); }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return records.GetEnumerator(); }
}

/// <summary>An Escher container record: the readable EscherContainer under the names its callers use.</summary>
internal class EscherContainerRecord : EscherContainer
{
    internal EscherContainerRecord()
    {
        c_J5O.IsContainer = true;
        c_J5O.Version = 15;
    }

    internal EscherContainerRecord(OfficeArtRecordType recordType) : base(recordType)
    {
        c_J5O.Version = 15;
    }

    /// <summary>The child records.</summary>
    internal EscherChildRecords ChildRecords { get { return new EscherChildRecords(Children); } }

    /// <summary>The first child record of the type.</summary>
    internal EscherRecord c_WE7(Type type) { return FindRecordOfType(type); }

    /// <summary>The first child record with the record type.</summary>
    internal EscherRecord FindChild(OfficeArtRecordType recordType) { return FindRecord(recordType); }

    /// <summary>The container directly holding the given one.</summary>
    internal EscherContainerRecord c_XE7(EscherContainerRecord container) { return FindParent(container) as EscherContainerRecord; }

    /// <summary>Removes the shape with the id from below the container.</summary>
    internal static bool c_FE7(EscherContainerRecord container, int shapeId) { return RemoveShape(container, shapeId); }

    /// <summary>Numbers the shapes below the container anew.</summary>
    internal void c_HE7(TextBoxList bookmarks, ref int shapeId, ref int textBoxId, ref int drawingPointer, ref int bookmarkIndex)
    {
        RenumberShapes(bookmarks, ref shapeId, ref textBoxId, ref drawingPointer, ref bookmarkIndex);
    }

    internal int c_RE7() { return GetFirstShapeId(); }

    /// <summary>Updates the shapes below the container (their pictures' properties).</summary>
    internal void c_EF7() { UpdateShapes(); }

    internal bool c_SE7(int id) { return SetFirstShapeId(id); }
}

/// <summary>A shape container (SpContainer): the readable ShapeContainer under the names its callers use.</summary>
internal class ShapeContainerRecord : ShapeContainer
{
    internal OfficeArtShapeRecord c_K0W { get { return ShapeRecord; } }
    internal ShapeOptionsRecord c_H0W { get { return Options; } }
    internal TertiaryOptionsRecord c_RDX { get { return Anchor; } }
    internal BlipStoreEntryRecord c_M0W { get { return BlipEntry; } set { BlipEntry = value; } }
    internal int c_NJ7 { get { return BlipId; } set { BlipId = value; } }
    internal bool c_F5Z { get { return IsProcessed; } set { IsProcessed = value; } }

    /// <summary>The shape's break code (the value of its 0xF00D record), 0 when it has none.</summary>
    internal int c_QE7
    {
        get { ClientTextboxRecord record = FindChild(OfficeArtRecordType.O) as ClientTextboxRecord; return record == null ? 0 : record.c_QE7; }
        set { ClientTextboxRecord record = FindChild(OfficeArtRecordType.O) as ClientTextboxRecord; if (record != null) record.c_QE7 = value; }
    }

    internal uint c_R6W(int propertyId) { return GetPropertyValue(propertyId); }
    internal byte[] c_WN7(int propertyId) { return GetComplexPropertyData(propertyId); }
    internal bool c_PU1() { return IsFilled(); }
    internal EscherFillType c_QU1() { return GetFillType(); }
    internal BackgroundType c_RU1() { return GetBackgroundType(); }
    internal System.Drawing.Color c_TU1(bool backColor) { return GetFillColor(backColor); }
    internal System.Drawing.Image c_UU1(c_D8A escherData) { return GetFillImage(escherData); }
    internal byte[] c_VU1(c_D8A escherData) { return GetFillImageBytes(escherData); }
    internal ShapeContainer c_F6W() { return CreateBackground(); }
    internal void c_K6W(WordDocument document, Background background) { ApplyBackground(document, background); }
    internal void c_U6W(Background background, int blipIndex) { ApplyPictureFill(background, blipIndex); }
    internal void c_ER7(int index, TextWatermark watermark) { CreateTextWatermark(index, watermark); }
    internal void c_NR7(int index, PictureWatermark watermark) { CreatePictureWatermark(index, watermark); }
    internal ShapeContainer c_PR7(Picture picture, PictureAnchorLayout format) { return CreatePicture(picture, format); }
    internal ShapeContainer c_QR7(Picture picture) { return CreateInlinePicture(picture); }
    internal ShapeContainer c_RR7(TextBoxFormat format) { return CreateTextBox(format); }
    internal void c_SR7(TextBoxFormat format) { ApplyTextBoxFormat(format); }
    internal void c_Q0W(PictureAnchorLayout format) { ApplyPictureFormat(format); }
    internal void c_P0W() { ResetPictureProperties(); }
    internal void c_GF7() { ResetPictureProperties(); }
    internal void c_TR7(Stream stream) { WriteTo(stream); }
    internal ShapeContainer c_UR7() { return CreateInlineShape(); }

    internal static ShapeContainerRecord c_VR7(int length, Stream stream) { return Read(length, stream) as ShapeContainerRecord; }
    internal static BlipRecord c_XR7(EscherRecord record) { return GetBlip(record); }
}

/// <summary>A shape record (FSP, 0xF00A): the shape id and the flags; the shape type is the record's instance.</summary>
internal class OfficeArtShapeRecord : EscherRecord
{
    private int flags;

    internal OfficeArtShapeRecord() : base(OfficeArtRecordType.M, 2)
    {
    }

    internal int c_SZW { get; set; }

    internal c_BAB c_GXA
    {
        get { return (c_BAB)c_J5O.c_XBG; }
        set { c_J5O.c_XBG = (int)value; }
    }

    private bool Flag(int bit) { return (flags & (1 << bit)) != 0; }
    private void Flag(int bit, bool value) { flags = value ? flags | (1 << bit) : flags & ~(1 << bit); }

    internal bool IsGroup { get { return Flag(0); } set { Flag(0, value); } }   // group
    internal bool IsChild { get { return Flag(1); } set { Flag(1, value); } }   // child
    internal bool IsPatriarch { get { return Flag(2); } set { Flag(2, value); } }   // patriarch
    internal bool IsOle { get { return Flag(4); } set { Flag(4, value); } }   // OLE shape
    internal bool IsBackground { get { return Flag(10); } set { Flag(10, value); } } // background
    internal bool HasShapeType { get { return Flag(11); } set { Flag(11, value); } } // has shape type

    protected override void c_YE7(Stream stream)
    {
        c_SZW = BinaryRecord.c_SKE(stream);
        flags = BinaryRecord.c_SKE(stream);
    }

    protected override void c_ZE7(Stream stream)
    {
        BinaryRecord.c_KRC(stream, c_SZW);
        BinaryRecord.c_KRC(stream, flags);
    }

    internal override EscherRecord c_HBC()
    {
        OfficeArtShapeRecord copy = (OfficeArtShapeRecord)MemberwiseClone();
        copy.c_J5O = c_J5O.c_HBC();
        return copy;
    }
}

/// <summary>
/// A shape's tertiary property table (OfficeArtTertiaryFOPT, 0xF122): the horizontal and vertical position codes and what they are
/// relative to, the group flags, kept as property entries (an id of two bytes, a value of four).
/// </summary>
internal partial class TertiaryOptionsRecord : EscherRecord
{
    private readonly SortedDictionary<ushort, uint> values = new SortedDictionary<ushort, uint>();

    internal TertiaryOptionsRecord() : base(OfficeArtRecordType.NA, 3)
    {
    }

    private uint Get(ushort id) { uint v; return values.TryGetValue(id, out v) ? v : 0u; }
    private void Set(ushort id, uint value) { values[id] = value; c_J5O.c_XBG = values.Count; }

    internal uint HorizontalPosition { get { return Get(0x038F); } set { Set(0x038F, value); } }
    internal uint HorizontalRelativeTo { get { return Get(0x0390); } set { Set(0x0390, value); } }
    internal uint VerticalPosition { get { return Get(0x0391); } set { Set(0x0391, value); } }
    internal uint VerticalRelativeTo { get { return Get(0x0392); } set { Set(0x0392, value); } }
    internal uint GroupShapeFlags { get { return Get(0x03BF); } set { Set(0x03BF, value); } }
    internal uint DiagramFlags { get { return Get(0x053F); } set { Set(0x053F, value); } }

    /// <summary>Whether the shape may overlap others (bit 9 of the group flags).</summary>
    internal bool AllowOverlap
    {
        get { return (GroupShapeFlags & 0x200) != 0; }
        set { GroupShapeFlags = value ? GroupShapeFlags | 0x200u | 0x2000000u : (GroupShapeFlags & ~0x200u) | 0x2000000u; }
    }

    protected override void c_YE7(Stream stream)
    {
        long end = stream.Position + c_J5O.c_QYB;
        while (stream.Position + 6 <= end)
        {
            ushort id = BinaryRecord.ReadUInt16(stream);
            values[(ushort)(id & 0x3FFF)] = BinaryRecord.ReadUInt32(stream);
        }
        stream.Position = end;
    }

    protected override void c_ZE7(Stream stream)
    {
        foreach (KeyValuePair<ushort, uint> entry in values)
        {
            BinaryRecord.WriteUInt16(stream, entry.Key);
            BinaryRecord.WriteUInt32(stream, entry.Value);
        }
    }


    internal override EscherRecord c_HBC()
    {
        TertiaryOptionsRecord copy = new TertiaryOptionsRecord();
        foreach (KeyValuePair<ushort, uint> entry in values) copy.Set(entry.Key, entry.Value);
        return copy;
    }
}

/// <summary>The drawings (DgContainers) of a document, and a list of records read one after another.</summary>
internal class DrawingContainerList : EscherRecordList
{
    internal void c_TYB(Stream stream, int length)
    {
        Read(stream, length);
    }
}
