using System;
using System.Globalization;

namespace ComponentPro.Net.Mail
{
    /// <summary>Represents information about IMAP folder.</summary>
    public class Folder
    {
        /// <summary>Server attributes in LIST response.</summary>
        [Flags]
        private enum FolderAttributes
        {
            None = 0x0,
            /// <summary>Marks a folder in LIST response with \NoInferiors attribute.</summary>
            NoInferiors = 0x1,
            /// <summary>Marks a folder in LIST response with \Noselect attribute.</summary>
            Noselect = 0x2,
            /// <summary>Marks a folder in LIST response with \Marked attribute.</summary>
            Marked = 0x4,
            /// <summary>Marks a folder in LIST response with \Unmarked attribute.</summary>
            UnMarked = 0x8,
            /// <summary>Marks a folder in LIST response with \HasChildren attribute.</summary>
            HasChildren = 0x10,
            /// <summary>Marks a folder in LIST response with \HasNoChildren attribute.</summary>
            HasNoChildren = 0x20,
        }

        private string name;
        private string shortName;
        private int total;
        private int recent;
        private int unseen;
        private FolderAttributes flags;
        private ImapMessageFlags supportedFlags;
        /// <summary>
        /// Until a PERMANENTFLAGS response arrives, all standard system flags are assumed to be
        /// permanent.
        /// </summary>
        private ImapMessageFlags permanentFlags = ImapMessageFlags.Seen | ImapMessageFlags.Answered |
                                                        ImapMessageFlags.Flagged | ImapMessageFlags.Deleted |
                                                        ImapMessageFlags.Draft | ImapMessageFlags.Recent;
        private bool isReadOnly = true;
        private string purpose;
        private bool isSupported;
        private string delimiter;
        private string serverKeyword;
        private uint uidNext;
        private uint uidValidity;
        private int serverUnseenMessages;

        /// <summary>Gets a name of an IMAP folder.</summary>
        /// <returns>A string that is a name of an IMAP folder.</returns>
        public string Name
        {
            get { return name; }
        }

        /// <summary>Gets a short name of an IMAP folder.</summary>
        /// <returns>A string that is a short name of a IMAP folder.</returns>
        /// <remarks>
        /// <p>ShortName property is a name of a folder without a path to a folder.
        /// For example, if a folder name is "Personal/Administration", a folder short name is "Administration".</p>
        /// <p>ShortName property in some cases is the same as Name property. Another example, if a folder name is "Inbox" or "Inbox/Personal", a folder short name is same as Name property.</p>
        /// </remarks>
        public string ShortName
        {
            get
            {
                // Computed once and cached; a folder without a delimiter (from a status response or
                // the constructor) keeps its whole name.
                if (shortName == null)
                {
                    int i = (delimiter == null) ? -1 : name.LastIndexOf(delimiter);
                    shortName = (i >= 0) ? name.Substring(i + 1) : name;
                }

                return shortName;
            }
        }

        /// <summary>Gets a number of messages in folder.</summary>
        /// <returns>An Int32 that specifies a number of messages in folder.</returns>
        /// <remarks>
        /// TotalMessages and NewMessages properties are updated by receiving data from a server.
        /// </remarks>
        public int TotalMessages
        {
            get { return total; }
        }

        /// <summary>Gets a number of recently added messages in folder.</summary>
        /// <returns>An Int32 that specifies a number of recently added messages in folder.</returns>
        /// <remarks>
        /// <p>RecentMessages property is updated as TotalMessages and NewMessages properties by receiving a SELECT response from server.
        /// For more information, see IMAP RECENT message flag.</p>
        /// </remarks>
        public int RecentMessages
        {
            // Clamped so an out-of-date RECENT count can never exceed the total, for example
            // recent 5 with total 3 gives 3.
            get { return Math.Min(recent, total); }
        }

        /// <summary>Gets a number of new messages in folder.</summary>
        /// <returns>An Int32 that specifies a number of new messages in folder.</returns>
        /// <remarks>
        /// <p>UnseenMessages property is updated as TotalMessages and NewMessages properties by receiving a SELECT response from server.</p>
        /// </remarks>
        public int NewUnseenMessages
        {
            // Negative or zero values give 0, and anything above the total is clamped to the
            // total.
            get { return unseen <= 0 ? 0 : Math.Min(total, unseen); }
        }

