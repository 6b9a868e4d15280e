/*
 * Supplies tar-format writing and header parsing on top of System.IO streams, plus offset-based
 * byte cursors and a small counter-driven decoder. BytePtr and IntPtr are offsets into static byte
 * arrays: IntPtr steps over 6-byte records, BytePtr over single bytes. Writing runs Tar.Write
 * through WriteEntryHeader (TarHeader.BuildBuffer), TransferData and PadZeroes, and every byte
 * goes through DataStream.Write. TarLongLink writes a path as its own entry through the same Tar
 * path. TarHeader.CalculateFileValuesFromNewBuffer works the other way, parsing a 512-byte header
 * from its buffer and checking its checksum, and DataStream.Read insists on exactly the requested
 * byte count.
 */
namespace ComponentPro
{
    namespace Compression
    {
        /// <summary>
        /// A one-byte cursor: a uint offset into the static Rawdata array that every BytePtr
        /// shares, so Rawdata has to be assigned before any indexer is used. The operators act only
        /// on Offset and never check the array, so a bad offset surfaces as
        /// IndexOutOfRangeException on access.
        /// </summary>
        internal struct BytePtr
        {
            public const int Size = 1;
            public uint Offset;
            /// <summary>
            /// One array for all BytePtr values, held apart from IntPtr.Rawdata.
            /// </summary>
            public static byte[] Rawdata;

            public BytePtr(uint offset)
            {
                Offset = offset;
            }

            public byte this[int delta]
            {
                get {
                    // uint plus int is evaluated as long, so a negative delta reads before Offset:
                    // Offset 10 with delta -3 reads Rawdata[7].
                    return Rawdata[Offset+delta];
                }

                set {
                    Rawdata[Offset+delta] = value;
                }
            }

            /// <summary>
            /// Conversions keep only the offset number, so block and Model.Context values become
            /// cursors over BytePtr.Rawdata at that same offset.
            /// </summary>
            public static implicit operator BytePtr(block x)
            {
                return new BytePtr(x.Offset);
            }

            public static implicit operator BytePtr(Model.Context x)
            {
                return new BytePtr(x.Offset);
            }

            /// <summary>
            /// This IntPtr is the 6-byte record struct below, not System.IntPtr, because the nearer
            /// namespace wins. The offset carries over unchanged and points at the record's LoByte.
            /// </summary>
            public static implicit operator BytePtr(IntPtr x)
            {
                return new BytePtr(x.Offset);
            }

            public static BytePtr operator +(BytePtr p, int delta)
            {
                // p is a copy, so the caller's value changes only through assignment. The cast
                // back to uint keeps Offset unsigned: Offset 5 plus -2 gives 3.
                p.Offset = (uint)(p.Offset+delta);
                return p;
            }

            public static BytePtr operator +(BytePtr p, uint delta)
            {
                p.Offset += delta;
                return p;
            }

            public static BytePtr operator ++(BytePtr p)
            {
                p.Offset++;
                return p;
            }

            public static BytePtr operator -(BytePtr p, int delta)
            {
                p.Offset = (uint)(p.Offset-delta);
                return p;
            }

            public static BytePtr operator -(BytePtr p, uint delta)
            {
                p.Offset -= delta;
                return p;
            }

            public static BytePtr operator --(BytePtr p)
            {
                p.Offset--;
                return p;
            }

            /// <summary>
            /// The distance in bytes between two cursors. The result is unsigned, so p1 below p2
            /// cannot give a negative count.
            /// </summary>
            public static uint operator -(BytePtr p1, BytePtr p2)
            {
                return p1.Offset - p2.Offset;
            }

            public static bool operator <(BytePtr p1, BytePtr p2)
            {
                return p1.Offset < p2.Offset;
            }

            public static bool operator <=(BytePtr p1, BytePtr p2)
            {
                return p1.Offset <= p2.Offset;
            }

            public static bool operator >(BytePtr p1, BytePtr p2)
            {
                return p1.Offset > p2.Offset;
            }

            public static bool operator >=(BytePtr p1, BytePtr p2)
            {
                return p1.Offset >= p2.Offset;
            }

            public static bool operator ==(BytePtr p1, BytePtr p2)
            {
                return p1.Offset == p2.Offset;
            }

