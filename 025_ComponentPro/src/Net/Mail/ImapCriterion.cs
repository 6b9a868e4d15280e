using System;
using System.Collections;
using System.Text;

namespace ComponentPro.Net.Mail
{
	/// <summary>   
	/// Contains IMAP search criteria.
	/// </summary>
	public class ImapCriterion
	{
		/// <summary>
		/// For a leaf, the first element is the search keyword or an ImapMessageIdCollection, and
		/// any further elements are its arguments. It is null for And, Or and Not nodes.
		/// </summary>
		private readonly object[] _values;

		/// <summary>
		/// Only And, Or and Not nodes set this. It stays null for leaves.
		/// </summary>
		private readonly ImapCriterion[] _children;

		private readonly ImapCriterionType _type;

		/// <summary>
		/// Holds DateTime.MinValue.Date. Passed as the lower bound of a range, it means the range
		/// has no lower bound.
		/// </summary>
		private static readonly DateTime MaxDate;

		/// <summary>
		/// Holds DateTime.MaxValue.Date. Any upper bound earlier than this emits a BEFORE term;
		/// this value itself means the range has no upper bound.
		/// </summary>
		private static readonly DateTime MinDate;

		/// <summary>
		/// These are fixed English abbreviations, so the search text does not depend on the current
		/// culture.
		/// </summary>
		private static readonly string[] _months;

		/// <summary>
		/// Gets the set of all messages in the selected mailbox.
		/// </summary>
		public static ImapCriterion All {
			get {
				// Each access builds a new leaf, so no instance is shared between callers.
				return CreateLeaf("ALL");
			}
		}

		/// <summary>
		/// Gets the set of deleted messages in the selected mailbox.
		/// </summary>
		public static ImapCriterion Deleted {
			get {
				return CreateLeaf("DELETED");
			}
		}

		/// <summary>
		/// Gets the set of new messages in the selected mailbox.
		/// </summary>
		public static ImapCriterion New {
			get {
				return CreateLeaf("NEW");
			}
		}

		/// <summary>
		/// Gets the set of messages in the selected mailbox that are not recent.
		/// </summary>
		public static ImapCriterion NotRecent {
			get {
				return CreateLeaf("OLD");
			}
		}

		/// <summary>
		/// Gets the set of unread messages in the selected mailbox.
		/// </summary>
		public static ImapCriterion NotSeen {
			get {
				return CreateLeaf("UNSEEN");
			}
		}

		/// <summary>
		/// Gets the set of recently arrived messages in the selected mailbox.
		/// </summary>
		public static ImapCriterion Recent {
			get {
				return CreateLeaf("RECENT");
			}
		}

		/// <summary>
		/// Gets the set of unread messages in the selected mailbox.
		/// </summary>
		public static ImapCriterion Unread {
			get {
				// This builds the same UNSEEN leaf as NotSeen.
				return NotSeen;
			}
		}

		/// <summary>
		/// Gets the number of subnodes or 0, if there are no subnodes.
		/// </summary>
		public int ChildCount {
			get {
				// A leaf has no child array, so it reports zero here.
				if(_children != null) {
					return _children.Length;
				}
				return 0;
			}
		}

		/// <summary>
		/// Gets the child node at the specified index.
		/// </summary>
		public ImapCriterion this[int index]
		{
			get
			{
				// Only And, Or and Not nodes hold children.
				return _children[index];
			}
		}

