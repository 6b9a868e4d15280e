using System;
using System.Text;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Parses strings returned by the server.
	/// </summary>
	internal class ImapParser
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ImapParser"/> class.
		/// </summary>
		/// <param name="source">The source.</param>
		public ImapParser(string source)
		{
			_source = source;
		}

		/// <summary>
		/// Advances to the next character.
		/// </summary>
		public void Next()
		{
			if (EOF)
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			_pos++;
		}

		/// <summary>
		/// Reads an atom string of characters.
		/// The method starts reading at the character pointed to by the position pointer.
		/// Atom is a non-empty string containing ASCII characters excempt all SPACE 
		/// and any of the following: '(', '{', and ')'.
		/// </summary>
		/// <returns>A non-empty string.</returns>
		public string ReadAtomString()
		{
			// Stops before a space, parenthesis or brace, or takes the rest of the string. It
			// returns an empty string when the current character is already one of these.
			int index = _source.IndexOfAny(new char[] { ' ', ')', '{', '(' }, _pos);

			if (index < 0)
				index = _source.Length;
			string result = _source.Substring(_pos, index - _pos);
			_pos = index;
			return result;
		}

		/// <summary>
		/// Reads an integer from the string pointed to by the position pointer.
		/// </summary>
		/// <returns>The integer. Negative number signals an error.</returns>
		int ReadInt31()
		{
			int index = _pos;

			// Char.IsNumber also accepts non-ASCII numeric characters. An empty run passes an
			// empty string on.
			while (index < _source.Length && Char.IsNumber(_source, index))
				index++;
			int result = ImapTools.ToInt32(_source.Substring(_pos, index - _pos), -1);
			_pos = index;
			return result;
		}

		/// <summary>
		/// Reads the literal.
		/// </summary>
		/// <returns>Length of the following string.</returns>
		public int ReadLiteral()
		{
			// Skips the opening brace. For "{12}" this returns 12 and leaves the position just
			// after the closing brace.
			_pos++;
			if (_pos >= _source.Length)
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			int n = ReadInt31();
			if (_pos >= _source.Length)
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			if (_source[_pos] != '}')
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			_pos++;
			// The brace check comes first, so a missing brace is reported even when the number is
			// also invalid. Any negative count is a parse error.
			if (n < 0)
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			return n;
		}

		/// <summary>
		/// Reads a quoted string.
		/// </summary>
		/// <returns>The quoted string.</returns>
		public string ReadQuotedString()
		{
			// Starts after the opening quote. A backslash copies the next character literally, so
			// a\"b yields a"b. An unterminated string throws.
			int n = _pos + 1;
			StringBuilder result = new StringBuilder();

			for (; n < _source.Length; n++)
			{
				char c = _source[n];

				if (c == '\"')
				{
					_pos = n + 1;
					return result.ToString();
				}
				if (c == '\\')
				{
					if (_source.Length <= n + 1)
						throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
					result.Append(_source[n + 1]);
					n++;
				}
				else
					result.Append(_source[n]);
			}
			throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
		}

		/// <summary>
		/// Skips the spaces.
		/// </summary>
		public void SkipSpaces()
		{
			if (_pos >= _source.Length)
				return;
			while (_source[_pos] == ' ')
			{
				_pos++;
				if (_pos >= _source.Length)
					return;
			}
		}

		/// <summary>
		/// Gets the current character.
		/// </summary>
		/// <value>The current character pointed to by the position pointer.</value>
		public char Current
		{
			// No bounds check; reading at EOF throws IndexOutOfRangeException, so check EOF first.
			get { return _source[_pos]; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is EOF.
		/// </summary>
		/// <value>True, if the parser reached the end of the string.</value>
		public bool EOF
		{
			get { return _pos >= _source.Length; }
		}

		private int _pos;
		private readonly string _source;
	}
}
