// Written from its callers (FormFieldData, the picture reader c_LAB and writer c_MAB, InlineShapeObject): the picture descriptor (PICF) at the head of a picture's or form field's data, and the form field data under the name the obfuscated callers use.
using System;
using System.IO;
using ComponentPro.Word;

/// <summary>
/// The picture descriptor (PICF, 68 bytes): the data's length, the header's length, the metafile
/// mapping mode and extents, the goal size in twips and the scales in tenths of a percent, the rest
/// kept as read.
/// </summary>
internal partial class PictureDescriptor
{
    internal const int Size = 68;

    private byte[] data = new byte[Size];

    internal PictureDescriptor()
    {
        HeaderLength = Size;
        SetShort(32, 1000);
        SetShort(34, 1000);
    }

    internal PictureDescriptor(BinaryReader reader)
    {
        c_TYB(reader);
    }

    private short GetShort(int offset) { return BitConverter.ToInt16(data, offset); }
    private void SetShort(int offset, int value) { BitConverter.GetBytes((short)value).CopyTo(data, offset); }

    /// <summary>The length of the picture's data, this descriptor included.</summary>
    internal int TotalLength { get { return BitConverter.ToInt32(data, 0); } set { BitConverter.GetBytes(value).CopyTo(data, 0); } }

    /// <summary>The length of this descriptor.</summary>
    internal short HeaderLength { get { return GetShort(4); } set { SetShort(4, value); } }

    /// <summary>The metafile mapping mode (100 for a shape).</summary>
    internal short MappingMode { get { return GetShort(6); } set { SetShort(6, value); } }

    internal short c_ER6 { get { return GetShort(8); } set { SetShort(8, value); } }
    internal short c_EQ6 { get { return GetShort(10); } set { SetShort(10, value); } }
    /// <summary>The width scale in tenths of a percent (mx; c_LAB reads it as the picture's width scale).</summary>
    internal int ScaleX { get { return GetShort(32); } set { SetShort(32, value); } }

    /// <summary>The height scale in tenths of a percent (my; c_LAB reads it as the picture's height scale).</summary>
    internal int ScaleY { get { return GetShort(34); } set { SetShort(34, value); } }

    /// <summary>The goal width in twips.</summary>
    internal short GoalWidth { get { return GetShort(28); } set { SetShort(28, value); } }

    /// <summary>The goal height in twips.</summary>
    internal short GoalHeight { get { return GetShort(30); } set { SetShort(30, value); } }

    internal int c_QYB { get { return Size; } }

    /// <summary>Sets the goal size (twips) and the scales (percent).</summary>
    internal void SetGoalSize(int height, int width, float heightScale, float widthScale)
    {
        GoalWidth = (short)width;
        GoalHeight = (short)height;
        SetShort(32, (int)Math.Round(widthScale * 10));
        SetShort(34, (int)Math.Round(heightScale * 10));
    }

    internal void c_TYB(BinaryReader reader)
    {
        byte[] read = reader.ReadBytes(Size);
        Buffer.BlockCopy(read, 0, data, 0, read.Length);
    }

    internal void c_ZCC(byte[] buffer, int offset)
    {
        Buffer.BlockCopy(buffer, offset, data, 0, Math.Min(Size, buffer.Length - offset));
    }

    internal void c_FOB(Stream stream)
    {
        stream.Write(data, 0, Size);
    }

    internal void Write(BinaryWriter writer)
    {
        writer.Write(data, 0, Size);
    }

    internal PictureDescriptor c_HBC()
    {
        PictureDescriptor copy = new PictureDescriptor();
        copy.data = (byte[])data.Clone();
        return copy;
    }
}

/// <summary>A form field's data (FFData): the readable FormFieldData under the names its callers use.</summary>
internal class c_V4A : FormFieldData
{
    internal c_V4A(FieldType type) : base(type) { }
    internal c_V4A(FieldType type, BinaryReader reader) : base(type, reader) { }

    internal FormFieldType c_BK6 { get { return FormType; } }

    /// <summary>1 when the field is protected.</summary>
    internal int c_JJR { get { return IsProtected ? 1 : 0; } }

    /// <summary>The field's result text.</summary>
    internal string ResultText { get { return Result ?? string.Empty; } set { Result = value; } }

    internal void c_FOB(Stream stream) { Write(stream); }
}
