/*
 * Parses an A resource record from a message buffer into an IPv4 address plus the shared header
 * values. RecordHelper.ReadHeader consumes the header and copies the record data. The constructor
 * then steps back over that data to decode it from the buffer itself. Finally it restores the
 * cursor, so the caller continues right after the record.
 */
namespace ComponentPro.Net
{
    using System;
    using System.Net;

    public class ARecord : IDnsResourceRecord
    {
        private readonly System.Net.IPAddress address;
        private readonly DnsQueryClass recordClass;
        private readonly byte[] rawData;
        private readonly string name;
        private readonly int ttl;
        private readonly DnsRecordType type;

        /// <summary>
        /// On return, index and count are as ReadHeader left them: index just past the record data,
        /// and count reduced by the same amount.
        /// </summary>
        internal ARecord(byte[] buffer, ref int index, ref int count)
        {
            global::RecordHelper.ReadHeader(buffer, ref index, ref count, ref this.name, ref this.type, ref this.recordClass, ref this.ttl, ref this.rawData);
            int num = index;
            int num2 = count;
            // Rewind to the first data byte. With 4 data bytes and ReadHeader ending at index 50,
            // index becomes 46 and count grows by 4.
            index -= this.rawData.Length;
            count += this.rawData.Length;
            using (System.IO.BinaryReader reader = new System.IO.BinaryReader(new System.IO.MemoryStream(buffer, index, count)))
            {
                // The data must be exactly four bytes. Any other length raises DnsException with
                // MsgBufferError before anything is read.
                if ((this.rawData.Length < 4) || (this.rawData.Length > 4))
                {
                    throw new DnsException(DnsExceptionStatus.MsgBufferError, new object[0]);
                }
                // BinaryReader reads the four bytes in little-endian order, and that value is
                // handed to IPAddress(long).
                this.address = new System.Net.IPAddress((long)reader.ReadUInt32());
            }
            index = num;
            count = num2;
        }

        public DnsQueryClass Class
        {
            get
            {
                return this.recordClass;
            }
        }

        public byte[] RawData
        {
            get
            {
                return this.rawData;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public int TTL
        {
            get
            {
                return this.ttl;
            }
        }

        public DnsRecordType Type
        {
            get
            {
                return this.type;
            }
        }

        public System.Net.IPAddress Address
        {
            get
            {
                return this.address;
            }
        }

        public override string ToString()
        {
            return string.Format(null, "A record: {0}, Address: {1}", RecordHelper.FormatBase(this), this.address);
        }
    }
}
