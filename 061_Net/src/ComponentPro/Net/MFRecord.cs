/*
 * Decodes an MF resource record into a mail agent string read from the record data.
 * Record.ExplainResourceRecord first consumes the header and data, and the constructor then
 * re-reads the data from the original buffer.
 */
using System;

namespace ComponentPro.Net
{
    public class MFRecord : IDnsResourceRecord
    {
        private readonly string _mailAgent;
        private readonly DnsQueryClass _class;
		private readonly byte[] _rawData;
		private readonly string _name;
		private readonly int _ttl;
		private readonly DnsRecordType _type;

        internal MFRecord(byte[] buffer, ref int index, ref int count)
        {
            Record.ExplainResourceRecord(buffer, ref index, ref count, out this._name, out this._type, out this._class, out this._ttl, out this._rawData);

            int oldIndex = index;
            // ExplainResourceRecord leaves index after the data, so subtracting the data length
            // lands on its first byte. For example, 9 data bytes ending at 70 start at 61.
            int oldCount = count; index -= this._rawData.Length;;
            this._mailAgent = DnsDataHelper.ReadCharacterString(buffer, ref index);

            // Puts index and count back to the end of this record, whatever the string read
            // consumed.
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

        public string MailAgent
        {
            get { return this._mailAgent; }
        }

        public override string ToString()
        {
            return string.Format("MF record: {0}, MailAgent: {1}", Record.ToStringMsg(this), this._mailAgent);
        }
    }
}
