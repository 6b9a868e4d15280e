/*
 * Parses a CNAME resource record into its header values and a canonical name.
 * RecordHelper.ReadHeader takes the header and copies the data, and c_d.c_18883f95 decodes the
 * name from the data in the buffer. The constructor rewinds the cursor to the start of the data
 * for that call and restores it afterward. As a result, the caller's index ends just after the
 * record whatever the decoder consumed.
 */
namespace ComponentPro.Net
{
    using System;

    public class CNAMERecord : IDnsResourceRecord
    {
        private readonly string canonicalName;
        private readonly DnsQueryClass recordClass;
        private readonly byte[] rawData;
        private readonly string name;
        private readonly int ttl;
        private readonly DnsRecordType type;

        internal CNAMERecord(byte[] buffer, ref int index, ref int count)
        {
            RecordHelper.ReadHeader(buffer, ref index, ref count, ref this.name, ref this.type, ref this.recordClass, ref this.ttl, ref this.rawData);
            int num = index;
            int num2 = count;
            // Step back over the data that ReadHeader skipped and give count those bytes back, so
            // index plus count keeps the end point it had after the header read.
            index -= this.rawData.Length;
            count += this.rawData.Length;
            this.canonicalName = c_d.c_18883f95(buffer, ref index, ref count);
            // Putting back the saved values makes the caller's position independent of how many
            // bytes the name decoder moved over.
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

        public string CanonicalName
        {
            get
            {
                return this.canonicalName;
            }
        }

        public override string ToString()
        {
            return string.Format(null, "CNAME record: {0}, CanonicalName: {1}", RecordHelper.FormatBase(this), this.canonicalName);
        }
    }
}
