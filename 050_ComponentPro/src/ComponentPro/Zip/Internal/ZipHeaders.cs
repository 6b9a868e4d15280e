using System;
using System.IO;

namespace ComponentPro.Zip.Internal
{
    /// <summary>
    /// Fixed size header block of 50 bytes
    /// </summary>
    internal class HeaderBlock
    {
        /// <summary>
        /// Field widths in order are five 4-byte ints (20), two bytes (22), a ushort (24), a uint
        /// (28), 16 Data bytes (44), a ushort (46) and an int (50), which is GetSize. ToBytes and
        /// FromBytes must keep this order.
        /// </summary>
        public int Value1 = 0;
        public int Value2 = 0;
        public int Value3 = 0;
        public uint Value4 = 0;
        public int Value5 = 0;
        public byte Byte1 = 0;
        public byte Byte2 = 0;
        public UInt16 Short1 = 0;
        public uint Value6 = 0;
        /// <summary>
        /// Data must stay exactly 16 bytes. A longer array makes ToBytes throw
        /// NotSupportedException on the fixed 50-byte buffer, and a shorter one shifts RecordCount
        /// and Value7 forward.
        /// </summary>
        public byte[] Data = new byte[16];
        public UInt16 RecordCount = 0;
        public int Value7 = 0;

        public void Clear()
        {
            Value1 = 0;
            Value2 = 0;
            Value3 = 0;
            Value4 = 0;
            Value5 = 0;
            Byte1 = 0;
            Byte2 = 0;
            Short1 = 0;
            Value6 = 0;
            // A new array is assigned rather than zeroing the old one, so arrays handed out
            // earlier keep their contents.
            Data = new byte[16];
            RecordCount = 0;
            Value7 = 0;
        }

        public static int GetSize()
        {
            return 50;
        }

        public byte[] ToBytes()
        {
            byte[] buffer = new byte[GetSize()];
            // A MemoryStream over an existing array cannot grow. BinaryWriter writes little-endian
            // on every machine, and any unwritten tail bytes stay zero.
            var writer = new BinaryWriter(new MemoryStream(buffer));
            writer.Write(Value1);
            writer.Write(Value2);
            writer.Write(Value3);
            writer.Write(Value4);
            writer.Write(Value5);
            writer.Write(Byte1);
            writer.Write(Byte2);
            writer.Write(Short1);
            writer.Write(Value6);
            writer.Write(Data);
            writer.Write(RecordCount);
            writer.Write(Value7);
            return buffer;
        }

        public void FromBytes(byte[] buffer, uint offset)
        {
            var stream = new MemoryStream(buffer);
            // offset is where the 50 bytes start. If fewer remain, the fixed-width reads throw
            // EndOfStreamException.
            stream.Position = offset;
            var reader = new BinaryReader(stream);
            Value1 = reader.ReadInt32();
            Value2 = reader.ReadInt32();
            Value3 = reader.ReadInt32();
            Value4 = reader.ReadUInt32();
            Value5 = reader.ReadInt32();
            Byte1 = reader.ReadByte();
            Byte2 = reader.ReadByte();
            Short1 = reader.ReadUInt16();
            Value6 = reader.ReadUInt32();
            // ReadBytes returns fewer than 16 bytes if the buffer ends early, and the next read
            // then throws.
            Data = reader.ReadBytes(16);
            RecordCount = reader.ReadUInt16();
            Value7 = reader.ReadInt32();
        }
    }

    /// <summary>
    /// Directory Record in the zip file system
    /// </summary>
    internal struct DirectoryRecord
    {
        /// <summary>
        /// 32-bit unsigned circular redundancy checksum(CRC-32) of the 
        /// uncompressed file
        /// </summary>
        private uint crc;

        /// <summary>
        /// Local file header offset for this file
        /// </summary>
        private long localHeaderOffset;

        /// <summary>
        /// Length of the filename
        /// </summary>
        private ushort nameLength;

        /// <summary>
        /// Length of the extra field
        /// </summary>
        private ushort extraLength;

        /// <summary>
        /// Compression method
        /// </summary>
        private uint compressionMethod;

        /// <summary>
        /// Last modification DOS date/time 
        /// </summary>
        private uint lastModified;

        /// <summary>
        /// Compressed file size
        /// </summary>
        private long compressedSize;

        /// <summary>
        /// Uncompressed file size
        /// </summary>
        private long uncompressedSize;

        private long auxiliary1;

        private long auxiliary2;

        /// <summary>
        /// 32-bit unsigned circular redundancy checksum(CRC-32) of the 
        /// uncompressed file
        /// </summary>
        public uint Crc
        {
            get { return crc; }
            set { crc = value; }
        }

