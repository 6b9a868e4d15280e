/*
 * Writes header values to a TextWriter in one of three forms: as plain text, as a double-quoted
 * string, or as RFC 2047 encoded words. It keeps to a line length when the writer is a
 * HeaderTextWriter. Encode scans the value once to pick the form and to place fold breaks at
 * whitespace. It hands off to EncodeMime when the value has control or non-ASCII characters,
 * contains "=?", or cannot be broken to fit. EncodeMime picks a charset, chooses B or Q by
 * whichever result is shorter, and uses Segmenter to cut the bytes into pieces that it wraps in
 * encoded words across folded lines. Nice turns folded line breaks into tabs, and WriteUnparsed
 * turns tabs back into folds.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using ComponentPro.Net.Mail.Util;
using Convert=System.Convert;

namespace ComponentPro.Net.Mail.Headers
{
    internal abstract class HeaderEncoder
    {
        #region Nested Classes
        #region Nested Type: Segmenter

        /// <summary>
        /// Cuts a string into encoded pieces, one character at a time, with a stateful Encoder so
        /// that a character's bytes are never split. GetNextPart returns the pieces until it yields
        /// null.
        /// </summary>
        private class Segmenter
        {
            private readonly byte [] _buffer;
            private readonly Encoder _encoder;
            private int _maxLen;
            /// <summary>
            /// A piece held back while GetNextPart returns an empty string, which tells EncodeMime
            /// to close the current encoded word before this piece is written.
            /// </summary>
            private string _next;
            private int _position;
            private readonly bool _quoted;

            private readonly char [] _value;
            /// <exception cref="T:System.ArgumentNullException"> <paramref name="value"></paramref>
            /// is null.-or- <paramref name="encoding"></paramref> is 
            /// null.</exception>
            public Segmenter (string value, Encoding encoding, bool quoted,
                              int maxLen)
            {
                _value = value.ToCharArray ();
                _encoder = encoding.GetEncoder ();
                _quoted = quoted;
                _position = 0;
                // Pieces are capped at 76 bytes. The buffer is twice the cap so that one
                // character's bytes can land past the cap before the overflow check sees them.
                _maxLen = Math.Min (maxLen, 76);
                _buffer = new byte [_maxLen * 2];
            }


            /// <exception cref="T:System.OverflowException"> The array specified
            /// by buffer is not large enough to contain all the resulting
            /// characters, and the <paramref name="flush"></paramref> parameter
            /// is false. For example, the length of the output instance is
            /// greater than the available space in the array.</exception>
            /// <exception cref="T:System.ArgumentException"> A fallback
            /// occurred. </exception>
            public string GetNextPart ()
            {
                if (_next != null) {
                    string next = _next;
                    _next = null;
                    return next;
                }
                if (_position == _value.Length)
                    return null;
                int bytesUsed = 0;
                do {
                    // Encodes a single character. Flush is true only on the last character, so the
                    // encoder then releases any bytes it is still holding.
                    int used = _encoder.GetBytes (_value, _position, 1, _buffer,
                                                  bytesUsed,
                                                  _position ==
                                                  _value.Length - 1);
                    _position++;

                    bytesUsed += used;

                    // Zero bytes means the encoder kept the character back (for example a high
                    // surrogate), so the next character is taken into the same piece.
                    if (used <= 0)
                        continue;
                    // Q pieces hold one character each, so a piece never splits a character's =XX
                    // escapes.
                    if (_quoted) {
                        return HeaderUtil.QuotedPrintableEncode (_buffer, 0,
                                                                 bytesUsed);
                    }
                    // The piece grew past the cap. It is held in _next and an empty string is
                    // returned first, so the caller ends the current encoded word and starts a new
                    // one for it.
                    if (bytesUsed > _maxLen) {
                        _next = Convert.ToBase64String (_buffer, 0, bytesUsed);
                        return "";
                    }
                    // B pieces end on a multiple of three bytes, so their Base64 has no '='
                    // padding and adjacent pieces join into valid Base64. For example, "abc" gives
                    // 3 bytes and the piece "YWJj".
                    if ((bytesUsed % 3) == 0 || _position == _value.Length)
                        break;
                } while (true);
                return Convert.ToBase64String (_buffer, 0, bytesUsed);
            }
        }
        #endregion
        #endregion
        #region Methods
        /// <exception cref="T:System.PlatformNotSupportedException">
        /// <para> Specified encoding is not supported on this platform.</para>
        /// </exception>
        /// <exception cref="T:System.ArgumentNullException"> <paramref name="val"></paramref>
        /// is <null /></exception>
        public static void Encode (TextWriter writer, string val,
                                   bool unstructured, bool forceQuoted,
                                   int maxLineLength)
        {
            // Without a HeaderTextWriter there is no column to track, so the line limit is lifted
            // and no folding happens.
            HeaderTextWriter textWriter = writer as HeaderTextWriter;
            int column;
            if (textWriter == null) {
                maxLineLength = Int32.MaxValue;
                column = 0;
            } else
                column = textWriter.Column;

            bool directQuote = forceQuoted;
            // A value that already contains "=?" is encoded so that it is not read back as an
            // encoded word.
            bool mime = val.IndexOf ("=?") >= 0;
            bool folded = false;

            if (!mime) {
                StringBuilder builder = new StringBuilder ();
                // possiblePosition is the builder index of the last space or tab, where a CRLF can
                // be inserted. scapeCount counts quotes and backslashes, each of which gains a
                // backslash when quoted.
                int possiblePosition = -1;
                int scapeCount = 0;

                for (int i = 0; i < val.Length; i++) {
                    char ch = val [i];
                    if (ch == ' ' || ch == '\t') {
                        possiblePosition = builder.Length;

                    }else if (ch < 0x20 || ch > '\u007f') {
                        mime = true;
                        break;
                    } else if (!unstructured) {
                        switch (ch) {
                            case '"':
                            case '\\':
                                directQuote = true;
                                scapeCount++;
                                break;
                            default:
                                if (!directQuote &&
                                    !HeaderUtil.IsAtomCharacter (ch))
                                    directQuote = true;
                                break;
                        }
                    }

                    column++;
                    // The width is checked including the escape backslashes that quoting would
                    // add.
                    if (textWriter != null && column + scapeCount >= maxLineLength) {
                        // On the first overflow, if the writer can fold, the fold goes before the
                        // whole value. The column is rebased to count only this value's
                        // characters, and Fold is called later only if the value is written plain.
                        if (!folded && textWriter.CanFold) {
                            possiblePosition = -1;
                            column -= textWriter.Column;
                            folded = true;
                            builder.Append (ch);
                        } else if (possiblePosition != -1 && !directQuote) {
                            builder.Insert (possiblePosition, "\r\n");
                            column = builder.Length - possiblePosition - 2;
                            possiblePosition = -1;
                            builder.Append (ch);
                        } else {
                            mime = true;
                            break;
                        }
                    }
                    else
                        builder.Append (ch);
                }

                // The builder, with its inserted breaks, is used only for plain output. Quoting
                // writes the original value.
                if (!directQuote && !mime) {
                    if (folded)
                        textWriter.Fold ();
                    val = builder.ToString ();
                }
            }

            if (mime) {
                EncodeMime (writer, val, maxLineLength);
            } else if (directQuote) {
                writer.Write (HeaderUtil.QuoteString (val, '"', '"'));
            } else
                writer.Write (val);
        }

        /// <exception cref="T:System.PlatformNotSupportedException">
        /// <para> Specified encoding is not supported on this platform.</para>
        /// </exception>
        /// <exception cref="T:System.ArgumentNullException"> <paramref name="val"></paramref>
        /// is <null /></exception>
        public static void EncodeMime (TextWriter writer, string val,
                                       int maxLineLength)
        {
            HeaderTextWriter textWriter = writer as HeaderTextWriter;
            Encoding encoding;
            if (textWriter != null)
                encoding = textWriter.DefaultEncoding;
            else
                encoding = null;

            // SelectEncoding starts from the writer's default encoding and returns both the
            // encoding to use and the value's bytes in it.
            encoding = HeaderUtil.SelectEncoding (encoding, null, val, out byte[] bytes);

            string charset =
                encoding.WebName.ToLower(CultureInfo.InvariantCulture);
            string b64 = Convert.ToBase64String (bytes, 0, bytes.Length);
            string qp = HeaderUtil.QuotedPrintableEncode (bytes, 0,
                                                          bytes.Length);
            string identifier, representation;
            bool quoted;
            // The shorter of B and Q is used; on a tie, Q wins.
            if (b64.Length < qp.Length) {
                identifier = "B";
                representation = b64;
                quoted = false;
            } else {
                identifier = "Q";
                representation = qp;
                quoted = true;
            }
            // A plain writer gets a single unfolded encoded word.
            if (textWriter == null) {
                writer.Write ("=?");
                writer.Write (charset);
                writer.Write ("?");
                writer.Write (identifier);
                writer.Write ("?");
                writer.Write (representation);
                writer.Write ("?=");
                return;
            }
            // foldPosition leaves room for the encoded-word framing. With a limit of 76, charset
            // utf-8 and B, it is 76-(8+5+1) = 62, which also caps each piece's byte count.
            maxLineLength = Math.Min (96, maxLineLength);
            int foldPosition = maxLineLength - (8 + charset.Length +
                                                identifier.Length);
            Segmenter segmenter = new Segmenter (val, encoding, quoted,
                                                 foldPosition);
            bool started = false;
            string str = segmenter.GetNextPart ();
            // An empty first piece means the first character alone overflowed, so the line is
            // folded before starting.
            if (str.Length == 0) {
                textWriter.ForceFold ('\t');
                str = segmenter.GetNextPart ();
            }
            while (str != null) {
                // An empty piece ends any open encoded word with "?=" and a space, so the
                // held-back piece that follows opens a new word.
                if (str.Length == 0) {
                    str = segmenter.GetNextPart ();
                    if (started) {
                        writer.Write ("?=");
                        writer.Write (' ');
                        started = false;
                    }
                    continue;
                } else if (started) {
                    // An open word past the line limit is closed and the line folded; the next
                    // piece reopens a word.
                    if (textWriter.Column >= maxLineLength) {
                        writer.Write ("?=");
                        started = false;
                        textWriter.ForceFold ('\t');
                    }
                } else if (textWriter.Column >= foldPosition - str.Length) {
                    textWriter.ForceFold ('\t');
                }
                if (!started) {
                    writer.Write ("=?");
                    writer.Write (charset);
                    writer.Write ("?");
                    writer.Write (identifier);
                    writer.Write ("?");
                    started = true;
                    writer.Write (str);
                    str = segmenter.GetNextPart ();
                    continue;
                }
                writer.Write (str);
                str = segmenter.GetNextPart ();
            }
            if (started)
                writer.Write ("?=");
        }

        /// <summary>
        /// Unfolds header text. Each LF followed by a tab or a space becomes one tab, and any other
        /// LF is dropped, leaving tabs as the fold marks that WriteUnparsed reads.
        /// </summary>
        public static string Nice (string value)
        {
            return value.Replace ("\n\t", "\t").Replace ("\n ", "\t").Replace (
                "\n", "");
        }


        /// <summary>
        /// Separates list items with a plain space, or, on a HeaderTextWriter, with
        /// WriteFoldingSpace given a space and a tab.
        /// </summary>
        public static void WriteFoldingSpace (TextWriter writer)
        {
            HeaderTextWriter textWriter = writer as HeaderTextWriter;
            if (textWriter == null) {
                writer.Write (' ');
                return;
            }
            textWriter.WriteFoldingSpace (' ','\t');
        }

        public static void WriteUnparsed (TextWriter writer, string data,
                                          int maxLineLength)
        {
            HeaderTextWriter textWriter = writer as HeaderTextWriter;
            // Each tab marks a fold and empty pieces are skipped. The separator depends only on
            // the index, so "\tabc" is written to a HeaderTextWriter as CRLF, tab, "abc".
            string [] lines = data.Split ('\t');
            for (int i = 0; i < lines.Length; i++) {
                string line = lines [i];
                if (line.Length == 0)
                    continue;
                if (i > 0) {
                    if (textWriter == null)
                        writer.Write (' ');
                    else
                        writer.Write ("\r\n\t");
              }
                writer.Write (line);
            }
        }
        #endregion
    }
}
