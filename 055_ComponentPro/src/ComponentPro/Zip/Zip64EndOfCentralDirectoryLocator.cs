using System.IO;

namespace ComponentPro.Zip
{
        /// <summary>
        /// ZIP64 end of central directory locator.
        /// </summary>
        internal struct Zip64EndOfCentralDirectoryLocator
        {
            /// <summary>
            /// File header identifier (0x07064b50).
            /// </summary>
            uint f_Signature;
            /// <summary>
            /// Number of the disk with the start of the zip64 end of central directory.
            /// </summary>
            uint f_StartDiskNumber;
            /// <summary>
            /// Relative offset of the zip64 end of central directory record.
            /// </summary>
            long f_OffsetStartDirEnd;
            /// <summary>
            /// Total number of disks.
            /// </summary>
            uint f_TotalNumberOfDisks;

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
            /// Gets the offset start dir end.
            /// </summary>
            public long OffsetStartDirEnd
        {
            get {
                return f_OffsetStartDirEnd;
            }
            set {
                f_OffsetStartDirEnd = value;
            }
        }

            /// <summary>
            /// Sets the offset start dir end.
            /// </summary>
            

            /// <summary>
            /// Gets the total number of disks.
            /// </summary>
            public uint TotalNumberOfDisks
        {
            get {
                return f_TotalNumberOfDisks;
            }
            set {
                f_TotalNumberOfDisks = value;
            }
        }

            /// <summary>
            /// Sets the total number of disks.
            /// </summary>
            


            /// <summary>
            /// Resets this instance.
            /// </summary>
            public void Reset()
            {
                // As a struct it is copied on assignment, so changes to a copy do not reach the
                // original.
                f_Signature = 0;
                f_StartDiskNumber = 0;
                f_OffsetStartDirEnd = 0;
                f_TotalNumberOfDisks = 0;
            }

            /// <summary>
            /// Length of header (20)
            /// <returns></returns>
            /// </summary>
            public static int GetLength()
            {
                // 4 (signature) + 4 (disk number) + 8 (offset) + 4 (disk count) = 20.
                return 20;
            }

            /// <summary>
            /// Read 
            /// </summary>
            /// <param name="buffer">The buffer.</param>
            /// <param name="index">The index.</param>
        public void Read(byte[] buffer, uint index)
            {
                MemoryStream ms = new MemoryStream(buffer);
                // Needs 20 bytes from index, or EndOfStreamException is thrown. The signature is
                // taken as read without a check.
                ms.Position = index;
                BinaryReader br = new BinaryReader(ms);

                f_Signature = br.ReadUInt32();
                f_StartDiskNumber = br.ReadUInt32();
                // An 8-byte offset to the Zip64EndOfCentralDirectoryRecord record, so that record can be found past 4 GB. It
                // is read as signed.
                f_OffsetStartDirEnd = br.ReadInt64();
                f_TotalNumberOfDisks = br.ReadUInt32();
            }

            /// <summary>
            /// Locator to a byte array
            /// <returns>The array.</returns>
            /// </summary>
            public byte[] ToByteArray()
            {
                byte[] buffer = new byte[GetLength()];
                MemoryStream ms = new MemoryStream(buffer);
                BinaryWriter bw = new BinaryWriter(ms);

                // Same order as Read, little-endian.
                bw.Write(f_Signature);
                bw.Write(f_StartDiskNumber);
                bw.Write(f_OffsetStartDirEnd);
                bw.Write(f_TotalNumberOfDisks);

                return buffer;
            }
        }
}
