// Written from their callers (c_GCB reading, DocFileWriter and DocContentWriter writing, c_HCB, TableLoadData, OleObject, WordDocument): the .doc file as a compound file with its streams, and the property set streams it holds.
using System;
using System.Collections.Generic;
using System.IO;
using ComponentPro.Word;

/// <summary>
/// A Word binary file: the compound file and the streams a reader uses or a writer fills (WordDocument,
/// the 0Table or 1Table stream, Data, the summary information streams, the object pool and macros).
/// </summary>
internal class WordBinaryFile : IDisposable
{
    internal const string DocumentStreamName = "WordDocument";
    internal const string DataStreamName = "Data";
    internal const string SummaryStreamName = "\u0005SummaryInformation";
    internal const string DocumentSummaryStreamName = "\u0005DocumentSummaryInformation";

    /// <summary>The handle of a native storage: the managed compound file has none.</summary>
    internal class NativeStorage
    {
        internal IntPtr c_O2V = IntPtr.Zero;
    }

    private readonly bool writing;
    private readonly Stream output;
    private readonly bool ownsOutput;
    private readonly OleCompoundFile file;
    private readonly NativeStorage storage = new NativeStorage();
    private BinaryWriter writer;

    internal MemoryStream c_D57;
    internal MemoryStream c_C57;
    internal MemoryStream c_ZCG;
    internal MemoryStream c_UA8;
    internal MemoryStream c_VA8;
    internal MemoryStream c_M5W;
    internal MemoryStream c_O5W;

    /// <summary>Opens a file to read (writing false), or gets ready to write one to the stream.</summary>
    internal WordBinaryFile(Stream stream, bool writing)
    {
        this.writing = writing;
        if (writing)
        {
            output = stream;
            c_D57 = new MemoryStream();
            c_C57 = new MemoryStream();
            c_ZCG = new MemoryStream();
            c_UA8 = new MemoryStream();
            c_VA8 = new MemoryStream();
        }
        else
        {
            file = new OleCompoundFile(stream);
            c_D57 = ReadStream(DocumentStreamName) ?? new MemoryStream();
            c_ZCG = ReadStream(DataStreamName) ?? new MemoryStream();
        }
    }

