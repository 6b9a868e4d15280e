using System;
using System.Collections.Generic;
using System.IO;
using ComponentPro.IO.Cfb;
using ComponentPro.IO.CompoundFile;
using ComponentPro.Word;

/// <summary>
/// A compound file (OLE structured storage): the header, the DIF and FAT tables, the directory, the mini stream and
/// its table, opened from a stream or created empty. Its root storage (c_YUV, a CompoundFileStorage) hands out the streams; a stream
/// reads its entry's data through GetStreamData and gives it back through SetStreamData on Flush; c_CBC writes the whole file anew.
/// </summary>
internal class OleCompoundFile : IDisposable
{
    private const int EndOfChain = -2;
    private const int FreeSect = -1;
    private const int FatSect = -3;
    private const int SectorShift = 9;
    private const int SectorSize = 1 << SectorShift;
    private const int MiniSectorSize = 64;
    private const int MiniStreamCutoff = 4096;
    private const int HeaderDifEntryCount = 109;

    private Stream data;
    private CompoundFileHeader header;
    private AllocationTable fat;
    private AllocationTable miniFat;
    private Stream miniStream;
    private CompoundFileDirectory directory;
    private CompoundFileStorage root;
    // The streams written since the file was opened, by directory entry.
    private readonly Dictionary<DirectoryEntry, byte[]> written = new Dictionary<DirectoryEntry, byte[]>();

    /// <summary>
    /// Opens a compound file from a seekable stream.
    /// </summary>
    public OleCompoundFile(Stream stream)
    {
        if (stream == null)
            throw new ArgumentNullException("stream");
        data = stream;
        data.Position = 0;
        header = new CompoundFileHeader(data);
        DifTable dif = new DifTable(data, header);
        fat = new AllocationTable(this, data, dif, header);
        directory = new CompoundFileDirectory(Trim(fat.ReadChain(data, header.FirstDirectorySector, this), -1));
        DirectoryEntry rootEntry = directory.c_O7V[0];
        miniStream = new MemoryStream(rootEntry.c_W7V >= 0
            ? Trim(fat.ReadChain(data, rootEntry.c_W7V, this), rootEntry.c_RYL)
            : new byte[0]);
        byte[] miniTable = header.MiniFatSectorCount > 0 ? fat.ReadChain(data, header.FirstMiniFatSector, this) : new byte[0];
        miniFat = new AllocationTable(miniStream, 6, new MemoryStream(miniTable), 0);
        root = new CompoundFileStorage(this, rootEntry);
    }

    /// <summary>
    /// Creates an empty compound file whose root entry has the given name.
    /// </summary>
    public OleCompoundFile(string rootName, bool create)
    {
        header = new CompoundFileHeader();
        data = new MemoryStream();
        directory = new CompoundFileDirectory();
        DirectoryEntry rootEntry = new DirectoryEntry(rootName, DirectoryEntry.EntryType.F, 0);
        rootEntry.c_W7V = EndOfChain;
        directory.c_O7V.Add(rootEntry);
        miniStream = new MemoryStream();
        root = new CompoundFileStorage(this, rootEntry);
    }

    /// <summary>
    /// Gets the root storage.
    /// </summary>
    public IPartStorage c_YUV
    {
        get { return root; }
    }

    /// <summary>
    /// Gets the directory.
    /// </summary>
    public CompoundFileDirectory CompoundFileDirectory
    {
        get { return directory; }
    }

    /// <summary>
    /// Gets the stream the file was read from.
    /// </summary>
    public Stream SourceStream
    {
        get { return data; }
    }

    /// <summary>
    /// Gets the sector size.
    /// </summary>
    public int c_J5O
    {
        get { return header.SectorSize; }
    }

    /// <summary>
    /// Whether streams are read and written in place rather than buffered: they are buffered here.
    /// </summary>
    public bool c_H7V
    {
        get { return false; }
    }

    /// <summary>
    /// Gets the file offset of a sector (sectors follow the 512-byte header).
    /// </summary>
    public static long GetSectorOffset(int sector, ushort sectorShift)
    {
        return GetSectorOffset(sector, sectorShift, CompoundFileHeader.HeaderSize);
    }

    public static long GetSectorOffset(int sector, ushort sectorShift, int offset)
    {
        return ((long)sector << sectorShift) + offset;
    }

    /// <summary>
    /// Reads one sector into a buffer.
    /// </summary>
    public void ReadSector(byte[] buffer, int offset, int sector, CompoundFileHeader fileHeader)
    {
        data.Position = GetSectorOffset(sector, fileHeader.SectorShift);
        int read = 0;
        while (read < fileHeader.SectorSize)
        {
            int n = data.Read(buffer, offset + read, fileHeader.SectorSize - read);
            if (n <= 0)
                throw new CompoundFileFormatException("Unexpected end of the compound file.");
            read += n;
        }
    }

