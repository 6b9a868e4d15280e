/*
 * Decodes an MINFO resource record. Record.ExplainResourceRecord reads the header and copies the
 * data. The constructor then rewinds to that data and reads two domain names in sequence, so the
 * second read starts where the first one ended. Index and count are restored afterwards so the
 * caller resumes after the record.
 */
using System;

namespace ComponentPro.Net
{
    /// <summary>
    /// Typed MINFO record with two domain names in its data: first the responsible mailbox, then the
    /// error mailbox.
    /// </summary>
    public class MINFORecord : IDnsResourceRecord
    {
        private readonly string _errorMailbox;
        private readonly string _responsibleMailbox;
        private readonly DnsQueryClass _class;
        private readonly byte[] _rawData;
        private readonly string _name;
        private readonly int _ttl;
        private readonly DnsRecordType _type;

        /// <summary>
        /// Leaves both mailbox fields and all header fields at their defaults: null strings and a
        /// TTL of 0.
        /// </summary>
        public MINFORecord()
        {

        }

        public MINFORecord(byte[] buffer, ref int index, ref int count)
        {
            Record.ExplainResourceRecord(buffer, ref index, ref count, out this._name, out this._type, out this._class, out this._ttl, out this._rawData);

            int oldIndex = index;
            int oldCount = count;
            // Only index is rewound here. The domain name reads receive count as
            // ExplainResourceRecord left it, already reduced by the data length.
            index -= this._rawData.Length;;
            // The responsible mailbox must be read first, because the error mailbox read continues
            // from the index this call leaves behind.
            this._responsibleMailbox = DnsDataHelper.ReadDomainName(buffer, ref index, ref count);
            this._errorMailbox = DnsDataHelper.ReadDomainName(buffer, ref index, ref count);

            // Restores both index and count, undoing whatever the two domain name reads did to
            // them.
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

        public string ErrorMailbox
        {
            get { return this._errorMailbox; }
        }

        public string ResponsibleMailbox
        {
            get { return this._responsibleMailbox; }
        }

        public override string ToString()
        {
            return string.Format("MINFO record: {0}, ErrorMailBox: {1}, ResponsibleMailBox: {2}", Record.ToStringMsg(this), this._errorMailbox, this._responsibleMailbox);
        }
    }
}
