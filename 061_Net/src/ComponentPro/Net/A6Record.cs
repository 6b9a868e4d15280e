/*
 * Parses one A6 resource record from a raw DNS message buffer into read-only fields. The
 * constructor lets a shared helper read the common record fields and the record data, then steps
 * back to the start of that data. It reads the prefix-length octet, the address suffix bytes and,
 * when present, the prefix name, and finally restores the caller's position so parsing continues
 * after the record. The properties only return what the constructor stored, and ToString joins the
 * shared record text with the address and the prefix.
 */
using System;
using System.Globalization;

namespace ComponentPro.Net
{
    /// <summary>
    /// A6 is proposed resource record type (defined in RFC2874) used for storing IPv6
    /// addresses in a prefix-based manner.
    /// </summary>
    public class A6Record : IDnsResourceRecord
    {
        private readonly string prefix; // Prefix
        private readonly string address; // Address
        private readonly int prefixLength; // Prefix lenth
        private readonly DnsQueryClass queryClass;
        private readonly byte[] rawData;
        private readonly string name;
        private readonly int ttl;
        private readonly DnsRecordType recordType;

        /// <summary>
        /// startIndex and len are shared with the message parser, and on return they hold exactly
        /// what the common-field helper left, however far the reads below moved them.
        /// </summary>
        internal A6Record(byte[] data, ref int startIndex, ref int len)
        {
            Record.ExplainResourceRecord(data, ref startIndex, ref len, out name, out recordType, out queryClass, out ttl, out rawData);

            // The position is saved so it can be put back at the end, because the reads below use
            // startIndex as a scratch cursor inside the record data.
            int oriStartIndex = startIndex;
            int oriLen = len;
            // After the helper call, startIndex is taken to sit just past the record data, so
            // subtracting the data length lands on the first data byte, the prefix-length octet.
            startIndex -= rawData.Length; // startIndex is now back to where A6Record rr started.
            prefixLength = data[startIndex++];

            // Copy IPv6 byte
            int neededBits = (int)Math.Ceiling((128 - prefixLength) / 8d);
            // neededBits is a byte count: the address bits not covered by the prefix, rounded up
            // to whole bytes. A prefix length of 64 gives 64/8 = 8 bytes, 65 gives ceil(63/8) = 8,
            // and 0 gives all 16.
            var sectionBetweenPrefixLengthAndIPAddress = new byte[neededBits];

            Buffer.BlockCopy(data, startIndex, sectionBetweenPrefixLengthAndIPAddress, 0, neededBits);

            startIndex += neededBits;
            len -= neededBits;

            // The suffix bytes become dot-separated hex groups of two bytes each, so 8 bytes give
            // 4 groups; an odd byte count gives the first group a zero high byte.
            address = DnsDataHelper.ToHexAddress(sectionBetweenPrefixLengthAndIPAddress);
            // A prefix length of zero means no prefix name follows in the record data, so Prefix
            // is then the empty string and nothing more is read.
            prefix = prefixLength > 0 ? DnsDataHelper.ReadDomainName(data, ref startIndex, ref len) : string.Empty;

            // Restores the position the helper left, so the next record is read from the end of
            // this one no matter how far the name read advanced.
            startIndex = oriStartIndex;
            len = oriLen;
        }

        #region IDnsResourceRecord Members

        /// <summary>
        /// Gets the <see cref="DnsQueryClass"/> of the A6-record.
        /// </summary>
        public DnsQueryClass Class
        {
            get
            {
                return queryClass;
            }
        }

        /// <summary>
        /// Gets the raw data of the A6-record.
        /// </summary>
        public byte[] RawData
        {
            get
            {
                return rawData;
            }
        }

        /// <summary>
        /// Gets the name of the A6-record.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Gets the TTL of the A6-record.
        /// </summary>
        public int TTL
        {
            get
            {
                return ttl;
            }
        }

        /// <summary>
        /// Gets the <see cref="DnsRecordType"/> of the A6-record.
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
        /// Gets the address of the A6-record.
        /// </summary>
        public string Address
        {
            get
            {
                return address;
            }
        }

        /// <summary>
        /// Gets the address prefix of the A6-record.
        /// </summary>
        public string Prefix
        {
            get
            {
                return prefix;
            }
        }

        /// <summary>
        /// Gets the length of the prefix.
        /// </summary>
        public int PrefixLength
        {
            get
            {
                return prefixLength;
            }
        }

        /// <summary>
        /// Returns the string that represents the A6-record.
        /// </summary>
        /// <returns>string that represents the A6-record.</returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "A6 record: {0}, Address: {1}, Prefix: {2}", 
				Record.ToStringMsg(this), address, prefix);
        }
    }
}
