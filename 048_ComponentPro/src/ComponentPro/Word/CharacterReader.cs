/*
 * Walks a string with a movable cursor and hands out pieces for line breaking: either whole lines
 * that end at a CR, LF or CRLF break, or short tokens that end at a space, tab or hyphen. Each Get
 * or Read call moves the cursor forward. Peel and PeelLineWithBreak save and restore the cursor,
 * so a piece can be inspected first and consumed later. Static helpers count characters and test
 * for runs of spaces, tabs and hyphens. After Reset drops the text, any member that reads it
 * throws.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;


namespace ComponentPro.Word
{
	internal class CharacterReader
	{
		/// <summary>
		/// Space symbol.
		/// </summary>
		public const char Space = ' ';
		/// <summary>
		/// Tab symbol.
		/// </summary>
		public const char Tab = '\t';
		/// <summary>
		/// Hyphen symbol.
		/// </summary>
		public const char Hyphen = '-';

		/// <summary>
		/// These are the characters at which GetLine ends a token; the measuring code trims them
		/// from the ends of lines.
		/// </summary>
		public static readonly char[] SpaceHyphen = new char[] { Space, Tab, Hyphen };

		#region Privates

		// Text
		private string mText;
		// The current char index
		private int mIndex;

		private const RegexOptions RegexOps = RegexOptions.IgnoreCase | RegexOptions.Compiled;
		/// <summary>
		/// Matches a string made only of one or more spaces, tabs or hyphens, so an empty string
		/// fails.
		/// </summary>
		private const string TrailingPattern = @"^[ \t-]+$";
		static Regex mTrailingRegex = new Regex(TrailingPattern, RegexOps);

		#endregion

		#region Propertys

		public bool IsEnd
		{
			get
			{
				return mIndex == mText.Length;
			}
		}

		public int Length
		{
			get
			{
				return mText.Length;
			}
		}

		public int TextIndex
		{
			get
			{
				return mIndex;
			}
			set
			{
				mIndex = value;
			}
		}

		#endregion


		public CharacterReader(string text)
		{
			if (text == null)
				throw new ArgumentNullException("text");

			mText = text;
		}


		#region Statics

		public static int CountChar(string wholeText, char symbol)
		{
			if (wholeText == null)
				throw new ArgumentNullException("wholeText");

			int count = 0;
			int offset = 0;

			// Each search starts just past the previous hit, and the loop also stops when that hit
			// was the last character. For example, "a-b-" with '-' finds positions 1 and 3 and
			// returns 2; an empty string returns 0.
			do
			{
				offset = wholeText.IndexOf(symbol, offset);
				if (offset == -1) break;

				count++;
				offset++;
			} while (offset != wholeText.Length);

			return count;
		}


		public static int CountChar(string text, char[] symbols)
		{
			if (text == null)
				throw new ArgumentNullException("text");

			if (symbols == null)
				throw new ArgumentNullException("symbols");

			int count = 0;

			for (int i = 0, l = text.Length; i < l; i++)
			{
				char c = text[i];
				if (IndexOfOne(symbols, c))
					count++;
			}

			return count;
		}

		#endregion


		/// <summary>
		/// Returns the text from the cursor up to the next CR or LF and steps past the break,
		/// counting CRLF as one. An empty line comes back as " " so it differs from the end, which
		/// is null. For example, "ab\r\n\ncd" gives "ab", " ", "cd", then null.
		/// </summary>
		public String GetLineWithBreak()
		{
			int pos = mIndex;
			for (; pos < Length; pos++)
			{
				char symbol = mText[pos];

				switch (symbol)
				{
					case '\r':
					case '\n':
						{
							string result = mText.Substring(mIndex, pos - mIndex);
							mIndex = pos + 1;
							if (symbol == '\r' && mIndex < Length && mText[mIndex] == '\n')
							{
								mIndex++;
							}

							if (result == "")
							{
								result = " ";
							}
							
							return result;
						}

				}
			}

			if (pos > mIndex)
			{
				string result = mText.Substring(mIndex, pos - mIndex);
				mIndex = pos;
				return result;
			}

			// The text ends with a break and the cursor is at the end, so the empty last line is
			// reported as " ". The cursor does not move here, so repeated calls return " " again.
			if (pos == mIndex && pos == Length && pos > 0)
			{
				if (mText[pos - 1] == '\n' || mText[pos - 1] == '\r')
				{
					return " ";
				}
			}

			return null;
		}

		/// <summary>
		/// Gives the same result as GetLineWithBreak but puts the cursor back, so the next call
		/// sees the same line.
		/// </summary>
		public String PeelLineWithBreak()
		{
			int pos = mIndex;
			string line = GetLineWithBreak();
			mIndex = pos;

			return line;
		}

		/// <summary>
		/// Returns text up to a break, which is consumed with CRLF counted as one and gives "" for
		/// an empty line, or up to a space, tab or hyphen, which is left for the next call. For
		/// example, "to-do x" gives "to", "-", "do", " ", "x", then null.
		/// </summary>
		public string GetLine()
		{
			int pos = mIndex;
			for (; pos < Length; pos++)
			{
				char symbol = mText[pos];

				switch (symbol)
				{
					case '\u000B':
					case '\u000C':
						// This break only leaves the switch, so vertical tab and form feed stay
						// inside the token.
						break;
					case '\r':
					case '\n':
						{
							string result = mText.Substring(mIndex, pos - mIndex);
							mIndex = pos + 1;
							if (symbol == '\r' && mIndex < Length && mText[mIndex] == '\n')
							{
								mIndex++;
							}

							return result;
						}
					case '\t':
					case ' ':
					case '-':
						{
							// A separator at the cursor is returned alone, so the cursor always
							// moves forward.
							if (pos == mIndex)
								pos++;

							string result = mText.Substring(mIndex, pos - mIndex);
							mIndex = pos;
							return result;
						}
				}
			}

			if (pos > mIndex)
			{
				string result = mText.Substring(mIndex, pos - mIndex);
				mIndex = pos;
				return result;
			}

			return null;
		}

		public string Peel()
		{
			int pos = mIndex;
			string line = GetLine();
			mIndex = pos;

			return line;
		}

		/// <summary>
		/// Return one character and advance of the next character position.
		/// </summary>
		public char ReadChar()
		{
			char result = '\0';
			if (!IsEnd)
			{
				result = mText[mIndex];
				mIndex++;
			}
			return result;
		}

		/// <summary>
		/// Return to specify length of text, and advance of the next text position.
		/// </summary>
		public string ReadString(int length)
		{
			int i = 0;
			StringBuilder sb = new StringBuilder();
			// Stops at the end of the text, so the result can be shorter than length; a length of
			// zero or less gives "".
			while (!IsEnd && i < length)
			{
				char symbol = this.ReadChar();
				sb.Append(symbol);
				i++;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Return one string line and advance of the next character position.
		/// </summary>
		public string ReadLine(char end, bool includeEnd)
		{
			// Collects characters up to the first end character; with includeEnd that character is
			// consumed and appended, otherwise the cursor stays on it. At the end of the text,
			// whatever was collected is returned, possibly "".
			StringBuilder sb = new StringBuilder();
			while (!IsEnd)
			{
				char symbol = this.PeekChar();
				if (symbol == end)
				{
					if (includeEnd)
					{
						// Advance
						this.ReadChar();

						// Append
						sb.Append(symbol);
					}
					break;
				}

				// Append
				sb.Append(symbol);

				// Advance
				this.ReadChar();
			}

			string result = sb.ToString();
			return result;
		}


		/// <summary>
		/// 返回下一个字符,但不提升光标。
		/// </summary>
		public char PeekChar()
		{
			char result = '\0';
			if (!IsEnd)
			{
				result = mText[mIndex];
			}
			return result;
		}

		/// <summary>
		/// 重设缓冲区,使其可以复用.
		/// </summary>
		public void Reset()
		{
			mText = null;
		}


		#region Asistant

		public string GetRemainingText()
		{
			string result;
			// Returns the rest of the text and moves the cursor to the end; at cursor 0 the stored
			// string itself is returned.
			if (mIndex == 0)
			{
				result = mText;
			}
			else
			{
				result = mText.Substring(mIndex, Length - mIndex);
			}
			mIndex = Length;
			return result;
		}

		internal static bool IsTrailingSpace(string text)
		{
			if (text == null)
				return false;

			// A null text, or one that fails the pattern, gives false.
			try
			{
				bool result = mTrailingRegex.Match(text).Success;
				return result;
			}
			catch
			{
				return false;
			}
		}


		internal static bool IsSpace(char c)
		{
			bool result = c == Space;
			return result;
		}

		internal static bool IsTab(char c)
		{
			bool result = c == Tab;
			return result;
		}


		internal static int CountTrailingSpace(string line, bool isBackward)
		{
			if (line == null)
				throw new ArgumentNullException("line");

			int count = 0;
			if (line.Length > 0)
			{
				// With isBackward true the scan starts at the first character and moves forward,
				// otherwise it starts at the last and moves back. Hyphens end the run, so "  ab\t"
				// gives 2 forward and 1 backward.
				for (int pos = isBackward ? 0 : line.Length - 1; pos >= 0 && pos < line.Length;
					pos = isBackward ? pos + 1 : pos - 1)
				{
					char c = line[pos];
					if (!IsSpace(c)
						&& !IsTab(c))
					{
						break;
					}

					count++;
				}
			}
			return count;
		}

		private static bool IndexOfOne(char[] array, char ch)
		{
			if (array == null)
				throw new ArgumentNullException("array");

			bool result = false;
			// Linear search that returns true at the first matching element.
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i] == ch)
				{
					result = true;
					break;
				}
			}
			return result;
		}

		#endregion

	}
}
