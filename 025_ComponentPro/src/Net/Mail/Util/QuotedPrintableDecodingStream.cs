/*
 * Decodes quoted-printable text one line at a time, as lines arrive from the LineReceiver base,
 * and writes the decoded bytes to the inner stream. A line with a CRLF, or the final line once
 * closing has set _last, first loses its trailing tabs and spaces, and a trailing '=' (soft break)
 * suppresses the CRLF. On close the inner stream is closed if owned, otherwise only flushed.
 */
using System.IO;
using ComponentPro.Mime.Util;

namespace ComponentPro.Net.Mail.Util {
  internal class QuotedPrintableDecodingStream : LineReceiver {
    readonly Stream _inner;
    bool _last;
    readonly bool _ownsInner;

    public QuotedPrintableDecodingStream(Stream inner, bool ownsInner) {
      _inner     = inner;
      _ownsInner = ownsInner;
    }

    public override void Flush() {
      _inner.Flush();
    }

    protected override void OnClosing() {
      _last = true;
      base.OnClosing();
      if(_ownsInner)
        _inner.Close();
      else
        _inner.Flush();
    }

    protected override void ProcessLine(byte[] data, int offset, int count, bool hasCRLF) {
      // Trim from the end: spaces and tabs are dropped, and one '=' ends the trim and joins this
      // line to the next.
      if(hasCRLF || _last)
        while(count > 0) {
          byte b = data[offset + count - 1];
          if(b == '=') {
            --count;
            hasCRLF = false;
            break;
          }

          if(b != '\t' && b != ' ')
            break;
          --count;
        }

      int currECursor = offset;

      // Stops two bytes early, so an '=' in the last two positions is copied literally.
      for(int i = offset; i < offset + count - 2; ++i)
        if(data[i] == '=') {
          int n1 = HeaderUtil.DecodeHexDigit(data[i + 1]);
          int n2 = HeaderUtil.DecodeHexDigit(data[i + 2]);

          // Invalid hex digits leave the '=' sequence as literal text; for example "=3D" gives
          // 16*3+13 = 61.
          if(n1 >= 0 && n2 >= 0) {
            if(i > currECursor)
              _inner.Write(data, currECursor, i - currECursor);

            _inner.WriteByte((byte)(16 * n1 + n2));
            currECursor = i + 3;
            i += 2;
          }
        }

      _inner.Write(data, currECursor, offset + count - currECursor);

      if(hasCRLF) {
        _inner.WriteByte((byte)'\r');
        _inner.WriteByte((byte)'\n');
      }
    }
  }
}
