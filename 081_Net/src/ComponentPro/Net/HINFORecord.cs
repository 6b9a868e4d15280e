/*
 * Parses an HINFO resource record into a CPU string and an OS string. RecordHelper.ReadHeader
 * consumes the header and copies the data. The constructor then moves index back to the data
 * start, reads the CPU string and then the OS string with c_c.c_c451aec8, and restores index so
 * the caller resumes after the record.
 */
namespace ComponentPro.Net
{
    using System;

    public class HINFORecord : IDnsResourceRecord
    {
        private readonly string os;
        private readonly string cpu;
        private readonly DnsQueryClass recordClass;
        private readonly byte[] rawData;
        private readonly string name;
        private readonly int ttl;
        private readonly DnsRecordType type;

        internal HINFORecord(byte[] buffer, ref int index, ref int count)
        {
            RecordHelper.ReadHeader(buffer, ref index, ref count, ref this.name, ref this.type, ref this.recordClass, ref this.ttl, ref this.rawData);
            int num = index;
            // count is left alone because c_c.c_c451aec8 takes only the buffer and index; count
            // keeps the value ReadHeader set.
            index -= this.rawData.Length;
            // Wire order is CPU first, then OS. Swapping these two reads would swap the Cpu and OS
            // properties.
            this.cpu = c_c.c_c451aec8(buffer, ref index);
            this.os = c_c.c_c451aec8(buffer, ref index);
            index = num;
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

        public string Cpu
        {
            get
            {
                return this.cpu;
            }
        }

        public string OS
        {
            get
            {
                return this.os;
            }
        }

        public override string ToString()
        {
            return string.Format(null, "HINFO record: {0}, Cpu: {1}, OS: {2}", RecordHelper.FormatBase(this), this.cpu, this.os);
        }
    }
}
