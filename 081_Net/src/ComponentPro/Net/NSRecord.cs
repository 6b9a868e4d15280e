/*
 * Parses an NS resource record into a name-server string. RecordHelper.ReadHeader consumes the
 * header and copies the data. The constructor rewinds index and count by the data length and
 * decodes the name with c_c.c_358b885e from the data start. It then restores both, so the caller
 * resumes after the record.
 */
namespace ComponentPro.Net
{
    using System;

    public class NSRecord : IDnsResourceRecord
    {
        private readonly string nameServer;
        private readonly DnsQueryClass recordClass;
        private readonly byte[] rawData;
        private readonly string name;
        private readonly int ttl;
        private readonly DnsRecordType type;

        internal NSRecord(byte[] buffer, ref int index, ref int count)
        {
            RecordHelper.ReadHeader(buffer, ref index, ref count, ref this.name, ref this.type, ref this.recordClass, ref this.ttl, ref this.rawData);
            int num = index;
            int num2 = count;
            index -= this.rawData.Length;
            // Adding the length back to count keeps index plus count fixed. For 10 data bytes,
            // index 80 and count 20 become 70 and 30, both summing to 100.
            count += this.rawData.Length;
            this.nameServer = c_c.c_358b885e(buffer, ref index, ref count);
            // Restoring both values makes the name decoder's movement irrelevant to where the
            // caller reads next.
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

        public string NameServer
        {
            get
            {
                return this.nameServer;
            }
        }

        public override string ToString()
        {
            return string.Format(null, "NS record: {0}, NameServer: {1}", RecordHelper.FormatBase(this), this.nameServer);
        }
    }
}
