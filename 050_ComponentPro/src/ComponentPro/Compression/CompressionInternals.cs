/*
 * Supplies low-level helpers for compression and tar writing. Pointer and State are value-type
 * views over static byte arrays: Pointer addresses single bytes, and State reads 6-byte records
 * made of a symbol, a frequency and a successor offset. Each type has its own static Memory field,
 * which must be assigned before any byte is read or written. See2Context keeps a scaled running
 * estimate whose scale grows as it is updated. TarEntryWriter writes a tar entry as header, data
 * and zero padding to a 512-byte boundary, and LongLinkWriter uses it to emit a name-carrying
 * entry. All stream I/O goes through StreamHelper, which checks arguments and demands exact read
 * counts.
 */
using System;

namespace ComponentPro.Compression {
    /// <summary>
    /// Holds a 32-bit byte offset into Memory. Arithmetic and comparisons act only on that offset,
    /// and Size 1 means each step moves one byte.
    /// </summary>
    internal struct Pointer {
        public const int Size = 1;

        public uint Address;

        /// <summary>
        /// Shared by every Pointer value. The indexer reads and writes this array directly, so an
        /// offset outside its bounds throws IndexOutOfRangeException.
        /// </summary>
        public static byte[] Memory;

        public Pointer(uint address) {
            Address = address;
        }

        public byte this[int offset] {
            get {
                // The offset is signed and added to the widened address, so Address 10 with offset
                // -2 reads byte 8.
                return Memory[(long) (ulong) Address + offset];
            }
            set {
                Memory[(long) (ulong) Address + offset] = value;
            }
        }

        /// <summary>
        /// Conversions copy only the offset field of the other value; no bytes are moved.
        /// </summary>
        public static implicit operator Pointer(c_bf node) {
            return new Pointer(node.kb);
        }

        public static implicit operator Pointer(c_bg.c_a context) {
            return new Pointer(context.lf);
        }

        public static implicit operator Pointer(State state) {
            return new Pointer(state.Address);
        }

        /// <summary>
        /// The struct arrives by value, so only the returned copy moves. A sum below zero is
        /// truncated to uint and wraps.
        /// </summary>
        public static Pointer operator +(Pointer pointer, int offset) {
            pointer.Address = (uint) ((long) (ulong) pointer.Address + offset);
            return pointer;
        }

        public static Pointer operator +(Pointer pointer, uint offset) {
            pointer.Address = pointer.Address + offset;
            return pointer;
        }

        public static Pointer operator ++(Pointer pointer) {
            pointer.Address = pointer.Address + 1U;
            return pointer;
        }

        public static Pointer operator -(Pointer pointer, int offset) {
            pointer.Address = (uint) ((long) (ulong) pointer.Address - offset);
            return pointer;
        }

        public static Pointer operator -(Pointer pointer, uint offset) {
            pointer.Address = pointer.Address - offset;
            return pointer;
        }

        public static Pointer operator --(Pointer pointer) {
            pointer.Address = pointer.Address - 1U;
            return pointer;
        }

        /// <summary>
        /// Gives the byte distance as uint, so it wraps when right is above left: 3 minus 5 yields
        /// 4294967294.
        /// </summary>
        public static uint operator -(Pointer left, Pointer right) {
            return left.Address - right.Address;
        }

        public static bool operator <(Pointer left, Pointer right) {
            return left.Address < right.Address;
        }

        public static bool operator <=(Pointer left, Pointer right) {
            return left.Address <= right.Address;
        }

        public static bool operator >(Pointer left, Pointer right) {
            return left.Address > right.Address;
        }

        public static bool operator >=(Pointer left, Pointer right) {
            return left.Address >= right.Address;
        }

        public static bool operator ==(Pointer left, Pointer right) {
            return left.Address == right.Address;
        }

        public static bool operator !=(Pointer left, Pointer right) {
            return !(left.Address == right.Address);
        }

        public override bool Equals(object obj) {
            if (obj is Pointer)
                return ((Pointer) obj).Address == Address;
            return base.Equals(obj);
        }

        public override int GetHashCode() {
            return Address.GetHashCode();
        }

        public static readonly Pointer Zero = new Pointer(0);
    }

    /// <summary>
    /// Views a 6-byte record at Address: byte 0 is the symbol, byte 1 the frequency, and bytes 2 to
    /// 5 the successor offset.
    /// </summary>
    internal struct State {
        public const int Size = 6;

        public uint Address;

        public static byte[] Memory;

        public State(uint address) {
            Address = address;
        }

        public byte Symbol {
            get {
                return Memory[Address];
            }
            set {
                Memory[Address] = value;
            }
        }

        public byte Frequency {
            get {
                return Memory[Address + 1U];
            }
            set {
                Memory[Address + 1U] = value;
            }
        }

