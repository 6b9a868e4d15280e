using System;

namespace ComponentPro.Net
{
    /// <summary>
    /// Represents a PX record, which contains information about X.400-to-RFC-822 gateways. It specifies 
    /// mappings between X.400 and RFC-822 domains. For middleware gateways with multiple X.400 and 
    /// RFC-822 domains, it can specify an enumeration of mappings between multiple X.400 and RFC-822 domains. 
    /// This record is also proposed for use in gateways that map between X.400 and SMTP domains. 
    /// </summary>
    public class PXRecord : IDnsResourceRecord
    {
        private readonly string map822;
        private readonly string mapx400;
        private readonly int preference;
        private readonly DnsQueryClass rclass;
        private readonly byte[] rdata;
        private readonly string name;
        private readonly int ttl;
        private readonly DnsRecordType type;

        internal PXRecord( byte[] message, ref int index, ref int dataLength )
        {
            // Record.ExplainResourceRecord reads the owner name, type, class, TTL and RDATA, and
            // leaves index just past the RDATA. The fields below are then parsed a second time
            // from the message itself.
            Record.ExplainResourceRecord( message, ref index, ref dataLength, out name, out type, out rclass, out ttl, out rdata );
            // The position after this record is saved, so the caller keeps scanning from here
            // whatever the field parsing below consumes.
            int localIndex = index;
            int localDataLength = dataLength;

            // Rewinding by the RDATA length puts index at the first RDATA byte. For example, if
            // RDATA is 20 bytes and index is 100, parsing restarts at 80. dataLength grows by the
            // same amount so the remaining-byte count still agrees.
            index -= rdata.Length;
            dataLength += rdata.Length;

            // Preference comes first in the RDATA, as a 16 bit value, so it must be read before
            // the two names.
            preference = DnsDataHelper.ReadUInt16( message, ref index, ref dataLength );
            // Map822 and MapX400 are read with ReadCharacterString rather than ReadName, and that call
            // does not take dataLength.
            map822 = DnsDataHelper.ReadCharacterString( message, ref index );
            mapx400 = DnsDataHelper.ReadCharacterString( message, ref index );

            // The saved position is restored, so the byte count the strings consumed never leaks
            // to the caller.
            index = localIndex;
            dataLength = localDataLength;
        }

        /// <summary>
        /// The DNS query class. For the PX record, this value is normally <see cref="DnsQueryClass"/>.Internet.
        /// </summary>
        public DnsQueryClass Class
        {
            get { return rclass; }
        }
        /// <summary>
        /// Raw data of this record's RDATA as passed in the server response.
        /// </summary>
        public byte[] RawData
        {
            get { return rdata; }
        }
        /// <summary>
        /// The domain name that owns this resource record.
        /// </summary>
        public string Name
        {
            get { return name; }
        }
        /// <summary>
        /// The time period (in seconds) to cache the record.
        /// </summary>
        public int TTL
        {
            get { return ttl; }
        }
        /// <summary>
        /// The resource record type for the PX record.
        /// </summary>
        public DnsRecordType Type
        {
            get { return type; }
        }


        /// <summary>
        /// A domain name that specifies the mapping of the domain in the X.400 public MHS domain 
        /// to an RFC-822 domain. If the X.400 domain name is itself in correct domain name syntax, then this property 
        /// can itself be the value of the mapx400 property.
        /// </summary>
        public string Map822
        {
            get { return map822; }
        }

        /// <summary>
        /// A domain name that specifies the mapping of the domain in the RFC-822 domain 
        /// to an X.400 public MHS domain. If the X.400 domain name is itself in correct domain name syntax, then 
        /// this property can itself be the value of the map822 property.
        /// </summary>
        public string MapX400
        {
            get { return mapx400; }
        }

        /// <summary>
        /// A 16 bit integer which specifies the preference given to this RR among others at the same owner. Lower values are preferred.
        /// </summary>
        public int Preference
        {
            get { return preference; }
        }

        /// <summary>
        /// Returns a string that represents the PXRecord.
        /// </summary>
        /// <returns>A string that represents the PXRecord.</returns>
        public override string ToString()
        {
            return string.Format( "PX record: {0}, Map822: {1}, MapX400: {2}, Preference: {3}",
                Record.ToStringMsg(this), map822, mapx400, preference );
        }
    }
}
