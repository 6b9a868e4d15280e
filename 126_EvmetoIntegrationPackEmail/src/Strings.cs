/*
 * Holds the fixed text of the integration pack: configuration field labels, activity names, and
 * labels for message and mailbox data. Each value is a plain string constant, so editing one
 * changes every place that uses it. Nested static classes group related labels. Only
 * Mailbox.Internal is built with nameof, so its values equal the constant names themselves.
 */
namespace Evmeto.IntegrationPack.Email
{
    public static class Strings
    {
        /// <summary>
        /// The pack identifier uses a dotted form, unlike the spaced labels below.
        /// </summary>
        public const string EvmetoEmailIp = "Evmeto.Email.IP";

        //config
        public const string EmailConfiguration = "Email Configuration";

        public const string IncomingEmailProtocol = "Incoming Protocol";

        public const string OutgoingEmailProtocol = "Outgoing Protocol";

        /// <summary>
        /// Holds one option, IMAP, which is the same text as the Imap constant; Pop3 is a separate
        /// constant.
        /// </summary>
        public const string IncomingEmailProtocolOptions = "IMAP";

        public const string IncomingEmailServer = "Incoming Server";

        public const string OutgoingEmailServer = "Outgoing Server (SMTP)";

        public const string IncomingEmailServerPort = "Incoming Server Port";

        public const string OutgoingEmailServerPort = "Outgoing Server Port";

        /// <summary>
        /// Splitting on the commas and trimming the spaces gives four ports: 110, 143, 993 and 995.
        /// </summary>
        public const string IncomingPortOptions = "110, 143, 993, 995";

        /// <summary>
        /// Has the same format as IncomingPortOptions and gives three ports: 25, 587 and 465.
        /// </summary>
        public const string OutgoingPortOptions = "25, 587, 465";

        public const string IncomingUserName = "Incoming User Name";

        public const string OutgoingUserName = "Outgoing User Name";

        public const string IncomingUserPassword = "Incoming User Password";

        public const string IncomingTenantId = "Incoming Tenant ID";

        public const string OutgoingTenantId = "Outgoing Tenant ID";

        public const string IncomingClientId = "Incoming Client ID";

        public const string OutgoingClientId = "Outgoing Client ID";

        public const string IncomingClientSecret = "Incoming Client Secret";

        public const string OutgoingClientSecret = "Outgoing Client Secret";

        public const string OutgoingUserPassword = "Outgoing User Password";

        /// <summary>
        /// Explicit, Implicit and None form three security labels; the first two name SSL/TLS
        /// modes.
        /// </summary>
        public const string Explicit = "Explicit SSL/TLS";

        public const string Implicit = "Implicit SSL/TLS";

        public const string None = "None";

        /// <summary>
        /// Port993 and Port587 hold, as text, the same numbers as Office365Defaults.ImapPort and
        /// Office365Defaults.SmtpPort.
        /// </summary>
        public const string Port993 = "993";

        public const string Port587 = "587";

        public const string Pop3 = "POP3";

        public const string Imap = "IMAP";

        public const string Smtp = "SMTP";

        public const string OutgoingServerRequiresAuthentication = "Outgoing Server Requires Authentication";

        public const string DifferentOutgoingCredentials = "Outgoing Uses Different Credentials";

        public const string EmailAddress = "Email Address";

        /// <summary>
        /// The timeout and retry delay labels state their unit, seconds, in the text itself.
        /// </summary>
        public const string IncomingTimeout = "Incoming Timeout (Seconds)";

        public const string OutgoingTimeout = "Outgoing Timeout (Seconds)";

        public const string IncomingMaxRetryCount = "Incoming Retries";

        public const string IncomingRetryWaitSeconds = "Incoming Retry Delay (Seconds)";

        public const string OutgoingMaxRetryCount = "Outgoing Retries";

        public const string OutgoingRetryWaitSeconds = "Outgoing Retry Delay (Seconds)";


        //activities
        public const string GetMailboxInfo = "Get Mailbox Info";

        public const string GetMailboxList = "Get Mailbox List";

        public const string SendEmail = "Send Email";

        public const string DeleteEmail = "Delete Email";

        public const string GetEmail = "Get Email";

        public const string EmptyMailbox = "Empty Mailbox";

        public const string GetEmailList = "Get Email List";

        public const string MonitorEmail = "Monitor Email";

        public const string Inbox = "Inbox";

        public const string AttachmentDownloadLocation = "Attachment Download Folder";

        public const string MailboxCount = "Mailbox Count";

        /// <summary>
        /// Same text as Mailbox.Display.MessageCount; the two constants are equal strings.
        /// </summary>
        public const string PublishedMessageCount = "Message Count";

        public const string MonitorInterval = "Monitor Interval (Seconds)";

        public const string IfAttachmentExists = "If Attachment Exists";

