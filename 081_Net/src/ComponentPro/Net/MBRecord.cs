/*
 * Parses an MB resource record whose data holds one mailbox string. RecordHelper.ReadHeader reads
 * the header and copies the data. The constructor rewinds index by the data length and reads the
 * string with c_c.c_c451aec8. It then restores index and count, so the caller resumes right after
 * the record.
 */
namespace ComponentPro.Net
{
    using System;

    public class MBRecord : IDnsResourceRecord
    {
        private readonly string mailbox;
        private readonly DnsQueryClass recordClass;
        private readonly byte[] rawData;
        private readonly string name;
        private readonly int ttl;
        private readonly DnsRecordType type;

        internal MBRecord(byte[] buffer, ref int index, ref int count)
        {
            RecordHelper.ReadHeader(buffer, ref index, ref count, ref this.name, ref this.type, ref this.recordClass, ref this.ttl, ref this.rawData);
            int num = index;
            int num2 = count;
            // count is saved and restored but never rewound, because the string read takes only
            // the buffer and index.
            index -= this.rawData.Length;
            this.mailbox = c_c.c_c451aec8(buffer, ref index);
            // Restoring index to num makes the position after the record independent of how far
            // the string read went.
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

        public string Mailbox
        {
            get
            {
                return this.mailbox;
            }
        }

        public override string ToString()
        {
            return string.Format(null, "MB record: {0}, MailBox: {1}", RecordHelper.FormatBase(this), this.mailbox);
        }
    }
}
