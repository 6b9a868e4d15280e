/*
 * Implements the incoming-mail client over POP3 on top of the ComponentPro Pop3 component,
 * reaching the server only through the Client property. Messages are addressed by their UIDL
 * unique id, and each public operation first turns that id into a mailbox sequence number before
 * it downloads or deletes. Every server call is wrapped in Repeater.Call, and its untyped result
 * is cast back to the expected type. Mailbox listing, purge, move and filtered listing are not
 * available and throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ComponentPro.Net.Mail;
using Evmeto.IntegrationPack.Common.Data;
using System.Threading;
using Evmeto.IntegrationPack.Email.Domain;

namespace Evmeto.IntegrationPack.Email.Service
{
    public class EmailClientPop3 : EmailClientBase, IEmailClientIncoming
    {
        private readonly Pop3 _client;

        public EmailClientPop3(EmailClientConfiguration config, IActivityLogger logger) : base(config, logger)
        {
            // TimeoutSeconds is converted to milliseconds here, so 30 becomes 30000.
            _client = new Pop3()
            {
                Timeout = config.TimeoutSeconds * 1000,
            };
        }

        /// <summary>
        /// Connect and Authenticate both return early once their state has been reached, so calling
        /// them again is harmless.
        /// </summary>
        protected override void Connect()
        {
            if (_client.IsConnected)
            {
                return;
            }

            _client.Connect(Config.Server, Config.Port, SecurityModes[Config.SecurityMode]);
        }

        protected override void Authenticate()
        {
            if (_client.IsAuthenticated)
            {
                return;
            }

            _client.Authenticate(Config.UserName, Config.Password);
        }

        /// <summary>
        /// Does nothing when not connected, so a second disconnect does not raise an error.
        /// </summary>
        protected override void Disconnect()
        {
            if (!_client.IsConnected)
            {
                return;
            }

            _client.Disconnect();
        }

        /// <summary>
        /// Every use of the client passes through this property, so Initialize from the base class
        /// runs before each server call.
        /// </summary>
        private Pop3 Client
        {
            get
            {
                Initialize();
                return _client;
            }
        }

        public MailboxInfo GetMailboxInfo()
        {
            var stat = (Pop3MailboxStat)Repeater.Call(() => Client.GetMailboxStat(), "GetMailboxInfo failure");
            return new MailboxInfo(stat);
        }

        public void DeleteMessages(ICollection<string> uniqueIds)
        {
            // Each id is looked up just before its own delete, rather than all ids being resolved
            // up front.
            foreach (var uniqueId in uniqueIds)
            {
                var seqNo = GetSequenceNumber(uniqueId);
                Repeater.Call(() => Client.Delete(seqNo), "Delete failure");
            }
        }

        public void SelectMailbox(string mailboxName)
        {
            //no implementation.
        }

        /// <summary>
        /// Reports false, in line with PurgeMessages and PurgeMailbox, which both throw.
        /// </summary>
        public bool SupportsPurgeMessage => false;
        public void PurgeMessages(ICollection<string> uniqueIds)
        {
            throw new NotSupportedException();
        }

        public void PurgeMailbox()
        {
            throw new NotSupportedException();
        }

        public ICollection<string> ListMailboxNames()
        {
            throw new NotSupportedException();
        }

        public ICollection<MailboxInfo> ListMailboxes()
        {
            throw new NotSupportedException();
        }

        public EmailMessage DownloadMessage(string uniqueId)
        {
            // The full message and a summary are fetched separately by the same sequence number,
            // and the summary is then used to confirm that the mapping from id to number still
            // holds.
            var seqNo = GetSequenceNumber(uniqueId);
            var msg = DownloadMessage(seqNo);
            var pop3Msg = DownloadMessageSummary(seqNo, Pop3EnvelopeParts.MessageInboxIndex | Pop3EnvelopeParts.Uidl | Pop3EnvelopeParts.Size | Pop3EnvelopeParts.Envelope);

            if (IsExpectedMessage(uniqueId, msg, pop3Msg))
            {
                return new EmailMessage(msg, new EmailMessageSummaryPop3(pop3Msg));
            }

            throw new EmailClientException("Error downloading message.");
        }

        /// <summary>
        /// A match needs equal Message-IDs and a summary UIDL equal to the requested id. A missing
        /// Message-ID becomes an empty string on both sides, so two messages that lack one compare
        /// equal, and the UIDL check alone decides.
        /// </summary>
        private static bool IsExpectedMessage(string uniqueId, MailMessage msg, Pop3Message pop3Msg)
        {
            var messageId = msg.MessageIdentifier != null ? msg.MessageIdentifier.ToString() : string.Empty;
            var pop3MessageId = pop3Msg.MessageIdentifier != null ? pop3Msg.MessageIdentifier.ToString() : string.Empty;

            return messageId == pop3MessageId && pop3Msg.UniqueId == uniqueId;
        }

        private MailMessage DownloadMessage(int seqNo)
        {
            return (MailMessage)Repeater.Call(() => Client.DownloadMailMessage(seqNo), "DownloadMailMessage failure");
        }

        public IEmailMessageSummary DownloadMessageSummary(string uniqueId)
        {
            var seqNo = GetSequenceNumber(uniqueId);
            var msg = DownloadMessageSummary(seqNo, Pop3EnvelopeParts.MessageInboxIndex | Pop3EnvelopeParts.Uidl | Pop3EnvelopeParts.Size | Pop3EnvelopeParts.Envelope);

            // Guards against the sequence number pointing at a different message from the one
            // requested.
            if (msg.UniqueId == uniqueId)
            {
                return new EmailMessageSummaryPop3(msg);
            }

            throw new EmailClientException("Error downloading message summary.");
        }
        private Pop3Message DownloadMessageSummary(int seqNo, Pop3EnvelopeParts envelopeParts)
        {
            return (Pop3Message)Repeater.Call(
                () => Client.DownloadPop3Message(seqNo, envelopeParts), "DownloadPop3Message failure");
        }

        public ICollection<IEmailMessageSummary> ListMessages()
        {
            var pop3Messages = ListMessages(Pop3EnvelopeParts.MessageInboxIndex | Pop3EnvelopeParts.Uidl | Pop3EnvelopeParts.Size | Pop3EnvelopeParts.Envelope);
            var pop3MessagesList = new List<IEmailMessageSummary>(pop3Messages.Count);
            pop3MessagesList.AddRange(pop3Messages.Select(pop3Msg => new EmailMessageSummaryPop3(pop3Msg)));

            return pop3MessagesList;
        }

        private Pop3MessageCollection ListMessages(Pop3EnvelopeParts envelopeParts)
        {
            return (Pop3MessageCollection) Repeater.Call(() => Client.ListMessages(envelopeParts),
                "ListMessages failure");
        }

        public ICollection<IEmailMessageSummary> ListMessages(ICollection<string> uniqueIds)
        {
            throw new NotSupportedException();
        }

        public ICollection<string> ListMessageIds()
        {
            // Only the UIDL part is requested, so this listing carries less data than
            // ListMessages, which also asks for index, size and envelope.
            var pop3Messages = ListMessages(Pop3EnvelopeParts.Uidl);
            var pop3MessagesList = new List<string>(pop3Messages.Count);
            pop3MessagesList.AddRange(pop3Messages.Select(pop3Msg => pop3Msg.UniqueId));

            return pop3MessagesList;
        }

        public ICollection<string> ListMessageIds(ImapFilterCriteria filters)
        {
            throw new NotSupportedException();
        }

        public ICollection<string> ListMessageIds(ICollection<string> uniqueIds)
        {
            throw new NotSupportedException();
        }

        public ICollection<IEmailMessageSummary> ListMessages(ImapFilterCriteria filters)
        {
            throw new NotSupportedException();
        }

        public int GetSequenceNumber(string uniqueId)
        {
            // A null index from the lookup is turned into an exception, so callers always receive
            // a real sequence number.
            var inboxIndex = (int?) Repeater.Call(() => Client.GetMessageInboxIndex(uniqueId), "GetSequenceNumber failure");
            if (inboxIndex == null)
            {
                throw ExceptionFactory.FailedToRetrieveSequenceNumberFromUniqueId(uniqueId);
            }

            return inboxIndex.Value;
        }

        public long GetValidity(string uniqueId)
        {
            // The id is ignored and 0 is returned for every message.
            return 0;
        }

        public void UploadSentMessage(string mailboxName, EmailMessage message)
        {
        }

        public void MoveMessages(ICollection<string> uniqueIds, string destinationFolder)
        {
            throw new NotSupportedException();
        }
    }
}
