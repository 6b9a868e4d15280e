/*
 * Decodes an HINFO resource record. After Record.ExplainResourceRecord reads the common header and
 * copies the record data, the constructor re-reads that data from the buffer as two character
 * strings, CPU first and then OS.
 */
using System;

namespace ComponentPro.Net
{
    public class HINFORecord : IDnsResourceRecord
    {
        private readonly string _os;
        private readonly string _cpu;
        private readonly DnsQueryClass _class;
		private readonly byte[] _rawData;
		private readonly string _name;
		private readonly int _ttl;
		private readonly DnsRecordType _type;

        internal HINFORecord(byte[] buffer, ref int index, ref int count)
        {
            Record.ExplainResourceRecord(buffer, ref index, ref count, out this._name, out this._type, out this._class, out this._ttl, out this._rawData);

            int oldIndex = index;
            // Rewinds to the start of the record data, which ExplainResourceRecord has just moved
            // past. The order of the two reads below decides which string becomes Cpu and which
            // becomes OS.
            index -= this._rawData.Length;

            this._cpu = DnsDataHelper.ReadCharacterString(buffer, ref index);
            this._os = DnsDataHelper.ReadCharacterString(buffer, ref index);
            // Leaves index after the whole record so the next record in the message is read from
            // the right place, however far the string reads went.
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

        public string Cpu
        {
            get { return this._cpu; }
        }

        public string OS
        {
            get { return this._os; }
        }

        public override string ToString()
        {
            return string.Format("HINFO record: {0}, Cpu: {1}, OS: {2}", Record.ToStringMsg(this), this._cpu, this._os);
        }
    }
}
