using System;
using System.IO;

/// <summary>
/// The stream a POP3 data block is downloaded through (written from Pop3's calls): it takes each received line,
/// removes the leading dot of dot-stuffed lines, writes the line to the output and notes the terminating "." line
/// (Terminated). IsExchange2000 notes an Exchange 2000 server (the client sets it; no call reads it); the closing Finish call
/// flushes the output without closing it.
/// </summary>
internal class Pop3DownloadStream : Stream
{
    private readonly Stream output;
    private bool finished;

    public Pop3DownloadStream(Stream output)
    {
        this.output = output;
    }

    /// <summary>Set for an Exchange 2000 server.</summary>
    public bool IsExchange2000 { get; set; }

    /// <summary>Whether the terminating line has been read.</summary>
    public bool Terminated
    {
        get { return finished; }
    }

    internal void WriteLine(byte[] line, int count, bool acceptInvalidEndings)
    {
        bool crlf = count >= 2 && line[count - 2] == '\r' && line[count - 1] == '\n';
        bool lf = !crlf && count >= 1 && line[count - 1] == '\n';
        int contentLength = crlf ? count - 2 : (lf ? count - 1 : count);
        if (contentLength == 1 && line[0] == '.' && (crlf || (lf && acceptInvalidEndings)))
        {
            finished = true;
            return;
        }
        int offset = (contentLength > 0 && line[0] == '.') ? 1 : 0;
        output.Write(line, offset, contentLength - offset);
        if (crlf || lf)
            output.Write(new byte[] { (byte)'\r', (byte)'\n' }, 0, 2);
    }

    /// <summary>Ends the download: flushes the output, which stays open.</summary>
    public void Finish()
    {
        output.Flush();
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        output.Write(buffer, offset, count);
    }

    public override void Flush()
    {
        output.Flush();
    }

    public override bool CanRead { get { return false; } }
    public override bool CanSeek { get { return false; } }
    public override bool CanWrite { get { return true; } }
    public override long Length { get { throw new NotSupportedException(); } }
    public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
    public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
    public override void SetLength(long value) { throw new NotSupportedException(); }
}
