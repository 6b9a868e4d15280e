/*
 * Holds the shared decoding steps for DNS resource records. GetStandardResourceRecord peeks at a
 * record's type without moving the caller's position, then hands the same buffer, index and count
 * to the matching record class. Each of those constructors calls ExplainResourceRecord first,
 * which reads the name, type, class, TTL and data length, copies the data into a new array, and
 * leaves index just past the record. ToStringMsg gives the common Name and TTL part of each
 * record's ToString.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace ComponentPro.Net
{
    internal class Record
    {
        /// <summary>
        /// Consumes one whole resource record from buffer, starting at index and decreasing count
        /// by the bytes read, and returns its header fields plus a copy of its data. Record
        /// constructors that parse the data rewind index by rawData.Length afterwards to read it in
        /// place.
        /// </summary>
        public static void ExplainResourceRecord(byte[] buffer, ref int index, ref int count, out string name, out DnsRecordType type, out DnsQueryClass cls, out int ttl, out byte[] rawData)
        {
            // An empty buffer is reported with ArgumentNullException, the same as a null one.
            if (buffer == null || buffer.Length <= 0)
                throw new ArgumentNullException("buffer");
            if (index < 0)
                throw new ArgumentOutOfRangeException("index");
            if (count < 0)
                throw new ArgumentOutOfRangeException("count");
            // index and count describe a window inside buffer. For example, index 500 with count
            // 100 in a 512-byte buffer fails here.
            if (index + count > buffer.Length)
                throw new ArgumentException("The sum of offset and count is greater than length of the buffer.");

            // The name, type, class, TTL and data length are read in this fixed order, each
            // advancing index and reducing count.
            name = DnsNameHelper.ReadName(buffer, ref index, ref count);
            type = (DnsRecordType)DnsDataHelper.ReadUInt16(buffer, ref index, ref count);
            cls = (DnsQueryClass)DnsDataHelper.ReadUInt16(buffer, ref index, ref count);
            // The unsigned TTL is cast to int, so in an unchecked context a value above
            // int.MaxValue turns negative.
            ttl = (int)DnsDataHelper.ReadUInt32(buffer, ref index, ref count);

            int rdLength = DnsDataHelper.ReadUInt16(buffer, ref index, ref count);

            // The data must fit both in what is left of the window and in the buffer. For example,
            // with 20 bytes left in count, a data length of 24 raises DnsException with
            // MsgBufferError.
            if (rdLength < 0 || rdLength > count || index < 0 || index + rdLength > buffer.Length)
                throw new DnsException(DnsExceptionStatus.MsgBufferError, new object[0]);

            // rawData is a fresh copy, so it is not affected by later writes to buffer. A data
            // length of zero gives an empty array.
            rawData = new byte[rdLength];
            Buffer.BlockCopy(buffer, index, rawData, 0, rdLength);
            // Leaves index just after the record data, which is where every record constructor
            // expects to find it.
            index += rdLength;
            count -= rdLength;
        }

        /// <summary>
        /// Produces the shared prefix, such as "Name=example.com, TTL=300", that every record's
        /// ToString embeds.
        /// </summary>
        public static string ToStringMsg(IDnsResourceRecord rr)
        {
            return String.Format("Name={0}, TTL={1}", rr.Name, rr.TTL);
        }

        /// <summary>
        /// Builds the typed record for the next resource record in buffer and, through that
        /// record's constructor, advances index and count past it.
        /// </summary>
        internal static IDnsResourceRecord GetStandardResourceRecord(byte[] buffer, ref int index, ref int count)
        {
            int oldIndex = index;
            int oldCount = count;
            // Works on copies, so skipping the name to reach the type field does not move the
            // caller's index and count. The chosen constructor then reads the record again from
            // the original index.
            DnsNameHelper.ReadName(buffer, ref oldIndex, ref oldCount);
            DnsRecordType dnsRecordType;
            // Reads the two type bytes straight after the name through a stream over the rest of
            // the window.
            using (BinaryReader reader = new BinaryReader(new MemoryStream(buffer, oldIndex, oldCount)))
                dnsRecordType = (DnsRecordType)DnsDataHelper.ReadUInt16(reader);

            switch (dnsRecordType)
            {
                case DnsRecordType.A:
                    return new ARecord(buffer, ref index, ref count);
                case DnsRecordType.NS:
                    return new NSRecord(buffer, ref index, ref count);
                case DnsRecordType.MD:
                    return new MDRecord(buffer, ref index, ref count);
                case DnsRecordType.MF:
                    return new MFRecord(buffer, ref index, ref count);
                case DnsRecordType.CNAME:
                    return new CNAMERecord(buffer, ref index, ref count);
                case DnsRecordType.SOA:
                    return new SOARecord(buffer, ref index, ref count);
                case DnsRecordType.MB:
                    return new MBRecord(buffer, ref index, ref count);
                case DnsRecordType.MG:
                    return new MGRecord(buffer, ref index, ref count);
                case DnsRecordType.MR:
                    return new MRRecord(buffer, ref index, ref count);
                case DnsRecordType.NULL:
                    return new NULLRecord(buffer, ref index, ref count);
                case DnsRecordType.WKS:
                    return new WKSRecord(buffer, ref index, ref count);
                case DnsRecordType.PTR:
                    return new PTRRecord(buffer, ref index, ref count);
                case DnsRecordType.HINFO:
                    return new HINFORecord(buffer, ref index, ref count);
                case DnsRecordType.MINFO:
                    return new MINFORecord(buffer, ref index, ref count);
                case DnsRecordType.MX:
                    return new MXRecord(buffer, ref index, ref count);
                case DnsRecordType.TXT:
                    return new TXTRecord(buffer, ref index, ref count);
                case DnsRecordType.RP:
                    return new RPRecord(buffer, ref index, ref count);
                case DnsRecordType.AFSDB:
                    return new AFSDBRecord(buffer, ref index, ref count);
                case DnsRecordType.X25:
                    return new X25Record(buffer, ref index, ref count);
                case DnsRecordType.ISDN:
                    return new ISDNRecord(buffer, ref index, ref count);
                case DnsRecordType.RT:
                    return new RTRecord(buffer, ref index, ref count);
                case DnsRecordType.NSAP:
                    return new NSAPRecord(buffer, ref index, ref count);
                case DnsRecordType.NSAPPTR:
                    return new NSAPPTRRecord(buffer, ref index, ref count);
                case DnsRecordType.PX:
                    return new PXRecord(buffer, ref index, ref count);
                case DnsRecordType.GPOS:
                    return new GPOSRecord(buffer, ref index, ref count);
                case DnsRecordType.AAAA:
                    return new AAAARecord(buffer, ref index, ref count);
                case DnsRecordType.LOC:
                    return new LOCRecord(buffer, ref index, ref count);
                case DnsRecordType.SRV:
                    return new SRVRecord(buffer, ref index, ref count);
                case DnsRecordType.A6:
                    return new A6Record(buffer, ref index, ref count);
                // Any type value not matched above, including numbers with no DnsRecordType
                // member, is handed to UnknownRecord.
                default:
                    return new UnknownRecord(buffer, ref index, ref count);
            }
        }
    }
}
