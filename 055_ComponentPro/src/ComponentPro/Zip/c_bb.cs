using System.IO;

namespace ComponentPro.Zip
{
        /// <summary>
        /// ZIP end header
        /// </summary>
        internal struct c_bb
        {
            /// <summary>
            /// Header signature.
            /// </summary>
            uint Signature;
            /// <summary>
            /// Number of this disk.
            /// </summary>
            ushort DiskNumber;
            /// <summary>
            /// Number of the disk with the start of the central directory.
            /// </summary>
            ushort StartDiskNumber;
            /// <summary>
            /// Total number of entries in the central directory on this disk.
            /// </summary>
            ushort EntriesOnDisk;
            /// <summary>
            /// Total number of entries in	the central directory.
            /// </summary>
            ushort EntriesCentralDir;
            /// <summary>
            /// Size of the central directory.
            /// </summary>
            uint CentralDirSize;
            /// <summary>
            /// Offset of start of central directory with respect to the starting disk number.
            /// </summary>
            uint OffsetStartDir;
            /// <summary>
            /// Zip file comment length.
            /// </summary>
            ushort CommentLength;

            /// <summary>
            /// Gets the signature.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public uint get_Signature()
            {
                return Signature;
            }

            /// <summary>
            /// Sets the signature.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public void set_Signature(uint value)
            {
                Signature = value;
            }

            /// <summary>
            /// Gets the disk number.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public ushort get_DiskNumber()
            {
                return DiskNumber;
            }

            /// <summary>
            /// Sets the disk number.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public void set_DiskNumber(ushort value)
            {
                DiskNumber = value;
            }

            /// <summary>
            /// Gets the start disk number.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public ushort get_StartDiskNumber()
            {
                return StartDiskNumber;
            }

            /// <summary>
            /// Sets the start disk number.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public void set_StartDiskNumber(ushort value)
            {
                StartDiskNumber = value;
            }

            /// <summary>
            /// Gets the entries on disk.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public ushort get_EntriesOnDisk()
            {
                return EntriesOnDisk;
            }

            /// <summary>
            /// Sets the entries on disk.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public void set_EntriesOnDisk(ushort value)
            {
                EntriesOnDisk = value;
            }

            /// <summary>
            /// Gets the entries central dir.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public ushort get_EntriesCentralDir()
            {
                return EntriesCentralDir;
            }

            /// <summary>
            /// Sets the entries central dir.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public void set_EntriesCentralDir(ushort value)
            {
                EntriesCentralDir = value;
            }

            /// <summary>
            /// Gets the size of the central dir.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public uint get_CentralDirSize()
            {
                return CentralDirSize;
            }

            /// <summary>
            /// Sets the size of the central dir.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public void set_CentralDirSize(uint value)
            {
                CentralDirSize = value;
            }

            /// <summary>
            /// Gets the offset start dir.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public uint get_OffsetStartDir()
            {
                return OffsetStartDir;
            }

            /// <summary>
            /// Sets the offset start dir.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public void set_OffsetStartDir(uint value)
            {
                OffsetStartDir = value;
            }

            /// <summary>
            /// Gets the length of the comment.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public ushort get_CommentLength()
            {
                return CommentLength;
            }

            /// <summary>
            /// Sets the length of the comment.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public void set_CommentLength(ushort value)
            {
                CommentLength = value;
            }

            /// <summary>
            /// Resets this instance.
            /// </summary>
            public void Reset()
            {
                // As a struct it is copied on assignment, so Reset or a setter on a copy does not
                // change the original.
                Signature = 0;
                DiskNumber = 0;
                StartDiskNumber = 0;
                EntriesOnDisk = 0;
                EntriesCentralDir = 0;
                CentralDirSize = 0;
                OffsetStartDir = 0;
                CommentLength = 0;
            }

            /// <summary>
            /// Length of Zip end header (22)
            /// <returns></returns>
            /// </summary>
            public static int GetLength()
            {
                // 4 (signature) + 4 × 2 (disk numbers and counts) + 4 (size) + 4 (offset) + 2
                // (comment length) = 22. The archive comment follows the record and is not part of
                // it; CommentLength gives its byte count.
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
                bw.Write(Signature);
                bw.Write(DiskNumber);
                bw.Write(StartDiskNumber);
                // Entry counts fit in 16 bits (at most 65535), and size and offset fit in 32 bits
                // (at most 4294967295). Larger values need the 8-byte fields of c_ba.
                bw.Write(EntriesOnDisk);
                bw.Write(EntriesCentralDir);
                bw.Write(CentralDirSize);
                bw.Write(OffsetStartDir);
                bw.Write(CommentLength);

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

                Signature = br.ReadUInt32();
                DiskNumber = br.ReadUInt16();
                StartDiskNumber = br.ReadUInt16();
                EntriesOnDisk = br.ReadUInt16();
                EntriesCentralDir = br.ReadUInt16();
                CentralDirSize = br.ReadUInt32();
                OffsetStartDir = br.ReadUInt32();
                CommentLength = br.ReadUInt16();
            }
        }
}
