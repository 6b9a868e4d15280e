/// <summary>
/// Declares the contracts, state enums and event delegate types used by the compression code, with
/// no behaviour of its own. IDataSink is a byte sink: three Write overloads for a single int, a
/// whole array and an array slice, a running BytesWritten total, and Reset. IArchiveEntry holds one
/// entry's metadata and writes its header through Save. IArchiveEntryCollection looks up, edits,
/// merges and lists those entries. The enums, the public delegates and the license status enum are
/// the shared vocabulary between these types and their callers.
/// </summary>
internal interface IDataSink {
    long BytesWritten {
        get;
    }
    void Reset();
    void Write(int value);
    void Write(byte[] buffer);
    void Write(byte[] buffer, int offset, int count);
}
/// <summary>
/// Input is 0 and Output is 1, so code that stores or compares the value as an int depends on these
/// numbers.
/// </summary>
internal enum StreamDirection : int {
    Input = 0,
    Output = 1,
}
/// <summary>
/// The values run from None = 0 to Closed = 4 and are set explicitly, so renumbering changes any
/// stored or compared int.
/// </summary>
internal enum ArchiveOperationState : int {
    None = 0,
    Opening = 1,
    Reading = 2,
    Writing = 3,
    Closed = 4,
}
internal interface IArchiveEntry {
    /// <summary>
    /// Clone returns the interface type, so callers get a copy without knowing the concrete entry
    /// class.
    /// </summary>
    IArchiveEntry Clone();
    string Name {
        get;
        set;
    }
    string Comment {
        get;
        set;
    }
    string DirectoryName {
        get;
    }
    string Password {
        get;
        set;
    }
    c_QEB EncryptionInfo {
        get;
        set;
    }
    System.IO.Stream SourceStream {
        get;
        set;
    }
    bool IsDirectory {
        get;
        set;
    }
    int CompressionLevel {
        get;
        set;
    }
    bool IsEncrypted {
        get;
        set;
    }
    long CompressedSize {
        get;
        set;
    }
    long UncompressedSize {
        get;
        set;
    }
    System.DateTime LastWriteTime {
        get;
        set;
    }
    System.IO.FileAttributes Attributes {
        get;
        set;
    }
    ushort CompressionMethod {
        get;
        set;
    }
    ComponentPro.IO.ProgressFileItem ProgressItem {
        get;
        set;
    }
    /// <summary>
    /// Save takes an int offset along with the target stream.
    /// </summary>
    void Save(System.IO.Stream stream, int offset);
    int GetHeaderSize();
    void Reset();
    ComponentPro.Compression.ArchiveItemInfo CreateItemInfo(ComponentPro.IO.FileSystem fileSystem);
    void CopyFrom(ComponentPro.Compression.ArchiveItemInfo info);
    void CopyFrom(ComponentPro.IO.AbstractFileInfo info);
    bool IsValid();
    int GetVersionNeeded();
    event System.EventHandler ItemNameChanged;
}
/// <summary>
/// The values are explicit and not contiguous (42, 113, 666), so code must compare against these
/// members rather than rely on order or on a range.
/// </summary>
internal enum DeflateState : int {
    Init = 42,
    Busy = 113,
    Finish = 666,
}
internal interface IArchiveEntryCollection {
    IArchiveEntry this[int index] {
        get;
        set;
    }
    IArchiveEntry Find(string name);
    int IndexOf(string name);
    IArchiveEntry FindDirectory(string name);
    int Count {
        get;
    }
    void Add(IArchiveEntry item);
    void RemoveAt(int index);
    void Remove(IArchiveEntry item);
    void Clear();
    /// <summary>
    /// Clone returns c_PEB rather than IArchiveEntryCollection.
    /// </summary>
    c_PEB Clone();
    void Delete(IArchiveEntry item);
    void Delete(string name);
    void Sort();
    /// <summary>
    /// The count is returned only through the out parameter, and the method itself returns nothing.
    /// </summary>
    void Merge(IArchiveEntryCollection other, out int count);
    /// <summary>
    /// Besides the returned collection, the out parameter found reports the search result
    /// separately.
    /// </summary>
    ComponentPro.Compression.ArchiveItemInfoCollection ListItems(ComponentPro.IO.FileSystem fileSystem, string path, ComponentPro.IO.SearchCondition condition, bool recursive, out bool found);
    bool Exists(string path);
    bool DirectoryExists(string path);
}
namespace ComponentPro.Compression {
    /// <summary>
    /// Every delegate here takes a sender object and its own event-args type.
    /// </summary>
    public delegate void BlankArchiveItemNameDetectedEventHandler(object sender, BlankArchiveItemNameDetectedEventArgs e);
    public delegate void BlankVolumeRequestedEventHandler(object sender, BlankVolumeRequestedEventArgs e);
    public delegate void DiskFullEventHandler(object sender, DiskFullEventArgs e);
    public delegate void ExistingVolumeRequestedEventHandler(object sender, ExistingVolumeRequestedEventArgs e);
    public delegate void IncorrectArchiveItemNameDetectedEventHandler(object sender, IncorrectArchiveItemNameDetectedEventArgs e);
    public delegate void PasswordNeededEventHandler(object sender, PasswordNeededEventArgs e);
    public delegate void RealTimeZipErrorEventHandler(object sender, RealTimeZipErrorEventArgs e);
    public delegate void SaveProgressEventHandler(object sender, SaveProgressEventArgs e);
}
namespace ComponentPro.Licensing.Zip {
    /// <summary>
    /// InvalidKey, InvalidDate and LicenseExpired are set explicitly to 0, 1 and 2.
    /// </summary>
    public enum UltimateLicenseExceptionStatus : int {
        InvalidKey = 0,
        InvalidDate = 1,
        LicenseExpired = 2,
    }
}
