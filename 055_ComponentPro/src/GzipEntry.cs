/// <summary>
/// Models one gzip member: the fixed header fields, the optional extra field, name, comment and
/// 2-byte header check value, plus the sizes, CRC, offsets and streams the archive code tracks. The
/// flag byte m_byNumber decides which optional parts exist. The Name, Comment and
/// NeedToStoreHeaderCRC setters set or clear bits 3, 4 and 1 to match. GetLocalFileHeaderSize,
/// WriteLocalHeader and UpdateLocalHeaderCRC all read those bits, so changing a property also
/// changes the header layout. GzipHeaderReader fills an entry from a stream and WriteLocalHeader
/// serializes it again, while AsArchiveItem and UpdateProperties copy data to and from an
/// ArchiveItem.
/// </summary>
internal class GzipEntry : ComponentPro.Compression.CentralDirectoryItem
{
    readonly int m_Encoding;
    private string m_strName = string.Empty;
    /// <summary>
    /// GzipHeaderReader stores ID1 in m_byZipVersion, ID2 in m_byHostOS, XFL in m_byCompressionMode
    /// and OS in m_byEncryptionMode; WriteLocalHeader writes them back in that header order.
    /// </summary>
    public byte m_byHostOS, m_byZipVersion, m_byCompressionMode, m_byEncryptionMode;
    private byte _CompressionMethod ;
    /// <summary>
    /// The gzip flag byte: bit 1 marks the header check value, bit 2 the extra field, bit 3 the
    /// name and bit 4 the comment. Other bits are carried from the read header to the written one
    /// unchanged.
    /// </summary>
    public byte m_byNumber;
    private ushort _ExtraFieldLenToRead ;
    private string _Comment ;
    /// <summary>
    /// Written as two bytes when bit 1 is set; UpdateLocalHeaderCRC overwrites it from the header
    /// CRC before each write.
    /// </summary>
    public ushort m_tsUnknown;
    private byte[] _ExtraFieldData ;
    private long _CompressedSize ;
    private uint _Crc32 ;
    internal  string OemEncoding;
    private string m_strOldName = string.Empty;
    private ComponentPro.IO.ProgressFileItem _ProgressFileItem ;
    private ItemOperation _Operation ;
    private System.IO.Stream _Stream ;
    private bool _IsModified ;
    private bool _NeedToStoreHeaderCRC ;
    private int _StreamPosition ;
    private bool _NeedDestroyStream ;
    private long _UncompressedSize ;
    private long _RelativeLocalHeaderOffset ;
    private System.DateTime _LastFileModificationTime ;
    private System.IO.FileAttributes _ExternalAttributes ;
    public GzipEntry()
    {
        // Clear runs first and sets every field, including the flag bits through the Name and
        // Comment setters. It does not depend on m_Encoding, which is set afterwards.
        Clear();
        m_Encoding = ComponentPro.Compression.ArchiverBase.DefaultOemCodePage;
    }
    public GzipEntry(string name) : this()
    {
        Name = name;
    }
    public byte CompressionMode
    {
        get { return m_byCompressionMode; }
        set { m_byCompressionMode = value; }
    }
    private System.IO.Stream _DestinationStream ;
    private bool _NeedToDestroyDestinationStream ;
    public byte CompressionMethod
    {
        get { return _CompressionMethod; }
        set { _CompressionMethod = value; }
    }
    public ushort ExtraFieldLenToRead
    {
        get { return _ExtraFieldLenToRead; }
        set { _ExtraFieldLenToRead = value; }
    }
    public string Comment
    {
        get { return _Comment;  }
        set 
        { 
            // Null and empty both store an empty string and clear bit 4, so the comment field is
            // then left out of the header.
            if (string.IsNullOrEmpty(value))
            {
                UnSetBit(4);
                _Comment = string.Empty;
            }
            else
            {
                SetBit(4);
                _Comment = value;
            }
        }
    }
    public byte[] ExtraFieldData
    {
        get { return _ExtraFieldData; }
        set { _ExtraFieldData = value; }
    }
    public long CompressedSize
    {
        get { return _CompressedSize; }
        set { _CompressedSize = value; }
    }
    public uint Crc32
    {
        get { return _Crc32; }
        set { _Crc32 = value; }
    }
    public override ComponentPro.Compression.CentralDirectoryItem Clone()
    {
        // Initializer order matters. m_byNumber is copied first, then the Comment, Name and
        // NeedToStoreHeaderCRC setters recompute bits 4, 3 and 1. m_strOldName is copied after
        // Name, so the change the Name setter makes to it is overwritten. The clone shares
        // DestinationStream with this entry; members not listed, such as Stream, Operation and
        // CropMode, keep their defaults.
        GzipEntry zde = new GzipEntry { m_byCompressionMode = m_byCompressionMode, m_byNumber = m_byNumber, CompressionMethod=CompressionMethod, m_byEncryptionMode = m_byEncryptionMode, ExtraFieldLenToRead=ExtraFieldLenToRead, Comment=Comment, m_tsUnknown = m_tsUnknown,ExtraFieldData= (byte[])ExtraFieldData.Clone(), CompressedSize=CompressedSize, Crc32= Crc32, Name = Name, m_strOldName= m_strOldName, IsModified= IsModified, StreamPosition = StreamPosition, NeedDestroyStream= NeedDestroyStream, UncompressedSize = UncompressedSize, RelativeLocalHeaderOffset = RelativeLocalHeaderOffset, LastFileModificationTime = LastFileModificationTime, ExternalAttributes = ExternalAttributes, DestinationStream = DestinationStream, NeedToDestroyDestinationStream = NeedToDestroyDestinationStream, NeedToStoreHeaderCRC= NeedToStoreHeaderCRC, OemEncoding = OemEncoding };
        return zde;
    }
    public string OldSystemFileName
    {
        get
        {
            if (!string.IsNullOrEmpty(m_strOldName))
                return ComponentPro.IO.FileSystemPath.NormalizePath(m_strOldName, ComponentPro.IO.FileSystemPath.DefaultDirectorySeparators, false, ComponentPro.OptionValue.Yes, ComponentPro.OptionValue.No);
            return m_strOldName;
        }
    }
    public override string OldName
    {
        get { return m_strOldName; }
        set { m_strOldName = value; }
    }
    public override string Name
    { 
        get { return m_strName; } 
        set 
        {
            // Bit 3 follows whether the value is empty, even when the value is unchanged.
            if(string.IsNullOrEmpty(value))
                UnSetBit(3);
            else
                SetBit(3);

            // Only a real change moves the current name into m_strOldName and raises
            // ItemNameChanged with null args; assigning the same name twice leaves the old name
            // intact.
            if (m_strName != value)
            {
                m_strOldName = m_strName;
                m_strName = value;
                if (ItemNameChanged != null)
                    ItemNameChanged(this, null);
            }
        }
    }
    public override string SystemFileName
    {
        get
        {
            string strName = Name;
            if(!string.IsNullOrEmpty(strName))
                return ComponentPro.IO.FileSystemPath.NormalizePath(strName, ComponentPro.IO.FileSystemPath.DefaultDirectorySeparators, false, ComponentPro.OptionValue.Yes, ComponentPro.OptionValue.No);
            return strName;
        }
        set
        {
            // Drops one leading slash, so "/dir/a.txt" becomes "dir/a.txt"; an empty or null value
            // throws at value[0]. IsDirectory is always false here, so no slash is appended.
            int index = (value[0] == '/') ? 1 : 0;

            if (IsDirectory())
                Name = value.Substring(index) + "/";
            else
                Name = value.Substring(index);
        }
    }
    public override ComponentPro.IO.ProgressFileItem ProgressFileItem
    {
        get { return _ProgressFileItem; }
        set { _ProgressFileItem = value; }
    }
    public override ItemOperation Operation
    {
        get { return _Operation; }
        set { _Operation = value; }
    }
    public override System.IO.Stream Stream
    {
        get { return _Stream; }
        set { _Stream = value; }
    }
    public override bool IsModified
    {
        get { return _IsModified; }
        set { _IsModified = value; }
    }
    public bool NeedToStoreHeaderCRC
    {
        get { return _NeedToStoreHeaderCRC; }
        set 
        { 
            _NeedToStoreHeaderCRC = value;
            // Keeps bit 1 in step, which adds the 2-byte check value to the header size and to
            // WriteLocalHeader's output.
            if (_NeedToStoreHeaderCRC)
                SetBit(1);
            else
                UnSetBit(1);
        }
    }
    public override int StreamPosition
    {
        get { return _StreamPosition; }
        set { _StreamPosition = value; }
    }
    public override bool NeedDestroyStream
    {
        get { return _NeedDestroyStream; }
        set { _NeedDestroyStream = value; }
    }
    public override long UncompressedSize
    {
        get { return _UncompressedSize; }
        set { _UncompressedSize = value; }
    }
    public override long RelativeLocalHeaderOffset
    {
        get { return _RelativeLocalHeaderOffset; }
        set { _RelativeLocalHeaderOffset = value; }
    }
    public override System.DateTime LastFileModificationTime
    {
        get { return _LastFileModificationTime; }
        set { _LastFileModificationTime = value; }
    }
    public override System.IO.FileAttributes ExternalAttributes
    {
        get { return _ExternalAttributes; }
        set { _ExternalAttributes = value; }
    }
    public System.IO.Stream DestinationStream
    {
        get { return _DestinationStream; }
        set { _DestinationStream = value; }
    }
    public bool NeedToDestroyDestinationStream
    {
        get { return _NeedToDestroyDestinationStream; }
        set { _NeedToDestroyDestinationStream = value; }
    }
    public override void WriteLocalHeader(System.IO.Stream streamToWrite, int bytesToRead)
    {
        // The MemoryStream wraps a fixed array and cannot grow, so GetLocalFileHeaderSize must
        // cover every byte written below or the write throws. Bytes not written stay zero and are
        // still sent.
        byte[] LocalHeader = new byte[GetLocalFileHeaderSize()];
        System.IO.BinaryWriter bw = new System.IO.BinaryWriter(new System.IO.MemoryStream(LocalHeader));
        // The order must match UpdateLocalHeaderCRC. Optional parts follow the bit order GzipHeaderReader reads
        // them in: 2, 3, 4, then 1. The fixed fields written here total 10 bytes.
        bw.Write(m_byZipVersion);
        bw.Write(m_byHostOS);
        bw.Write(CompressionMethod);
        bw.Write(m_byNumber);
        // MTIME is whole seconds since the epoch, truncated to a 4-byte int and written
        // little-endian; e.g. 90.7 seconds after it gives 90.
        bw.Write((int)LastFileModificationTime.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds);

        bw.Write(m_byCompressionMode);
        bw.Write(m_byEncryptionMode);

        if (IsBitSet(2))
        {
            bw.Write(ExtraFieldLenToRead);
            bw.Write(ExtraFieldData);
        }
        byte[] bufferName;
        if (IsBitSet(3))
        {
            bufferName = System.Text.Encoding.GetEncoding(m_Encoding).GetBytes(Name);
            bw.Write(bufferName);
            // BinaryWriter writes the char '\0' as one byte under its default UTF-8 encoding,
            // giving the zero terminator GzipHeaderReader stops at.
            bw.Write('\0');
        }
        if (IsBitSet(4))
        {
            bufferName = System.Text.Encoding.GetEncoding(m_Encoding).GetBytes(Comment);
            bw.Write(bufferName);
            bw.Write('\0');
        }
        if (IsBitSet(1))
        {
            // The check value is refreshed here so it reflects the fields just written rather than
            // the value read from the stream.
            UpdateLocalHeaderCRC();
            bw.Write(m_tsUnknown);
        }
        if (!ArchiverCommon.WriteToStream(LocalHeader, 0, LocalHeader.Length, streamToWrite))
            throw new ComponentPro.Compression.ZipException("Failed to compress file '{0}'.");
    }
    public override int GetLocalHeaderLength()
    {
        return GetLocalFileHeaderSize();
    }
    /// <summary>
    /// Rebuilds the same header bytes as WriteLocalHeader up to the comment, into a buffer of the
    /// same size, and derives m_tsUnknown from their CRC-32. Any change to one layout must be made
    /// to the other.
    /// </summary>
    void UpdateLocalHeaderCRC()
    {
        uint localHeaderCRC = 0;

        byte[] LocalHeader = new byte[GetLocalFileHeaderSize()];
        System.IO.BinaryWriter bw = new System.IO.BinaryWriter(new System.IO.MemoryStream(LocalHeader));
        bw.Write(m_byZipVersion);
        bw.Write(m_byHostOS);
        bw.Write(CompressionMethod);
        bw.Write(m_byNumber);
        bw.Write((int)LastFileModificationTime.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds);

        bw.Write(m_byCompressionMode);
        bw.Write(m_byEncryptionMode);

        if (IsBitSet(2))
        {
            bw.Write(ExtraFieldLenToRead);
            bw.Write(ExtraFieldData);
        }

        byte[] bufferName;
        if (IsBitSet(3))
        {
            bufferName = System.Text.Encoding.GetEncoding(m_Encoding).GetBytes(Name);
            bw.Write(bufferName);
            bw.Write('\0');
        }
        if (IsBitSet(4))
        {
            bufferName = System.Text.Encoding.GetEncoding(m_Encoding).GetBytes(Comment);

            bw.Write(bufferName);
            bw.Write('\0');
        }

        ComponentPro.Compression.ZipIntUtil.ComputeCrc32(LocalHeader, (uint)LocalHeader.Length, ref localHeaderCRC);

        m_tsUnknown = (byte)localHeaderCRC;
    }

