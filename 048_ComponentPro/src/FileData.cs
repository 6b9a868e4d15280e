using System.IO;



internal class FileData
{
    protected Stream m_stream;
    protected string m_extension;
    /// <summary>
    /// Stream of File, Value stored in this property is copied to MemoryStream
    /// </summary>
    internal Stream Stream
    {
        get{ return m_stream; }
    }
    /// <summary>
    /// Extension of file
    /// </summary>
    internal string Extension
    {
        get{ return m_extension; }
        set{ m_extension = value;}
    }

    #region Functions
    /// <summary>
    /// Constructor of FileData
    /// </summary>
    public FileData(Stream stream)
    {
        // The whole source is read into one buffer sized to its length, so the stream must be
        // seekable and under int.MaxValue bytes; reading always restarts at position zero.
        byte[] buffer = new byte[stream.Length];
        stream.Position = 0;
        stream.Read(buffer, 0, (int)stream.Length);
        m_stream = new MemoryStream(buffer);
    }
    internal FileData Clone()
    {
        // Rereads this object's memory stream, so the copy gets its own buffer with its own
        // position.
        FileData copy = new FileData(m_stream);
        copy.Extension = m_extension;
        return copy;
    }
    #endregion
}