        /// <summary>
        /// The successor is stored little-endian: bytes 02 01 00 00 give 0x0102, which is 258.
        /// </summary>
        public c_bg.c_a Successor {
            get {
                return new c_bg.c_a(Memory[Address + 2U] | (uint) Memory[Address + 3U] << 8 | (uint) Memory[Address + 4U] << 16 | (uint) Memory[Address + 5U] << 24);
            }
            set {
                Memory[Address + 2U] = (byte) value.lf;
                Memory[Address + 3U] = (byte) (value.lf >> 8);
                Memory[Address + 4U] = (byte) (value.lf >> 16);
                Memory[Address + 5U] = (byte) (value.lf >> 24);
            }
        }

        /// <summary>
        /// Indexes whole records, not bytes: index 2 from Address 100 gives the record at 112.
        /// </summary>
        public State this[int index] {
            get {
                return new State((uint) ((long) (ulong) Address + index * 6));
            }
        }

        /// <summary>
        /// Keeps the byte offset and reads the bytes there as a record.
        /// </summary>
        public static implicit operator State(Pointer pointer) {
            return new State(pointer.Address);
        }

        /// <summary>
        /// The offset counts records and is multiplied by 6, so +1 from Address 100 gives 106.
        /// </summary>
        public static State operator +(State state, int offset) {
            state.Address = (uint) ((long) (ulong) state.Address + offset * 6);
            return state;
        }

        public static State operator ++(State state) {
            state.Address = state.Address + 6U;
            return state;
        }

        public static State operator -(State state, int offset) {
            state.Address = (uint) ((long) (ulong) state.Address - offset * 6);
            return state;
        }

        public static State operator --(State state) {
            state.Address = state.Address - 6U;
            return state;
        }

        public static bool operator <=(State left, State right) {
            return left.Address <= right.Address;
        }

        public static bool operator >=(State left, State right) {
            return left.Address >= right.Address;
        }

        public static bool operator ==(State left, State right) {
            return left.Address == right.Address;
        }

        public static bool operator !=(State left, State right) {
            return !(left.Address == right.Address);
        }

        public override bool Equals(object obj) {
            if (obj is State)
                return ((State) obj).Address == Address;
            return base.Equals(obj);
        }

        public override int GetHashCode() {
            return Address.GetHashCode();
        }

        public static readonly State Zero = new State(0U);
    }

    /// <summary>
    /// Summary holds an estimate scaled by 2 to the power Shift, and Count counts the updates left
    /// before the scale grows.
    /// </summary>
    internal class See2Context {
        private const byte PeriodBits = 7;

        public ushort Summary;

        public byte Shift;

        public byte Count;

        /// <summary>
        /// Sets the estimate at scale 3: initialValue 10 gives Summary 80, and Count starts at 7.
        /// The shift is truncated to 16 bits.
        /// </summary>
        public void Initialize(uint initialValue) {
            const byte initialShift = 3;
            Shift = initialShift;
            Summary = (ushort) (initialValue << initialShift);
            Count = PeriodBits;
        }

        /// <summary>
        /// Returns Summary &gt;&gt; Shift and subtracts that amount from Summary, so repeated calls
        /// decay it. With Summary 80 and Shift 3 it returns 10 and leaves 70. A zero mean is raised
        /// to 1 while Summary stays unchanged: Summary 5 with Shift 3 returns 1.
        /// </summary>
        public uint Mean() {
            uint mean = (uint) (Summary >> Shift);
            Summary = (ushort) (Summary - mean);
            int correction;
            if (mean != 0)
                correction = 0;
            else
                correction = 1;
            return (uint) (mean + (ulong) correction);
        }

        /// <summary>
        /// Below Shift 7, each call decrements Count. At zero, Summary doubles to match the higher
        /// scale, Shift rises by one, and Count resets to 3 &lt;&lt; old Shift: from Shift 3 that
        /// gives Shift 4 and Count 24. At Shift 7 the call does nothing. The doubling wraps modulo
        /// 65536.
        /// </summary>
        public void Update() {
            if (Shift < PeriodBits) {
                if ((Count = (byte) (Count - 1)) == 0) {
                    Summary += Summary;
                    const int countBase = 3;
                    byte oldShift;
                    Shift = (byte) ((oldShift = Shift) + 1);
                    Count = (byte) (countBase << oldShift);
                }
            }
        }
    }

    /// <summary>
    /// Writes tar entries to one output stream, copying data through the 1024-byte buffer.
    /// </summary>
    internal class TarEntryWriter {
        public const int ReservedValue = 61;

        public const int ReservedLimit = 61;

        public const int BlockMask = 511;

        protected readonly int codePage;

