/*
 * Frames, parses and checks YMODEM-style blocks held in one reusable byte buffer: a header byte at
 * offset 0, the packet number and its complement at 1 and 2, the data from offset 3, then a
 * two-byte CRC sent high byte first. On the receiving side, Receive fills the buffer from an
 * ITransferInput until a packet is complete or faulty, and Consume then drops that packet and
 * keeps any bytes after it for the next call. ParseHeader and WriteData read a received packet's
 * data. BuildHeader, BuildEndOfBatch and BuildEndOfTransmission fill the buffer for Send.
 * errorCount is shared by every check that calls CanRetry and is reset after each good packet.
 */
using ComponentPro;
using System;
using System.IO;
using System.Text;
namespace ComponentPro.Net.Terminal
{
    internal partial class YmodemPacket
    {
        private static readonly Encoding FileNameEncoding;
        private static readonly DateTime UnixEpoch;
        /// <summary>
        /// Count of bytes currently buffered, which may run past the current packet into the next
        /// one.
        /// </summary>
        private int length;
        private readonly byte[] buffer;
        /// <summary>
        /// A value below zero means the header byte has not been read yet; Consume resets it to -1.
        /// </summary>
        private int dataLength;
        private int packetId;
        private int errorCount;
        /// <summary>
        /// The CRC covers only the data bytes, so a mismatch returns false while retries remain and
        /// throws once CanRetry refuses.
        /// </summary>
        private bool VerifyCrc()
        {
            this.crc.Reset();
            this.crc.Update(this.buffer, 3, this.DataLength);
            ushort crc = (ushort)(((int)this.buffer[this.DataLength + 3] << 8) ^ (int)this.buffer[this.DataLength + 4]);
            if ((int)crc == this.crc.Value) {
                return true;
            }
            if (!this.CanRetry()) {
                throw new TerminalException(TerminalExceptionStatus.ProcessingError, string.Format("Invalid packet checksum received.", new object[0]));
            }
            return false;
        }
        /// <summary>
        /// Returns the count from before the increment, so the first ten failures return true and
        /// the eleventh returns false; a good packet sets the count back to zero.
        /// </summary>
        public bool CanRetry()
        {
            int count;
            this.errorCount = (count = this.errorCount) + 1;
            return count < 10;
        }
        /// <summary>
        /// Builds a 133-byte block numbered 0 whose data and CRC bytes are all zero, which is also
        /// the shape that LastIdKOP reports.
        /// </summary>
        public void BuildEndOfBatch()
        {
            this.DataLength = 128;
            this.Id = 0;
            this.length = 133;
            this.buffer[0] = 1;
            Array.Clear(this.buffer, 1, 132);
            this.buffer[2] = 255;
        }
        public void BuildEndOfTransmission()
        {
            this.DataLength = 0;
            this.Id = -1;
            this.length = 1;
            this.buffer[0] = 4;
        }
        /// <summary>
        /// Once the header is known, only the current packet is copied (for example 133 bytes for a
        /// 128-byte block); before that, every buffered byte is copied.
        /// </summary>
        public byte[] ToArray()
        {
            if (this.length == 0) {
                return new byte[0];
            }
            byte[] result = new byte[(this.DataLength < 0) ? this.length : this.ExtraDataLen];
            Buffer.BlockCopy(this.buffer, 0, result, 0, result.Length);
            return result;
        }
        /// <summary>
        /// Header 1 selects 128 data bytes and 2 selects 1024. Header 4 and header 24 are
        /// single-byte packets with no data. Any other byte, 3 included, uses up one retry and
        /// returns -1.
        /// </summary>
        private int ReadDataLength()
        {
            byte header = this.buffer[0];
            switch (header) {
                case 1:
                    return 128;
                case 2:
                    return 1024;
                case 3:
                    if (!this.CanRetry()) {
                        throw new TerminalException(TerminalExceptionStatus.ProcessingError, string.Format("Invalid packet header received (0x{0:X2}).", this.buffer[0]));
                    }
                    return -1;
                case 4:
                    return 0;
            }
            if (header == 24) {
                return 0;
            }
            if (!this.CanRetry()) {
                throw new TerminalException(TerminalExceptionStatus.ProcessingError, string.Format("Invalid packet header received (0x{0:X2}).", this.buffer[0]));
            }
            return -1;
        }
        /// <summary>
        /// The header block holds a nul-terminated name, then a decimal size, then the modification
        /// time as octal seconds after UnixEpoch. Each field stays null if it is missing or
        /// malformed.
        /// </summary>
        public void ParseHeader(out string fileName, out long? fileSize, out DateTime? modified)
        {
            fileName = null;
            fileSize = null;
            modified = null;
            int index = 3;
            fileName = this.ParseString(ref index);
            fileSize = this.ParseNumber(ref index, 10);
            long? seconds = this.ParseNumber(ref index, 8);
            if (seconds.HasValue) {
                modified = new DateTime?(ComponentPro.Net.Terminal.YmodemPacket.UnixEpoch.AddSeconds((double)seconds.Value));
            }
        }
        /// <summary>
        /// Reads digits until a 0 byte, a space or the end of the data, for example "755" in radix
        /// 8 gives 7*64+5*8+5 = 493. Only the characters '0' to '9' are accepted, and any digit too
        /// large for the radix makes the whole field null.
        /// </summary>
        private long? ParseNumber(ref int index, int radix)
        {
            bool found = false;
            long value = 0L;
            while (index < this.DataLength + 3) {
                int digit = (int)this.buffer[index++];
                if (digit == 0 || digit == 32) {
                    break;
                }
                digit -= 48;
                if (digit < 0 || digit > radix - 1) {
                    return null;
                }
                value *= (long)radix;
                value += (long)digit;
                found = true;
            }
            if (found) {
                return new long?(value);
            }
            return null;
        }
        /// <summary>
        /// Leaves index just past the nul terminator so the next field starts there. An empty name
        /// gives null.
        /// </summary>
        private string ParseString(ref int index)
        {
            if (index >= this.DataLength + 3) {
                return null;
            }
            int start = index;
            int end;
            if ((end = Array.IndexOf<byte>(this.buffer, 0, index, this.DataLength + 3 - index)) < 0) {
                end = this.DataLength + 3;
            }
            index = end + 1;
            if (end > start) {
                return ComponentPro.Net.Terminal.YmodemPacket.FileNameEncoding.GetString(this.buffer, start, end - start);
            }
            return null;
        }
        /// <summary>
        /// Returns false when the buffer holds no 24 byte and no leading 7 byte, and in the 24 case
        /// also resets cancelCount; otherwise returns true and leaves the decision to the caller.
        /// </summary>
        internal bool CheckCancel(ref int cancelCount, ref int bellCount)
        {
            if (this.length == 0) {
                return false;
            }
            int end;
            if (this.buffer[0] == 7) {
                bellCount++;
                end = 1;
                if (bellCount > 7) {
                    cancelCount = 2;
                }
            } else {
                int position;
                if ((position = Array.IndexOf<byte>(this.buffer, 24, 0, this.length)) < 0) {
                    cancelCount = 0;
                    return false;
                }
                // A 24 at offset 0 continues a run counted on earlier calls, while one found later
                // starts a new run; each 24 right after it adds one. For example, bytes "A B 24 24
                // 8" give a count of 2.
                cancelCount = ((position != 0) ? 1 : (cancelCount + 1));
                end = position;
                while (++end < this.length && this.buffer[end] == 24) {
                    cancelCount++;
                }
            }
            // Once the count reaches 2, the 24 bytes, any following 8 bytes and everything before
            // them are dropped. In the example above all five bytes are removed.
            if (cancelCount >= 2) {
                while (end < this.length && this.buffer[end] == 8) {
                    end++;
                }
                this.length -= end;
                if (this.length > 0) {
                    Buffer.BlockCopy(this.buffer, end, this.buffer, 0, this.length);
                }
            }
            return true;
        }
        /// <summary>
        /// Keeps bytes that arrived after the current packet by moving them to the front. If the
        /// packet size is unknown or covers the whole buffer, everything is discarded.
        /// </summary>
        public void Consume()
        {
            if (this.ExtraDataLen >= 0 && this.ExtraDataLen < this.length) {
                this.length -= this.ExtraDataLen;
                Buffer.BlockCopy(this.buffer, this.ExtraDataLen, this.buffer, 0, this.length);
            } else {
                this.length = 0;
            }
            this.DataLength = -1;
            this.Id = -1;
        }
        /// <summary>
        /// On a faulty packet the loop stops without consuming it, so its bytes are among those put
        /// back to the reader.
        /// </summary>
        public int SkipPackets(ITransferInput reader)
        {
            bool error;
            while (this.Receive(reader, null, out error) && !error) {
                this.Consume();
            }
            if (this.length > 0) {
                reader.PutBack(this.buffer, 0, this.length);
            }
            return this.length;
        }
        /// <summary>
        /// Reads at most once per call. false means more bytes are needed, true with error set
        /// means the packet is bad, and true alone means a complete packet is buffered.
        /// </summary>
        public bool Receive(ITransferInput reader, byte? skipByte, out bool error)
        {
            error = false;
            if (this.buffer.Length - this.length > 0 && reader.Poll(1) > 0) {
                this.length += reader.Read(this.buffer, this.length, this.buffer.Length - this.length);
            }
            if (this.length == 0) {
                return false;
            }
            // Leading bytes equal to skipByte are dropped before the header is read.
            if (skipByte.HasValue) {
                int skipped = 0;
                while (skipped < this.length && this.buffer[skipped] == skipByte.Value) {
                    skipped++;
                }
                this.length -= skipped;
                if (this.length == 0) {
                    return false;
                }
                Buffer.BlockCopy(this.buffer, skipped, this.buffer, 0, this.length);
            }
            if (this.DataLength < 0) {
                this.DataLength = this.ReadDataLength();
                if (this.DataLength < 0) {
                    error = true;
                    return true;
                }
            }
            // Checked after ReadDataLength so that a 24 header, which that method sizes as zero,
            // is reported as an error and is not accepted as a packet.
            if (this.FirstEor) {
                error = true;
                return true;
            }
            if (this.DataLength == 0) {
                this.errorCount = 0;
                return true;
            }
            // The packet number is only checked once bytes 1 and 2 have arrived.
            if (this.length < 3) {
                return false;
            }
            if (this.Id < 0) {
                this.Id = this.ReadPacketId();
                if (this.Id < 0) {
                    error = true;
                    return true;
                }
            }
            if (this.length < this.ExtraDataLen) {
                return false;
            }
            if (!this.VerifyCrc()) {
                error = true;
                return true;
            }
            this.errorCount = 0;
            return true;
        }
        /// <summary>
        /// The number and the byte after it must add up to 255, for example 1 followed by 254.
        /// </summary>
        private int ReadPacketId()
        {
            byte id = this.buffer[1];
            if ((int)id == 255 - (int)this.buffer[2]) {
                return (int)id;
            }
            if (!this.CanRetry()) {
                throw new TerminalException(TerminalExceptionStatus.ProcessingError, string.Format("Invalid packet number received (0x{0:X2} 0x{1:X2}).", this.buffer[1], this.buffer[2]));
            }
            return -1;
        }
        public void Send(TransferWriter writer)
        {
            writer.Write(this.buffer, 0, this.length);
        }
        /// <summary>
        /// Trailing bytes of value 26 are treated as padding and not written; a block made entirely
        /// of them writes nothing and returns 0.
        /// </summary>
        public int WriteData(Stream stream, int offset, int count)
        {
            int end = offset + count;
            while (count > 0 && this.buffer[--end] == 26) {
                count--;
            }
            if (count == 0) {
                return 0;
            }
            stream.Write(this.buffer, offset, count);
            return count;
        }
        /// <summary>
        /// The name is cut to at most 128 bytes. The size and time are added only if they fit, and
        /// the time is written with a leading space after a size.
        /// </summary>
        public void BuildHeader(string fileName, long? fileSize, DateTime? modified)
        {
            this.DataLength = 128;
            this.Id = 0;
            byte[] nameBytes = ComponentPro.Net.Terminal.YmodemPacket.FileNameEncoding.GetBytes(fileName);
            int i = Math.Min(nameBytes.Length, 128);
            Buffer.BlockCopy(nameBytes, 0, this.buffer, 3, i);
            this.buffer[3 + i] = 0;
            i++;
            if (fileSize.HasValue) {
                string text = fileSize.ToString();
                if (i + text.Length < 128) {
                    byte[] bytes = ComponentPro.Net.Terminal.YmodemPacket.FileNameEncoding.GetBytes(text);
                    Buffer.BlockCopy(bytes, 0, this.buffer, 3 + i, bytes.Length);
                    i += bytes.Length;
                }
            }
            if (modified.HasValue) {
                // Times at or before UnixEpoch are left out. For example, size 1000 and a time 8
                // seconds after the epoch give "1000 10".
                long num = (long)(modified.Value - ComponentPro.Net.Terminal.YmodemPacket.UnixEpoch).TotalSeconds;
                if (num > 0L) {
                    string text2 = Convert.ToString(num, 8);
                    if (fileSize.HasValue) {
                        text2 = ' ' + text2;
                    }
                    if (i + text2.Length < 128) {
                        byte[] bytes2 = ComponentPro.Net.Terminal.YmodemPacket.FileNameEncoding.GetBytes(text2);
                        Buffer.BlockCopy(bytes2, 0, this.buffer, 3 + i, bytes2.Length);
                        i += bytes2.Length;
                    }
                }
            }
            if (i < 128) {
                Array.Clear(this.buffer, 3 + i, 128 - i);
            }
            this.length = 133;
            this.crc.Reset();
            this.crc.Update(this.buffer, 3, 128);
            this.buffer[0] = 1;
            this.buffer[1] = 0;
            this.buffer[2] = 255;
            this.buffer[this.length - 2] = (byte)((this.crc.Value & 65280) >> 8);
            this.buffer[this.length - 1] = (byte)(this.crc.Value & 255);
        }
        public int DataLength
        {
            get
            {
                return this.dataLength;
            }
            private set
            {
                this.dataLength = value;
            }
        }
        /// <summary>
        /// True when bytes beyond the current packet are buffered, or, before the header is known,
        /// when any bytes are buffered.
        /// </summary>
        public bool ExceedLen
        {
            get
            {
                if (this.DataLength >= 0) {
                    return this.length > this.ExtraDataLen;
                }
                return this.length > 0;
            }
        }
        /// <summary>
        /// Full packet size: for example 1029 bytes for a 1024-byte block, 1 for a single-byte
        /// packet, and -1 while the header is unread.
        /// </summary>
        public int ExtraDataLen
        {
            get
            {
                if (this.DataLength < 0) {
                    return -1;
                }
                if (this.DataLength != 0) {
                    return this.DataLength + 5;
                }
                return 1;
            }
        }
        public bool FirstEor
        {
            get
            {
                return this.buffer[0] == 24;
            }
        }
        public bool FirstErm
        {
            get
            {
                return this.buffer[0] == 4;
            }
        }
        public int Id
        {
            get
            {
                return this.packetId;
            }
            private set
            {
                this.packetId = value;
            }
        }
        public bool LastIdKOP
        {
            get
            {
                return this.DataLength > 0 && this.Id == 0 && this.buffer[3] == 0;
            }
        }
        /// <summary>
        /// 3 is the offset where data starts for sized blocks, 0 is used for single-byte packets
        /// and -1 while the header is unknown.
        /// </summary>
        public int LenType
        {
            get
            {
                if (this.DataLength < 0) {
                    return -1;
                }
                if (this.DataLength != 0) {
                    return 3;
                }
                return 0;
            }
        }
    }
}
