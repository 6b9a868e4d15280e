/*
 * Holds the state of one mail folder as the server reports it, built from list or status replies
 * and then read through public properties. ParseList and ParseStatus create instances, while
 * SetValue and SetFlags fill in counts, UIDs and flag sets key by key, with SetValue also serving
 * ParseStatus. Raw fields store what arrived, and the getters derive, clamp or map them on demand.
 * Folders made by the two parsers have isWorkingFolder false, so their PermanentFlags and
 * SupportedFlags getters throw.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace ComponentPro.Net.Mail
{
	public class Folder
	{
		private string name;
		/// <summary>
		/// Bits are OR-ed together in ParseList, one per recognised list attribute.
		/// </summary>
		private Folder.FolderAttributes attributes;
		private int totalMessages;
		private int recentMessages;
		private uint uidNext;
		private uint uidValidity;
		private int firstUnseen;
		private int unseenCount;
		private bool isWorkingFolder;
		private ImapMessageFlags supportedFlags;
		private string delimiter;
		private string knownPurpose;
		/// <summary>
		/// Lower-case purpose word that Purpose and KnownPurpose map to public values; it stays
		/// null when no purpose was found.
		/// </summary>
		private string purposeKey;
		private string shortName;
		/// <summary>
		/// Item 0 of the reply is the attribute list, item 1 the delimiter and item 2 the name, so
		/// fewer than three items cannot be parsed.
		/// </summary>
		internal static Folder ParseList(global::c_GV response, string command)
		{
			if (response.c_YJB < 3)
			{
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}
			string folderDelimiter = response.c_RMG(1);
			string folderName = response.c_RMG(2);
			if (folderDelimiter == null)
			{
				folderDelimiter = "/";
			}
			if (folderName == null)
			{
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}
			folderName = global::c_JV.c_SMG(folderName);
			Folder folder = new Folder(folderName, false, false);
			folder.delimiter = folderDelimiter;
			// The name is matched case-insensitively and renamed to "Inbox". The attribute loop
			// runs afterwards, so a purpose attribute can still replace the "inbox" key.
			if (string.Compare(folderName, "inbox", true, CultureInfo.InvariantCulture) == 0)
			{
				folder.name = "Inbox";
				folder.purposeKey = "inbox";
			}
			global::c_GV attributeList = response.c_TMG(0) as global::c_GV;
			// Without an attribute list the folder keeps only its name, delimiter and any inbox
			// key.
			if (attributeList == null)
			{
				return folder;
			}
			for (int i = 0; i < attributeList.c_YJB; i++)
			{
				string attribute = attributeList.c_RMG(i);
				// Substring(1) drops the first character, so "\Noselect" becomes "Noselect"; the
				// length check leaves at least one character.
				if (attribute != null && attribute.Length >= 2)
				{
					string attributeName = attribute.Substring(1);
					string lowerName = attributeName.ToLower(CultureInfo.InvariantCulture);
					switch (lowerName)
					{
					case "hasnochildren":
						folder.attributes |= Folder.FolderAttributes.HasNoChildren;
						continue;
					case "haschildren":
						folder.attributes |= Folder.FolderAttributes.HasChildren;
						continue;
					case "noinferiors":
						folder.attributes |= Folder.FolderAttributes.NoInferiors;
						continue;
					case "noselect":
						folder.attributes |= Folder.FolderAttributes.NoSelect;
						continue;
					case "marked":
						folder.attributes |= Folder.FolderAttributes.Marked;
						continue;
					case "unmarked":
						folder.attributes |= Folder.FolderAttributes.Unmarked;
						continue;
					case "drafts":
					case "sent":
					case "trash":
					case "archive":
					case "important":
					case "inbox":
					case "allmail":
					case "starred":
					case "spam":
						// Keeps the server's spelling for KnownPurpose. For example "\Sent" stores
						// "Sent" and the key "sent".
						folder.knownPurpose = attributeName;
						folder.purposeKey = lowerName;
						continue;
					case "all":
						break;
					case "flagged":
						break;
					case "junk":
						break;
					default:
						continue;
					}
					// all, flagged and junk clear any earlier KnownPurpose text and store only the
					// key, which KnownPurpose later turns into "AllMail", "Starred" or "Spam".
					folder.knownPurpose = null;
					folder.purposeKey = lowerName;
				}
			}
			return folder;
		}
		internal static Folder ParseStatus(string folderName, global::c_GV response)
		{
			if (response.c_YJB < 2)
			{
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}
			Folder folder = new Folder(folderName, false, false);
			global::c_GV items = response.c_TMG(1) as global::c_GV;
			if (items == null)
			{
				return folder;
			}
			// Items are read as key/value pairs, and a trailing odd item is skipped. With
			// (MESSAGES 5 UNSEEN 2), TotalMessages becomes 5 and the unseen count 2.
			for (int i = 0; i < items.c_YJB - 1; i += 2)
			{
				string key = items.c_RMG(i);
				string value = items.c_RMG(i + 1);
				if (key != null && value != null)
				{
					folder.SetValue(key, value, "STATUS");
				}
			}
			return folder;
		}
		/// <summary>
		/// Keys are compared case-sensitively here, unlike in SetValue. FLAGS replaces
		/// supportedFlags outright, so a FLAGS that arrives after PERMANENTFLAGS drops the Keywords
		/// bit added below.
		/// </summary>
		internal void SetFlags(string key, ImapMessageFlags flags)
		{
			if (key == null)
			{
				return;
			}
			if (key == "FLAGS")
			{
				this.supportedFlags = flags;
				return;
			}
			if (key != "PERMANENTFLAGS")
			{
				return;
			}
			this.permanentFlags = flags;
			if ((flags & ImapMessageFlags.Keywords) != ImapMessageFlags.None)
			{
				this.supportedFlags |= ImapMessageFlags.Keywords;
			}
		}
		/// <summary>
		/// Unknown keys are ignored. The same key can mean different things depending on command.
		/// </summary>
		internal void SetValue(string key, string value, string command)
		{
			switch (key.ToUpper(CultureInfo.InvariantCulture))
			{
			case "MESSAGES":
			case "EXISTS":
				this.totalMessages = global::c_JV.c_KZD(value, 0);
				return;
			// Under STATUS, UNSEEN is a count; under any other command it is stored as a position,
			// which NotSeenMessages converts to a count.
			case "UNSEEN":
				if (command == "STATUS")
				{
					this.unseenCount = global::c_JV.c_KZD(value, 0);
				}
				else
				{
					this.firstUnseen = global::c_JV.c_KZD(value, 0);
				}
				return;
			case "RECENT":
				this.recentMessages = global::c_JV.c_KZD(value, 0);
				return;
			case "UIDNEXT":
				this.uidNext = global::c_JV.c_OCC(value, 0u);
				return;
			case "UIDVALIDITY":
				this.uidValidity = global::c_JV.c_OCC(value, 0u);
				return;
			case "EXPUNGE":
				// An unparsable EXPUNGE value defaults to int.MaxValue so it never decrements;
				// only numbers not above the current total reduce it by one.
				int expunged = global::c_JV.c_KZD(value, int.MaxValue);
				if (expunged <= this.totalMessages)
				{
					this.totalMessages--;
				}
				return;
			default:
				return;
			}
		}
		/// <summary>
		/// Only the unseen count is copied from the parsed reply; every other value in the reply is
		/// discarded.
		/// </summary>
		internal void UpdateStatus(global::c_GV response)
		{
			Folder folder = Folder.ParseStatus(this.name, response);
			this.unseenCount = folder.NotSeenMessages;
		}
		private bool readOnly = true;
		/// <summary>
		/// These defaults are used until a PERMANENTFLAGS value passes through SetFlags.
		/// </summary>
		private ImapMessageFlags permanentFlags = (ImapMessageFlags.Seen | ImapMessageFlags.Answered | ImapMessageFlags.Flagged | ImapMessageFlags.Deleted | ImapMessageFlags.Draft | ImapMessageFlags.Recent);
		internal Folder(string name, bool readOnly, bool isWorkingFolder)
		{
			this.name = name;
			this.readOnly = readOnly;
			this.isWorkingFolder = isWorkingFolder;
		}
		public ImapMessageFlags PermanentFlags
		{
			get
			{
				if (!this.isWorkingFolder)
				{
					throw new InvalidOperationException("The SupportedFlags and PermanentFlags properties are only available in Folder object returned by Imap.WorkingFolder property.");
				}
				return this.permanentFlags;
			}
		}
		public ImapMessageFlags SupportedFlags
		{
			get
			{
				if (!this.isWorkingFolder)
				{
					throw new InvalidOperationException("The SupportedFlags and PermanentFlags properties are only available in Folder object returned by Imap.WorkingFolder property.");
				}
				return this.supportedFlags;
			}
		}
		public bool ReadOnly
		{
			get
			{
				return this.readOnly;
			}
		}
		public bool HasNewMessages
		{
			get
			{
				// Either a nonzero recent count or the Marked list attribute counts as new mail.
				return this.recentMessages > 0 || (this.attributes & Folder.FolderAttributes.Marked) != Folder.FolderAttributes.None;
			}
		}
		public bool Selectable
		{
			get
			{
				return (this.attributes & Folder.FolderAttributes.NoSelect) == Folder.FolderAttributes.None;
			}
		}
		public bool SublevelsAllowed
		{
			get
			{
				return (this.attributes & Folder.FolderAttributes.NoInferiors) == Folder.FolderAttributes.None;
			}
		}
		public int TotalMessages
		{
			get
			{
				return this.totalMessages;
			}
		}
		public int RecentMessages
		{
			get
			{
				// Clamped to the total, so a recent count of 7 in a folder of 5 reports 5.
				return Math.Min(this.recentMessages, this.totalMessages);
			}
		}
		public int NewUnseenMessages
		{
			get
			{
				if (this.firstUnseen <= 0)
				{
					return 0;
				}
				return Math.Min(this.totalMessages, this.firstUnseen);
			}
		}
		/// <summary>
		/// A STATUS count wins. Otherwise the count is derived from the first unseen position: with
		/// a total of 10 and a first unseen of 8, messages 8 to 10 give 3.
		/// </summary>
		public int NotSeenMessages
		{
			get
			{
				if (this.unseenCount > 0)
				{
					return this.unseenCount;
				}
				if (this.firstUnseen <= 0)
				{
					return 0;
				}
				return Math.Max(0, this.totalMessages - this.firstUnseen + 1);
			}
		}
		public string UidNext
		{
			get
			{
				// Both UIDNEXT and UIDVALIDITY must have been set to nonzero values, or null is
				// returned.
				if (this.uidNext == 0u)
				{
					return null;
				}
				if (this.uidValidity == 0u)
				{
					return null;
				}
				return ImapMessageSet.c_LMG(this.uidValidity, this.uidNext);
			}
		}
		public long UidValidity
		{
			get
			{
				return this.uidValidity;
			}
		}
		public string Name
		{
			get
			{
				return this.name;
			}
		}
		public string ShortName
		{
			get
			{
				// Computed once and cached. It is the text after the last delimiter, so
				// "Work/Projects/Alpha" with "/" gives "Alpha"; with no delimiter it is the whole
				// name.
				if (this.shortName == null)
				{
					int num = (this.delimiter == null) ? -1 : this.name.LastIndexOf(this.delimiter);
					this.shortName = ((num < 0) ? this.name : this.name.Substring(num + 1));
				}
				return this.shortName;
			}
		}
		public string LevelsDelimiter
		{
			get
			{
				// Of the shown code, only ParseList sets the delimiter, so folders from
				// ParseStatus or the constructor throw here.
				if (this.delimiter == null)
				{
					throw new InvalidOperationException("Delimiter is only available in Folder objects returned by a call to Imap.ListFolders.");
				}
				return this.delimiter;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Advanced), Browsable(false)]
		public string KnownPurpose
		{
			get
			{
				// Server-spelled text is returned first. Otherwise only inbox, all, flagged and
				// junk map to names, and any other key gives null.
				if (this.knownPurpose != null)
				{
					return this.knownPurpose;
				}
				string text;
				if ((text = this.purposeKey) != null)
				{
					switch (text)
					{
					case "inbox":
						return "Inbox";
					case "all":
						return "AllMail";
					case "flagged":
						return "Starred";
					case "junk":
						return "Spam";
					}
				}
				return null;
			}
		}
		public ImapFolderPurpose Purpose
		{
			get
			{
				// The alias keys allmail, starred and spam map to the same values as all, flagged
				// and junk.
				switch (this.purposeKey)
				{
				case "inbox":
					return ImapFolderPurpose.Inbox;
				case "drafts":
					return ImapFolderPurpose.Drafts;
				case "sent":
					return ImapFolderPurpose.Sent;
				case "trash":
					return ImapFolderPurpose.Trash;
				case "archive":
					return ImapFolderPurpose.Archive;
				case "important":
					return ImapFolderPurpose.Important;
				case "all":
					return ImapFolderPurpose.All;
				case "flagged":
					return ImapFolderPurpose.Flagged;
				case "junk":
					return ImapFolderPurpose.Junk;
				case "allmail":
					return ImapFolderPurpose.All;
				case "starred":
					return ImapFolderPurpose.Flagged;
				case "spam":
					return ImapFolderPurpose.Junk;
				default:
					return ImapFolderPurpose.None;
				}
			}
		}
		[Flags]
		private enum FolderAttributes
		{
			None = 0,
			NoInferiors = 1,
			NoSelect = 2,
			Marked = 4,
			Unmarked = 8,
			HasChildren = 0x10,
			HasNoChildren = 0x20,
		}
	}
}