        /// <summary>Gets a value indicating whether some messages has an IMAP RECENT flag.</summary> 
        /// <returns>true if some messages has an IMAP RECENT flag; otherwise, false.</returns>
        /// <remarks>For more information, see IMAP RECENT message flag.</remarks>
        public bool HasNewMessages
        {
            get { return recent > 0 || ((flags & FolderAttributes.Marked) != 0); }
        }

        /// <summary>Gets a number of messages that are not marked with an IMAP SEEN flag.</summary>
        /// <returns>An Int32 that specifies a number of messages not marked with an IMAP SEEN flag.</returns>
        public int NotSeenMessages
        {
            get
            {
                // A STATUS UNSEEN count is an actual number and takes precedence.
                if (serverUnseenMessages > 0)
                    return serverUnseenMessages;
                if (unseen <= 0)
                    return 0;
                // Otherwise unseen holds the first unseen sequence number from SELECT, so every
                // message from there to the end counts, for example total 10 and unseen 7 gives 4.
                return Math.Max(0, total - unseen + 1);
            }
        }

        /// <summary>Gets flags that can be permanently stored in a folder.</summary>
        /// <returns>An ImapMessageFlags that indicates flags that can be permanently stored in a folder.</returns>
        /// <exception cref="InvalidOperationException">PermanentFlags property is called for a folder object not returned by Imap.CurrentFolder property.</exception>
        public ImapMessageFlags PermanentFlags
        {
            get
            {
                if (!isSupported)
                {
                    throw new InvalidOperationException("SupportedFlags and PermanentFlags properties are only available in Folder object returned by Imap.CurrentFolder property.");
                }
                return permanentFlags;
            }
        }

        /// <summary>
        /// Gets the use type for this folder reported by the server.
        /// </summary>
        /// <returns>Purpose of this folder, or null if it is unknown.</returns>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.ComponentModel.Browsable(false)]
        public string Purpose
        {
            get
            {
                if (purpose != null)
                    return purpose;

                // Keywords stored with no purpose, such as all, flagged and junk, are mapped to
                // their legacy purpose names.
                if (serverKeyword != null)
                    switch (serverKeyword)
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
                return null;
            }
        }

        /// <summary>Gets the special use of this folder reported by the server.</summary>
        /// <returns>A FolderSpecialUse value that specifies the special use of this folder.</returns>
        public FolderSpecialUse SpecialUse
        {
            get
            {
                // Both the special-use keywords and the older names (allmail, starred, spam) map
                // to the same values.
                switch (serverKeyword)
                {
                    case "inbox":
                        return FolderSpecialUse.Inbox;
                    case "drafts":
                        return FolderSpecialUse.Drafts;
                    case "sent":
                        return FolderSpecialUse.Sent;
                    case "trash":
                        return FolderSpecialUse.Trash;
                    case "archive":
                        return FolderSpecialUse.Archive;
                    case "important":
                        return FolderSpecialUse.Important;
                    case "all":
                        return FolderSpecialUse.All;
                    case "flagged":
                        return FolderSpecialUse.Flagged;
                    case "junk":
                        return FolderSpecialUse.Junk;
                    case "allmail":
                        return FolderSpecialUse.All;
                    case "starred":
                        return FolderSpecialUse.Flagged;
                    case "spam":
                        return FolderSpecialUse.Junk;
                    default:
                        return FolderSpecialUse.None;
                }
            }
        }

        /// <summary>Gets a value indicating whether a folder is in read-only mode.</summary>
        /// <returns>true if a folder is selected by EXAMINE command; false if a folder is selected by SELECT command.</returns>
        public bool ReadOnly
        {
            get { return isReadOnly; }
        }

        /// <summary>Gets a value indicating whether a folder supports has inferior folders.</summary>
        /// <returns>true if a folder supports inferior folders; otherwise, false.</returns>
        public bool CanContainInferiors
        {
            get { return ((flags & FolderAttributes.NoInferiors) == 0); }
        }

        /// <summary>
        /// Gets the levels delimiter for listing sub-folders in this folder.
        /// </summary>
        /// <returns>Returns the delimiter.</returns>
        /// <exception cref="InvalidOperationException">Delimiter is only available in initial Folder objects returned by a call to Imap.GetFolderList.</exception>
        public string LevelsDelimiter
        {
            get
            {
                if (delimiter == null)
                    throw new InvalidOperationException("Delimiter is only available in Folder objects returned by a call to Imap.GetFolderList.");

                return delimiter;
            }
        }

