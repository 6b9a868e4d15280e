/*
 * Models an ICMP timestamp reply of type 14, with the same 16-byte body and the same checksum
 * scheme as the request class. The parse constructor validates the type, the length and finally
 * the checksum. ToByteArray recomputes the checksum before writing the header and body. The class
 * has no matching logic of its own, and a TimestampMessage decides whether a reply belongs to it.
 */
using System;
using System.IO;

namespace ComponentPro.Net
{
    public class TimestampReplyMessage : IcmpMessage
    {
        private int identifier;
        private int sequenceNumber;
        private int originateTimestamp;
        private int receiveTimestamp;
        private int transmitTimestamp;

        public int Identifier
        {
            get { return identifier; }
            set { identifier = value; }
        }

        public int SequenceNumber
        {
            get { return sequenceNumber; }
            set { sequenceNumber = value; }
        }

        public int OriginateTimestamp
        {
            get { return originateTimestamp; }
            set { originateTimestamp = value; }
        }

        public int ReceiveTimestamp
        {
            get { return receiveTimestamp; }
            set { receiveTimestamp = value; }
        }

        public int TransmitTimestamp
        {
            get { return transmitTimestamp; }
            set { transmitTimestamp = value; }
        }

        private int ComputeChecksum()
        {
            // The type and code word for a reply is 0x0E00 when the code is 0. The stored Checksum
            // is included so that an intact parsed message folds to 0.
            int checksum = (this.MessageType << 8 | this.Code) + this.Checksum;
            checksum += identifier;
            checksum += sequenceNumber;
            
            // The timestamps are summed as high and low 16-bit halves, in the same order in which
            // they are written.
            checksum += originateTimestamp >> 16;
            checksum += originateTimestamp & 0xffff;
            checksum += receiveTimestamp >> 16;
            checksum += receiveTimestamp & 0xffff;
            checksum += transmitTimestamp >> 16;
            checksum += transmitTimestamp & 0xffff;

            return FoldChecksum(checksum);
        }

        public TimestampReplyMessage()
        {
            // The type is fixed to 14 and every other field starts at 0.
            this.MessageType = 14;
        }

        public TimestampReplyMessage(byte[] bytes, ref int index,
                                     ref int count)
            :base(bytes, ref index, ref count)
        {
            // The type check comes first, so a request of type 13 fails here rather than at the
            // size or checksum test.
            if (this.MessageType != 14)
            {
                throw new IcmpException(
                    IcmpExceptionStatus.InvalidTimestampReplyMessage);
            }

            // Sixteen bytes cover the identifier, the sequence number and the three timestamps.
            if (count < 16)
            {
                throw new IcmpException(
                    IcmpExceptionStatus.TimestampReplyMessageIsTooSmall);
            }

            // Each value is read in network byte order through ByteOrder, and the order matches
            // the writes in ToByteArray.
            using (BinaryReader reader =
                   new BinaryReader(
                           new MemoryStream(bytes, index, count)))
            {
                this.identifier = ByteOrder.ReadUInt16(reader);
                this.sequenceNumber = ByteOrder.ReadUInt16(reader);
                this.originateTimestamp = ByteOrder.ReadUInt32(reader);
                this.receiveTimestamp = ByteOrder.ReadUInt32(reader);
                this.transmitTimestamp = ByteOrder.ReadUInt32(reader);
            }

            // The rest of the buffer counts as consumed, even when it is longer than 16 bytes.
            index += count;
            count = 0;

            // The checksum can only be verified once every field has been read. A failure still
            // leaves index advanced.
            if (ComputeChecksum() != 0)
            {
                throw new IcmpException(
                    IcmpExceptionStatus.TimestampReplyMessageChecksumIsInvalid);
            }
        }

        public override byte[] ToByteArray()
        {
            // Clearing Checksum before summing makes the result depend only on the header word and
            // the body.
            this.Checksum = 0;
            this.Checksum = ComputeChecksum();

            byte[] baseBytes = base.ToByteArray();
            // The array has room for the base bytes plus the 16-byte body.
            int icmpMessageSize = baseBytes.Length + 16;

            byte[] bytes = new byte[icmpMessageSize];

            using (BinaryWriter writer =
                   new BinaryWriter(new MemoryStream(bytes)))
            {
                writer.Write(baseBytes);
                ByteOrder.WriteUInt16(writer, identifier);
                ByteOrder.WriteUInt16(writer, sequenceNumber);
                ByteOrder.WriteUInt32(writer, originateTimestamp);
                ByteOrder.WriteUInt32(writer, receiveTimestamp);
                ByteOrder.WriteUInt32(writer, transmitTimestamp);
            }

            return bytes;
        }
    }
}
