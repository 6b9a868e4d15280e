/*
 * Write-only stream that collects Base64 characters and writes the decoded bytes to an inner
 * stream. Write drops every byte outside the Base64 alphabet, including '=' and whitespace. It
 * buffers the remaining characters and decodes each time the 1024-character buffer fills. Closing
 * decodes whatever is left, adding padding as needed, then closes or flushes the inner stream
 * depending on ownership. Reading, seeking and length queries throw NotSupportedException.
 */
using System;

using ComponentPro.Globalization;


using System.IO;

namespace ComponentPro.Net.Mail.Util {
  internal class Base64DecodingStream : ComponentPro.StreamExt {

    private readonly Stream _inner;
    private readonly bool _ownsInner;
    /// <summary>
    /// The buffer length of 1024 is a multiple of 4, so a decode triggered by a full buffer never
    /// needs padding.
    /// </summary>
    private readonly char[] _buffer = new char[1024];
    private int _offset;

    public Base64DecodingStream(Stream inner, bool ownsInner) {
      
      if (inner == null)
        throw new ArgumentNullException("inner");

      _inner = inner;
      _ownsInner = ownsInner;

    }

    private void Decode() {

      if (_offset == 0)
        return;

      // When the count is a multiple of 4, padding is 4, which the check below treats as no
      // padding. A remainder of 2 gets "==" and a remainder of 3 gets "=".
      int padding = 4 - _offset % 4;
      if (padding < 4) {

        // A lone leftover character cannot be decoded with padding alone. An 'M' is added to make
        // a pair, then "==" follows. For example, 5 characters become 8: the 'M' brings the count
        // to 6, then two '=' bring it to 8.
        if (padding == 3) {
          _buffer[_offset] = 'M';
          _offset++;
          padding = 2;
        }

        for (int i=0;i<padding;i++)
          _buffer[_offset + i] = '=';

        _offset += padding;

      }

      // FormatException may occur
      byte[] result;
      try {
        result = Convert.FromBase64CharArray(_buffer, 0, _offset);
      }
      catch (FormatException e) {
        throw new MimeException("Base64 decoding error.", MimeExceptionStatus.MessageParserError, e);
      }

      // The decoded bytes go straight to the inner stream, and the character buffer is reset
      // afterwards for the next block.
      _inner.Write(result, 0, result.Length);

      _offset = 0;

    }

    public override void Flush() {
    }

    private static bool IsValid(byte c) {
      switch (c) {
        case (byte)'+': case (byte)'/': return true;
      };
      if (c >= (byte)'a' && c <= (byte)'z')
        return true;
      if (c >= (byte)'A' && c <= (byte)'Z')
        return true;
      if (c >= (byte)'0' && c <= (byte)'9')
        return true;
      return false;
    }

    private static bool IsWhitespace(byte c) {
      switch (c) {
        case (byte)'\t': case (byte)'\r': case (byte)'\n':
          return true;
      };
      switch (c) {
        case (byte)' ': case (byte)'!':
          return true;
      };
      return false;
    }

    /// <summary>
    /// The final decode must run before the inner stream is closed, or the trailing bytes would be
    /// lost.
    /// </summary>
    protected override void OnClosing() {

      Decode();

      if (_ownsInner)
        _inner.Close();
      else
        _inner.Flush();

    }

    public override int Read(byte[] buffer, int offset, int count) {
      throw new NotSupportedException();
    }

    public override long Seek(long offset, SeekOrigin origin) {
      throw new NotSupportedException();
    }

    public override void SetLength(long v) {
      throw new NotSupportedException();
    }

    public override void Write(byte[] buffer, int offset, int count) {

      while (count > 0) {
        
        byte c = buffer[offset];
        offset++;
        count--;
        
        // Any byte that IsValid rejects is skipped, so only letters, digits, '+' and '/' reach the
        // buffer.
        if (IsWhitespace(c) || c == (byte)'=' || !IsValid(c))
          continue;

        _buffer[_offset] = (char)c;
        _offset++;

        // The decode happens as soon as the buffer is full, so the next character always has room.
        if (_offset >= _buffer.Length)
          Decode();
      }

    }

    public override bool CanRead {
      get { return false; }
    }

    public override bool CanSeek {
      get { return false; }
    }

    public override bool CanWrite {
      get { return true; }
    }

    public override long Length {
      get { throw new NotSupportedException(); }
    }

    public override long Position {
      get { throw new NotSupportedException(); }
      set { throw new NotSupportedException(); }
    }

  }

}
