/*
 * Decodes an MR resource record whose data is read as one character string, the new name.
 * Record.ExplainResourceRecord first parses the header and copies the data; the constructor then
 * reads the string from the original buffer and restores the position.
 */
using System;

namespace ComponentPro.Net
{
    public class MRRecord : IDnsResourceRecord
    {
        private readonly string _newName;
        private readonly DnsQueryClass _class;
		private readonly byte[] _rawData;
		private readonly string _name;
		private readonly int _ttl;
		private readonly DnsRecordType _type;

        internal MRRecord(byte[] buffer, ref int index, ref int count)
        {
            Record.ExplainResourceRecord(buffer, ref index, ref count, out this._name, out this._type, out this._class, out this._ttl, out this._rawData);

            int oldIndex = index;
            int oldCount = count;
			// Steps index back by the data length to the first byte of the record data. count is
			// saved but left unchanged, since the string read does not take it.
			index -= this._rawData.Length;;
            this._newName = DnsDataHelper.ReadCharacterString(buffer, ref index);

            // Returns index and count to the end of the record so the next record is read from the
            // right place.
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

        public string NewName
        {
            get { return this._newName; }
        }

        public override string ToString()
        {
            return string.Format("MR record: {0}, NewName: {1}", Record.ToStringMsg(this), this._newName);
        }
    }
}