        /// <summary>Gets flags that are supported by a folder.</summary>
        /// <returns>An ImapMessageFlags that indicates flags supported by a folder.</returns>
        /// <exception cref="InvalidOperationException">SupportedFlags property is called for a folder object not returned by Imap.CurrentFolder property.</exception>
        public ImapMessageFlags SupportedFlags
        {
            get
            {
                if (!isSupported)
                {
                    throw new InvalidOperationException("SupportedFlags and PermanentFlags properties are only available in Folder object returned by Imap.CurrentFolder property.");
                }
                return supportedFlags;
            }
        }
        // indicates if a folder can be chosen for mail operations
        /// <summary>Gets a value indicating whether a folder can be chosen for operations with messages.</summary>
        /// <returns>True if a folder can be chosen for operations with messages; otherwise, false.</returns>
        public bool Selectable
        {
            // check that folder is not a container of other folders
            get { return ((flags & FolderAttributes.Noselect) == 0); }
        }


        internal Folder(string name, bool isReadOnly, bool isSupported)
        {
            this.name = name;
            this.isReadOnly = isReadOnly;
            this.isSupported = isSupported;
        }

        /// <summary>
        /// Inbox matching ignores case, so any server spelling of INBOX gets the inbox keyword and
        /// can optionally be renamed to "Inbox".
        /// </summary>
        private void UpdateKeywordsIfInbox(string realFolderName, ImapConfig config)
        {
            if (config == null)
                return;

            if (string.Compare(realFolderName, "inbox", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // those settings allow to tell the inbox if only server response has any variations in name

                if (config.NormalizeInboxName)
                    name = "Inbox";

                serverKeyword = "inbox";
            }
        }


        internal static Folder FromListResponse(ImapList response, string rootPath, ImapConfig config)
        {
            // A LIST entry needs attributes, delimiter and name, in that order.
            if (response.Count < 3)
                throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);

            string delimiter = response.GetString(1);
            string folderName = response.GetString(2);

            if (delimiter == null)
            {
                // null if there are no levels in folder tree (server supports single-level hierarchy so there is no delimiter)
                delimiter = "/";
            }

            if (folderName == null)
                throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);

            folderName = ImapUtil.NormalizeFolderName(folderName);

            Folder folder = new Folder(folderName, false, false);
            // Runs before the attributes are read, so an explicit special-use attribute in the
            // list overrides the inbox keyword.
            folder.UpdateKeywordsIfInbox(folderName, config);

            folder.delimiter = delimiter;

            ImapList attributes = response.GetItem(0) as ImapList;
            if (attributes == null)
                return folder;

            for (int i = 0; i < attributes.Count; i++)
            {
                string name = attributes.GetString(i);
                if (name == null || name.Length < 2)
                    continue;

                // Attributes arrive as a backslash followed by a name; the first character is
                // dropped and the rest is matched case-insensitively.
                var attributeName = name.Substring(1); // without slash
                var attributeNameLower = attributeName.ToLower(CultureInfo.InvariantCulture);
                switch (attributeNameLower)
                {
                    case "hasnochildren":
                        folder.flags |= FolderAttributes.HasNoChildren;
                        break;
                    case "haschildren":
                        folder.flags |= FolderAttributes.HasChildren;
                        break;
                    case "noinferiors":
                        folder.flags |= FolderAttributes.NoInferiors;
                        break;
                    case "noselect":
                        folder.flags |= FolderAttributes.Noselect;
                        break;
                    case "marked":
                        folder.flags |= FolderAttributes.Marked;
                        break;
                    case "unmarked":
                        folder.flags |= FolderAttributes.UnMarked;
                        break;
                    case "drafts":
                    case "sent":
                    case "trash":
                    case "archive":
                    case "important":
                    case "inbox":
                    case "allmail": // GMail
                    case "starred": // GMail
                    case "spam": // GMail
                        folder.serverKeyword = attributeNameLower;
                        // The purpose keeps the server's original casing while the keyword is
                        // lowercased for matching.
                        folder.purpose = attributeName;
                        break;
                    case "all":
                    case "flagged":
                    case "junk":
                        // support for removed keywords for GMail
                        folder.serverKeyword = attributeNameLower;
                        folder.purpose = null;
                        break;

                    default:
                        break;
                }
            }

