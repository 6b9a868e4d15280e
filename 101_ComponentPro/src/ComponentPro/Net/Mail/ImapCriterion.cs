using System;
using System.Text;
using System.Collections;

namespace ComponentPro.Net.Mail
{
	//--------------------------------------------------------

	/// <summary>
	/// Represents an IMAP search criterion.
	/// </summary>
	public class  ImapCriterion
	{
		//--------------------------------------------------------

		private static readonly DateTime minSinceDate = DateTime.MinValue.Date;

		//--------------------------------------------------------

		private static readonly DateTime maxBeforeDate = DateTime.MaxValue.Date;

		//--------------------------------------------------------

		private readonly ImapCriterion[] children;

		//--------------------------------------------------------

		private static readonly string[] monthString = new string[] {"Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"};

		//--------------------------------------------------------

		private readonly ImapCriterionType type;

		//--------------------------------------------------------

		private readonly object[] query;

		//--------------------------------------------------------

		/// <summary>
		/// Applies <b>Logical OR</b> operator on the specified operands.
		/// </summary>
		/// <param name="a">First <see cref="ImapCriterion"/> object.</param>
		/// <param name="b">Second <see cref="ImapCriterion"/> object.</param>
		/// <returns>New <see cref="ImapCriterion"/> object.</returns>
		public static ImapCriterion operator |(ImapCriterion a, ImapCriterion b)
		{
			// Or drops null operands, so a | null yields a itself and null | null throws
			// ArgumentException. Chaining a | b | c nests one two-child Or inside another rather
			// than flattening them.
			return Or(new ImapCriterion[]{a, b});
		}

		//--------------------------------------------------------

		/// <summary>
		/// Applies <b>Logical AND</b> operator on the specified operands.
		/// </summary>
		/// <param name="a">First <see cref="ImapCriterion"/> object.</param>
		/// <param name="b">Second <see cref="ImapCriterion"/> object.</param>
		/// <returns>New <see cref="ImapCriterion"/> object.</returns>
		public static ImapCriterion operator &(ImapCriterion a, ImapCriterion b)
		{
			// Same null handling as |; a & null returns a unchanged.
			return And(new ImapCriterion[]{a, b});
		}

		//--------------------------------------------------------

		/// <summary>
		/// Applies <b>Logical AND</b> operator on the specified operands.
		/// </summary>
		/// <param name="a">First <see cref="ImapCriterion"/> object.</param>
		/// <param name="b">Second <see cref="ImapCriterion"/> object.</param>
		/// <returns>New <see cref="ImapCriterion"/> object.</returns>
		public static ImapCriterion operator +(ImapCriterion a, ImapCriterion b)
		{
			// Identical to &. The date and size range factories use it to join a lower and an
			// upper bound.
			return And(new ImapCriterion[]{a, b});
		}

		//--------------------------------------------------------

		private ImapCriterion(params object[] query)
		{
			// Leaf node. query[0] is the search keyword, or the ImapMessageSet itself for
			// a plain message set, and any further items are its arguments. children stays null,
			// which ChildCount relies on.
			this.type = ImapCriterionType.Leaf;
			this.query = query;
		}

		//--------------------------------------------------------

		private ImapCriterion(ImapCriterionType type, params ImapCriterion[] args)
		{
			// Composite node; query stays null. The factories give And and Or at least two
			// children and Not exactly one, and ApplySearch checks this again.
			this.type = type;
			this.children = args;
		}

		//--------------------------------------------------------

		/// <summary>
		/// Produces the valid IMAP search statement.
		/// </summary>
		/// <returns>The string representation of the <see cref="ImapCriterion"/> object.</returns>
		public override string ToString()
		{
			ArrayList parts = new ArrayList();
			// Address searches are never rewritten to HEADER form when building this string.
			ApplySearch(parts, false);

			StringBuilder sb = new StringBuilder();
			for (int i=0; i<parts.Count; i++)
			{
				// One space goes between tokens, but none right after an opening brace or right
				// before a closing one.
				if (i>0 && parts[i-1]!=(object)ImapListMarker.Open && parts[i]!=(object)ImapListMarker.Close)
					sb.Append(' ');

				// ApplySearch has already turned every token except the braces into a string, so
				// keywords, numbers and dates all pass through ImapUtil.QuoteString here.
				string s = parts[i] as string;
				if (s!=null)
					sb.Append(ImapUtil.QuoteString(s));
				else
					sb.Append(parts[i]);
			}
			return sb.ToString();
		}


		//--------------------------------------------------------

