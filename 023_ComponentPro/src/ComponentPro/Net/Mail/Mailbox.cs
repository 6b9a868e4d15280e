namespace ComponentPro.Net.Mail {
	using System;
	using System.Globalization;

	/// <summary>
	/// Represents IMAP mailbox (folder) informations.
	/// </summary>
	public class Mailbox {

		#region " Private member fields. "
		private string _name; //mailbox name
		[Flags]
		private enum MailboxAttributes : int {
			None = 0x0,
			NoInferiors = 0x01,
			NoSelect = 0x02,
			Marked = 0x4,
			Unmarked = 0x8,
			HasChildren = 0x10,
			HasNoChildren = 0x20
		}
		private MailboxAttributes _attributes; //attributes
		private int _totalCount; //total message count
		private int _recentCount; //recent message count
		
		private uint _uidNext; //UID Next
		private uint _uidValidity; //UID Validity
		private int _firstUnseen; //first seen session.
		private int _unseenCount; //Unseen count in current session
		private bool _isCurrentFolder;

		private readonly bool _readOnly = true; //read-only ? 
		private ImapMessageFlags _permanentFlags = ImapMessageFlags.Seen | ImapMessageFlags.Answered | ImapMessageFlags.Flagged | 
			ImapMessageFlags.Deleted | ImapMessageFlags.Draft | ImapMessageFlags.Recent;
		private ImapMessageFlags _supportedFlags;
		private string _delimiter; // levels delimiter (/, , ...)
		private string _knownPurpose; //known purpose (inbox, sent, etc)
		private string _shortName;

		#endregion "Private member fields."


		
		/// <summary>
		/// Parses a LIST or XLIST reply made of attributes, delimiter and name; fewer than three
		/// items, or a null name, throws a parsing error.
		/// </summary>
		internal static Mailbox ParseList(c_JM response, string command) {
			//* LIST (\HasNoChildren \Noselect) "/" "INBOX" */ 
			//* LIST (\HasNoChildren) "/" "INBOX" */
			//* LIST () "/" "Fol der" */
			//		0	  1  2
			//* XLIST (\HasChildren) NIL "[Gmail]" */
			//	0		1   2  
			// (\NoInferiors) "." "Foo.Bar.Baz"

			
			if (response.c_Y9C < 3) {
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}

			string delimiter = response.c_YCF(1);
			string name = response.c_YCF(2);
			// A NIL delimiter, as in the XLIST example, falls back to "/".
			if (delimiter == null) {
				delimiter = "/";
			}
			if (name == null) {
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}
			name = c_MM.c_PKF(name);

			Mailbox mailbox = new Mailbox(name, false, false);
			mailbox._delimiter = delimiter;
			// Any mailbox named inbox, in any letter case, gets the purpose "Inbox" even when it
			// has no special-use attribute.
			if (string.Compare(name, "inbox", true, CultureInfo.InvariantCulture) == 0)
				mailbox._knownPurpose = "Inbox";
			

			c_JM attributes = response.c_R9E(0) as c_JM;
			if (attributes == null)
				return mailbox;
			string attribute;
			for (int i = 0; i < attributes.c_Y9C; i++) {
				attribute = attributes.c_YCF(i);
				if (attribute == null)
					continue;
				switch (attribute.ToLower(CultureInfo.InvariantCulture)) {
					case "\\hasnochildren":
						mailbox._attributes |= MailboxAttributes.HasNoChildren;
						break;
					case "\\haschildren":
						mailbox._attributes |= MailboxAttributes.HasChildren;
						break;
					case "\\noinferiors":
						mailbox._attributes |= MailboxAttributes.NoInferiors;
						break;
					case "\\noselect":
						mailbox._attributes |= MailboxAttributes.NoSelect;
						break;
					case "\\marked":
						mailbox._attributes |= MailboxAttributes.Marked;
						break;
					case "\\unmarked":
						mailbox._attributes |= MailboxAttributes.Unmarked;
						break;
					// A \Inbox attribute renames the mailbox to "Inbox" for every command, but the
					// purpose is taken from an attribute only for XLIST replies.
					case "\\inbox":
						mailbox._name = "Inbox";
						if (command == "XLIST") {
							// Substring(1) drops the leading backslash, so "\Sent" gives "Sent";
							// the original letter case is kept.
							mailbox._knownPurpose = attribute.Substring(1);
						}
						break;
					case "\\allmail":
					case "\\drafts":
					case "\\sent":
					case "\\spam":
					case "\\starred":
					case "\\trash":
						if (command == "XLIST") {
							mailbox._knownPurpose = attribute.Substring(1);
						}
						break;
				}
			}
			return mailbox;
		}

		internal static Mailbox ParseStatus(string name, c_JM response) {
			if (response.c_Y9C < 2) {
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}
			Mailbox mailbox = new Mailbox(name, false, false);
			c_JM attributes = response.c_R9E(1) as c_JM;
			if (attributes == null)
				return mailbox;
			
			// The items are name/value pairs; with an odd count the last unpaired item is ignored,
			// and a pair with a null part is skipped.
			for (int i = 0; i < attributes.c_Y9C - 1; i += 2) {
				string itemName = attributes.c_YCF(i);
				string itemValue = attributes.c_YCF(i + 1);
				if (itemName != null && itemValue != null) {
					mailbox.SetValue(itemName, itemValue, "STATUS");
				}
			}
			return mailbox;
		}

		internal void SetFlags(string name, ImapMessageFlags flags) {
			switch (name) {
				case "FLAGS":
					_supportedFlags = flags;
					break;
				case "PERMANENTFLAGS":
					_permanentFlags = flags;
					// A PERMANENTFLAGS list that allows keywords also adds Keywords to the
					// supported flags, even after FLAGS has already been set.
					if ((flags & ImapMessageFlags.Keywords) != 0)
						_supportedFlags |= ImapMessageFlags.Keywords;
					break;
			}
			return;
		}
		internal void SetValue(string name, string value, string command) {
			switch (name.ToUpper(CultureInfo.InvariantCulture)) {
				case "MESSAGES":
				case "EXISTS":
					_totalCount = c_MM.c_Y2C(value, 0);
					break;
				case "UNSEEN":
					// UNSEEN is a count in a STATUS reply but the number of the first unseen
					// message in a SELECT reply, so the two go to different fields.
					if (command == "STATUS")
						_unseenCount = c_MM.c_Y2C(value, 0);
					else
						_firstUnseen = c_MM.c_Y2C(value, 0);
					break;
				case "RECENT":
					_recentCount = c_MM.c_Y2C(value, 0);
					break;
				case "UIDNEXT":
					_uidNext = c_MM.c_CDF(value, 0);
					break;
				case "UIDVALIDITY":
					_uidValidity = c_MM.c_CDF(value, 0);
					break;
				case "EXPUNGE":
					// A value that cannot be parsed becomes int.MaxValue, so the count is left
					// unchanged; otherwise the total drops by one only when the index is not above the
					// current total.
					int index = c_MM.c_Y2C(value, int.MaxValue);
					if (index <= _totalCount)
						_totalCount--;
					break;
			}
		}

		internal void UpdateStatus(c_JM response) {
			// Only the unseen count is copied from the fresh STATUS reply; every other field stays
			// as it was.
			Mailbox mailbox = ParseStatus(this._name, response);
			this._unseenCount = mailbox.NotSeenMessages;
		}

		internal Mailbox(string name, bool readOnly, bool isCurrentFolder) {
			this._name = name;
			this._readOnly = readOnly;
			_isCurrentFolder = isCurrentFolder;
		}

		/// <summary>
		/// Gets a collection of flags supported by current IMAP server.
		/// </summary>
		/// <remarks>
		/// Available only for Mailbox objects returned by ImapClient.CurrentFolder property. Otherwise an exception will be thrown.
		/// </remarks>
		public ImapMessageFlags PermanentFlags {
			get {
				if (! _isCurrentFolder) {
					throw new InvalidOperationException("SupportedFlags and PermanentFlags properties are only available in Mailbox " +
						"object returned by ImapClient.CurrentFolder property.");
				}
				return _permanentFlags;
			}
		}

		/// <summary>
		/// Gets a collection of flags supported by IMAP server.
		/// </summary>
		/// <remarks>
		/// Available only for Mailbox objects returned by ImapClient.CurrentFolder property. Otherwise an exception will be thrown.
		/// </remarks>
		public ImapMessageFlags SupportedFlags {
			get {
				if (! _isCurrentFolder) {
					throw new InvalidOperationException("SupportedFlags and PermanentFlags properties are only available in Mailbox " +
						"object returned by ImapClient.CurrentFolder property.");
				}
				return _supportedFlags;
			}
		}

		/// <summary>
		/// Gets a value indicating whether a mailbox is read-only or read-write.
		/// </summary>
		public bool ReadOnly {
			get {
				return _readOnly;
			}
		}

		/// <summary>
		/// Determines whether a mailbox contains new messages or not.
		/// </summary>
		public bool ContainsNewMessages {
			get {
				return (_recentCount > 0 || (_attributes & MailboxAttributes.Marked) != 0);
			}
		}

		/// <summary>
		/// Gets a value indicating whether a folder can hold messages.
		/// </summary>
		public bool Selectable {
			get {
				return (_attributes & MailboxAttributes.NoSelect) == 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this mailbox can contain sub folders.
		/// </summary>
		public bool SublevelsAllowed {
			get {
				return (_attributes & MailboxAttributes.NoInferiors) == 0;
			}
		}

		/// <summary>
		/// Gets total number of messages in Mailbox.
		/// </summary>
		public int TotalMessages {
			get {
				return _totalCount;
			}
		}

		/// <summary>
		///  Gets number of messages that have recently arrived in Mailbox.
		/// </summary>
		public int RecentMessages {
			get {
				return Math.Min(_recentCount, _totalCount);
			}
		}
		
		/// <summary>
		/// Gets number of messages that is first seen in current session.
		/// </summary>
		public int NewUnseenMessages {
			get {
				if (_firstUnseen <= 0)
					return 0;
				// With 10 messages and the first unseen at 4 this gives 4, and it is capped at the
				// total.
				return Math.Min(this._totalCount, this._firstUnseen);
			}
		}

		/// <summary>
		/// Gets number of unseen messages in Mailbox of current IMAP session.
		/// </summary>
		public int NotSeenMessages {
			get {
				if (_unseenCount > 0)
					return _unseenCount;
				if (_firstUnseen <= 0)
					return 0;
				// With 10 messages and the first unseen at 4, messages 4 to 10 are unseen, so this
				// gives 7; an exact count from STATUS takes priority.
				return Math.Max(0, this._totalCount - this._firstUnseen + 1);
			}
		}

		/// <summary>
		/// UIDNEXT is predictive and is guaranteed only if the message isn't deleted for some other reason; in which case SEARCH may be used to ensure the prediction.
		/// </summary>
		public string UidNext {
			get {
				// Returns null unless both UIDNEXT and UIDVALIDITY are known.
				if (_uidNext == 0)
					return null;
				if (_uidValidity == 0)
					return null;
				return ImapMessageIdSet.c_O7E(_uidValidity, _uidNext);
			}
		}
		/// <summary>
		/// Gets a digestible value uniquely identifying the mailbox. When this property changes, the client must revalidate its cache.
		/// </summary>
		public long UidValidity {
			get {
				return _uidValidity;
			}
		}

		/// <summary>
		/// Gets full folder name or ID.
		/// </summary>
		public string Name {
			get { return _name; }
		}

		/// <summary>
		/// Gets folder name.
		/// </summary>
		public string ShortName {
			get {
				if (_shortName == null) {
					// The short name is computed once and cached; the delimiter is not expected to
					// change after that.
					int index = _delimiter != null ? this._name.LastIndexOf(_delimiter) : -1;
					_shortName = index >= 0 ? this._name.Substring(index + 1) : this._name;
				}
				return _shortName;
			}
		}

		/// <summary>
		/// Gets levels delimiter (hierargy divider).
		/// </summary>
		/// <remarks>
		/// Available only for Mailbox objects returned by ImapClient.ListMailboxes method. Otherwise an exception will be thrown.
		/// </remarks>
		public string LevelsDelimiter {
			get {
				if (_delimiter == null) {
					throw new InvalidOperationException("LevelsDelimiter is only available in Mailbox objects returned by a call to "+
						"ImapClient.ListMailboxes.");
				}
				return _delimiter;
			}
		}

		/// <summary>
		/// Returns known mailbox purpose (Inbox, Sent, Draft, etc.)
		/// </summary>
		public string KnownPurpose {
			get {
				return _knownPurpose;
			}
		}
	}
}
