using System;

namespace ComponentPro.Net
{
    /// <summary>
    /// Represents a TXT record, which describes a resource.
    /// </summary>
    public class TXTRecord : IDnsResourceRecord
    {
        private readonly string text;
        private readonly DnsQueryClass rclass;
        private readonly byte[] rdata;
        private readonly string name;
        private readonly int ttl;
        private readonly DnsRecordType type;

        internal TXTRecord( byte[] message, ref int index, ref int dataLength )
        {
            // Reads the common header fields and RDATA. The text is then re-read from the message
            // at the start of the RDATA.
            Record.ExplainResourceRecord( message, ref index, ref dataLength, out name, out type, out rclass, out ttl, out rdata );
            int localIndex = index;
            int localDataLength = dataLength;
            // Only index is rewound here. ReadCharacterString takes no dataLength, so that value is simply
            // restored below.
            index -= rdata.Length;
            
            // Only one string is read, so any further character strings in the RDATA are not
            // placed in Text. They remain available in RawData.
            text = DnsDataHelper.ReadCharacterString( message, ref index );

            // The end-of-record position is restored, so the caller continues after the whole
            // RDATA regardless of how much ReadCharacterString read.
            index = localIndex;
            dataLength = localDataLength;
        }

        /// <summary>
        /// The DNS query class. For the TXT record, this value is normally <see cref="DnsQueryClass"/>.Internet.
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
        /// The resource record type of the TXT record.
        /// </summary>
        public DnsRecordType Type
        {
            get { return type; }
        }

        /// <summary>
        /// Represents the text of a TXT record. 
        /// </summary>
        public string Text
        {
            get { return text; }
        }

        /// <summary>
        /// Returns a string that represents the TxtRecord.
        /// </summary>
        /// <returns>A string that represents the TxtRecord.</returns>
        public override string ToString()
        {
            return string.Format( "TXT record: {0}, Text: {1}", Record.ToStringMsg(this), text );
        }
    }
}