        public const string Keyword = "Keyword";

        public const string CopySentMessageTo = "Copy Sent Message To";

        public const string PermanentRemove = "Permanent Remove";

        public const string TrashFolders = "Trash Folders";

        /// <summary>
        /// Five folder names separated by a comma and a space. Names that contain spaces, such as
        /// Deleted Items or Junk E-Mail, stay whole when the text is split on commas.
        /// </summary>
        public const string TrashFoldersDefault = "Deleted, Deleted Items, Junk, Junk E-Mail, Trash";

        public const string MoveTo = "Move To";

        public const string MoveEmail = "Move Email";

        public const string AsPlainText = "As Plain Text";


        /// <summary>
        /// Three attachment save choices, which List gathers in the order Rename, Overwrite,
        /// Ignore.
        /// </summary>
        public static class AttachmentSaveOptions
        {
            public const string Rename = "Rename";

            public const string Overwrite = "Overwrite";

            public const string Ignore = "Ignore";

            /// <summary>
            /// A static field holding an array built from the three constants above, so its entries
            /// share their values.
            /// </summary>
            public static System.Collections.Generic.IEnumerable<string> List = new []
            {
                Rename, Overwrite, Ignore
            };
        }

        /// <summary>
        /// Display labels for message fields, named after the matching IEmailMessage and
        /// IEmailMessageSummary properties where one exists; for example, DateSentUtc is shown as
        /// Date Sent in UTC.
        /// </summary>
        public static class Message
        {
            public static class Display
            {
                public const string From = "From";

                public const string To = "To";

                public const string Cc = "Cc";

                public const string Bcc = "Bcc";

                public const string Subject = "Subject";

                public const string MessageBody = "Message Body";

                public const string AttachmentCount = "Attachment Count";

                public const string AdditionalAttachments = "Additional Attachments";

                public const string SavedAttachments = "Saved Attachments";

                public const string Priority = "Priority";

                /// <summary>
                /// Local dates get the plain label and UTC dates add "in UTC"; for example,
                /// DateSentLocal shows as Date Sent and DateSentUtc as Date Sent in UTC.
                /// </summary>
                public const string DateSentLocal = "Date Sent";

                public const string DateSentUtc = "Date Sent in UTC";

                public const string DateReceivedLocal = "Date Received";

                public const string DateReceivedUtc = "Date Received in UTC";

                public const string MessageId = "Message ID";

                public const string UniqueId = "Unique ID";

                public const string NewUniqueId = "New Unique ID";

                public const string OldUniqueId = "Old Unique ID";

                public const string SequenceNumber = "Sequence Number";

                /// <summary>
                /// The label names the unit, bytes.
                /// </summary>
                public const string Size = "Size (Bytes)";

                public const string IsDeleted = "Is Deleted";

                public const string IsDraft = "Is Draft";

                public const string IsRead = "Is Read";

                public const string Html = "HTML";

                public const string HasAttachments = "Has Attachments";

                /// <summary>
                /// Priority choices in ascending order: Low, Normal, High.
                /// </summary>
                public static class PriorityOptions
                {
                    public const string Low = "Low";

                    public const string Normal = "Normal";

                    public const string High = "High";

                    /// <summary>
                    /// Readonly fixes only the field reference; the List&lt;string&gt; behind it is
                    /// exposed as IEnumerable&lt;string&gt;.
                    /// </summary>
                    public static readonly System.Collections.Generic.IEnumerable<string> List
                        = new System.Collections.Generic.List<string> {Low, Normal, High};
                }
            }
        }

        /// <summary>
        /// Display holds spaced, user-facing labels; Internal holds identifier-style names.
        /// </summary>
        public static class Mailbox
        {
            public static class Display
            {
                public const string MessageCount = "Message Count";

                public const string UnreadMessageCount = "Unread Message Count";

                /// <summary>
                /// Names its unit as bytes, like the ulong IMailboxInfo.MailboxSize.
                /// </summary>
                public const string Size = "Mailbox Size (Bytes)";

                public const string Name = "Mailbox Name";

                public const string ContainsNewMessages = "Mailbox Contains New Messages";
            }

            /// <summary>
            /// Each value comes from nameof, so it equals its constant's name; for example,
            /// NotSeenMessages is the text NotSeenMessages. Renaming a constant therefore changes
            /// its value as well.
            /// </summary>
            public static class Internal
            {
                public const string MessageCount = nameof(MessageCount);

                public const string TotalMessages = nameof(TotalMessages);

                public const string NotSeenMessages = nameof(NotSeenMessages);

                public const string Size = nameof(Size);

                public const string Name = nameof(Name);

                public const string Count = nameof(Count);

                public const string Unread = nameof(Unread);

                public const string FullName = nameof(FullName);
            }
        }


    }
}