            public static bool operator !=(BytePtr p1, BytePtr p2)
            {
                return p1.Offset != p2.Offset;
            }

            public override bool Equals(object o)
            {
                // Other types fall back to ValueType.Equals, which returns false for a different
                // type.
                if (o is BytePtr)
                    return ((BytePtr)o).Offset == Offset;
                return base.Equals(o);
            }

            public override int GetHashCode ()
            {
                return Offset.GetHashCode ();
            }

            /// <summary>
            /// Offset 0, the first byte of Rawdata.
            /// </summary>
            public static readonly BytePtr Zero = new BytePtr(0);
        }

        /// <summary>
        /// A cursor over 6-byte records in its own static Rawdata. Byte 0 is LoByte, byte 1 is
        /// HiByte, and bytes 2 to 5 hold a Model.Context offset. The indexer and the arithmetic
        /// operators move in whole records, so a delta of 1 is 6 bytes.
        /// </summary>
        internal struct IntPtr
        {
            public const int Size = 6;
            public uint Offset;
            public static byte[] Rawdata;

            public IntPtr(uint offset)
            {
                Offset = offset;
            }

            public byte LoByte
            {
                get {
                    return Rawdata[Offset+0];
                }

                set {
                    Rawdata[Offset+0] = value;
                }
            }

            public byte HiByte
            {
                get {
                    return Rawdata[Offset+1];
                }

                set {
                    Rawdata[Offset+1] = value;
                }
            }

            /// <summary>
            /// The four bytes are little-endian: bytes 0x10, 0x00, 0x01, 0x00 at +2 to +5 give
            /// offset 0x00010010 (65552). The setter writes the low byte first in the same order.
            /// </summary>
            public Model.Context Value {
            	get {
            		return new Model.Context(   ((uint)Rawdata[Offset+2])
            			| (((uint)Rawdata[Offset+3]) <<  8)
                        | (((uint)Rawdata[Offset+4]) << 16)
                        | (((uint)Rawdata[Offset+5]) << 24)
                    );
            	} set {
            		Rawdata[Offset+2] = (byte)value.Offset;
            		Rawdata[Offset+3] = (byte)(value.Offset >>  8);
                    Rawdata[Offset+4] = (byte)(value.Offset >> 16);
                    Rawdata[Offset+5] = (byte)(value.Offset >> 24);
            	}
            }

            public IntPtr this[int delta]
            {
                get {
                    // Returns the record delta places from this one: Offset 12 with delta 2 gives
                    // offset 24. Unlike BytePtr, the index yields a cursor, not a byte.
                    return new IntPtr((uint)(Offset+delta * 6));
                }
            }

            /// <summary>
            /// The byte offset is kept as is and is not divided by 6. The two cursors see the same
            /// bytes only when both Rawdata fields hold the same array.
            /// </summary>
            public static implicit operator IntPtr(BytePtr x)
            {
                return new IntPtr(x.Offset);
            }

            public static IntPtr operator +(IntPtr p, int delta)
            {
                p.Offset = (uint)(p.Offset+delta * 6);
                return p;
            }

            public static IntPtr operator ++(IntPtr p)
            {
                p.Offset += 6;
                return p;
            }

            public static IntPtr operator -(IntPtr p, int delta)
            {
                p.Offset = (uint)(p.Offset-delta * 6);
                return p;
            }

            public static IntPtr operator --(IntPtr p)
            {
                p.Offset -= 6;
                return p;
            }

            public static bool operator <=(IntPtr p1, IntPtr p2)
            {
                return p1.Offset <= p2.Offset;
            }

            public static bool operator >=(IntPtr p1, IntPtr p2)
            {
                return p1.Offset >= p2.Offset;
            }

            public static bool operator ==(IntPtr p1, IntPtr p2)
            {
                return p1.Offset == p2.Offset;
            }

            public static bool operator !=(IntPtr p1, IntPtr p2)
            {
                return p1.Offset != p2.Offset;
            }

            public override bool Equals(object o)
            {
                if (o is IntPtr)
                    return ((IntPtr)o).Offset == Offset;
                return base.Equals(o);
            }

            public override int GetHashCode ()
            {
                return Offset.GetHashCode ();
            }

            public static readonly IntPtr Zero = new IntPtr(0);
        }

