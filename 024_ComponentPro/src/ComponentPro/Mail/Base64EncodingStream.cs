namespace ComponentPro.Mail {
  using System;
  using System.IO;
  using ComponentPro.Text;

  /// <summary>
  /// Write-only stream that writes Base64 to the inner stream as CRLF-terminated lines of at most
  /// 76 characters.
  /// </summary>
  class Base64EncodingStream : System.IO.Stream {
    public static readonly byte[] LineBreak = new byte[] {13, 10};

    // Base 64 encoded message consists of charecter
    // which breaks into 4 bytes. As we need to encode
    // message into 76 characters so fixed size of 57
    // won't break 4 byte restriction for bit transfer
    // protocol.

    private const int bufferSize = 57;
    /// <summary>
    /// 57 input bytes encode to exactly 76 characters (57 / 3 * 4), so each full buffer is one full
    /// line with no padding.
    /// </summary>
    private const int maxBase64LineLength = 76;
    private readonly Stream stream;
    private int bufferedCount;
    private readonly byte[] buffer = new byte[bufferSize];

    public Base64EncodingStream(Stream stream)  {
      if (stream == null) {
        throw new ArgumentNullException("inner");
      }

      this.stream  = stream;
    }

    public override bool CanRead {
      get {
        return false;
      }
    }

    public override bool CanSeek {
      get {
        return false;
      }
    }

    public override bool CanWrite {
      get {
        return stream.CanWrite;
      }
    }

    public override long Length {
      get {
        return stream.Length;
      }
    }

    public override long Position {
      get {
        throw new NotSupportedException();
      }
      set {
        throw new NotSupportedException();
      }
    }

    /// <summary>
    /// Writes the last short line, padded by Convert, before closing. The inner stream is always
    /// closed.
    /// </summary>
    public override void Close()
    {
      if (bufferedCount > 0)
        FlushStreamBuffer();
      stream.Close();
    }
    public override void Flush()
    {
      stream.Flush();
    }
    public override int Read(byte[] data, int offset, int length)
    {
      throw new NotSupportedException();
    }
    public override long Seek(long offset, System.IO.SeekOrigin origin)
    {
      throw new NotSupportedException();
    }
    public override void SetLength(long value)
    {
      throw new NotSupportedException();
    }

    public override void Write(byte[] data, int offset, int length)
    {
      // Tops up a partly filled buffer first, so output lines stay in input order and only the
      // final line is short.
      if (this.bufferedCount > 0)
      {
        // Makes the buffer full
        int l = this.buffer.Length - this.bufferedCount;

        if (length < l)
          l = length;

        // Current buffer may not be fully available
        // we can copy only 'l' bytes to our local
        // buffer to make in ready to full state.

        Array.Copy(data, offset, this.buffer, this.bufferedCount, l);
        bufferedCount = bufferedCount + l; // length of this.buffer become full
        offset = offset + l;               // shifting offset location to new pos
        length = length - l;               // reducing length

        if (this.bufferedCount == this.buffer.Length)
          this.FlushStreamBuffer();
      }

      // Full 57-byte blocks are encoded straight from the caller's array without copying.
      while (length >= this.buffer.Length)
      {
        this.FlushBuffer(data, offset, this.buffer.Length);
        offset = offset + this.buffer.Length;
        length = length - this.buffer.Length;
      }

      // Fewer than 57 bytes are left, and the buffer is empty at this point. The remainder waits
      // for the next Write or for Close.
      if (length > 0)
      {
        Array.Copy(data, offset, this.buffer, 0, length);
        this.bufferedCount = length;
      }
    }

    private void FlushStreamBuffer()
    {
      int l = this.bufferedCount;
      // Cleared before writing, so the count is already zero if the inner write throws.
      this.bufferedCount = 0;
      FlushBuffer(this.buffer, 0, l);
    }

    /// <summary>
    /// Each call writes exactly one line followed by CRLF.
    /// </summary>
    private void FlushBuffer(byte[] data, int index, int length)
    {
      string base64 = Convert.ToBase64String(data, index, length);
      byte[] b = EncodingHelper.Latin1.GetBytes(base64);
      stream.Write(b, 0, b.Length);
      stream.Write(Base64EncodingStream.LineBreak, 0, Base64EncodingStream.LineBreak.Length);
    }
  }
}
