/*
 * Parses an NSAP resource record whose data is read as one address string. RecordHelper.ReadHeader
 * consumes the header and copies the data into RawData. The constructor rewinds index to the data
 * start and reads the string with c_c.c_c451aec8. It then restores index and count, leaving the
 * caller's cursor just past the record.
 */
namespace ComponentPro.Net
{
    using System;

    public class NSAPRecord : IDnsResourceRecord
    {
        private readonly string nsapAddress;
        private readonly DnsQueryClass recordClass;
        private readonly byte[] rawData;
        private readonly string name;
        private readonly int ttl;
        private readonly DnsRecordType type;

        internal NSAPRecord(byte[] buffer, ref int index, ref int count)
        {
            RecordHelper.ReadHeader(buffer, ref index, ref count, ref this.name, ref this.type, ref this.recordClass, ref this.ttl, ref this.rawData);
            int num = index;
            int num2 = count;
            // Stepping back by rawData.Length lands on the first data byte. count is not rewound
            // because the string read does not take it.
            index -= this.rawData.Length;
            this.nsapAddress = c_c.c_c451aec8(buffer, ref index);
            // The saved values are put back, so the caller continues after the record and not
            // wherever the string read stopped.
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

        public string NSAPAddress
        {
            get
            {
                return this.nsapAddress;
            }
        }

        public override string ToString()
        {
            return string.Format(null, "NSAP record: {0}, NSAPAddress: {1}", RecordHelper.FormatBase(this), this.nsapAddress);
        }
    }
}
