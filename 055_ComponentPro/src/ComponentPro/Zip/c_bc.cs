using System.IO;

namespace ComponentPro.Zip
{
        /// <summary>
        /// ZIP64 end of central directory locator.
        /// </summary>
        internal struct c_bc
        {
            /// <summary>
            /// File header identifier (0x07064b50).
            /// </summary>
            uint Signature;
            /// <summary>
            /// Number of the disk with the start of the zip64 end of central directory.
            /// </summary>
            uint StartDiskNumber;
            /// <summary>
            /// Relative offset of the zip64 end of central directory record.
            /// </summary>
            long OffsetStartDirEnd;
            /// <summary>
            /// Total number of disks.
            /// </summary>
            uint TotalNumberOfDisks;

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
            /// Gets the offset start dir end.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public long get_OffsetStartDirEnd()
            {
                return OffsetStartDirEnd;
            }

            /// <summary>
            /// Sets the offset start dir end.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public void set_OffsetStartDirEnd(long value)
            {
                OffsetStartDirEnd = value;
            }

            /// <summary>
            /// Gets the total number of disks.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public uint get_TotalNumberOfDisks()
            {
                return TotalNumberOfDisks;
            }

            /// <summary>
            /// Sets the total number of disks.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public void set_TotalNumberOfDisks(uint value)
            {
                TotalNumberOfDisks = value;
            }


            /// <summary>
            /// Resets this instance.
            /// </summary>
            public void Reset()
            {
                // As a struct it is copied on assignment, so changes to a copy do not reach the
                // original.
                Signature = 0;
                StartDiskNumber = 0;
                OffsetStartDirEnd = 0;
                TotalNumberOfDisks = 0;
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

                Signature = br.ReadUInt32();
                StartDiskNumber = br.ReadUInt32();
                // An 8-byte offset to the c_ba record, so that record can be found past 4 GB. It
                // is read as signed.
                OffsetStartDirEnd = br.ReadInt64();
                TotalNumberOfDisks = br.ReadUInt32();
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
                bw.Write(Signature);
                bw.Write(StartDiskNumber);
                bw.Write(OffsetStartDirEnd);
                bw.Write(TotalNumberOfDisks);

                return buffer;
            }
        }
}