        /// <summary>
        /// A small decoder state. bits holds a scaled value, shift is the scale, and numBits is a
        /// countdown that Normalize uses to raise the scale. InitDecoder has to run first, since
        /// the fields start at zero.
        /// </summary>
        internal class BitVector
        {
            private const byte MaxShift = 7;

            public byte numBits;
            public ushort bits;
            public byte shift;

            public void InitDecoder(uint val)
            {
                // Starts at scale 3 with a countdown of 7, so val 5 gives bits 40.
                shift = 3;
                bits  = (ushort)(val << shift);
                numBits = (byte)(8-1);
            }

            public uint Decode()
            {
                // The scaled-down value is taken from bits and subtracted from it, and a zero
                // result is reported as 1. With bits 40 and shift 3, result is 5, bits becomes 35
                // and 5 is returned. With bits 7 and shift 3, result is 0 and 1 is returned.
                uint result = (uint)(bits >> shift);
                bits -= (ushort)result;
                return result + (result != 0 ? 0u : 1u);
            }

            public void Normalize()
            {
                // Once shift reaches 7 the countdown stops and the scale stays fixed.
                if (shift < 7)
                {
                    if (--numBits == 0)
                    {
                        // When the countdown runs out, bits is doubled and the next countdown is 3
                        // << shift before shift rises. At shift 3 the next countdown is 24 and
                        // shift becomes 4; at shift 6 it is 192, which still fits a byte.
                        bits += bits;
                        numBits=(byte)(3 << shift++);
                    }
                }
            }
        }

        /// <summary>
        /// Writes tar entries to one output stream: a 512-byte header, then the data, then zero
        /// padding to the next 512 boundary. bufferSize is not a byte count here: it goes to
        /// TarHeader, which passes it to Encoding.GetEncoding as a code page number.
        /// </summary>
        internal class Tar
        {
            public const int DefaultOwnerId = 61;
            public const int DefaultGroupId = 61;
            public const int DefaultMode = 511;

            protected readonly int currentBufferSize;
            private readonly System.IO.Stream outStream;
            /// <summary>
            /// Scratch buffer for TransferData, which copies data in chunks of its length, 1024
            /// bytes.
            /// </summary>
            protected byte[] blockBuffer = new byte[1024];

            public Tar(System.IO.Stream outStream, int bufferSize)
            {
                if (outStream == null)
                    throw new System.ArgumentNullException("writeStream");

                if (!outStream.CanWrite)
                    throw new ZipException("Stream does not support writing.");

                this.currentBufferSize = bufferSize;
                this.outStream = outStream;
            }

            /// <summary>
            /// All writes go through this property, so a subclass can redirect them to another
            /// stream.
            /// </summary>
            protected virtual System.IO.Stream OutStream
            {
                get { return outStream; }
            }

            public virtual void Write(System.IO.Stream data, long dataLength, string name, int uid, int gid, int mode_val, System.DateTime modTime, char fileType)
            {
                if (data == null)
                    throw new System.ArgumentNullException("data");

                if (!data.CanRead)
                    throw new ZipException("CompressedStream does not support reading.");

                // dataLength is used three times, in this order: as the size written into the
                // header, as the byte count TransferData copies, and as the length PadZeroes
                // rounds up to a block boundary.
                WriteEntryHeader(name, modTime, dataLength, uid, gid, mode_val, fileType);
                TransferData(dataLength, data);
                PadZeroes(dataLength, false);
            }

            public void TransferData(long writeBytes, System.IO.Stream data)
            {
                // Full 1024-byte chunks are copied while more than one chunk remains; the strict >
                // sends an exact 1024 to the final read. For 2500 bytes, two chunks leave 452,
                // which the final read takes in one call.
                while (writeBytes > 0 && writeBytes > blockBuffer.Length)
                {
                    int writed;
                    // DataStream.Read returns true only after filling the whole count and throws
                    // on a short stream, so writed equals the chunk length here.
                    if (!DataStream.Read(blockBuffer, 0, blockBuffer.Length, out writed, data))
                        throw new ZipException("Read from stream failed.");

                    if (writed == 0)
                        break;

                    if (!DataStream.Write(blockBuffer, 0, writed, OutStream))
                        throw new ZipException("Failed to compress file '{0}'.");

                    writeBytes -= writed;
                }

                // The remainder, 1 to 1024 bytes, is read with one call sized to it.
                if (writeBytes > 0)
                {
                    int rc;
                    if (!DataStream.Read(blockBuffer, 0, (int)writeBytes, out rc, data))
                        throw new ZipException("Read from stream failed.");

                    if (rc == 0)
                    {
                        for (; writeBytes > 0; writeBytes--)
                        {
                            var b = new byte[1];
                            if (!DataStream.Write(b, 0, 1, OutStream))
                                throw new ZipException("Failed to compress file '{0}'.");
                        }
                    }
                    else {

                        if (!DataStream.Write(blockBuffer, 0, rc, OutStream))
                            throw new ZipException("Failed to compress file '{0}'.");
                    }
                }
            }