        private readonly System.IO.Stream outStream;

        protected byte[] buffer = new byte[1024];

        /// <summary>
        /// The code page is passed to c_et for header text. An unwritable stream fails here instead
        /// of at the first write.
        /// </summary>
        public TarEntryWriter(System.IO.Stream writeStream, int encodingCodePage) {
            if (writeStream == null)
                throw new ArgumentNullException("writeStream");
            if (!writeStream.CanWrite)
                throw new ZipException("Stream does not support writing.");
            codePage = encodingCodePage;
            outStream = writeStream;
        }

        /// <summary>
        /// Virtual so a subclass can route all header, data and padding bytes elsewhere.
        /// </summary>
        protected virtual System.IO.Stream OutStream {
            get {
                return outStream;
            }
        }

        /// <summary>
        /// The order is required: header, then exactly size data bytes, then zeros up to the next
        /// 512 boundary. For size 700, 324 zero bytes follow the data.
        /// </summary>
        public virtual void Write(System.IO.Stream data, long size, string fileName, int userId, int groupId, int mode, DateTime lastModification, char typeFlag) {
            if (data == null)
                throw new ArgumentNullException("data");
            if (!data.CanRead)
                throw new ZipException("CompressedStream does not support reading.");
            WriteHeader(fileName, lastModification, size, userId, groupId, mode, typeFlag);
            WriteData(size, data);
            WritePadding(size, false);
        }

        /// <summary>
        /// Copies full 1024-byte chunks while more than a buffer remains, then reads exactly the
        /// rest. For size 2500 that is 1024, 1024 and 452. StreamHelper.Read demands the full
        /// count, so a source shorter than size raises ZipException.
        /// </summary>
        public void WriteData(long size, System.IO.Stream source) {
            while (size > 0 && size > buffer.Length) {
                int read;
                if (!StreamHelper.Read(buffer, 0, buffer.Length, out read, source))
                    throw new ZipException("Read from stream failed.");
                if (read == 0)
                    break;
                if (!StreamHelper.Write(buffer, 0, read, OutStream))
                    throw new ZipException("Failed to compress file '{0}'.");
                size -= read;
            }
            if (size > 0) {
                int lastRead;
                if (!StreamHelper.Read(buffer, 0, (int) size, out lastRead, source))
                    throw new ZipException("Read from stream failed.");
                if (lastRead == 0)
                    // Fill the rest with zeroes
                    for (; size > 0; size--) {
                        byte[] zero = new byte[1];
                        if (!StreamHelper.Write(zero, 0, 1, OutStream))
                            throw new ZipException("Failed to compress file '{0}'.");
                    }
                else if (!StreamHelper.Write(buffer, 0, lastRead, OutStream))
                    throw new ZipException("Failed to compress file '{0}'.");
            }
        }

        /// <summary>
        /// Fills a c_et with the metadata and writes the first HeaderSize bytes of the array that
        /// c_4984aae returns.
        /// </summary>
        internal virtual void WriteHeader(string fileName, DateTime lastModification, long size, int userId, int groupId, int mode, char typeFlag) {
            c_et header = new c_et(codePage);
            header.FileName = fileName;
            header.LastModification = lastModification;
            header.SizeInBytes = size;
            header.UserId = userId;
            header.GroupId = groupId;
            header.Mode = mode;
            header.TypeFlag = typeFlag;
            byte[] headerBytes = header.c_4984aae();
            if (!StreamHelper.Write(headerBytes, 0, header.HeaderSize, OutStream))
                throw new ZipException("Failed to compress file '{0}'.");
        }

        /// <summary>
        /// Pads the entry to a multiple of 512 one zero byte at a time. Size 700 leaves 188, so 324
        /// zeros are written. When size is an exact multiple, only force writes anything, and then
        /// it writes a full 512-byte zero block.
        /// </summary>
        public void WritePadding(long size, bool force) {
            size %= 512;
            if (size == 0 && !force)
                return;
            while (size < 512) {
                byte[] zero = new byte[1];
                if (!StreamHelper.Write(zero, 0, 1, OutStream))
                    throw new ZipException("Failed to compress file '{0}'.");
                size++;
            }
        }
    }

    internal class LongLinkWriter {
        private readonly int codePage;

        private readonly c_et header;

        private string fileName;

        public string FileName {
            get {
                return fileName;
            }
            set {
                fileName = value;
            }
        }

        public LongLinkWriter(int encodingCodePage) {
            codePage = encodingCodePage;
            header = new c_et(encodingCodePage);
            header.FileName = "././@LongLink";
            header.TypeFlag = 'L';
            // The timestamp is fixed at construction, not when Write runs.
            header.LastModification = DateTime.Now;
        }

