/*
 * Decodes an NS resource record into a name server domain name. After Record.ExplainResourceRecord
 * parses the header and copies the data, the constructor moves index back to the data, widens
 * count to match, reads the domain name from the original buffer, and then restores both values.
 */
using System;

namespace ComponentPro.Net
{
    public class NSRecord : IDnsResourceRecord
    {
        private readonly string _nameServer;
        private readonly DnsQueryClass _class;
		private readonly byte[] _rawData;
		private readonly string _name;
		private readonly int _ttl;
		private readonly DnsRecordType _type;

        internal NSRecord(byte[] buffer, ref int index, ref int count)
        {
            Record.ExplainResourceRecord(buffer, ref index, ref count, out this._name, out this._type, out this._class, out this._ttl, out this._rawData);

            int oldIndex = index;
            int oldCount = count;
            index -= this._rawData.Length;
			// count grows by exactly the amount index moved back, so index + count still ends
			// where the caller's window ends.
			count += this._rawData.Length;
            this._nameServer = DnsDataHelper.ReadDomainName(buffer, ref index, ref count);

            // Undoes whatever the domain name read did to index and count, leaving them after the
            // record.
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

        public string NameServer
        {
            get { return this._nameServer; }
        }

        public override string ToString()
        {
            return string.Format("NS record: {0}, NameServer: {1}", Record.ToStringMsg(this), this._nameServer);
        }
    }
}
