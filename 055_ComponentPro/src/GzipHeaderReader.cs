/// <summary>
/// Parses one gzip member header from a seekable stream and fills a GzipEntry with it.
/// ReadHeaderFromFile reads the fixed block through GzipFileHeader and copies its fields into the
/// entry. It then reads the optional parts in the order of flag bits 2, 3, 4 and 1, each helper
/// consuming its part from the shared stream so the next starts where the last ended. It leaves the
/// stream at the first compressed byte and takes the compressed size as everything between there
/// and the last 8 bytes. Finally it reads the CRC and size from those 8 bytes and seeks back.
/// </summary>
internal class GzipHeaderReader
{
    readonly System.IO.Stream ZipStream;
    readonly int _Encoding;
    public GzipHeaderReader(System.IO.Stream stream, int encoding)
    {
        ZipStream = stream;
        _Encoding = encoding;
    }
    public void ReadHeaderFromFile(ref GzipEntry m_CurrentFile)
    {
        byte[] Header = new byte[ComponentPro.Compression.GzipFileHeader.GetArchiveItemEntrySize1()];
        int uCurrentBytesRead;
        if (!ArchiverCommon.ReadFromStream(Header, 0, Header.Length, out uCurrentBytesRead, ZipStream))
            throw new ComponentPro.Compression.ZipException("Read from stream failed.", ComponentPro.Compression.ZipExceptionStatus.OperationFailed);
        ComponentPro.Compression.GzipFileHeader localHeader = new ComponentPro.Compression.GzipFileHeader();
        localHeader.Read(Header);

        // Each fixed field is copied as read, so WriteLocalHeader can reproduce the same leading
        // bytes.
        m_CurrentFile.m_byHostOS = localHeader.ID2;
        m_CurrentFile.m_byZipVersion = localHeader.ID1;
        m_CurrentFile.CompressionMethod = localHeader.CM;
        m_CurrentFile.m_byNumber = localHeader.FLG;
        m_CurrentFile.m_byCompressionMode = localHeader.XFL;

        // MTIME counts seconds from the epoch given here; e.g. 90 gives 00:01:30 on that day.
        m_CurrentFile.LastFileModificationTime = (new System.DateTime(1970, 1, 1, 0, 0, 0)).AddSeconds(localHeader.MTIME);

        m_CurrentFile.m_byEncryptionMode = localHeader.OS;

        // Order matters: when bit 2 is set the extra field comes first, so reading the name before
        // it would consume the wrong bytes.
        if (m_CurrentFile.IsBitSet(2))
            ReadExtraFieldFromFile(ref m_CurrentFile);
        if (m_CurrentFile.IsBitSet(3))
            ReadItemNameFromFile(ref m_CurrentFile);
        if (m_CurrentFile.IsBitSet(4))
            ReadCommentFromFile(ref m_CurrentFile);
        if(m_CurrentFile.IsBitSet(1))
            ReadLocalExtraFieldVersionFromFile(ref m_CurrentFile);

        // The entry reads and writes through this same stream, marked as not to be destroyed with
        // the entry.
        m_CurrentFile.DestinationStream = ZipStream;
        m_CurrentFile.NeedToDestroyDestinationStream = false;
        // Derived from the position after the header and the 8-byte trailer at the end.
        m_CurrentFile.CompressedSize = ZipStream.Length - ZipStream.Position - 8;

        // Saved so the caller finds the stream at the start of the compressed data after the
        // trailer read.
        long currentPosition = ZipStream.Position;
        ZipStream.Seek(ZipStream.Length - 8, System.IO.SeekOrigin.Begin);
        ZipStream.Read(Header, 0, 8);
        // Little-endian: bytes 78 56 34 12 give 0x12345678.
        m_CurrentFile.Crc32 = (uint)((Header[3] << 24) + (Header[2] << 16) + (Header[1] << 8) + Header[0]);
        // The first term is widened to long so a top byte of 0x80 or more stays positive; FF FF FF
        // FF gives 4294967295.
        m_CurrentFile.UncompressedSize = ((long)Header[7] << 24) + (Header[6] << 16) + (Header[5] << 8) + Header[4];
        ZipStream.Position = currentPosition;
    }
    void ReadExtraFieldFromFile(ref GzipEntry m_CurrentFile)
    {
        byte[] sBuffer = new byte[2];
        int uCurrentBytesRead;
        if (!ArchiverCommon.ReadFromStream(sBuffer, 0, sBuffer.Length, out uCurrentBytesRead, ZipStream))
            throw new ComponentPro.Compression.ZipException("Read from stream failed.");
        System.IO.BinaryReader br = new System.IO.BinaryReader(new System.IO.MemoryStream(sBuffer));
        m_CurrentFile.ExtraFieldLenToRead = br.ReadUInt16();
        byte[] sBuffer2 = new byte[m_CurrentFile.ExtraFieldLenToRead];
        if (!ArchiverCommon.ReadFromStream(sBuffer2, 0, sBuffer2.Length, out uCurrentBytesRead, ZipStream))
            throw new ComponentPro.Compression.ZipException("Read from stream failed.");
        m_CurrentFile.ExtraFieldData = (byte[])sBuffer2.Clone();
    }
    void ReadItemNameFromFile(ref GzipEntry m_CurrentFile)
    {
        byte[] buffer = new byte[1];
        System.Text.StringBuilder bufferNameBuilder = new System.Text.StringBuilder();
        do
        {
            int uCurrentBytesRead;
            if (!ArchiverCommon.ReadFromStream(buffer, 0, buffer.Length, out uCurrentBytesRead, ZipStream))
                throw new ComponentPro.Compression.ZipException("Read from stream failed.");
            // Bytes are read one at a time until the zero terminator, which is not kept.
            if (buffer[0] != 0)
                bufferNameBuilder.Append(System.Text.Encoding.GetEncoding(_Encoding).GetString(buffer));
        }
        while (buffer[0] != 0);
        // Backslashes become forward slashes. An empty name clears bit 3 through the Name setter,
        // so a rewritten header then omits the name field.
        m_CurrentFile.Name = bufferNameBuilder.Replace('\\', '/').ToString();
    }
    void ReadCommentFromFile(ref GzipEntry m_CurrentFile)
    {
        byte[] buffer = new byte[1];
        m_CurrentFile.Comment = string.Empty;

        do
        {
            int uCurrentBytesRead;
            if (!ArchiverCommon.ReadFromStream(buffer, 0, buffer.Length, out uCurrentBytesRead, ZipStream))
                throw new ComponentPro.Compression.ZipException("Read from stream failed.");
            if (buffer[0] != 0)
                m_CurrentFile.Comment += System.Text.Encoding.GetEncoding(_Encoding).GetString(buffer);
        }
        while (buffer[0] != 0);
    }
    void ReadLocalExtraFieldVersionFromFile(ref GzipEntry m_CurrentFile)
    {
        byte[] sBuffer = new byte[2];
        int uCurrentBytesRead;
        if (!ArchiverCommon.ReadFromStream(sBuffer, 0, sBuffer.Length, out uCurrentBytesRead, ZipStream))
            throw new ComponentPro.Compression.ZipException("Read from stream failed.");
        System.IO.BinaryReader br = new System.IO.BinaryReader(new System.IO.MemoryStream(sBuffer));
        // The value read here is replaced by UpdateLocalHeaderCRC when the header is written
        // again.
        m_CurrentFile.m_tsUnknown = br.ReadUInt16();
    }

    protected void ReadZipErrorEvent(System.Exception error,ref bool allow)
    {
        throw error;
    }
}
