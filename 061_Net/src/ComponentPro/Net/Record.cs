/*
 * Decodes A and CNAME resource records. Each constructor lets Record.ExplainResourceRecord read
 * the common header and copy the data. It then moves index back by the data length and widens
 * count to match, reads the payload from the original buffer, and restores both values so the
 * caller resumes after the record.
 */
using System;
using System.IO;
using System.Net;

namespace ComponentPro.Net
{
    public class ARecord : IDnsResourceRecord
    {
        private readonly IPAddress _address;
        private readonly DnsQueryClass _class;
		private readonly byte[] _rawData;
		private readonly string _name;
		private readonly int _ttl;
		private readonly DnsRecordType _type;

        internal ARecord(byte[] buffer, ref int index, ref int count)
        {
            Record.ExplainResourceRecord(buffer, ref index, ref count, out this._name, out this._type, out this._class, out this._ttl, out this._rawData);

            int oldIndex = index;
            int oldCount = count;

            index -= this._rawData.Length;
            // Keeps index + count at the same end of the window, so the MemoryStream below covers
            // the data and everything after it up to that end.
            count += this._rawData.Length;

            using (BinaryReader reader = new BinaryReader(new MemoryStream(buffer, index, count)))
            {
                // An A record must carry exactly four data bytes. Any other length raises
                // DnsException with MsgBufferError before anything is read.
                if (this._rawData.Length != 4)
                    throw new DnsException(DnsExceptionStatus.MsgBufferError, new object[0]);
                // BinaryReader reads little-endian, and on a little-endian machine IPAddress(long)
                // takes the low byte as the first octet, so the address comes out in wire order.
                // For example, bytes C0 00 02 01 are read as 0x010200C0 and give 192.0.2.1.
                this._address = new IPAddress(reader.ReadUInt32());
            }

            index = oldIndex;
            count = oldCount;
        }

        public DnsQueryClass Class
        {
            get { return _class; }
        }

        public byte[] RawData
        {
            get { return _rawData; }
        }

        public string Name
        {
            get { return _name; }
        }

        public int TTL
        {
            get { return _ttl; }
        }

        public DnsRecordType Type
        {
            get { return _type; }
        }

        public IPAddress Address
        {
            get { return this._address; }
        }

        public override string ToString()
        {
            return string.Format("A record: {0}, Address: {1}", Record.ToStringMsg(this), this._address);
        }
    }

    public class CNAMERecord : IDnsResourceRecord
    {
        private readonly DnsQueryClass _class;
		private readonly byte[] _rawData;
		private readonly string _name;
		private readonly int _ttl;
		private readonly DnsRecordType _type;

        internal CNAMERecord(byte[] buffer, ref int index, ref int count)
        {
            Record.ExplainResourceRecord(buffer, ref index, ref count, out this._name, out this._type, out this._class, out this._ttl, out this._rawData);

            int oldIndex = index;
            int oldCount = count;

            index -= this._rawData.Length;;
            // Widens count by the data length so the name read sees the same window end after
            // index is rewound.
            count += this._rawData.Length;
            // The canonical name is read from buffer rather than from RawData.
            this.CanonicalName = DnsNameHelper.ReadName(buffer, ref index, ref count);

            index = oldIndex;
            count = oldCount;
        }

        public DnsQueryClass Class
        {
            get { return _class; }
        }

        public byte[] RawData
        {
            get { return _rawData; }
        }

        public string Name
        {
            get { return _name; }
        }

        public int TTL
        {
            get { return _ttl; }
        }

        public DnsRecordType Type
        {
            get { return _type; }
        }

        /// <summary>
        /// The setter is private, so only this class assigns the value, and the constructor sets it
        /// once.
        /// </summary>
        public string CanonicalName { get; private set; }

        public override string ToString()
        {
            return string.Format("CNAME record: {0}, CanonicalName: {1}", Record.ToStringMsg(this), CanonicalName);
        }
    }
}
