/*
 * Writes mail header text to a TextWriter. When the writer is a c_FX, it keeps track of the column
 * (c_NLF) and folds long lines. WritePhrase writes a phrase as it is, quoted or wrapped. When the
 * phrase holds "=?" or non-ASCII characters, or cannot be folded, it passes the text to
 * WriteEncodedWord. WriteEncodedWord picks B or Q encoding and uses EncodedWordChunker to split
 * the encoded bytes across encoded words. Unfold, WriteSpace and WriteFolded deal with folding
 * whitespace.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;

namespace ComponentPro.Mail.Android {
	internal abstract class HeaderWriter
	{
		public static void WritePhrase (TextWriter writer, string text, bool allowSpecials, bool forceQuote, int maxLineLength)
		{
			var foldingWriter = writer as c_FX;
			int column;
			
			// A plain writer is never wrapped: the line limit becomes int.MaxValue, and the column
			// starts at 0.
			if (foldingWriter == null) {
				maxLineLength = int.MaxValue;
				column = 0;
			} else {
				column = foldingWriter.c_NLF;
			}

			bool quote = forceQuote;
			bool encode = text.IndexOf ("=?") >= 0;
			bool folded = false;

			if (!encode) {
				var sb = new StringBuilder ();
				int lastSpace = -1;
				int escapes = 0;
				
				for (int i = 0; i < text.Length; i++)
				{
					char ch = text[i];
					
					if (ch == ' ' || ch == '\t') {
						lastSpace = sb.Length;
					} else {
						// Control characters and characters above 127 cannot appear in plain or
						// quoted text, so the whole phrase is encoded instead.
						if (ch < ' ' || ch > 127) {
							// contains non-ascii, so it is not valid qtext
							encode = true;
							break;
						}
						
						// A '"' or '\\' forces quoting and counts one escape. Escapes are added to
						// column so that the backslash each one gains is included in the width.
						if (ch == '"' || ch == '\\') {
							quote = true;
							escapes++;
						} else if (!quote && !allowSpecials && !c_MY.c_WWH (ch)) {
							// contains some non-atom chars, so it needs to be quoted
							quote = true;
						}
					}

					column++;
					
					if (foldingWriter != null && column + escapes >= maxLineLength) {
						// crossed wrap boundary
						
						if (!folded && foldingWriter.c_MVH) {
							// we can fold anywhere
							lastSpace = -1;
							
							column -= foldingWriter.c_NLF;
							folded = true;
							sb.Append (ch);
							continue;
						}

						if (lastSpace == -1 || quote) {
							// we can't split, nor can it be quoted correctly.
							// given these constraints, we'll have to encode it.
							encode = true;
							break;
						}

						// Breaks the line at the last space seen. For example, "hello world"
						// becomes "hello\r\n world", and column becomes 13 - 5 - 2 = 6, the length
						// of " world".
						sb.Insert (lastSpace, "\r\n");
						column = sb.Length - lastSpace - 2;
						lastSpace = -1;
					}
					
					sb.Append (ch);
				}
				
				// The folded text in sb is used only for an unquoted phrase. A quoted phrase is
				// written from the unfolded text.
				if (!quote && !encode) {
					if (folded)
						foldingWriter.c_PVH ();
					
					text = sb.ToString ();
				}
			}
			
			if (encode) {
				WriteEncodedWord(writer, text, maxLineLength);
				return;
			}
			
			if (quote) {
				writer.Write (c_MY.c_XWH (text, '"', '"'));
				return;
			}
			
			writer.Write (text);
		}

		public static void WriteEncodedWord (TextWriter writer, string text, int maxLineLength)
		{
			var foldingWriter = writer as c_FX;
			byte[] bytes;
			Encoding encoding;

			if (foldingWriter != null)
				encoding = foldingWriter.c_KVH;
			else
				encoding = null;

			encoding = c_MY.c_XQH (encoding, null, text, out bytes);
			var charset = encoding.WebName.ToLower (CultureInfo.InvariantCulture);
			var base64 = Convert.ToBase64String (bytes, 0, bytes.Length);
			var quoted = c_MY.c_RYH (bytes, 0, bytes.Length);
			
			string method;
			string encodedText;
			bool useQ;

			// The shorter encoding wins; when the B and Q forms are the same length, Q is used.
			if (base64.Length < quoted.Length) {
				method = "B";
				encodedText = base64;
				useQ = false;
			} else {
				method = "Q";
				encodedText = quoted;
				useQ = true;
			}
			
			if (foldingWriter == null) {
				writer.Write ("=?");
				writer.Write (charset);
				writer.Write ("?");
				writer.Write (method);
				writer.Write ("?");
				writer.Write (encodedText);
				writer.Write ("?=");
				return;
			}
			
			// limit the max length of an encoded-word
			maxLineLength = Math.Min (96, maxLineLength);
			// For example, with charset "utf-8", method "B" and a limit of 78, each chunk may take
			// 78 - (8 + 5 + 1) = 64 characters.
			int maxChunkLength = maxLineLength - (8 + charset.Length + method.Length);
			var chunker = new EncodedWordChunker (text, encoding, useQ, maxChunkLength);
			bool inWord = false;
			string chunk = chunker.Next ();
			
			// An empty first chunk means the first piece was too large for one chunk, so
			// c_RVH('\t') runs before the first word starts.
			if (chunk.Length == 0) {
				foldingWriter.c_RVH ('\t');
				chunk = chunker.Next ();
			}

			while (chunk != null)
			{
				// An empty chunk means the next chunk is waiting in the chunker. The current word
				// is closed with "?= ", so that chunk starts a new encoded word.
				if (chunk.Length == 0) {
					chunk = chunker.Next ();
					
					if (inWord) {
						writer.Write ("?=");
						writer.Write (' ');
						inWord = false;
					}
					continue;
				}
				
				if (inWord) {
					// An open word is closed, and c_RVH('\t') is called, once the column reaches
					// the limit. Outside a word, c_RVH('\t') is called before a chunk that would
					// not fit.
					if (foldingWriter.c_NLF >= maxLineLength) {
						writer.Write ("?=");
						inWord = false;
						foldingWriter.c_RVH ('\t');
					}
				} else {
					if (foldingWriter.c_NLF >= maxChunkLength - chunk.Length)
						foldingWriter.c_RVH ('\t');
				}
				
				if (!inWord) {
					writer.Write ("=?");
					writer.Write (charset);
					writer.Write ("?");
					writer.Write (method);
					writer.Write ("?");
					inWord = true;
				}
				
				writer.Write (chunk);
				chunk = chunker.Next ();
			}
			
			if (inWord)
				writer.Write ("?=");
		}

		public static string Unfold (string value)
		{
			// drop line feeds, turning folded whitespace into tabs
			return value.Replace ("\n\t", "\t").Replace ("\n ", "\t").Replace ("\n", "");
		}
		
		public static void WriteSpace (TextWriter writer)
		{
			var foldingWriter = writer as c_FX;

			if (foldingWriter == null) {
				writer.Write (' ');
				return;
			}
			
			foldingWriter.c_LVH (' ', '\t');
		}
		
		public static void WriteFolded (TextWriter writer, string value, int maxLineLength)
		{
			var foldingWriter = writer as c_FX;
			int column;
			
			if (foldingWriter == null) {
				maxLineLength = int.MaxValue;
				column = 0;
			} else {
				column = foldingWriter.c_NLF;
			}

			string[] raw = value.Split ('\t');
			// Empty pieces are skipped. Every later non-empty piece is preceded by a space on a
			// plain writer, or by "\r\n\t" on a c_FX.
			for (int i = 0; i < raw.Length; i++) {
				string text = raw[i];
				
				if (text.Length == 0)
					continue;
				
				if (i > 0) {
					if (foldingWriter == null)
						writer.Write (' ');
					else
						writer.Write ("\r\n\t");
				}
				
				writer.Write (text);
			}
		}
		
		// helper class used when encoding header values
		class EncodedWordChunker
		{
			readonly Encoder encoder;
			readonly bool quotedPrintable;
			readonly char[] chars;
			readonly byte[] buffer;
			int index;
			string pending;
			int maxBytes;
			
			public EncodedWordChunker (string text, Encoding encoding, bool quotedPrintable, int maxLength)
			{
				chars = text.ToCharArray ();
				encoder = encoding.GetEncoder ();
				this.quotedPrintable = quotedPrintable;
				index = 0;
				// Chunks are limited to at most 76 bytes. The buffer is twice that size, so the
				// last character encoded can push the count past the limit without overflowing it.
				maxBytes = Math.Min (maxLength, 76);
				buffer = new byte[maxBytes * 2];
			}

			/// <summary>
			/// Returns the waiting chunk first if there is one. Returns null once every character
			/// is used up and nothing is waiting.
			/// </summary>
			public string Next ()
			{
				string text;

				if (pending != null) {
					text = pending;
					pending = null;
					return text;
				}

				if (index == chars.Length)
					return null;

				int count = 0;

				do {
					// Characters are encoded one at a time, and the encoder is flushed on the last
					// one. A character that gives no bytes yet, such as the first half of a
					// surrogate pair, is carried into the next iteration.
					int len = encoder.GetBytes (chars, index, 1, buffer, count, index == chars.Length - 1);
					index++;
					count += len;

					if (len <= 0)
						continue;

					// In Q mode each chunk is the bytes of a single character.
					if (quotedPrintable)
						return c_MY.c_RYH (buffer, 0, count);

					// If base64 bytes go past maxBytes, the whole set is kept as the waiting chunk
					// and "" is returned, so the caller starts a new encoded word.
					if (count > maxBytes) {
						pending = Convert.ToBase64String (buffer, 0, count);
						return "";
					}

					// Base64 chunks end on a byte count divisible by 3, so no padding appears in
					// the middle of a word, or they end at the end of the text.
					if (count % 3 == 0 || index == chars.Length)
						break;
				} while (true);

				return Convert.ToBase64String (buffer, 0, count);
			}
		}
	}
}