    public override void Clear()
    {
        // Resets to an empty entry with no optional parts. m_byNumber becomes 0, and the Comment
        // and Name setters keep bits 4 and 3 cleared.
        m_byCompressionMode = 0;
        m_byNumber = 0;
        // 8 is the gzip deflate method.
        CompressionMethod = 8;
        m_byEncryptionMode = 0;
        ExtraFieldLenToRead = 0;
        Comment = string.Empty;
        m_tsUnknown = 0;
        ExtraFieldData = new byte[0];
        CompressedSize = 0;
        Crc32 = 0;
        // m_strOldName is cleared before Name, so if a name was set, the Name setter records it as
        // the old name again.
        m_strOldName = string.Empty;
        Name = string.Empty;
        IsModified = false;
        StreamPosition = (0);
        NeedDestroyStream = (false);
        UncompressedSize = (0);
        RelativeLocalHeaderOffset = (0);
        LastFileModificationTime = System.DateTime.Now;
        ExternalAttributes = System.IO.FileAttributes.Normal;
        OemEncoding = string.Empty;
    }

    public override ComponentPro.Compression.ArchiveItem AsArchiveItem(ComponentPro.IO.FileSystem fileSystem, string targetPath)
    {
        ComponentPro.Compression.ArchiveItem Item = new ComponentPro.Compression.ArchiveItem(fileSystem);
        Item.UpdateFullName(SystemFileName);
        // Only with a target path is the name checked for ".." segments and then combined with
        // that path; without one, the item keeps SystemFileName as its full name.
        if (targetPath != null)
        {
            if (HasParentSegment(SystemFileName) || HasParentSegment(Item.Name))
                throw new ComponentPro.Compression.ZipException("Invalid entry name.");
            Item.UpdateFullName(ComponentPro.IO.FileSystemPath.Combine(targetPath, Item.Name, ComponentPro.IO.FileSystemPath.DefaultDirectorySeparators));
        }
        Item.CompressedLength = (CompressedSize);
        Item.m_length = (UncompressedSize);
        // E.g. 250 compressed out of 1000 bytes gives 75, an empty item counts as 100, and 1100
        // out of 1000 gives -10, which is clamped to 0 below.
        if (Item.Length > 0)
            Item.CompressionRate = ((1 - ((float)Item.CompressedLength / (float)Item.Length)) * 100);
        else
            Item.CompressionRate = (100.0f);
        if(Item.CompressionRate<0)
            Item.CompressionRate=0;
        Item.SetModificationTime(LastFileModificationTime);
        Item.Checksum = (Crc32);
        Item.m_attributes = (ExternalAttributes);
        Item.Comment = (Comment);
        Item.NeedToStoreHeaderCrc = (NeedToStoreHeaderCRC);

        return Item;
    }
    private static bool HasParentSegment(string path)
    {
        // Splits on both separators and matches whole segments only: "a/../b" and "..\x" are true,
        // while "a..b" and "..." are false.
        if (string.IsNullOrEmpty(path))
            return false;
        foreach (string segment in path.Split('/', '\\'))
        {
            if (segment == "..")
                return true;
        }
        return false;
    }
    public override void UpdateProperties(ComponentPro.Compression.ArchiveItem item)
    {
        // Comment is assigned before the name, and SystemFileName goes through the Name setter, so
        // bits 4 and 3 and ItemNameChanged all follow the item. An empty FullName throws in that
        // setter.
        LastFileModificationTime = (item.LastWriteTime);
        ExternalAttributes = (item.Attributes);
        UncompressedSize = (item.Length);
        Comment = (item.Comment);
        CompressedSize = (item.CompressedLength);
        SystemFileName = (item.FullName);
        IsModified = (true);
        NeedToStoreHeaderCRC = item.NeedToStoreHeaderCrc;        
    }
    public override void UpdateProperties(ComponentPro.IO.FileInfoBase fileInfo)
    {
        // Copies only time, attributes and length; name, comment and flag bits stay as they were.
        LastFileModificationTime = fileInfo.LastWriteTime;
        ExternalAttributes = fileInfo.Attributes;
        UncompressedSize = fileInfo.Length;

        IsModified = true;
    }

