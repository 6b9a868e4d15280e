using System.IO;

namespace ComponentPro.Compression
{
    internal class ArchiveHeaderConstants
    {
        /// <summary>
        /// Update states of an archive item.
        /// </summary>
        public const int UpdateStateUnchanged = 0,
            UpdateStateAdded = 1,
            UpdateStateUpdated = 2,
            UpdateStateRenamed = 3,
            UpdateStateDeleted = 4;

        /// <summary>
        /// The default / max / min buffer size for compress
        /// </summary>
        public const int DefaultBufferSize = 1048576,// 2^20
            MaxBufferSize = 1572864,
            MinBufferSize = 524288;// 2^19

        /// <summary>
        /// GZIP header values.
        /// </summary>
        public const byte GZIP_CM = 8,
                    GZIP_RES1 = 4,
                    GZIP_RES2 = 0x1F,
                    GZIP_RES3 = 0x8B;

        private static ArchiveHeaderConstants uniqueInstance;

        private ArchiveHeaderConstants()
        {

        }

        /// <summary>
        /// The lazy creation is not synchronized, so two threads that call at once can each create
        /// an instance.
        /// </summary>
        public static ArchiveHeaderConstants GetInstance()
        {
            if (uniqueInstance == null)
            {
                uniqueInstance = new ArchiveHeaderConstants();
            }
            return uniqueInstance;
        }
    }
}

namespace ComponentPro.Compression
{
    internal class GZipFixedHeader
    {
        public byte Reserved2;
        public byte Reserved3;

        public byte MethodId;

        public byte ExtraMark;

        public uint ModificationTime;

        public byte Reserved1;

        public byte OS;



        #region -----Public Methods-----

        /// <summary>
        /// Reads the fixed part of the header of the archive.
        /// </summary>
        /// <param name="buffer">The bytes.</param>
        public void ReadFromByteArray(byte[] buffer)
        {
            MemoryStream stream = new MemoryStream(buffer);
            BinaryReader reader = new BinaryReader(stream);

            this.Reserved2 = reader.ReadByte();
            this.Reserved3 = reader.ReadByte();
            this.MethodId = reader.ReadByte();

            this.ExtraMark = reader.ReadByte();

            this.ModificationTime = reader.ReadUInt32();

            this.Reserved1 = reader.ReadByte();
            this.OS = reader.ReadByte();
        }

        /// <summary>
        /// Gets the size of the fixed part of the header.
        /// </summary>
        public static int GetSize()
        {
            // Two ID bytes, method, flags, a 4-byte time, and two more bytes make 10.
            return 10;
        }

        #endregion -----Public Methods-----
    }
}