		internal void ApplySearch(IList parts, bool performBodyReplace)
		{
			// Emits a flat token list. Braces are added as ImapListMarker objects, not text, so
			// ToString can recognise them.
			switch (type)
			{
				// IMAP search ANDs adjacent keys, so And children are written one after another
				// with no operator.
				case ImapCriterionType.And:
				{
					if (children.Length<2)
						throw new Exception("Invalid count of arguments.");
					for (int i=0; i<children.Length; i++)
						children[i].ApplySearch(parts, performBodyReplace);
					break;
				}
				case ImapCriterionType.Or:
				{
					if (children.Length<2)
						throw new Exception("Invalid count of arguments.");
					// IMAP OR takes exactly two keys, so any number of children becomes a tree of
					// nested binary ORs.
					ApplySearchInternal(parts, performBodyReplace, 0, children.Length);
					break;
				}
				case ImapCriterionType.Not:
				{
					if (children.Length!=1)
						throw new Exception("Invalid count of arguments.");
					// A one-token leaf, such as DELETED or a plain message set, is negated bare as
					// NOT DELETED. A longer leaf or a composite goes inside braces so that NOT
					// covers all of it.
					if (children[0].Type==ImapCriterionType.Leaf && children[0].query.Length==1)
					{
						parts.Add("NOT");
						children[0].ApplySearch(parts, performBodyReplace);
					}
					else
					{
						parts.Add("NOT");
						parts.Add(ImapListMarker.Open);
						children[0].ApplySearch(parts, performBodyReplace);
						parts.Add(ImapListMarker.Close);
					}
					break;
				}
				case ImapCriterionType.Leaf:
				{
					// When requested, address searches are sent as HEADER <name> <value> instead
					// of their dedicated keys. All other leaves fall through unchanged.
					if (performBodyReplace)
					{
						string name = query[0] as string;
						switch (name)
						{
							case "FROM":
							case "TO":
							case "CC":
							case "BCC":
								parts.Add("HEADER");
								parts.Add(name);
								parts.Add(query[1]);
								return;
						}
					}
					// Dates become dd-Mon-yyyy. Everything else except braces is converted with
					// ToString, including sizes and message sets.
					for (int i=0; i<query.Length; i++)
					{
						object obj = query[i];
						if (obj is DateTime)
							parts.Add(GetIMAPDateCode((DateTime)obj));
						else if (obj is ImapListMarker)
							parts.Add(obj);
						else
							parts.Add(obj.ToString());
					}
					break;
				}
				default:
					throw new Exception("Invalid use of method.");
			}
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an ImapCriterion instance that selects messages satisfying all of the specified criterions.
		/// </summary>
		/// <param name="parameters">The criterions to combine into one using Logical AND operator.</param>
		/// <returns>The new ImapCriterion instance.</returns>
		public static ImapCriterion And(params ImapCriterion[] parameters)
		{
			// Null entries are dropped first. A single survivor is returned as is, so And(x) is x
			// and not a wrapper around it.
			parameters = GetParameters(parameters);
			if (parameters.Length==1)
				return parameters[0];

			return new ImapCriterion(ImapCriterionType.And, parameters);
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an ImapCriterion instance that selects messages delivered on the specified day
		/// (any time between 12:00 AM and 11:59 PM server location time).
		/// </summary>
		/// <param name="on">The date of delivery.</param>
		/// <returns>The new ImapCriterion instance.</returns>
		public static ImapCriterion ArrivedBetween(DateTime on)
		{
			// Only the date part reaches the server; GetIMAPDateCode ignores the time of day.
			if (on.Year<1970)
				throw new ArgumentOutOfRangeException("on", on, "Argument is out of range of valid values.");

			return new ImapCriterion("ON", on);
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an ImapCriterion instance that selects messages delivered within the specified
		/// date range, between 12:00 AM and 11:59 PM server location time.
		/// </summary>
		/// <param name="since">The lower bound (inclusive).</param>
		/// <param name="before">The upper bound (non-inclusive).</param>
		/// <returns>The new ImapCriterion instance.</returns>
		public static ImapCriterion ArrivedBetween(DateTime since, DateTime before)
		{
			// Strip off the time part - it's ignored.
			since = since.Date;
			before = before.Date;

			// This compares after the times are stripped, so two moments on the same day are equal
			// and fall through to ON below.
			if (since>before)
				throw new ArgumentException("Lower bound is greater that upper bound.", "since");

			// We don't allow dates since before start of Unix Epoch, unless its MinValue.
			// It's ignored by criterion anyway, but the method requires valid dates.
			if (since.Year<1970 && since!=minSinceDate)
				throw new ArgumentOutOfRangeException("since", since, "Argument is out of range of valid values.");

			// We don't allow upper bounds before start of Unix Epoch.
			// MaxValue is reserved for "from date till infinity".
			if (before.Year<1970)
				throw new ArgumentOutOfRangeException("before", before, "Argument is out of range of valid values.");

			// Avoid exluding message delivered exactly on 'before' date. 
			if (since==before)
				return ArrivedBetween(since);

			// Open ends are left out of the query: MinValue for since means no lower bound and
			// MaxValue for before means no upper bound. For example, 1 Mar 2020 to 5 Mar 2020
			// gives SINCE 01-Mar-2020 BEFORE 05-Mar-2020, 1 Mar 2020 to MaxValue gives only SINCE,
			// and MinValue to MaxValue gives All.
			if (since>minSinceDate)
			{
				// OK, so the since date is valid.
				// Check the 'before' in case if it is MaxValue.
				// If so we can cut that off as well.

				if (before<maxBeforeDate)
					return (new ImapCriterion("SINCE", since))+(new ImapCriterion("BEFORE", before));
				else
					return new ImapCriterion("SINCE", since);
			}
			else
			{
				// We still have a chance to reduce this to just single criterion.
				// If 'since' is MinValue we can reduce this to just BEFORE criterion.

				if (before<maxBeforeDate)
					return new ImapCriterion("BEFORE", before);
				else
					return All;
			}
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an ImapCriterion instance that selects messages that contain the specified string
		/// in the BCC header.
		/// </summary>
		/// <param name="address">The address to search for.</param>
		/// <returns>The new ImapCriterion instance.</returns>
		public static ImapCriterion Bcc(string address)
		{
			if (address==null)
				throw new ArgumentNullException("address");
			if (address.Length==0)
				throw new ArgumentException("Parameter cannot be empty.", "address");

			return new ImapCriterion("BCC", address);
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an ImapCriterion instance that selects messages that contain the specified string
		/// in the message body.
		/// </summary>
		/// <param name="queryTerm">The term to search for in the message body.</param>
		/// <returns>The new ImapCriterion instance.</returns>
		public static ImapCriterion Body(string queryTerm)
		{
			if (queryTerm==null)
				throw new ArgumentNullException("queryTerm");
			if (queryTerm.Length==0)
				throw new ArgumentException("Parameter cannot be empty.", "queryTerm");

			return new ImapCriterion("BODY", queryTerm);
		}

		//--------------------------------------------------------

		internal bool ApplyUtf8ValidationForHeader(Encoding encoding, ref bool unicodeAllowed)
		{
			// Walks the whole tree and stops at the first string that fails. unicodeAllowed is
			// only ever cleared here, never set, so it ends false if any string anywhere holds a
			// character above 127. Keywords such as FROM are checked along with the terms.
			if (type==ImapCriterionType.And || type==ImapCriterionType.Or || type==ImapCriterionType.Not)
			{
				for (int i=0; i<children.Length; i++)
				{
					if (!children[i].ApplyUtf8ValidationForHeader(encoding, ref unicodeAllowed))
						return false;
				}
				return true;
			}

			if (type==ImapCriterionType.Leaf)
			{
				for (int i=0; i<query.Length; i++)
				{
					string s = query[i] as string;
					if (s!=null)
					{
						// Once the flag is cleared, later strings need no scan for non-ASCII
						// characters.
						if (unicodeAllowed)
						{
							for (int j=0; j<s.Length; j++)
							{
								char c = s[j];
								if (c>127)
								{
									unicodeAllowed = false;
									break;
								}
							}
						}

						// Characters the encoding cannot represent do not survive the round trip.
						// A changed result therefore means the term cannot be sent in this
						// encoding.
						byte[] utf8Encoded = encoding.GetBytes(s);
						string validUTF8 = encoding.GetString(utf8Encoded, 0, utf8Encoded.Length);
						if (s!=validUTF8)
						{
							// Since decoded is not same as encoded
							// We reject this.
							return false;
						}
					}
				}
				return true;
			}


			throw new Exception("Invalid use of method.");
		}

		//--------------------------------------------------------

		private static ImapCriterion[] GetParameters(ImapCriterion[] parameters)
		{
			if (parameters==null)
				throw new ArgumentNullException("parameters");

			// A filtered copy is made only when a null is present. Otherwise the caller's array
			// itself becomes the children, so later changes to that array show up in the
			// criterion.
			if (Array.IndexOf(parameters, null)>=0)
			{
				ArrayList a = new ArrayList();
				foreach (ImapCriterion criterion in parameters)
				{
					if (criterion!=null)
						a.Add(criterion);
				}
				parameters = (ImapCriterion[])a.ToArray(typeof(ImapCriterion));
			}

			// No arguments, or only nulls, is an error rather than an empty match.
			if (parameters.Length==0)
				throw new ArgumentException("At least one search parameter must be specified.", "parameters");

			return parameters;
		}

		//--------------------------------------------------------

		private static ImapCriterion EmptyCriterion(params object[] query)
		{
			// Keyword-only leaves have a single token, so Not writes them without braces.
			return new ImapCriterion(query);
		}

		//--------------------------------------------------------

		private static string GetIMAPDateCode(DateTime date)
		{
			// Month names come from the fixed table rather than the current culture, because IMAP
			// dates use English abbreviations. For example, 5 March 2021 gives 05-Mar-2021.
			string month = monthString[date.Month-1];
			return string.Format("{0:00}-{1}-{2:0000}", date.Day, month, date.Year);
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an ImapCriterion instance that selects messages that contain the specified string
		/// in the FROM header.
		/// </summary>
		/// <param name="address">The address to search for.</param>
		/// <returns>The new ImapCriterion instance.</returns>
		public static ImapCriterion From(string address)
		{
			if (address==null)
				throw new ArgumentNullException("address");
			if (address.Length==0)
				throw new ArgumentException("Parameter cannot be empty.", "address");

			return new ImapCriterion("FROM", address);
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an <see cref="T:ImapCriterion"/> instance that selects messages that contain
		/// the specified string anywhere in the header and body of the message.
		/// </summary>
		/// <param name="queryTerm">The string to search for.</param>
		/// <returns>The new ImapCriterion instance.</returns>
		public static ImapCriterion FullText(string queryTerm)
		{
			if (queryTerm==null)
				throw new ArgumentNullException("queryTerm");
			if (queryTerm.Length==0)
				throw new ArgumentException("Parameter cannot be empty.", "queryTerm");

			return new ImapCriterion("TEXT", queryTerm);
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an <see cref="ImapCriterion"/> instance that selects messages that have all of the
		/// specified message flags set.
		/// </summary>
		/// <param name="flags">The message flags to look for.</param>
		/// <returns>The new ImapCriterion instance.</returns>
		public static ImapCriterion HasFlagsAllOf(ImapMessageFlags flags)
		{
			// Adds one key per set flag and joins them with And. Output order follows these
			// checks, not the flag values, so Seen|Flagged gives FLAGGED SEEN. A single flag
			// yields the bare leaf, and no flags yields All.
			ArrayList args = new ArrayList();
			if ((flags & ImapMessageFlags.Answered)!=0)
				args.Add(EmptyCriterion("ANSWERED"));

			if ((flags & ImapMessageFlags.Deleted)!=0)
				args.Add(EmptyCriterion("DELETED"));

			if ((flags & ImapMessageFlags.Draft)!=0)
				args.Add(EmptyCriterion("DRAFT"));

			if ((flags & ImapMessageFlags.Flagged)!=0)
				args.Add(EmptyCriterion("FLAGGED"));

			if ((flags & ImapMessageFlags.Seen)!=0)
				args.Add(EmptyCriterion("SEEN"));

			if ((flags & ImapMessageFlags.Recent)!=0)
				args.Add(EmptyCriterion("RECENT"));

			if (args.Count==0)
				return All;

			return And((ImapCriterion[])args.ToArray(typeof(ImapCriterion)));
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an <see cref="ImapCriterion"/> instance that selects messages that don't have any
		/// of the specified message flags set.
		/// </summary>
		/// <param name="flags">The message flags to look for.</param>
		/// <returns>The new ImapCriterion instance.</returns>
		public static ImapCriterion DontHaveFlags(ImapMessageFlags flags)
		{
			// Each flag maps to its negated key, with Recent mapping to OLD, and all are ANDed. A
			// message therefore matches only if none of the flags is set. No flags yields All.
			ArrayList args = new ArrayList();
			if ((flags & ImapMessageFlags.Answered)!=0)
				args.Add(EmptyCriterion("UNANSWERED"));

			if ((flags & ImapMessageFlags.Deleted)!=0)
				args.Add(EmptyCriterion("UNDELETED"));

			if ((flags & ImapMessageFlags.Draft)!=0)
				args.Add(EmptyCriterion("UNDRAFT"));

			if ((flags & ImapMessageFlags.Flagged)!=0)
				args.Add(EmptyCriterion("UNFLAGGED"));

			if ((flags & ImapMessageFlags.Seen)!=0)
				args.Add(EmptyCriterion("UNSEEN"));

			if ((flags & ImapMessageFlags.Recent)!=0)
				args.Add(EmptyCriterion("OLD"));

			if (args.Count==0)
				return All;

			return And((ImapCriterion[])args.ToArray(typeof(ImapCriterion)));
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an <see cref="T:ComponentPro.Net.Mail.ImapCriterion"/> instance that selects
		/// messages that contain the specified string in the specified message header.
		/// </summary>
		/// <param name="headerName">The name of the header to search.</param>
		/// <param name="queryTerm">The term to search for in the header.</param>
		/// <returns>The new <see cref="T:ComponentPro.Net.Mail.ImapCriterion"/> instance.</returns>
		public static ImapCriterion Header(string headerName, string queryTerm)
		{
			// A null header name is treated as empty and passes the character check below.
			if (headerName==null)
				headerName = "";
			if (queryTerm==null)
				throw new ArgumentNullException("queryTerm");
			if (queryTerm.Length==0)
				throw new ArgumentException("Parameter cannot be empty.", "queryTerm");

			// Sanitize headerName
			for (int i=0; i<headerName.Length; i++)
			{
				char c = headerName[i];
				// Only ASCII letters, digits and '-' are accepted. Anything else, including spaces
				// and ':', throws.
				if (c>='a' && c<='z' || c>='A' && c<='Z' || c>='0' && c<='9' || c=='-')
					continue;
				throw new ArgumentException("Header name is invalid.", "headerName");
			}

			return new ImapCriterion("HEADER", headerName, queryTerm);
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an <see cref="ImapCriterion"/> instance that selects messages that have the specified
		/// user-defined flag (keyword) set.
		/// </summary>
		/// <param name="keyword">The keyword (or flag) to search for.</param>
		/// <returns>The new ImapCriterion instance.</returns>
		public static ImapCriterion Keyword(string keyword)
		{
			if (keyword==null)
				throw new ArgumentNullException("keyword");
			if (keyword.Length==0)
				throw new ArgumentException("Parameter cannot be empty.", "keyword");

			ImapUtil.ValidateKeyword(new string[]{keyword});

			return new ImapCriterion("KEYWORD", keyword);
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an <see cref="ImapCriterion"/> instance that selects messages
		/// that are in the specified message set.
		/// </summary>
		/// <param name="messageSet">The set of messages to look for.<p/>
		/// You use these numbers to refer to messages in the mailbox.
		/// The numbers are unique within mailbox, and are in the range from 1 to number
		/// of messages in the mailbox.
		/// </param>
		/// <returns>The new <see cref="ImapCriterion"/> instance.</returns>
		public static ImapCriterion MessageSet(ImapMessageSet messageSet)
		{
			if (messageSet==null)
				throw new ArgumentNullException("messageSet");
			if (messageSet.Count==0)
				throw new ArgumentException("Message set cannot be empty.", "messageSet");

			// The RFC specifies that if the set contains
			// UIDs, then ID set should be prepended with 'UID'
			// keyword.
			if (messageSet.IsUniqueIdSet)
				return new ImapCriterion("UID", messageSet);

			// Without the UID prefix the set is the only token, so Name reports NUMBER and Value
			// returns the collection.
			return new ImapCriterion(messageSet);
		}

		//--------------------------------------------------------

		/// <summary>
		/// Negates the specified <see cref="ImapCriterion"/> object.
		/// </summary>
		/// <param name="parameter">The search criterion to negate.</param>
		/// <returns>The new ImapCriterion instance.</returns>
		public static ImapCriterion Not(ImapCriterion parameter)
		{
			if (parameter==null)
				throw new ArgumentNullException("parameter");

			// Whether braces are needed is decided when the query is written, not here.
			return new ImapCriterion(ImapCriterionType.Not, parameter);
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an <see cref="ImapCriterion"/> instance that selects messages that don't contain
		/// the specified string in the BCC header.
		/// </summary>
		/// <param name="address">The address to search for.</param>
		/// <returns>The new ImapCriterion instance.</returns>
		public static ImapCriterion NotBcc(string address)
		{
			if (address==null)
				throw new ArgumentNullException("address");
			if (address.Length==0)
				throw new ArgumentException("Parameter cannot be empty.", "address");

			// Built through Not, so it is written as NOT with the two-token leaf in braces. NotCC,
			// NotFrom and NotTo work the same way.
			return Not(new ImapCriterion("BCC", address));
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an <see cref="ImapCriterion"/> instance that selects messages that
		/// don't contain the specified string in the CC header.
		/// </summary>
		/// <param name="address">The address to search for in the <i>CC</i> header.</param>
		/// <returns>The new ImapCriterion instance.</returns>
		public static ImapCriterion NotCC(string address)
		{
			if (address==null)
				throw new ArgumentNullException("address");
			if (address.Length==0)
				throw new ArgumentException("Parameter cannot be empty.", "address");

			return Not(new ImapCriterion("CC", address));
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an <see cref="ImapCriterion"/> instance that selects messages that
		/// don't contain the specified string in the FROM header.
		/// </summary>
		/// <param name="address">The string to search for.</param>
		/// <returns>The new ImapCriterion instance.</returns>
		public static ImapCriterion NotFrom(string address)
		{
			if (address==null)
				throw new ArgumentNullException("address");
			if (address.Length==0)
				throw new ArgumentException("Parameter cannot be empty.", "address");

			return Not(new ImapCriterion("FROM", address));
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an <see cref="ImapCriterion"/> instance that selects messages that don't have the
		/// specified user-defined flag (keyword) set.
		/// </summary>
		/// <param name="keyword">The user-defined keyword to check for.</param>
		/// <returns>The new ImapCriterion instance.</returns>
		public static ImapCriterion NotKeyword(string keyword)
		{
			if (keyword==null)
				throw new ArgumentNullException("keyword");
			if (keyword.Length==0)
				throw new ArgumentException("Parameter cannot be empty.", "keyword");

			ImapUtil.ValidateKeyword(new string[]{keyword});

			// IMAP has a dedicated UNKEYWORD key, so this is a plain leaf and not a Not wrapper.
			return new ImapCriterion("UNKEYWORD", keyword);
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an <see cref="ImapCriterion"/> instance that selects messages that don't have the
		/// specified string as a substring in the <i>To</i> header field.
		/// </summary>
		/// <param name="address">The string to search for in the <i>To</i> field.</param>
		/// <returns>The new ImapCriterion instance.</returns>
		public static ImapCriterion NotTo(string address)
		{
			if (address==null)
				throw new ArgumentNullException("address");
			if (address.Length==0)
				throw new ArgumentException("Parameter cannot be empty.", "address");

			return Not(new ImapCriterion("TO", address));
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an ImapCriterion instance that selects messages satisfying
		/// any of the specified criterions.
		/// </summary>
		/// <param name="parameters">The criterions to combine into one using Logical OR operator.</param>
		/// <returns>The new ImapCriterion instance.</returns>
		public static ImapCriterion Or(params ImapCriterion[] parameters)
		{
			// Same null filtering and single-item shortcut as And.
			parameters = GetParameters(parameters);
			if (parameters.Length==1)
				return parameters[0];

			return new ImapCriterion(ImapCriterionType.Or, parameters);
		}

		//--------------------------------------------------------

		private void ApplySearchInternal(IList parts, bool performBodyReplace, int start, int end)
		{
			// Covers children[start..end), with end exclusive. With five children the range splits
			// at 2 and then at 3. That gives OR over (OR c0 c1) and (OR c2 (OR c3 c4)), with every
			// operand in braces.
			int count = end-start;
			if (count <= 0)
				throw new Exception("Invalid use of method.");

			// Reached only when an odd-sized range is split, for example three children.
			if (count == 1)
			{
				children[start].ApplySearch(parts, performBodyReplace);
				return;
			}

			if (count == 2)
			{
				parts.Add("OR");
				parts.Add(ImapListMarker.Open);
				children[start].ApplySearch(parts, performBodyReplace);
				parts.Add(ImapListMarker.Close);
				parts.Add(ImapListMarker.Open);
				children[start+1].ApplySearch(parts, performBodyReplace);
				parts.Add(ImapListMarker.Close);
				return;
			}

			// Halving keeps the nesting depth near log2 of the child count.
			int mid = (start+end) / 2;
			parts.Add("OR");
			parts.Add(ImapListMarker.Open);
			ApplySearchInternal(parts, performBodyReplace, start, mid);
			parts.Add(ImapListMarker.Close);
			parts.Add(ImapListMarker.Open);
			ApplySearchInternal(parts, performBodyReplace, mid, end);
			parts.Add(ImapListMarker.Close);
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an <see cref="ImapCriterion"/> instance that selects messages that were <i>originated</i>
		/// on the specified date, but not on an earlier or later date.
		/// </summary>
		/// <param name="on">The date on which search for messages to be performed.</param>
		/// <returns>The new ImapCriterion instance.</returns>
		public static ImapCriterion Sent(DateTime on)
		{
			// As with ArrivedBetween, only the date part is sent.
			if (on.Year<1970)
				throw new ArgumentOutOfRangeException("on", on, "Argument is out of range of valid values.");

			return new ImapCriterion("SENTON", on);
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an <see cref="ImapCriterion"/> instance that selects messages that were <i>originated</i>
		/// within the specified date range, but not on an earlier or later date.
		/// </summary>
		/// <param name="since">The lower bound (inclusive).</param>
		/// <param name="before">The upper bound (non-inclusive).</param>
		/// <returns>The new ImapCriterion instance.</returns>
		public static ImapCriterion Sent(DateTime since, DateTime before)
		{
			// Strip off the time part - it's ignored.
			since = since.Date;
			before = before.Date;

			if (since>before)
				throw new ArgumentException("Lower bound is greater that upper bound.", "since");

			// We don't allow dates since before start of Unix Epoch, unless its MinValue.
			// It's ignored by criterion anyway, but the method requires valid dates.
			if (since.Year<1970 && since!=minSinceDate)
				throw new ArgumentOutOfRangeException("since", since, "Argument is out of range of valid values.");

			// We don't allow upper bounds before start of Unix Epoch.
			// MaxValue is reserved for "from date till infinity".
			if (before.Year<1970)
				throw new ArgumentOutOfRangeException("before", before, "Argument is out of range of valid values.");

			// Avoid exluding message delivered exactly on 'before' date. 
			if (since==before)
				return Sent(since);

			// Same reduction as ArrivedBetween, but with the SENT keys, which match against the
			// message's Date header rather than delivery.
			if (since>minSinceDate)
			{
				// OK, so the since date is valid.
				// Check the 'before' in case if it is MaxValue.
				// If so we can cut that off as well.

				if (before<maxBeforeDate)
					return (new ImapCriterion("SENTSINCE", since))+(new ImapCriterion("SENTBEFORE", before));
				else
					return new ImapCriterion("SENTSINCE", since);
			}
			else
			{
				// We still have a chance to reduce this to just single criterion.
				// If 'since' is MinValue we can reduce this to just SENTBEFORE criterion.

				if (before<maxBeforeDate)
					return new ImapCriterion("SENTBEFORE", before);
				else
					return All;
			}
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an <see cref="ImapCriterion"/> instance that selects messages that are larger or
		/// smaller than the specified <i>bytes</i> of internet messages format.
		/// </summary>
		/// <param name="min">Specifies minimum size.</param>
		/// <param name="max">Specifies maximum size.</param>
		/// <returns>The new ImapCriterion instance.</returns>
		public static ImapCriterion Size(long min, long max)
		{
			// The bounds passed in are inclusive, while LARGER and SMALLER are strict, so min
			// drops by one and max rises by one. For example, Size(100, 200) gives LARGER 99
			// SMALLER 201.
			if (min<0)
				throw new ArgumentOutOfRangeException("min", min, "Argument is out of range of valid values.");
			if (max<0)
				throw new ArgumentOutOfRangeException("max", max, "Argument is out of range of valid values.");
			if (min>max)
				throw new ArgumentException("Lower bound is greater that upper bound.", "min");

			// Make it exclusive
			min--;
			// MaxValue is left as is to avoid overflow and stands for no upper limit. An input of
			// MaxValue-1 is raised to MaxValue and so also counts as unbounded.
			if (max<Int64.MaxValue)
				max++;

			// A min of 0 or 1 ends at -1 or 0 and drops the lower bound, so Size(0,
			// Int64.MaxValue) is All.
			if (min>0)
			{
				// We have a min bound.

				if (max<Int64.MaxValue)
					return (new ImapCriterion("LARGER", min))+(new ImapCriterion("SMALLER", max));
				else
					return new ImapCriterion("LARGER", min);
			}
			else
			{
				// There's no min bound.

				if (max<Int64.MaxValue)
					return new ImapCriterion("SMALLER", max);
				else
					return All;
			}
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an <see cref="T:ImapCriterion"/> instance that selects messages that contain
		/// the specified string in the <i>CC</i> header.
		/// </summary>
		/// <param name="address">The address to search for in the <i>CC</i> header.</param>
		/// <returns>The new <see cref="T:ComponentPro.Net.Mail.ImapCriterion"/> instance.</returns>
		public static ImapCriterion CC(string address)
		{
			if (address==null)
				throw new ArgumentNullException("address");
			if (address.Length==0)
				throw new ArgumentException("Parameter cannot be empty.", "address");

			return new ImapCriterion("CC", address);
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an ImapCriterion instance that selects messages that contain the specified string
		/// in the Subject header.
		/// </summary>
		/// <param name="queryTerm">The term to search for in the subject.</param>
		/// <returns>The new ImapCriterion instance.</returns>
		public static ImapCriterion SubjectHas(string queryTerm)
		{
			if (queryTerm==null)
				throw new ArgumentNullException("queryTerm");
			if (queryTerm.Length==0)
				throw new ArgumentException("Parameter cannot be empty.", "queryTerm");

			return new ImapCriterion("SUBJECT", queryTerm);
		}

		//--------------------------------------------------------

		/// <summary>
		/// Creates an <see cref="T:ImapCriterion"/> instance that selects messages that contain the
		/// specified string as a substring in the To header field.
		/// </summary>
		/// <param name="address">The string to search for.</param>
		/// <returns>The new ImapCriterion instance.</returns>
		public static ImapCriterion To(string address)
		{
			if (address==null)
				throw new ArgumentNullException("address");
			if (address.Length==0)
				throw new ArgumentException("Parameter cannot be empty.", "address");

			return new ImapCriterion("TO", address);
		}

		//--------------------------------------------------------

		/// <summary>
		/// Gets the <see cref="ImapCriterion">IMAP search criterion</see> that selects all messages in the current mailbox.
		/// </summary>
		public static ImapCriterion All
		{
			// Each access builds a new instance, and the same holds for the other keyword
			// properties.
			get {return EmptyCriterion("ALL");}
		} 
		//--------------------------------------------------------

		/// <summary>
		/// Gets the number of child criterions.
		/// </summary>
		public int ChildCount
		{
			// Leaves have no children array and report 0.
			get {return children==null? 0 : children.Length;}
		}

		//--------------------------------------------------------

		/// <summary>
		/// Gets the <see cref="ImapCriterion">IMAP search criterion</see> that searches for messages with the
		/// <b>Deleted</b> flag set.
		/// </summary>
		/// <value><b>DELETED</b> IMAP search criterion.</value>
		public static ImapCriterion Deleted
		{
			get {return EmptyCriterion("DELETED");}
		}

		//--------------------------------------------------------

		/// <summary>
		/// Gets the child at the specified index.
		/// </summary>
		public ImapCriterion this[int index]
		{
			// Valid only for And, Or and Not. Check ChildCount first, since a leaf has no children
			// array.
			get {return children[index];}
		}

		//--------------------------------------------------------

		/// <summary>
		/// Gets the name of the search criterion.
		/// </summary>
		public string Name
		{
			get
			{
				// Composites have no name. A leaf whose first item is a message set reports
				// NUMBER.
				if (type!=ImapCriterionType.Leaf)
					return null;

				string name = query[0] as string;
				if (name==null)
					return "NUMBER";

				return name;
			}
		}

		//--------------------------------------------------------

		/// <summary>
		/// Gets the <see cref="ImapCriterion">IMAP search criterion</see> that searches for messages
		/// that have been added to the mailbox since the previous check for new messages.
		/// </summary>
		/// <value><b>NEW</b> IMAP search criterion.</value>
		public static ImapCriterion New
		{
			get {return EmptyCriterion("NEW");}
		}

		//--------------------------------------------------------

		/// <summary>
		/// Gets the <see cref="ImapCriterion">IMAP search criterion</see> that searches for messages
		/// that have not been added to the mailbox since the previous check for new messages.
		/// This is the opposite of the <see cref="ImapCriterion.Recent">Recent</see> criterion.
		/// </summary>
		/// <value><b>OLD</b> IMAP search criterion.</value>
		public static ImapCriterion NotRecent
		{
			get {return EmptyCriterion("OLD");}
		}

		//--------------------------------------------------------

		/// <summary>
		/// Gets the <see cref="ImapCriterion">IMAP search criterion</see> that searches for messages
		/// that don't have the the <b>Seen</b> flag set. This is an equivalent for <see cref="ImapCriterion.Unread">Unread</see>.
		/// </summary>
		/// <value><b>UNSEEN</b> IMAP search criterion.</value>
		public static ImapCriterion NotSeen
		{
			get {return EmptyCriterion("UNSEEN");}
		}

		//--------------------------------------------------------

		/// <summary>
		/// Gets the <see cref="ImapCriterion">IMAP search criterion</see> that searches for messages
		/// that have been added to the mailbox since the previous check for new messages.
		/// </summary>
		/// <value><b>RECENT</b> IMAP search criterion.</value>
		public static ImapCriterion Recent
		{
			get {return EmptyCriterion("RECENT");}
		}

	//--------------------------------------------------------

		/// <summary>
		/// Gets the type of criterion.
		/// </summary>
		public ImapCriterionType Type
		{
			get {return type;}
		}

		//--------------------------------------------------------

		 /// <summary>
		/// Gets the <see cref="ImapCriterion">IMAP search criterion</see> that searches for messages
		/// that don't have the the <b>Seen</b> flag set. This is an equivalent for <see cref="ImapCriterion.NotSeen">NotSeen</see>.
		/// </summary>
		/// <value><b>UNSEEN</b> IMAP search criterion.</value>
		public static ImapCriterion Unread
		{
			get {return EmptyCriterion("UNSEEN");}
		} 
		//--------------------------------------------------------

		/// <summary>
		/// Gets the value of criterion.
		/// </summary>
		public object Value
		{
			get
			{
				// Returns the collection for a plain message set and null for keyword-only leaves.
				// For HEADER it returns the header name and term. Otherwise it returns the first
				// argument: the set for a UID leaf, a DateTime for date keys, or a long for sizes.
				if (type!=ImapCriterionType.Leaf)
					return null;

				if (query[0] is ImapMessageSet)
					return query[0];

				if (query.Length==1)
					return null;

				if (Name=="HEADER")
					return new string[]{(string)query[1], (string)query[2]};

				return query[1];
			}
		}

		//--------------------------------------------------------
	} //class ImapCriterion 
	//--------------------------------------------------------
} //namespace ComponentPro.Net.Mail