    public override bool IsDirectory()
    {
        return false;
    }

    /// <summary>
    /// Sizes the buffers of WriteLocalHeader and UpdateLocalHeaderCRC: the fixed block plus each
    /// optional part whose flag bit is set.
    /// </summary>
    public int GetLocalFileHeaderSize()
    {
        // E.g. name "a.txt" with no extra field or comment and bit 1 set gives ComponentPro.Compression.GzipFileHeader.GetArchiveItemEntrySize1() +
        // 6 + 2.
        return ComponentPro.Compression.GzipFileHeader.GetArchiveItemEntrySize1() + (IsBitSet(2) ? (ExtraFieldLenToRead + ExtraFieldData.Length) : 0) + (IsBitSet(3) ? (Name.Length+ 1) : 0) + (IsBitSet(4) ? (Comment.Length+ 1) : 0) + (IsBitSet(1) ? 2 : 0);
    }

    /// <summary>
    /// Raised by the Name setter on each real change, with null event args.
    /// </summary>
    public override event System.EventHandler ItemNameChanged;

    internal bool IsBitSet(int index)
    {
        // Only bits 0 to 7 are allowed and anything else throws; e.g. with m_byNumber 0x18, bits 3
        // and 4 are set.
        if (index < 0 || index > 7)
            throw new System.ArgumentOutOfRangeException("bitIndex");
        return ((m_byNumber & (ushort)(1 << index)) != 0);
    }
    internal void SetBit(int index)
    {
        if (index < 0 || index > 7)
            throw new System.ArgumentOutOfRangeException("bitIndex");
        m_byNumber |= (byte)(1 << index);
    }
    internal void UnSetBit(int index)
    {
        if (index < 0 || index > 7)
            throw new System.ArgumentOutOfRangeException("bitIndex");
        // XOR with 0xff builds a mask with only the chosen bit clear: for index 4 it is 0xEF, so
        // 0x18 becomes 0x08.
        m_byNumber &= (byte)(0xff ^ (1 << index));
    }
    public override ushort InternalAttributes { get; set; }

    /// <summary>The temporary copy of the item's compressed data (see Gzip.AfterAddInternal).</summary>
    public string TempLocalHeaderFile { get; set; }

    /// <summary>How the item's name is cut (see Gzip.ChangeItemNameIfBlank).</summary>
    public ComponentPro.Compression.ItemCropMode CropMode { get; set; }

    public void AddToCropMode(ComponentPro.Compression.ItemCropMode mode)
    {
        // Modes accumulate; a mode once added stays until CropMode is assigned directly.
        CropMode |= mode;
    }

    public override bool IsCorrupted(uint checksum, ComponentPro.Compression.ArchiveTestEngineBase testEngine)
    {
        // Without a test engine, the entry counts as corrupted when the stored Crc32 differs from
        // the checksum; otherwise the engine decides.
        if (testEngine == null)
            return Crc32 != checksum;
        return testEngine.OnIsItemCorrupted(this, checksum);
    }
}
