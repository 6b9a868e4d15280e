/*
 * Decodes an ISDN resource record whose data holds an address string and an optional subaddress
 * string. Both strings are read from the message buffer after Record.ExplainResourceRecord has
 * handled the header.
 */
using System;

namespace ComponentPro.Net
{
    public class ISDNRecord : IDnsResourceRecord
    {
        private readonly string _address;
        private readonly string _subAddress;
        private readonly DnsQueryClass _class;
        private readonly byte[] _rawData;
        private readonly string _name;
        private readonly int _ttl;
        private readonly DnsRecordType _type;

        internal ISDNRecord(byte[] buffer, ref int index, ref int count)
        {
            Record.ExplainResourceRecord(buffer, ref index, ref count, out this._name, out this._type, out this._class, out this._ttl, out this._rawData);

            int oldIndex = index;
            index -= this._rawData.Length;

            this._address = DnsDataHelper.ReadCharacterString(buffer, ref index);
            // oldIndex marks the end of the record data, so a second string is read only if the
            // first read stopped short of it. Otherwise SubAddress is an empty string rather than
            // null. For example, data at 30..45 whose address ends at 45 gives an empty
            // SubAddress.
            this._subAddress = index < oldIndex ? DnsDataHelper.ReadCharacterString(buffer, ref index) : string.Empty;
            // Returns index to the end of the record, whether one string or two were read.
            index = oldIndex;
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

        public string Address
        {
            get { return this._address; }
        }

        public string SubAddress
        {
            get { return this._subAddress; }
        }

        public override string ToString()
        {
            return string.Format("ISDN record: {0}, Address: {1}, SubAddress: {2}", Record.ToStringMsg(this), this._address, this.SubAddress);
        }
    }
}
