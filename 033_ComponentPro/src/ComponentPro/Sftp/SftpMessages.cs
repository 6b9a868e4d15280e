/*
 * Defines the SFTP wire packets. Request classes store their arguments in the constructor and
 * write them in Serialize as a type byte, then a uint32 request id (only the init packet has no
 * id), then the packet's fields. Reply classes parse a byte range through a ByteBuffer, check that
 * the first byte is the expected packet type, and throw InvalidOperationException on a mismatch
 * before reading fields in order. The two extended file-system requests name their reply class
 * through CreateResponsePacket and SftpPacketType, and both replies convert to SftpFileSystemInfo
 * through a shared base. Attribute flags and attribute blocks are written differently depending on
 * the negotiated protocol version.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ComponentPro.IO;
using ComponentPro.Net;

namespace ComponentPro.Sftp
{
    internal class SftpFStat : SftpPacket
    {
        /// <summary>
        /// Holds the SftpAttributeFlags value; it is written to the wire only for protocol versions
        /// above 3.
        /// </summary>
        private SftpAttributeFlags _version;
        private byte[] _fileHandle;
        private uint _requestId;
        private readonly int _protocolVersion;

        public SftpFStat(uint requestId, byte[] fileHandle, SftpAttributeFlags version, int protocolVersion)
            : base(Protocol.SSH_FXP_FSTAT)
        {
            _protocolVersion = protocolVersion;
            this._requestId = requestId;
            this._fileHandle = fileHandle;
            this._version = version;
        }

        public override string ToString()
        {
            // The handle is shown in hex because it is opaque binary data.
            return string.Format("SSH_FXP_FSTAT Id: {0}, Handle: 0x{1}", this._requestId, ToHexString(this._fileHandle));
        }

        public override void Serialize(ByteBuffer messageBuffer)
        {
            // 4 byte Length of packet (includes packet type and id), see Send function
            // 1 byte SSH_FXP_FSTAT (SftpPacket field)
            // 4 bytes Id (this._requestId field)
            // * bytes File Handle (_fileHandle field)

            messageBuffer.WriteByte((byte)Protocol.SSH_FXP_FSTAT);
            messageBuffer.WriteUInt32(this._requestId);
            // The handle goes out as a length-prefixed binary string, matching how SftpHandle
            // reads it from the server.
            messageBuffer.WriteBinaryString(this._fileHandle);
            // Version 3 and earlier end the packet after the handle; later versions append the
            // flags as a uint32. Example: with protocol version 4, four more bytes follow the
            // handle.
            if (this._protocolVersion > 3)
            {
                messageBuffer.WriteUInt32((uint)this._version);
            }
        }
    }

    internal class SftpFileChecksumReply : SftpPacket
    {
        /// <summary>
        /// Digest length in bytes for each checksum algorithm, used to split the reply body into
        /// equal-sized pieces.
        /// </summary>
        private static Dictionary<FileChecksumType, int> algSizes;
        private FileChecksumType algorithm;
        private uint requestId;
        private List<byte[]> checksum;

        static SftpFileChecksumReply()
        {
            // Built once per process by the static constructor; an algorithm missing from this
            // table makes the lookup in the reply constructor throw.
            algSizes = new Dictionary<FileChecksumType, int>();
            algSizes.Add(FileChecksumType.CRC32, 4);
            algSizes.Add(FileChecksumType.MD5, 16);
            algSizes.Add(FileChecksumType.SHA1, 20);
            algSizes.Add(FileChecksumType.SHA224, 28);
            algSizes.Add(FileChecksumType.SHA256, 32);
            algSizes.Add(FileChecksumType.SHA384, 48);
            algSizes.Add(FileChecksumType.SHA512, 64);
        }

        public SftpFileChecksumReply(byte[] message, int offset, int length, Encoding encoding)
            : base(Protocol.SSH_FXP_EXTENDED_REPLY)
        {
            var bb = new ByteBuffer(message, offset, length, encoding);
            var type = bb.ReadByte();

            if (type != Protocol.SSH_FXP_EXTENDED_REPLY)
            {
                throw new InvalidOperationException("Invalid message.");
            }

            this.requestId = bb.ReadUInt32();
            var alg = bb.ReadString();
            // The algorithm name is upper-cased with the invariant culture and parsed
            // case-insensitively into FileChecksumType; a name with no matching member makes
            // Enum.Parse throw.
            this.algorithm = (FileChecksumType)Enum.Parse(typeof(FileChecksumType), alg.ToUpper(CultureInfo.InvariantCulture), true);

            // Each remaining chunk has the digest's fixed size. Example: for MD5 with 48 bytes
            // left, the loop reads three 16-byte checksums.
            var itemSize = algSizes[this.algorithm];
            this.checksum = new List<byte[]>();
            // Checksums are read until the buffer is exhausted, so the list may hold one checksum
            // or several.
            while (bb.Remaining > 0)
            {
                this.checksum.Add(bb.ReadBinaryString(itemSize));
            }
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_EXTENDED_REPLY ({0}, '{1}', count:{2})", requestId, algorithm, checksum.Count);
        }

        public FileChecksumType Algorithm => this.algorithm;

        public List<byte[]> Checksum => this.checksum;
        
        /// <summary>
        /// Returns the request id read from the reply.
        /// </summary>
        public uint Siq
        {
            get
            {
                return this.requestId;
            }
        }
    }

    internal class SftpExtendedStatVfsRequest : SftpExtendedRequest
    {
        /// <summary>
        /// Extension name written after the request id; the server picks the handler by this
        /// string.
        /// </summary>
        public const string KnownName = "statvfs@openssh.com";

        readonly uint _requestId;
        readonly string _path;

        public SftpExtendedStatVfsRequest(uint requestId, string path)
            : base(Protocol.SSH_FXP_EXTENDED)
        {
            this._requestId = requestId;
            this._path = path;
        }

        /// <summary>
        /// Builds the parsed statvfs reply from the raw bytes the server sent for this request.
        /// </summary>
        public override SftpPacket CreateResponsePacket(byte[] message, int offset, int length, Encoding encoding)
        {
            return new SftpStatVfsReply(message, offset, length, encoding);
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_EXTENDED ({0}, '{1}', '{2}')", this._requestId, KnownName, this._path);
        }

        public override void Serialize(ByteBuffer bb)
        {
            // 1 byte SSH_FXP_EXTENDED (SftpPacket field)
            // 4 bytes Id (_requestId field)
            // * bytes String constant "statvfs@openssh.com"
            // * bytes Path (_path field)

            bb.WriteByte((byte)Protocol.SSH_FXP_EXTENDED);
            bb.WriteUInt32(this._requestId);
            // Both strings go out length-prefixed, first the extension name and then the path.
            bb.WriteString(KnownName);
            bb.WriteString(this._path);
        }

        /// <summary>
        /// Reports the same reply class that CreateResponsePacket builds.
        /// </summary>
        public override Type SftpPacketType => typeof(SftpStatVfsReply);
    }

    /// <summary>
    /// Common base for the statvfs and space-available replies, so callers can turn either one into
    /// SftpFileSystemInfo without knowing which extension was used.
    /// </summary>
    internal abstract class SftpFileSystemReply : SftpPacket
    {
        public abstract SftpFileSystemInfo ToSftpFileSystemInfo();

        protected SftpFileSystemReply(byte type)
            : base(type)
        {
        }
    }
    
    internal class SftpStatVfsReply : SftpFileSystemReply
    {
        /// <summary>
        /// Bit in the flags field that marks the file system as read-only.
        /// </summary>
        const int SSH_FXE_STATVFS_ST_RDONLY = 0x1; /* read-only */
        const int SSH_FXE_STATVFS_ST_NOSUID = 0x2; /* no setuid */

        readonly ulong bsize;
        readonly ulong frsize;
        readonly ulong blocks;
        readonly ulong bfree;
        readonly ulong bavail;
        readonly ulong files;
        readonly ulong ffree;
        readonly ulong favail;
        readonly ulong fsid;
        readonly ulong flags;
        readonly ulong namemax;
        readonly uint requestId;

        public SftpStatVfsReply(byte[] message, int offset, int length, Encoding encoding)
            : base(Protocol.SSH_FXP_EXTENDED_REPLY)
        {
            var bb = new ByteBuffer(message, offset, length, encoding);
            var type = bb.ReadByte();

            if (type != Protocol.SSH_FXP_EXTENDED_REPLY)
            {
                throw new InvalidOperationException("Invalid message.");
            }

            // The eleven uint64 fields are read in the exact order the server sends them, so
            // swapping any two lines would shift every later value.
            this.requestId = bb.ReadUInt32();
            this.bsize = bb.ReadUInt64();
            this.frsize = bb.ReadUInt64();
            this.blocks = bb.ReadUInt64();
            this.bfree = bb.ReadUInt64();
            this.bavail = bb.ReadUInt64();
            this.files = bb.ReadUInt64();
            this.ffree = bb.ReadUInt64();
            this.favail = bb.ReadUInt64();
            this.fsid = bb.ReadUInt64();
            this.flags = bb.ReadUInt64();
            this.namemax = bb.ReadUInt64();
        }

        public override SftpFileSystemInfo ToSftpFileSystemInfo()
        {
            // Unsigned values that do not fit in a signed long become null instead of wrapping
            // negative. Example: blocks = 2^63 gives a null total.
            var totalBlocks = this.blocks <= long.MaxValue ? (long?)this.blocks : null;
            // The block size must fit in an int and is then widened to long; a larger value gives
            // null.
            var blockSize = this.bsize <= int.MaxValue ? (int?)this.bsize : null;
            return new SftpFileSystemInfo(
                totalBlocks,
                blockSize == null ? null : (long?) blockSize.Value,
                this.bfree <= long.MaxValue ? (long?) this.bfree : null,
                this.bavail <= long.MaxValue ? (long?) this.bavail : null,
                this.fsid <= long.MaxValue ? (long?) this.fsid : null,
                (this.flags & SSH_FXE_STATVFS_ST_RDONLY) != 0);
        }
        
        public override string ToString()
        {
            // Lists every parsed field in the same order they were read.
            return string.Format("SSH_FXP_EXTENDED_REPLY ({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11})", this.requestId, this.bsize, this.frsize, this.blocks, this.bfree, this.bavail, this.files, this.ffree, this.favail, this.fsid, this.flags, this.namemax);
        }
    }

    internal class SftpExtendedSpaceAvailableRequest : SftpExtendedRequest
    {
        /// <summary>
        /// Extension name written after the request id.
        /// </summary>
        private const string KnownName = "space-available";

        readonly uint _requestId;
        readonly string _path;

        public SftpExtendedSpaceAvailableRequest(uint requestId, string path)
            : base(Protocol.SSH_FXP_EXTENDED)
        {
            this._requestId = requestId;
            this._path = path;
        }

        /// <summary>
        /// Builds the parsed space-available reply from the raw bytes the server sent for this
        /// request.
        /// </summary>
        public override SftpPacket CreateResponsePacket(byte[] message, int offset, int length, Encoding encoding)
        {
            return new SftpSpaceAvailableReply(message, offset, length, encoding);
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_EXTENDED ({0}, '{1}', '{2}')", this._requestId, KnownName, this._path);
        }

        public override void Serialize(ByteBuffer bb)
        {
            // 1 byte SSH_FXP_EXTENDED (SftpPacket field)
            // 4 bytes Id (_requestId field)
            // * bytes String constant "space-available"
            // * bytes Path (_path field)

            bb.WriteByte((byte)Protocol.SSH_FXP_EXTENDED);
            bb.WriteUInt32(this._requestId);
            bb.WriteString(KnownName);
            bb.WriteString(this._path);
        }

        /// <summary>
        /// Reports the same reply class that CreateResponsePacket builds.
        /// </summary>
        public override Type SftpPacketType => typeof(SftpSpaceAvailableReply);
    }
    
    internal class SftpSpaceAvailableReply : SftpFileSystemReply
    {
        readonly ulong bytesOnDevice;
        readonly uint bytesPerAllocationUnit;
        readonly ulong unusedBytesOnDevice;
        readonly ulong bytesAvailableToUser;
        readonly ulong unusedBytesAvailableToUser;
        readonly uint requestId;

        public SftpSpaceAvailableReply(byte[] message, int offset, int length, Encoding encoding)
            : base(Protocol.SSH_FXP_EXTENDED_REPLY)
        {
            var bb = new ByteBuffer(message, offset, length, encoding);
            var type = bb.ReadByte();

            if (type != Protocol.SSH_FXP_EXTENDED_REPLY)
            {
                throw new InvalidOperationException("Invalid message.");
            }

            // Four uint64 sizes are read in order, followed by a uint32 allocation-unit size at
            // the end.
            this.requestId = bb.ReadUInt32();
            this.bytesOnDevice = bb.ReadUInt64();
            this.unusedBytesOnDevice = bb.ReadUInt64();
            this.bytesAvailableToUser = bb.ReadUInt64();
            this.unusedBytesAvailableToUser = bb.ReadUInt64();
            this.bytesPerAllocationUnit = bb.ReadUInt32();
        }

        /// <summary>
        /// A zero from the server is treated as unknown and mapped to null. This uses the
        /// four-argument SftpFileSystemInfo constructor, unlike the statvfs reply.
        /// </summary>
        public override SftpFileSystemInfo ToSftpFileSystemInfo()
        {
            return new SftpFileSystemInfo(
                this.bytesOnDevice > 0 ? (long?) this.bytesOnDevice : null,
                this.unusedBytesOnDevice > 0 ? (long?) this.unusedBytesOnDevice : null,
                this.unusedBytesAvailableToUser > 0 ? (long?) this.unusedBytesAvailableToUser : null,
                this.bytesPerAllocationUnit > 0 ? (int?) this.bytesPerAllocationUnit : null
            );
        }
        
        public override string ToString()
        {
            return string.Format("SSH_FXP_EXTENDED_REPLY ({0}, {1}, {2}, {3}, {4})", this.requestId, this.bytesOnDevice, this.unusedBytesOnDevice, this.bytesAvailableToUser, this.unusedBytesAvailableToUser);
        }
    }

    internal class SftpHandle : SftpPacket
    {
        readonly byte[] _handle;
        readonly uint _requestId;

        public SftpHandle(byte[] message, int offset, int length, Encoding encoding)
            : base(Protocol.SSH_FXP_HANDLE)
        {
            ByteBuffer bb = new ByteBuffer(message, offset, length, encoding);

            byte type = bb.ReadByte();
            if (type != Protocol.SSH_FXP_HANDLE)
            {
                throw new InvalidOperationException("Invalid message.");
            }

            this._requestId = bb.ReadUInt32();
            // The handle bytes are kept unchanged; requests such as FStat, Read, ReadDir and Write
            // send a byte-array handle back to the server.
            this._handle = bb.ReadBinaryString();
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_HANDLE Id: {0}, Handle: 0x{1}", this._requestId, ToHexString(this._handle));
        }

        public byte[] Handle => this._handle;
        /// <summary>
        /// Lets the caller match this reply to the request that carried the same id.
        /// </summary>
        public uint RequestId => this._requestId;
    }

    internal class SftpInit : SftpPacket
    {
        readonly uint _version;

        public SftpInit(int version)
            : base(Protocol.SSH_FXP_INIT)
        {
            // The int version is stored as uint because the init packet writes it as a uint32.
            this._version = (uint)version;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_INIT Version: {0}", this._version);
        }

        public override void Serialize(ByteBuffer messageBuffer)
        {
            // 4 byte Length of packet 
            // 1 byte SSH_FXP_INIT (SftpPacket field)
            // 4 bytes _version (_version field)

            messageBuffer.WriteByte((byte)Protocol.SSH_FXP_INIT);
            messageBuffer.WriteUInt32(this._version);
        }
    }

    internal class SftpMkdir : SftpPacket
    {
        readonly uint _requestId;
        readonly string _path;
        readonly SftpFileAttributes _fileAttribs;
        readonly SftpVersion _version;

        public SftpMkdir(uint requestId, string path, SftpVersion version)
            : base(Protocol.SSH_FXP_MKDIR)
        {
            this._version = version;
            this._requestId = requestId;
            this._path = path;
            // A new, default attribute object is always sent with mkdir; callers cannot pass
            // attributes through this constructor.
            this._fileAttribs = new SftpFileAttributes();
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_MKDIR Id: {0}, Path: '{1}'", this._requestId, this._path);
        }

        public override void Serialize(ByteBuffer messageBuffer)
        {
            // 4 byte Length of packet (includes packet type and id), see Send function
            // 1 byte SSH_FXP_MKDIR (SftpPacket field)
            // 4 bytes Id (_requestId field)
            // * bytes  Directory path (_path field)
            // * bytes Attributes (_fileAttribs field)

            messageBuffer.WriteByte((byte)Protocol.SSH_FXP_MKDIR);
            messageBuffer.WriteUInt32(this._requestId);
            messageBuffer.WriteString(this._path);
            // Attributes are serialized against the negotiated SftpVersion, so their layout
            // follows the server's protocol version.
            this._fileAttribs.Serialize(messageBuffer, this._version);
        }
    }

    internal class SftpName : SftpPacket
    {
        readonly SftpFileInfo[] _items;
        readonly uint _requestId;

        public SftpName(ComponentPro.Net.Sftp sftp, string path, byte[] message, int offset, int length, Encoding encoding, int version, bool preciseLastWriteTime)
            : base(Protocol.SSH_FXP_NAME)
        {
            ByteBuffer bb = new ByteBuffer(message, offset, length, encoding);

            byte type = bb.ReadByte();
            if (type != Protocol.SSH_FXP_NAME)
            {
                throw new InvalidOperationException("Invalid message.");
            }

            // The request id is read first, then the number of entries that follow.
            this._requestId = bb.ReadUInt32();
            uint count = bb.ReadUInt32();
            
            ArrayList files = new ArrayList();
            // Each SftpFileInfo constructor reads its own entry from the shared buffer, so entries
            // must be parsed in order; a count of zero gives an empty array.
            for (int i = 0; i < count; i++)
            {
                SftpFileInfo fileInfo = new SftpFileInfo(sftp, path, bb, version, preciseLastWriteTime);
                files.Add(fileInfo);
            }
            // The collected entries are copied into a typed SftpFileInfo array.
            this._items = (SftpFileInfo[])files.ToArray(typeof(SftpFileInfo));
        }

        public override string ToString()
        {
            // Adds an "s" unless there is exactly one item.
            return string.Format("SSH_FXP_NAME Id: {0}, {1} item{2}", this._requestId, this._items.Length, this._items.Length == 1 ? "" : "s");
        }

        public SftpFileInfo[] Items => this._items;
        public uint RequestId => this._requestId;
    }

    internal class SftpOpen : SftpPacket
    {
        readonly SftpFileAttributes _fileAttribs;
        readonly string _path;
        readonly uint _flags;
        readonly uint _requestId;
        readonly SftpVersion _version;

        public SftpOpen(uint requestId, string path, IOMode ioMode, SftpVersion version)
            : base(Protocol.SSH_FXP_OPEN)
        {
            this._version = version;
            this._requestId = requestId;
            this._path = path;
            // The IOMode value is sent unchanged as the uint32 open-flags field.
            this._flags = (uint)ioMode;
            // A new, default attribute object is always sent with open.
            this._fileAttribs = new SftpFileAttributes();
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_OPEN Id: {0}, Path: '{1}', Flag: {2}", this._requestId, this._path, this._flags);
        }

        public override void Serialize(ByteBuffer messageBuffer)
        {
            // 4 byte Length of packet (includes packet type and id), see Send function
            // 1 byte SSH_FXP_OPEN (SftpPacket field)
            // 4 bytes Id (_requestId field)
            // * bytes  Filename (_path field)
            // 4 bytes Flag (_flags field)
            // * bytes Attributes (_fileAttribs field)

            messageBuffer.WriteByte((byte)Protocol.SSH_FXP_OPEN);
            messageBuffer.WriteUInt32(this._requestId);
            messageBuffer.WriteString(this._path);
            messageBuffer.WriteUInt32(this._flags);
            // Attributes come last and use the negotiated version's layout.
            this._fileAttribs.Serialize(messageBuffer, this._version);
        }
    }

    internal class SftpOpenDir : SftpPacket
    {
        readonly string _path;
        readonly uint _requestId;

        public SftpOpenDir(uint requestId, string path)
            : base(Protocol.SSH_FXP_OPENDIR)
        {
            this._requestId = requestId;
            this._path = path;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_OPENDIR Id: {0}, Path: '{1}'", this._requestId, this._path);
        }

        public override void Serialize(ByteBuffer messageBuffer)
        {
            // 4 byte Length of packet (includes packet type and id), see Send function
            // 1 byte SSH_FXP_OPENDIR (SftpPacket field)
            // 4 bytes Id (_requestId field)
            // * bytes  Directory path (_path field)

            messageBuffer.WriteByte((byte)Protocol.SSH_FXP_OPENDIR);
            messageBuffer.WriteUInt32(this._requestId);
            // The server answers with a handle that SftpReadDir then uses.
            messageBuffer.WriteString(this._path);
        }
    }

    internal class SftpPosixRename : SftpPacket
    {
        readonly uint _requestId;
        readonly string _oldPath;
        readonly string _newPath;

        /// <summary>
        /// Sent as an extended packet rather than a plain rename; the extension name is written
        /// into the body by Serialize.
        /// </summary>
        public SftpPosixRename(uint requestId, string oldPath, string newPath)
            : base(Protocol.SSH_FXP_EXTENDED)
        {
            this._requestId = requestId;
            this._oldPath = oldPath;
            this._newPath = newPath;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_EXTENDED Id:{0}, '{1}', Old Path: '{2}', New Path: '{3}'", this._requestId, "posix-rename@openssh.com", this._oldPath, this._newPath);
        }

        public override void Serialize(ByteBuffer bb)
        {
            // 1 byte SSH_FXP_EXTENDED (SftpPacket field)
            // 4 bytes Id (_requestId field)
            // * bytes String constant "posix-rename@openssh.com"
            // * bytes String _oldPath
            // * bytes String _newPath

            bb.WriteByte((byte)Protocol.SSH_FXP_EXTENDED);
            bb.WriteUInt32(this._requestId);
            // Both paths follow the extension name, old path first.
            bb.WriteString("posix-rename@openssh.com");
            bb.WriteString(this._oldPath);
            bb.WriteString(this._newPath);
        }
    }

    internal class SftpRead : SftpPacket
    {
        readonly byte[] _fileHandle;
        readonly uint _length;
        readonly long _offset;
        readonly uint _requestId;

        public SftpRead(uint requestId, byte[] fileHandle, long offset, int length)
            : base(Protocol.SSH_FXP_READ)
        {
            this._requestId = requestId;
            this._fileHandle = fileHandle;
            this._offset = offset;
            // The int length is cast to uint for the wire; the offset is sent as 64 bits.
            this._length = (uint)length;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_READ Id: {0}, Handle: 0x{1}, Offset: {2}, Len: {3}", this._requestId, ToHexString(this._fileHandle), this._offset, this._length);
        }

        public override void Serialize(ByteBuffer messageBuffer)
        {
            // 4 byte Length of packet (includes packet type and id), see Send function
            // 1 byte SSH_FXP_READ (SftpPacket field)
            // 4 bytes Id (_requestId field)
            // * bytes File Handle (_fileHandle field)
            // 8 bytes Offset (_offset field)
            // 4 bytes Length (_length field)

            messageBuffer.WriteByte((byte)Protocol.SSH_FXP_READ);
            messageBuffer.WriteUInt32(this._requestId);
            messageBuffer.WriteBinaryString(this._fileHandle);
            // The signed offset is written as an unsigned 64-bit field.
            messageBuffer.WriteUInt64(this._offset);
            messageBuffer.WriteUInt32(this._length);
        }

    }

    internal class SftpReadDir : SftpPacket
    {
        readonly byte[] _dirHandle;
        readonly uint _requestId;

        /// <summary>
        /// The handle is expected to come from an earlier SftpOpenDir reply.
        /// </summary>
        public SftpReadDir(uint requestId, byte[] dirHandle)
            : base(Protocol.SSH_FXP_READDIR)
        {
            this._requestId = requestId;
            // The handle is stored by reference and written out as is.
            this._dirHandle = dirHandle;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_READDIR Id: {0}, Handle: 0x{1}", this._requestId, ToHexString(this._dirHandle));
        }

        public override void Serialize(ByteBuffer bb)
        {
            // 4 byte Length of packet (includes packet type and id), see Send function
            // 1 byte SSH_FXP_READDIR (SftpPacket field)
            // 4 bytes Id (_requestId field)
            // * bytes Handle (_dirHandle field)

            bb.WriteByte((byte)Protocol.SSH_FXP_READDIR);
            bb.WriteUInt32(this._requestId);
            // Repeated READDIR requests on the same handle page through the directory listing.
            bb.WriteBinaryString(this._dirHandle);
        }
    }

    internal class SftpReadLink : SftpPacket
    {
        readonly string _path;
        readonly uint _requestId;

        public SftpReadLink(uint requestId, string path)
            : base(Protocol.SSH_FXP_READLINK)
        {
            this._requestId = requestId;
            this._path = path;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_READLINK Id: {0}, Path: '{1}'", this._requestId, this._path);
        }

        public override void Serialize(ByteBuffer bb)
        {
            // 4 byte Length of packet (includes packet type and id), see Send function
            // 1 byte SSH_FXP_READLINK (SftpPacket field)
            // 4 bytes Id (_requestId field)
            // * bytes Path (_path field)

            bb.WriteByte((byte)Protocol.SSH_FXP_READLINK);
            bb.WriteUInt32(this._requestId);
            // Only the link path is sent; the target comes back in a separate reply.
            bb.WriteString(this._path);
        }
    }

    internal class SftpRealPath : SftpPacket
    {
        readonly string _path;
        readonly uint _requestId;

        public SftpRealPath(uint requestId, string path)
            : base(Protocol.SSH_FXP_REALPATH)
        {
            this._requestId = requestId;
            this._path = path;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_REALPATH Id: {0}, Path: '{1}'", this._requestId, this._path);
        }

        public override void Serialize(ByteBuffer bb)
        {
            // 4 byte Length of packet (includes packet type and id), see Send function
            // 1 byte SSH_FXP_REALPATH (SftpPacket field)
            // 4 bytes Id (_requestId field)
            // * bytes Path to file (_path field)

            bb.WriteByte((byte)Protocol.SSH_FXP_REALPATH);
            bb.WriteUInt32(this._requestId);
            // The server resolves this path and answers with the result.
            bb.WriteString(this._path);
        }
    }

    internal class SftpRemove : SftpPacket
    {
        readonly string _path;
        readonly uint _requestId;

        public SftpRemove(uint requestId, string path)
            : base(Protocol.SSH_FXP_REMOVE)
        {
            this._requestId = requestId;
            this._path = path;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_REMOVE Id: {0}, Path: '{1}'", this._requestId, this._path);
        }

        public override void Serialize(ByteBuffer bb)
        {
            // 4 byte Length of packet (includes packet type and id), see Send function
            // 1 byte SSH_FXP_REMOVE (SftpPacket field)
            // 4 bytes Id (_requestId field)
            // * bytes Path to file (_path field)

            bb.WriteByte((byte)Protocol.SSH_FXP_REMOVE);
            bb.WriteUInt32(this._requestId);
            // Only the path is sent; this request carries no attributes.
            bb.WriteString(this._path);
        }
    }

    internal class SftpRename : SftpPacket
    {
        readonly uint _requestId;
        readonly string _oldPath;
        readonly string _newPath;

        public SftpRename(uint requestId, string oldPath, string newPath)
            : base(Protocol.SSH_FXP_RENAME)
        {
            this._requestId = requestId;
            this._oldPath = oldPath;
            this._newPath = newPath;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_RENAME Id: {0}, Old Path: '{1}', New Path: '{2}'", this._requestId, this._oldPath, this._newPath);
        }

        public override void Serialize(ByteBuffer bb)
        {
            // 1 byte SSH_FXP_RENAME (SftpPacket field)
            // 4 bytes Id (_requestId field)
            // * bytes String _oldPath
            // * bytes String _newPath

            bb.WriteByte((byte)Protocol.SSH_FXP_RENAME);
            bb.WriteUInt32(this._requestId);
            bb.WriteString(this._oldPath);
            // The old path is written before the new one; reversing them would rename in the wrong
            // direction.
            bb.WriteString(this._newPath);
        }
    }

    internal class SftpRmDir : SftpPacket
    {
        readonly string _path;
        readonly uint _requestId;

        public SftpRmDir(uint requestId, string path)
            : base(Protocol.SSH_FXP_RMDIR)
        {
            this._requestId = requestId;
            this._path = path;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_RMDIR Id: {0}, Path: '{1}'", this._requestId, this._path);
        }

        public override void Serialize(ByteBuffer bb)
        {
            // 4 byte Length of packet (includes packet type and id), see Send function
            // 1 byte SSH_FXP_RMDIR (SftpPacket field)
            // 4 bytes Id (_requestId field)
            // * bytes Path to directory (_path field)

            bb.WriteByte((byte)Protocol.SSH_FXP_RMDIR);
            bb.WriteUInt32(this._requestId);
            // Only the path is sent; this request carries no attributes.
            bb.WriteString(this._path);
        }
    }

    internal class SftpSetStat : SftpPacket
    {
        readonly SftpFileAttributes _fileAttribs;
        readonly string _path;
        readonly uint _requestId;
        readonly SftpVersion _version;

        public SftpSetStat(uint requestId, string path, SftpFileAttributes fileAttribs, SftpVersion version)
            : base(Protocol.SSH_FXP_SETSTAT)
        {
            this._version = version;
            this._requestId = requestId;
            this._path = path;
            // The attributes are supplied by the caller here, unlike open and mkdir, which always
            // send a new default object.
            this._fileAttribs = fileAttribs;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_SETSTAT Id: {0}, Path: '{1}'", this._requestId, this._path);
        }

        public override void Serialize(ByteBuffer bb)
        {
            // 4 byte Length of packet (includes packet type and id), see Send function
            // 1 byte SSH_FXP_SETSTAT (SftpPacket field)
            // 4 bytes Id (_requestId field)
            // * bytes Path to file (_path field)
            // * bytes Attributes (_fileAttribs field)

            bb.WriteByte((byte)Protocol.SSH_FXP_SETSTAT);
            bb.WriteUInt32(this._requestId);
            bb.WriteString(this._path);
            // Attributes are written using the negotiated version's layout.
            this._fileAttribs.Serialize(bb, this._version);
        }
    }

    internal class SftpStat : SftpPacket
    {
        readonly bool _follow; // follow symlinks
        readonly int _protocolVersion;
        readonly string _path;
        readonly uint _requestId;
        /// <summary>
        /// Holds the SftpAttributeFlags value, written only for protocol versions above 3.
        /// </summary>
        readonly SftpAttributeFlags _version;

        public SftpStat(uint requestId, string path, bool follow, SftpAttributeFlags version, int protocolVersion)
            : base(follow ? Protocol.SSH_FXP_STAT : Protocol.SSH_FXP_LSTAT)
        {
            this._protocolVersion = protocolVersion;
            this._requestId = requestId;
            this._path = path;
            this._follow = follow;
            this._version = version;
        }

        public override string ToString()
        {
            return this._follow ? string.Format("SSH_FXP_STAT Id: {0}, Path: '{1}'", this._requestId, this._path)
                : string.Format("SSH_FXP_LSTAT Id: {0}, Path: '{1}'", this._requestId, this._path);

        }

        public override void Serialize(ByteBuffer bb)
        {
            // 4 byte Length of packet (includes packet type and id), see Send function
            // 1 byte SSH_FXP_STAT (SftpPacket field)
            // 4 bytes Id (_requestId field)
            // * bytes Path to file (_path field)

            if (this._follow)
            {
                bb.WriteByte((byte)Protocol.SSH_FXP_STAT);
            }
            else
            {
                bb.WriteByte((byte)Protocol.SSH_FXP_LSTAT);
            }
            bb.WriteUInt32(this._requestId);
            bb.WriteString(this._path);

            // Version 3 and earlier end the packet after the path; later versions append the flags
            // as a uint32.
            if (this._protocolVersion > 3)
            {
                bb.WriteUInt32((uint)this._version);
            }
        }
    }

    internal class SftpStatus : SftpPacket
    {
        readonly uint _errorCode;
        readonly string _message;
        readonly uint _requestId;

        public SftpStatus(byte[] message, int offset, int length, Encoding encoding)
            : base(Protocol.SSH_FXP_STATUS)
        {
            ByteBuffer bb = new ByteBuffer(message, offset, length, encoding);

            byte type = bb.ReadByte();
            if (type != Protocol.SSH_FXP_STATUS)
            {
                throw new InvalidOperationException("Invalid message.");
            }

            this._requestId = bb.ReadUInt32();
            // Code holds the numeric status the server returned; callers compare it to decide
            // success or failure.
            this._errorCode = bb.ReadUInt32();

            // The message string is optional; a status that ends after the code gives an empty
            // message instead of null.
            if (bb.Remaining > 0)
            {
                this._message = bb.ReadString();
            }
            else
            {
                this._message = "";
            }

            // leftover fields not parsed (Language Tag)
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_STATUS Id: {0}, Code: {1}, Message: '{2}'", this._requestId, this._errorCode, this._message);
        }

        public uint Code => this._errorCode;
        public string Message => this._message;
        public uint RequestId => this._requestId;
    }

    internal class SftpVersion : SftpPacket
    {
        /// <summary>
        /// Not set by parsing; it stays at its default until assigned through the Brand property.
        /// </summary>
        SftpServerBrand _brand;
        readonly int _version;
        /// <summary>
        /// Maps each extension name the server announced to its raw data.
        /// </summary>
        readonly Dictionary<string, byte[]> _extensions = new Dictionary<string, byte[]>();

        public SftpVersion(byte[] message, int offset, int length, Encoding encoding)
            : base(Protocol.SSH_FXP_VERSION)
        {
            //
            // byte      type
            // uint32    version
            // string    extension-name
            // string    extension-data
            //

            ByteBuffer bb = new ByteBuffer(message, offset, length, encoding);

            var type = bb.ReadByte();
            if (type != Protocol.SSH_FXP_VERSION)
            {
                throw new InvalidOperationException("Invalid message.");
            }

            // The version is read as uint32 and cast to int.
            this._version = (int)bb.ReadUInt32();

            // Name and data pairs are read until the message ends; a version reply with no
            // extensions leaves the dictionary empty.
            while (bb.Remaining > 0)
            {
                string extension = bb.ReadString();
                byte[] data = bb.ReadBinaryString();

                // If a name repeats, the first value is kept and later ones are ignored.
                if (!this._extensions.ContainsKey(extension))
                {
                    this._extensions.Add(extension, data);
                }
            }
        }

        /// <summary>
        /// Returns null when the server did not announce the named extension.
        /// </summary>
        public byte[] GetExtensionData(string name)
        {
            return _extensions.TryGetValue(name, out var result) ? result : null;
        }

        /// <summary>
        /// Decodes with the encoding passed in, not the one used to parse the packet, and returns
        /// null when the extension is absent.
        /// </summary>
        public string GetStringExtensionData(string name, Encoding encoding)
        {
            var data = GetExtensionData(name);
            return data != null ? encoding.GetString(data, 0, data.Length) : null;
        }

        /// <summary>
        /// Returns a new array, so changing it does not affect the stored extensions.
        /// </summary>
        public string[] GetExtensionNames()
        {
            var result = new string[this._extensions.Keys.Count];
            this._extensions.Keys.CopyTo(result, 0);
            return result;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_VERSION v{0} - {1} extension{2})", this._version, this._extensions.Count, this._extensions.Count == 1 ? "" : "s");
        }

        public SftpServerBrand Brand
        {
            get { return this._brand; }
            set { this._brand = value; }
        }

        public int Version => this._version;
    }

    internal class SftpWrite : SftpPacket
    {
        readonly byte[] _fileHandle;
        readonly int _length;
        readonly long _offset;
        readonly uint _requestId;
        readonly byte[] _data;
        readonly int _dataOffset;

        public SftpWrite(uint requestId, byte[] fileHandle, long offset, byte[] data, int dataOffset, int dataLength)
            : base(Protocol.SSH_FXP_WRITE)
        {
            this._requestId = requestId;
            // The array is stored by reference, so its contents must stay unchanged until
            // Serialize runs.
            this._fileHandle = fileHandle; // serialized
            this._offset = offset; // serialized
            this._data = data; // serialized
            this._dataOffset = dataOffset;
            // Only dataLength bytes starting at dataOffset are sent, so a large buffer can be
            // written in slices.
            this._length = dataLength;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_WRITE Id: {0}, Handle: 0x{1}, Offset: {2}, {3} byte{4}", this._requestId, ToHexString(this._fileHandle), this._offset, this._length, this._length == 1 ? "" : "s");
        }

        public override void Serialize(ByteBuffer bb)
        {
            // 4 byte Length of packet (includes packet type and id), see Send function
            // 1 byte SSH_FXP_WRITE (SftpPacket field)
            // 4 bytes Id (_requestId field)
            // * bytes File Handle (_fileHandle field)
            // 8 bytes Offset (_offset field)
            // * bytes Data (_data field)

            bb.WriteByte((byte)Protocol.SSH_FXP_WRITE);
            bb.WriteUInt32(this._requestId);
            bb.WriteBinaryString(this._fileHandle);
            // The signed offset is written as an unsigned 64-bit field.
            bb.WriteUInt64(this._offset);
            // The data slice goes out as a length-prefixed string taken directly from the given
            // array range.
            bb.WriteString(this._data, this._dataOffset, this._length);
        }
    }
}
