/*
 * Builds IMAP SEARCH criteria as an immutable tree and turns that tree into the ordered list of
 * tokens a search command needs. Public factory methods and the |, & and + operators check their
 * inputs and produce either leaves (a keyword plus its arguments) or And, Or and Not nodes over
 * child criteria. AppendTo walks the tree depth first and emits tokens, with c_DV.c_ONG and
 * c_DV.c_PNG markers around the operands of OR and around a complex NOT operand. ToString reuses
 * AppendTo to produce readable text, and CanEncode walks the same tree to check that every string
 * argument survives a given Encoding.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Text;
namespace ComponentPro.Net.Mail {
	public class ImapCriterion {
		/// <summary>
		/// Sentinels for an unbounded range: a since equal to minDate drops the lower bound, and a
		/// before at maxDate or later drops the upper bound; the static constructor sets both.
		/// </summary>
		private static readonly DateTime minDate;
		private static readonly DateTime maxDate;
		private readonly ImapSearchParameterType type;
		/// <summary>
		/// Only And, Or and Not nodes have children, and only leaves have arguments, so each node
		/// leaves one of these two fields null.
		/// </summary>
		private readonly ImapCriterion[] children;
		private readonly object[] arguments;
		/// <summary>
		/// Indexed by DateTime.Month - 1 in FormatDate, so month 1 maps to index 0.
		/// </summary>
		private static readonly string[] monthNames = new string[] {"Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"};

		public ImapSearchParameterType Type {
			get { return type; }
		}

		public int ChildCount {
			get { return (children == null) ? 0 : children.Length; }
		}

		public ImapCriterion this[int index] {
			get { return children[index]; }
		}

		/// <summary>
		/// A leaf created from a bare sequence-number ImapMessageSet has no string first argument,
		/// so it reports "NUMBER" instead of a keyword; non-leaf nodes report null.
		/// </summary>
		public string Name {
			get {
				if (type != ImapSearchParameterType.Leaf)
					return null;
				string name = arguments[0] as string;
				return (name != null) ? name : "NUMBER";
			}
		}

		/// <summary>
		/// A message set is returned as is, keyword-only leaves such as SEEN give null, HEADER
		/// leaves give the header name and the term as a two-element array, and all other leaves
		/// give their second argument (for UID leaves, the message set).
		/// </summary>
		public object Value {
			get {
				if (type != ImapSearchParameterType.Leaf)
					return null;
				if (arguments[0] is ImapMessageSet)
					return arguments[0];
				if (arguments.Length == 1)
					return null;
				if (Name == "HEADER")
					return new string[] {(string) arguments[1], (string) arguments[2]};
				return arguments[1];
			}
		}

		private ImapCriterion(ImapSearchParameterType criterionType, params ImapCriterion[] childCriteria) {
			type = criterionType;
			children = childCriteria;
		}

		/// <summary>
		/// The first argument is the search keyword or an ImapMessageSet, and the arguments after
		/// it are that keyword's operands in the order they are emitted.
		/// </summary>
		private ImapCriterion(params object[] args) {
			type = ImapSearchParameterType.Leaf;
			arguments = args;
		}

		private static ImapCriterion CreateLeaf(params object[] args) {
			return new ImapCriterion(args);
		}

		/// <summary>
		/// Recurses through every child, and for leaves checks each string argument. asciiOnly is
		/// passed by reference through the whole walk, so a single non-ASCII character anywhere in
		/// the tree clears it for the caller. The method returns false at the first string that
		/// does not survive the encoding.
		/// </summary>
		internal bool CanEncode(Encoding encoding, ref bool asciiOnly) {
			switch (type) {
				case ImapSearchParameterType.And:
				case ImapSearchParameterType.Or:
				case ImapSearchParameterType.Not:
					for (int i = 0; i < children.Length; i++)
						if (!children[i].CanEncode(encoding, ref asciiOnly))
							return false;
					return true;
				case ImapSearchParameterType.Leaf:
					for (int i = 0; i < arguments.Length; i++)
					{
						string str = arguments[i] as string;
						if (str != null)
						{
							// Once asciiOnly is false, the character scan is skipped for the rest
							// of the walk.
							if (asciiOnly)
							{
								for (int j = 0; j < str.Length; j++)
								{
									char c = str[j];
									if (c > '\x007f')
									{
										asciiOnly = false;
										break;
									}
								}
							}
							// Round-trips the string through the encoding. Characters the encoding
							// cannot represent come back changed, so the comparison below fails.
							byte[] bytes = encoding.GetBytes(str);
							string str2 = encoding.GetString(bytes, 0, bytes.Length);
							if (str != str2)
							{
								return false;
							}
						}
					}
					return true;
			}
			// Reached only for a node type outside the four handled cases.
			throw new Exception("Invalid use of method.");
		}

		/// <summary>
		/// Emits the tokens for this node into list: strings, formatted dates, and c_DV values that
		/// are kept as objects. An AND is implicit in a search command, so its children are simply
		/// emitted one after another.
		/// </summary>
		internal void AppendTo(IList list, bool useHeaderForm) {
			switch (type) {
				case ImapSearchParameterType.And:
					// The And and Or factories collapse a single operand into the operand itself,
					// so nodes built by this class always have at least two children here.
					if (children.Length < 2)
						throw new Exception("Invalid count of arguments.");
					for (int i = 0; i < children.Length; i++)
						children[i].AppendTo(list, useHeaderForm);
					break;
				case ImapSearchParameterType.Or:
					if (children.Length < 2)
						throw new Exception("Invalid count of arguments.");
					// An OR token takes exactly two operands, so more than two children are split
					// recursively by AppendOr.
					AppendOr(list, useHeaderForm, 0, children.Length);
					break;
				case ImapSearchParameterType.Not:
					if (children.Length != 1)
						throw new Exception("Invalid count of arguments.");
					// A one-argument leaf such as SEEN is negated without markers; any other
					// child, including a leaf with operands, is wrapped between c_ONG and c_PNG.
					if (children[0].Type == ImapSearchParameterType.Leaf && children[0].arguments.Length == 1) {
						list.Add("NOT");
						children[0].AppendTo(list, useHeaderForm);
					} else {
						list.Add("NOT");
						list.Add(c_DV.c_ONG);
						children[0].AppendTo(list, useHeaderForm);
						list.Add(c_DV.c_PNG);
					}
					break;
				case ImapSearchParameterType.Leaf:
					// In header form, FROM, TO, CC and BCC are sent as HEADER with the same field
					// name, for example HEADER FROM term instead of FROM term. Every other keyword
					// takes the normal path below.
					if (useHeaderForm) {
						string name = arguments[0] as string;
						switch (name) {
							case "FROM":
							case "TO":
							case "CC":
							case "BCC":
								list.Add("HEADER");
								list.Add(name);
								list.Add(arguments[1]);
								return;
						}
					}
					for (int i = 0; i < arguments.Length; i++) {
						object value = arguments[i];
						// A DateTime becomes dd-Mon-yyyy, a c_DV is added as the object itself,
						// and any other value, such as a number or a message set, is added through
						// ToString.
						if (value is DateTime)
							list.Add(FormatDate((DateTime) value));
						else if (value is c_DV)
							list.Add(value);
						else
							list.Add(value.ToString());
					}
					break;
				default:
					throw new Exception("Invalid use of method.");
			}
		}

		/// <summary>
		/// Emits children[start..end) as nested two-operand ORs. For example, five children give OR
		/// (c0 OR... no markers needed beyond the split: OR (OR (c0) (c1)) (OR (c2) (OR (c3)
		/// (c4)))).
		/// </summary>
		private void AppendOr(IList list, bool useHeaderForm, int start, int end) {
			int count = end - start;
			if (count <= 0)
				throw new Exception("Invalid use of method.");
			if (count == 1)
				children[start].AppendTo(list, useHeaderForm);
			else if (count == 2) {
				list.Add("OR");
				list.Add(c_DV.c_ONG);
				children[start].AppendTo(list, useHeaderForm);
				list.Add(c_DV.c_PNG);
				list.Add(c_DV.c_ONG);
				children[start + 1].AppendTo(list, useHeaderForm);
				list.Add(c_DV.c_PNG);
			} else {
				// Splits at the midpoint so that the nesting depth grows with the logarithm of the
				// child count; with start 2 and end 5 the middle is 3, which gives one child on
				// the left and two on the right.
				int middle = (start + end) / 2;
				list.Add("OR");
				list.Add(c_DV.c_ONG);
				AppendOr(list, useHeaderForm, start, middle);
				list.Add(c_DV.c_PNG);
				list.Add(c_DV.c_ONG);
				AppendOr(list, useHeaderForm, middle, end);
				list.Add(c_DV.c_PNG);
			}
		}

		/// <summary>
		/// Always uses the plain form, never header form. String tokens are passed through
		/// c_JV.c_HZE, and marker objects are appended directly.
		/// </summary>
		public override string ToString() {
			ArrayList items = new ArrayList();
			AppendTo(items, false);
			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < items.Count; i++) {
				// A space separates tokens, except directly after a c_ONG marker and directly
				// before a c_PNG marker. The markers are compared by reference.
				if (((i > 0) && (items[i - 1] != (object) c_DV.c_ONG)) && (items[i] != (object) c_DV.c_PNG))
					builder.Append(' ');
				string str = items[i] as string;
				if (str != null)
					builder.Append(c_JV.c_HZE(str));
				else
					builder.Append(items[i]);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Copies the array only when it contains a null. It throws if the array itself is null or
		/// if no criteria remain after filtering, so And(null, x) yields x.
		/// </summary>
		private static ImapCriterion[] RemoveNulls(ImapCriterion[] parameters) {
			if (parameters == null)
				throw new ArgumentNullException("parameters");
			if (Array.IndexOf(parameters, null, 0, parameters.Length) >= 0) {
				ArrayList list = new ArrayList();
				foreach (ImapCriterion parameter in parameters)
					if (parameter != null)
						list.Add(parameter);
				parameters = (ImapCriterion[]) list.ToArray(typeof(ImapCriterion));
			}
			if (parameters.Length == 0)
				throw new ArgumentException("At least one search parameter must be specified.", "parameters");
			return parameters;
		}

		/// <summary>
		/// The |, &amp; and + operators go through Or and And, so null operands are dropped and a
		/// single remaining operand is returned unchanged.
		/// </summary>
		public static ImapCriterion operator |(ImapCriterion a, ImapCriterion b) {
			return Or(a, b);
		}

		public static ImapCriterion operator &(ImapCriterion a, ImapCriterion b) {
			return And(a, b);
		}

		public static ImapCriterion operator +(ImapCriterion a, ImapCriterion b) {
			return And(a, b);
		}

		/// <summary>
		/// With one criterion left after removing nulls, that criterion is returned itself and no
		/// And node is created.
		/// </summary>
		public static ImapCriterion And(params ImapCriterion[] parameters) {
			parameters = RemoveNulls(parameters);
			if (parameters.Length == 1)
				return parameters[0];
			return new ImapCriterion(ImapSearchParameterType.And, parameters);
		}

		public static ImapCriterion Or(params ImapCriterion[] parameters) {
			parameters = RemoveNulls(parameters);
			if (parameters.Length == 1)
				return parameters[0];
			return new ImapCriterion(ImapSearchParameterType.Or, parameters);
		}

		public static ImapCriterion Not(ImapCriterion parameter) {
			if (parameter == null)
				throw new ArgumentNullException("parameter");
			return new ImapCriterion(ImapSearchParameterType.Not, new ImapCriterion[] {parameter});
		}

		/// <summary>
		/// Years before 1970 are rejected.
		/// </summary>
		public static ImapCriterion ArrivedOn(DateTime on) {
			if (on.Year < 1970)
				throw c_W1.c_ELG("on", on, "Argument is out of range of valid values.");
			return CreateLeaf("ON", on);
		}

		/// <summary>
		/// Both bounds are truncated to whole days first. SINCE is emitted with since and BEFORE
		/// with before, so for example days 1 and 5 of a month give SINCE day 1 and BEFORE day 5.
		/// </summary>
		public static ImapCriterion ArrivedBetween(DateTime since, DateTime before) {
			since = since.Date;
			before = before.Date;
			if (since > before)
				throw new ArgumentException("Lower bound is greater that upper bound.", "since");
			// A year before 1970 is allowed only for the minDate sentinel, which means there is no
			// lower bound.
			if ((since.Year < 1970) && (since != minDate))
				throw c_W1.c_ELG("since", since, "Argument is out of range of valid values.");
			if (before.Year < 1970)
				throw c_W1.c_ELG("before", before, "Argument is out of range of valid values.");
			// Equal days become a single ON leaf.
			if (since == before)
				return ArrivedOn(since);
			// Each bound is emitted only if it limits the range. With neither bound present, the
			// result is ALL.
			if (since > minDate) {
				if (before < maxDate)
					return And(CreateLeaf("SINCE", since), CreateLeaf("BEFORE", before));
				return CreateLeaf("SINCE", since);
			} else {
				if (before < maxDate)
					return CreateLeaf("BEFORE", before);
				return All;
			}
		}

		public static ImapCriterion SentOn(DateTime on) {
			if (on.Year < 1970)
				throw c_W1.c_ELG("on", on, "Argument is out of range of valid values.");
			return CreateLeaf("SENTON", on);
		}

		public static ImapCriterion SentBetween(DateTime since, DateTime before) {
			since = since.Date;
			before = before.Date;
			if (since > before)
				throw new ArgumentException("Lower bound is greater that upper bound.", "since");
			if ((since.Year < 1970) && (since != minDate))
				throw c_W1.c_ELG("since", since, "Argument is out of range of valid values.");
			if (before.Year < 1970)
				throw c_W1.c_ELG("before", before, "Argument is out of range of valid values.");
			if (since == before)
				return SentOn(since);
			if (since > minDate) {
				if (before < maxDate)
					return And(CreateLeaf("SENTSINCE", since), CreateLeaf("SENTBEFORE", before));
				return CreateLeaf("SENTSINCE", since);
			} else {
				if (before < maxDate)
					return CreateLeaf("SENTBEFORE", before);
				return All;
			}
		}

		/// <summary>
		/// Turns the inclusive range [min, max] into exclusive LARGER and SMALLER operands. For
		/// example, 100 and 200 become LARGER 99 and SMALLER 201.
		/// </summary>
		public static ImapCriterion SizeBetween(long min, long max) {
			if (min < 0L)
				throw c_W1.c_ELG("min", min, "Argument is out of range of valid values.");
			if (max < 0L)
				throw c_W1.c_ELG("max", max, "Argument is out of range of valid values.");
			if (min > max)
				throw new ArgumentException("Lower bound is greater that upper bound.", "min");
			// min is at least 0 here, so it cannot underflow, and max is incremented only below
			// long.MaxValue, so it cannot overflow.
			min--;
			if (max < long.MaxValue)
				max++;
			// For min 0, the operand becomes -1 and the LARGER leaf is omitted. For max
			// long.MaxValue, SMALLER is omitted, and when both are omitted the result is ALL.
			if (min > 0L) {
				if (max < long.MaxValue)
					return And(CreateLeaf("LARGER", min), CreateLeaf("SMALLER", max));
				return CreateLeaf("LARGER", min);
			} else {
				if (max < long.MaxValue)
					return CreateLeaf("SMALLER", max);
				return All;
			}
		}

		public static ImapCriterion SubjectHas(string queryTerm) {
			if (queryTerm == null)
				throw new ArgumentNullException("queryTerm");
			if (queryTerm.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "queryTerm");
			return CreateLeaf("SUBJECT", queryTerm);
		}

		public static ImapCriterion BodyOrHeadersContain(string queryTerm) {
			if (queryTerm == null)
				throw new ArgumentNullException("queryTerm");
			if (queryTerm.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "queryTerm");
			return CreateLeaf("TEXT", queryTerm);
		}

		public static ImapCriterion BodyContains(string queryTerm) {
			if (queryTerm == null)
				throw new ArgumentNullException("queryTerm");
			if (queryTerm.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "queryTerm");
			return CreateLeaf("BODY", queryTerm);
		}

		/// <summary>
		/// A null header name is treated as empty and passes the character check.
		/// </summary>
		public static ImapCriterion HeaderContains(string headerName, string queryTerm) {
			if (headerName == null)
				headerName = "";
			if (queryTerm == null)
				throw new ArgumentNullException("queryTerm");
			if (queryTerm.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "queryTerm");
			// Only ASCII letters, digits and '-' are accepted in a header name.
			for (int i = 0; i < headerName.Length; i++) {
				char c = headerName[i];
				if (!(((c >= 'a') && (c <= 'z')) || ((c >= 'A') && (c <= 'Z')) || ((c >= '0') && (c <= '9')) || (c == '-')))
					throw new ArgumentException("Header name is invalid.", "headerName");
			}
			return CreateLeaf("HEADER", headerName, queryTerm);
		}

		public static ImapCriterion From(string address) {
			if (address == null)
				throw new ArgumentNullException("address");
			if (address.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "address");
			return CreateLeaf("FROM", address);
		}

		public static ImapCriterion To(string address) {
			if (address == null)
				throw new ArgumentNullException("address");
			if (address.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "address");
			return CreateLeaf("TO", address);
		}

		public static ImapCriterion Cc(string address) {
			if (address == null)
				throw new ArgumentNullException("address");
			if (address.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "address");
			return CreateLeaf("CC", address);
		}

		public static ImapCriterion Bcc(string address) {
			if (address == null)
				throw new ArgumentNullException("address");
			if (address.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "address");
			return CreateLeaf("BCC", address);
		}

		public static ImapCriterion Keyword(string keyword) {
			if (keyword == null)
				throw new ArgumentNullException("keyword");
			if (keyword.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "keyword");
			c_JV.c_JQG(keyword);
			return CreateLeaf("KEYWORD", keyword);
		}

		public static ImapCriterion NotKeyword(string keyword) {
			if (keyword == null)
				throw new ArgumentNullException("keyword");
			if (keyword.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "keyword");
			c_JV.c_JQG(keyword);
			return CreateLeaf("UNKEYWORD", keyword);
		}

		/// <summary>
		/// An empty set is rejected. A UID set is prefixed with the UID keyword, while a
		/// sequence-number set is stored as the leaf's only argument.
		/// </summary>
		public static ImapCriterion MessageSet(ImapMessageSet messageSet) {
			if (messageSet == null)
				throw new ArgumentNullException("messageSet");
			if (messageSet.Count == 0)
				throw new ArgumentException("Message set cannot be empty.", "messageSet");
			if (messageSet.IsUniqueIdSet)
				return CreateLeaf("UID", messageSet);
			return CreateLeaf(messageSet);
		}

		/// <summary>
		/// Wraps a single-operand leaf, so AppendTo emits NOT FROM term without markers; NotTo,
		/// NotCc and NotBcc do the same.
		/// </summary>
		public static ImapCriterion NotFrom(string address) {
			if (address == null)
				throw new ArgumentNullException("address");
			if (address.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "address");
			return Not(CreateLeaf("FROM", address));
		}

		public static ImapCriterion NotTo(string address) {
			if (address == null)
				throw new ArgumentNullException("address");
			if (address.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "address");
			return Not(CreateLeaf("TO", address));
		}

		public static ImapCriterion NotCc(string address) {
			if (address == null)
				throw new ArgumentNullException("address");
			if (address.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "address");
			return Not(CreateLeaf("CC", address));
		}

		public static ImapCriterion NotBcc(string address) {
			if (address == null)
				throw new ArgumentNullException("address");
			if (address.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "address");
			return Not(CreateLeaf("BCC", address));
		}

		/// <summary>
		/// Each set flag adds one leaf, and flags not tested here are ignored.
		/// </summary>
		public static ImapCriterion HasFlags(ImapMessageFlags flags) {
			ArrayList list = new ArrayList();
			if ((flags & ImapMessageFlags.Answered) != 0)
				list.Add(CreateLeaf("ANSWERED"));
			if ((flags & ImapMessageFlags.Deleted) != 0)
				list.Add(CreateLeaf("DELETED"));
			if ((flags & ImapMessageFlags.Draft) != 0)
				list.Add(CreateLeaf("DRAFT"));
			if ((flags & ImapMessageFlags.Flagged) != 0)
				list.Add(CreateLeaf("FLAGGED"));
			if ((flags & ImapMessageFlags.Seen) != 0)
				list.Add(CreateLeaf("SEEN"));
			if ((flags & ImapMessageFlags.Recent) != 0)
				list.Add(CreateLeaf("RECENT"));
			// No recognised flag yields ALL, and exactly one leaf is returned by And without being
			// wrapped.
			if (list.Count == 0)
				return All;
			return And((ImapCriterion[]) list.ToArray(typeof(ImapCriterion)));
		}

		public static ImapCriterion DontHaveFlags(ImapMessageFlags flags) {
			ArrayList list = new ArrayList();
			if ((flags & ImapMessageFlags.Answered) != 0)
				list.Add(CreateLeaf("UNANSWERED"));
			if ((flags & ImapMessageFlags.Deleted) != 0)
				list.Add(CreateLeaf("UNDELETED"));
			if ((flags & ImapMessageFlags.Draft) != 0)
				list.Add(CreateLeaf("UNDRAFT"));
			if ((flags & ImapMessageFlags.Flagged) != 0)
				list.Add(CreateLeaf("UNFLAGGED"));
			if ((flags & ImapMessageFlags.Seen) != 0)
				list.Add(CreateLeaf("UNSEEN"));
			// The negation of Recent is the OLD keyword, not a negated RECENT.
			if ((flags & ImapMessageFlags.Recent) != 0)
				list.Add(CreateLeaf("OLD"));
			if (list.Count == 0)
				return All;
			return And((ImapCriterion[]) list.ToArray(typeof(ImapCriterion)));
		}

		/// <summary>
		/// Each access returns a new leaf instance.
		/// </summary>
		public static ImapCriterion Recent {
			get { return CreateLeaf("RECENT"); }
		}

		public static ImapCriterion Deleted {
			get { return CreateLeaf("DELETED"); }
		}

		public static ImapCriterion New {
			get { return CreateLeaf("NEW"); }
		}

		public static ImapCriterion NotRecent {
			get { return CreateLeaf("OLD"); }
		}

		public static ImapCriterion NotSeen {
			get { return CreateLeaf("UNSEEN"); }
		}

		/// <summary>
		/// Same leaf as NotSeen: UNSEEN.
		/// </summary>
		public static ImapCriterion Unread {
			get { return NotSeen; }
		}

		public static ImapCriterion All {
			get { return CreateLeaf("ALL"); }
		}

		/// <summary>
		/// The output is culture-independent: day 5 of month 3 gives "05-Mar-" followed by the
		/// four-digit year.
		/// </summary>
		private static string FormatDate(DateTime date) {
			string month = monthNames[date.Month - 1];
			return string.Format(CultureInfo.InvariantCulture, "{0:00}-{1}-{2:0000}", date.Day, month, date.Year);
		}

		/// <summary>
		/// Date truncates the extreme values to midnight, matching the truncated bounds that
		/// ArrivedBetween and SentBetween compare against these sentinels.
		/// </summary>
		static ImapCriterion() {
			minDate = DateTime.MinValue.Date;
			maxDate = DateTime.MaxValue.Date;
		}
	}
}
