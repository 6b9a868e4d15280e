/*
 * Decodes an MX resource record into a preference number and an exchange name, and supplies a
 * comparer that orders MX records by preference. The constructor reads the 16-bit preference
 * through a BinaryReader, which does not move index. It therefore advances index and count by two
 * by hand before reading the name from the same buffer. Index and count are then restored to the
 * end of the record.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ComponentPro.Net
{
    public class MXRecord : IDnsResourceRecord
    {
        private readonly string _exchangeName;
        private readonly int _preference;
        private readonly DnsQueryClass _class;
		private readonly byte[] _rawData;
        private readonly string _name;
        private readonly int _ttl;
		private readonly DnsRecordType _type;

        internal MXRecord(byte[] buffer, ref int index, ref int count)
        {
            Record.ExplainResourceRecord(buffer, ref index, ref count, out this._name, out this._type, out this._class, out this._ttl, out this._rawData);

            int oldIndex = index;
            int oldCount = count;

            index -= this._rawData.Length;;
            // Widens count by the data length so the MemoryStream below spans from the start of
            // the data to the end of the caller's window.
            count += this._rawData.Length;

            using (BinaryReader reader = new BinaryReader(new MemoryStream(buffer, index, count)))
                this._preference = DnsDataHelper.ReadUInt16(reader);

            // Skips the two preference bytes that were read through the separate stream. Without
            // this, the name read would start on the preference.
            index += 2;
            count -= 2;

            this._exchangeName = DnsNameHelper.ReadName(buffer, ref index, ref count);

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

        public string ExchangeName
        {
            get { return this._exchangeName; }
        }

        public int Preference
        {
            get { return this._preference; }
        }

        public override string ToString()
        {
            return string.Format("MX record: {0}, ExchangeName: {1}, Preference: {2}", Record.ToStringMsg(this), this._exchangeName, this._preference);
        }
    }

    class MXPreferenceComparer : IComparer<MXRecord>
    {
        #region IComparer<MXRecord> Members

        /// <summary>
        /// Returns a negative value when x has the lower preference, so a sort with this comparer
        /// puts the lowest preference first. For example, 10 and 20 give -10. Both records must be
        /// non-null.
        /// </summary>
        public int Compare(MXRecord x, MXRecord y)
        {
            return x.Preference - y.Preference;
        }

        #endregion
    }
}
