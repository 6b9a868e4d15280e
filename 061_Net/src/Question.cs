/*
 * One entry of a DNS question section: a name, a record type and a class. Parse reads one from a
 * message buffer, taking the name through DnsDataHelper.ReadName and then the type and class as
 * big-endian 16-bit values. WriteTo emits the same layout, with the name as uncompressed labels,
 * for an outgoing query. The constructors default to type A and class Internet.
 */
using System;
using System.IO;
using System.Text;
using ComponentPro.Net;

internal sealed class Question
{
    private string name;
    private DnsQueryClass queryClass;
    private DnsRecordType recordType;

    /// <summary>
    /// The empty name set here is only a placeholder until Parse overwrites it.
    /// </summary>
    public Question()
    {
        name = String.Empty;
        recordType = DnsRecordType.A;
        queryClass = DnsQueryClass.Internet;
    }

    public Question(string name)
    {
        this.name = name;
        recordType = DnsRecordType.A;
        queryClass = DnsQueryClass.Internet;
    }

    public Question(string name, DnsRecordType recordType)
    {
        this.name = name;
        this.recordType = recordType;
        queryClass = DnsQueryClass.Internet;
    }

    public Question(string name, DnsRecordType recordType, DnsQueryClass queryClass)
    {
        this.name = name;
        this.recordType = recordType;
        this.queryClass = queryClass;
    }

    internal static Question Parse(byte[] data, ref int startIndex, ref int length)
    {
        Question q = new Question();

        // The name read moves startIndex and length past the name, including any pointer, so the
        // type and class are read from the right place.
        q.name = DnsDataHelper.ReadName(data, ref startIndex, ref length);

        using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(data, startIndex, length)))
        {
            q.recordType = (DnsRecordType)DnsDataHelper.ReadUInt16(binaryReader);
            q.queryClass = (DnsQueryClass)DnsDataHelper.ReadUInt16(binaryReader);
            // The BinaryReader keeps its own position, so the shared cursor is moved by hand past
            // the 4 bytes of type and class.
            startIndex += 4;
            length -= 4;
        }
        return q;
    }

    /// <summary>
    /// Question information in byte format is sent to stream destination.
    /// </summary>
    internal void WriteTo(MemoryStream stream)
    {
        // A null or empty name writes nothing at all, not even the type and class.
        if (!string.IsNullOrEmpty(name))
        {
            // leaveOpen is true so that disposing the writer keeps the stream open for the next
            // question and for the ToBytes caller.
            using (BinaryWriter binaryWriter = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                // Each dot-separated part becomes a length-prefixed label, so "a.bc" becomes 01 61
                // 02 62 63.
                string[] text = name.Split('.');

                for (int i = 0; i < text.Length; i++)
                {
                    binaryWriter.Write(DnsDataHelper.GetLabelBytes(text[i]));
                }

                // The zero byte ends the name, and the type and class follow it, each as a
                // big-endian 16-bit value.
                binaryWriter.Write((byte)0);

                DnsDataHelper.WriteUInt16(binaryWriter, (UInt16)recordType);
                DnsDataHelper.WriteUInt16(binaryWriter, (UInt16)queryClass);
            }
        }
    }
}
