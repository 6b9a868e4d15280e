/*
 * Decodes an MB resource record whose data is read as one character string, the mailbox. The
 * string is taken from the message buffer after Record.ExplainResourceRecord has parsed the common
 * header and copied the data.
 */
using System;

namespace ComponentPro.Net
{
    public class MBRecord : IDnsResourceRecord
    {
        private readonly string _mailbox;
        private readonly DnsQueryClass _class;
		private readonly byte[] _rawData;
		private readonly string _name;
		private readonly int _ttl;
		private readonly DnsRecordType _type;

        internal MBRecord(byte[] buffer, ref int index, ref int count)
        {
            Record.ExplainResourceRecord(buffer, ref index, ref count, out this._name, out this._type, out this._class, out this._ttl, out this._rawData);

            int oldIndex = index;
            // Moves index back to the first byte of the record data. count is saved but not
            // changed, because the string read below takes only the index.
            int oldCount = count; index -= this._rawData.Length;;
            this._mailbox = DnsDataHelper.ReadCharacterString(buffer, ref index);

            // Puts index and count back where ExplainResourceRecord left them, just after this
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

        public string Mailbox
        {
            get { return this._mailbox; }
        }

        public override string ToString()
        {
            return string.Format("MB record: {0}, MailBox: {1}", Record.ToStringMsg(this), this._mailbox);
        }
    }
}