            internal virtual void WriteEntryHeader(string name, System.DateTime modTime, long writeBytes, int uid, int gid, int mode_val, char fileType)
            {
                // Each entry gets a fresh header, whose text encoding comes from
                // currentBufferSize.
                var hdr = new TarHeader(currentBufferSize);

                hdr.FileName = name;
                hdr.LastModTime = modTime;
                hdr.FileSize = writeBytes;
                hdr.OwnerId = uid;
                hdr.GroupId = gid;
                hdr.Mode = mode_val;
                hdr.TypeFlag = fileType;

                // BuildBuffer returns the header's own 512-byte array and hdr.Size is 512, so the
                // whole block is written.
                bool result = DataStream.Write(hdr.BuildBuffer(), 0, hdr.Size, OutStream);
                if (!result)
                    throw new ZipException("Failed to compress file '{0}'.");
            }

            public void PadZeroes(long writeBytes, bool padForZeroByteEntries)
            {
                // Only the part past the last full block needs padding: 700 bytes leaves 188, and
                // the loop then writes 324 zero bytes.
                writeBytes %= 512;

                // An exact multiple, including 0, gets no padding unless padForZeroByteEntries
                // asks for a full 512-byte zero block.
                if (writeBytes == 0 && !padForZeroByteEntries)
                    return;
                // Zeros are written one byte at a time through the same checked write.
                var b = new byte[1];

                while (writeBytes < 512)
                {
                    bool result = DataStream.Write(b, 0, 1, OutStream);
                    if (!result)
                        throw new ZipException("Failed to compress file '{0}'.");
                    writeBytes++;
                }
            }
        }

        internal class TarLongLink
        {
            readonly int currentBufferSize;

            readonly TarHeader       entry;
            private string           path;

            public string Path {
                get {
                    return path;
                }

                set {
                    path = value;
                }
            }

            public TarLongLink(int bufferSize)
            {
                this.currentBufferSize = bufferSize;
                entry              = new TarHeader(currentBufferSize);
                entry.FileName     = "././@LongLink";
                entry.TypeFlag  = 'L';
                entry.LastModTime  = System.DateTime.Now;
            }

            public void Write(System.IO.Stream outstream)
            {
                    // The entry size comes from the encoded byte count. A fresh Tar on the same
                    // stream then writes the header, the bytes and the padding.
                    var data = new System.IO.MemoryStream(System.Text.Encoding.GetEncoding(currentBufferSize).GetBytes(path));
                   Tar tw = new Tar(outstream, currentBufferSize);
                   tw.Write(data, data.Length, entry.FileName, entry.OwnerId, entry.GroupId, entry.Mode, entry.LastModTime, entry.TypeFlag);
            }

            public int GetHeaderAndDataSize()
            {
                // One header block plus the path rounded up to whole 512-byte blocks, counted in
                // characters. A 130-character path gives 512 + 0 + 512 = 1024, 512 gives 512 + 512
                // + 0 = 1024, and 513 gives 1536.
                return 512 + (path.Length / 512) * 512 + ((path.Length % 512) == 0 ? 0 : 512);
            }
        }

        /// <summary>
        /// Builds and parses one 512-byte header block with fields at fixed offsets: name at 0 (100
        /// bytes), mode 100, owner 108, group 116, size 124, modification time 136, checksum 148
        /// and type flag 156. Numbers are written as zero-padded octal text. The same blockBuffer
        /// is filled by BuildBuffer, handed out by GetBuffer and read by
        /// CalculateFileValuesFromNewBuffer.
        /// </summary>
        internal class TarHeader : TarHeaderBase
        {
            protected const int NameMaxLength = 100;

