/*
 * Parses an NSAPPTR resource record whose data is read as one pointer string.
 * RecordHelper.ReadHeader takes the header and copies the data. The constructor moves index back
 * to the data start and reads the string with c_c.c_c451aec8. It then restores the saved index and
 * count, so the caller resumes right after the record.
 */
namespace ComponentPro.Net
{
    using System;

    public class NSAPPTRRecord : IDnsResourceRecord
    {
        private readonly string nsapPointer;
        private readonly DnsQueryClass recordClass;
        private readonly byte[] rawData;
        private readonly string name;
        private readonly int ttl;
        private readonly DnsRecordType type;

        internal NSAPPTRRecord(byte[] buffer, ref int index, ref int count)
        {
            RecordHelper.ReadHeader(buffer, ref index, ref count, ref this.name, ref this.type, ref this.recordClass, ref this.ttl, ref this.rawData);
            int num = index;
            int num2 = count;
            // Only index is rewound, by exactly the number of data bytes ReadHeader skipped; count
            // stays as ReadHeader left it.
            index -= this.rawData.Length;
            this.nsapPointer = c_c.c_c451aec8(buffer, ref index);
            // Restoring num means the caller's position after this record does not depend on how
            // far the string read went.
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

        public string NSAPPointer
        {
            get
            {
                return this.nsapPointer;
            }
        }

        public override string ToString()
        {
            return string.Format(null, "NSAPPTR record: {0}, NSAPointer: {1}", RecordHelper.FormatBase(this), this.nsapPointer);
        }
    }
}
