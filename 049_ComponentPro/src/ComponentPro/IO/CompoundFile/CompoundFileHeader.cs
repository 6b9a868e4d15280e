/*
 * Holds the fixed 512-byte header of a compound file: versions, byte order, sector and mini sector
 * shifts, sector counts, first sector ids and the first 109 DIF entries. The default constructor
 * sets default values plus the signature. The stream constructor parses the fields in layout order
 * and rejects a wrong signature or an unsupported shift. Save and Write emit the same layout: Save
 * writes at the current position through explicit little-endian helpers, while Write rewinds to 0
 * and uses BitConverter's byte order. GetSectorOffset turns sector ids into byte positions.
 */
namespace ComponentPro.IO.CompoundFile
{
    using System;
    using System.IO;
    
    internal partial class CompoundFileHeader
    {
        /// <summary>
        /// The fields fill it exactly: 8 signature bytes + 16 class id bytes + six 2-byte values +
        /// ten 4-byte values = 76 bytes, plus 109 DIF entries × 4 = 436 bytes.
        /// </summary>
        public const int HeaderSize = 512;

        private const int SignatureLength = 8;
        private const int ClassIdLength = 16;
        private const int UInt16Length = 2;
        private const int UInt32Length = 4;
        private const int HeaderDifEntryCount = 109;

        internal const int OptionFlag2 = 0x02;
        internal const int OptionFlag4 = 0x04;

        private byte[] signature = new byte[SignatureLength];
        private Guid classId = Guid.Empty;
        private ushort minorVersion = 0x3E;
        private ushort majorVersion = 3;
        private ushort byteOrder = 0xFFFE;
        /// <summary>
        /// Defaults: shift 9 gives 512-byte sectors and mini shift 6 gives 64 bytes.
        /// </summary>
        private ushort sectorShift = 9;
        private ushort miniSectorShift = 6;
        private ushort reserved = 0;
        private uint reserved1 = 0;
        private uint directorySectorCount = 0;
        private int fatSectorCount = 0;
        /// <summary>
        /// Start values of -1 or -2 stand until the setters below replace them.
        /// </summary>
        private int firstDirectorySector = -1;
        private int transactionSignature = 0;
        private uint miniStreamCutoff = 4096;
        private int firstMiniFatSector = -2;
        private int miniFatSectorCount = 0;
        private int firstDifSector = -2;
        private int difSectorCount = 0;
        private int[] difEntries = new int[HeaderDifEntryCount];

        /// <summary>
        /// Copies the expected signature so a header built from scratch carries it when saved.
        /// </summary>
        public CompoundFileHeader()
        {
            System.Buffer.BlockCopy(ExpectedSignature, 0, signature, 0, SignatureLength);
        }

        /// <summary>
        /// Reads from the stream's current position, which is not rewound. A stream shorter than
        /// 512 bytes throws CompoundFileFormatException before anything is read. The signature is
        /// checked before any other field is parsed, and multi-byte fields use BitConverter in the
        /// machine's byte order.
        /// </summary>
        public CompoundFileHeader(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            
            if (stream.Length < HeaderSize)
            {
                throw new CompoundFileFormatException();
            }

            byte[] buf = new byte[HeaderSize];
            stream.Read(buf, 0, HeaderSize);

            System.Buffer.BlockCopy(buf, 0, signature, 0, SignatureLength);

            CheckSignature();

            int pos = SignatureLength;
            byte[] bufGuid = new byte[ClassIdLength];
            System.Buffer.BlockCopy(buf, pos, bufGuid, 0, ClassIdLength);
            pos += ClassIdLength;
            // Guid(byte[]) reads the same 16-byte layout that ToByteArray produces when saving.
            classId = new Guid(bufGuid);

            minorVersion = BitConverter.ToUInt16(buf, pos);
            pos += UInt16Length;
            majorVersion = BitConverter.ToUInt16(buf, pos);
            pos += UInt16Length;
            byteOrder = BitConverter.ToUInt16(buf, pos);
            pos += UInt16Length;
            sectorShift = BitConverter.ToUInt16(buf, pos);
            pos += UInt16Length;
            // Only shifts 9 and 12, which give 512- and 4096-byte sectors, are accepted; any other
            // value throws.
            if (sectorShift != 9 && sectorShift != 12)
            {
                throw new CompoundFileFormatException();
            }
            miniSectorShift = BitConverter.ToUInt16(buf, pos);
            pos += UInt16Length;
            reserved = BitConverter.ToUInt16(buf, pos);
            pos += UInt16Length;
            reserved1 = BitConverter.ToUInt32(buf, pos);
            pos += UInt32Length;
            directorySectorCount = BitConverter.ToUInt32(buf, pos);
            pos += UInt32Length;
            fatSectorCount = BitConverter.ToInt32(buf, pos);
            pos += UInt32Length;
            firstDirectorySector = BitConverter.ToInt32(buf, pos);
            pos += UInt32Length;
            transactionSignature = BitConverter.ToInt32(buf, pos);
            pos += UInt32Length;
            miniStreamCutoff = BitConverter.ToUInt32(buf, pos);
            pos += UInt32Length;
            firstMiniFatSector = BitConverter.ToInt32(buf, pos);
            pos += UInt32Length;
            miniFatSectorCount = BitConverter.ToInt32(buf, pos);
            pos += UInt32Length;
            firstDifSector = BitConverter.ToInt32(buf, pos);
            pos += UInt32Length;
            difSectorCount = BitConverter.ToInt32(buf, pos);
            pos += UInt32Length;

            // The remaining 436 bytes fill all 109 DIF entries.
            System.Buffer.BlockCopy(buf, pos, difEntries, 0, difEntries.Length * 4);
        }

