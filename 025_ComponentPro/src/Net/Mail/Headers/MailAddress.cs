using ComponentPro.Net.Mail.Headers;
using ComponentPro.Net.Mail.Util;
using System;
using System.IO;
using System.Text;

namespace ComponentPro.Net.Mail.Headers
{
	/// <summary>
	/// Represents the name and address of a mail address.
	/// </summary>
	/// <remarks>
	/// <para>According to RFC 5322, mailbox address is in the form of 'name-addr' or 'addr-spec',
	/// e.g. 'John Doe &lt;john.doe@example.com&gt;' or 'john.doe@example.com'.</para>
	/// <para>'Name-addr' form consists of 'display-name' and 'angle-addr'. A 'display-name' such as 'John Doe' is the
	/// real-world name of the mailbox owner. An 'angel-addr' contains addr-spec such as &lt;john.doe@example.com&gt;.
	/// 'display-name' is a 'phrase', which may contain multiple 'words' separated by white spaces, 'atom-style words' and
	/// 'quoted-string-style words'.</para>
	/// </remarks>
	public class MailAddress : IHeader
	{
		private readonly AddrSpec _address;
		private readonly Phrase _displayName;
		private readonly bool _group;
		private readonly bool _omitAddressBrackets;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:MailAddress"/> class with the specified address.
		/// </summary>
		/// <param name="address">The address of a mailbox e.g. john.doe@example.com.</param>
		public MailAddress(string address)
			: this(address, false)
		{
		}

