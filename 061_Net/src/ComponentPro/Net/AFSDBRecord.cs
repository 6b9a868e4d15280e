/*
 * Parses one AFSDB resource record into a 16-bit subtype and a host name, alongside the common
 * record fields. The constructor lets the shared helper read the common fields and the record
 * data, then returns to the start of that data. It reads the big-endian subtype and then the host
 * name with DnsNameHelper, which follows compression pointers into earlier parts of the buffer.
 * Afterwards it restores the caller's position, and the properties and ToString only report the
 * stored values.
 */
using System;
using System.Globalization;
using System.IO;

namespace ComponentPro.Net
{
    /// <summary>
    /// Represents an AFSDB-record.
    /// </summary>
    public class AFSDBRecord : IDnsResourceRecord
    {
        private readonly int subtype; // Subtype
        private readonly string hostName; // Hostname
        private readonly DnsQueryClass queryClass; // Class
        private readonly byte[] rawData; // Raw data
        private readonly string name; // The Name.
        private readonly int ttl; // Time To Live
        private readonly DnsRecordType recordType; // DNS record type

        /// <summary>
        /// startIndex and len come back exactly as the common-field helper left them; the reads
        /// below only move them temporarily.
        /// </summary>
        internal AFSDBRecord(byte[] data, ref int startIndex, ref int len)
        {
            Record.ExplainResourceRecord(data, ref startIndex, ref len, out name, out recordType, out queryClass, out ttl, out rawData);

            int oriStartIndex = startIndex;
            int oriLen = len;

            startIndex -= rawData.Length; // startIndex is now back to where AFSDB rr started.
            // Growing len by the data length keeps the reader window ending where it did before
            // startIndex moved back.
            len += rawData.Length;

            using (var br = new BinaryReader(new MemoryStream(data, startIndex, len)))
            {
                // The subtype is read big-endian, so the bytes 00 01 give 1.
                subtype = DnsDataHelper.ReadUInt16(br);
                // The BinaryReader has its own position, so the shared cursor is moved by hand
                // past the two subtype bytes before the name read starts from it.
                startIndex += 2;
                len -= 2;
                // The host name may be plain labels or end in a compression pointer, and that
                // pointer must target an offset before the name's start, otherwise a DnsException
                // with MsgBufferError is thrown.
                hostName = DnsNameHelper.ReadName(data, ref startIndex, ref len);
            }

            // Restores the position after the record so the message parser's next read is not
            // disturbed by the name read.
            startIndex = oriStartIndex;
            len = oriLen;
        }

        #region IDnsResourceRecord Members

        /// <summary>
        /// Gets the <see cref="DnsQueryClass"/> of the AFSDB-record.
        /// </summary>
        public DnsQueryClass Class
        {
            get
            {
                return queryClass;
            }
        }

        /// <summary>
        /// Gets the raw data of the AFSDB-record.
        /// </summary>
        public byte[] RawData
        {
            get
            {
                return rawData;
            }
        }

        /// <summary>
        /// Gets the name of the AFSDB-record.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Gets the TTL of the AFSDB-record.
        /// </summary>
        public int TTL
        {
            get
            {
                return ttl;
            }
        }

        /// <summary>
        /// Gets the <see cref="DnsRecordType"/> of the AFSDB-record.
        /// </summary>
        public DnsRecordType Type
        {
            get
            {
                return recordType;
            }
        }

        #endregion IDnsResourceRecord Members

        /// <summary>
        /// Gets the hostname.
        /// </summary>
        public string HostName
        {
            get
            {
                return hostName;
            }
        }

        /// <summary>
        /// Gets the subtype of the AFSDB-record.
        /// </summary>
        public int Subtype
        {
            get
            {
                return subtype;
            }
        }

        /// <summary>
        /// Returns the string that represents the AFSDB-record.
        /// </summary>
        /// <returns>string that represents the AFSDB-record.</returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "AFDSB record: {0}, Hostname: {1}, Subtype: {2}", 
				Record.ToStringMsg(this), hostName, subtype);
        }
    }
}
