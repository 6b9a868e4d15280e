/*
 * Quoted-printable encodes the bytes written to it into an inner stream and keeps encoded lines to
 * 76 characters with "=" CRLF soft breaks. In text mode, data goes to the LineReceiver base, which
 * feeds ProcessLine line by line, and hard line ends become CRLF. In binary mode, every byte goes
 * straight to Process, CR and LF included. Closing sets _last, lets the base finish, then closes
 * the inner stream.
 */
using System.IO;
using ComponentPro.Mime.Util;

namespace ComponentPro.Net.Mail.Util
{
    internal class QuotedPrintableEncodingStream : LineReceiver
    {
        private readonly bool _binary;
        private int _column;
        /// <summary>
        /// When set, 'F', '.' and '-' at the start of a line are hex-escaped.
        /// </summary>
        private bool _encodeProblematicSequences; 
		private readonly Stream _inner;
        private bool _last;
        /// <summary>
        /// A reused buffer for an =XX escape: the '=' stays, and the two hex digits are overwritten
        /// for each byte.
        /// </summary>
        private readonly byte [] _triple = new byte [] { (byte)'=', 0, 0 };

        public QuotedPrintableEncodingStream (Stream inner, bool binary,
		    bool encodeProblematicSequences)
        {
            _inner = inner;
            _binary = binary;
            _encodeProblematicSequences = encodeProblematicSequences;
        }

        public override void Flush ()
        {
            _inner.Flush ();
        }

        static byte FormatHexDigit (int digit)
        {
            // Gives the uppercase hex digit for 0-15; for example, 0x3D gives '3' and 'D'.
            return (byte)(digit < 10 ? '0' + digit : 'A' + digit - 10);
        }

        static bool IsSafeLiteral (byte c)
        {
            // Printable ASCII except '=' and space.
            return (c >= '!' && c <= '<') || (c >= '>' && c <= '~');
        }

        protected override void OnClosing ()
        {
            // Set before the base closes, so that any ProcessLine call made while it closes
            // escapes whitespace that ends the last data.
            _last = true;
            base.OnClosing();
            _inner.Close ();
        }

        void Process (byte b, bool safe)
        {
            if (!safe) {
                // A break comes first at column 73 or more, so an escape plus a soft break's '='
                // never passes 76. After the break, the escape fills columns 1-3.
                if (_column >= 3 * 24 + 1) {
                    _inner.Write (SoftBreak, 0, SoftBreak.Length);
                    _column = 3;
                } else {
                    _column += 3;
                }

                _triple[1] = FormatHexDigit (b >> 4);
                _triple[2] = FormatHexDigit (b & 0x0F);
                _inner.Write (_triple, 0, 3);
            } else {
                // Literal bytes break at column 75, leaving room for the soft break's '='.
                if (_column >= 75) {
                    _inner.Write (SoftBreak, 0, SoftBreak.Length);
                    _column = 1;
                } else {
                    _column++;
                }

                // quoting (for example) a leading dot or the text "From " so that
                // it's not mistaken for a header will mangle the data (the quoting
                // equal sign will be removed).  Let the decoding side know we
                // quoted it (unnecessarily now) and that they should remove it.
                if (_encodeProblematicSequences && _column == 1
                    && (b == 'F' || b == '.' || b == '-')) {

                    _triple[1] = FormatHexDigit (b >> 4);
                    _triple[2] = FormatHexDigit (b & 0x0F);
                    _inner.Write (_triple, 0, 3);
                    _column += 2;
                } else {
                    _inner.WriteByte (b);
                }
            }
        }

        protected override void ProcessLine (byte[] data, int offset, int length,
                                             bool hard)
        {
            for (int i = 0; i < length; i++) {
                byte c = data [offset++];
                bool safe = IsSafeLiteral (c);
                if (c == ' ' || c == '\t') {
                    // Spaces and tabs stay literal unless they end a hard line or the final data,
                    // where they are escaped. For example, "a " before a hard break becomes
                    // "a=20".
                    if ((!hard && !_last) || i < length - 1)
                        safe = true;
                }

                Process (c, safe);
            }

            if (hard) {
                _inner.Write (HardBreak, 0, HardBreak.Length);
                _column = 0;
            }
        }

        public override void Write (byte [] buffer, int offset, int count)
        {
            // Text mode lets the base find line ends, while binary mode escapes CR and LF like any
            // other unsafe byte.
            if (!_binary) {
                base.Write (buffer, offset, count);
                return;
            }
            for (int i = 0; i < count; i++) {
                byte b = buffer [offset++];
                Process (b, IsSafeLiteral (b));
            }
        }

        private static readonly byte [] HardBreak = new byte [] { 13, 10 };
        private static readonly byte [] SoftBreak = new byte [] { 61, 13, 10 };
    }
}
