using System;

namespace ComponentPro.Net
{
    /// <summary>
    /// Represents an SRV record, which specifies the location of the server(s) for a specific service.
    /// </summary>
    public class SRVRecord : IDnsResourceRecord
    {
        private readonly int priority;
        private readonly string target;
        private readonly int port;
        private readonly int weight;
        private readonly DnsQueryClass rclass;
        private readonly byte[] rdata;
        private readonly string name;
        private readonly int ttl;
        private readonly DnsRecordType type;

        internal SRVRecord( byte[] message, ref int index, ref int dataLength )
        {
            // Reads the common header fields and RDATA. index is left after the RDATA, and that
            // position is saved for the caller below.
            Record.ExplainResourceRecord( message, ref index, ref dataLength, out name, out type, out rclass, out ttl, out rdata );
            int localIndex = index;
            int localDataLength = dataLength;

            // Rewinds to the start of RDATA so the fixed fields can be read in place.
            index -= rdata.Length;
            dataLength += rdata.Length;

            // Priority, weight and port are three consecutive 16 bit values, in that order, before
            // the target name. Port must be read third.
            priority = DnsDataHelper.ReadUInt16( message, ref index, ref dataLength );
            weight = DnsDataHelper.ReadUInt16( message, ref index, ref dataLength );
            // The 16 bit reads are unsigned, so a port above 32767 stays positive.
            port = DnsDataHelper.ReadUInt16( message, ref index, ref dataLength );

            // Target is read with ReadName and may follow a name reference. The saved
            // position is restored afterwards so the caller's position does not depend on it.
            target = DnsNameHelper.ReadName( message, ref index, ref dataLength );
            index = localIndex;
            dataLength = localDataLength;
        }

        /// <summary>
        /// The DNS query class. For the SRV record, this value is normally <see cref="DnsQueryClass"/>.Internet.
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
        /// The resource record type for this record.
        /// </summary>
        public DnsRecordType Type
        {
            get { return type; }
        }


        /// <summary>
        /// The port that the service is on.
        /// </summary>
        public int Port
        {
            get { return port; }
        }

        /// <summary>
        /// 16 bit priority that combines with weight such that a heavier load is directed to the lower priority hosts.
        /// </summary>
        public int Priority
        {
            get { return priority; }
        }

        /// <summary>
        /// A host name for the location of the service.
        /// </summary>       
        public string Target
        {
            get { return target; }
        }

        /// <summary>
        /// A 16 bit weight mainly combines with priority such that a heavier load is directed to the lower priority hosts.
        /// </summary>
        public int Weight
        {
            get { return weight; }
        }

        /// <summary>
        /// Returns a string that represents the SRVRecord.
        /// </summary>
        /// <returns>A string that represents the SRVRecord.</returns>
        public override string ToString()
        {
            return string.Format( "SRV record: {0}, Port: {1}, Priority: {2}, Target: {3}, Weight: {4}",
                Record.ToStringMsg(this), port, priority, target, weight );
        }
    }
}
