namespace ComponentPro.Net.Mail
{
	using System;
	using System.Text;

	/// <summary>
	/// This object is used to represent URL header, e.g. Content-Location, Content-Base. 
	/// </summary>
	[Serializable]
	internal class UrlHeader : IHeader
	{
		private readonly string _url;

		/// <summary>
		/// Initializes a new instance of the <see cref="UrlHeader"/> class.
		/// </summary>
		/// <param name="url">The URL string.</param>
		public UrlHeader(Uri url)
		{
			if (url == null)
			{
				throw new ArgumentNullException("url");
			}

			string value = url.AbsoluteUri;
			c_LT.c_DSG(value, "url", false);
			this._url = value;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="UrlHeader"/> class.
		/// </summary>
		/// <param name="url">The URL string.</param>
		public UrlHeader(string url) : this(url, true)
		{

		}

		private UrlHeader(string url, bool validate)
		{
			if (validate)
			{
				if (url == null)
				{
					throw new ArgumentNullException("url");
				}

				c_LT.c_DSG(url, "url", false);
			}

			this._url = url;
		}

		/// <summary>
		/// Performs an implicit conversion from <see cref="Uri"/> to <see cref="UrlHeader"/>.
		/// </summary>
		/// <param name="url">The URL.</param>
		/// <returns>The result of the conversion.</returns>
		public static implicit operator UrlHeader(Uri url)
		{
			return new UrlHeader(url);
		}

		/// <summary>
		/// Creates a copy of this object.
		/// </summary>
		/// <returns>The cloned object.</returns>
		public IHeader Clone()
		{
			// The value already passed validation or came from Parse, so it is not checked again.
			return new UrlHeader(this._url, false);
		}
		
		/// <summary>
		/// Gets the URL string.
		/// </summary>
		/// <value>The URL string.</value>
		public string Url
		{
			get
			{
				return this._url;
			}
		}

		/// <summary>
		/// Returns the URL string.
		/// </summary>
		/// <returns>The URL string.</returns>
		public override string ToString()
		{
			return this._url;
		}

		/// <summary>
		/// Encodes the header content using the Internet Message encoding format and writes the encoded value to the specified <see cref="System.IO.TextWriter"/>.
		/// </summary>
		/// <param name="writer">The destination <see cref="System.IO.TextWriter"/>.</param>
		public void Encode(System.IO.TextWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			// Parse stops at the first '>', so the closing bracket ends the value.
			writer.Write("<" + this._url + ">");
		}

		internal static UrlHeader Parse(c_XR reader)
		{
			reader.c_GRG(new char[0]);

			StringBuilder builder = new StringBuilder();
			while (!reader.c_F5F)
			{
				char c = reader.c_HRG();
				if (c == '>')
				{
					break;
				}
				// Tabs are dropped, not escaped.
				if (c == '\t')
				{
					continue;
				}

				// A '<' discards everything gathered so far, so only the text after the last '<'
				// is kept; "a<b>" yields "b".
				if (c == '<')
				{
					builder.Length = 0;
				}
				else if (c <= ' ' || c == '\x007f')
				{
					// Space, other control characters and DEL become percent codes, e.g. a space
					// gives "%20" and a line feed "%0A"; each fits in one byte, so two hex digits
					// suffice.
					builder.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "%{0:X2}", (byte)c);
				}
				else 
				{
					builder.Append(c);
				}
			}

			// Parsed text skips the null check and validation; a reader already at its end gives
			// an empty URL.
			return new UrlHeader(builder.ToString(), false);
		}
	}
}