		internal MailAddress(HeaderParser reader)
		{
			// Headers parsed from a reader never omit the angle brackets, because this constructor
			// leaves the option false.
			ParseMailbox(reader, out _address, out _displayName, out _group);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:MailAddress"/> class with the specified address
		/// and brackets omitting option.
		/// </summary>
		/// <param name="address">The address of a mailbox e.g. john.doe@example.com.</param>
		/// <param name="omitBrackets">if set to <c>true</c>  the address will not be surrounded by angle
		/// brackets during encoding.</param>
		public MailAddress(string address, bool omitBrackets)
		{
			_omitAddressBrackets = omitBrackets;
			// Null or empty input yields an empty address and no display name, so ToString returns
			// "<>".
			if (address != null && address.Length != 0)
			{
				ParseMailbox(new HeaderParser(address), out _address, out _displayName, out _group);
			}
			else
				_address = AddrSpec.Empty;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:MailAddress"/> class with the specified address and display-name.
		/// </summary>
		/// <param name="address">The address of a mailbox e.g. john.doe@example.com.</param>
		/// <param name="displayName">The human-readable display-name of the mailbox e.g. John Doe.</param>
		public MailAddress(string address, string displayName)
		{
			if (address != null && address.Length != 0)
			{
				// Only text ending in ":" or ":;" is treated as a group. The text is kept
				// verbatim, with a missing ";" appended, so "Team:" becomes "Team:;".
				if (!address.EndsWith(":;") && !address.EndsWith(":"))
				{
					_address = AddrSpec.Parse(new HeaderParser(address));
					if (_address == null)
						_address = AddrSpec.Empty;
				}
				else
				{
					if (address.EndsWith(":"))
						address += ";";
					_address = new AddrSpec(address, null);
					_group = true;
				}
			}
			else
				_address = AddrSpec.Empty;

			// The display name is stored even for a group, but Encode and ToString never write it
			// when the group flag is set.
			if (displayName != null && displayName.Length > 0)
				_displayName = new Phrase(displayName);
		}

		private MailAddress(AddrSpec address, Phrase displayName, bool group, bool omitAddressBrackets)
		{
			_address = address;
			_displayName = displayName;
			_group = group;
			_omitAddressBrackets = omitAddressBrackets;
		}

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns>An <see cref="ComponentPro.Net.Mail.Headers.IHeader"/> instance containing a deep copy of target instance.</returns>
		public IHeader Clone()
		{
			// All four fields are passed on, including the bracket option, so the clone encodes
			// the same way.
			return new MailAddress(_address, _displayName, _group, _omitAddressBrackets);
		}

		/// <summary>
		/// Encodes this instance to the specified writer.
		/// </summary>
		/// <param name="writer">The writer.</param>
		public void Encode(TextWriter writer)
		{
			if (writer is null)
				throw new ArgumentNullException("writer");

			if (_group)
			{
				// A group is written as its "name:;" text and never takes angle brackets.
				_address.Encode(writer, false);
				return;
			}

			if (_displayName is null)
				_address.Encode(writer, !_omitAddressBrackets);
			else
			{
				// With a display name the address is always bracketed, whatever the omit option
				// says.
				_displayName.Encode(writer, true);
				if (!_address.IsEmpty)
				{
					HeaderEncoder.WriteFoldingSpace(writer);
					_address.Encode(writer, true);
				}
			}
		}

		/// <summary>
		/// Implicitly converts <c>string</c> to a <see cref="ComponentPro.Net.Mail.Headers.MailAddress"/>.
		/// </summary>
		/// <param name="address">The mail address string.</param>
		/// <returns>A MailAddress instance parsed from the specified <c>string</c>.</returns>
		/// <exception cref="System.ArgumentNullException">If <c>address</c> is <c>null</c>.</exception>
		/// <exception cref="ComponentPro.Net.Mail.Headers.ParseException">If the format of the
		/// given address string is illegal.</exception>
		public static implicit operator MailAddress(string address)
		{
			if (address is null)
				throw new ArgumentNullException("address");
			return new MailAddress(address);
		}

		internal static IHeader Parse(HeaderParser reader)
		{
			return new MailAddress(reader);
		}

		private static void ParseMailbox(HeaderParser reader, out AddrSpec address, out Phrase displayName, out bool group)
		{
			displayName = null;
			group = false;
			Phrase phrase = new Phrase();
			Phrase recipientsName = null;

			reader.SkipCFWS();

			// This is the start after leading CFWS. If an '@' is met, the whole mailbox is parsed
			// again from here as an addr-spec.
			int pos = reader.Position;
			int lastPos = 0;
			while (!reader.EOF)
			{
				if (reader.Current == '<')
				{
					address = AddrSpec.Parse(reader);
					if (address is null)
						address = AddrSpec.Empty;
					if (phrase.Length > 0)
						displayName = phrase;
					return;
				}
				if (reader.Current == '@')
					break;
				else if (reader.Current == ';')
				{
					// A ':' was seen earlier, so this ';' closes a group. An empty group name
					// gives an empty address.
					if (recipientsName != null)
					{
						string groupName = recipientsName.ToString();
						if (groupName.Length > 0)
						{
							address = new AddrSpec(groupName + ":;", null);
							group = true;
							return;
						}
						address = AddrSpec.Empty;
						return;
					}

					// Without a ':', the phrase before ';' is kept as the address text itself.
					string singleName = phrase.ToString();
					if (singleName.Length > 0)
					{
						address = new AddrSpec(singleName, null);
						return;
					}
					address = AddrSpec.Empty;
					return;
				}
				else if (reader.Current == ',')
				{
					reader.SkipCFWS(',');
					address = AddrSpec.Empty;
					if (phrase.Length > 0)
						displayName = phrase;
					return;
				}
				else if (reader.Current == ':')
				{
					// The phrase before ':' becomes the group name, and a fresh phrase collects
					// any following words.
					reader.SkipCFWS(':');
					recipientsName = phrase;
					phrase = new Phrase();
					continue;
				}
				else
				{
					int currentPos = reader.Position;
					// ASCII characters that are not token characters are read one at a time.
					// Characters 128 and above go to ReadToken.
					if (!HeaderUtil.IsTokenCharacter(reader.Current) && reader.Current < 128)
					{
						// A changed position means CFWS was skipped since the last word, so a
						// space separator is inserted. Otherwise the parts are joined directly.
						if (phrase.Length == 0)
							phrase = new Phrase(reader.ReadChar().ToString());
						else if (lastPos != currentPos)
							phrase = new Phrase((phrase + " " + reader.ReadChar()));
						else
							phrase = new Phrase((phrase + reader.ReadChar()));
					}
					else
					{
						Word word = reader.ReadToken();
						if (lastPos != currentPos)
							phrase.Add(word, true);
						else
							phrase.Add(word, false);
					}
				}
				// This is recorded before skipping CFWS. For "John Doe" the position then moves,
				// so "Doe" gets a leading space, while in "a.b" the parts stay joined.
				lastPos = reader.Position;
				reader.SkipCFWS();
				continue;
			}
			if (reader.EOF)
			{
				// Input with no '<', '@', ';' or ',' ends here. For "John Doe" the result is a
				// display name with an empty address.
				address = null;
			}
			else
			{
				phrase = new Phrase();
				reader.Position = pos;
				address = AddrSpec.Parse(reader);
				if (!reader.EOF)
				{
					// With "a@b <c@d>", the second address wins and the first one's text becomes
					// the display name.
					if (reader.Current == '<')
					{
						AddrSpec addr = AddrSpec.Parse(reader);
						if (addr != null)
						{
							if (address != null)
								phrase = new Phrase(address.ToString());
							address = addr;
						}
					}
					else if (reader.Current == '(')
					{
						// A trailing comment such as "a@b (John)" becomes the display name without
						// its parentheses.
						string comment = reader.ReadComment();
						comment = comment.Trim(' ', '(', ')');
						phrase.Add(MimeAtom.Parse(new Atom(comment)), true);
					}
				}
			}
			if (address == null)
				address = AddrSpec.Empty;
			if (phrase.Length > 0)
				displayName = phrase;
		}

		private static string QuoteIfNeeded(string value)
		{
			for (int i = 0; i < value.Length; i++)
			{
				char ch = value[i];
				// Spaces and non-ASCII characters never force quoting. Any other ASCII character
				// outside the atom set quotes the whole value.
				if (ch < 128 && ch != ' ' && !HeaderUtil.IsAtomCharacter(ch))
					return HeaderUtil.QuoteString(value, '"', '"');
			}
			return value;
		}


		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents this instance.</returns>
		public override string ToString()
		{
			if (_group)
				return _address.ToString();
			if (_displayName != null)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(QuoteIfNeeded(_displayName.ToString()));
				if (!_address.IsEmpty)
				{
					sb.Append(" <");
					sb.Append(_address.ToString());
					sb.Append('>');
				}
				return sb.ToString();
			}
			// "<>" stands for an empty address when there is no display name.
			if (_address.IsEmpty)
				return "<>";
			return _address.ToString();
		}

		/// <summary>
		/// Gets the mail address in the form of <c> local-part@domain </c> without comments or folding white spaces
		/// e.g. john.doe@example.com.
		/// </summary>
		/// <value>A string containing the address of a mailbox.</value>
		public string Address
		{
			get { return _address.ToString(); }
		}

		internal AddrSpec AddrSpec
		{
			get { return _address; }
		}

		/// <summary>
		/// Gets the human-readable display-name of the mailbox owner e.g. John Doe.
		/// </summary>
		/// <value>A human-readable display-name of the mailbox owner.</value>
		public string DisplayName
		{
			get
			{
				if (_displayName is null)
					return String.Empty;
				return _displayName.ToString();
			}
		}

		/// <summary>
		/// Gets the host of the address, e.g. example.com.
		/// </summary>
		/// <value>A string containing the host of the address, the right part of the address.</value>
		public string Host
		{
			get
			{
				if (_address.Domain is null)
					return String.Empty;
				return _address.Domain;
			}
		}

		internal bool IsEmpty
		{
			// The address counts as empty only when there is neither a display name nor an
			// address, whether or not it is a group.
			get { return _displayName is null && _address.IsEmpty; }
		}

		internal bool IsGroup
		{
			get { return _group; }
		}

		/// <summary>
		/// Gets the user name, the local part of the address, of the mailbox e.g. john.doe.
		/// </summary>
		/// <value>A string containing the local part of the address.</value>
		public string User
		{
			get
			{
				if (_address.LocalPart is null)
					return string.Empty;
				return _address.LocalPart;
			}
		}
	}
}
