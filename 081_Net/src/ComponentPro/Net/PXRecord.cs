/*
 * Parses a PX resource record into a preference and two mapping strings. RecordHelper.ReadHeader
 * consumes the header and copies the data. The constructor rewinds index and count to the data
 * start, reads the preference with c_c.c_41265abd, and then reads Map822 and MapX400 with
 * c_c.c_c451aec8. Finally it restores both values, so the caller resumes after the record.
 */
namespace ComponentPro.Net
{
    using System;

    public class PXRecord : IDnsResourceRecord
    {
        private readonly string mapX400;
        private readonly int preference;
        private readonly string map822;
        private readonly DnsQueryClass recordClass;
        private readonly byte[] rawData;
        private readonly string name;
        private readonly int ttl;
        private readonly DnsRecordType type;

        internal PXRecord(byte[] buffer, ref int index, ref int count)
        {
            RecordHelper.ReadHeader(buffer, ref index, ref count, ref this.name, ref this.type, ref this.recordClass, ref this.ttl, ref this.rawData);
            int num = index;
            int num2 = count;
            index -= this.rawData.Length;
            count += this.rawData.Length;
            // This overload takes index and count by reference, so unlike the BinaryReader path in
            // MXRecord, no manual step is needed before the strings are read.
            this.preference = c_c.c_41265abd(buffer, ref index, ref count);
            // The two strings follow in the wire order Map822 then MapX400; reversing the calls
            // would swap the properties.
            this.map822 = c_c.c_c451aec8(buffer, ref index);
            this.mapX400 = c_c.c_c451aec8(buffer, ref index);
            // Restoring the saved values leaves the caller's cursor just after the record, however
            // far the three reads moved it.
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

        public string Map822
        {
            get
            {
                return this.map822;
            }
        }

        public string MapX400
        {
            get
            {
                return this.mapX400;
            }
        }

        public int Preference
        {
            get
            {
                return this.preference;
            }
        }

        public override string ToString()
        {
            return string.Format(null, "PX record: {0}, Map822: {1}, MapX400: {2}, Preference: {3}", new object[] { RecordHelper.FormatBase(this), this.map822, this.mapX400, this.preference });
        }
    }
}
