/*
 * Holds an MG resource record whose data is read as one mailbox string. The buffer constructor
 * lets RecordHelper.ReadHeader consume the header and copy the data. It then rewinds index to the
 * data start, reads the string with c_c.c_c451aec8, and restores index and count so the caller
 * resumes after the record.
 */
namespace ComponentPro.Net
{
    using System;

    public class MGRecord : IDnsResourceRecord
    {
        private readonly string mailBox;
        private readonly DnsQueryClass recordClass;
        private readonly byte[] rawData;
        private readonly string name;
        private readonly int ttl;
        private readonly DnsRecordType type;

        /// <summary>
        /// This constructor sets no field: MailBox, Name and RawData stay null and TTL is zero.
        /// </summary>
        public MGRecord()
        {
        }

        public MGRecord(byte[] buffer, ref int index, ref int count)
        {
            RecordHelper.ReadHeader(buffer, ref index, ref count, ref this.name, ref this.type, ref this.recordClass, ref this.ttl, ref this.rawData);
            int num = index;
            int num2 = count;
            // Only index is rewound; count keeps ReadHeader's value, since the string read does
            // not use it.
            index -= this.rawData.Length;
            this.mailBox = c_c.c_c451aec8(buffer, ref index);
            // Restoring index to num puts the caller's cursor right after the record whatever the
            // string read consumed.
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

        public string MailBox
        {
            get
            {
                return this.mailBox;
            }
        }

        public override string ToString()
        {
            return string.Format(null, "MG record: {0}, MailBox: {1}", RecordHelper.FormatBase(this), this.mailBox);
        }
    }
}
