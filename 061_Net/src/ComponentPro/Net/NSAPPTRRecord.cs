/*
 * Decodes an NSAP-PTR resource record whose data is read as one character string.
 * Record.ExplainResourceRecord handles the header and copies the data, and the constructor
 * re-reads the string from the buffer and then restores index and count.
 */
using System;

namespace ComponentPro.Net
{
    public class NSAPPTRRecord : IDnsResourceRecord
    {
        private readonly string _nsapPointer;
        private readonly DnsQueryClass _class;
		private readonly byte[] _rawData;
		private readonly string _name;
		private readonly int _ttl;
		private readonly DnsRecordType _type;

        internal NSAPPTRRecord(byte[] buffer, ref int index, ref int count)
        {
            Record.ExplainResourceRecord(buffer, ref index, ref count, out this._name, out this._type, out this._class, out this._ttl, out this._rawData);

            int oldIndex = index;
            int oldCount = count;
			// Moves index back to the start of the record data that ExplainResourceRecord has
			// already consumed. count is kept as it is, because the string read takes only index.
			index -= this._rawData.Length;;
            this._nsapPointer = DnsDataHelper.ReadCharacterString(buffer, ref index);

            // Leaves index and count just after this record, as ExplainResourceRecord did.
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

        public string NSAPPointer
        {
            get { return this._nsapPointer; }
        }

        public override string ToString()
        {
            return string.Format("NSAPPTR record: {0}, NSAPointer: {1}", Record.ToStringMsg(this), this._nsapPointer);
        }
    }
}
