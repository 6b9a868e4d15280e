/*
 * Holds a NULL resource record, kept only as its header values and the copied data bytes. The
 * constructor relies on RecordHelper.ReadHeader alone, so index and count stay as that method
 * leaves them: just past the record data, with count reduced by everything consumed. There is no
 * rewind and no typed field. RawData is the only view of the payload, and ToString prints just the
 * shared Name and TTL text.
 */
namespace ComponentPro.Net
{
    using System;

    public class NULLRecord : IDnsResourceRecord
    {
        private readonly DnsQueryClass recordClass;
        private readonly byte[] rawData;
        private readonly string name;
        private readonly int ttl;
        private readonly DnsRecordType type;

        internal NULLRecord(byte[] buffer, ref int index, ref int count)
        {
            RecordHelper.ReadHeader(buffer, ref index, ref count, ref this.name, ref this.type, ref this.recordClass, ref this.ttl, ref this.rawData);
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

        public override string ToString()
        {
            return string.Format(null, "NULL record: {0}", RecordHelper.FormatBase(this));
        }
    }
}
