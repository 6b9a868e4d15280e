/*
 * Models an ICMP timestamp request of type 13. The parse constructor reads the identifier, the
 * sequence number and three 32-bit timestamps from the bytes that follow the base header, and
 * ToByteArray writes them back after the base bytes. Both paths go through ComputeChecksum.
 * Serializing zeroes Checksum before the sum is taken, and parsing requires the sum, with the
 * received Checksum included, to come out as 0. IsMessage pairs a TimestampReplyMessage with this
 * request.
 */
using System;
using System.IO;

namespace ComponentPro.Net
{
    public class TimestampMessage : IcmpMessage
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

        /// <summary>
        /// Folds the header word, the stored Checksum and every 16-bit half of the body into one
        /// sum for the base FoldChecksum(int). A parsed message therefore checks as zero when it
        /// is intact.
        /// </summary>
        private int ComputeChecksum()
        {
            // Type and code share one 16-bit word with the type in the high byte, so type 13 with
            // code 0 gives 0x0D00.
            int checksum = (this.MessageType << 8 | this.Code) + this.Checksum;
            checksum += identifier;
            checksum += SequenceNumber;

            // Each 32-bit timestamp is added as two 16-bit halves: 0x00012345 adds 0x0001 and then
            // 0x2345.
            checksum += originateTimestamp >> 16;
            checksum += originateTimestamp & 0xffff;
            checksum += receiveTimestamp >> 16;
            checksum += receiveTimestamp & 0xffff;
            checksum += transmitTimestamp >> 16;
            checksum += transmitTimestamp & 0xffff;

            return FoldChecksum(checksum);
        }

        public TimestampMessage()
        {
            // Only the type is set here. Identifier, sequence number and timestamps stay 0 until
            // they are assigned.
            this.MessageType = 13;
        }

        public TimestampMessage(byte[] bytes, ref int index,
                                ref int count)
            : base(bytes, ref index, ref count)
        {
            // Rejects bytes whose type, as read by the base constructor, is not a timestamp
            // request. This runs before the length check.
            if (this.MessageType != 13)
            {
                throw new IcmpException(
                    IcmpExceptionStatus.InvalidTimestampMessage);
            }

            // The body needs 16 bytes: two 16-bit fields followed by three 32-bit timestamps.
            if (count < 16)
            {
                throw new IcmpException(
                    IcmpExceptionStatus.TimestampMessageIsTooSmall);
            }

            // The stream covers only count bytes starting at index. Reading past the 16 needed
            // bytes therefore cannot reach data outside that window.
            using (BinaryReader reader =
                   new BinaryReader(
                           new MemoryStream(bytes, index, count)))
            {
                // The fields arrive in network byte order.
                this.identifier = ByteOrder.ReadUInt16(reader);
                this.sequenceNumber = ByteOrder.ReadUInt16(reader);
                this.originateTimestamp = ByteOrder.ReadUInt32(reader);
                this.receiveTimestamp = ByteOrder.ReadUInt32(reader);
                this.transmitTimestamp = ByteOrder.ReadUInt32(reader);
            }

            // All remaining bytes are consumed, not only 16. The caller's index ends after any
            // trailing data and count becomes 0.
            index += count;
            count = 0;

            // The check comes after the fields are read because the sum needs them. If it throws,
            // index and count have already been advanced.
            if (ComputeChecksum() != 0)
            {
                throw new IcmpException(
                    IcmpExceptionStatus.TimestampMessageChecksumIsInvalid);
            }
        }

        public override byte[] ToByteArray()
        {
            // Zeroing Checksum first keeps the old value out of the sum, so the new checksum
            // depends only on the other fields.
            this.Checksum = 0;
            this.Checksum = ComputeChecksum();

            // This is called after Checksum is assigned, so the base serialization sees the new
            // value.
            byte[] baseBytes = base.ToByteArray();
            // The 16 body bytes are appended to the base bytes; an 8-byte base result, for
            // example, gives a 24-byte array.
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

        /// <summary>
        /// Only the low 16 bits of each field are compared, matching the 16-bit wire fields: an
        /// identifier of 0x10001 matches a reply whose identifier is 1.
        /// </summary>
        public override bool IsMessage(TimestampReplyMessage response)
        {
            return ((Int16)this.identifier == (Int16)response.Identifier) &&
                   ((Int16)this.sequenceNumber == (Int16)response.SequenceNumber);
        }
    }
}