            protected readonly int currentBufferSize;
            private string name;
            private long checkSumField;
            internal int groupId;
            internal System.DateTime lastModTime;
            internal int modeVal;
            internal long fileSize;
            internal int ownerId;
            internal char typeFlag;
            private readonly byte[] blockBuffer = new byte[512];
            /// <summary>
            /// Times are stored as whole seconds counted from this base.
            /// </summary>
            protected readonly System.DateTime TimeBase = new System.DateTime(1970, 1, 1, 0, 0, 0);

            public TarHeader(int bufferSize)
            {
                currentBufferSize = bufferSize;
                // These defaults are the same values as Tar's constants; Mode 511 is octal 777.
                Mode = 511;
                OwnerId = 61;
                GroupId = 61;
            }

            public virtual string FileName
            {
                get
                {
                    // Embedded NUL characters are removed, and a name that was never set throws
                    // rather than returning null.
                    if (name != null)
                        return name.Replace("\0", string.Empty);

                    throw new System.ArgumentNullException("FileName");
                }
                set
                {
                    if (string.IsNullOrEmpty(value))
                        throw new System.ArgumentNullException("value");

                    // Names longer than 100 characters are rejected rather than cut, so the
                    // Substring that follows never shortens the name.
                    if (value.Length > NameMaxLength)
                        throw new ZipException(string.Format("Name too long. It must be less than '{0}' characters.", NameMaxLength));

                    name = value.Substring(0, System.Math.Min(NameMaxLength, value.Length));
                }
            }

            public int GroupId
            {
                get { return groupId; }
                set { groupId = value; }
            }

            public string GroupIdString
            {
                // Seven octal digits, padded on the left with '0': GroupId 61 becomes 0000075.
                get { return ToFixedWidthOctalString(System.Convert.ToString(GroupId, 8), 7, '0', whitespace: true); }
            }

            public virtual string GroupIdAsString
            {
                get { return GroupId.ToString(); }
                set { GroupId = int.Parse(value); }
            }

            public string CheckSumAsOctalString
            {
                // Only six digits. BuildBuffer writes them at 148, and the two spaces SetChecksum
                // left at 154 and 155 stay in place.
                get { return ToFixedWidthOctalString(System.Convert.ToString(checkSumField, 8), 6, '0', whitespace: true); }
            }

            public virtual int Size
            {
                get { return 512; }
            }

            public System.DateTime LastModTime
            {
                get { return lastModTime; }
                set { lastModTime = value; }
            }

            public string LastModTimeAsString
            {
                // Seconds since TimeBase, truncated, as 11 octal digits: a time 64 seconds after
                // TimeBase becomes 00000000100.
                get { return ToFixedWidthOctalString(System.Convert.ToString((long)(LastModTime - TimeBase).TotalSeconds, 8), 11, '0', whitespace: true); }
            }

            public int Mode
            {
                get { return modeVal; }
                set { modeVal = value; }
            }

            public string ModeAsString
            {
                get { return ToFixedWidthOctalString(System.Convert.ToString(Mode, 8), 7, '0', whitespace: true); }
            }

            public long FileSize
            {
                get { return fileSize; }
                set { fileSize = value; }
            }

            public string FileSizeString
            {
                // Eleven octal digits: a size of 1000 bytes becomes 00000001750.
                get { return ToFixedWidthOctalString(System.Convert.ToString(FileSize, 8), 11, '0', whitespace: true); }
            }

            public int OwnerId
            {
                get { return ownerId; }
                set { ownerId = value; }
            }

            public char TypeFlag
            {
                get { return typeFlag; }
                set { typeFlag = value; }
            }

            public string OwnerIdString
            {
                get { return ToFixedWidthOctalString(System.Convert.ToString(OwnerId, 8), 7, '0', whitespace: true); }
            }

            public virtual string OwnerIdAsString
            {
                get { return OwnerId.ToString(); }
                set { OwnerId = int.Parse(value); }
            }

            /// <summary>
            /// Hands out the internal block, so a caller can fill it before calling
            /// CalculateFileValuesFromNewBuffer. BuildBuffer overwrites it.
            /// </summary>
            public byte[] GetBuffer() { return blockBuffer; }