    internal WordBinaryFile(string fileName, bool writing)
        : this(writing ? (Stream)new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite) : new FileStream(fileName, FileMode.Open, FileAccess.Read), writing)
    {
        ownsOutput = true;
        if (!writing) output = null;
    }

    /// <summary>The native storage of the file.</summary>
    internal NativeStorage c_DVA { get { return storage; } }

    /// <summary>The writer on the WordDocument stream.</summary>
    internal BinaryWriter c_AB8
    {
        get
        {
            if (writer == null) writer = new BinaryWriter(c_D57);
            return writer;
        }
    }

    /// <summary>A reader on the Data stream.</summary>
    internal BinaryReader c_C6J { get { return new BinaryReader(c_ZCG); } }

    private MemoryStream ReadStream(string name)
    {
        IPartStorage root = file.c_YUV;
        if (!root.c_BVV(name)) return null;
        MemoryStream copy = new MemoryStream();
        Stream stream = root.c_ZUV(name);
        stream.Position = 0;
        stream.CopyTo(copy);
        copy.Position = 0;
        return copy;
    }

    /// <summary>Selects the table stream the FIB names (1Table when set, else 0Table).</summary>
    internal void SelectTableStream(bool oneTable)
    {
        c_C57 = ReadStream(oneTable ? "1Table" : "0Table") ?? new MemoryStream();
    }

    /// <summary>Selects the table stream of the name the FIB gives (Fib.c_TE8).</summary>
    internal void SelectTableStream(string tableStreamName)
    {
        c_C57 = ReadStream(tableStreamName) ?? new MemoryStream();
    }

    /// <summary>Puts the streams in place of the current ones (after decryption or encryption).</summary>
    internal void ReplaceStreams(MemoryStream document, MemoryStream table, MemoryStream data)
    {
        c_D57 = document;
        c_C57 = table;
        c_ZCG = data;
        writer = null;
    }

    /// <summary>Reads the summary information stream.</summary>
    internal void ReadSummaryInformation()
    {
        if (c_UA8 == null && file != null) c_UA8 = ReadStream(SummaryStreamName);
    }

    /// <summary>Reads the document summary information stream.</summary>
    internal void ReadDocumentSummaryInformation()
    {
        if (c_VA8 == null && file != null) c_VA8 = ReadStream(DocumentSummaryStreamName);
    }

    /// <summary>Writes the compound file with all its streams to the output.</summary>
    internal void SaveFile()
    {
        if (!writing) return;
        if (writer != null) writer.Flush();
        OleCompoundFile result = new OleCompoundFile("Root Entry", true);
        IPartStorage root = result.c_YUV;
        WriteStream(root, DocumentStreamName, c_D57);
        WriteStream(root, "1Table", c_C57);
        WriteStream(root, DataStreamName, c_ZCG);
        WriteStream(root, SummaryStreamName, c_UA8);
        WriteStream(root, DocumentSummaryStreamName, c_VA8);
        result.c_CBC(output);
        output.Flush();
    }

    private static void WriteStream(IPartStorage root, string name, MemoryStream data)
    {
        if (data == null || (data.Length == 0 && name != DocumentStreamName && name != "1Table")) return;
        Stream stream = root.c_NZQ(name);
        byte[] bytes = data.ToArray();
        stream.Write(bytes, 0, bytes.Length);
        stream.Flush();
    }

    /// <summary>Puts the OLE object held as a compound document in the container into the document's object pool, as storage "_" and the id.</summary>
    internal static void AddObjectToPool(Stream container, int storageId, WordDocument document)
    {
        container.Position = 0;
        using (CompoundStorageNode source = new CompoundStorageNode(container))
        using (CompoundStorageNode pool = document.ObjectPool == null || document.ObjectPool.Length == 0 ? CompoundStorageNode.CreateNew() : new CompoundStorageNode(new MemoryStream(document.ObjectPool)))
        {
            CompoundStorageNode objects = pool.c_LVV.Length > 0 && Array.IndexOf(pool.c_LVV, "ObjectPool") >= 0 ? pool.OpenStorage("ObjectPool") : pool.CreateStorage("ObjectPool");
            using (objects)
            using (CompoundStorageNode target = objects.CreateStorage("_" + storageId))
                CompoundStorageNode.CopyContents(source, target);
            MemoryStream output = new MemoryStream();
            pool.Flush();
            pool.WriteTo(output);
            document.ObjectPool = output.ToArray();
        }
    }

    /// <summary>Copies the object stored as "_" and the id in the source pool into the target pool; bytes is the target pool written anew.</summary>
    internal static void CopyPoolObject(MemoryStream sourcePool, int objectId, MemoryStream targetPool, out byte[] bytes)
    {
        string name = "_" + objectId;
        using (CompoundStorageNode source = new CompoundStorageNode(sourcePool))
        using (CompoundStorageNode sourceObjects = source.OpenStorage("ObjectPool"))
        using (CompoundStorageNode sourceObject = sourceObjects.OpenStorage(name))
        using (CompoundStorageNode target = new CompoundStorageNode(targetPool))
        {
            using (CompoundStorageNode targetObjects = target.OpenStorage("ObjectPool"))
            using (CompoundStorageNode targetObject = Array.IndexOf(targetObjects.c_LVV, name) >= 0 ? targetObjects.OpenStorage(name) : targetObjects.CreateStorage(name))
                CompoundStorageNode.CopyContents(sourceObject, targetObject);
            MemoryStream output = new MemoryStream();
            target.Flush();
            target.WriteTo(output);
            bytes = output.ToArray();
        }
    }

    /// <summary>Closes the file.</summary>
    internal void Close()
    {
        Dispose();
    }

    public void Dispose()
    {
        if (file != null) file.Dispose();
        if (ownsOutput && output != null) output.Dispose();
    }
}

/// <summary>An OLE property set stream (the summary information streams): the header, then the sections by format id and offset.</summary>
internal class PropertySetStream
{
    private readonly List<PropertySection> sections = new List<PropertySection>();

    internal PropertySetStream()
    {
    }

    internal PropertySetStream(Stream stream)
    {
        stream.Position = 0;
        byte[] buffer = new byte[16];
        stream.Position = 24;
        int count = PropertyStreamHelper.c_SKE(stream, buffer);
        for (int i = 0; i < count; i++)
        {
            stream.Read(buffer, 0, 16);
            Guid formatId = new Guid(buffer);
            int offset = PropertyStreamHelper.c_SKE(stream, new byte[4]);
            sections.Add(new PropertySection(formatId, offset));
        }
        foreach (PropertySection section in sections) section.c_ZCC(stream);
    }

    internal List<PropertySection> c_JDW { get { return sections; } }

    /// <summary>Writes the stream: byte order mark, version 0, the system id (Windows 32), an empty class id, the section list and the sections.</summary>
    internal void c_HPC(Stream stream)
    {
        stream.Position = 0;
        stream.Write(new byte[] { 0xFE, 0xFF, 0, 0, 5, 1, 2, 0 }, 0, 8);
        stream.Write(new byte[16], 0, 16);
        PropertyStreamHelper.c_KRC(stream, sections.Count);
        long table = stream.Position;
        stream.Position += sections.Count * 20;
        foreach (PropertySection section in sections) section.c_HPC(stream);
        long end = stream.Position;
        stream.Position = table;
        foreach (PropertySection section in sections)
        {
            byte[] id = section.c_QZB.ToByteArray();
            stream.Write(id, 0, id.Length);
            PropertyStreamHelper.c_KRC(stream, section.c_YSO);
        }
        stream.Position = end;
    }
}
