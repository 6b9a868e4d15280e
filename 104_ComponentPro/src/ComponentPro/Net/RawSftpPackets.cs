/*
 * Defines SFTP packet classes for requests the client sends and for replies it parses. Request
 * classes store their constructor arguments. In Write they emit the packet type byte, the request
 * id, then their fields in wire order through the shared SftpPacket.Write overloads. Reply classes
 * parse a received buffer in their constructor with an Ssh2DataReader and throw
 * InvalidOperationException when the first byte is not their own type, then read the request id
 * and the body. The extended request here chooses its reply parser through CreateReply and names
 * the reply class through SftpPacketType, and ToString gives each packet a one-line text form.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ComponentPro.IO;

namespace ComponentPro.Net
{
    /// <summary>
    /// Parses an SSH_FXP_ATTRS reply carrying the attributes asked for by a stat-style request.
    /// </summary>
    internal class SftpAttrs : SftpPacket
    {
        private SftpFileAttributes _attributes;
        private uint _requestId;

        public SftpAttrs(byte[] buffer, int position, int size, Encoding encoding, int version)
            : base(SftpPacketType.SSH_FXP_ATTRS)
        {
            Ssh2DataReader r = new Ssh2DataReader(buffer, position, size, encoding);

            if (r.ReadByte() != (byte)SftpPacketType.SSH_FXP_ATTRS)
            {
                throw new InvalidOperationException("Invalid message.");
            }

            _requestId = r.ReadUInt32();
            // The reader is passed on positioned just after the id, so SftpFileAttributes must
            // consume the attribute block itself, using the protocol version to know which fields
            // to expect.
            _attributes = new SftpFileAttributes(r, version);
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_ATTRS Id: {0}", _requestId);
        }

        public SftpFileAttributes Attributes
        { get { return _attributes; } }

        public uint RequestId
        { get { return _requestId; } }
    }

    /// <summary>
    /// Request for the check-file-name extension, which asks the server to hash a byte range of a
    /// file given by name; its reply is parsed as SftpFileHashReply.
    /// </summary>
    internal class SftpCheckFileName : SftpExtended
    {
        public const string SSH_FILEXFER_EXT_CHECK_FILE = "check-file-name";

        private string _checksumAlgorithms;
        private long _checksumLength;
        private uint _requestId;
        private int _startOffset;
        private long _startPosition;
        private string _targetPath;

        /// <summary>
        /// length and start_position select the byte range to hash; checksumAlgorithms is sent
        /// unchanged as a single string.
        /// </summary>
        public SftpCheckFileName(uint id, string filename, string checksumAlgorithms, long length, long start_position,
                                 int blockSize)
            : base(ComponentPro.Net.SftpPacketType.SSH_FXP_EXTENDED)
        {
            _requestId = id;
            _targetPath = filename;
            _checksumAlgorithms = checksumAlgorithms;
            _checksumLength = length;
            _startPosition = start_position;
            // The value passed as blockSize is stored here and written last as a 32-bit value.
            _startOffset = blockSize;
        }

        /// <summary>
        /// Always builds a SftpFileHashReply, so a reply of any other packet type fails that
        /// class's type check with InvalidOperationException.
        /// </summary>
        public override SftpPacket CreateReply(byte[] buffer, int position, int size, Encoding encoding)
        {
            return new SftpFileHashReply(buffer, position, size, encoding);
        }

        public override string ToString()
        {
            // Lists the checksum length before the start position, the reverse of their order on
            // the wire in Write.
            return string.Format("SSH_FXP_EXTENDED ({0}, '{1}', '{2}', '{3}', '{4}', '{5}', '{6}')",
                                 _requestId,
                                 SSH_FILEXFER_EXT_CHECK_FILE,
                                 _targetPath,
                                 _checksumAlgorithms,
                                 _checksumLength,
                                 _startPosition,
                                 _startOffset);
        }

        public override void Write(Ssh2DataWriter writer)
        {
            // Field order is fixed by the wire format: type, id, extension name, path, algorithms,
            // start position, length, block size.
            SftpPacket.Write(writer, (byte)ComponentPro.Net.SftpPacketType.SSH_FXP_EXTENDED);
            SftpPacket.Write(writer, _requestId);
            SftpPacket.Write(writer, SSH_FILEXFER_EXT_CHECK_FILE);
            SftpPacket.Write(writer, _targetPath);
            SftpPacket.Write(writer, _checksumAlgorithms);
            SftpPacket.Write(writer, _startPosition);
            SftpPacket.Write(writer, _checksumLength);
            // The cast selects the uint overload, so the block size takes a 32-bit field while
            // start position and length, being long, go through the long overload.
            SftpPacket.Write(writer, (uint)_startOffset);
        }

        /// <summary>
        /// Names the reply class for this request; it must stay in step with the class CreateReply
        /// builds.
        /// </summary>
        public override Type SftpPacketType
        {
            get
            {
                return typeof(SftpFileHashReply);
            }
        }
    }

    /// <summary>
    /// Closes a file or directory handle returned earlier in an SSH_FXP_HANDLE reply.
    /// </summary>
    internal class SftpClose : SftpPacket
    {
        private byte[] _handle;
        private uint _requestId;

        public SftpClose(uint id, byte[] handle)
            : base(SftpPacketType.SSH_FXP_CLOSE)
        {
            _requestId = id;
            _handle = handle;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_CLOSE Id: {0}, Handle: 0x{1}", _requestId, HexToString(_handle));
        }

        public override void Write(Ssh2DataWriter writer)
        {
            Write(writer, (byte)SftpPacketType.SSH_FXP_CLOSE);
            Write(writer, _requestId);
            // Handles are raw bytes and go through the byte-array overload with false, the same
            // form every handle field in these packets uses.
            Write(writer, _handle, false);
        }
    }

    internal class SftpCreateLink : SftpPacket
    {
        private string _linkPath;
        private uint _requestId;
        private string _targetPath;

        /// <summary>
        /// isLinkFirst chooses which path goes first on the wire. When it is false the target path
        /// goes first, because servers differ on the SSH_FXP_SYMLINK argument order.
        /// </summary>
        public SftpCreateLink(uint requestId, string linkPath, string targetPath, bool isLinkFirst)
            : base(SftpPacketType.SSH_FXP_SYMLINK)
        {
            _requestId = requestId;

            if (!isLinkFirst)
            {
                _targetPath = targetPath;
                _linkPath = linkPath;
            }
            else
            {
                // Swapping here keeps Write unconditional: _targetPath always goes out first, so
                // in this branch it carries the link path, and ToString also shows the two in wire
                // order.
                _targetPath = linkPath;
                _linkPath = targetPath;
            }
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_SYMLINK ({0}, '{1}', '{2}')", _requestId, _targetPath, _linkPath);
        }

        public override void Write(Ssh2DataWriter writer)
        {
            Write(writer, (byte)SftpPacketType.SSH_FXP_SYMLINK);
            Write(writer, _requestId);
            Write(writer, _targetPath);
            Write(writer, _linkPath);
        }
    }

    /// <summary>
    /// Holds the bytes of an SSH_FXP_DATA reply; the buffer constructor parses one, the other only
    /// records an id and a length.
    /// </summary>
    internal class SftpData : SftpPacket
    {
        private byte[] _data;

        private int _length;
        private uint _requestId;

        /// <summary>
        /// Leaves Data null; only RequestId and Length are set.
        /// </summary>
        public SftpData(uint requestId, int Length)
            : base(SftpPacketType.SSH_FXP_DATA)
        {
            _requestId = requestId;
            _length = Length;
        }

        public SftpData(byte[] buffer, int position, int size, Encoding encoding)
        {
            Ssh2DataReader r = new Ssh2DataReader(buffer, position, size, encoding);

            if (r.ReadByte() != (byte)SftpPacketType.SSH_FXP_DATA)
            {
                throw new InvalidOperationException("Invalid message.");
            }

            _requestId = r.ReadUInt32();
            _data = r.ReadBytes();
            // Length comes from the bytes actually received, so it can be smaller than the size
            // asked for in the matching SftpRead.
            _length = _data.Length;
        }

        public override string ToString()
        {
            // Chooses the unit by count: 1 gives "1 byte", while 0 and 2 give "0 bytes" and "2
            // bytes".
            return string.Format("SSH_FXP_DATA Id:{0}, Len: {1} byte{2})",
                                 _requestId,
                                 _length,
                                 _length != 1 ? "s" : "");
        }

        public byte[] Data
        { get { return _data; } }

        public int Length
        { get { return _length; } }

        public uint RequestId
        { get { return _requestId; } }
    }

    /// <summary>
    /// Sets attributes on an open handle; the handle-based counterpart of SftpSetAttributes.
    /// </summary>
    internal class SftpFSetAttributes : SftpPacket
    {
        private SftpFileAttributes _attributes;
        private byte[] _handle;
        private uint _requestId;
        private SftpProtocolVersion _version;

        public SftpFSetAttributes(uint id, byte[] handle, SftpFileAttributes attributes, SftpProtocolVersion version)
            : base(SftpPacketType.SSH_FXP_FSETSTAT)
        {
            _version = version;
            _requestId = id;
            _handle = handle;
            _attributes = attributes;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_FSETSTAT Id: {0}, Handle: 0x{1}", _requestId, HexToString(_handle));
        }

        public override void Write(Ssh2DataWriter writer)
        {
            Write(writer, (byte)SftpPacketType.SSH_FXP_FSETSTAT);
            Write(writer, _requestId);
            Write(writer, _handle, false);
            // Attribute encoding varies with the protocol version, so the version captured at
            // construction is passed to SftpFileAttributes.Write, which appends the attribute
            // block.
            _attributes.Write(writer, _version);
        }
    }

    /// <summary>
    /// Requests the attributes of an open handle; the mask of wanted attributes is only part of the
    /// packet from version 4 on.
    /// </summary>
    internal class SftpFStat : SftpPacket
    {
        private SftpAttributeFlags _attributeMask;
        private byte[] _handle;
        private uint _requestId;
        private int _version;

        public SftpFStat(uint id, byte[] handle, SftpAttributeFlags attributeMask, int version)
            : base(SftpPacketType.SSH_FXP_FSTAT)
        {
            _version = version;
            _requestId = id;
            _handle = handle;
            _attributeMask = attributeMask;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_FSTAT Id: {0}, Handle: 0x{1}", _requestId, HexToString(_handle));
        }

        public override void Write(Ssh2DataWriter writer)
        {
            Write(writer, (byte)SftpPacketType.SSH_FXP_FSTAT);
            Write(writer, _requestId);
            Write(writer, _handle, false);
            // Versions up to 3 have no mask field, so the packet ends after the handle: version 3
            // sends type, id and handle, version 4 adds the mask as a 32-bit value.
            if (_version > 3)
            {
                Write(writer, (UInt32)_attributeMask);
            }
        }
    }

    /// <summary>
    /// Parses the reply to check-file-name: an algorithm name followed by digests placed back to
    /// back, one per hashed block.
    /// </summary>
    internal class SftpFileHashReply : SftpPacket
    {
        /// <summary>
        /// Maps each supported algorithm to its digest size in bytes, used to cut the reply body
        /// into single checksums; filled once by the static constructor and only read afterwards.
        /// </summary>
        private static Dictionary<FileChecksumType, int> _algorithmSizes;

        static SftpFileHashReply()
        {
            _algorithmSizes = new Dictionary<FileChecksumType, int>();
            _algorithmSizes.Add(FileChecksumType.CRC32, 4);
            _algorithmSizes.Add(FileChecksumType.MD5, 16);
            _algorithmSizes.Add(FileChecksumType.SHA1, 20);
            _algorithmSizes.Add(FileChecksumType.SHA224, 28);
            _algorithmSizes.Add(FileChecksumType.SHA256, 32);
            _algorithmSizes.Add(FileChecksumType.SHA384, 48);
            _algorithmSizes.Add(FileChecksumType.SHA512, 64);
        }

        private FileChecksumType _algorithm;
        private List<byte[]> _checksums;
        private uint _requestId;

        public SftpFileHashReply(byte[] buffer, int position, int size, Encoding encoding)
            : base(SftpPacketType.SSH_FXP_EXTENDED_REPLY)
        {
            Ssh2DataReader r = new Ssh2DataReader(buffer, position, size, encoding);

            if (r.ReadByte() != (byte)SftpPacketType.SSH_FXP_EXTENDED_REPLY)
            {
                throw new InvalidOperationException("Invalid message.");
            }
            _requestId = r.ReadUInt32();

            // The server names the algorithm it used. The name is uppercased with the invariant
            // culture and parsed case-insensitively, so "sha256" maps to SHA256, while a name
            // matching no enum member makes Enum.Parse throw ArgumentException.
            string algorithmName = r.ReadString();
            _algorithm =
                (FileChecksumType)Enum.Parse(typeof(FileChecksumType), algorithmName.ToUpper(CultureInfo.InvariantCulture),
                                             true);

            // An algorithm that parses but has no entry in the size table throws
            // KeyNotFoundException here.
            int step = _algorithmSizes[_algorithm];
            _checksums = new List<byte[]>();

            // Splits all remaining bytes into fixed-size digests: MD5 with 48 bytes left yields
            // three 16-byte checksums, and with no bytes left the list stays empty.
            while (r.Remaining > 0)
            {
                _checksums.Add(r.ReadBytes(step));
            }
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_EXTENDED_REPLY ({0}, '{1}', count:{2})", _requestId, _algorithm, _checksums.Count);
        }

        public FileChecksumType Algorithm
        { get { return _algorithm; } }

        public List<byte[]> Checksum
        { get { return _checksums; } }

        /// <summary>
        /// Returns the request id of this reply.
        /// </summary>
        public uint Siq
        { get { return _requestId; } }
    }

    internal class SftpFileSystemStatResult : SftpExtendedReply
    {
        /// <summary>
        /// Bit in f_flag marking the file system read-only; ToFileSystemInfo tests only this bit.
        /// </summary>
        private const int F_RDONLY = 0x1;
        private const int F_SYNC = 0x2;
        private ulong _blockSize;
        private ulong _fundamentalBlockSize;
        private ulong _totalBlocks;
        private ulong _freeBlocks;
        private ulong _availableBlocks;
        private ulong _totalFileNodes;
        private ulong _freeFileNodes;
        private ulong _availableFileNodes;
        private ulong _fsid;
        private uint _requestId;

        private ulong f_flag;
        private ulong _maxNameLength;

        public SftpFileSystemStatResult(byte[] buffer, int position, int size, Encoding encoding)
            : base(SftpPacketType.SSH_FXP_EXTENDED_REPLY)
        {
            Ssh2DataReader r = new Ssh2DataReader(buffer, position, size, encoding);

            if (r.ReadByte() != (byte)SftpPacketType.SSH_FXP_EXTENDED_REPLY)
            {
                throw new InvalidOperationException("Invalid message.");
            }

            _requestId = r.ReadUInt32();

            _blockSize = r.ReadUInt64();
            _fundamentalBlockSize = r.ReadUInt64();
            _totalBlocks = r.ReadUInt64();
            _freeBlocks = r.ReadUInt64();
            _availableBlocks = r.ReadUInt64();
            _totalFileNodes = r.ReadUInt64();
            _freeFileNodes = r.ReadUInt64();
            _availableFileNodes = r.ReadUInt64();
            _fsid = r.ReadUInt64();
            f_flag = r.ReadUInt64();
            _maxNameLength = r.ReadUInt64();
        }

        /// <summary>
        /// Maps any value too large for its signed target to null instead of letting the cast wrap:
        /// a block size of 4096 stays 4096, while one above Int32.MaxValue becomes null.
        /// </summary>
        public override SftpFileSystemInfo ToFileSystemInfo()
        {
            long? totalBlocks = (_totalBlocks > Int64.MaxValue) ? null : (long?)_totalBlocks;
            int? blockSize = (_blockSize > Int32.MaxValue) ? null : (int?)_blockSize;
            long? freeBlocks = (_freeBlocks > Int64.MaxValue) ? null : (long?)_freeBlocks;
            long? availableBlocks = (_availableBlocks > Int64.MaxValue) ? null : (long?)_availableBlocks;
            long? fsid = (_fsid > Int64.MaxValue) ? null : (long?)_fsid;

            return new SftpFileSystemInfo(
                totalBlocks,
                blockSize,
                freeBlocks,
                availableBlocks,
                fsid,
                (f_flag & F_RDONLY) != 0);
        }

        public override string ToString()
        {
            return
                string.Format("SSH_FXP_EXTENDED_REPLY ({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11})",
                              _requestId, _blockSize, _fundamentalBlockSize, _totalBlocks, _freeBlocks, _availableBlocks,
                              _totalFileNodes, _freeFileNodes, _availableFileNodes, _fsid, f_flag, _maxNameLength);
        }
    }

    /// <summary>
    /// Parses the space-available reply requested by SftpExtendedFileSystemSpaceAvailable: four
    /// 64-bit byte counts followed by a 32-bit allocation unit size.
    /// </summary>
    internal class SftpQuotaResult : SftpExtendedReply
    {
        private ulong _unusedBytesAvailableToUser;
        private uint _bytesPerAllocationUnit;
        private ulong _bytesOnDevice;
        private ulong _unusedBytesOnDevice;

        private uint _requestId;
        private ulong _bytesAvailableToUser;

        public SftpQuotaResult(byte[] buffer, int position, int size, Encoding encoding)
            : base(SftpPacketType.SSH_FXP_EXTENDED_REPLY)
        {
            Ssh2DataReader r = new Ssh2DataReader(buffer, position, size, encoding);

            if (r.ReadByte() != (byte)SftpPacketType.SSH_FXP_EXTENDED_REPLY)
            {
                throw new InvalidOperationException("Invalid message.");
            }

            _requestId = r.ReadUInt32();
            _bytesOnDevice = r.ReadUInt64();
            _unusedBytesOnDevice = r.ReadUInt64();
            _bytesAvailableToUser = r.ReadUInt64();
            _unusedBytesAvailableToUser = r.ReadUInt64();
            _bytesPerAllocationUnit = r.ReadUInt32();
        }

        /// <summary>
        /// Treats a zero field as unknown and maps it to null, so a server reporting 0 unused bytes
        /// produces null rather than 0.
        /// </summary>
        public override SftpFileSystemInfo ToFileSystemInfo()
        {
            long? bytesOnDevice = (_bytesOnDevice > 0) ? (long?)_bytesOnDevice : null;

            long? unusedBytesOnDevice = (_unusedBytesOnDevice > 0) ? (long?)_unusedBytesOnDevice : null;

            long? unusedBytesAvailableToUser = (_unusedBytesAvailableToUser > 0)
                                                   ? (long?)_unusedBytesAvailableToUser
                                                   : null;

            int? bytesPerAllocationUnit = (_bytesPerAllocationUnit > 0) ? (int?)_bytesPerAllocationUnit : null;

            // The values go by position into the four-argument SftpFileSystemInfo constructor, so
            // their order here must match its parameter order.
            return new SftpFileSystemInfo(bytesOnDevice, unusedBytesOnDevice, unusedBytesAvailableToUser,
                                          bytesPerAllocationUnit);
        }

        public override string ToString()
        {
            return
                string.Format("SSH_FXP_EXTENDED_REPLY ({0}, {1}, {2}, {3}, {4})",
                              _requestId, _bytesOnDevice, _unusedBytesOnDevice, _bytesAvailableToUser,
                              _unusedBytesAvailableToUser);
        }
    }

    /// <summary>
    /// Asks for the next batch of entries from a directory handle opened through SftpOpenDir;
    /// entries come back in an SSH_FXP_NAME reply parsed by SftpName.
    /// </summary>
    internal class SftpReadDir : SftpPacket
    {
        private readonly byte[] _handle;

        private readonly uint _requestId;

        public SftpReadDir(uint id, byte[] handle)
            : base(SftpPacketType.SSH_FXP_READDIR)
        {
            _requestId = id;
            _handle = handle;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_READDIR Id: {0}, Handle: 0x{1}", _requestId, HexToString(_handle));
        }

        public override void Write(Ssh2DataWriter writer)
        {
            Write(writer, (byte)SftpPacketType.SSH_FXP_READDIR);
            Write(writer, _requestId);
            Write(writer, _handle, false);
        }
    }

    /// <summary>
    /// Asks the server for the target of the symbolic link at the given path.
    /// </summary>
    internal class SftpReadLink : SftpPacket
    {
        private string _path;
        private uint _requestId;

        public SftpReadLink(uint id, string path)
            : base(SftpPacketType.SSH_FXP_READLINK)
        {
            _requestId = id;
            _path = path;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_READLINK Id: {0}, Path: '{1}'", _requestId, _path);
        }

        public override void Write(Ssh2DataWriter writer)
        {
            Write(writer, (byte)SftpPacketType.SSH_FXP_READLINK);
            Write(writer, _requestId);
            Write(writer, _path);
        }
    }

    /// <summary>
    /// Asks the server to canonicalize a path, for example to turn a relative path into an absolute
    /// one.
    /// </summary>
    internal class SftpRealPath : SftpPacket
    {
        private string _path;
        private uint _requestId;

        public SftpRealPath(uint id, string path)
            : base(SftpPacketType.SSH_FXP_REALPATH)
        {
            _requestId = id;
            _path = path;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_REALPATH Id: {0}, Path: '{1}'", _requestId, _path);
        }

        public override void Write(Ssh2DataWriter writer)
        {
            Write(writer, (byte)SftpPacketType.SSH_FXP_REALPATH);
            Write(writer, _requestId);
            Write(writer, _path);
        }
    }

    /// <summary>
    /// Removes a file by path; directories go through SftpRMDir instead.
    /// </summary>
    internal class SftpRemove : SftpPacket
    {
        private string _filename;
        private uint _requestId;

        public SftpRemove(uint id, string filename)
            : base(SftpPacketType.SSH_FXP_REMOVE)
        {
            _requestId = id;
            _filename = filename;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_REMOVE Id: {0}, Path: '{1}'", _requestId, _filename);
        }

        public override void Write(Ssh2DataWriter writer)
        {
            Write(writer, (byte)SftpPacketType.SSH_FXP_REMOVE);
            Write(writer, _requestId);
            Write(writer, _filename);
        }
    }

    /// <summary>
    /// Core rename request with the old path first and the new path second; SftpPosixRename sends
    /// the same pair through an extension.
    /// </summary>
    internal class SftpRename : SftpPacket
    {
        private string _newname;
        private string _oldname;
        private uint _requestId;

        public SftpRename(uint id, string oldname, string newname)
            : base(SftpPacketType.SSH_FXP_RENAME)
        {
            _requestId = id;
            _oldname = oldname;
            _newname = newname;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_RENAME Id: {0}, Old Path: '{1}', New Path: '{2}'", _requestId, _oldname,
                                 _newname);
        }

        public override void Write(Ssh2DataWriter writer)
        {
            Write(writer, (byte)SftpPacketType.SSH_FXP_RENAME);
            Write(writer, _requestId);
            Write(writer, _oldname);
            Write(writer, _newname);
        }
    }

    /// <summary>
    /// Removes a directory by path.
    /// </summary>
    internal class SftpRMDir : SftpPacket
    {
        private string _path;
        private uint _requestId;

        public SftpRMDir(uint id, string path)
            : base(SftpPacketType.SSH_FXP_RMDIR)
        {
            _requestId = id;
            _path = path;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_RMDIR Id: {0}, Path: '{1}'", _requestId, _path);
        }

        public override void Write(Ssh2DataWriter writer)
        {
            Write(writer, (byte)SftpPacketType.SSH_FXP_RMDIR);
            Write(writer, _requestId);
            Write(writer, _path);
        }
    }

    /// <summary>
    /// Sets attributes by path; the attribute block follows the path, encoded for the given
    /// protocol version.
    /// </summary>
    internal class SftpSetAttributes : SftpPacket
    {
        private SftpFileAttributes _attributes;
        private string _path;
        private uint _requestId;
        private SftpProtocolVersion _version;

        public SftpSetAttributes(uint id, string path, SftpFileAttributes attributes, SftpProtocolVersion version)
            : base(SftpPacketType.SSH_FXP_SETSTAT)
        {
            _version = version;
            _requestId = id;
            _path = path;
            _attributes = attributes;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_SETSTAT Id: {0}, Path: '{1}'", _requestId, _path);
        }

        public override void Write(Ssh2DataWriter writer)
        {
            Write(writer, (byte)SftpPacketType.SSH_FXP_SETSTAT);
            Write(writer, _requestId);
            Write(writer, _path);
            _attributes.Write(writer, _version);
        }
    }

    /// <summary>
    /// Requests attributes by path, following symbolic links with SSH_FXP_STAT or describing the
    /// link itself with SSH_FXP_LSTAT.
    /// </summary>
    internal class SftpStat : SftpPacket
    {
        private SftpAttributeFlags _attributeMask;
        private readonly bool _followLinks;
        private string _path;
        private uint _requestId;
        private int _version;

        /// <summary>
        /// followLinks chooses the packet type passed to the base class and is also kept, because
        /// Write and ToString make the same choice again from it.
        /// </summary>
        public SftpStat(uint id, string path, bool followLinks, SftpAttributeFlags attributeMask, int version)
            : base(followLinks ? SftpPacketType.SSH_FXP_STAT : SftpPacketType.SSH_FXP_LSTAT)
        {
            _version = version;
            _requestId = id;
            _path = path;
            _followLinks = followLinks;
            _attributeMask = attributeMask;
        }

        public override string ToString()
        {
            return string.Format(
                _followLinks
                    ? "SSH_FXP_STAT Id: {0}, Path: '{1}'"
                    : "SSH_FXP_LSTAT Id: {0}, Path: '{1}'",
                _requestId, _path);
        }

        public override void Write(Ssh2DataWriter writer)
        {
            if (_followLinks)
            {
                Write(writer, (byte)SftpPacketType.SSH_FXP_STAT);
            }
            else
            {
                Write(writer, (byte)SftpPacketType.SSH_FXP_LSTAT);
            }
            Write(writer, _requestId);
            Write(writer, _path);
            // As in SftpFStat, the attribute mask is only written for versions above 3.
            if (_version > 3)
            {
                Write(writer, (UInt32)_attributeMask);
            }
        }
    }

    /// <summary>
    /// Parses an SSH_FXP_STATUS reply, which carries the result code for a request.
    /// </summary>
    internal class SftpStatus : SftpPacket
    {
        private readonly UInt32 _code;

        private readonly string _message;

        private readonly uint _requestId;

        public SftpStatus(byte[] buffer, int position, int size, Encoding encoding)
            : base(SftpPacketType.SSH_FXP_STATUS)
        {
            Ssh2DataReader r = new Ssh2DataReader(buffer, position, size, encoding);

            if (r.ReadByte() != (byte)SftpPacketType.SSH_FXP_STATUS)
            {
                throw new InvalidOperationException("Invalid message.");
            }

            _requestId = r.ReadUInt32();
            _code = r.ReadUInt32();

            // The message is optional here; when no bytes follow the code, Message is the empty
            // string, so it is never null.
            if (r.Remaining > 0)
            {
                _message = r.ReadString();
            }
            else
            {
                _message = string.Empty;
            }
        }

        public UInt32 Code
        { get { return _code; } }

        public string Message
        { get { return _message; } }

        public uint RequestId
        { get { return _requestId; } }

        public override string ToString()
        {
            return string.Format("SSH_FXP_STATUS Id: {0}, Code: {1}, Message: '{2}'", _requestId, _code, _message);
        }
    }
}