        /// <summary>
        /// Local file header offset for this file
        /// </summary>
        public long LocalHeaderOffset
        {
            get { return localHeaderOffset; }
            set { localHeaderOffset = value; }
        }

        /// <summary>
        /// Length of the filename
        /// </summary>
        public ushort NameLength
        {
            get { return nameLength; }
            set { nameLength = value; }
        }

        /// <summary>
        /// Length of the extra field
        /// </summary>
        public ushort ExtraLength
        {
            get { return extraLength; }
            set { extraLength = value; }
        }

        /// <summary>
        /// Compression method
        /// </summary>
        public uint CompressionMethod
        {
            get { return compressionMethod; }
            set { compressionMethod = value; }
        }

        /// <summary>
        /// Last modification DOS date/time 
        /// </summary>
        public uint LastModified
        {
            get { return lastModified; }
            set { lastModified = value; }
        }

        /// <summary>
        /// Compressed file size
        /// </summary>
        public long CompressedSize
        {
            get { return compressedSize; }
            set { compressedSize = value; }
        }

        /// <summary>
        /// Uncompressed file size
        /// </summary>
        public long UncompressedSize
        {
            get { return uncompressedSize; }
            set { uncompressedSize = value; }
        }

        public long Auxiliary1
        {
            get { return auxiliary1; }
            set { auxiliary1 = value; }
        }

        public long Auxiliary2
        {
            get { return auxiliary2; }
            set { auxiliary2 = value; }
        }

        /// <summary>
        /// Reinitializes this instance and sets all its members to zero
        /// </summary>
        public void Clear()
        {
            // Leaves the same state as default(DirectoryRecord).
            crc = 0;
            localHeaderOffset = 0;
            nameLength = 0;
            extraLength = 0;
            compressionMethod = 0;
            lastModified = 0;
            compressedSize = 0;
            uncompressedSize = 0;
            auxiliary1 = 0;
            auxiliary2 = 0;
        }

        /// <summary>
        /// Sum of the widths in ToBytes order: 4 (crc) + 8 (offset) + 2 + 2 (lengths) + 4 (method)
        /// + 4 (date/time) + 8 + 8 (sizes) + 8 + 8 (auxiliary) = 56.
        /// </summary>
        public static int GetSize()
        {
            return 56;
        }

        public byte[] ToBytes()
        {
            byte[] buffer = new byte[GetSize()];
            // The write order must match FromBytes. The buffer cannot grow, so adding a field also
            // means raising GetSize.
            var writer = new BinaryWriter(new MemoryStream(buffer));
            writer.Write(crc);
            writer.Write(localHeaderOffset);
            writer.Write(nameLength);
            writer.Write(extraLength);
            writer.Write(compressionMethod);
            writer.Write(lastModified);
            writer.Write(compressedSize);
            writer.Write(uncompressedSize);
            writer.Write(auxiliary1);
            writer.Write(auxiliary2);
            return buffer;
        }

        public void FromBytes(byte[] buffer, uint offset)
        {
            var stream = new MemoryStream(buffer);
            // Needs 56 bytes from offset. As a struct method this fills only the variable it is
            // called on, so calling it on a copy, such as a property result, loses the values.
            stream.Position = offset;
            var reader = new BinaryReader(stream);
            crc = reader.ReadUInt32();
            localHeaderOffset = reader.ReadInt64();
            nameLength = reader.ReadUInt16();
            extraLength = reader.ReadUInt16();
            compressionMethod = reader.ReadUInt32();
            lastModified = reader.ReadUInt32();
            compressedSize = reader.ReadInt64();
            uncompressedSize = reader.ReadInt64();
            auxiliary1 = reader.ReadInt64();
            auxiliary2 = reader.ReadInt64();
        }
    }

    /// <summary>
    /// File header in the zip file system
    /// </summary>
    internal struct FileHeader
    {
        /// <summary>
        /// 32-bit unsigned circular redundancy checksum(CRC-32) of the 
        /// uncompressed file
        /// </summary>
        private uint crc;

        /// <summary>
        /// Length of the filename
        /// </summary>
        private ushort nameLength;

        /// <summary>
        /// Length of the extra field
        /// </summary>
        private ushort extraLength;

        /// <summary>
        /// Compression method
        /// </summary>
        private ushort compressionMethod;

        /// <summary>
        /// Last modification DOS date/time 
        /// </summary>
        private ushort lastModified;

        /// <summary>
        /// Compressed file size
        /// </summary>
        private uint compressedSize;

        /// <summary>
        /// Uncompressed file size
        /// </summary>
        private uint uncompressedSize;

        private ushort auxiliary;

