using System.Globalization;
using System.IO;
using System.Text;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Implements TextWriter with support for folding new line characters.
	/// </summary>
	/// <nullable>All message of class are non null unless explicitly specified.</nullable>
	/// <threadsafety>All public static members are thread safe.</threadsafety>
	internal class HeaderTextWriter : TextWriter
	{
		/// <summary>
		/// Gets a value indicating whether folding is allowed.
		/// </summary>
		/// <value>True if a newline character could be inserted.</value>
		public bool CanFold
		{
			get { return _spaces.Length > 0; }
		}

		/// <summary>
		/// Gets the current column number.
		/// </summary>
		/// <value>The col number.</value>
		public int Column
		{
			get { return _column + _spaces.Length; }
		}

		/// <summary>
		/// Gets the default encoding.
		/// </summary>
		/// <value>The default encoding.</value>
		public Encoding DefaultEncoding
		{
			get { return _defaultEncoding; }
		}

		/// <summary>
		/// Gets the Encoding.
		/// </summary>
		/// <value>The encoding.</value>
		public override Encoding Encoding
		{
			get { return EncodingTools.Default; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HeaderTextWriter"/> class.
		/// </summary>
		/// <param name="inner">The inner.</param>
		/// <param name="defaultEncoding">The default encoding.</param>
		public HeaderTextWriter(Stream inner, Encoding defaultEncoding) : base(CultureInfo.InvariantCulture)
		{
			_inner = inner;
			_defaultEncoding = defaultEncoding;
			_spaces = new StringBuilder();
		}

		/// <summary>
		/// Overrides the implementation in class <see cref="TextWriter"/>.
		/// Other members document the same member.
		/// For more information see the <see href="http://msdn2.microsoft.com/en-us/library/873bch9b">MSDN help</see>.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Buffered trailing whitespace is written out so it is not lost on close.
			if (disposing)
				WriteSpaces();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Makes a header fold.
		/// </summary>
		public void Fold()
		{
			// A fold can only happen where whitespace is buffered; without it the text stays on
			// the current line even past the limit.
			if (_spaces.Length > 0)
			{
				// The first buffered whitespace character is replaced by the folding character, so
				// the continuation line after CRLF starts with it.
				_spaces[0] = _foldingChar;
				_inner.WriteByte(13);
				_inner.WriteByte(10);
				_column = 0;
				WriteSpaces();
			}
		}

		/// <summary>
		/// Makes a fold possible.
		/// </summary>
		/// <param name="c">The character to write.</param>
		public void ForceFold(char c)
		{
			// When whitespace is buffered, c is not written; the fold replaces it. With nothing
			// buffered, the break is written explicitly and c starts the continuation line.
			if (c != ' ' && c != '\t')
				Write(c);
			else if (CanFold)
				Fold();
			else
				Write("\r\n" + c);
		}

		/// <summary>
		/// Writes a character.
		/// </summary>
		/// <param name="c">The character to write.</param>
		public override void Write(char c)
		{
			// Flushing here leaves no whitespace to fold at, so a single character never triggers
			// a fold.
			WriteSpaces();
			Write(c.ToString());
		}

		/// <summary>
		/// Writes a string.
		/// </summary>
		/// <param name="val">The value.</param>
		public override void Write(string val)
		{
			if (val.Length == 0)
				return;

			// The limit works out to 996 - 902 = 94 columns. Column counts buffered spaces, so at
			// column 80 a 15-character string gives 95 and folds at the buffered whitespace.
			if (Column + val.Length > 996 - 902)
				Fold();
			else
				WriteSpaces();

			WriteRaw(val);
		}

		/// <summary>
		/// Writes a folding space.
		/// </summary>
		/// <param name="c">The character to write.</param>
		/// <param name="foldingChar">Avtive folding character.</param>
		public void WriteFoldingSpace(char c, char foldingChar)
		{
			if (c != ' ' && c != '\t')
				Write(c);
			else
			{
				// The folding character is taken only at the start of a whitespace run; later
				// calls in the same run keep it.
				if (_spaces.Length == 0)
					_foldingChar = foldingChar;
				_spaces.Append(c);
			}
		}

		private void WriteRaw(string val)
		{
			byte[] data = EncodingTools.Default.GetBytes(val);
			foreach (byte b in data)
			{
				// CR bytes are dropped and each LF is written as CRLF, so LF and CRLF input both
				// come out as CRLF.
				if (b == 13)
					continue;
				if (b == 10)
				{
					// Set to -1 so the increment below leaves the column at 0 after the line
					// break.
					_column = -1;
					_inner.WriteByte(13);
				}
				++_column;
				_inner.WriteByte(b);
			}
		}

		private void WriteSpaces()
		{
			if (_spaces.Length > 0)
			{
				WriteRaw(_spaces.ToString());
				_spaces.Length = 0;
			}
		}

		private int _column;
		private readonly Encoding _defaultEncoding;
		private char _foldingChar;
		private readonly Stream _inner;
		private StringBuilder _spaces;
	}
}
