using System.IO;

namespace ComponentPro.Zip
{
        /// <summary>
        /// ZIP end header
        /// </summary>
        internal struct EndOfCentralDirectoryRecord
        {
            /// <summary>
            /// Header signature.
            /// </summary>
            uint f_Signature;
            /// <summary>
            /// Number of this disk.
            /// </summary>
            ushort f_DiskNumber;
            /// <summary>
            /// Number of the disk with the start of the central directory.
            /// </summary>
            ushort f_StartDiskNumber;
            /// <summary>
            /// Total number of entries in the central directory on this disk.
            /// </summary>
            ushort f_EntriesOnDisk;
            /// <summary>
            /// Total number of entries in	the central directory.
            /// </summary>
            ushort f_EntriesCentralDir;
            /// <summary>
            /// Size of the central directory.
            /// </summary>
            uint f_CentralDirSize;
            /// <summary>
            /// Offset of start of central directory with respect to the starting disk number.
            /// </summary>
            uint f_OffsetStartDir;
            /// <summary>
            /// Zip file comment length.
            /// </summary>
            ushort f_CommentLength;

            /// <summary>
            /// Gets the signature.
            /// </summary>
            public uint Signature
        {
            get {
                return f_Signature;
            }
            set {
                f_Signature = value;
            }
        }

            /// <summary>
            /// Sets the signature.
            /// </summary>
            

            /// <summary>
            /// Gets the disk number.
            /// </summary>
            public ushort DiskNumber
        {
            get {
                return f_DiskNumber;
            }
            set {
                f_DiskNumber = value;
            }
        }

            /// <summary>
            /// Sets the disk number.
            /// </summary>
            

            /// <summary>
            /// Gets the start disk number.
            /// </summary>
            public ushort StartDiskNumber
        {
            get {
                return f_StartDiskNumber;
            }
            set {
                f_StartDiskNumber = value;
            }
        }

            /// <summary>
            /// Sets the start disk number.
            /// </summary>
            

            /// <summary>
            /// Gets the entries on disk.
            /// </summary>
            public ushort EntriesOnDisk
        {
            get {
                return f_EntriesOnDisk;
            }
            set {
                f_EntriesOnDisk = value;
            }
        }

            /// <summary>
            /// Sets the entries on disk.
            /// </summary>
            

            /// <summary>
            /// Gets the entries central dir.
            /// </summary>
            public ushort EntriesCentralDir
        {
            get {
                return f_EntriesCentralDir;
            }
            set {
                f_EntriesCentralDir = value;
            }
        }

            /// <summary>
            /// Sets the entries central dir.
            /// </summary>
            

            /// <summary>
            /// Gets the size of the central dir.
            /// </summary>
            public uint CentralDirSize
        {
            get {
                return f_CentralDirSize;
            }
            set {
                f_CentralDirSize = value;
            }
        }

            /// <summary>
            /// Sets the size of the central dir.
            /// </summary>
            

            /// <summary>
            /// Gets the offset start dir.
            /// </summary>
            public uint OffsetStartDir
        {
            get {
                return f_OffsetStartDir;
            }
            set {
                f_OffsetStartDir = value;
            }
        }

            /// <summary>
            /// Sets the offset start dir.
            /// </summary>
            

            /// <summary>
            /// Gets the length of the comment.
            /// </summary>
            public ushort CommentLength
        {
            get {
                return f_CommentLength;
            }
            set {
                f_CommentLength = value;
            }
        }

            /// <summary>
            /// Sets the length of the comment.
            /// </summary>
            

            /// <summary>
            /// Resets this instance.
            /// </summary>
            public void Reset()
            {
                // As a struct it is copied on assignment, so Reset or a setter on a copy does not
                // change the original.
                f_Signature = 0;
                f_DiskNumber = 0;
                f_StartDiskNumber = 0;
                f_EntriesOnDisk = 0;
                f_EntriesCentralDir = 0;
                f_CentralDirSize = 0;
                f_OffsetStartDir = 0;
                f_CommentLength = 0;
            }

            /// <summary>
            /// Length of Zip end header (22)
            /// <returns></returns>
            /// </summary>
            public static int GetLength()
            {
                // 4 (signature) + 4 × 2 (disk numbers and counts) + 4 (size) + 4 (offset) + 2
                // (comment length) = 22. The archive comment follows the record and is not part of
                // it; f_CommentLength gives its byte count.
                return 22;
            }

            /// <summary>
            /// End header to a byte array
            /// <returns></returns>
            /// </summary>
            public byte[] ToByteArray()
            {
                byte[] buffer = new byte[GetLength()];
                MemoryStream ms = new MemoryStream(buffer);
                BinaryWriter bw = new BinaryWriter(ms);

                // Written little-endian in the same order Read uses. The signature is written as
                // stored.
                bw.Write(f_Signature);
                bw.Write(f_DiskNumber);
                bw.Write(f_StartDiskNumber);
                // Entry counts fit in 16 bits (at most 65535), and size and offset fit in 32 bits
                // (at most 4294967295). Larger values need the 8-byte fields of Zip64EndOfCentralDirectoryRecord.
                bw.Write(f_EntriesOnDisk);
                bw.Write(f_EntriesCentralDir);
                bw.Write(f_CentralDirSize);
                bw.Write(f_OffsetStartDir);
                bw.Write(f_CommentLength);

                return buffer;
            }

            /// <summary>
            /// End header from a byte array
            /// </summary>
            /// <param name="buffer">The buffer.</param>
            /// <param name="index">The index.</param>
        public void Read(byte[] buffer, uint index)
            {
                MemoryStream ms = new MemoryStream(buffer);
                // Needs 22 bytes from index, or BinaryReader throws EndOfStreamException. The
                // signature is not checked here.
                ms.Position = index;
                BinaryReader br = new BinaryReader(ms);

                f_Signature = br.ReadUInt32();
                f_DiskNumber = br.ReadUInt16();
                f_StartDiskNumber = br.ReadUInt16();
                f_EntriesOnDisk = br.ReadUInt16();
                f_EntriesCentralDir = br.ReadUInt16();
                f_CentralDirSize = br.ReadUInt32();
                f_OffsetStartDir = br.ReadUInt32();
                f_CommentLength = br.ReadUInt16();
            }
        }
}
