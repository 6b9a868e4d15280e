/*
 * Turns one IMAP response line into a tree of values: quoted strings and atoms become strings, the
 * atom NIL becomes null, a {n} literal becomes the byte array pulled from the response, and each
 * parenthesized list becomes a nested ImapNode. Parse starts an ungrouped top level over the whole
 * text, and each '(' recurses into a grouped node. That node consumes input up to and including
 * its matching ')', so the parent resumes after it.
 */
using System;
using System.Collections;
using System.Text;

namespace ComponentPro.Net.Mail
{
	internal class ImapNode
	{
		private readonly Encoding _encoding;
		private readonly ArrayList _nodes;

		/// <summary>
		/// A grouped node must begin at '(' and end at ')'. An ungrouped node runs to end of input
		/// and rejects a stray ')'.
		/// </summary>
		private ImapNode(ImapParser parser, ImapResponse response, bool group, Encoding encoding)
		{
			if (group)
			{
				if (parser.Current != '(')
					throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
				parser.Next();
			}
			parser.SkipSpaces();
			this._nodes = new ArrayList();
			this._encoding = encoding;
			while (!parser.EOF)
			{
				char ch = parser.Current;
				switch (ch)
				{
					case '"':
						{
							string val = parser.ReadQuotedString();
							this._nodes.Add(val);
							break;
						}
					case '(':
						{
							ImapNode node = new ImapNode(parser, response, true, this._encoding);
							this._nodes.Add(node);
							break;
						}
					// A ')' ends only a grouped node. Returning here leaves the parser just past
					// it, so the parent continues from the next token.
					case ')':
						if (!group)
							throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
						parser.Next();
						return;
					default:
						if (ch == '{')
						{
							// The {n} header gives the byte count, and the bytes themselves are
							// taken from the response. They stay raw until GetStringNode decodes
							// them.
							int len = parser.ReadLiteral();
							byte[] val2 = response.GetLiteral(len);
							this._nodes.Add(val2);
						}
						else
						{
							string str2 = parser.ReadAtomString();
							// The comparison is case-sensitive, so only upper-case NIL maps to
							// null.
							if (String.Compare(str2, "NIL") == 0)
							{
								this._nodes.Add(null);
							}
							else
							{
								this._nodes.Add(str2);
							}
						}
						break;
				}
				parser.SkipSpaces();
			}
			// Reaching end of input inside a group means its ')' never came.
			if (group)
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
		}

		public object GetNode(int n)
		{
			return this._nodes[n];
		}

		public string GetStringNode(int n)
		{
			return ToString(this._nodes[n], this._encoding);
		}

		public string GetStringNode(int n, bool decode)
		{
			string str = this.GetStringNode(n);
			if (decode && (str != null))
				str = Header.DecodeHeader(str);
			return str;
		}

		public static ImapNode Parse(string source, ImapResponse response, Encoding encoding)
		{
			return new ImapNode(new ImapParser(source), response, false, encoding);
		}

		/// <summary>
		/// Strings pass through unchanged, and byte arrays are decoded with the given encoding.
		/// Nulls and nested nodes give null.
		/// </summary>
		public static string ToString(object node, Encoding encoding)
		{
			string str = node as string;
			if (str != null) return str;
			byte[] array = node as byte[];
			if (array != null) return encoding.GetString(array, 0, array.Length);
			return null;
		}

		public int Count
		{
			get { return this._nodes.Count; }
		}
	}
}
