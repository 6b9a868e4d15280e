/*
 * Resolves reflection handles to the public overloads of ImapClient and keeps each in a static
 * read-only field. The static constructor fills every field by calling Find with a method name and
 * an exact parameter type list, so callers can read one field per overload instead of repeating
 * the name-and-signature lookup. Overloads that share a name are told apart only by those type
 * lists, so each field is bound to one specific signature. A field holds null when ImapClient has
 * no public method with that name and exact signature.
 */
namespace ComponentPro.Net.Mail {
    using System;
    using System.IO;
    using System.Reflection;

    internal static class ImapClientMethods {
        /// <summary>
        /// Each field is assigned once, in the static constructor, and cannot change afterwards
        /// because it is readonly.
        /// </summary>
        public static readonly MethodInfo ConnectMethod;
        /// <summary>
        /// The BySet, ByNumber and ById fields differ only in their first parameter type:
        /// ImapMessageIdSet, int or string. The same pattern repeats for Move, Delete, Undelete and
        /// the Download families.
        /// </summary>
        public static readonly MethodInfo CopyMessageBySetMethod;
        public static readonly MethodInfo CopyMessageByNumberMethod;
        public static readonly MethodInfo CopyMessageByIdMethod;
        public static readonly MethodInfo MoveMessageBySetMethod;
        public static readonly MethodInfo MoveMessageByNumberMethod;
        public static readonly MethodInfo MoveMessageByIdMethod;
        public static readonly MethodInfo CreateMailboxMethod;
        public static readonly MethodInfo DeleteMailboxMethod;
        public static readonly MethodInfo DeleteMessageBySetMethod;
        public static readonly MethodInfo DeleteMessageByNumberMethod;
        public static readonly MethodInfo DeleteMessageByIdMethod;
        public static readonly MethodInfo DisconnectMethod;
        public static readonly MethodInfo PurgeMethod;
        public static readonly MethodInfo GetMailboxInfoMethod;
        public static readonly MethodInfo MailboxExistsMethod;
        public static readonly MethodInfo ListMailboxesMethod;
        public static readonly MethodInfo DownloadMailMessageByNumberMethod;
        public static readonly MethodInfo DownloadMailMessageByIdMethod;
        public static readonly MethodInfo DownloadMessageToStreamByNumberMethod;
        public static readonly MethodInfo DownloadMessageToStreamByIdMethod;
        public static readonly MethodInfo DownloadMessageToFileByNumberMethod;
        public static readonly MethodInfo DownloadMessageToFileByIdMethod;
        /// <summary>
        /// Range variants take the same first two parameters as the plain DownloadMessage overloads
        /// plus a trailing long and int. Those two extra types are the only thing that keeps them
        /// from matching the two-argument overloads.
        /// </summary>
        public static readonly MethodInfo DownloadMessageRangeToStreamByNumberMethod;
        public static readonly MethodInfo DownloadMessageRangeToStreamByIdMethod;
        public static readonly MethodInfo DownloadMessageRangeToFileByNumberMethod;
        public static readonly MethodInfo DownloadMessageRangeToFileByIdMethod;
        public static readonly MethodInfo DownloadMessageHeadersByNumberMethod;
        public static readonly MethodInfo DownloadMessageHeadersByIdMethod;
        public static readonly MethodInfo DownloadMessagePartByNumberMethod;
        public static readonly MethodInfo DownloadMessagePartByIdMethod;
        public static readonly MethodInfo DownloadImapMessageByNumberMethod;
        public static readonly MethodInfo DownloadImapMessageByIdMethod;
        public static readonly MethodInfo ListMessagesMethod;
        public static readonly MethodInfo ListMessagesWithCriteriaMethod;
        public static readonly MethodInfo NoopMethod;
        public static readonly MethodInfo AuthenticateWithCredentialsMethod;
        public static readonly MethodInfo AuthenticateMethod;
        public static readonly MethodInfo AuthenticateSspiMethod;
        public static readonly MethodInfo ReadResponseMethod;
        public static readonly MethodInfo RenameMailboxMethod;
        public static readonly MethodInfo SetMailboxCheckpointMethod;
        public static readonly MethodInfo SelectMethod;
        public static readonly MethodInfo SendCommandMethod;
        public static readonly MethodInfo FlagMethod;
        public static readonly MethodInfo UploadRawMessageMethod;
        public static readonly MethodInfo UploadMailMessageMethod;
        public static readonly MethodInfo UploadMessageFromSourceMethod;
        public static readonly MethodInfo UploadMessageFromStreamMethod;
        public static readonly MethodInfo UploadMessageFromFileMethod;
        public static readonly MethodInfo SubscribeMethod;
        public static readonly MethodInfo UndeleteMessageBySetMethod;
        public static readonly MethodInfo UndeleteMessageByNumberMethod;
        public static readonly MethodInfo UndeleteMessageByIdMethod;
        public static readonly MethodInfo DeselectMethod;
        public static readonly MethodInfo UnsubscribeMethod;

