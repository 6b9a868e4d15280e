// Written from its callers (PositionTableBase, and the tables that read through it): a PLC reader.
using System.IO;
using ComponentPro.Word;

/// <summary>Reads a PLC (n+1 character positions, then n entries of entrySize bytes) and hands each entry to the
/// callback, with its position and the next one; the callback reads the entry from a reader over its bytes.</summary>
internal static class PlcReader
{
    internal static void c_TYB(BinaryReader reader, int length, int entrySize, c_P5A onEntry)
    {
        int count = (length - 4) / (4 + entrySize);
        if (count <= 0)
            return;
        int[] positions = new int[count + 1];
        for (int i = 0; i <= count; i++)
            positions[i] = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            byte[] entry = reader.ReadBytes(entrySize);
            using (BinaryReader entryReader = new BinaryReader(new MemoryStream(entry)))
                onEntry(entryReader, positions[i], positions[i + 1]);
        }
    }
}
