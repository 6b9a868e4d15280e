/*
 * SFTP protocol packets: SftpAttrs and SftpData parse server replies from a byte range with a
 * ByteBuffer and reject any whose leading type byte is wrong, while SftpClose, SftpCreateSymlink,
 * SftpFileSetStat and SftpCheckFileName serialize requests by writing their fields, in order,
 * through the base Compose overloads into a PacketBuilder. SftpRequest adds a Decompose factory
 * and an SftpPacketType property, so a caller holding a request can turn the raw reply bytes into
 * the reply object it expects.
 */
using System;
using System.Text;
using ComponentPro.IO;

namespace ComponentPro.Net
{
    /// <summary>
    /// Reply carrying file attributes: type byte 105, then the request id, then an attribute block.
    /// </summary>
    internal class SftpAttrs : SftpPacket
    {
        private SftpFileAttributes fattr;
        private uint id;

        public SftpAttrs(byte[] bytes, int offset, int length, Encoding enc, int sftpVersion)
            : base((byte)105)
        {
            ByteBuffer buf = new ByteBuffer(bytes, offset, length, enc);
            // The type byte has to be read first, because the buffer is read in order and the
            // check below depends on it.
            byte type = buf.ReadByte();

            // Throwing here stops a reply of another kind from being parsed as attributes.
            if (type != 105)
                throw new InvalidOperationException("Invalid message.");

            this.id = buf.ReadUInt32();
            // The rest of the buffer is handed to SftpFileAttributes together with the negotiated
            // protocol version, since SFTP attribute encoding differs between protocol versions.
            fattr = new SftpFileAttributes(buf, sftpVersion);
        }

        public override string ToString()
        {
            return String.Format("SSH_FXP_ATTRS Id: {0}", id);
        }

        public uint RequestId
        {
            get
            {
                return id;
            }
        }

        public SftpFileAttributes Attributes
        {
            get
            {
                return this.fattr;
            }
        }
    }

    /// <summary>
    /// The base constructor stores the type code in PacketType. Subclasses pair Decompose with
    /// SftpPacketType so that the type reported matches the object Decompose builds.
    /// </summary>
    internal abstract class SftpRequest : SftpPacket
    {
        public abstract SftpPacket Decompose(byte[] bytes, int offset, int length, Encoding encoding);
        public abstract Type SftpPacketType { get; }

        protected SftpRequest(byte type)
        {
            PacketType = type;
        }
    }

    /// <summary>
    /// The "check-file-name" extended request, sent with packet type 200.
    /// </summary>
    internal class SftpCheckFileName : SftpRequest
    {
        public const string ExtensionName = "check-file-name";
        private string filename;
        private long blockSize;
        private uint id;
        /// <summary>
        /// Sent on the wire as an unsigned 32-bit value, so a negative number is reinterpreted; for
        /// example, -1 goes out as 4294967295.
        /// </summary>
        private int blockNumber;
        private long startOffset;
        private string sshHandle;

        public SftpCheckFileName(uint id, string sshHandle, string filename,
            long startOffset, long blockSize, int blockNumber)
            : base(200)
        {
            this.id = id;
            this.sshHandle = sshHandle;
            this.filename = filename;
            this.startOffset = startOffset;
            this.blockSize = blockSize;
            this.blockNumber = blockNumber;
        }

        /// <summary>
        /// Returns an SftpExtendedReply whatever the bytes contain; that reply's own parsing
        /// decides whether they are valid.
        /// </summary>
        public override SftpPacket Decompose(byte[] bytes, int offset, int length, Encoding encoding)
        {
            return new SftpExtendedReply(bytes, offset, length, encoding);
        }

        public override string ToString()
        {
            return String.Format("SSH_FXP_EXTENDED ({0}, '{1}', '{2}', '{3}', '{4}', '{5}', '{6}')",
                id, ExtensionName, sshHandle, filename, startOffset, blockSize, blockNumber);
        }

        /// <summary>
        /// The fields are written in wire order: type, id, extension name, handle, file name,
        /// offset, block size, block number. The block number is sent as 32 bits.
        /// </summary>
        public override void Compose(PacketBuilder buf)
        {
            Compose(buf, (byte)200);
            Compose(buf, id);
            Compose(buf, ExtensionName);
            Compose(buf, sshHandle);
            Compose(buf, filename);
            Compose(buf, startOffset);
            Compose(buf, blockSize);
            Compose(buf, (uint)blockNumber);
        }

        public override Type SftpPacketType
        {
            get
            {
                return typeof(SftpExtendedReply);
            }
        }
    }