		/// <summary>
		/// Gets the name of the search parameter type, such as "HEADER", "FROM", "SENTONBEFORE", and so on.
		/// </summary>
		public string Name
		{
			get
			{
				if(_type == ImapCriterionType.Leaf) {
					// A message-set leaf built without the UID prefix holds the collection itself
					// as its first value, not a keyword.
					string s = _values[0] as string;
					if(s != null) {
						return s;
					}
					return "NUMBER";
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the search value.
		/// </summary>
		public object Value{
			get {
				if(_type == ImapCriterionType.Leaf) {
					// This is a bare message-set leaf; the collection is both its name token and
					// its value.
					if(_values[0] is ImapMessageIdCollection) {
						return _values[0];
					}
					// Single-token leaves such as ALL or the flag keywords carry no argument.
					if(_values.Length == 1) {
						return null;
					}
					// HEADER carries two arguments, the header name and the search text, so both
					// are returned.
					if(Name == "HEADER") {
						return new string[]{(string)_values[1], (string)_values[2]};
					}
					return _values[1];
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the type of this search criteria.
		/// </summary>
		public ImapCriterionType Type {
			get {
				return _type;
			}
		}

		static ImapCriterion() {
			// These values act as sentinels for open range bounds in ArrivedBetween and Sent.
			MaxDate = DateTime.MinValue.Date;
			MinDate = DateTime.MaxValue.Date;
			_months = new string[12]{"Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"};
		}

		private ImapCriterion(params object[] query) {
			_type = ImapCriterionType.Leaf;
			_values = query;
		}

		private ImapCriterion(ImapCriterionType type, params ImapCriterion[] args) {
			_type = type;
			_children = args;
		}

		/// <summary>
		/// Flattens the tree into the token list of a search command. Tokens are strings,
		/// ImapSpecialString bracket markers, or the text of numbers and message sets.
		/// </summary>
		internal void AddTo(IList list, bool useHeaderAddressSearch) {
			switch(_type) {
			case ImapCriterionType.And:
				// And and Or never build a node with fewer than two children. This check rejects
				// any tree that breaks that rule.
				if(_children.Length < 2) {
					throw new Exception("Invalid count of arguments.");
				}
				// The server ANDs adjacent search keys, so children are appended with no brackets.
				for(int i = 0 ; i < _children.Length ; i++) {
					_children[i].AddTo(list, useHeaderAddressSearch);
				}
				return;
			case ImapCriterionType.Or:
				if(_children.Length < 2) {
					throw new Exception("Invalid count of arguments.");
				}
				// OR takes exactly two keys, so a longer list is written as nested binary ORs.
				OrAddTo(list, useHeaderAddressSearch, 0, _children.Length);
				return;
			case ImapCriterionType.Not:
				if(_children.Length != 1) {
					throw new Exception("Invalid count of arguments.");
				}
				// NOT applies to a single key. A one-token leaf can follow it directly; anything
				// longer is bracketed so that NOT covers all of it, as in NOT (FROM x).
				if(_children[0].Type == ImapCriterionType.Leaf && _children[0]._values.Length == 1) {
					list.Add("NOT");
					_children[0].AddTo(list, useHeaderAddressSearch);
					return;
				}
				list.Add("NOT");
				list.Add(ImapSpecialString.LeftBracket);
				_children[0].AddTo(list, useHeaderAddressSearch);
				list.Add(ImapSpecialString.RightBracket);
				return;
			case ImapCriterionType.Leaf:
				// When this is set, FROM x is written as HEADER FROM x, and likewise for TO, CC
				// and BCC.
				if(useHeaderAddressSearch) {
					string name = _values[0] as string;
					if(name == "FROM" || name == "TO" || name == "CC" || name == "BCC") {
						list.Add("HEADER");
						list.Add(name);
						list.Add(_values[1]);
						return;
					}
				}
				for(int i = 0 ; i < _values.Length ; i++) {
					object value = _values[i];
					// Dates are written as day-month-year text. Bracket markers stay as objects so
					// ToString can recognise them by reference. Everything else, including sizes
					// and message sets, becomes its ToString text.
					if(value is DateTime) {
						list.Add(Format((DateTime)value));
					}
					else if(value is ImapSpecialString) {
						list.Add(value);
					}
					else {
						list.Add(value.ToString());
					}
				}
				return;
			default:
				throw new Exception("Invalid use of method.");
			}
		}

		/// <summary>
		/// Gets a criterion that is a combination of the specified criteria with the logical <b>AND</b> operator.
		/// </summary>
		/// <param name="parameters">Search criteria.</param>
		/// <returns>A search criteria that a combination of the specified criteria with the logical <b>AND</b> operator.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="parameters"/> is null.</exception>
		/// <exception cref="ArgumentException"><paramref name="parameters"/> is empty array.</exception>
		public static ImapCriterion And(params ImapCriterion[] parameters) 
		{
			// Null entries are dropped before the empty check.
			parameters = CheckParameters(parameters);
			// A single criterion is returned unwrapped, which keeps every And node at two or more
			// children.
			if(parameters.Length == 1) {
				return parameters[0];
			}
			return new ImapCriterion(ImapCriterionType.And, parameters);
		}

		/// <summary>
		/// Gets a search criterion that searches for messages that were arrived on the specified date.
		/// </summary>
		/// <param name="on">Date/time.</param>
		/// <returns>A search criterion that searches for messages that were arrived on the specified date.</returns>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="on"/> is less than 1/1/1970.</exception>
		public static ImapCriterion ArrivedBetween(DateTime on) {
			// Only day, month and year reach the command, so the time of day has no effect.
			if(on.Year < 1970) {
				throw new ArgumentOutOfRangeException("on", "Argument is out of range of valid values.");
			}
			return CreateLeaf("ON", on);
		}

		/// <summary>
		/// Gets a search criterion that searches for messages that were arrived between the specified dates.
		/// </summary>
		/// <param name="since">Start of the range.</param>
		/// <param name="before">End of the range.</param>
		/// <returns>A search criterion that searches for messages that were arrived between the specified dates.</returns>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="since"/> is less than 1/1/1970.</exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="before"/> is less than 1/1/1970.</exception>
		/// <exception cref="ArgumentException"><paramref name="since"/> is greater than <paramref name="before"/>.</exception>
		public static ImapCriterion ArrivedBetween(DateTime since, DateTime before) {
			since = since.Date;
			before = before.Date;
			// Both dates are compared after truncation to the day, so two times on the same day
			// count as equal and produce a single ON.
			if(since > before) {
				throw new ArgumentException("Lower bound is greater that upper bound.", "since");
			}
			// DateTime.MinValue is let through as "no lower bound" even though its year is before
			// 1970.
			if(since.Year < 1970 && since != MaxDate) {
				throw new ArgumentOutOfRangeException("since", "Argument is out of range of valid values.");
			}
			if(before.Year < 1970) {
				throw new ArgumentOutOfRangeException("before", "Argument is out of range of valid values.");
			}
			if(since == before) {
				return ArrivedBetween(since);
			}
			// SINCE matches its own day and later; BEFORE matches only earlier days. A range from
			// day 1 to day 5 therefore matches days 1 through 4.
			if(since > MaxDate) {
				if(before < MinDate) {
					return And(CreateLeaf("SINCE", since), CreateLeaf("BEFORE", before));
				}
				return CreateLeaf("SINCE", since);
			}
			else if(before < MinDate) {
				return CreateLeaf("BEFORE", before);
			}
			// With both bounds open, every message matches.
			return All;
		}

		/// <summary>
		/// Gets a search criterion that searches for messages with the specified text in the <b>Bcc</b> header.
		/// </summary>
		/// <param name="address">Email address or text in the display name.</param>
		/// <returns>A search criterion that searches for messages with the specified text in the <b>Bcc</b> header.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="address"/> is a null reference.</exception>
		/// <exception cref="ArgumentException"><paramref name="address"/> is an empty string.</exception>
		public static ImapCriterion Bcc(string address) {
			if(address == null) {
				throw new ArgumentNullException("address");
			}
			if(address.Length == 0) {
				throw new ArgumentException("Parameter cannot be empty.", "address");
			}
			return CreateLeaf("BCC", address);
		}

		/// <summary>
		/// Gets a search criterion that searches for messages that have the specified text in the body section.
		/// </summary>
		/// <param name="queryTerm">Search string.</param>
		/// <returns>A search criterion that searches for messages that have the specified text in the body section.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="queryTerm"/> is a null reference.</exception>
		/// <exception cref="ArgumentException"><paramref name="queryTerm"/> is an empty string.</exception>
		public static ImapCriterion Body(string queryTerm) {
			if(queryTerm == null) {
				throw new ArgumentNullException("queryTerm");
			}
			if(queryTerm.Length == 0) {
				throw new ArgumentException("Parameter cannot be empty.", "queryTerm");
			}
			return CreateLeaf("BODY", queryTerm);
		}

		/// <summary>
		/// Returns false as soon as any string in the tree fails to round-trip through the
		/// encoding. Callers pass ascii as true; it is cleared when a character above 0x7F is
		/// found. Non-string values such as dates and sizes are not examined.
		/// </summary>
		internal bool CheckEncoding(Encoding encoding, ref bool ascii) {
			switch(_type) {
			case ImapCriterionType.And:
			case ImapCriterionType.Or:
			case ImapCriterionType.Not:
				for(int i = 0 ; i < _children.Length ; i++) {
					if(!_children[i].CheckEncoding(encoding, ref ascii)) {
						return false;
					}
				}
				return true;
			case ImapCriterionType.Leaf:
				for(int i = 0 ; i < _values.Length ; i++) {
					string s = _values[i] as string;
					if(s != null) {
						// Once ascii is false, later strings skip the per-character scan.
						if(ascii) {
							for(int j = 0 ; j < s.Length ; j++) {
								char c = s[j];
								if(c > (char)0x007F) {
									ascii = false;
									break;
								}
							}
						}
						// A character the encoding cannot represent comes back changed, so the
						// strings no longer compare equal.
						byte[] buffer = encoding.GetBytes(s);
						string s1 = encoding.GetString(buffer, 0, buffer.Length);
						if(s != s1) {
							return false;
						}
					}
				}
				return true;
			default:
				throw new Exception("Invalid use of method.");
			}
		}

		private static ImapCriterion[] CheckParameters(ImapCriterion[] parameters) {
			if(parameters == null) {
				throw new ArgumentNullException("parameters");
			}
			// A copy is built only when a null is present. Otherwise the caller's array itself
			// becomes the node's child array.
			if(Array.IndexOf(parameters, null) >= 0) {
				ArrayList list = new ArrayList();
				foreach(ImapCriterion criterion in parameters) {
					if(criterion != null) {
						list.Add(criterion);
					}
				}
				parameters = (ImapCriterion[])list.ToArray(typeof(ImapCriterion));
			}
			// An array made only of nulls ends up empty here and is rejected.
			if(parameters.Length == 0) {
				throw new ArgumentException("At least one search parameter must be specified.", "parameters");
			}
			return parameters;
		}

		private static ImapCriterion CreateLeaf(params object[] query) {
			return new ImapCriterion(query);
		}

		private static string Format(DateTime date) {
			// DateTime.Month runs from 1 to 12, hence the offset.
			string month = _months[date.Month - 1];
			// The day is padded to two digits and the year to four.
			return string.Format("{0:00}-{1}-{2:0000}", date.Day, month, date.Year);
		}

		/// <summary>
		/// Gets a search criterion that searches for messages with the specified text in the <b>From</b> header.
		/// </summary>
		/// <param name="address">Email address or text in the display name.</param>
		/// <returns>A search criterion that searches for messages with the specified text in the <b>From</b> header.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="address"/> is a null reference.</exception>
		/// <exception cref="ArgumentException"><paramref name="address"/> is an empty string.</exception>
		public static ImapCriterion From(string address) {
			if(address == null) {
				throw new ArgumentNullException("address");
			}
			if(address.Length == 0) {
				throw new ArgumentException("Parameter cannot be empty.", "address");
			}
			return CreateLeaf("FROM", address);
		}

		/// <summary>
		/// Gets a search criterion that searches for messages that have the specified text in the header or body.
		/// </summary>
		/// <param name="queryTerm">Search string.</param>
		/// <returns>A search criterion that searches for messages that have the specified text in the header or body.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="queryTerm"/> is a null reference.</exception>
		/// <exception cref="ArgumentException"><paramref name="queryTerm"/> is an empty string.</exception>
		public static ImapCriterion FullText(string queryTerm) {
			if(queryTerm == null) {
				throw new ArgumentNullException("queryTerm");
			}
			if(queryTerm.Length == 0) {
				throw new ArgumentException("Parameter cannot be empty.", "queryTerm");
			}
			return CreateLeaf("TEXT", queryTerm);
		}

		/// <summary>
		/// Searches for messages that have all of the specified message flags set.
		/// </summary>
		/// <param name="flags">Message flags.</param>
		/// <returns>A search criterion that searches for messages that have all of the specified message flags set.</returns>
		public static ImapCriterion HasFlagsAllOf(ImapMessageFlags flags) {
			ArrayList list = new ArrayList();
			// Terms are emitted in the order of these checks.
			if((flags & ImapMessageFlags.Answered) != 0) {
				list.Add(CreateLeaf("ANSWERED"));
			}
			if((flags & ImapMessageFlags.Deleted) != 0) {
				list.Add(CreateLeaf("DELETED"));
			}
			if((flags & ImapMessageFlags.Draft) != 0) {
				list.Add(CreateLeaf("DRAFT"));
			}
			if((flags & ImapMessageFlags.Flagged) != 0) {
				list.Add(CreateLeaf("FLAGGED"));
			}
			if((flags & ImapMessageFlags.Seen) != 0) {
				list.Add(CreateLeaf("SEEN"));
			}
			if((flags & ImapMessageFlags.Recent) != 0) {
				list.Add(CreateLeaf("RECENT"));
			}
			// With no flags, ALL is returned, because And would throw on an empty array.
			if(list.Count == 0) {
				return All;
			}
			return And((ImapCriterion[])list.ToArray(typeof(ImapCriterion)));
		}

		/// <summary>
		/// Searches for messages that do not have any of the specified message flags set.
		/// </summary>
		/// <param name="flags">Message flags.</param>
		/// <returns>A search criterion that searches for messages that do not have any of the specified message flags set.</returns>
		public static ImapCriterion DontHaveFlags(ImapMessageFlags flags) {
			ArrayList list = new ArrayList();
			if((flags & ImapMessageFlags.Answered) != 0) {
				list.Add(CreateLeaf("UNANSWERED"));
			}
			if((flags & ImapMessageFlags.Deleted) != 0) {
				list.Add(CreateLeaf("UNDELETED"));
			}
			if((flags & ImapMessageFlags.Draft) != 0) {
				list.Add(CreateLeaf("UNDRAFT"));
			}
			if((flags & ImapMessageFlags.Flagged) != 0) {
				list.Add(CreateLeaf("UNFLAGGED"));
			}
			if((flags & ImapMessageFlags.Seen) != 0) {
				list.Add(CreateLeaf("UNSEEN"));
			}
			if((flags & ImapMessageFlags.Recent) != 0) {
				// The negated form of Recent is OLD.
				list.Add(CreateLeaf("OLD"));
			}
			if(list.Count == 0) {
				return All;
			}
			return And((ImapCriterion[])list.ToArray(typeof(ImapCriterion)));
		}

		/// <summary>
		/// Gets a search criterion that searches for messages that have the specified text in the specified header.
		/// </summary>
		/// <param name="headerName">Header name.</param>
		/// <param name="queryTerm">The string to search for in the specified header.</param>
		/// <returns>A search criterion.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="queryTerm"/> is a null reference.</exception>
		/// <exception cref="ArgumentException"><paramref name="queryTerm"/> is an empty string.</exception>
		/// <exception cref="ArgumentException"><paramref name="headerName"/> contains invalid characters.</exception>
		public static ImapCriterion Header(string headerName, string queryTerm) {
			if(headerName == null) {
				// A null name is not rejected. It is treated as empty and passes the character
				// check.
				headerName = string.Empty;
			}
			if(queryTerm == null) {
				throw new ArgumentNullException("queryTerm");
			}
			if(queryTerm.Length == 0) {
				throw new ArgumentException("Parameter cannot be empty.", "queryTerm");
			}
			// Only ASCII letters, digits and '-' are accepted in a header name.
			for(int i = 0 ; i < headerName.Length ; i++) {
				char c = headerName[i];
				if(c >= 'a' && c <= 'z') {
					continue;
				}
				if(c >= 'A' && c <= 'Z') {
					continue;
				}
				if(c >= '0' && c <= '9') {
					continue;
				}
				if(c == '-') {
					continue;
				}
				throw new ArgumentException("Header name is invalid.", "headerName");
			}
			return CreateLeaf("HEADER", headerName, queryTerm);
		}

		/// <summary>
		/// Gets a search criterion that searches for messages that have the specified flag.
		/// </summary>
		/// <param name="keyword">A custom flag.</param>
		/// <exception cref="ArgumentNullException"><paramref name="keyword"/> is a null reference.</exception>
		/// <exception cref="ArgumentException"><paramref name="keyword"/> is an empty string.</exception>
		public static ImapCriterion Keyword(string keyword) {
			if(keyword == null) {
				throw new ArgumentNullException("keyword");
			}
			if(keyword.Length == 0) {
				throw new ArgumentException("Parameter cannot be empty.", "keyword");
			}
			ImapTools.CheckKeywords(new string[]{keyword});
			return CreateLeaf("KEYWORD", keyword);
		}

		/// <summary>
		/// Gets a search criterion that searches for messages that are in the specified message set.
		/// </summary>
		/// <param name="messageSet">Message set.</param>
		/// <returns>A search criterion that searches for messages that are in the specified message set.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="messageSet"/> is a null reference.</exception>
		/// <exception cref="ArgumentException"><paramref name="messageSet"/> is an empty message set.</exception>
		public static ImapCriterion MessageSet(ImapMessageIdCollection messageSet) {
			if(messageSet == null) {
				throw new ArgumentNullException("messageSet");
			}
			if(messageSet.Count == 0) {
				throw new ArgumentException("Message set cannot be empty.", "messageSet");
			}
			// A UID set is written as UID followed by the set. A plain sequence set forms a leaf
			// on its own, which Name reports as NUMBER.
			if(messageSet.IsUniqueIdSet) {
				return CreateLeaf("UID", messageSet);
			}
			return CreateLeaf(messageSet);
		}

		/// <summary>
		/// Gets a search criterion that searches for messages that do not match the specified criterion.
		/// </summary>
		/// <param name="parameter">Search criteria.</param>
		/// <returns>A search criterion that searches for messages that do not match the specified criterion.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="parameter"/> is a null reference.</exception>
		public static ImapCriterion Not(ImapCriterion parameter) {
			if(parameter == null) {
				throw new ArgumentNullException("parameter");
			}
			// No simplification is done, so Not(Not(x)) stays nested.
			return new ImapCriterion(ImapCriterionType.Not, parameter);
		}

		/// <summary>
		/// Gets a search criterion that searches for messages that do not have the specified text in the <b>Bcc</b> header.
		/// </summary>
		/// <param name="address">Email address or text in the display name.</param>
		/// <returns>A search criterion that searches for messages that do not have the specified text in the <b>Bcc</b> header.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="address"/> is a null reference.</exception>
		/// <exception cref="ArgumentException"><paramref name="address"/> is an empty string.</exception>
		public static ImapCriterion NotBcc(string address) {
			if(address == null) {
				throw new ArgumentNullException("address");
			}
			if(address.Length == 0) {
				throw new ArgumentException("Parameter cannot be empty.", "address");
			}
			// The result is a two-value leaf, so AddTo writes it in brackets: NOT (BCC address).
			return Not(CreateLeaf("BCC", address));
		}

		/// <summary>
		/// Gets a search criterion that searches for messages that do not have the specified text in the <b>Cc</b> header.
		/// </summary>
		/// <param name="address">Email address or text in the display name.</param>
		/// <returns>A search criterion that searches for messages that do not have the specified text in the <b>Cc</b> header.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="address"/> is a null reference.</exception>
		/// <exception cref="ArgumentException"><paramref name="address"/> is an empty string.</exception>
		public static ImapCriterion NotCC(string address) {
			if(address == null) {
				throw new ArgumentNullException("address");
			}
			if(address.Length == 0) {
				throw new ArgumentException("Parameter cannot be empty.", "address");
			}
			return Not(CreateLeaf("CC", address));
		}

		/// <summary>
		/// Gets a search criterion that searches for messages that do not have the specified text in the <b>From</b> header.
		/// </summary>
		/// <param name="address">Email address or text in the display name.</param>
		/// <returns>A search criterion that searches for messages that do not have the specified text in the <b>From</b> header.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="address"/> is a null reference.</exception>
		/// <exception cref="ArgumentException"><paramref name="address"/> is an empty string.</exception>
		public static ImapCriterion NotFrom(string address) {
			if(address == null) {
				throw new ArgumentNullException("address");
			}
			if(address.Length == 0) {
				throw new ArgumentException("Parameter cannot be empty.", "address");
			}
			return Not(CreateLeaf("FROM", address));
		}

		/// <summary>
		/// Gets a search criterion that searches for messages that do not have the specified flag.
		/// </summary>
		/// <param name="keyword">A custom flag.</param>
		/// <exception cref="ArgumentNullException"><paramref name="keyword"/> is a null reference.</exception>
		/// <exception cref="ArgumentException"><paramref name="keyword"/> is an empty string.</exception>
		public static ImapCriterion NotKeyword(string keyword) {
			if(keyword == null) {
				throw new ArgumentNullException("keyword");
			}
			if(keyword.Length == 0) {
				throw new ArgumentException("Parameter cannot be empty.", "keyword");
			}
			ImapTools.CheckKeywords(new string[]{keyword});
			return CreateLeaf("UNKEYWORD", keyword);
		}

		/// <summary>
		/// Gets a search criterion that searches for messages that do not have the specified text in the <b>To</b> header.
		/// </summary>
		/// <param name="address">Email address or text in the display name.</param>
		/// <returns>A search criterion that searches for messages that do not have the specified text in the <b>To</b> header.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="address"/> is a null reference.</exception>
		/// <exception cref="ArgumentException"><paramref name="address"/> is an empty string.</exception>
		public static ImapCriterion NotTo(string address) {
			if(address == null) {
				throw new ArgumentNullException("address");
			}
			if(address.Length == 0) {
				throw new ArgumentException("Parameter cannot be empty.", "address");
			}
			return Not(CreateLeaf("TO", address));
		}

		/// <summary>
		/// Gets a criterion that is a combination of the specified criteria with the logical <b>OR</b> operator.
		/// </summary>
		/// <param name="parameters">Search criteria.</param>
		/// <returns>A search criteria that a combination of the specified criteria with the logical <b>OR</b> operator.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="parameters"/> is null.</exception>
		/// <exception cref="ArgumentException"><paramref name="parameters"/> is empty array.</exception>
		public static ImapCriterion Or(params ImapCriterion[] parameters) {
			parameters = CheckParameters(parameters);
			if(parameters.Length == 1) {
				return parameters[0];
			}
			return new ImapCriterion(ImapCriterionType.Or, parameters);
		}

		/// <summary>
		/// Writes children from left (inclusive) to right (exclusive) as a balanced tree of binary
		/// ORs.
		/// </summary>
		private void OrAddTo(IList list, bool useHeaderAddressSearch, int left, int right) {
			int count = right - left;
			if(count <= 0) {
				throw new Exception("Invalid use of method.");
			}
			if(count == 1) {
				_children[left].AddTo(list, useHeaderAddressSearch);
			}
			else if(count == 2) {
				list.Add("OR");
				list.Add(ImapSpecialString.LeftBracket);
				_children[left].AddTo(list, useHeaderAddressSearch);
				list.Add(ImapSpecialString.RightBracket);
				list.Add(ImapSpecialString.LeftBracket);
				_children[left + 1].AddTo(list, useHeaderAddressSearch);
				list.Add(ImapSpecialString.RightBracket);
			}
			else {
				// With five children a to e, the split is at index 2, giving OR (OR (a) (b)) (OR
				// (c) (OR (d) (e))). Nesting depth grows with the logarithm of the child count,
				// not linearly.
				int center = (left + right) / 2;
				list.Add("OR");
				list.Add(ImapSpecialString.LeftBracket);
				OrAddTo(list, useHeaderAddressSearch, left, center);
				list.Add(ImapSpecialString.RightBracket);
				list.Add(ImapSpecialString.LeftBracket);
				OrAddTo(list, useHeaderAddressSearch, center, right);
				list.Add(ImapSpecialString.RightBracket);
			}
		}

		/// <summary>
		/// Gets a search criterion that searches for messages that were sent on the specified date.
		/// </summary>
		/// <param name="on">Date/time.</param>
		/// <returns>A search criterion that searches for messages that were sent on the specified date.</returns>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="on"/> is less than 1/1/1970.</exception>
		public static ImapCriterion Sent(DateTime on) {
			if(on.Year < 1970) {
				throw new ArgumentOutOfRangeException("on", "Argument is out of range of valid values.");
			}
			return CreateLeaf("SENTON", on);
		}

		/// <summary>
		/// Gets a search criterion that searches for messages that were sent between the specified dates.
		/// </summary>
		/// <param name="since">Start of the range.</param>
		/// <param name="before">End of the range.</param>
		/// <returns>A search criterion that searches for messages that were sent between the specified dates.</returns>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="since"/> is less than 1/1/1970.</exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="before"/> is less than 1/1/1970.</exception>
		/// <exception cref="ArgumentException"><paramref name="since"/> is greater than <paramref name="before"/>.</exception>
		public static ImapCriterion Sent(DateTime since, DateTime before) {
			since = since.Date;
			before = before.Date;
			if(since > before) {
				throw new ArgumentException("Lower bound is greater that upper bound.", "since");
			}
			// The same range rules as ArrivedBetween apply here, but the SENT terms match on the
			// message's Date header rather than its arrival date.
			if(since.Year < 1970 && since != MaxDate) {
				throw new ArgumentOutOfRangeException("since", "Argument is out of range of valid values.");
			}
			if(before.Year < 1970) {
				throw new ArgumentOutOfRangeException("before", "Argument is out of range of valid values.");
			}
			if(since == before) {
				return Sent(since);
			}
			if(since > MaxDate) {
				if(before < MinDate) {
					return And(CreateLeaf("SENTSINCE", since), CreateLeaf("SENTBEFORE", before));
				}
				return CreateLeaf("SENTSINCE", since);
			}
			else if(before < MinDate) {
				return CreateLeaf("SENTBEFORE", before);
			}
			return All;
		}

		/// <summary>
		/// Gets a search criterion that searches for messages larger and smaller than the specified sizes.
		/// </summary>
		/// <param name="min">Inclusive minimum message size in octets.</param>
		/// <param name="max">Inclusive maximum message size in octets.</param>
		/// <returns>A search criterion that searches for message larger and smaller than the specified sizes.</returns>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="min"/> is less than zero.</exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="max"/> is less than zero.</exception>
		/// <exception cref="ArgumentException"><paramref name="min"/> is greater than <paramref name="max"/>.</exception>
		public static ImapCriterion Size(long min, long max) {
			if(min < 0) {
				throw new ArgumentOutOfRangeException("min", "Argument is out of range of valid values.");
			}
			if(max < 0) {
				throw new ArgumentOutOfRangeException("max", "Argument is out of range of valid values.");
			}
			if(min > max) {
				throw new ArgumentException("Lower bound is greater that upper bound.", "min");
			}
			// The bounds are inclusive but LARGER and SMALLER are strict, so both are widened by
			// one. Size(100, 200) emits LARGER 99 SMALLER 201.
			min--;
			// Int64.MaxValue is left as is, which avoids overflow and marks an open upper bound.
			if(max < Int64.MaxValue) {
				max++;
			}
			// A min of 0 becomes -1 and adds no LARGER term.
			if(min > 0) {
				if(max < Int64.MaxValue) {
					return And(CreateLeaf("LARGER", min), CreateLeaf("SMALLER", max));
				}
				return CreateLeaf("LARGER", min);
			}
			else if(max < Int64.MaxValue) {
				return CreateLeaf("SMALLER", max);
			}
			// With neither bound limiting anything, every message matches.
			return All;
		}

		/// <summary>
		/// Gets a search criterion that searches for messages with the specified text in the <b>Cc</b> header.
		/// </summary>
		/// <param name="address">Email address or text in the display name.</param>
		/// <returns>A search criterion that searches for messages with the specified text in the <b>Cc</b> header.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="address"/> is a null reference.</exception>
		/// <exception cref="ArgumentException"><paramref name="address"/> is an empty string.</exception>
		public static ImapCriterion CC(string address) {
			if(address == null) {
				throw new ArgumentNullException("address");
			}
			if(address.Length == 0) {
				throw new ArgumentException("Parameter cannot be empty.", "address");
			}
			return CreateLeaf("CC", address);
		}

		/// <summary>
		/// Gets a search criterion that searches for messages that have the specified text in the <b>Subject</b> header.
		/// </summary>
		/// <param name="queryTerm">Search string.</param>
		/// <returns>A search criterion that searches for messages that have the specified text in the <b>Subject</b> header.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="queryTerm"/> is a null reference.</exception>
		/// <exception cref="ArgumentException"><paramref name="queryTerm"/> is an empty string.</exception>
		public static ImapCriterion SubjectHas(string queryTerm) {
			if(queryTerm == null) {
				throw new ArgumentNullException("queryTerm");
			}
			if(queryTerm.Length == 0) {
				throw new ArgumentException("Parameter cannot be empty.", "queryTerm");
			}
			return CreateLeaf("SUBJECT", queryTerm);
		}

		/// <summary>
		/// Gets a search criterion that searches for messages with the specified text in the <b>To</b> header.
		/// </summary>
		/// <param name="address">Email address or text in the display name.</param>
		/// <returns>A search criterion that searches for messages with the specified text in the <b>To</b> header.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="address"/> is a null reference.</exception>
		/// <exception cref="ArgumentException"><paramref name="address"/> is an empty string.</exception>
		public static ImapCriterion To(string address) {
			if(address == null) {
				throw new ArgumentNullException("address");
			}
			if(address.Length == 0) {
				throw new ArgumentException("Parameter cannot be empty.", "address");
			}
			return CreateLeaf("TO", address);
		}

		/// <summary>
		/// Returns a string that represents the current <see cref="ImapCriterion"/>.
		/// </summary>
		/// <returns>A string that represents the current <see cref="ImapCriterion"/>.</returns>
		public override string ToString() {
			ArrayList list = new ArrayList();
			// The FROM/TO/CC/BCC rewrite to HEADER is never applied in this text.
			AddTo(list, false);
			StringBuilder sb = new StringBuilder();
			for(int i = 0 ; i < list.Count ; i++) {
				// Markers are compared by reference to the shared bracket instances. No space is
				// written after "(" or before ")", giving text such as OR (FROM a) (TO b).
				if(i > 0 && list[i - 1] != (object)ImapSpecialString.LeftBracket
					  && list[i] != (object)ImapSpecialString.RightBracket) {
					sb.Append(' ');
				}
				string s = list[i] as string;
				if(s != null) {
					// Only plain strings go through QuoteIfNeeded; bracket markers and other
					// objects are appended as their own text.
					sb.Append(ImapTools.QuoteIfNeeded(s));
				}
				else {
					sb.Append(list[i]);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Combines the specified search criteria with the logical <b>OR</b> operator.
		/// </summary>
		/// <param name="a">Search criteria.</param>
		/// <param name="b">Search criteria.</param>
		/// <returns>A search criteria that is a combination of the specified criteria with the logical <b>OR</b> operator.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="a"/> is null.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="b"/> is null.</exception>
		public static ImapCriterion operator |(ImapCriterion a, ImapCriterion b) {
			// These operators delegate to Or and And, so they share the same null filtering and
			// single-operand unwrapping.
			return Or(a, b);
		}

		/// <summary>
		/// Combines the specified search criteria with the logical <b>AND</b> operator.
		/// </summary>
		/// <param name="a">Search criteria.</param>
		/// <param name="b">Search criteria.</param>
		/// <returns>A search criteria that is a combination of the specified criteria with the logical <b>AND</b> operator.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="a"/> is null.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="b"/> is null.</exception>
		public static ImapCriterion operator &(ImapCriterion a, ImapCriterion b) {
			return And(a, b);
		}

		/// <summary>
		/// Combines the specified search criteria with the logical <b>AND</b> operator.
		/// </summary>
		/// <param name="a">Search criteria.</param>
		/// <param name="b">Search criteria.</param>
		/// <returns>A search criteria that is a combination of the specified criteria with the logical <b>AND</b> operator.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="a"/> is null.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="b"/> is null.</exception>
		public static ImapCriterion operator +(ImapCriterion a, ImapCriterion b) {
			return And(a, b);
		}
	}
}
