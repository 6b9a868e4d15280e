/*
 * Defines more SFTP packet classes in the same two forms. Requests store their arguments and
 * serialize them in Write after the type byte and request id. Replies parse a buffer in their
 * constructor after checking the type byte. Two requests travel inside SSH_FXP_EXTENDED under an
 * extension name and pair themselves with their reply parsers through CreateReply and
 * SftpPacketType. SftpHandle supplies the opaque handles that read, close and directory requests
 * send back, and SftpName turns a listing or path reply into SftpFileInfo items.
 */
using System;
using System.Text;

namespace ComponentPro.Net
{
    internal class SftpExtendedFileSystemStat : SftpExtended
    {
        public const string FileSystemsStats = "statvfs@openssh.com";

        private uint _requestId;
        private string _targetPath;

        public SftpExtendedFileSystemStat(uint requestId, string targetPath)
            : base(ComponentPro.Net.SftpPacketType.SSH_FXP_EXTENDED)
        {
            _requestId = requestId;
            _targetPath = targetPath;
        }

        /// <summary>
        /// CreateReply and SftpPacketType name the same class and must change together.
        /// </summary>
        public override SftpPacket CreateReply(byte[] buffer, int position, int size, Encoding encoding)
        {
            return new SftpFileSystemStatResult(buffer, position, size, encoding);
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_EXTENDED ({0}, '{1}', '{2}')", _requestId, FileSystemsStats, _targetPath);
        }

        public override void Write(Ssh2DataWriter writer)
        {
            Write(writer, (byte)ComponentPro.Net.SftpPacketType.SSH_FXP_EXTENDED);
            Write(writer, _requestId);
            Write(writer, FileSystemsStats);
            Write(writer, _targetPath);
        }

        public override Type SftpPacketType
        {
            get
            {
                return typeof(SftpFileSystemStatResult);
            }
        }
    }

    /// <summary>
    /// Request for the space-available extension on a path; its reply is parsed by SftpQuotaResult.
    /// </summary>
    internal class SftpExtendedFileSystemSpaceAvailable : SftpExtended
    {
        private const string FileSystemsSpaceAvailable = "space-available";

        private uint _requestId;
        private string _targetPath;

        public SftpExtendedFileSystemSpaceAvailable(uint requestId, string targetPath)
            : base(ComponentPro.Net.SftpPacketType.SSH_FXP_EXTENDED)
        {
            _requestId = requestId;
            _targetPath = targetPath;
        }

        public override SftpPacket CreateReply(byte[] buffer, int position, int size, Encoding encoding)
        {
            return new SftpQuotaResult(buffer, position, size, encoding);
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_EXTENDED ({0}, '{1}', '{2}')", _requestId, FileSystemsSpaceAvailable, _targetPath);
        }

        public override void Write(Ssh2DataWriter writer)
        {
            Write(writer, (byte)ComponentPro.Net.SftpPacketType.SSH_FXP_EXTENDED);
            Write(writer, _requestId);
            Write(writer, FileSystemsSpaceAvailable);
            Write(writer, _targetPath);
        }

        public override Type SftpPacketType
        {
            get
            {
                return typeof(SftpQuotaResult);
            }
        }
    }

    /// <summary>
    /// Parses an SSH_FXP_HANDLE reply to an open or open-directory request. The handle bytes are
    /// opaque and are sent back unchanged by SftpRead, SftpReadDir, SftpClose and the handle-based
    /// attribute requests.
    /// </summary>
    internal class SftpHandle : SftpPacket
    {
        private byte[] _handle;

        private uint _requestId;

        public SftpHandle(byte[] buffer, int position, int size, Encoding encoding)
            : base(SftpPacketType.SSH_FXP_HANDLE)
        {
            Ssh2DataReader r = new Ssh2DataReader(buffer, position, size, encoding);

            if (r.ReadByte() != (byte)SftpPacketType.SSH_FXP_HANDLE)
            {
                throw new InvalidOperationException("Invalid message.");
            }

            _requestId = r.ReadUInt32();
            _handle = r.ReadBytes();
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_HANDLE Id: {0}, Handle: 0x{1}", _requestId, HexToString(_handle));
        }