        /// <summary>
        /// Writes the 512-byte layout at the stream's current position, with each value stored low
        /// byte first through the helpers below, so the output does not depend on the machine's
        /// byte order.
        /// </summary>
        public void Save(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            byte[] buf = new byte[HeaderSize];

            System.Buffer.BlockCopy(signature, 0, buf, 0, SignatureLength);
            int pos = SignatureLength;
            
            byte[] buf2 = classId.ToByteArray();
            System.Buffer.BlockCopy(buf2, 0, buf, pos, ClassIdLength);
            pos += ClassIdLength;
           
            WriteUInt16(buf, pos, minorVersion);
            pos += UInt16Length;

            WriteUInt16(buf, pos, majorVersion);
            pos += UInt16Length;

            WriteUInt16(buf, pos, byteOrder);
            pos += UInt16Length;

            WriteUInt16(buf, pos, sectorShift);
            pos += UInt16Length;

            WriteUInt16(buf, pos, miniSectorShift);
            pos += UInt16Length;

            WriteUInt16(buf, pos, reserved);
            pos += UInt16Length;

            WriteUInt32(buf, pos, reserved1);
            pos += UInt32Length;

            WriteUInt32(buf, pos, directorySectorCount);
            pos += UInt32Length;

            WriteInt32(buf, pos, fatSectorCount);
            pos += UInt32Length;

            WriteInt32(buf, pos, firstDirectorySector);
            pos += UInt32Length;

            WriteInt32(buf, pos, transactionSignature);
            pos += UInt32Length;

            WriteUInt32(buf, pos, miniStreamCutoff);
            pos += UInt32Length;

            WriteInt32(buf, pos, firstMiniFatSector);
            pos += UInt32Length;

            WriteInt32(buf, pos, miniFatSectorCount);
            pos += UInt32Length;

            WriteInt32(buf, pos, firstDifSector);
            pos += UInt32Length;

            WriteInt32(buf, pos, difSectorCount);
            pos += UInt32Length;

            System.Buffer.BlockCopy(difEntries, 0, buf, pos, difEntries.Length * 4);

            stream.Write(buf, 0, HeaderSize);
        }

        /// <summary>
        /// Peeks at 8 bytes and restores the position even on a mismatch, so callers can probe
        /// without consuming. A null stream or a read shorter than 8 bytes gives false.
        /// </summary>
        public static bool HasSignature(Stream stream)
        {
            bool ret = false;
            if (stream != null)
            {
                byte[] buf = new byte[SignatureLength];
                long pos = stream.Position;
                if (stream.Read(buf, 0, SignatureLength) == SignatureLength)
                {
                    ret = HasSignature(buf);
                }
                stream.Position = pos;
            }
            return ret;
        }