        /// <summary>
        /// The runtime runs this static constructor once, before any field is first read. An
        /// exception thrown here would surface as a TypeInitializationException on every later use
        /// of the type.
        /// </summary>
        static ImapClientMethods() {
            // Connect is matched only with a string, an int and ComponentPro.Net.SecurityMode. An
            // overload with fewer or other parameters is not picked up.
            ConnectMethod = Find("Connect", typeof(string), typeof(int), typeof(ComponentPro.Net.SecurityMode));
            CopyMessageBySetMethod = Find("CopyMessage", typeof(ImapMessageIdSet), typeof(string));
            CopyMessageByNumberMethod = Find("CopyMessage", typeof(int), typeof(string));
            // CopyMessage(string, string) differs from CopyMessage(int, string) only in its first
            // parameter type. Swapping typeof(string) and typeof(int) here would bind the number
            // overload to the Id field.
            CopyMessageByIdMethod = Find("CopyMessage", typeof(string), typeof(string));
            MoveMessageBySetMethod = Find("MoveMessage", typeof(ImapMessageIdSet), typeof(string));
            MoveMessageByNumberMethod = Find("MoveMessage", typeof(int), typeof(string));
            MoveMessageByIdMethod = Find("MoveMessage", typeof(string), typeof(string));
            CreateMailboxMethod = Find("CreateMailbox", typeof(string));
            DeleteMailboxMethod = Find("DeleteMailbox", typeof(string));
            DeleteMessageBySetMethod = Find("DeleteMessage", typeof(ImapMessageIdSet));
            DeleteMessageByNumberMethod = Find("DeleteMessage", typeof(int));
            DeleteMessageByIdMethod = Find("DeleteMessage", typeof(string));
            // Find with no types passes an empty Type array, which selects the parameterless
            // overload. ReadResponse and SetMailboxCheckpoint are resolved the same way.
            DisconnectMethod = Find("Disconnect");
            PurgeMethod = Find("Purge", typeof(ImapMessageIdSet));
            GetMailboxInfoMethod = Find("GetMailboxInfo", typeof(string));
            MailboxExistsMethod = Find("MailboxExists", typeof(string));
            ListMailboxesMethod = Find("ListMailboxes", typeof(string), typeof(bool), typeof(bool));
            DownloadMailMessageByNumberMethod = Find("DownloadMailMessage", typeof(int));
            DownloadMailMessageByIdMethod = Find("DownloadMailMessage", typeof(string));
            DownloadMessageToStreamByNumberMethod = Find("DownloadMessage", typeof(int), typeof(Stream));
            DownloadMessageToStreamByIdMethod = Find("DownloadMessage", typeof(string), typeof(Stream));
            DownloadMessageToFileByNumberMethod = Find("DownloadMessage", typeof(int), typeof(string));
            // Both parameters are strings, so this field holds DownloadMessage(string, string).
            // The ById and ToFile roles rest only on the parameter order ImapClient declares.
            DownloadMessageToFileByIdMethod = Find("DownloadMessage", typeof(string), typeof(string));
            DownloadMessageRangeToStreamByNumberMethod = Find("DownloadMessage", typeof(int), typeof(Stream), typeof(long), typeof(int));
            DownloadMessageRangeToStreamByIdMethod = Find("DownloadMessage", typeof(string), typeof(Stream), typeof(long), typeof(int));
            DownloadMessageRangeToFileByNumberMethod = Find("DownloadMessage", typeof(int), typeof(string), typeof(long), typeof(int));
            DownloadMessageRangeToFileByIdMethod = Find("DownloadMessage", typeof(string), typeof(string), typeof(long), typeof(int));
            DownloadMessageHeadersByNumberMethod = Find("DownloadMessageHeaders", typeof(int), typeof(Stream));
            DownloadMessageHeadersByIdMethod = Find("DownloadMessageHeaders", typeof(string), typeof(Stream));
            DownloadMessagePartByNumberMethod = Find("DownloadMessagePart", typeof(int), typeof(string));
            DownloadMessagePartByIdMethod = Find("DownloadMessagePart", typeof(string), typeof(string));
            DownloadImapMessageByNumberMethod = Find("DownloadImapMessage", typeof(int), typeof(EnvelopeParts));
            DownloadImapMessageByIdMethod = Find("DownloadImapMessage", typeof(string), typeof(EnvelopeParts));
            ListMessagesMethod = Find("ListMessages", typeof(ImapMessageIdSet), typeof(EnvelopeParts));
            // ImapCriterion[] is given as the array type itself; this third parameter is what
            // separates it from the two-parameter ListMessages overload.
            ListMessagesWithCriteriaMethod = Find("ListMessages", typeof(ImapMessageIdSet), typeof(EnvelopeParts), typeof(ImapCriterion[]));
            NoopMethod = Find("Noop", typeof(int));
            AuthenticateWithCredentialsMethod = Find("Authenticate", typeof(string), typeof(string), typeof(MailClientAuthenticationMethod));
            AuthenticateMethod = Find("Authenticate", typeof(MailClientAuthenticationMethod));
            // The SSPI overload is matched by five parameters: an SspiAuthenticationMethod
            // followed by four strings, with both count and order required.
            AuthenticateSspiMethod = Find("Authenticate", typeof(ComponentPro.Net.SspiAuthenticationMethod), typeof(string), typeof(string), typeof(string), typeof(string));
            ReadResponseMethod = Find("ReadResponse");
            RenameMailboxMethod = Find("RenameMailbox", typeof(string), typeof(string));
            SetMailboxCheckpointMethod = Find("SetMailboxCheckpoint");
            SelectMethod = Find("Select", typeof(string), typeof(bool));
            // To reflection, a params parameter is an ordinary object[], so SendCommand is matched
            // with typeof(object[]). Invoking it through this MethodInfo needs the command
            // arguments wrapped in one array.
            SendCommandMethod = Find("SendCommand", typeof(string), typeof(object[]));
            FlagMethod = Find("Flag", typeof(ImapMessageIdSet), typeof(ImapFlagModifier), typeof(ImapMessageFlags), typeof(string[]));
            UploadRawMessageMethod = Find("UploadRawMessage", typeof(string), typeof(Stream), typeof(ImapMessageFlags), typeof(MailDateTime), typeof(string[]));
            UploadMailMessageMethod = Find("UploadMessage", typeof(string), typeof(MailMessage), typeof(ImapMessageFlags), typeof(string[]));
            // The UploadMessage overloads all start with a string. They differ by the second
            // parameter (MailMessage, Stream or string), and this one by its five leading strings.
            UploadMessageFromSourceMethod = Find("UploadMessage", typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(ImapMessageFlags), typeof(string[]));
            UploadMessageFromStreamMethod = Find("UploadMessage", typeof(string), typeof(Stream), typeof(ImapMessageFlags), typeof(string[]));
            UploadMessageFromFileMethod = Find("UploadMessage", typeof(string), typeof(string), typeof(ImapMessageFlags), typeof(string[]));
            SubscribeMethod = Find("Subscribe", typeof(string));
            UndeleteMessageBySetMethod = Find("UndeleteMessage", typeof(ImapMessageIdSet));
            UndeleteMessageByNumberMethod = Find("UndeleteMessage", typeof(int));
            UndeleteMessageByIdMethod = Find("UndeleteMessage", typeof(string));
            DeselectMethod = Find("Deselect", typeof(bool));
            UnsubscribeMethod = Find("Unsubscribe", typeof(string));
        }

        /// <summary>
        /// Wraps Type.GetMethod(string, Type[]), which searches the public methods of ImapClient
        /// for an exact parameter-type match and returns null when none matches.
        /// </summary>
        private static MethodInfo Find(string name, params Type[] parameterTypes) {
            return typeof(ImapClient).GetMethod(name, parameterTypes);
        }
    }
}