        public byte[] Handle
        { get { return _handle; } }

        public uint RequestId
        { get { return _requestId; } }
    }

    /// <summary>
    /// First packet of a session, announcing the protocol version the client wants; unlike the
    /// other requests it carries no request id.
    /// </summary>
    internal class SftpInit : SftpPacket
    {
        private readonly uint _version;

        public SftpInit(int version)
            : base(SftpPacketType.SSH_FXP_INIT)
        {
            // Stored as uint so Write uses the 32-bit unsigned overload.
            _version = (uint)version;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_INIT Version: {0}", _version);
        }

        public override void Write(Ssh2DataWriter writer)
        {
            Write(writer, (byte)SftpPacketType.SSH_FXP_INIT);
            Write(writer, _version);
        }
    }

    /// <summary>
    /// Creates a directory by path; the attribute block is always a newly built SftpFileAttributes,
    /// so callers cannot pass attributes for the new directory.
    /// </summary>
    internal class SftpMakeDir : SftpPacket
    {
        private SftpFileAttributes _attributes;
        private string _path;
        private uint _requestId;
        private SftpProtocolVersion _version;

        public SftpMakeDir(uint id, string path, SftpProtocolVersion version)
            : base(SftpPacketType.SSH_FXP_MKDIR)
        {
            _version = version;
            _requestId = id;
            _path = path;
            _attributes = new SftpFileAttributes();
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_MKDIR Id: {0}, Path: '{1}'", _requestId, _path);
        }

        public override void Write(Ssh2DataWriter writer)
        {
            Write(writer, (byte)SftpPacketType.SSH_FXP_MKDIR);
            Write(writer, _requestId);
            Write(writer, _path);
            _attributes.Write(writer, _version);
        }
    }

    /// <summary>
    /// Parses an SSH_FXP_NAME reply, the answer to directory reads and path queries, into
    /// SftpFileInfo items.
    /// </summary>
    internal class SftpName : SftpPacket
    {
        private SftpFileInfo[] _items;
        private uint _reqId;

        public SftpName(Sftp sftp, string path, byte[] buffer, int position, int size, Encoding encoding, int version,
                        bool followLinks)
            : base(SftpPacketType.SSH_FXP_NAME)
        {
            Ssh2DataReader r = new Ssh2DataReader(buffer, position, size, encoding);

            if (r.ReadByte() != (byte)SftpPacketType.SSH_FXP_NAME)
            {
                throw new InvalidOperationException("Invalid message.");
            }

            _reqId = r.ReadUInt32();
            // Entry count as sent by the server; the loop below reads exactly that many entries
            // from the same reader.
            UInt32 count = r.ReadUInt32();

            var list = new System.Collections.ArrayList();

            // Comparing as long keeps the int counter and the uint count in one type; a count of 0
            // yields an empty array, and ToString then prints "0 items".
            for (int i = 0; i < (long)count; i++)
            {
                // Each SftpFileInfo reads its own entry from the shared reader, so it must consume
                // exactly one entry's bytes or every later item is misread; path, version and
                // followLinks are passed unchanged to every item.
                var item = new SftpFileInfo(sftp, path, r, version, followLinks);
                list.Add(item);
            }

            // Copies the list into a typed array for the Items property.
            _items = (SftpFileInfo[])list.ToArray(typeof(SftpFileInfo));
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_NAME Id: {0}, {1} item{2}", _reqId, _items.Length,
                                 _items.Length != 1 ? "s" : "");
        }

        public SftpFileInfo[] Items
        { get { return _items; } }

