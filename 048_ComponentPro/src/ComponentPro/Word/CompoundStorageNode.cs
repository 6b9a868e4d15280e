// Written from their callers (OleObject, WordDocument, the OLE stream records c_PAB/c_RAB/c_SAB/c_VAB, the DOCX reader): a compound document's storage or stream as the OLE object code opens, copies and writes it, and the OLE object data of an embedded or linked object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ComponentPro.IO;
using ComponentPro.Word;

/// <summary>
/// A node of a compound document: the document's root storage, a storage inside it, or a stream, over the
/// managed compound file. As a stream it reads and writes the stream's data.
/// </summary>
internal class CompoundStorageNode : Stream
{
    private readonly OleCompoundFile file;
    private readonly IPartStorage storage;
    private readonly Stream stream;

    private CompoundStorageNode(OleCompoundFile file, IPartStorage storage, Stream stream)
    {
        this.file = file;
        this.storage = storage;
        this.stream = stream;
    }

    /// <summary>Opens the compound document in the stream.</summary>
    internal CompoundStorageNode(Stream data) : this(new OleCompoundFile(data), null, null)
    {
    }

    internal CompoundStorageNode(Stream data, StorageMode mode) : this(data)
    {
    }

    private IPartStorage Storage { get { return storage ?? file.c_YUV; } }

    /// <summary>A new empty compound document.</summary>
    internal static CompoundStorageNode CreateNew()
    {
        return new CompoundStorageNode(new OleCompoundFile("Root Entry", true), null, null);
    }

    /// <summary>The storage with the name inside this one.</summary>
    internal CompoundStorageNode OpenStorage(string name)
    {
        return new CompoundStorageNode(file, ((c_HVA)AsStorage()).c_EVV(name), null);
    }

    internal CompoundStorageNode OpenStorage(string name, StorageMode mode)
    {
        return OpenStorage(name);
    }

    /// <summary>A new storage with the name inside this one.</summary>
    internal CompoundStorageNode CreateStorage(string name)
    {
        return new CompoundStorageNode(file, ((c_HVA)AsStorage()).c_CVV(name), null);
    }

    /// <summary>A stream with the name inside this storage, created when create is set.</summary>
    internal CompoundStorageNode OpenStream(string name, bool create)
    {
        IPartStorage s = Storage;
        return new CompoundStorageNode(file, null, create ? s.c_NZQ(name) : s.c_ZUV(name));
    }

    internal bool HasStream(string name)
    {
        return Storage.c_BVV(name);
    }

    private object AsStorage()
    {
        IPartStorage s = Storage;
        if (s is c_HVA) return s;
        return new c_HVA((CompoundFileStorage)s);
    }

    /// <summary>The names of the storages inside this one.</summary>
    internal string[] c_LVV
    {
        get
        {
            IPartStorage s = Storage;
            return s is CompoundFileStorage ? ((CompoundFileStorage)s).c_LVV : ((c_HVA)s).c_LVV;
        }
    }

    /// <summary>The names of the streams inside this storage.</summary>
    internal string[] StreamNames
    {
        get
        {
            IPartStorage s = Storage;
            return s is CompoundFileStorage ? ((CompoundFileStorage)s).c_MVV : ((c_HVA)s).c_MVV;
        }
    }

    /// <summary>Copies the streams and storages inside source into target.</summary>
    internal static void CopyContents(CompoundStorageNode source, CompoundStorageNode target)
    {
        foreach (string name in source.StreamNames)
            using (CompoundFileStream data = source.Storage.c_ZUV(name))
                ((c_HVA)target.AsStorage()).c_HVV(data);
        foreach (string name in source.c_LVV)
            using (IPartStorage child = ((c_HVA)source.AsStorage()).c_EVV(name))
                ((c_HVA)target.AsStorage()).c_HVV(child);
    }

    /// <summary>Writes the whole compound document to the output.</summary>
    internal void WriteTo(Stream output)
    {
        file.c_CBC(output);
    }

    public override void Flush()
    {
        if (stream != null) stream.Flush();
        else if (storage == null) file.c_BOB();
    }

    public override bool CanRead { get { return stream != null && stream.CanRead; } }
    public override bool CanSeek { get { return stream != null && stream.CanSeek; } }
    public override bool CanWrite { get { return stream != null && stream.CanWrite; } }
    public override long Length { get { return stream == null ? 0 : stream.Length; } }
    public override long Position { get { return stream == null ? 0 : stream.Position; } set { if (stream != null) stream.Position = value; } }
    public override int Read(byte[] buffer, int offset, int count) { return stream.Read(buffer, offset, count); }
    public override long Seek(long offset, SeekOrigin origin) { return stream.Seek(offset, origin); }
    public override void SetLength(long value) { stream.SetLength(value); }
    public override void Write(byte[] buffer, int offset, int count) { stream.Write(buffer, offset, count); }
}

/// <summary>
/// The data of an OLE object in a document's object pool: its kind (from the program id of its CompObj
/// stream), its native data (Ole10Native, CONTENTS or Package), and the file name and extension of a
/// packaged file; and the storage written for a new embedded or linked object.
/// </summary>
internal class OleObjectData
{
    private const string ObjectPoolName = "ObjectPool";
    private const string NativeStreamName = "\u0001Ole10Native";
    private const string CompObjStreamName = "\u0001CompObj";
    private const string OleStreamName = "\u0001Ole";
    private const string ObjInfoStreamName = "\u0003ObjInfo";

    internal OleObjectType ObjectType = OleObjectType.Unknown;
    internal byte[] NativeData;
    internal string PackageFileName;
    internal string PackageExtension;

    internal OleObjectData()
    {
    }

