/*
 * Write-only stream that base64-decodes the bytes written to it and writes the decoded bytes to an
 * inner stream. Write drops whitespace, '!', '=' and any byte outside the base64 alphabet, and
 * buffers the rest in a 1024-char array. Each time the array fills it is decoded whole, and Close
 * decodes the remainder after padding it to a multiple of four. Flush leaves the buffer alone, so
 * only a full buffer or Close writes decoded bytes out.
 */
namespace ComponentPro.Mail {
  using System;
  using System.IO;
  using ComponentPro.Net.Mail;

  class Base64DecodingStream : Stream {
    private readonly Stream stream;
    private readonly Boolean closesBaseStream;
    /// <summary>
    /// Count of valid chars held in chars; reset to zero after every decode.
    /// </summary>
    private Int32 bufferedLength;
    private readonly Char[] chars = new Char[CharBufferSize];

    public Base64DecodingStream(Stream stream, Boolean closeBaseStream) {
      if (stream == null) {
        throw new ArgumentNullException("inner");
      }

      this.stream = stream;
      this.closesBaseStream = closeBaseStream;
    }

    public override void Flush() {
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
        return true;
      }
    }

    public override long Length {
      get {
        throw new NotSupportedException();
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

    public override Int32 Read(Byte[] buffer, Int32 offset, Int32 count) {
      throw new NotSupportedException();
    }

    public override Int64 Seek(Int64 offset, SeekOrigin origin) {
      throw new NotSupportedException();
    }

    public override void SetLength(Int64 value) {
      throw new NotSupportedException();
    }

    public override void Close() {
      FlushStreamBuffer();

      // The inner stream is closed only if the constructor asked for it; otherwise it is just
      // flushed.
      if (this.closesBaseStream) {
        this.stream.Close();
        return;
      }

      this.stream.Flush();
    }

    private const Int32 CharBufferSize = 1024;

    public override void Write(Byte[] buffer, Int32 offset, Int32 count) {
      while (count > 0) {
        Byte b = buffer[offset];
        offset++;
        count--;

        // Input '=' padding is dropped here because FlushStreamBuffer adds its own padding to
        // whatever is left.
        if (IsWhiteSpace(b) || (Byte)'=' == b || !IsBase64Characater(b)) {
          continue;
        }

        this.chars[this.bufferedLength] = (Char)b;
        this.bufferedLength++;

        // 1024 is a multiple of four, so a full buffer decodes without padding.
        if (this.bufferedLength >= this.chars.Length) {
          FlushStreamBuffer();
        }
      }
    }

    private void FlushStreamBuffer() {
      if (this.bufferedLength == 0) {
        return;
      }

      // Remainder 2 gets "==", remainder 3 gets "=", and remainder 1 gets 'M' plus "==", e.g. 5
      // chars become 8. Write keeps the count at or below 1023 here, so padding never goes past
      // index 1023.
      Int32 paddCharsLen = 4 - (this.bufferedLength % 4);

      if (paddCharsLen < 4) {
        if (paddCharsLen == 3) {
          this.chars[this.bufferedLength] = 'M';
          this.bufferedLength++;
          paddCharsLen = 2;
        }

        for (Int32 i = 0; i < paddCharsLen; i++) {
          this.chars[this.bufferedLength + i] = '=';
        }

        this.bufferedLength = this.bufferedLength + paddCharsLen;
      }

      Byte[] buf;

      try {
        buf = Convert.FromBase64CharArray(this.chars, 0, this.bufferedLength);
      }
      catch (FormatException fe) {
        throw new MimeException("Base64 decoding error.", MimeExceptionStatus.MessageParserError, fe);
      }

      this.stream.Write(buf, 0, buf.Length);
      this.bufferedLength = 0;
    }

    private static Boolean IsWhiteSpace(Byte b) {
      switch (b) {
        case (Byte)'\t':
        case (Byte)'\n':
        case (Byte)'\r':
        case (Byte)' ':
        case (Byte)'!':
          return true;
      }

      return false;
    }

    private static Boolean IsBase64Characater(Byte b) {
      if ((Byte)'+' == b || (Byte)'/' == b) {
        return true;
      }

      if (b >= (Byte)'a' && b <= (Byte)'z') {
        return true;
      }

      if (b >= (Byte)'A' && b <= (Byte)'Z') {
        return true;
      }

      if (b >= (Byte)'0' && b <= (Byte)'9') {
        return true;
      }

      return false;
    }
  }
}