            return folder;
        }

        internal static Folder FromStatusResponse(string rootPath, ImapList response, ImapConfig config)
        {
            if (response.Count < 2)
                throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
            string fullName = response.GetString(0);
            var folder = new Folder(fullName, false, false);
            folder.UpdateKeywordsIfInbox(fullName, config);
            var statusResponse = response.GetItem(1) as ImapList;
            if (statusResponse == null)
                return folder;
            // get status attributes from response
            for (int i = 0; i < statusResponse.Count - 1; i += 2)
            {
                string attrName = statusResponse.GetString(i);
                string attrValue = statusResponse.GetString(i + 1);
                if (attrName != null && attrValue != null)
                {
                    // The STATUS context makes UNSEEN a count here rather than a sequence number.
                    folder.SetValue(attrName, attrValue, "STATUS");
                }
            }
            return folder;
        }

        internal void SetFolderSupportedFlags(string flagsType, ImapMessageFlags newflags)
        {
            if (flagsType == null)
                return;

            switch (flagsType)
            {
                case "FLAGS":
                    // session flags are processed from SELECT or EXAMINE response
                    supportedFlags = newflags;
                    break;
                case "PERMANENTFLAGS":
                    permanentFlags = newflags;
                    // add keywords for permanent flags if they are supported
                    if ((newflags & ImapMessageFlags.Keywords) != 0)
                    {
                        supportedFlags |= ImapMessageFlags.Keywords;
                    }
                    break;
                default:
                    break;
            }
        }

        internal void SetValue(string propertyName, string value, string context)
        {
            var normalizedName = propertyName.ToUpper(CultureInfo.InvariantCulture);
            switch (normalizedName)
            {
                // total messages in a folder
                case "MESSAGES":
                case "EXISTS":
                    total = ImapUtil.GetIntValue(value, 0);
                    break;
                // recently added messages in a folder
                case "RECENT":
                    recent = ImapUtil.GetIntValue(value, 0);
                    break;
                // new unseen or all messages
                case "UNSEEN":
                    // In STATUS, UNSEEN is a count, but in SELECT it is the first unseen sequence
                    // number, so the two are stored separately.
                    if (context == "STATUS")
                        serverUnseenMessages = ImapUtil.GetIntValue(value, 0);
                    else
                        unseen = ImapUtil.GetIntValue(value, 0);
                    break;
                // next UID value
                case "UIDNEXT":
                    uidNext = ImapUtil.GetUintValue(value, 0u);
                    break;
                // current uid validity
                case "UIDVALIDITY":
                    uidValidity = ImapUtil.GetUintValue(value, 0u);
                    break;
                case "EXPUNGE":
                    // decrease total messages in the folder if the expunged sequence number is not above the total
                    int expungedMessageIndex = ImapUtil.GetIntValue(value, int.MaxValue);
                    if (expungedMessageIndex <= total)
                    {
                        total--;
                    }
                    break;
                default:
                    break;
            }
        }
        /// <exception cref="ImapException">The response cannot be parsed.</exception>
        internal void UpdateNewMessageCountFromStatus(ImapList statusResponse)
        {
            // Parses into a throwaway folder and keeps only its unseen count, so every other
            // counter here is left unchanged.
            Folder folder = FromStatusResponse(name, statusResponse, null);
            serverUnseenMessages = folder.NotSeenMessages;
        }

        /// <summary>Gets the Uid of the message that is predicted to be next one to be delivered to the folder using Append
        /// or Copy command.</summary>
        /// <returns>An Uid of the message that is predicted to be next one to be delivered to the folder, or null if the
        /// UidNext or UidValidity is not set.</returns>
        public string UidNext
        {
            get
            {
                // Zero means not reported, so no UID can be predicted.
                if (uidNext == 0)
                    return null;
                if (uidValidity == 0)
                    return null;

                return ImapMessageSet.MakeUniqueId(uidValidity, uidNext);

            }
        }

        /// <summary>Gets the UIDVALIDITY value of the folder.</summary>
        /// <returns>The UIDVALIDITY value of the folder, or 0 if it is not set.</returns>
        public long UidValidity
        {
            get { return uidValidity; }
        }
    }
}