        public uint RequestId
        { get { return _reqId; } }
    }

    /// <summary>
    /// Opens or creates a file by path; the flags choose the access and creation mode, and an empty
    /// attribute block follows them.
    /// </summary>
    internal class SftpOpen : SftpPacket
    {
        private SftpFileAttributes _attributes;
        private string _filename;
        private uint _flags;
        private uint _requestId;
        private SftpProtocolVersion _version;

        public SftpOpen(uint id, string filename, SftpOpenFlags flags, SftpProtocolVersion version)
            : base(SftpPacketType.SSH_FXP_OPEN)
        {
            _version = version;
            _requestId = id;
            _filename = filename;
            // The enum is kept as its numeric value and written as a 32-bit unsigned field.
            _flags = (uint)flags;
            _attributes = new SftpFileAttributes();
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_OPEN Id: {0}, Path: '{1}', Flag: {2}", _requestId, _filename, _flags);
        }

        public override void Write(Ssh2DataWriter writer)
        {
            Write(writer, (byte)SftpPacketType.SSH_FXP_OPEN);
            Write(writer, _requestId);
            Write(writer, _filename);
            Write(writer, _flags);
            _attributes.Write(writer, _version);
        }
    }

    /// <summary>
    /// Opens a directory by path; the handle from the SSH_FXP_HANDLE reply is then passed to
    /// SftpReadDir.
    /// </summary>
    internal class SftpOpenDir : SftpPacket
    {
        private string _path;
        private uint _requestId;

        public SftpOpenDir(uint id, string path)
            : base(SftpPacketType.SSH_FXP_OPENDIR)
        {
            _requestId = id;
            _path = path;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_OPENDIR Id: {0}, Path: '{1}'", _requestId, _path);
        }

        public override void Write(Ssh2DataWriter writer)
        {
            Write(writer, (byte)SftpPacketType.SSH_FXP_OPENDIR);
            Write(writer, _requestId);
            Write(writer, _path);
        }
    }

    internal class SftpPosixRename : SftpPacket
    {
        private const string PosixRename = "posix-rename@openssh.com";

        private string _newName;
        private string _oldName;
        private uint _requestId;

        public SftpPosixRename(uint requestId, string oldName, string newName)
            : base(SftpPacketType.SSH_FXP_EXTENDED)
        {
            _requestId = requestId;
            _oldName = oldName;
            _newName = newName;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_EXTENDED Id:{0}, '{1}', Old Path: '{2}', New Path: '{3}'", _requestId,
                                 PosixRename, _oldName, _newName);
        }

        public override void Write(Ssh2DataWriter writer)
        {
            Write(writer, (byte)SftpPacketType.SSH_FXP_EXTENDED);
            Write(writer, _requestId);
            Write(writer, PosixRename);
            Write(writer, _oldName);
            Write(writer, _newName);
        }
    }

    /// <summary>
    /// Reads up to size bytes at a 64-bit offset from an open file handle; the bytes come back in a
    /// reply parsed by SftpData.
    /// </summary>
    internal class SftpRead : SftpPacket
    {
        private byte[] _handle;

        private uint _reqLength;

        private uint _requestId;

        private long _sOffset;

        public SftpRead(uint requestId, byte[] handle, long offset, int size)
            : base(SftpPacketType.SSH_FXP_READ)
        {
            _requestId = requestId;
            _handle = handle;
            _sOffset = offset;
            // Stored as uint to fill the 32-bit length field on the wire.
            _reqLength = (uint)size;
        }

        public override string ToString()
        {
            return string.Format("SSH_FXP_READ Id: {0}, Handle: 0x{1}, Offset: {2}, Len: {3}", _requestId, HexToString(_handle),
                                 _sOffset, _reqLength);
        }

        public override void Write(Ssh2DataWriter writer)
        {
            Write(writer, (byte)SftpPacketType.SSH_FXP_READ);
            Write(writer, _requestId);
            Write(writer, _handle, false);
            Write(writer, _sOffset);
            Write(writer, _reqLength);
        }
    }
}
