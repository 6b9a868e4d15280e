using System.IO;

using ComponentPro.Zip;

namespace ComponentPro.Compression
{
// <summary>
// This class handles the Zip64 Extended Information Extra Field entry (APPNOTE section 4.5.3).
// </summary>
        internal class CompressorExtraFieldZip64 : ExtraField
        {
            // <summary>
            // The Header ID for the Zip64 extra record.
            // </summary>
            private const ushort HeaderId = 1;

            // <summary>
            /// Original uncompressed file size.
            // </summary>
            private long uncompressedSize;
            // <summary>
            /// Compressed size of file.
            // </summary>
            private long compressedSize;
            // <summary>
            /// Relative offset of the local header.
            // </summary>
            private long localHeaderOffset;
            // <summary>
            /// Number of the disk on which the file starts.
            // </summary>
            private uint startDiskNumber;

            // <summary>
            // Create a Zip64 data extra with the given values.
            // </summary>
            public CompressorExtraFieldZip64(long uncompressedSize, long compressedSize, long localHeaderOffset, uint startDiskNumber)
            {
                // Absent values are marked by sentinels, not zero: -1 for a size or offset and
                // uint.MaxValue for the disk number. GetZip64DataSize and GetData leave out any value
                // holding its sentinel. The parameterless overload passes zeros, which count as
                // present.
                extraInfoType = 1;
                this.compressedSize = compressedSize;
                this.uncompressedSize = uncompressedSize;
                this.localHeaderOffset = localHeaderOffset;
                this.startDiskNumber = startDiskNumber;
            }

            // <summary>
            // Create an empty Zip64 data extra (not very useful as it is).
            // </summary>
            public CompressorExtraFieldZip64() : this(0L, 0L, 0L, 0u)
            {
            }

            public static CompressorExtraFieldZip64 Deserialize(Stream stream, ZipEntry entry)
            {
                // ZipExtraFieldCollection consumes the two-byte tag before calling this, so the stream is positioned
                // at the data-size word.
                BinaryReader binaryReader = new BinaryReader(stream);
                ushort dataSize = binaryReader.ReadUInt16();
                ushort bytesRead = 0;
                // These sentinels survive into the new object for any value not in the record, so
                // those values stay out when it is written again.
                long uncompressed = -1L;
                long compressed = -1L;
                long offset = -1L;
                uint diskNumber = uint.MaxValue;
                // An 8-byte value is present where the entry's own 32-bit field holds 4294967295
                // (uint.MaxValue); 16 bytes without an escaped offset hold both sizes, as a local header
                // stores them. The values always come in this order: uncompressed size, compressed size,
                // local header offset.
                bool bothSizes = dataSize == 16 && entry.RelativeLocalHeaderOffset != 4294967295L;
                if (bothSizes || entry.UncompressedSize == 4294967295L)
                {
                    uncompressed = binaryReader.ReadInt64();
                    bytesRead += 8;
                }
                if (bothSizes || entry.CompressedSize == 4294967295L)
                {
                    compressed = binaryReader.ReadInt64();
                    bytesRead += 8;
                }
                if (entry.RelativeLocalHeaderOffset == 4294967295L)
                {
                    offset = binaryReader.ReadInt64();
                    bytesRead += 8;
                }
                // The disk number is read only when the declared size exceeds the bytes consumed
                // so far. Example: dataSize 28 with all three sizes escaped leaves 28 - 24 = 4
                // bytes for it.
                if (bytesRead < dataSize)
                {
                    diskNumber = binaryReader.ReadUInt32();
                }

                return new CompressorExtraFieldZip64(uncompressed, compressed, offset, diskNumber);
            }

            // <summary>
            /// Get the size of this Zip64 data extra.
            // </summary>
            public override int Length(ExtraFieldLocation forFormat)
            {
                // For format ExtraFieldLocation.LocalHeader with neither size set, the field is left out entirely and takes
                // no bytes.
                if (forFormat == ExtraFieldLocation.LocalHeader && compressedSize == -1 && uncompressedSize == -1)
                {
                    return 0;
                }
                return base.Length(forFormat);
            }


            // <summary>
            // Write this field, including its header, to a byte array.
            // </summary>
            public override byte[] Serialize(ExtraFieldLocation format)
            {
                if (format == ExtraFieldLocation.CentralDirectory)
                {
                    return base.Serialize(format);
                }
                // The buffer length comes from Length(format). A MemoryStream over a fixed
                // array cannot grow, so that size must match the bytes written below or the write
                // throws NotSupportedException.
                byte[] array = new byte[Length(format)];
                if (array.Length == 0)
                {
                    return array;
                }
                MemoryStream output = new MemoryStream(array);
                BinaryWriter binaryWriter = new BinaryWriter(output);
                // The order is tag, data size, then data.
                binaryWriter.Write(extraInfoType);
                binaryWriter.Write(GetDataSize(format));
                binaryWriter.Write(SerializableData(format));
                return array;
            }

