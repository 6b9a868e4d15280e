/*
 * Decodes an NSAP resource record whose data is read as a single character string. After
 * Record.ExplainResourceRecord reads the header and copies the data into RawData, the constructor
 * reads the string in place and puts the position back.
 */
using System;

namespace ComponentPro.Net
{
    public class NSAPRecord : IDnsResourceRecord
    {
        private readonly string _nsapAddress;
        private readonly DnsQueryClass _class;
        private readonly byte[] _rawData;
        private readonly string _name;
        private readonly int _ttl;
        private readonly DnsRecordType _type;

        internal NSAPRecord(byte[] buffer, ref int index, ref int count)
        {
            Record.ExplainResourceRecord(buffer, ref index, ref count, out this._name, out this._type, out this._class, out this._ttl, out this._rawData);

            int oldIndex = index;
            int oldCount = count;
			// Subtracting the data length points index at the first data byte; for example, 20
			// bytes ending at 100 start at 80. count is not adjusted, since the string read does
			// not use it.
			index -= this._rawData.Length;;
            this._nsapAddress = DnsDataHelper.ReadCharacterString(buffer, ref index);

            // Restores index and count so the caller's next read starts after this record.
            index = oldIndex;
            count = oldCount;
        }

        public DnsQueryClass Class
        {
            get { return this._class; }
        }

        public byte[] RawData
        {
            get { return this._rawData; }
        }

        public string Name
        {
            get { return this._name; }
        }

        public int TTL
        {
            get { return this._ttl; }
        }

        public DnsRecordType Type
        {
            get { return this._type; }
        }

        public string NSAPAddress
        {
            get { return this._nsapAddress; }
        }

        public override string ToString()
        {
            return string.Format("NSAP record: {0}, NSAPAddress: {1}", Record.ToStringMsg(this), this._nsapAddress);
        }
    }
}
