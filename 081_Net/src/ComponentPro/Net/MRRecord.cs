/*
 * Parses an MR resource record whose data is read as one new-name string. RecordHelper.ReadHeader
 * consumes the header and copies the data. The constructor rewinds index by the data length and
 * reads the string with c_c.c_c451aec8. Restoring the saved index and count leaves the caller's
 * cursor just past the record.
 */
namespace ComponentPro.Net
{
    using System;

    public class MRRecord : IDnsResourceRecord
    {
        private readonly string newName;
        private readonly DnsQueryClass recordClass;
        private readonly byte[] rawData;
        private readonly string name;
        private readonly int ttl;
        private readonly DnsRecordType type;

        internal MRRecord(byte[] buffer, ref int index, ref int count)
        {
            RecordHelper.ReadHeader(buffer, ref index, ref count, ref this.name, ref this.type, ref this.recordClass, ref this.ttl, ref this.rawData);
            int num = index;
            int num2 = count;
            // The data begins rawData.Length bytes before the index ReadHeader returned; count is
            // left as is because the read does not use it.
            index -= this.rawData.Length;
            this.newName = c_c.c_c451aec8(buffer, ref index);
            // Going back to num makes the caller's next record start after this one, however far
            // the string read moved index.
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

        public string NewName
        {
            get
            {
                return this.newName;
            }
        }

        public override string ToString()
        {
            return string.Format(null, "MR record: {0}, NewName: {1}", RecordHelper.FormatBase(this), this.newName);
        }
    }
}
