/// <summary>
/// Reads and writes whole blocks for the archive formats (gzip header and trailer, tar headers and records).
/// </summary>
internal static class ArchiverCommon
{
    /// <summary>
    /// Reads up to count bytes into buffer at offset, reading again until count is reached or the stream ends.
    /// Returns false when the stream was closed under it.
    /// </summary>
    public static bool ReadFromStream(byte[] buffer, int offset, int count, out int bytesRead, System.IO.Stream stream)
    {
        if (buffer == null)
            throw new System.ArgumentNullException("buffer");
        if (stream == null)
            throw new System.ArgumentNullException("stream");
        if (offset < 0 || count < 0 || buffer.Length < offset + count)
            throw new System.ArgumentOutOfRangeException("count");
        bytesRead = 0;
        try
        {
            while (bytesRead < count)
            {
                int read = stream.Read(buffer, offset + bytesRead, count - bytesRead);
                if (read == 0)
                    break;
                bytesRead += read;
            }
        }
        catch (System.ObjectDisposedException)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Writes count bytes of buffer at offset. Returns false when the stream was closed under it.
    /// </summary>
    public static bool WriteToStream(byte[] buffer, int offset, int count, System.IO.Stream stream)
    {
        if (buffer == null)
            throw new System.ArgumentNullException("buffer");
        if (stream == null)
            throw new System.ArgumentNullException("stream");
        if (!stream.CanWrite)
            throw new ComponentPro.Compression.ZipException("Stream does not support writing.");
        try
        {
            stream.Write(buffer, offset, count);
        }
        catch (System.ObjectDisposedException)
        {
            return false;
        }
        return true;
    }
}
