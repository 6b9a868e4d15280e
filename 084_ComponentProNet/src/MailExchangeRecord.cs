#region

using System;
using System.IO;
using ComponentPro.Net.Dns;

#endregion

namespace ComponentPro.Net {
    /// <summary>
    ///     This class represents an MX record that maps a DNS name to a host that accepts email for that name. This class
    ///     is immutable.
    /// </summary>
    public class MailExchangeRecord : DnsRecord {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the MailExchangeRecord class.
        /// </summary>
        /// <param name="response"> The response. </param>
        /// <param name="offset"> The offset. </param>
        /// <param name="position"> Position. </param>
        internal MailExchangeRecord(byte[] response, ref int offset, ref int position) {
            // ReadHeader fills the common fields and moves offset and position past the record;
            // the lines below step back by the data length to read the MX data.
            DnsRecordHelper.ReadHeader(response, ref offset, ref position, ref _name, ref _recordType, ref _class, ref _ttl,
                ref _rawData);
            // The caller's cursor is saved and restored at the end, so the record always advances
            // it just as ReadHeader did, no matter how far name decoding reads.
            int tempOffset = offset;
            int tempPosition = position;
            offset -= _rawData.Length;
            position += _rawData.Length;

            // The MX data starts with a 16-bit preference in network byte order, followed by the
            // exchange host name.
            using (var reader = new BinaryReader(new MemoryStream(response, offset, position))) {
                _preference = DnsEncoder.NetToHost(reader);
                // The two preference bytes are consumed by hand because DecodeName works on the
                // raw array, not on the reader.
                offset += 2;
                position -= 2;
                // DecodeName reads the full response array, so compression pointers to earlier
                // names still resolve.
                _exchangeName = DnsNameDecoder.DecodeName(response, ref offset, ref position);
            }
            position = tempPosition;
            offset = tempOffset;
        }

        #endregion

        #region Fields and Constants

        /// <summary>
        ///     The _exchange name.
        /// </summary>
        readonly string _exchangeName;

        /// <summary>
        ///     The _preference.
        /// </summary>
        readonly int _preference;

        /// <summary>
        ///     The record class.
        /// </summary>
        readonly DnsRecordClass _class;

        /// <summary>
        ///     The raw record data.
        /// </summary>
        readonly byte[] _rawData;

        /// <summary>
        ///     The name of the DNS entry.
        /// </summary>
        readonly string _name;

        /// <summary>
        ///     The Time to Live value.
        /// </summary>
        readonly int _ttl;

        /// <summary>
        ///     The record type.
        /// </summary>
        readonly DnsRecordType _recordType;

        #endregion

        #region General Properties

        /// <summary>
        ///     Gets RawData.
        /// </summary>
        public byte[] RawData => _rawData;

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets the name of the DNS entry
        /// </summary>
        public string Name => _name;

        /// <summary>
        ///     Gets the Time to Live value for the DNS entry
        /// </summary>
        public int TTL => _ttl;

        /// <summary>
        ///     Gets the host for this MX record.
        /// </summary>
        public string ExchangeName => _exchangeName;

        /// <summary>
        ///     Gets the preference value. The lower the value, the higher the preference given to this MX record.
        /// </summary>
        public int Preference => _preference;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Returns a String that represents the current MX record
        /// </summary>
        /// <returns></returns>
        /// <filterpriority>2</filterpriority>
        public override string ToString() {
            return string.Format("MX record: {0}, ExchangeName: {1}, Preference: {2}", DnsRecordHelper.FormatString(this),
                _exchangeName, _preference);
        }

        #endregion
    }
}