            /// <summary>
            /// Clears the block, writes each field, and writes the checksum last, because the sum
            /// covers every byte of the block. The returned array is the header's own buffer, so a
            /// later call overwrites it.
            /// </summary>
            public virtual byte[] BuildBuffer()
            {
                System.Text.Encoding byteEncoder = System.Text.Encoding.GetEncoding(currentBufferSize);

                for (int i = 0; i < 512; i++)
                {
                    blockBuffer[i] = 0;
                }

                if (string.IsNullOrEmpty(name))
                    throw new System.ArgumentNullException("FileName");

                if (name.Length > NameMaxLength)
                    throw new ZipException(string.Format("Name too long. It must be less than '{0}' characters.", NameMaxLength));

                // A 100-character name fills the field with no terminator. A shorter name is
                // padded on the right with NUL up to 100 characters.
                if (name.Length == NameMaxLength)
                    byteEncoder.GetBytes(name).CopyTo(blockBuffer, 0);

                else
                    byteEncoder.GetBytes(ToFixedWidthOctalString(name, NameMaxLength, '\0', whitespace: false)).CopyTo(blockBuffer, 0);

                // Each field string is shorter than its slot, so the slot's last byte keeps the
                // zero from the clearing loop. For example, mode 0000777 fills 100 to 106 and 107
                // stays 0.
                byteEncoder.GetBytes(ModeAsString).CopyTo(blockBuffer, 100);
                byteEncoder.GetBytes(OwnerIdString).CopyTo(blockBuffer, 108);
                byteEncoder.GetBytes(GroupIdString).CopyTo(blockBuffer, 116);
                byteEncoder.GetBytes(FileSizeString).CopyTo(blockBuffer, 124);
                byteEncoder.GetBytes(LastModTimeAsString).CopyTo(blockBuffer, 136);

                byteEncoder.GetBytes(new[] { TypeFlag }).CopyTo(blockBuffer, 156);

                // SetChecksum puts eight spaces at 148 before summing, so the checksum field is
                // counted as spaces.
                SetChecksum(blockBuffer);
                byteEncoder.GetBytes(CheckSumAsOctalString).CopyTo(blockBuffer, 148);

                return blockBuffer;
            }