            // <summary>
            // Get the data section of this field.
            // </summary>
            public override byte[] SerializableData(ExtraFieldLocation format)
            {
                return GetData(format);
            }

            // <summary>
            // Gets the serialized size of DataSize.
            /// Takes into account of any fields that are not used for particular file formats.
            // </summary>
            public override ushort GetDataSize(ExtraFieldLocation format)
            {
                return GetZip64DataSize(format);
            }

            // <summary>
            // Write this class to the stream, whilst taking into account
            // the version number of the zip file format being written.
            // </summary>
            public override void Write(Stream stream, long position, ExtraFieldLocation format)
            {
                if (format == ExtraFieldLocation.CentralDirectory)
                {
                    base.Write(stream, position, format);
                    return;
                }
                if (GetZip64DataSize(format) > 0)
                {
                    // A non-zero position is an absolute offset to seek to. At 0, only format
                    // ExtraFieldLocation.LocalHeader is written, at the stream's current position and without seeking.
                    if (position != 0L)
                    {
                        stream.Position = position;
                        BinaryWriter binaryWriter = new BinaryWriter(stream);
                        binaryWriter.Write(extraInfoType);
                        binaryWriter.Write(GetZip64DataSize(format));
                        binaryWriter.Write(GetData(format));
                        return;
                    }
                    if (format == ExtraFieldLocation.LocalHeader)
                    {
                        BinaryWriter binaryWriter2 = new BinaryWriter(stream);
                        binaryWriter2.Write(extraInfoType);
                        binaryWriter2.Write(GetZip64DataSize(format));
                        binaryWriter2.Write(GetData(format));
                    }
                }
            }

            public override object Clone()
            {

                // The constructor sets extraInfoType again, but size has to be copied across by hand.
                return new CompressorExtraFieldZip64(uncompressedSize, compressedSize, localHeaderOffset, startDiskNumber) { size = size }
               ;
            }

            public long UncompressedFileSize
        {
            get {
                return uncompressedSize;
            }
            set {
                uncompressedSize = value;
            }
        }

            

            public long CompressedFileSize
        {
            get {
                return compressedSize;
            }
            set {
                compressedSize = value;
            }
        }

            

            public long LocalHeaderOffset
        {
            get {
                return localHeaderOffset;
            }
            set {
                localHeaderOffset = value;
            }
        }

            

            public uint StartDiskNumber
        {
            get {
                return startDiskNumber;
            }
            set {
                startDiskNumber = value;
            }
        }

            

            protected override byte[] Data
            {
                get
                {
                    // Data and DataSize serialize with the ExtraFieldLocation.CentralDirectory layout.
                    return GetData(ExtraFieldLocation.CentralDirectory);
                }
            }

            protected override ushort DataSize
            {
                get
                {
                    return GetZip64DataSize(ExtraFieldLocation.CentralDirectory);
                }
            }

            private ushort GetZip64DataSize(ExtraFieldLocation format)
            {
                // Format ExtraFieldLocation.LocalHeader carries only the two sizes, and always as a pair: 16 bytes if
                // either is set, else 0. The offset and disk number are never counted here.
                if (format == ExtraFieldLocation.LocalHeader)
                {
                    if (uncompressedSize <= -1 && compressedSize <= -1)
                    {
                        return 0;
                    }
                    return 16;
                }
                // Other formats add 8 for each long that is not -1, and 4 for a disk number below
                // uint.MaxValue. Example: both sizes and the offset set with the disk number
                // absent gives 8 + 8 + 8 = 24. This must stay in step with GetData.
                ushort num = 0;
                if (uncompressedSize > -1)
                {
                    num += 8;
                }
                if (compressedSize > -1)
                {
                    num += 8;
                }
                if (localHeaderOffset > -1)
                {
                    num += 8;
                }
                if (startDiskNumber < uint.MaxValue)
                {
                    num += 4;
                }
                return num;
            }

            private byte[] GetData(ExtraFieldLocation format)
            {
                MemoryStream memoryStream = new MemoryStream();
                BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
                if (format == ExtraFieldLocation.LocalHeader)
                {
                    // When either size is set, both are written, uncompressed first, so the pair
                    // is always 16 bytes. An unset one goes out as -1.
                    if (uncompressedSize >= 0 || compressedSize >= 0)
                    {
                        binaryWriter.Write(uncompressedSize);
                        binaryWriter.Write(compressedSize);
                    }
                }
                else
                {
                    // This order matches the order Deserialize reads the values in.
                    if (uncompressedSize > -1)
                    {
                        binaryWriter.Write(uncompressedSize);
                    }
                    if (compressedSize > -1)
                    {
                        binaryWriter.Write(compressedSize);
                    }
                    if (localHeaderOffset > -1)
                    {
                        binaryWriter.Write(localHeaderOffset);
                    }
                    if (startDiskNumber < uint.MaxValue)
                    {
                        binaryWriter.Write(startDiskNumber);
                    }
                }
                return memoryStream.ToArray();
            }
        }
}
