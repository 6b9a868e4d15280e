/*
 * Holds the fixed English texts for IMAP client errors as constants on a class that cannot be
 * instantiated. Texts containing {0} or {1} are composite format strings to be filled through
 * String.Format; the rest are used as they stand. Several of the same texts are also written
 * inline in ImapConnection and ImapMessageIdSet, so editing a constant here does not change those
 * messages.
 */
using System;
using System.Net.Mail;

namespace ComponentPro.Net.Mail
{
    internal sealed class ImapMessages
    {
        /// <summary>
        /// A private constructor, a sealed class and only constant or static members make the class
        /// a pure holder of texts that can be neither created nor subclassed.
        /// </summary>
        private ImapMessages() {}

        public const string ObjectDisposed = "ImapClient object was disposed.";
        public const string DisposedDuringOperation = "ImapClient object was disposed while an operation was in progress.";
        public const string OperationPending = "Another operation is pending.";
        public const string NotLocked = "ImapClient object is not locked.";
        public const string NotConnected = "Not connected to the server.";
        public const string AlreadyConnected = "Already connected to the server.";
        public const string ResponseNotReceived = "Cannot send command to the server because the response for previous one was not received.";
        public const string NoCommandSent = "Cannot read response from the server because the no command was sent previously.";
        public const string NotLoggedIn = "The operation cannot be performed before a successful login.";
        public const string AbortTimeout = "Abort timeout exceeded.";
        public const string TimeoutExceeded = "Timeout exceeded.";
        public const string OperationAborted = "The operation was aborted.";
        public const string UnclassifiableError = "Unclassifiable IMAP error.";
        public const string NullProxy = "Cannot set null proxy.";
        /// <summary>
        /// Same text that ImapConnection.Receive throws inline, with status ConnectionClosed, when
        /// a read ends with zero bytes.
        /// </summary>
        public const string ConnectionClosed = "The server has closed the connection.";
        public const string UnexpectedResponse = "Unexpected IMAP response.";
        public const string UnexpectedExpunge = "Unexpected IMAP EXPUNGE response.";
        public const string InvalidResponse = "Invalid IMAP response.";
        public const string InvalidLocalPath = "Local path is not a file path or you do not have permission to access it.";
        public const string NoSupportedAuthMethod = "None of the supported authentication methods is accepted by the server. Try using TLS/SSL connection.";
        public const string PurgeRequiresUniqueIds = "Purge method only accepts message sets based on unique IDs.";
        public const string PurgeRequiresUidPlus = "Purge method can only accept message sets on servers that support the UIDPLUS extension.";
        public const string PartDownloadError = "Error while downloading message part.";
        /// <summary>
        /// Needs one format argument, the method name placed inside the quotes at {0};
        /// String.Format without an argument for that placeholder throws FormatException.
        /// </summary>
        public const string AuthMethodNotSupported = "Authentication method '{0}' is not supported by the server. Consider using 'Auto' or use another method from the list returned by SupportedAuthenticationMethods.";
        public const string UnknownAuthMethod = "Unknown authentication method.";
        public const string AlreadyAuthenticated = "Already authenticated.";
        /// <summary>
        /// {0} takes the method name, the same way as in AuthMethodNotSupported.
        /// </summary>
        public const string CredentialsRequired = "You have to specify username and password for '{0}' authentication method.";
        public const string NoFolderSelected = "No folder is selected.";
        public const string BadDigestMd5Response = "Bad DIGEST-MD5 response was received from the server.";
        public const string UnknownMachineDomain = "Cannot determine machine domain.";
        public const string ResponseEndedPrematurely = "Server response ended prematurely.";
        /// <summary>
        /// {0} takes the response code that was not recognized.
        /// </summary>
        public const string UnknownResponseCode = "IMAP response code '{0}' is unknown.";
        public const string UnexpectedContinuation = "Unexpected continuation request received from the server.";
        public const string InvalidLiteral = "Server response contains invalid literal.";
        public const string MessageNotInCollection = "MailboxCollection does not contain the message.";
        public const string NoSearchParameters = "At least one search parameter must be specified.";
        /// <summary>
        /// {0} takes the folder name; FolderNotInCollection below uses it the same way.
        /// </summary>
        public const string FolderAlreadyInCollection = "MailboxCollection already contains folder '{0}'.";
        public const string FolderNotInCollection = "MailboxCollection does not contain folder '{0}'.";
        /// <summary>
        /// {0} takes the unique ID here and the sequence number in the next text.
        /// </summary>
        public const string DuplicateUniqueId = "ImapMessageCollection already contains message with unique ID '{0}'.";
        public const string DuplicateSequenceNumber = "ImapMessageCollection already contains message with sequence number '{0}'.";
        public const string InvalidHeaderName = "Header name is invalid.";
        public const string NoFields = "No fields specified.";
        /// <summary>
        /// Matches the range text that ImapMessageIdSet gives for sequence numbers at or below 0 or
        /// equal to Int32.MaxValue. Its AddRange still accepts Int32.MaxValue as the upper bound,
        /// as AllMessages does with 1 to Int32.MaxValue.
        /// </summary>
        public const string SequenceNumberOutOfRange = "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.";
        /// <summary>
        /// Same text that ImapMessageIdSet.AddRange(int, int) gives when to is below from, as in
        /// AddRange(5, 3).
        /// </summary>
        public const string LowerBoundGreater = "Lower bound is greater that upper bound.";
        public const string RecentFlagReadOnly = "The 'Recent' flag cannot be set by the client, it is assigned and cleared automatically by the server.";
        public const string CriteriaNotEncodable = "The specified criteria contains characters that cannot be encoded using the current encoding.";
        public const string FolderNameHasWildcards = "The specified folder ame contains special wildcard characters.";

