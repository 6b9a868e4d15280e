using System;
using System.IO;

namespace ComponentPro.Zip
{
       /// <summary>
        /// ZIP local file header
        /// </summary>
        internal struct ZipLocalHeader
        {
            /// <summary>
            /// File header identifier.
            /// </summary>
            public uint Signature;
            /// <summary>
            /// Version needed to extract.
            /// </summary>
            public ushort VersionNeededToExtract;
            /// <summary>
            /// General purpose bit flag
            /// </summary>
            public ushort Flags;
            /// <summary>
            /// Compression method.
            /// </summary>
            public ushort Method;
            /// <summary>
            /// Date and time of last modification.
            /// </summary>
            public ushort DateAndTime;
            /// <summary>
            /// Date and time of last modification.
            /// </summary>
            public ushort DateAndTime2;
            /// <summary>
            /// CRC-32 checksum.
            /// </summary>
            public uint Checksum;
            /// <summary>
            /// Compressed size.
            /// </summary>
            public uint CompressedSize;
            /// <summary>
            /// Uncompressed size.
            /// </summary>
            public uint UncompressedSize;
            /// <summary>
            /// File name length.
            /// </summary>
            public ushort FileNameLength;
            /// <summary>
            /// Extra field length.
            /// </summary>
            public ushort ExtraDataLength;

            /// <summary>
            /// Resets this instance.
            /// </summary>
            public void Reset()
            {
                // As a struct it is copied on assignment, so Reset on a copy leaves the original
                // as it was.
                Signature = 0;
                VersionNeededToExtract = 0;
                Flags = 0;
                Method = 0;
                DateAndTime = 0;
                DateAndTime2 = 0;
                Checksum = 0;
                CompressedSize = 0;
                UncompressedSize = 0;
                FileNameLength = 0;
                ExtraDataLength = 0;
            }

            /// <summary>
            /// Length of the local file header (30)
            /// <returns></returns>
            /// </summary>
            public static int GetLength()
            {
                // 4 (signature) + 5 × 2 (version, flags, method, two date/time words) + 3 × 4
                // (checksum, two sizes) + 2 + 2 = 30. The file name and extra data follow,
                // FileNameLength and ExtraDataLength bytes long, and are not part of this buffer.
                return 30;
            }

            /// <summary>
            /// File entry from a byte array
            /// </summary>
            /// <param name="buffer">The buffer.</param>
            /// <param name="index">The index.</param>
        public void Read(byte[] buffer, uint index)
            {
                MemoryStream ms = new MemoryStream(buffer);
                // Needs 30 bytes from index, or EndOfStreamException is thrown. The signature is
                // not checked.
                ms.Position = index;
                BinaryReader br = new BinaryReader(ms);

                Signature = br.ReadUInt32();
                VersionNeededToExtract = br.ReadUInt16();
                Flags = br.ReadUInt16();
                Method = br.ReadUInt16();
                DateAndTime = br.ReadUInt16();
                DateAndTime2 = br.ReadUInt16();
                Checksum = br.ReadUInt32();
                // Sizes are 32-bit. Larger values go in the tag-1 extra field, which CompressorExtraFieldZip64 reads
                // when the entry reports 4294967295.
                CompressedSize = br.ReadUInt32();
                UncompressedSize = br.ReadUInt32();
                FileNameLength = br.ReadUInt16();
                ExtraDataLength = br.ReadUInt16();
            }

            /// <summary>
            /// File entry to a byte array
            /// </summary>
        public byte[] ToByteArray()
            {
                byte[] buffer = new byte[GetLength()];
                MemoryStream ms = new MemoryStream(buffer);
                BinaryWriter bw = new BinaryWriter(ms);

                // Same field order as Read, little-endian.
                bw.Write(Signature);
                bw.Write(VersionNeededToExtract);
                bw.Write(Flags);
                bw.Write(Method);
                bw.Write(DateAndTime);
                bw.Write(DateAndTime2);
                bw.Write(Checksum);
                bw.Write(CompressedSize);
                bw.Write(UncompressedSize);
                bw.Write(FileNameLength);
                bw.Write(ExtraDataLength);

                return buffer;
            }
        }
}