    /// <summary>
    /// Returns the data of a stream entry in a new memory stream.
    /// </summary>
    public Stream GetStreamData(DirectoryEntry entry)
    {
        MemoryStream result = new MemoryStream();
        byte[] bytes = ReadEntry(entry);
        result.Write(bytes, 0, bytes.Length);
        result.Position = 0;
        return result;
    }

    /// <summary>
    /// Keeps the data of a stream entry, to be written by c_CBC.
    /// </summary>
    public void SetStreamData(DirectoryEntry entry, Stream stream)
    {
        long position = stream.Position;
        byte[] bytes = new byte[stream.Length];
        stream.Position = 0;
        int read = 0;
        while (read < bytes.Length)
            read += stream.Read(bytes, read, bytes.Length - read);
        stream.Position = position;
        written[entry] = bytes;
        entry.c_RYL = (uint)bytes.Length;
    }

    /// <summary>
    /// Reads from a stream entry at a position (the unbuffered stream, c_JVA).
    /// </summary>
    public int c_AYD(DirectoryEntry entry, long position, byte[] buffer, int count)
    {
        byte[] bytes = ReadEntry(entry);
        if (position >= bytes.Length)
            return 0;
        int n = (int)Math.Min(count, bytes.Length - position);
        Buffer.BlockCopy(bytes, (int)position, buffer, 0, n);
        return n;
    }

    /// <summary>
    /// Writes to a stream entry at a position (the unbuffered stream, c_JVA).
    /// </summary>
    public void c_F9V(DirectoryEntry entry, long position, byte[] buffer, int offset, int count)
    {
        byte[] bytes = ReadEntry(entry);
        if (position + count > bytes.Length)
            Array.Resize(ref bytes, (int)(position + count));
        Buffer.BlockCopy(buffer, offset, bytes, (int)position, count);
        written[entry] = bytes;
        entry.c_RYL = (uint)bytes.Length;
    }

    /// <summary>
    /// Adds a directory entry of the given kind (the caller links it into its storage).
    /// </summary>
    public DirectoryEntry AddEntry(string name, DirectoryEntry.EntryType type)
    {
        DirectoryEntry entry = new DirectoryEntry(name, type, directory.c_O7V.Count);
        entry.c_W7V = EndOfChain;
        directory.c_JEC(entry);
        if (type == DirectoryEntry.EntryType.C)
            written[entry] = new byte[0];
        return entry;
    }

    /// <summary>
    /// Removes a stream entry: its slot in the directory becomes unused.
    /// </summary>
    public void RemoveStreamEntry(DirectoryEntry entry)
    {
        written.Remove(entry);
        int id = entry.c_P7V;
        DirectoryEntry unused = new DirectoryEntry(string.Empty, DirectoryEntry.EntryType.A, id);
        directory.c_O7V[id] = unused;
    }

    /// <summary>
    /// Flushes the storages: each relinks its children in the directory.
    /// </summary>
    public void c_BOB()
    {
        root.Flush();
    }

