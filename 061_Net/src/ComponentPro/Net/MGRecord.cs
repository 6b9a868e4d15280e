/*
 * Decodes an MG resource record whose data is read as one character string, the mailbox. After
 * Record.ExplainResourceRecord parses the header and copies the data, the constructor rewinds into
 * the buffer to read the string, then restores index and count.
 */
using System;

namespace ComponentPro.Net
{
    public class MGRecord : IDnsResourceRecord
    {
        private readonly string _mailBox;
        private readonly DnsQueryClass _class;
		private readonly byte[] _rawData;
		private readonly string _name;
		private readonly int _ttl;
		private readonly DnsRecordType _type;

        /// <summary>
        /// Leaves every field at its default, so MailBox, Name and RawData are null and TTL is 0.
        /// </summary>
        public MGRecord()
        {
        }

        public MGRecord(byte[] buffer, ref int index, ref int count)
        {
            Record.ExplainResourceRecord(buffer, ref index, ref count, out this._name, out this._type, out this._class, out this._ttl, out this._rawData);

            int oldIndex = index;
            int oldCount = count;
			// Points index at the first data byte, which ExplainResourceRecord has just moved
			// past. count stays as it is, since the string read takes only index.
			index -= this._rawData.Length;;
            this._mailBox = DnsDataHelper.ReadCharacterString(buffer, ref index);

            // Leaves index and count just after the record for the caller's next read.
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

        public string MailBox
        {
            get { return this._mailBox; }
        }

        public override string ToString()
        {
            return string.Format("MG record: {0}, MailBox: {1}", Record.ToStringMsg(this), this._mailBox);
        }
    }
}
