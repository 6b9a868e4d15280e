/*
 * Decodes a PTR resource record into a single domain name. Record.ExplainResourceRecord consumes
 * the header and copies the data. The constructor rewinds index to the data, widens count by the
 * same length, and reads the name from the original buffer before restoring both values.
 */
using System;

namespace ComponentPro.Net
{
    public class PTRRecord : IDnsResourceRecord
    {
        private readonly string _pointerDomainName;
        private readonly DnsQueryClass _class;
        private readonly byte[] _rawData;
        private readonly string _name;
        private readonly int _ttl;
        private readonly DnsRecordType _type;

        internal PTRRecord(byte[] buffer, ref int index, ref int count)
        {
            Record.ExplainResourceRecord(buffer, ref index, ref count, out this._name, out this._type, out this._class, out this._ttl, out this._rawData);

            int oldIndex = index;
            int oldCount = count;
            index -= this._rawData.Length;
            // Widening count by the data length keeps index + count at the same end of the window
            // after index moves back.
            count += this._rawData.Length;
            // The name is read from buffer rather than from RawData.
            this._pointerDomainName = DnsDataHelper.ReadDomainName(buffer, ref index, ref count);

            // Puts index and count back just after the record, regardless of how far the domain
            // name read moved them.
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

        public string PointerDomainName
        {
            get { return this._pointerDomainName; }
        }

        public override string ToString()
        {
            return string.Format("PTR record: {0}, PointerDomainName: {1}", Record.ToStringMsg(this), this._pointerDomainName);
        }
    }
}
