/*
 * Parses an MD resource record whose data is read as one mail-agent string. After
 * RecordHelper.ReadHeader has taken the header and copied the data, the constructor moves index
 * back to the data start. It reads the string with c_c.c_c451aec8 and then restores the saved
 * index and count, leaving the caller's cursor just past the record.
 */
namespace ComponentPro.Net
{
    using System;

    public class MDRecord : IDnsResourceRecord
    {
        private readonly string mailAgent;
        private readonly DnsQueryClass recordClass;
        private readonly byte[] rawData;
        private readonly string name;
        private readonly int ttl;
        private readonly DnsRecordType type;

        internal MDRecord(byte[] buffer, ref int index, ref int count)
        {
            RecordHelper.ReadHeader(buffer, ref index, ref count, ref this.name, ref this.type, ref this.recordClass, ref this.ttl, ref this.rawData);
            int num = index;
            int num2 = count;
            // Only index steps back by the data length. count is untouched because the string read
            // does not take it.
            index -= this.rawData.Length;
            this.mailAgent = c_c.c_c451aec8(buffer, ref index);
            // Putting num back means the caller's next read starts after this record, not wherever
            // the string read stopped.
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

        public string MailAgent
        {
            get
            {
                return this.mailAgent;
            }
        }

        public override string ToString()
        {
            return string.Format(null, "MD record: {0}, MailAgent: {1}", RecordHelper.FormatBase(this), this.mailAgent);
        }
    }
}