        /// <summary>
        /// 32-bit unsigned circular redundancy checksum(CRC-32) of the 
        /// uncompressed file
        /// </summary>
        public uint Crc
        {
            get { return crc; }
            set { crc = value; }
        }

        /// <summary>
        /// Length of the filename
        /// </summary>
        public ushort NameLength
        {
            get { return nameLength; }
            set { nameLength = value; }
        }

        /// <summary>
        /// Length of the extra field
        /// </summary>
        public ushort ExtraLength
        {
            get { return extraLength; }
            set { extraLength = value; }
        }

        /// <summary>
        /// Compression method
        /// </summary>
        public ushort CompressionMethod
        {
            get { return compressionMethod; }
            set { compressionMethod = value; }
        }

        /// <summary>
        /// Last modification DOS date/time 
        /// </summary>
        public ushort LastModified
        {
            get { return lastModified; }
            set { lastModified = value; }
        }

        /// <summary>
        /// Compressed file size
        /// </summary>
        public uint CompressedSize
        {
            get { return compressedSize; }
            set { compressedSize = value; }
        }

        /// <summary>
        /// Uncompressed file size
        /// </summary>
        public uint UncompressedSize
        {
            get { return uncompressedSize; }
            set { uncompressedSize = value; }
        }

        public ushort Auxiliary
        {
            get { return auxiliary; }
            set { auxiliary = value; }
        }

        /// <summary>
        /// Reinitializes this instance and sets all its members to zero
        /// </summary>
        public void Clear()
        {
            crc = 0;
            nameLength = 0;
            extraLength = 0;
            compressionMethod = 0;
            lastModified = 0;
            compressedSize = 0;
            uncompressedSize = 0;
            auxiliary = 0;
        }

        /// <summary>
        /// 4 (crc) + 2 + 2 (lengths) + 2 (method) + 2 (date/time) + 4 + 4 (sizes) + 2 (auxiliary) =
        /// 22. Method and date/time are 2 bytes here, unlike 4 in DirectoryRecord, and the sizes
        /// are 4 bytes rather than 8.
        /// </summary>
        public static int GetSize()
        {
            return 22;
        }

        public byte[] ToBytes()
        {
            byte[] buffer = new byte[GetSize()];
            var writer = new BinaryWriter(new MemoryStream(buffer));
            writer.Write(crc);
            writer.Write(nameLength);
            writer.Write(extraLength);
            writer.Write(compressionMethod);
            writer.Write(lastModified);
            writer.Write(compressedSize);
            writer.Write(uncompressedSize);
            writer.Write(auxiliary);
            return buffer;
        }

        public void FromBytes(byte[] buffer, uint offset)
        {
            var stream = new MemoryStream(buffer);
            stream.Position = offset;
            // Reads in the same order ToBytes writes and needs 22 bytes from offset.
            var reader = new BinaryReader(stream);
            crc = reader.ReadUInt32();
            nameLength = reader.ReadUInt16();
            extraLength = reader.ReadUInt16();
            compressionMethod = reader.ReadUInt16();
            lastModified = reader.ReadUInt16();
            compressedSize = reader.ReadUInt32();
            uncompressedSize = reader.ReadUInt32();
            auxiliary = reader.ReadUInt16();
        }
    }

    /// <summary>
    /// Local file header (contains optional data descriptor)
    /// </summary>
    internal struct LocalFileHeader
    {
        /// <summary>
        /// 32-bit unsigned circular redundancy checksum(CRC-32) of the 
        /// uncompressed file
        /// </summary>
        private uint crc;

        /// <summary>
        /// Compressed file size
        /// </summary>
        private uint compressedSize;

        /// <summary>
        /// Uncompressed file size
        /// </summary>
        private long uncompressedSize;

        private uint auxiliary;

        /// <summary>
        /// 32-bit unsigned circular redundancy checksum(CRC-32) of the 
        /// uncompressed file
        /// </summary>
        public uint Crc
        {
            get { return crc; }
            set { crc = value; }
        }

        /// <summary>
        /// Compressed file size
        /// </summary>
        public uint CompressedSize
        {
            get { return compressedSize; }
            set { compressedSize = value; }
        }

        /// <summary>
        /// Uncompressed file size
        /// </summary>
        public long UncompressedSize
        {
            get { return uncompressedSize; }
            set { uncompressedSize = value; }
        }

        public uint Auxiliary
        {
            get { return auxiliary; }
            set { auxiliary = value; }
        }

        /// <summary>
        /// Reinitializes this instance and sets all its members to zero
        /// </summary>
        public void Clear()
        {
            crc = 0;
            compressedSize = 0;
            uncompressedSize = 0;
            auxiliary = 0;
        }