        public const string MessagesMissing = "One or more messages missing.";
        /// <summary>
        /// {0} takes the name of the response that was expected.
        /// </summary>
        public const string MissingExpectedResponse = "Missing expected '{0}' response.";
        public const string ExpungeNotAllowed = "Expunge response received from the server, but it is not allowed at the moment.";
        /// <summary>
        /// Has two placeholders, {0} for the type name and {1} for the index, so both arguments
        /// must be supplied.
        /// </summary>
        public const string UnsupportedParameterType = "Unsupported parameters type '{0}' at index '{1}'.";
        public const string NullParameter = "Parameter at index '{0}' is null.";
        /// <summary>
        /// Unlike the others this is static readonly, not const: it is read at run time rather than
        /// copied into each use at compile time, and it cannot appear where a constant expression
        /// is required, such as a case label or attribute argument.
        /// </summary>
        public static readonly string CompactFrameworkNotSupported = "This version of ComponentPro IMAP does not support .NET Compact Framework. Please use the CF version.";
        public const string NoFlags = "Message has no flags.";
        /// <summary>
        /// Same text that ImapRawResponse throws with status ParsingError when parentheses do not
        /// balance.
        /// </summary>
        public const string ParseError = "Unable to parse server response.";
        public const string FolderNotFound = "Folder not found.";
        public const string StreamNotWritable = "Stream is not writable.";
        public const string MessageNotFound = "Message not found.";
        public const string NoMessageData = "No message data found in response.";
        /// <summary>
        /// Text that ImapMessageIdSet gives when DecodeUniqueId rejects an ID, for example an empty
        /// one, one longer than 12 characters, or one whose UID part is 0.
        /// </summary>
        public const string InvalidUniqueId = "Specified unique ID is invalid.";
        public const string InvalidSectionId = "Specified section ID is invalid.";

        /// <summary>
        /// ImapMessageIdSet gives this when unique IDs passed in one constructor call decode to
        /// different validity values.
        /// </summary>
        public const string UniqueIdsNotInSingleFolder = "Specified unique IDs do not describe messages in a single folder.";
        /// <summary>
        /// ImapMessageIdSet.BuildString gives this when the set's nonzero validity differs from the
        /// one requested.
        /// </summary>
        public const string MessagesNotInCurrentFolder = "Specified message set contains messages that do not belong to the current folder.";
        /// <summary>
        /// ImapMessageIdSet.BuildString throws this as an ImapException with OperationFailure when
        /// a typed set has no ranges.
        /// </summary>
        public const string EmptyMessageSet = "Message set is empty.";
        /// <summary>
        /// ImapMessageIdSet gives this when a set that already holds one kind of ID is given an Add
        /// or AddRange of the other kind.
        /// </summary>
        public const string MixedIdKinds = "Unique IDs and sequence numbers cannot be combined in a single message set.";
        /// <summary>
        /// Given when the validity of an added unique ID differs from the set's validity, or when
        /// the two ends of a range differ.
        /// </summary>
        public const string UniqueIdNotInCurrentFolder = "Specified message unique ID is not valid in the current folder.";

        public const string LevelsDelimiterUnavailable = "LevelsDelimiter is only available in Mailbox objects returned by a call to ImapClient.ListMailboxes.";
        public const string FlagsUnavailable = "SupportedFlags and PermanentFlags properties are only available in Mailbox object returned by ImapClient.CurrentFolder property.";

        /// <summary>
        /// {0} takes the keyword that was rejected.
        /// </summary>
        public const string InvalidKeyword = "Invalid keyword '{0}'";
        public const string NotEnoughData = "Not enough data in a stream.";
        public const string StreamTooLong = "Stream is too long.";
        public const string NoSequenceNumberInfo = "No message info with sequence number found in the collection.";
        public const string NoUniqueIdInfo = "No message info with unique IDs found in the collection.";

    }
}
