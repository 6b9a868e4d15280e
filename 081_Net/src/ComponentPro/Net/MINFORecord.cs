/*
 * Parses an MINFO resource record into a responsible mailbox and an error mailbox.
 * RecordHelper.ReadHeader consumes the header and copies the data. The constructor then moves
 * index back to the data start, reads both strings with c_c.c_358b885e, and restores index and
 * count so the caller resumes after the record.
 */
namespace ComponentPro.Net
{
    using System;

    public class MINFORecord : IDnsResourceRecord
    {
        private readonly string errorMailbox;
        private readonly string responsibleMailbox;
        private readonly DnsQueryClass recordClass;
        private readonly byte[] rawData;
        private readonly string name;
        private readonly int ttl;
        private readonly DnsRecordType type;

        /// <summary>
        /// With this constructor both mailboxes, Name and RawData are null and TTL is zero.
        /// </summary>
        public MINFORecord()
        {
        }

        public MINFORecord(byte[] buffer, ref int index, ref int count)
        {
            RecordHelper.ReadHeader(buffer, ref index, ref count, ref this.name, ref this.type, ref this.recordClass, ref this.ttl, ref this.rawData);
            int num = index;
            int num2 = count;
            // Only index steps back. count keeps the reduced value ReadHeader left while the two
            // reads, which also take count, run.
            index -= this.rawData.Length;
            // The responsible mailbox is read first, then the error mailbox. Swapping these calls
            // would swap the two properties.
            this.responsibleMailbox = c_c.c_358b885e(buffer, ref index, ref count);
            this.errorMailbox = c_c.c_358b885e(buffer, ref index, ref count);
            // The saved values are put back, so the strings' own lengths play no role in where the
            // caller continues.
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

        public string ErrorMailbox
        {
            get
            {
                return this.errorMailbox;
            }
        }

        public string ResponsibleMailbox
        {
            get
            {
                return this.responsibleMailbox;
            }
        }

        public override string ToString()
        {
            return string.Format(null, "MINFO record: {0}, ErrorMailBox: {1}, ResponsibleMailBox: {2}", RecordHelper.FormatBase(this), this.errorMailbox, this.responsibleMailbox);
        }
    }
}