        /// <summary>
        /// 4 (crc) + 4 (compressed size) + 8 (uncompressed size) + 4 (auxiliary) = 20. Only the
        /// uncompressed size is 8 bytes wide.
        /// </summary>
        public static int GetSize()
        {
            return 20;
        }
        
        /// <summary>
        /// Needs 20 bytes from offset, and the field order must match ToBytes below.
        /// </summary>
        public void FromBytes(byte[] buffer, uint offset)
        {
            var stream = new MemoryStream(buffer);
            stream.Position = offset;
            var reader = new BinaryReader(stream);
            crc = reader.ReadUInt32();
            compressedSize = reader.ReadUInt32();
            uncompressedSize = reader.ReadInt64();
            auxiliary = reader.ReadUInt32();
        }

        public byte[] ToBytes()
        {
            byte[] buffer = new byte[GetSize()];
            var writer = new BinaryWriter(new MemoryStream(buffer));
            writer.Write(crc);
            writer.Write(compressedSize);
            writer.Write(uncompressedSize);
            writer.Write(auxiliary);
            return buffer;
        }
    }

    /// <summary>
    /// End of central directory record
    /// </summary>
    internal struct EndOfCentralDirectory
    {
        /// <summary>
        /// End of central directory signature
        /// </summary>
        public uint Signature;

        /// <summary>
        /// Number of the disk containing this instance
        /// </summary>
        public ushort DiskNumber;

        /// <summary>
        /// Number of the disk containing the start of the central directory
        /// </summary>
        public ushort CentralDirectoryDisk;

        /// <summary>
        /// Number of directory records on the same disk as this instance
        /// </summary>
        public ushort DiskRecordCount;

        /// <summary>
        /// Total number of directory records
        /// </summary>
        public ushort TotalRecordCount;

        /// <summary>
        ///  Central directory size in bytes
        /// </summary>
        public ushort CentralDirectorySize;

        /// <summary>
        /// Start offset of central directory
        /// </summary>
        public uint CentralDirectoryOffset;

        /// <summary>
        /// File's comment length
        /// </summary>
        public uint CommentLength;

        public uint Auxiliary;

        /// <summary>
        /// Compressed Central Extra Field Size
        /// </summary>
        public ushort CompressedExtraSize;

        /// <summary>
        /// Central Directory Number of Records in File
        /// </summary>
        public ushort RecordCount;

        /// <summary>
        ///  Resets this instance to empty state
        /// </summary>
        public void Clear()
        {
            Signature = 0;
            DiskNumber = 0;
            CentralDirectoryDisk = 0;
            DiskRecordCount = 0;
            TotalRecordCount = 0;
            CentralDirectorySize = 0;
            CentralDirectoryOffset = 0;
            CommentLength = 0;
            Auxiliary = 0; 
            CompressedExtraSize = 0;
            RecordCount = 0;
        }

        /// <summary>
        /// 4 (signature) + 5 × 2 (disk numbers, counts, directory size) + 3 × 4 (offset, comment
        /// length, auxiliary) + 2 + 2 = 30. CentralDirectorySize is 2 bytes wide here, so it cannot
        /// hold values above 65535.
        /// </summary>
        public static int GetSize()
        {
            return 30;
        }

        public void FromBytes(byte[] buffer, uint offset)
        {
            var stream = new MemoryStream(buffer);
            stream.Position = offset;
            var reader = new BinaryReader(stream);
            // Signature is stored as read; nothing here checks it against an expected value.
            Signature = reader.ReadUInt32();
            DiskNumber = reader.ReadUInt16();
            CentralDirectoryDisk = reader.ReadUInt16();
            DiskRecordCount = reader.ReadUInt16();
            TotalRecordCount = reader.ReadUInt16();
            CentralDirectorySize = reader.ReadUInt16();
            CentralDirectoryOffset = reader.ReadUInt32();
            CommentLength = reader.ReadUInt32();
            Auxiliary = reader.ReadUInt32();
            CompressedExtraSize = reader.ReadUInt16();
            RecordCount = reader.ReadUInt16();
        }

        public byte[] ToBytes()
        {
            byte[] buffer = new byte[GetSize()];
            // The write order must match FromBytes; the order of the field declarations does not
            // affect the bytes.
            var writer = new BinaryWriter(new MemoryStream(buffer));
            writer.Write(Signature);
            writer.Write(DiskNumber);
            writer.Write(CentralDirectoryDisk);
            writer.Write(DiskRecordCount);
            writer.Write(TotalRecordCount);
            writer.Write(CentralDirectorySize);
            writer.Write(CentralDirectoryOffset);
            writer.Write(CommentLength);
            writer.Write(Auxiliary);
            writer.Write(CompressedExtraSize);
            writer.Write(RecordCount);
            return buffer;
        }
    }
}
