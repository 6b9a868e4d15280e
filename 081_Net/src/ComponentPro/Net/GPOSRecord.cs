/*
 * Holds a GPOS resource record whose data is decoded into three strings, read in the wire order
 * longitude, latitude, altitude. The buffer constructor reads the header through
 * RecordHelper.ReadHeader and moves index back to the start of the data. It then reads each string
 * with c_c.c_c451aec8 and finally puts index back past the record.
 */
namespace ComponentPro.Net
{
    using System;

    public class GPOSRecord : IDnsResourceRecord
    {
        private readonly string longitude;
        private readonly string latitude;
        private readonly string altitude;
        private readonly DnsQueryClass recordClass;
        private readonly byte[] rawData;
        private readonly string name;
        private readonly int ttl;
        private readonly DnsRecordType type;

        /// <summary>
        /// The parameterless constructor sets no field, so every string, Name and RawData stay null
        /// and TTL is zero.
        /// </summary>
        public GPOSRecord()
        {
        }

        public GPOSRecord(byte[] buffer, ref int index, ref int count)
        {
            RecordHelper.ReadHeader(buffer, ref index, ref count, ref this.name, ref this.type, ref this.recordClass, ref this.ttl, ref this.rawData);
            int num = index;
            // Only index is rewound. count keeps the value ReadHeader left, already reduced by the
            // data length, and is not restored afterward.
            index -= this.rawData.Length;
            this.longitude = c_c.c_c451aec8(buffer, ref index);
            this.latitude = c_c.c_c451aec8(buffer, ref index);
            this.altitude = c_c.c_c451aec8(buffer, ref index);
            // Restoring index makes the caller continue just after the record, however far the
            // three string reads moved it.
            index = num;
        }

        public DnsQueryClass Class
        {
            get
            {
                return this.recordClass;
            }
        }

        public byte[] RawData
        {
            get
            {
                return this.rawData;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public int TTL
        {
            get
            {
                return this.ttl;
            }
        }

        public DnsRecordType Type
        {
            get
            {
                return this.type;
            }
        }

        public string Altitude
        {
            get
            {
                return this.altitude;
            }
        }

        public string Latitude
        {
            get
            {
                return this.latitude;
            }
        }

        public string Longitude
        {
            get
            {
                return this.longitude;
            }
        }

        public override string ToString()
        {
            return string.Format(null, "GPOS record: {0}, Altitude: {1}, Latitude: {2}, Longitude: {3}", new object[] { RecordHelper.FormatBase(this), this.altitude, this.latitude, this.longitude });
        }
    }
}
