/*
 * Decodes a GPOS resource record from a DNS message buffer into three text fields. The constructor
 * lets Record.ExplainResourceRecord read the shared header and copy the record data. It then steps
 * back into the buffer to read longitude, latitude and altitude in that order. Finally it puts
 * index back at the end of the record so the caller's parse continues from there.
 */
using System;

namespace ComponentPro.Net
{
    public class GPOSRecord : IDnsResourceRecord
    {
        private readonly string _altitude;
        private readonly DnsQueryClass _class;
        private readonly string _latitude;
        private readonly string _longitude;
        private readonly byte[] _rawData;
        private readonly string _name;
        private readonly int _ttl;
        private readonly DnsRecordType _type;

        /// <summary>
        /// Leaves every field at its default, so the string properties and RawData return null and
        /// TTL returns 0.
        /// </summary>
        public GPOSRecord()
        {
        }

        public GPOSRecord(byte[] buffer, ref int index, ref int count)
        {
            Record.ExplainResourceRecord(buffer, ref index, ref count, out this._name, out this._type, out this._class, out this._ttl, out this._rawData);

            int oldIndex = index;
            // ExplainResourceRecord has already moved index past the record data, and subtracting
            // the data length points index at the first data byte. For example, 12 bytes of data
            // ending at 60 start at 48.
            index = index - this._rawData.Length;
            this._longitude = DnsDataHelper.ReadCharacterString(buffer, ref index);
            this._latitude = DnsDataHelper.ReadCharacterString(buffer, ref index);
            this._altitude = DnsDataHelper.ReadCharacterString(buffer, ref index);
            // Restores the position just past the record, however much the three string reads
            // consumed.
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

        public string Altitude
        {
            get { return this._altitude; }
        }

        public string Latitude
        {
            get { return this._latitude; }
        }

        public string Longitude
        {
            get { return this._longitude; }
        }

        public override string ToString()
        {
            return string.Format("GPOS record: {0}, Altitude: {1}, Latitude: {2}, Longitude: {3}", Record.ToStringMsg(this), this._altitude, this._latitude, this._longitude);
        }
    }
}
