using System;
using System.IO;

namespace ComponentPro.Zip
{
        /// <summary>
        /// ZIP64 end header
        /// </summary>
        internal struct c_ba
        { /// <summary>
          /// File header identifier (0x06064b50)
          /// </summary>
            uint Signature;
            /// <summary>
            /// Size of zip64 end of central directory record 
            /// </summary>
            long CentralDirEndSize;

            /// <summary>
            /// Version made by
            /// </summary>
            ushort VersionMadeBy;
            /// <summary>
            /// Version needed to extract
            /// </summary>
            ushort VersionNeededToExtract;
            /// <summary>
            /// Number of this disk 
            /// </summary>
            uint DiskNumber;
            /// <summary>
            /// Number of the disk with the start of the central directory 
            /// </summary>
            uint StartDiskNumber;

            /// <summary>
            /// Total number of entries in the central dir on this disk 
            /// </summary>
            long EntriesOnDisk;
            /// <summary>
            /// Total number of entries in the central dir 
            /// </summary>
            long EntriesCentralDir;
            /// <summary>
            /// Size of the central directory 
            /// </summary>
            long CentralDirSize;
            /// <summary>
            /// Offset of start of central directory with respect to the starting disk number 
            /// </summary>
            long OffsetStartDir;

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
            /// Gets the size of the central dir end.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public long get_CentralDirEndSize()
            {
                return CentralDirEndSize;
            }

            /// <summary>
            /// Sets the size of the central dir end.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public void set_CentralDirEndSize(long value)
            {
                CentralDirEndSize = value;
            }

            /// <summary>
            /// Gets the version made by.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public ushort get_VersionMadeBy()
            {
                return VersionMadeBy;
            }

            /// <summary>
            /// Sets the version made by.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public void set_VersionMadeBy(ushort value)
            {
                VersionMadeBy = value;
            }

            /// <summary>
            /// Gets the version needed to extract.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public ushort get_VersionNeededToExtract()
            {
                return VersionNeededToExtract;
            }

            /// <summary>
            /// Sets the version needed to extract.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public void set_VersionNeededToExtract(ushort value)
            {
                VersionNeededToExtract = value;
            }

            /// <summary>
            /// Gets the disk number.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public uint get_DiskNumber()
            {
                return DiskNumber;
            }

            /// <summary>
            /// Sets the disk number.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public void set_DiskNumber(uint value)
            {
                DiskNumber = value;
            }

            /// <summary>
            /// Gets the start disk number.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public uint get_StartDiskNumber()
            {
                return StartDiskNumber;
            }

            /// <summary>
            /// Sets the start disk number.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public void set_StartDiskNumber(uint value)
            {
                StartDiskNumber = value;
            }

            /// <summary>
            /// Gets the entries on disk.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public long get_EntriesOnDisk()
            {
                return EntriesOnDisk;
            }

            /// <summary>
            /// Sets the entries on disk.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public void set_EntriesOnDisk(long value)
            {
                EntriesOnDisk = value;
            }

            /// <summary>
            /// Gets the entries central dir.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public long get_EntriesCentralDir()
            {
                return EntriesCentralDir;
            }

            /// <summary>
            /// Sets the entries central dir.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public void set_EntriesCentralDir(long value)
            {
                EntriesCentralDir = value;
            }

            /// <summary>
            /// Gets the size of the central dir.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public long get_CentralDirSize()
            {
                return CentralDirSize;
            }

            /// <summary>
            /// Sets the size of the central dir.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public void set_CentralDirSize(long value)
            {
                CentralDirSize = value;
            }

            /// <summary>
            /// Gets the offset start dir.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public long get_OffsetStartDir()
            {
                return OffsetStartDir;
            }

            /// <summary>
            /// Sets the offset start dir.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public void set_OffsetStartDir(long value)
            {
                OffsetStartDir = value;
            }


            /// <summary>
            /// Resets this instance.
            /// </summary>
            public void Reset()
            {
                // Being a struct, this record is copied on assignment and when passed by value.
                // Reset or a setter applied to a copy leaves the original untouched.
                Signature = 0;
                CentralDirEndSize = 0;
                VersionMadeBy = 0;
                VersionNeededToExtract = 0;
                DiskNumber = 0;
                StartDiskNumber = 0;
                EntriesOnDisk = 0;
                EntriesCentralDir = 0;
                CentralDirSize = 0;
                OffsetStartDir = 0;
            }

            /// <summary>
            /// Length of Zip64 end header (56)
            /// <returns></returns>
            /// </summary>
            public static int GetLength()
            {
                // 4 (signature) + 8 (record size) + 2 + 2 + 4 + 4 + 4 × 8 (counts, size, offset) =
                // 56 bytes. Nothing past these fixed fields is held.
                return 56;
            }

            /// <summary>
            /// Zip64 end header to a byte array
            /// </summary>
            /// <returns>The array.</returns>
            public byte[] ToByteArray()
            {
                byte[] buffer = new byte[GetLength()];
                MemoryStream ms = new MemoryStream(buffer);
                BinaryWriter bw = new BinaryWriter(ms);

                // Fields are written in the order Read takes them, little-endian as BinaryWriter
                // always writes. Signature is written as stored; nothing here fills in a default.
                bw.Write(Signature);
                // The ZIP format counts this size without the leading 12 bytes of signature and
                // size field. A record of just these fields therefore stores 56 - 12 = 44.
                bw.Write(CentralDirEndSize);
                bw.Write(VersionMadeBy);
                bw.Write(VersionNeededToExtract);
                bw.Write(DiskNumber);
                bw.Write(StartDiskNumber);
                // Counts, size and offset are 8 bytes here, against 2 and 4 bytes in c_bb. This is
                // what lets an archive go past 65535 entries or 4 GB.
                bw.Write(EntriesOnDisk);
                bw.Write(EntriesCentralDir);
                bw.Write(CentralDirSize);
                bw.Write(OffsetStartDir);

                return buffer;
            }

            /// <summary>
            /// Zip64 end header from a byte array
            /// </summary>
            /// <param name="buffer">The buffer.</param>
            /// <param name="index">The index.</param>
        public void Read(byte[] buffer, uint index)
            {
                MemoryStream ms = new MemoryStream(buffer);
                // Needs 56 bytes from index, else EndOfStreamException is thrown. The signature is
                // taken as read without being checked.
                ms.Position = index;
                BinaryReader br = new BinaryReader(ms);

                Signature = br.ReadUInt32();
                CentralDirEndSize = br.ReadInt64();
                VersionMadeBy = br.ReadUInt16();
                VersionNeededToExtract = br.ReadUInt16();
                DiskNumber = br.ReadUInt32();
                StartDiskNumber = br.ReadUInt32();
                // These are read as signed, so a stored value at or above 2^63 comes back
                // negative.
                EntriesOnDisk = br.ReadInt64();
                EntriesCentralDir = br.ReadInt64();
                CentralDirSize = br.ReadInt64();
                OffsetStartDir = br.ReadInt64();
            }
        }
}