        /// <summary>
        /// Entry size is the encoded byte count, not the character count. Each call wraps the
        /// stream in a new TarEntryWriter.
        /// </summary>
        public void Write(System.IO.Stream stream) {
            byte[] nameBytes = System.Text.Encoding.GetEncoding(codePage).GetBytes(fileName);
            var data = new System.IO.MemoryStream(nameBytes);
            var writer = new TarEntryWriter(stream, codePage);
            writer.Write(data, nameBytes.Length, header.FileName, header.UserId, header.GroupId, header.Mode, header.LastModification, header.TypeFlag);
        }

        /// <summary>
        /// Counts 512 for the header plus the name rounded up to whole blocks: 600 bytes gives
        /// 1536, 512 bytes gives 1024, and an empty name gives 512.
        /// </summary>
        public int GetSize() {
            int length = System.Text.Encoding.GetEncoding(codePage).GetByteCount(fileName);
            return 512 + length / 512 * 512 + (length % 512 == 0 ? 0 : 512);
        }
    }

    /// <summary>
    /// Both I/O methods are static. GetInstance lazily creates one instance on its first call.
    /// </summary>
    internal class StreamHelper {
        private static StreamHelper instance;

        private StreamHelper() {
        }

        public static StreamHelper GetInstance() {
            if (instance == null)
                instance = new StreamHelper();
            return instance;
        }

        /// <summary>
        /// Checks the range before writing: a buffer of length 10 with offset 8 and count 3 throws
        /// ArgumentOutOfRangeException for "count". ObjectDisposedException is turned into a false
        /// result, and other stream exceptions propagate.
        /// </summary>
        public static bool Write(byte[] buffer, int offset, int count, System.IO.Stream stream) {
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            if (stream == null)
                throw new ArgumentNullException("stream");
            if (offset < 0)
                throw new ArgumentOutOfRangeException("offset");
            if (count < 0)
                throw new ArgumentOutOfRangeException("count");
            if (buffer.Length < offset)
                throw new ArgumentOutOfRangeException("offset");
            if (buffer.Length < offset + count)
                throw new ArgumentOutOfRangeException("count");
            if (!stream.CanWrite)
                throw new ZipException("Stream does not support writing.");
            bool cancelled = false;
            bool failed;
            do {
                try {
                    stream.Write(buffer, offset, count);
                    failed = false;
                } catch (ObjectDisposedException) {
                    failed = true;
                    break;
                }
            } while (failed && !cancelled);
            return !failed;
        }

        /// <summary>
        /// Reads until count bytes arrive or the stream ends, collecting them in a MemoryStream. On
        /// success it copies them into buffer at offset, and bytesRead returns the total. Count 0
        /// reads nothing and returns true.
        /// </summary>
        public static bool Read(byte[] buffer, int offset, int count, out int bytesRead, System.IO.Stream stream) {
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            if (stream == null)
                throw new ArgumentNullException("stream");
            if (offset < 0)
                throw new ArgumentOutOfRangeException("offset");
            if (count < 0)
                throw new ArgumentOutOfRangeException("count");
            if (buffer.Length < offset)
                throw new ArgumentOutOfRangeException("offset");
            if (buffer.Length < offset + count)
                throw new ArgumentOutOfRangeException("count");
            if (!stream.CanRead)
                throw new ZipException("CompressedStream does not support reading.");
            bytesRead = 0;
            var collected = new System.IO.MemoryStream();
            var chunk = new byte[count];
            bool cancelled = false;
            bool failed;
            do {
                try {
                    bytesRead = stream.Read(chunk, 0, count);
                    if (bytesRead > 0) {
                        collected.Write(chunk, 0, bytesRead);
                        // Handles short reads: with count 100 and a first read of 60, the next
                        // call asks for 40.
                        while (count - bytesRead > 0) {
                            int read = stream.Read(chunk, 0, count - bytesRead);
                            if (read == 0)
                                break;
                            collected.Write(chunk, 0, read);
                            bytesRead += read;
                        }
                    }
                    failed = false;
                } catch (ObjectDisposedException) {
                    failed = true;
                    break;
                }
            } while (failed && !cancelled);
            collected.Seek(0, System.IO.SeekOrigin.Begin);
            // Any total other than count is treated as a damaged archive, even at a clean end of
            // stream.
            if (collected.Length != count)
                throw new ZipException(string.Format("The archive is either in unknown format or damaged. Invalid readed bytes count '{0}:{1}'.", count, collected.Length), ZipExceptionStatus.InvalidOperation);
            // Copying happens only after the length check, so buffer is left untouched when the
            // read throws.
            Buffer.BlockCopy(collected.ToArray(), 0, buffer, offset, (int) collected.Length);
            return !failed;
        }
    }
}