            /// <summary>
            /// Parses the fields back from blockBuffer. It returns whether the stored checksum
            /// matches either the unsigned sum or the SetChecksumOld sum. An empty name makes the
            /// FileName setter throw, while numbers that fail to parse fall back to defaults.
            /// </summary>
            public virtual bool CalculateFileValuesFromNewBuffer()
            {
                var byteDecoder = System.Text.Encoding.GetEncoding(currentBufferSize);
                FileName = TruncateString(byteDecoder.GetString(blockBuffer, 0, 100));


                int mode;
                try {
                    // Octal text is first parsed as a decimal number and then reread in base 8:
                    // "0000755" gives int 755, then 493. Any failure, including a digit 8 or 9,
                    // leaves the fallback value.
                    mode = int.Parse(TruncateString(byteDecoder.GetString(blockBuffer, 100, 7)));
                    Mode = System.Convert.ToInt32(mode.ToString(), 8);
                }
                catch {
                    Mode = 32759;
                }

                int ownerId;
                try {
                    ownerId = int.Parse(TruncateString(byteDecoder.GetString(blockBuffer, 108, 7)));
                    OwnerId = System.Convert.ToInt32(ownerId.ToString(), 8);
                }
                catch {
                    OwnerId = 61;
                }

                int groupId;
                try
                {
                    groupId = int.Parse(TruncateString(byteDecoder.GetString(blockBuffer, 116, 7)));
                    GroupId = System.Convert.ToInt32(groupId.ToString(), 8);
                }
                catch
                {
                    GroupId = 61;
                }

                // One byte at 156; a NUL or a space there yields '0'.
                TypeFlag   = TruncateString(byteDecoder.GetString(blockBuffer, 156, 1)).Length > 0 ? System.Convert.ToChar(TruncateString(byteDecoder.GetString(blockBuffer, 156, 1))) : '0';

                long fileSize;
                // When the high bit of byte 124 is set, the size is a binary 64-bit big-endian
                // number in bytes 128 to 135, converted to host order. Otherwise it is read as 11
                // octal digits.
                if ((blockBuffer[124] & 128) == 128)
                {
                    fileSize = System.BitConverter.ToInt64(blockBuffer, 128);
                    FileSize = System.Net.IPAddress.NetworkToHostOrder(fileSize);
                }
                else
                {
                    try
                    {
                        fileSize = long.Parse(TruncateString(byteDecoder.GetString(blockBuffer, 124, 11)));
                        FileSize = System.Convert.ToInt64(fileSize.ToString(), 8);
                    }
                    catch
                    {
                        FileSize = 0;
                    }
                }

                long lastModTime;
                try {
                    lastModTime  = long.Parse(TruncateString(byteDecoder.GetString(blockBuffer, 136, 11)));
                }
                catch {
                    lastModTime = 0;
                }
                // This conversion sits outside the try, so it also runs on the fallback 0, which
                // maps to TimeBase.
                lastModTime = System.Convert.ToInt64(lastModTime.ToString(), 8);
                LastModTime = TimeBase.AddSeconds(lastModTime);

                int checkSum;

                try {
                    // Only the digits of the 8-byte checksum field are kept, so spaces and NULs in
                    // any position are dropped before the octal reread.
                    var checksumBuilder = new System.Text.StringBuilder(byteDecoder.GetString(blockBuffer, 148, 8));
                    for (var i = 0; i < checksumBuilder.Length; i++)
                    {
                        if (!char.IsDigit(checksumBuilder.ToString(), i))
                        {
                            checksumBuilder.Remove(i, 1);
                            i--;
                        }
                    }
                    checkSum = int.Parse(TruncateString(checksumBuilder.ToString()));

                }
                catch {
                    checkSum = 0;
                }

                checkSum = System.Convert.ToInt32(checkSum.ToString(), 8);
                // Recomputing overwrites bytes 148 to 155 of blockBuffer with spaces, so the
                // stored checksum text is gone after this call.
                SetChecksum(blockBuffer);

                if (checkSum == checkSumField)
                    return true;

                // If the unsigned sum differs, the sum from SetChecksumOld is compared instead.
                SetChecksumOld(blockBuffer);

                return checkSum == checkSumField;
            }

            /// <summary>
            /// Sets the name directly, skipping the empty and length checks that FileName applies.
            /// </summary>
            internal void ChangeName(string name)
            {
                this.name = name;
            }

            protected virtual void SetChecksum(byte[] buffer)
            {
                // Bytes 148 to 155 count as spaces in the sum. Take a block that is all zero apart
                // from these spaces, with a code page that maps a space to 0x20: the sum is 8 x 32
                // = 256, written as 000400.
                System.Text.Encoding.GetEncoding(currentBufferSize).GetBytes("        ").CopyTo(buffer, 148);

                checkSumField = 0;

                for (int i = 0; i < buffer.Length; i++)
                {
                    byte b = buffer[i];
                    checkSumField += b;
                }
            }

            protected static string ToFixedWidthOctalString(string numberAsString, int width, char paddingCharacter, bool whitespace)
            {
                // Pads up to width, on the left when whitespace is true and on the right
                // otherwise. A string already at or over width comes back unchanged.
                for (int numberDigits = width - numberAsString.Length; numberDigits > 0; numberDigits--)
                {
                    numberAsString = whitespace ? paddingCharacter + numberAsString : numberAsString + paddingCharacter;
                }
                return numberAsString;
            }

            protected static string TruncateString(string stringToTruncate)
            {
                // Removes spaces and NULs from both ends only.
                return stringToTruncate.Trim(' ', '\0');
            }

            /// <summary>
            /// Works like SetChecksum, except that a byte with the high bit set subtracts its low
            /// seven bits: 0xE9 subtracts 0x69, which is 105.
            /// </summary>
            private void SetChecksumOld(byte[] buffer)
            {
                System.Text.Encoding.GetEncoding(currentBufferSize).GetBytes("        ").CopyTo(buffer, 148);

                checkSumField = 0;

                for (int i = 0; i < buffer.Length; i++)
                {
                    byte b = buffer[i];
                    if ((0x80 & b) == 0x80)
                        checkSumField -= b ^ 0x80;

                    else
                        checkSumField += b;
                }
            }
        }

