/*
 * Parses one AAAA resource record from a DNS message buffer into an IPv6 address alongside the
 * common record fields. The constructor lets the shared helper read the common fields and the
 * record data, moves back to the start of that data, checks that it is exactly 16 bytes and builds
 * an IPAddress from them. It then restores the caller's position, and everything else only exposes
 * the stored values.
 */
using System;
using System.Globalization;
using System.Net;
using System.IO;

namespace ComponentPro.Net
{
    /// <summary>
    /// Represents an IPv6 host address.
    /// </summary>
    public class AAAARecord : IDnsResourceRecord
    {
        private readonly IPAddress ipAddress; // IPv6 address
        private readonly DnsQueryClass queryClass; // Class
        private readonly byte[] rawData; // Raw data
        private readonly string name; // Hostname
        private readonly int ttl; // TTL
        private readonly DnsRecordType recordType; // DSN record type

        /// <summary>
        /// On success, startIndex and len are left where the common-field helper put them, so the
        /// caller goes straight on to the next record.
        /// </summary>
        internal AAAARecord(byte[] data, ref int startIndex, ref int len)
        {
            Record.ExplainResourceRecord(data, ref startIndex, ref len, out name, out recordType, out queryClass, out ttl, out rawData);

            int oriStartIndex = startIndex;
            int oriLen = len;
            startIndex -= rawData.Length; // startIndex is now back to where AAAA rr started.

            // Growing len by the same amount that startIndex moved back keeps the reader window
            // ending at the same place in the buffer.
            len += rawData.Length;

            using (var br = new BinaryReader(new MemoryStream(data, startIndex, len)))
            {
                // The record data must be exactly 16 bytes; any other length throws a DnsException
                // with MsgBufferError before any address byte is read.
                if (rawData.Length < 0x10 || rawData.Length > 0x10)
                {
                    throw new DnsException(DnsExceptionStatus.MsgBufferError);
                }

                // Passing a 16-byte array with a scope id gives an IPv6 address, and scope id 0
                // means none.
                ipAddress = new IPAddress(br.ReadBytes(0x10), 0);
            }

            // Puts the shared position back to just after this record for the caller.
            startIndex = oriStartIndex;
            len = oriLen;
        }

        #region IDnsResourceRecord Members

        /// <summary>
        /// Gets the <see cref="DnsQueryClass"/> of the AAAA-record.
        /// </summary>
        public DnsQueryClass Class
        {
            get
            {
                return queryClass;
            }
        }

        /// <summary>
        /// Gets the raw data of the AAAA-record.
        /// </summary>
        public byte[] RawData
        {
            get
            {
                return rawData;
            }
        }

        /// <summary>
        /// Gets the name of the AAAA-record.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Gets the TTL of the AAAA-record.
        /// </summary>
        public int TTL
        {
            get
            {
                return ttl;
            }
        }

        /// <summary>
        /// Gets the <see cref="DnsRecordType"/> of the AAAA-record.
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
        /// Gets the <see cref="IPAddress"/> of the AAAA-record.
        /// </summary>
        public IPAddress IPAddress
        {
            get
            {
                return ipAddress;
            }
        }

        /// <summary>
        /// Returns the string that represents the AAAA-record.
        /// </summary>
        /// <returns>string that represents the AAAA-record.</returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "AAAA record: {0}, IPAddress: {1}",
				Record.ToStringMsg(this), ipAddress);
        }
    }
}
