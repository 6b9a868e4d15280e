/// <summary>
/// Writes tar entries to a writable stream. Each entry gets a header built by TarArchiveHeaderBase,
/// then its data bytes, then zero padding up to the next 512-byte boundary. WriteEntry runs these
/// three steps in that order. All writes go through the virtual OutStream so a subclass can
/// redirect them, and the data copy goes through the 1024-byte buffer field.
/// </summary>
internal class TarWriterBase
{
    public const int FileNameLimit = 61;
    public const int LinkNameLimit = 61;
    public const int RecordMask = 511;
    protected readonly int m_Encoding;
    readonly System.IO.Stream m_WriteStream;
    public TarWriterBase(System.IO.Stream writeStream, int encoding)
    {
        if (writeStream == null)
            throw new System.ArgumentNullException("writeStream");
        if (!writeStream.CanWrite)
            throw new ComponentPro.Compression.ZipException("Stream does not support writing.");

        m_Encoding = encoding;
        m_WriteStream = writeStream;
    }
    protected byte[] buffer = new byte[1024];
    protected virtual System.IO.Stream OutStream
    {
        get { return m_WriteStream; }
    }

    public virtual void WriteEntry(System.IO.Stream data, long dataSize, string filename, int userId, int groupId, int mode, System.DateTime lastModified, char typeFlag)
    {
        if (data == null)
            throw new System.ArgumentNullException("data");
        if (!data.CanRead)
            throw new ComponentPro.Compression.ZipException("CompressedStream does not support reading.");

        // The header's size field is dataSize, so Write must emit exactly that many bytes for the
        // padding and the next header to line up.
        ComposeHeader(filename, lastModified, dataSize, userId, groupId, mode, typeFlag);
        Write(dataSize, data);
        PackRecordBytes(dataSize, false);
    }
    public void PackRecordBytes(long amount, bool bPackEmptyRecord)
    {
        // E.g. 700 bytes leave 188 in the last record, so 324 zeros follow. 1024 bytes leave 0 and
        // write nothing unless bPackEmptyRecord is set, in which case a full 512-byte record of
        // zeros is written.
        amount = amount % 512;
        if (amount == 0 && !bPackEmptyRecord)
            return;
        while (amount < 512)
        {
            if (!ArchiverCommon.WriteToStream(new byte[1] { (byte)'\0' }, 0, 1, OutStream))
                throw new ComponentPro.Compression.ZipException("Failed to compress file '{0}'.");
            ++amount;
        }
    }
    public void Write(long dataSize, System.IO.Stream data)
    {
        // Full 1024-byte chunks are copied while more than a buffer remains; e.g. 2500 bytes go as
        // 1024 and 1024 here and 452 below. A source that ends early stops the loop.
        while (dataSize > 0 && dataSize > buffer.Length)
        {
            int bytesRead;
            if (!ArchiverCommon.ReadFromStream(buffer, 0, buffer.Length, out bytesRead, data))
                throw new ComponentPro.Compression.ZipException("Read from stream failed.");
            if (bytesRead == 0)
                break;

            if (!ArchiverCommon.WriteToStream(buffer, 0, bytesRead, OutStream))
                throw new ComponentPro.Compression.ZipException("Failed to compress file '{0}'.");
            dataSize -= bytesRead;
        }
        if (dataSize > 0L)
        {
            int bytesRead;
            if (!ArchiverCommon.ReadFromStream(buffer, 0, (int)dataSize, out bytesRead, data))
                throw new ComponentPro.Compression.ZipException("Read from stream failed.");
            // If the source has nothing left, zeros stand in for the missing bytes so the output
            // still matches the size declared in the header.
            if (bytesRead == 0)
            {
                for (; dataSize > 0; dataSize--)
                {
                    if (!ArchiverCommon.WriteToStream(new byte[1] { 0 }, 0, 1, OutStream))
                        throw new ComponentPro.Compression.ZipException("Failed to compress file '{0}'.");
                }
            }
            else
            {
                if (!ArchiverCommon.WriteToStream(buffer, 0, bytesRead, OutStream))
                    throw new ComponentPro.Compression.ZipException("Failed to compress file '{0}'.");
            }
        }
    }

    internal virtual void ComposeHeader(string filename, System.DateTime lastModified, long dataSize, int userId, int groupId, int mode, char typeFlag)
    {
        ComponentPro.Compression.TarArchiveHeaderBase header = new ComponentPro.Compression.TarArchiveHeaderBase(m_Encoding);
        header.FileName = filename;
        header.LastModification = lastModified;
        header.SizeInBytes = dataSize;
        header.UserId = userId;
        header.GroupId = groupId;
        header.Mode = mode;
        header.TypeFlag = typeFlag;

        // HeaderSize bytes of the header value are written, and the entry data follows immediately
        // after them.
        if (!ArchiverCommon.WriteToStream(header.GetHeaderValue(), 0, header.HeaderSize, OutStream))
            throw new ComponentPro.Compression.ZipException("Failed to compress file '{0}'.");
    }
}