    /// <summary>
    /// Close request, type 4: the request id followed by the handle bytes the server returned when
    /// the file was opened.
    /// </summary>
    internal class SftpClose : SftpPacket
    {
        private byte[] handle;
        private uint id;

        public SftpClose(uint id, byte[] handle)
            : base((byte)4)
        {
            this.id = id;
            this.handle = handle;
        }

        public override string ToString()
        {
            return String.Format("SSH_FXP_CLOSE Id: {0}, Handle: 0x{1}", id, SftpPacket.ToHex(this.handle));
        }

        public override void Compose(PacketBuilder buf)
        {
            Compose(buf, (byte)4);
            Compose(buf, id);
            Compose(buf, handle, false);
        }
    }

    internal class SftpCreateSymlink : SftpPacket
    {
        private string linkpath;
        private uint id;
        private string targetpath;

        /// <summary>
        /// When reverseOrder is true the two paths are swapped, so new SftpCreateSymlink(1, "a",
        /// "b", true) sends "b" first and "a" second.
        /// </summary>
        public SftpCreateSymlink(uint id, string linkpath, string targetpath, bool reverseOrder)
            : base((byte)20)
        {
            this.id = id;

            if (reverseOrder)
            {
                this.targetpath = linkpath;
                this.linkpath = targetpath;
            }
            else
            {
                this.linkpath = linkpath;
                this.targetpath = targetpath;
            }
        }

        public override string ToString()
        {
            return String.Format("SSH_FXP_SYMLINK ({0}, '{1}', '{2}')", id, this.linkpath, this.targetpath);
        }

        public override void Compose(PacketBuilder buf)
        {
            Compose(buf, (byte)20);
            Compose(buf, id);
            // Wire order is always the linkpath field followed by the targetpath field, after any
            // swap done in the constructor.
            Compose(buf, linkpath);
            Compose(buf, targetpath);
        }
    }

    /// <summary>
    /// Data packet, type 103, which has two uses: one constructor records only an id and a length,
    /// and the other parses a reply.
    /// </summary>
    internal class SftpData : SftpPacket
    {
        private byte[] fdata;
        private int flength;
        private uint id;

        /// <summary>
        /// Data stays null with this constructor; only Length carries a value.
        /// </summary>
        public SftpData(uint id, int length)
            : base((byte)103)
        {
            this.id = id;
            this.flength = length;
        }

        public SftpData(byte[] bytes, int offset, int length, Encoding enc)
        {
            ByteBuffer buf = new ByteBuffer(bytes, offset, length, enc);
            byte type = buf.ReadByte();

            if (type != 103)
                throw new InvalidOperationException("Invalid message.");

            this.id = buf.ReadUInt32();
            this.fdata = buf.ReadBinary();
            // Length is taken from the bytes actually received, so for parsed packets it always
            // equals Data.Length.
            this.flength = fdata.Length;
        }

        public override string ToString()
        {
            // Chooses the plural: a length of 1 prints "byte" and any other length prints "bytes".
            return String.Format("SSH_FXP_DATA Id:{0}, Len: {1} byte{2})", id, flength,
                    flength == 1 ? "" : "s");
        }

        public uint RequestId
        {
            get
            {
                return id;
            }
        }

        public int Length
        {
            get
            {
                return flength;
            }
        }

        public byte[] Data
        {
            get
            {
                return this.fdata;
            }
        }
    }

    /// <summary>
    /// FSETSTAT request, type 10: sets attributes on an open handle rather than on a path.
    /// </summary>
    internal class SftpFileSetStat : SftpPacket
    {
        private SftpFileAttributes fattr;
        private byte[] handle;
        private uint id;
        /// <summary>
        /// Kept only so it can be passed to SftpFileAttributes.Compose when the attributes are
        /// written.
        /// </summary>
        private SftpClient client;

        public SftpFileSetStat(uint id, byte[] handle, SftpFileAttributes attr, SftpClient client)
            : base((byte)10)
        {
            this.client = client;
            this.id = id;
            this.handle = handle;
            this.fattr = attr;
        }

        public override string ToString()
        {
            return String.Format("SSH_FXP_FSETSTAT Id: {0}, Handle: 0x{1}", id, SftpPacket.ToHex(this.handle));
        }

        public override void Compose(PacketBuilder buf)
        {
            Compose(buf, (byte)10);
            Compose(buf, id);
            Compose(buf, handle, false);
            // The attribute block comes last, after the type, id and handle; the attributes object
            // serializes itself using the client.
            fattr.Compose(buf, client);
        }
    }
}
