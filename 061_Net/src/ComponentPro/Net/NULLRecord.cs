/*
 * Keeps a NULL resource record as its header fields plus the uninterpreted record data in RawData.
 */
using System;
using System.Net.Sockets;

namespace ComponentPro.Net
{
    public class NULLRecord : IDnsResourceRecord
    {
        private readonly DnsQueryClass _class;
		private readonly byte[] _rawData;
		private readonly string _name;
		private readonly int _ttl;
		private readonly DnsRecordType _type;

        /// <summary>
        /// Unlike most record types here, this constructor re-reads nothing and does not restore
        /// index, because ExplainResourceRecord already leaves index and count just after the
        /// record data.
        /// </summary>
        internal NULLRecord(byte[] buffer, ref int index, ref int count)
        {
            Record.ExplainResourceRecord(buffer, ref index, ref count, out this._name, out this._type, out this._class, out this._ttl, out this._rawData);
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

        public override string ToString()
        {
            return string.Format("NULL record: {0}", Record.ToStringMsg(this));
        }
    }
}
