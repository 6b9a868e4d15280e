/*
 * Parses a LOC resource record into four single-byte fields and three integer coordinates.
 * RecordHelper.ReadHeader consumes the header and copies the data, and the constructor then
 * rewinds index and count by the data length. It reads version, size, horizontal precision and
 * vertical precision one byte each, followed by latitude, longitude and altitude through
 * c_c.c_e955a7f8. Finally it restores index and count, so the caller continues after the record.
 */
namespace ComponentPro.Net
{
    using System;

    public class LOCRecord : IDnsResourceRecord
    {
        private readonly byte size;
        private readonly byte version;
        private readonly byte verticalPrecision;
        private readonly int longitude;
        private readonly int latitude;
        private readonly int altitude;
        private readonly byte horizontalPrecision;
        private readonly DnsQueryClass recordClass;
        private readonly byte[] rawData;
        private readonly string name;
        private readonly int ttl;
        private readonly DnsRecordType type;

        internal LOCRecord(byte[] buffer, ref int index, ref int count)
        {
            RecordHelper.ReadHeader(buffer, ref index, ref count, ref this.name, ref this.type, ref this.recordClass, ref this.ttl, ref this.rawData);
            int num = index;
            int num2 = count;
            // Both values are rewound together, which keeps index plus count fixed for the
            // c_c.c_e955a7f8 calls that take count as well.
            index -= this.rawData.Length;
            count += this.rawData.Length;
            // With data starting at index 40, these four reads take bytes 40 to 43, so the
            // latitude read starts at 44.
            this.version = buffer[index++];
            this.size = buffer[index++];
            this.horizontalPrecision = buffer[index++];
            this.verticalPrecision = buffer[index++];
            // Each result is cast to int. The reads follow the wire order latitude, longitude,
            // altitude, and reordering them would swap the properties.
            this.latitude = (int)c_c.c_e955a7f8(buffer, ref index, ref count);
            this.longitude = (int)c_c.c_e955a7f8(buffer, ref index, ref count);
            this.altitude = (int)c_c.c_e955a7f8(buffer, ref index, ref count);
            // The saved cursor is put back, so the caller's position after this record does not
            // depend on how far the coordinate reads went.
            index = num;
            count = num2;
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

        public int Altitude
        {
            get
            {
                return this.altitude;
            }
        }

        public byte HorizontalPrecision
        {
            get
            {
                return this.horizontalPrecision;
            }
        }

        public int Latitude
        {
            get
            {
                return this.latitude;
            }
        }

        public int Longitude
        {
            get
            {
                return this.longitude;
            }
        }

        public byte Size
        {
            get
            {
                return this.size;
            }
        }

        public byte Version
        {
            get
            {
                return this.version;
            }
        }

        public byte VerticalPrecision
        {
            get
            {
                return this.verticalPrecision;
            }
        }

        public override string ToString()
        {
            // The format string ends with ", " after VerticalPrecision, so the output carries a
            // trailing comma and space.
            return string.Format(null, "LOC record: {0}, Altitude: {1}, HorizontalPrecision: {2}, Latitude: {3}, Longitude: {4}, Size: {5}, Version: {6}, VerticalPrecision: {7}, ", new object[] { RecordHelper.FormatBase(this), this.altitude, this.HorizontalPrecision, this.latitude, this.longitude, this.size, this.version, this.VerticalPrecision });
        }
    }
}
