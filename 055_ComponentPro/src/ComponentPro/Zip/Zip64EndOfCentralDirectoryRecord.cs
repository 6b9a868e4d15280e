using System;
using System.IO;

namespace ComponentPro.Zip
{
        /// <summary>
        /// ZIP64 end header
        /// </summary>
        internal struct Zip64EndOfCentralDirectoryRecord
        { /// <summary>
          /// File header identifier (0x06064b50)
          /// </summary>
            uint f_Signature;
            /// <summary>
            /// Size of zip64 end of central directory record 
            /// </summary>
            long f_CentralDirEndSize;

            /// <summary>
            /// Version made by
            /// </summary>
            ushort f_VersionMadeBy;
            /// <summary>
            /// Version needed to extract
            /// </summary>
            ushort f_VersionNeededToExtract;
            /// <summary>
            /// Number of this disk 
            /// </summary>
            uint f_DiskNumber;
            /// <summary>
            /// Number of the disk with the start of the central directory 
            /// </summary>
            uint f_StartDiskNumber;

            /// <summary>
            /// Total number of entries in the central dir on this disk 
            /// </summary>
            long f_EntriesOnDisk;
            /// <summary>
            /// Total number of entries in the central dir 
            /// </summary>
            long f_EntriesCentralDir;
            /// <summary>
            /// Size of the central directory 
            /// </summary>
            long f_CentralDirSize;
            /// <summary>
            /// Offset of start of central directory with respect to the starting disk number 
            /// </summary>
            long f_OffsetStartDir;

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
            /// Gets the size of the central dir end.
            /// </summary>
            public long CentralDirEndSize
        {
            get {
                return f_CentralDirEndSize;
            }
            set {
                f_CentralDirEndSize = value;
            }
        }

            /// <summary>
            /// Sets the size of the central dir end.
            /// </summary>
            

            /// <summary>
            /// Gets the version made by.
            /// </summary>
            public ushort VersionMadeBy
        {
            get {
                return f_VersionMadeBy;
            }
            set {
                f_VersionMadeBy = value;
            }
        }

            /// <summary>
            /// Sets the version made by.
            /// </summary>
            

            /// <summary>
            /// Gets the version needed to extract.
            /// </summary>
            public ushort VersionNeededToExtract
        {
            get {
                return f_VersionNeededToExtract;
            }
            set {
                f_VersionNeededToExtract = value;
            }
        }

            /// <summary>
            /// Sets the version needed to extract.
            /// </summary>
            

            /// <summary>
            /// Gets the disk number.
            /// </summary>
            public uint DiskNumber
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
            public uint StartDiskNumber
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
            public long EntriesOnDisk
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
            public long EntriesCentralDir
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
            public long CentralDirSize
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
            public long OffsetStartDir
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
            /// Resets this instance.
            /// </summary>
            public void Reset()
            {
                // Being a struct, this record is copied on assignment and when passed by value.
                // Reset or a setter applied to a copy leaves the original untouched.
                f_Signature = 0;
                f_CentralDirEndSize = 0;
                f_VersionMadeBy = 0;
                f_VersionNeededToExtract = 0;
                f_DiskNumber = 0;
                f_StartDiskNumber = 0;
                f_EntriesOnDisk = 0;
                f_EntriesCentralDir = 0;
                f_CentralDirSize = 0;
                f_OffsetStartDir = 0;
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
                // always writes. f_Signature is written as stored; nothing here fills in a default.
                bw.Write(f_Signature);
                // The ZIP format counts this size without the leading 12 bytes of signature and
                // size field. A record of just these fields therefore stores 56 - 12 = 44.
                bw.Write(f_CentralDirEndSize);
                bw.Write(f_VersionMadeBy);
                bw.Write(f_VersionNeededToExtract);
                bw.Write(f_DiskNumber);
                bw.Write(f_StartDiskNumber);
                // Counts, size and offset are 8 bytes here, against 2 and 4 bytes in EndOfCentralDirectoryRecord. This is
                // what lets an archive go past 65535 entries or 4 GB.
                bw.Write(f_EntriesOnDisk);
                bw.Write(f_EntriesCentralDir);
                bw.Write(f_CentralDirSize);
                bw.Write(f_OffsetStartDir);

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

                f_Signature = br.ReadUInt32();
                f_CentralDirEndSize = br.ReadInt64();
                f_VersionMadeBy = br.ReadUInt16();
                f_VersionNeededToExtract = br.ReadUInt16();
                f_DiskNumber = br.ReadUInt32();
                f_StartDiskNumber = br.ReadUInt32();
                // These are read as signed, so a stored value at or above 2^63 comes back
                // negative.
                f_EntriesOnDisk = br.ReadInt64();
                f_EntriesCentralDir = br.ReadInt64();
                f_CentralDirSize = br.ReadInt64();
                f_OffsetStartDir = br.ReadInt64();
            }
        }
}