    /// <summary>
    /// Writes the whole compound file to a stream: the streams under 4096 bytes in the mini stream, the others,
    /// the mini stream, its table, the directory and the FAT in 512-byte sectors.
    /// </summary>
    public void c_CBC(Stream output)
    {
        root.Flush();
        List<DirectoryEntry> entries = directory.c_O7V;
        List<int> table = new List<int>();
        List<byte[]> sectors = new List<byte[]>();
        MemoryStream mini = new MemoryStream();
        List<int> miniTable = new List<int>();

        for (int i = 1; i < entries.Count; i++)
        {
            DirectoryEntry entry = entries[i];
            if (entry.c_RJA != DirectoryEntry.EntryType.C)
                continue;
            byte[] bytes = ReadEntry(entry);
            entry.c_RYL = (uint)bytes.Length;
            if (bytes.Length == 0)
                entry.c_W7V = EndOfChain;
            else if (bytes.Length < MiniStreamCutoff)
                entry.c_W7V = AppendChain(miniTable, mini, bytes, MiniSectorSize);
            else
                entry.c_W7V = AppendSectors(table, sectors, bytes);
        }

        DirectoryEntry rootEntry = entries[0];
        rootEntry.c_RYL = (uint)mini.Length;
        rootEntry.c_W7V = mini.Length > 0 ? AppendSectors(table, sectors, mini.ToArray()) : EndOfChain;

        int miniFatStart = EndOfChain;
        int miniFatCount = 0;
        if (miniTable.Count > 0)
        {
            byte[] bytes = ToBytes(miniTable, FreeSect);
            miniFatStart = AppendSectors(table, sectors, bytes);
            miniFatCount = (bytes.Length + SectorSize - 1) / SectorSize;
        }

        MemoryStream dir = new MemoryStream();
        directory.c_FOB(dir);
        for (int id = entries.Count; dir.Length % SectorSize != 0; id++)
            new DirectoryEntry(string.Empty, DirectoryEntry.EntryType.A, id).c_FOB(dir);
        int directoryStart = AppendSectors(table, sectors, dir.ToArray());

        // The FAT covers every sector, its own included.
        int fatCount = 0;
        while ((table.Count + fatCount) * 4 > fatCount * SectorSize)
            fatCount++;
        if (fatCount > HeaderDifEntryCount)
            throw new NotSupportedException("Compound files of more than 109 FAT sectors are not written.");
        int fatStart = table.Count;
        for (int i = 0; i < fatCount; i++)
        {
            table.Add(FatSect);
            sectors.Add(null);
        }
        byte[] fatBytes = ToBytes(table, FreeSect);
        Array.Resize(ref fatBytes, fatCount * SectorSize);
        for (int i = table.Count * 4; i < fatBytes.Length; i++)
            fatBytes[i] = 0xFF;

        CompoundFileHeader fileHeader = new CompoundFileHeader();
        fileHeader.FatSectorCount = fatCount;
        fileHeader.FirstDirectorySector = directoryStart;
        fileHeader.FirstMiniFatSector = miniFatStart;
        fileHeader.MiniFatSectorCount = miniFatCount;
        fileHeader.FirstDifSector = EndOfChain;
        fileHeader.DifSectorCount = 0;
        for (int i = 0; i < HeaderDifEntryCount; i++)
            fileHeader.DifEntries[i] = i < fatCount ? fatStart + i : FreeSect;

        MemoryStream file = new MemoryStream();
        fileHeader.Write(file);
        file.Position = CompoundFileHeader.HeaderSize;
        for (int i = 0; i < sectors.Count; i++)
        {
            if (i >= fatStart && i < fatStart + fatCount)
                file.Write(fatBytes, (i - fatStart) * SectorSize, SectorSize);
            else
                file.Write(sectors[i], 0, SectorSize);
        }
        file.WriteTo(output);
    }

    public void Dispose()
    {
        if (root != null)
        {
            root.Dispose();
            root = null;
        }
    }

    private byte[] ReadEntry(DirectoryEntry entry)
    {
        byte[] bytes;
        if (written.TryGetValue(entry, out bytes))
            return bytes;
        if (entry.c_RYL == 0 || entry.c_W7V < 0)
            return new byte[0];
        if (entry.c_RYL < header.MiniStreamCutoff)
            return Trim(miniFat.ReadChain(miniStream, entry.c_W7V, this), entry.c_RYL);
        return Trim(fat.ReadChain(data, entry.c_W7V, this), entry.c_RYL);
    }

    private static byte[] Trim(byte[] bytes, long length)
    {
        if (bytes == null)
            return new byte[0];
        if (length < 0 || length >= bytes.Length)
            return bytes;
        byte[] result = new byte[length];
        Buffer.BlockCopy(bytes, 0, result, 0, (int)length);
        return result;
    }

    // Adds the bytes as a chain of 512-byte sectors; returns its first sector.
    private static int AppendSectors(List<int> table, List<byte[]> sectors, byte[] bytes)
    {
        int first = table.Count;
        for (int offset = 0; offset < bytes.Length; offset += SectorSize)
        {
            byte[] sector = new byte[SectorSize];
            Buffer.BlockCopy(bytes, offset, sector, 0, Math.Min(SectorSize, bytes.Length - offset));
            sectors.Add(sector);
            table.Add(offset + SectorSize < bytes.Length ? table.Count + 1 : EndOfChain);
        }
        return first;
    }

    // Adds the bytes to the mini stream as a chain of 64-byte mini sectors; returns its first mini sector.
    private static int AppendChain(List<int> table, MemoryStream stream, byte[] bytes, int sectorSize)
    {
        int first = table.Count;
        for (int offset = 0; offset < bytes.Length; offset += sectorSize)
        {
            stream.Write(bytes, offset, Math.Min(sectorSize, bytes.Length - offset));
            table.Add(offset + sectorSize < bytes.Length ? table.Count + 1 : EndOfChain);
        }
        stream.SetLength(table.Count * sectorSize);
        stream.Position = stream.Length;
        return first;
    }

    private static byte[] ToBytes(List<int> values, int fill)
    {
        int count = (values.Count * 4 + SectorSize - 1) / SectorSize * SectorSize / 4;
        byte[] bytes = new byte[count * 4];
        for (int i = 0; i < count; i++)
            Buffer.BlockCopy(BitConverter.GetBytes(i < values.Count ? values[i] : fill), 0, bytes, i * 4, 4);
        return bytes;
    }
}
