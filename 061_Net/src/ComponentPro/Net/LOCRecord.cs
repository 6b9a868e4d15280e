/*
 * Decodes a LOC resource record into seven raw numeric fields, with no conversion to other units.
 * After Record.ExplainResourceRecord reads the header, the constructor rewinds to the record data.
 * It reads four single bytes (version, size, horizontal precision, vertical precision) and then
 * three 32-bit values (latitude, longitude, altitude). Last, it restores index and count so the
 * caller continues after the record.
 */
using System;

namespace ComponentPro.Net
{
    public class LOCRecord : IDnsResourceRecord
    {
        private readonly byte _size;
        private readonly byte _version;
        private readonly byte _verticalPrecision;
        private readonly int _longitude;
        private readonly int _latitude;
        private readonly int _altitude;
        private readonly byte _horizontalPrecision;
        private readonly DnsQueryClass _class;
        private readonly byte[] _rawData;
        private readonly string _name;
        private readonly int _ttl;
        private readonly DnsRecordType _type;

        internal LOCRecord(byte[] buffer, ref int index, ref int count)
        {
            Record.ExplainResourceRecord(buffer, ref index, ref count, out this._name, out this._type, out this._class, out this._ttl, out this._rawData);

            int oldIndex = index;
            int oldCount = count;
            index -= this._rawData.Length;
            // count grows by the same amount that index moves back, which keeps index + count at
            // the same end of the window that ExplainResourceRecord left. The 32-bit reads below
            // take this count by ref.
            count += this._rawData.Length;

            // These four byte reads move only index, not count. count is reset from oldCount at
            // the end, so the caller never sees the difference.
            this._version = buffer[index++];
            this._size = buffer[index++];
            this._horizontalPrecision = buffer[index++];
            this._verticalPrecision = buffer[index++];
            // The unsigned 32-bit value is cast to int, so in an unchecked context a value above
            // int.MaxValue comes out negative; for example, 0x80000000 becomes -2147483648.
            this._latitude = (int)DnsDataHelper.ReadUInt32(buffer, ref index, ref count);
            this._longitude = (int)DnsDataHelper.ReadUInt32(buffer, ref index, ref count);
            this._altitude = (int)DnsDataHelper.ReadUInt32(buffer, ref index, ref count);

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

        public int Altitude
        {
            get { return this._altitude; }
        }

        public byte HorizontalPrecision
        {
            get { return this._horizontalPrecision; }
        }

        public int Latitude
        {
            get { return this._latitude; }
        }

        public int Longitude
        {
            get { return this._longitude; }
        }

        public byte Size
        {
            get { return this._size; }
        }

        public byte Version
        {
            get { return this._version; }
        }

        public byte VerticalPrecision
        {
            get { return this._verticalPrecision; }
        }

        public override string ToString()
        {
            return string.Format("LOC record: {0}, Altitude: {1}, HorizontalPrecision: {2}, Latitude: {3}, Longitude: {4}, Size: {5}, Version: {6}, VerticalPrecision: {7}, ", Record.ToStringMsg(this), this._altitude, this.HorizontalPrecision, this._latitude, this._longitude, this._size, this._version, this._verticalPrecision);
        }
    }
}