    /// <summary>Reads the object stored under the name in the object pool.</summary>
    internal OleObjectData(byte[] objectPool, string storageName)
    {
        using (CompoundStorageNode document = new CompoundStorageNode(new MemoryStream(objectPool)))
        using (CompoundStorageNode pool = document.OpenStorage(ObjectPoolName))
        using (CompoundStorageNode storage = pool.OpenStorage(storageName))
            Read(storage);
    }

    /// <summary>Reads the object whose storage is the root given.</summary>
    internal void c_ZCC(IPartStorage root)
    {
        if (root.c_BVV(CompObjStreamName))
            using (CompoundFileStream compObj = root.c_ZUV(CompObjStreamName)) SetKind(new c_PAB(compObj).c_DV7);
        foreach (string name in new[] { NativeStreamName, "CONTENTS", "Package" })
        {
            if (!root.c_BVV(name)) continue;
            using (CompoundFileStream data = root.c_ZUV(name)) ReadNative(name, data);
            break;
        }
    }

    private void Read(CompoundStorageNode storage)
    {
        if (storage.HasStream(CompObjStreamName))
            using (CompoundStorageNode compObj = storage.OpenStream(CompObjStreamName, false)) SetKind(ReadCompObjProgId(compObj));
        foreach (string name in new[] { NativeStreamName, "CONTENTS", "Package" })
        {
            if (!storage.HasStream(name)) continue;
            using (CompoundStorageNode data = storage.OpenStream(name, false)) ReadNative(name, data);
            break;
        }
    }

    private static string ReadCompObjProgId(Stream stream)
    {
        MemoryStream copy = new MemoryStream();
        stream.Position = 0;
        stream.CopyTo(copy);
        c_PAB record = new c_PAB(OleObjectType.Unknown);
        record.c_ZCC(copy.ToArray(), 0);
        return record.c_DV7;
    }

    /// <summary>The kind whose program id is the one given.</summary>
    private void SetKind(string progId)
    {
        if (string.IsNullOrEmpty(progId)) return;
        string key = progId.TrimEnd('\0');
        foreach (OleObjectType type in Enum.GetValues(typeof(OleObjectType)))
        {
            string candidate;
            try { candidate = new c_PAB(type).c_DV7; }
            catch (Exception) { continue; }
            if (candidate != null && candidate.TrimEnd('\0') == key) { ObjectType = type; return; }
        }
    }

    private void ReadNative(string name, Stream stream)
    {
        MemoryStream copy = new MemoryStream();
        stream.Position = 0;
        stream.CopyTo(copy);
        byte[] data = copy.ToArray();
        if (name != NativeStreamName || data.Length < 4)
        {
            NativeData = data;
            return;
        }
        int length = Math.Min(BitConverter.ToInt32(data, 0), data.Length - 4);
        NativeData = new byte[Math.Max(0, length)];
        Buffer.BlockCopy(data, 4, NativeData, 0, NativeData.Length);
        // A packaged file: a two-byte type, then its label and its path, each ending with a zero.
        if (NativeData.Length > 2 && BitConverter.ToUInt16(NativeData, 0) == 2)
        {
            int end = Array.IndexOf(NativeData, (byte)0, 2);
            if (end > 2)
            {
                string label = Encoding.Default.GetString(NativeData, 2, end - 2);
                PackageFileName = Path.GetFileNameWithoutExtension(label);
                PackageExtension = Path.GetExtension(label);
            }
        }
    }

    /// <summary>The file name and extension a packaged file is stored under.</summary>
    internal void SetPackageName(string fileName, string extension)
    {
        PackageFileName = fileName;
        PackageExtension = extension;
    }

    /// <summary>Writes the object for the file at the path (linked or embedded) into the pool's storage; returns the pool.</summary>
    internal byte[] c_CBC(byte[] objectPool, string source, string storageName, OleLinkType linkType, OleObjectType objectType)
    {
        byte[] data = linkType == OleLinkType.Link || !File.Exists(source) ? new byte[0] : File.ReadAllBytes(source);
        return Write(objectPool, data, source, storageName, linkType, objectType);
    }

    /// <summary>Writes the object for the data under the name into the pool's storage; returns the pool.</summary>
    internal byte[] c_CBC(byte[] objectPool, byte[] data, string name, string storageName, OleLinkType linkType, OleObjectType objectType)
    {
        ObjectType = objectType;
        return Write(objectPool, data ?? new byte[0], name, storageName, linkType, objectType);
    }

    private byte[] Write(byte[] objectPool, byte[] data, string path, string storageName, OleLinkType linkType, OleObjectType objectType)
    {
        ObjectType = objectType;
        NativeData = data;
        using (CompoundStorageNode document = new CompoundStorageNode(new MemoryStream(objectPool)))
        {
            using (CompoundStorageNode pool = document.OpenStorage(ObjectPoolName))
            using (CompoundStorageNode storage = pool.OpenStorage(storageName))
            {
                using (CompoundStorageNode compObj = storage.OpenStream(CompObjStreamName, true)) new c_PAB(objectType).c_HV7(compObj);
                using (CompoundStorageNode objInfo = storage.OpenStream(ObjInfoStreamName, true)) new c_SAB().c_HV7(objInfo, linkType, objectType);
                using (CompoundStorageNode ole = storage.OpenStream(OleStreamName, true)) new OleObjectHeader(linkType, path).Save(ole);
                if (linkType != OleLinkType.Link)
                    using (CompoundStorageNode native = storage.OpenStream(NativeStreamName, true))
                    {
                        native.Write(BitConverter.GetBytes(data.Length), 0, 4);
                        native.Write(data, 0, data.Length);
                    }
            }
            MemoryStream output = new MemoryStream();
            document.Flush();
            document.WriteTo(output);
            return output.ToArray();
        }
    }
}
