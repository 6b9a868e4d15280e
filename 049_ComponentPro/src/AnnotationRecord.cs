// Written from its callers (NamedPositionTable, PositionTableBase, DocFileWriter, CommentStoryReader, RtfDocumentReader): a comment's
// annotation record.
using System;
using System.IO;
using System.Text;

/// <summary>
/// A comment's annotation record (ATRD, 30 bytes): the author's initials (a length and up to nine characters),
/// the author's index, two unused words and the index of the comment's bookmark (-1 for none).
/// </summary>
internal class AnnotationRecord
{
    internal string c_HMX = string.Empty;
    internal short c_XP5;
    internal int c_K7W = -1;
    private short unused1, unused2;

    internal AnnotationRecord()
    {
    }

    internal AnnotationRecord(BinaryReader reader)
    {
        int length = Math.Min((int)reader.ReadUInt16(), 9);
        byte[] initials = reader.ReadBytes(18);
        c_HMX = Encoding.Unicode.GetString(initials, 0, length * 2);
        c_XP5 = reader.ReadInt16();
        unused1 = reader.ReadInt16();
        unused2 = reader.ReadInt16();
        c_K7W = reader.ReadInt32();
    }

    internal void c_FOB(BinaryWriter writer)
    {
        string initials = c_HMX ?? string.Empty;
        if (initials.Length > 9) initials = initials.Substring(0, 9);
        writer.Write((ushort)initials.Length);
        byte[] data = new byte[18];
        Encoding.Unicode.GetBytes(initials, 0, initials.Length, data, 0);
        writer.Write(data);
        writer.Write(c_XP5);
        writer.Write(unused1);
        writer.Write(unused2);
        writer.Write(c_K7W);
    }
}
