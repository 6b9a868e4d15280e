/*
 * Parses a PTR resource record into a pointer domain name. RecordHelper.ReadHeader consumes the
 * header and copies the data. The constructor rewinds index and count by the data length and
 * decodes the name with c_c.c_358b885e from the data start. It then restores both values, so the
 * caller resumes right after the record.
 */
namespace ComponentPro.Net
{
    using System;

    public class PTRRecord : IDnsResourceRecord
    {
        private readonly string pointerDomainName;
        private readonly DnsQueryClass recordClass;
        private readonly byte[] rawData;
        private readonly string name;
        private readonly int ttl;
        private readonly DnsRecordType type;

        internal PTRRecord(byte[] buffer, ref int index, ref int count)
        {
            RecordHelper.ReadHeader(buffer, ref index, ref count, ref this.name, ref this.type, ref this.recordClass, ref this.ttl, ref this.rawData);
            int num = index;
            int num2 = count;
            index -= this.rawData.Length;
            // Rewinding count together with index keeps their sum fixed, so the decoder sees a
            // remaining length ending where the caller's span ended.
            count += this.rawData.Length;
            this.pointerDomainName = c_c.c_358b885e(buffer, ref index, ref count);
            // The saved cursor is put back, so the position after this record does not depend on
            // how many bytes the decoder moved over.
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

        public string PointerDomainName
        {
            get
            {
                return this.pointerDomainName;
            }
        }

        public override string ToString()
        {
            return string.Format(null, "PTR record: {0}, PointerDomainName: {1}", RecordHelper.FormatBase(this), this.pointerDomainName);
        }
    }
}
