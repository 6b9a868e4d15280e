/// <summary>
/// Shared parsing support for the resource record classes. Parse looks at a record's type without
/// moving the caller's cursor and hands the buffer to the matching record constructor. Each
/// constructor calls ReadHeader to take the header fields and copy the data, and their ToString
/// methods use FormatBase for the common text. Throughout, index and count form a cursor pair:
/// index is the next byte to read and count is the number of bytes left in the caller's span.
/// </summary>
internal class RecordHelper
{
    /// <summary>
    /// Reads the common header in wire order (name, type, class, TTL, data length), then copies
    /// that many bytes into rawData. On return, index points just past the data and count is
    /// reduced by everything consumed.
    /// </summary>
    public static void ReadHeader(byte[] buffer, ref int index, ref int count, ref string name, ref global::ComponentPro.Net.DnsRecordType type, ref global::ComponentPro.Net.DnsQueryClass queryClass, ref int ttl, ref byte[] rawData)
    {
        // An empty buffer is rejected with ArgumentNullException, the same as a null one.
        if ((buffer == null) || (buffer.Length == 0))
            throw new System.ArgumentNullException("buffer");
        if (index < 0)
            throw new System.ArgumentOutOfRangeException("index");
        if (count < 0)
            throw new System.ArgumentOutOfRangeException("count");
        // Example: a 100-byte buffer with index 90 and count 20 fails here, because 90 + 20 = 110
        // exceeds 100.
        if ((index + count) > buffer.Length)
            throw new System.ArgumentException("The sum of offset and count is greater than length of the buffer.");
        name = global::c_d.c_18883f95(buffer, ref index, ref count);
        type = (global::ComponentPro.Net.DnsRecordType)global::c_c.c_41265abd(buffer, ref index, ref count);
        queryClass = (global::ComponentPro.Net.DnsQueryClass)global::c_c.c_41265abd(buffer, ref index, ref count);
        ttl = (int)global::c_c.c_e955a7f8(buffer, ref index, ref count);
        int length = global::c_c.c_41265abd(buffer, ref index, ref count);
        // rawData is a new array filled by BlockCopy, so later writes to buffer do not reach
        // RawData. A length of zero gives an empty array and leaves index unchanged.
        rawData = new byte[length];
        System.Buffer.BlockCopy(buffer, index, rawData, 0, length);
        // Moving index past the data is what lets each record constructor step back by
        // rawData.Length to find the data start.
        index += length;
        count -= length;
    }

    /// <summary>
    /// Gives the prefix that every record's ToString embeds, for example "Name=host, TTL=300" for
    /// name host and TTL 300.
    /// </summary>
    public static string FormatBase(global::ComponentPro.Net.IDnsResourceRecord record)
    {
        return string.Format(null, "Name={0}, TTL={1}", record.Name, record.TTL);
    }

    /// <summary>
    /// Creates the record object for the record that starts at index. The caller's index and count
    /// move only inside the chosen constructor, which leaves them just past the record.
    /// </summary>
    internal static global::ComponentPro.Net.IDnsResourceRecord Parse(byte[] buffer, ref int index, ref int count)
    {
        // The name is read on copies of the cursor, so this look-ahead leaves the caller's index
        // and count untouched. The reader then starts at the copied position, where the type value
        // follows the name.
        int typeIndex = index;
        int typeCount = count;
        global::c_d.c_18883f95(buffer, ref typeIndex, ref typeCount);
        global::ComponentPro.Net.DnsRecordType recordType = default(global::ComponentPro.Net.DnsRecordType);
        using (System.IO.BinaryReader reader = new System.IO.BinaryReader(new System.IO.MemoryStream(buffer, typeIndex, typeCount)))
        {
            // The value read here only chooses the class below; ReadHeader reads the type again
            // from the wire inside the constructor.
            recordType = (global::ComponentPro.Net.DnsRecordType)global::c_c.c_41265abd(reader);
        }

        // Each listed type maps to its own record class. A new type needs a case here and a class
        // whose constructor keeps the same cursor contract.
        switch (recordType)
        {
            case global::ComponentPro.Net.DnsRecordType.A:
                return new global::ComponentPro.Net.ARecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.NS:
                return new global::ComponentPro.Net.NSRecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.MD:
                return new global::ComponentPro.Net.MDRecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.MF:
                return new global::ComponentPro.Net.MFRecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.CNAME:
                return new global::ComponentPro.Net.CNAMERecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.SOA:
                return new global::ComponentPro.Net.SOARecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.MB:
                return new global::ComponentPro.Net.MBRecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.MG:
                return new global::ComponentPro.Net.MGRecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.MR:
                return new global::ComponentPro.Net.MRRecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.NULL:
                return new global::ComponentPro.Net.NULLRecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.WKS:
                return new global::ComponentPro.Net.WKSRecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.PTR:
                return new global::ComponentPro.Net.PTRRecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.HINFO:
                return new global::ComponentPro.Net.HINFORecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.MINFO:
                return new global::ComponentPro.Net.MINFORecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.MX:
                return new global::ComponentPro.Net.MXRecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.TXT:
                return new global::ComponentPro.Net.TXTRecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.RP:
                return new global::ComponentPro.Net.RPRecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.AFSDB:
                return new global::ComponentPro.Net.AFSDBRecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.X25:
                return new global::ComponentPro.Net.X25Record(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.ISDN:
                return new global::ComponentPro.Net.ISDNRecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.RT:
                return new global::ComponentPro.Net.RTRecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.NSAP:
                return new global::ComponentPro.Net.NSAPRecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.NSAPPTR:
                return new global::ComponentPro.Net.NSAPPTRRecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.PX:
                return new global::ComponentPro.Net.PXRecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.GPOS:
                return new global::ComponentPro.Net.GPOSRecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.AAAA:
                return new global::ComponentPro.Net.AAAARecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.LOC:
                return new global::ComponentPro.Net.LOCRecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.SRV:
                return new global::ComponentPro.Net.SRVRecord(buffer, ref index, ref count);

            case global::ComponentPro.Net.DnsRecordType.A6:
                return new global::ComponentPro.Net.A6Record(buffer, ref index, ref count);

            // Any other type value becomes an UnknownRecord, so an unlisted type still yields a
            // record instead of failing at this step.
            default:
                return new global::ComponentPro.Net.UnknownRecord(buffer, ref index, ref count);
        }
    }
}