        /// <summary>
        /// Static checked wrappers around Stream.Write and Stream.Read. Write and Read do not touch
        /// the Instance singleton.
        /// </summary>
        internal class DataStream
        {
            private static DataStream instance;

            private DataStream() {}

            public static DataStream Instance()
            {
                if (instance == null)
                {
                    instance = new DataStream();
                }
                return instance;
            }

            public static bool Write(byte[] buffer, int index, int count, System.IO.Stream stream)
            {
                if (buffer == null)
                    throw new System.ArgumentNullException("buffer");

                if (stream == null)
                    throw new System.ArgumentNullException("stream");

                if (index < 0)
                    throw new System.ArgumentOutOfRangeException("offset");

                if (count < 0)
                    throw new System.ArgumentOutOfRangeException("count");

                // Arguments are checked before the stream is touched, so a bad range throws
                // ArgumentOutOfRangeException without writing anything.
                if (buffer.Length < index)
                    throw new System.ArgumentOutOfRangeException("offset");

                if (buffer.Length < index + count)
                    throw new System.ArgumentOutOfRangeException("count");

                if (!stream.CanWrite)
                    throw new ZipException("Stream does not support writing.");

                bool error = false;
                bool retry;

                // Each path leaves the loop after one pass. A completed write clears retry, and an
                // ObjectDisposedException breaks out with retry set, so a disposed stream gives
                // false instead of an exception. Other exceptions from the stream reach the
                // caller.
                do
                {
                    try
                    {
                        stream.Write(buffer, index, count);
                        retry = false;
                    }
                    catch (System.ObjectDisposedException)
                    {
                        retry = true;
                        break;
                    }
                } while (retry && !error);

                return !retry;
            }

            /// <summary>
            /// Reads exactly count bytes into buffer at index, or throws ZipException. A true
            /// result therefore always means readed equals count.
            /// </summary>
            public static bool Read(byte[] buffer, int index, int count, out int readed, System.IO.Stream stream)
            {
                if (buffer == null)
                    throw new System.ArgumentNullException("buffer");

                if (stream == null)
                    throw new System.ArgumentNullException("stream");

                if (index < 0)
                    throw new System.ArgumentOutOfRangeException("offset");

                if (count < 0)
                    throw new System.ArgumentOutOfRangeException("count");

                if (buffer.Length < index)
                    throw new System.ArgumentOutOfRangeException("offset");

                if (buffer.Length < index + count)
                    throw new System.ArgumentOutOfRangeException("count");

                if (!stream.CanRead)
                    throw new ZipException("CompressedStream does not support reading.");

                readed = 0;
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                byte[] temp_buffer = new byte[count];
                var error = false;
                bool retry;
                do
                {
                    try
                    {
                        // The first read may return fewer bytes than asked. The inner loop keeps
                        // reading the rest until count is reached or the stream returns 0. Reading
                        // 1024 bytes from a stream that gives 600 and then 424 ends with readed at
                        // 1024.
                        readed = stream.Read(temp_buffer, 0, count);
                        if (readed > 0)
                        {
                            ms.Write(temp_buffer, 0, readed);
                            while ((count - readed) > 0)
                            {
                                int dummy = stream.Read(temp_buffer, 0, count - readed);
                                if (dummy == 0)
                                    break;

                                ms.Write(temp_buffer, 0, dummy);
                                readed += dummy;
                            }
                        }
                        retry = false;
                    }
                    catch (System.ObjectDisposedException)
                    {
                        retry = true;
                        break;
                    }
                } while (retry && !error);

                ms.Seek(0, System.IO.SeekOrigin.Begin);

                // A short stream, or a disposed one with count above 0, ends here. A stream that
                // stops after 600 of 1024 bytes is reported as '1024:600'.
                if (ms.Length != count)
                    throw new ZipException(string.Format("The archive is either in unknown format or damaged. Invalid readed bytes count '{0}:{1}'.", count, ms.Length), ZipExceptionStatus.InvalidOperation);

                // Bytes are collected in a separate array first, so buffer changes only after the
                // full count has arrived.
                System.Buffer.BlockCopy(ms.ToArray(), 0, buffer, index, (int)ms.Length);

                return !retry;
            }
        }
    }
}