        /// <summary>
        /// Throws CompoundFileFormatException when the stored signature bytes differ from
        /// ExpectedSignature.
        /// </summary>
        private void CheckSignature()
        {
            if (!HasSignature(signature))
            {
                throw new CompoundFileFormatException("Wrong signature");
            }
        }

        /// <summary>
        /// Requires exactly 8 bytes that match ExpectedSignature; null or any other length gives
        /// false.
        /// </summary>
        private static bool HasSignature(byte[] data)
        {
            bool ret = false;

            if ((data != null) && (data.Length == SignatureLength))
            {
                ret = true;
                for (int i = 0; i < SignatureLength; i++)
                {
                    if (data[i] != ExpectedSignature[i])
                    {
                        ret = false;
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Low byte first, so 0xFFFE is stored as FE FF.
        /// </summary>
        private void WriteUInt16(byte[] buffer, int offset, ushort value)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");

            buffer[offset] = (byte)(value & 0xFF);
            buffer[offset + 1] = (byte)((value & 0xFF00) >> 8);
        }

        /// <summary>
        /// Same low-byte-first order as WriteInt32.
        /// </summary>
        private void WriteUInt32(byte[] buffer, int offset, uint value)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");

            buffer[offset] = (byte)(value & 0xFF);
            value >>= 8;

            buffer[offset + 1] = (byte)(value & 0xFF);
            value >>= 8;

            buffer[offset + 2] = (byte)(value & 0xFF);
            value >>= 8;

            buffer[offset + 3] = (byte)(value & 0xFF);
            value >>= 8;
        }

        /// <summary>
        /// Low byte first. Each step keeps only the low 8 bits, so negative values come out in
        /// two's complement, and -2 becomes FE FF FF FF.
        /// </summary>
        private void WriteInt32(byte[] buffer, int offset, int value)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");

            buffer[offset] = (byte)(value & 0xFF);
            value >>= 8;

            buffer[offset + 1] = (byte)(value & 0xFF);
            value >>= 8;

            buffer[offset + 2] = (byte)(value & 0xFF);
            value >>= 8;

            buffer[offset + 3] = (byte)(value & 0xFF);
            value >>= 8;
        }

        /// <summary>
        /// Gives 512 for shift 9 and 4096 for shift 12.
        /// </summary>
        public int SectorSize
        {
            get { return 1 << sectorShift; }
        }

        public ushort MinorVersion
        {
            get { return minorVersion; }
        }

        public ushort MajorVersion
        {
            get { return majorVersion; }
        }

        public ushort ByteOrder
        {
            get { return byteOrder; }
        }

        public ushort SectorShift
        {
            get { return sectorShift; }
        }

        public ushort MiniSectorShift
        {
            get { return miniSectorShift; }
        }

        public ushort Reserved
        {
            get { return reserved; }
        }
        
        public uint Reserved1
        {
            get { return reserved1; }
        }

        public uint DirectorySectorCount
        {
            get { return directorySectorCount; }
        }

        /// <summary>
        /// AllocationTable.Write sets this from its computed sector count.
        /// </summary>
        public int FatSectorCount
        {
            get { return fatSectorCount; }
            set { fatSectorCount = value;}
        }

        public int FirstDirectorySector
        {
            get { return firstDirectorySector; }
            set { firstDirectorySector = value; }
        }

        public int TransactionSignature
        {
            get { return transactionSignature; }
        }

        public uint MiniStreamCutoff
        {
            get { return miniStreamCutoff; }
        }

        public int FirstMiniFatSector
        {
            get { return firstMiniFatSector; }
            set { firstMiniFatSector = value; }
        }

        public int MiniFatSectorCount
        {
            get { return miniFatSectorCount; }
            set { miniFatSectorCount = value; }
        }

        public int FirstDifSector
        {
            get { return firstDifSector; }
            set { firstDifSector = value; }
        }

        public int DifSectorCount
        {
            get { return difSectorCount; }
            set { difSectorCount = value; }
        }

        /// <summary>
        /// Returns the array itself, so changes made by callers go straight into what Save and
        /// Write emit.
        /// </summary>
        public int[] DifEntries
        {
            get { return difEntries; }
        }

        /// <summary>
        /// Same layout as Save, but values go through BitConverter, so their byte order is the
        /// machine's. The stream is rewound so the header always lands at offset 0.
        /// </summary>
        internal void Write(Stream stream)
        {
            byte[] buf = new byte[HeaderSize];

            System.Buffer.BlockCopy(signature, 0, buf, 0, SignatureLength);
            int pos = SignatureLength;

            byte[] buf2 = classId.ToByteArray();
            System.Buffer.BlockCopy(buf2, 0, buf, pos, ClassIdLength);
            pos += ClassIdLength;

            buf2 = BitConverter.GetBytes(minorVersion);
            System.Buffer.BlockCopy(buf2, 0, buf, pos, UInt16Length);
            pos += UInt16Length;

            buf2 = BitConverter.GetBytes(majorVersion);
            System.Buffer.BlockCopy(buf2, 0, buf, pos, UInt16Length);
            pos += UInt16Length;

            buf2 = BitConverter.GetBytes(byteOrder);
            System.Buffer.BlockCopy(buf2, 0, buf, pos, UInt16Length);
            pos += UInt16Length;

            buf2 = BitConverter.GetBytes(sectorShift);
            System.Buffer.BlockCopy(buf2, 0, buf, pos, UInt16Length);
            pos += UInt16Length;

            buf2 = BitConverter.GetBytes(miniSectorShift);
            System.Buffer.BlockCopy(buf2, 0, buf, pos, UInt16Length);
            pos += UInt16Length;

            buf2 = BitConverter.GetBytes(reserved);
            System.Buffer.BlockCopy(buf2, 0, buf, pos, UInt16Length);
            pos += UInt16Length;

            buf2 = BitConverter.GetBytes(reserved1);
            System.Buffer.BlockCopy(buf2, 0, buf, pos, UInt32Length);
            pos += UInt32Length;

            buf2 = BitConverter.GetBytes(directorySectorCount);
            System.Buffer.BlockCopy(buf2, 0, buf, pos, UInt32Length);
            pos += UInt32Length;

            buf2 = BitConverter.GetBytes(fatSectorCount);
            System.Buffer.BlockCopy(buf2, 0, buf, pos, UInt32Length);
            pos += UInt32Length;

            buf2 = BitConverter.GetBytes(firstDirectorySector);
            System.Buffer.BlockCopy(buf2, 0, buf, pos, UInt32Length);
            pos += UInt32Length;

            buf2 = BitConverter.GetBytes(transactionSignature);
            System.Buffer.BlockCopy(buf2, 0, buf, pos, UInt32Length);
            pos += UInt32Length;

            buf2 = BitConverter.GetBytes(miniStreamCutoff);
            System.Buffer.BlockCopy(buf2, 0, buf, pos, UInt32Length);
            pos += UInt32Length;

            buf2 = BitConverter.GetBytes(firstMiniFatSector);
            System.Buffer.BlockCopy(buf2, 0, buf, pos, UInt32Length);
            pos += UInt32Length;

            buf2 = BitConverter.GetBytes(miniFatSectorCount);
            System.Buffer.BlockCopy(buf2, 0, buf, pos, UInt32Length);
            pos += UInt32Length;

            buf2 = BitConverter.GetBytes(firstDifSector);
            System.Buffer.BlockCopy(buf2, 0, buf, pos, UInt32Length);
            pos += UInt32Length;

            buf2 = BitConverter.GetBytes(difSectorCount);
            System.Buffer.BlockCopy(buf2, 0, buf, pos, UInt32Length);
            pos += UInt32Length;

            System.Buffer.BlockCopy(difEntries, 0, buf, pos, difEntries.Length * 4);

            stream.Position = 0;
            stream.Write(buf, 0, HeaderSize);
        }

        /// <summary>
        /// Sector ids count from the end of the header: sector 3 with shift 9 is at (3 &lt;&lt; 9)
        /// + 512 = 2048. The long cast before the shift keeps large ids from overflowing int.
        /// </summary>
        internal long GetSectorOffset(int sector)
        {
            return ((long)sector << sectorShift) + HeaderSize;
        }

        /// <summary>
        /// Same calculation, with a base offset given by the caller instead of HeaderSize.
        /// </summary>
        internal long GetSectorOffset(int sector, int offset)
        {
            return ((long)sector << sectorShift) + offset;
        }

        /// <summary>
        /// Compared byte for byte by HasSignature and copied into every header built by the default
        /// constructor.
        /// </summary>
        private static readonly byte[] ExpectedSignature = new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };
    }
}
