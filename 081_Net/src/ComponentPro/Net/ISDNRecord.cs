/*
 * Parses an ISDN resource record into an address string and an optional subaddress.
 * RecordHelper.ReadHeader consumes the header and copies the data. The constructor then rewinds
 * index by the data length, reads the strings with c_c.c_c451aec8, and restores index to just past
 * the record.
 */
namespace ComponentPro.Net
{
    using System;

    public class ISDNRecord : IDnsResourceRecord
    {
        private readonly string subAddress;
        private readonly string address;
        private readonly DnsQueryClass recordClass;
        private readonly byte[] rawData;
        private readonly string name;
        private readonly int ttl;
        private readonly DnsRecordType type;

        internal ISDNRecord(byte[] buffer, ref int index, ref int count)
        {
            RecordHelper.ReadHeader(buffer, ref index, ref count, ref this.name, ref this.type, ref this.recordClass, ref this.ttl, ref this.rawData);
            int num = index;
            // num marks the end of the record data. The subaddress test below compares against it,
            // and the last step restores index to it.
            index -= this.rawData.Length;
            // The two strings are read in wire order. The second one is read only if the data
            // holds more than the first; else it is empty.
            this.address = c_c.c_c451aec8(buffer, ref index);
            // Example: with 6 data bytes where the address read moves index by all 6, index equals
            // num and SubAddress becomes the empty string rather than null.
            this.subAddress = index < num ? c_c.c_c451aec8(buffer, ref index) : string.Empty;
            // count is never changed in this constructor, so only index needs restoring here.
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

        public string Address
        {
            get
            {
                return this.address;
            }
        }

        public string SubAddress
        {
            get
            {
                return this.subAddress;
            }
        }

        public override string ToString()
        {
            return string.Format(null, "ISDN record: {0}, Address: {1}, SubAddress: {2}", RecordHelper.FormatBase(this), this.address, this.SubAddress);
        }
    }
}
