internal class TarLongNameEntry
{
    readonly int m_Encoding;
    readonly ComponentPro.Compression.TarArchiveHeaderBase Header;
    string _FileName;
    public string FileName
    {
        get { return _FileName; }
        set { _FileName = value; }
    }
    public TarLongNameEntry(int m_Encoding)
    {
        this.m_Encoding = m_Encoding;
        Header = new ComponentPro.Compression.TarArchiveHeaderBase(m_Encoding);
        // Tar long-name entry: type 'L' with this fixed name, whose data is the real file name.
        Header.FileName = "././@LongLink";
        Header.TypeFlag = 'L';
        Header.LastModification = System.DateTime.Now;
    }
    public void WriteEntry(System.IO.Stream streamToWrite)
    {
        System.IO.MemoryStream newMemoryStream = new System.IO.MemoryStream(System.Text.Encoding.GetEncoding(m_Encoding).GetBytes(_FileName));
        // The size passed is the name's encoded byte count.
        new TarWriterBase(streamToWrite, m_Encoding).WriteEntry(newMemoryStream, newMemoryStream.Length, Header.FileName, Header.UserId , Header.GroupId, Header.Mode, Header.LastModification, Header.TypeFlag);
    }

    /// <summary>
    /// Total amount of bytes should be written due to the filename length.
    /// </summary>
    public int GetWriteSize()
    {
        // E.g. 600 encoded bytes give 512 + 512 + 512 = 1536.
        int length = System.Text.Encoding.GetEncoding(m_Encoding).GetByteCount(_FileName);
        return 512 + (length / 512) * 512 + ((length % 512 == 0) ? 0 : 512);
    }
}
