/*
 * Parses an MF resource record whose data is read as a single mail-agent string.
 * RecordHelper.ReadHeader takes the header and copies the data into RawData. The constructor then
 * rewinds index to the data start and reads the string with c_c.c_c451aec8. Restoring the saved
 * index and count leaves the caller's cursor just after the record.
 */
namespace ComponentPro.Net
{
    using System;

    public class MFRecord : IDnsResourceRecord
    {
        private readonly string mailAgent;
        private readonly DnsQueryClass recordClass;
        private readonly byte[] rawData;
        private readonly string name;
        private readonly int ttl;
        private readonly DnsRecordType type;

        internal MFRecord(byte[] buffer, ref int index, ref int count)
        {
            RecordHelper.ReadHeader(buffer, ref index, ref count, ref this.name, ref this.type, ref this.recordClass, ref this.ttl, ref this.rawData);
            int num = index;
            int num2 = count;
            // Stepping back by rawData.Length finds the data start, because ReadHeader left index
            // exactly that many bytes past it.
            index -= this.rawData.Length;
            this.mailAgent = c_c.c_c451aec8(buffer, ref index);
            // The saved values are restored, so the string read's own movement has no effect on
            // where the caller continues.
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
            return string.Format(null, "MF record: {0}, MailAgent: {1}", RecordHelper.FormatBase(this), this.mailAgent);
        }
    }
}
