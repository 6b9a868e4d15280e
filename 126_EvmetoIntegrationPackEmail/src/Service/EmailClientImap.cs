/*
 * Reads and manages messages in IMAP mailboxes with MailKit, and converts between MailKit UniqueId
 * values and the "validity_id" strings the public methods take. Connection and authentication
 * follow the outgoing client: OAuth2 when possible, otherwise PLAIN with user name and password.
 * Most mailbox operations call SelectMailbox inside a Repeater.Call, which stores the opened
 * folder in _selectedFolder. The steps that follow then act on that shared field, so the select
 * must come first in the same call. String ids are parsed before the server is contacted, so
 * malformed ids throw EmailClientException without network traffic.
 */
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MailKit.Security;
using Evmeto.Common.Extensions;
using Evmeto.Common.Integration.Activity.Log;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Evmeto.IntegrationPack.Email.Service
{
    /// <summary>
    /// One instance holds one IMAP connection and one selected folder at a time, so concurrent
    /// calls would share that state.
    /// </summary>
    public class EmailClientImap : EmailClientBase, IEmailClientIncoming
    {
        private bool _isDisposed;
        /// <summary>
        /// The folder last opened by SelectMailbox; null until then and again after Reset.
        /// </summary>
        private IImapClient _client;
        private IMailFolder _selectedFolder;

        /// <summary>
        /// Fields fetched for every message summary: envelope, UID, flags, size and internal date;
        /// also the default for the FetchFolderMessages overloads.
        /// </summary>
        private const MessageSummaryItems SummaryItems = MessageSummaryItems.Envelope | MessageSummaryItems.UniqueId |
                                                   MessageSummaryItems.Flags | MessageSummaryItems.Size | MessageSummaryItems.InternalDate;

        public EmailClientImap(EmailClientConfiguration config, IActivityLogger logger) :
            base(config, logger)
        {
            // Timeout is in milliseconds, so TimeoutSeconds of 60 becomes 60000.
            _client = new ImapClient { Timeout = Config.TimeoutSeconds * 1000 };
            _selectedFolder = null;
        }

        protected override void Connect()
        {
            ConnectClient();
            AuthenticateClient();
        }

        private void ConnectClient()
        {
            if (_client.IsConnected)
            {
                return;
            }

            _client.Connect(Config.Server, Config.Port, SecureSocketOptions.Auto);
        }

        private void AuthenticateClient()
        {
            if (_client.IsAuthenticated)
            {
                return;
            }

            // OAuth2 needs server support plus tenant, client and user names; the token comes from
            // the client secret if set, else from user name and password, and an empty token stops
            // here.
            if (_client.AuthenticationMechanisms.Contains("XOAUTH2") &&
                !Config.TenantId.IsNullOrEmpty() && !Config.ClientId.IsNullOrEmpty() &&
                !Config.UserName.IsNullOrEmpty())
            {

                string token = null;

                if(!Config.ClientSecret.IsNullOrEmpty())
                {
                    token = TokenService.GetToken(Config.TenantId, Config.ClientId, Config.ClientSecret);
                }
                else if(!Config.Password.IsNullOrEmpty())
                {
                    token = TokenService.GetToken(Config.TenantId, Config.ClientId, Config.UserName, Config.Password);
                }

                EnsureThat.StringParam _ = EnsureThat.Ensure.That(token);
                EnsureThat.EnsureThatStringExtensions.IsNotNullOrEmpty(ref _);

                _client.Authenticate(new SaslMechanismOAuth2(Config.UserName, token));
            }
            else if (_client.AuthenticationMechanisms.Contains("PLAIN") &&
                !Config.UserName.IsNullOrEmpty() && !Config.Password.IsNull())
            {
                // Used only when the server advertises PLAIN; a server offering just LOGIN falls
                // through to the exception.
                _client.Authenticate(Config.UserName, Config.Password);
            }
            else
            {
                string mechanisms = string.Join(",", _client.AuthenticationMechanisms);
                throw new EmailClientException($"Failed to authenticate. The server supports the following authentication mechanisms: {mechanisms}" );
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            if (disposing)
            {
                DisposeClient();
            }

            _isDisposed = true;
        }

        private void DisposeClient()
        {
            if (_client == null)
            {
                return;
            }

            // Disconnect errors are logged and swallowed so the client is still disposed.
            try
            {
                if (_client.IsConnected)
                {
                    _client.Disconnect(true);
                }
            }
            catch (Exception e)
            {
                Logger.LogError(string.Format(CultureInfo.InvariantCulture, "[{0}. {1} - {2}\n{3}]",
                    "Disconnect failure", e.GetType().FullName, e.Message, e.StackTrace));
            }

            _client.Dispose();
        }

        protected override void Reset()
        {
            // Clearing the folder first keeps later reads such as SelectedMailboxValidity from
            // using a folder of the disposed client.
            _selectedFolder = null;
            DisposeClient();
            _client = new ImapClient { Timeout = Config.TimeoutSeconds * 1000 };
        }

        private IImapClient Client
        {
            get
            {
                Initialize();
                return _client;
            }
        }

        #region IEmailClientIncoming Members

        public IMailboxInfo GetMailboxInfo(string mailboxName)
        {
            // The info is built from _selectedFolder after the select, so it reflects the Status
            // items requested in SelectMailbox.
            Repeater.Call(() => SelectMailbox(mailboxName), "GetMailboxInfo failure");

            return new MailboxInfo(_selectedFolder);
        }

        public void DeleteMessages(string mailboxName, ICollection<string> uniqueIds)
        {
            // Ids are parsed outside the repeated call, so a malformed id fails before any server
            // call.
            var uniqueIdList = uniqueIds.Select(id => id.ToUniqueId()).ToList();

            Repeater.Call(() => 
            {
                SelectMailbox(mailboxName);
                // Only sets the Deleted flag silently; the messages stay in the folder until
                // PurgeMessages or PurgeMailbox expunges them.
                _selectedFolder.AddFlags(uniqueIdList, MessageFlags.Deleted, true);
            }, 
                "DeleteMessages failure");
        }

        /// <summary>
        /// The UIDPLUS capability is what decides whether expunging by UID is used.
        /// </summary>
        public bool SupportsPurgeMessage =>
          (bool)Repeater.Call(() => Client.Capabilities.HasFlag(ImapCapabilities.UidPlus), "SupportsPurgeMessage failure");

        public void PurgeMessages(string mailboxName, ICollection<string> uniqueIds)
        {
            Repeater.Call(() =>
            {
                SelectMailbox(mailboxName);

                // With UIDPLUS only the given ids are expunged; without it Expunge removes every
                // message flagged Deleted in the folder, not just these.
                if (SupportsPurgeMessage)
                {
                    var uniqueIdList = uniqueIds.Select(id => id.ToUniqueId()).ToList();
                    _selectedFolder.Expunge(uniqueIdList);
                }
                else
                {
                    _selectedFolder.Expunge();
                }
            },
                "PurgeMessages failure");
        }

        public void PurgeMailbox(string mailboxName)
        {
            Repeater.Call(() =>
            {
                SelectMailbox(mailboxName);
                // Expunges every message flagged Deleted in the mailbox, whichever ids they have.
                _selectedFolder.Expunge();
            },
                "PurgeMessages failure");
        }

        public ICollection<string> ListMailboxNames()
        {
            // Lists the folders of the first personal namespace only; a server reporting none
            // makes PersonalNamespaces[0] throw.
            var mailboxes = (IEnumerable<IMailFolder>)Repeater.Call(() => Client.GetFolders(Client.PersonalNamespaces[0]), "ListMailboxes failure");

            return mailboxes.Select(f => f.FullName).ToList();
        }

        public ICollection<IMailboxInfo> ListMailboxes()
        {
            var mailboxes = (IEnumerable<IMailFolder>)Repeater.Call(() => Client.GetFolders(Client.PersonalNamespaces[0]), "ListMailboxes failure");

            return mailboxes.Select(f => new MailboxInfo(f)).Cast<IMailboxInfo>().ToList();
        }

        private void SelectMailbox(string mailboxName)
        {
            // Each call re-resolves and reopens the folder read-write even if it is already
            // selected, and refreshes count, UID validity, unread, size and mailbox id through
            // Status.
            _selectedFolder = Client.GetFolder(mailboxName);
            _selectedFolder.Status(StatusItems.Count | StatusItems.UidValidity | StatusItems.Unread | StatusItems.Size | StatusItems.MailboxId);
            _selectedFolder.Open(FolderAccess.ReadWrite);
        }

        public IEmailMessage DownloadMessage(string mailboxName, string uniqueId)
        {
            return (IEmailMessage)Repeater.Call(() =>
            {
                SelectMailbox(mailboxName);
                // The message and its summary are fetched in two separate requests against the
                // same selected folder.
                var message = _selectedFolder.GetMessage(uniqueId.ToUniqueId());
                var summary = GetMessageSummary(uniqueId);

                return new EmailMessage(message, summary);
            }, "DownloadMessage failure");
        }

        public IEmailMessageSummary DownloadMessageSummary(string mailboxName, string uniqueId)
        {
            return (IEmailMessageSummary)Repeater.Call(() =>
            {
                SelectMailbox(mailboxName);
                return GetMessageSummary(uniqueId);
            }, "DownloadMessageSummary failure");
        }

        private IEmailMessageSummary GetMessageSummary(string uniqueId)
        {
            var uids = new List<UniqueId> { uniqueId.ToUniqueId() };

            // When the id is no longer in the folder the result is empty and the
            // EmailClientException below is raised; more than one result would make
            // SingleOrDefault throw InvalidOperationException.
            var messagesummary =
                FetchFolderMessages(_selectedFolder, uids, SummaryItems).SingleOrDefault();

            if (messagesummary == null)
            {
                throw new EmailClientException("Could not retrieve message summary for message unique ID " + uniqueId);
            }

            return new EmailMessageSummaryImap(messagesummary);
        }

        public ICollection<IEmailMessageSummary> ListMessages(string mailboxName)
        {
            // Filters built from the mailbox name alone, then delegated to the filtered overload.
            var filters = new ImapFilterCriteria(mailboxName);
            return ListMessages(mailboxName, filters);
        }

        public ICollection<IEmailMessageSummary> ListMessages(string mailboxName, IImapFilterCriteria filters)
        {
            var messages = (ICollection<IMessageSummary>)Repeater.Call(() =>
            {
                // Search and fetch run in one repeated call so both use the folder selected just
                // before.
                SelectMailbox(mailboxName);
                var uids = SearchFolder(_selectedFolder, filters);

                return FetchFolderMessages(_selectedFolder, uids, SummaryItems);
            }, "ListMessages failure");

            return messages.Select(m => new EmailMessageSummaryImap(m)).Cast<IEmailMessageSummary>().ToList();
        }

        public ICollection<IEmailMessageSummary> ListMessages(string mailboxName, ICollection<string> uniqueIds)
        {
            var uniqueIdList = uniqueIds.Select(id => id.ToUniqueId()).ToList();

            var messages = (ICollection<IMessageSummary>)Repeater.Call(() =>
            {
                SelectMailbox(mailboxName);
                return FetchFolderMessages(_selectedFolder, uniqueIdList, SummaryItems);
            }, "ListMessages failure");

            return messages.Select(m => new EmailMessageSummaryImap(m)).Cast<IEmailMessageSummary>().ToList();
        }

        public ICollection<string> ListMessageIds(string mailboxName)
        {
            var filters = new ImapFilterCriteria(mailboxName);
            return ListMessageIds(mailboxName, filters);
        }

        public ICollection<string> ListMessageIds(string mailboxName, IImapFilterCriteria filters)
        {
            var messages = (ICollection<UniqueId>)Repeater.Call(() =>
            {
                SelectMailbox(mailboxName);
                return SearchFolder(_selectedFolder, filters);
            }, "ListMessageIds failure");

            // Each UniqueId found is turned back into "validity_id" form.
            return messages.Select(id => id.ToStringId()).ToList();
        }

        public ICollection<string> ListMessageIds(string mailboxName, ICollection<string> uniqueIds)
        {
            var uniqueIdList = uniqueIds.Select(id => id.ToUniqueId()).ToList();

            var messages = (IList<IMessageSummary>)Repeater.Call(() =>
            {
                SelectMailbox(mailboxName);
                // Fetches only UIDs, so ids the server does not return drop out and the result can
                // be shorter than the list given.
                return FetchFolderMessageIds(_selectedFolder, uniqueIdList);
            }, "FetchFolderMessageIds failure");

            return messages.Select(m => m.UniqueId.ToStringId()).ToList();
        }

        private static IList<IMessageSummary> FetchFolderMessageIds(IMailFolder folder, IList<UniqueId> uniqueIdList)
        {
            return FetchFolderMessages(folder, uniqueIdList, MessageSummaryItems.UniqueId);
        }

        /// <summary>
        /// Index-based overload, used by GetUniqueId to look a message up by position.
        /// </summary>
        private static IList<IMessageSummary> FetchFolderMessageIds(IMailFolder folder, IList<int> indexes)
        {
            return FetchFolderMessages(folder, indexes, MessageSummaryItems.UniqueId);
        }

        private static IList<IMessageSummary> FetchFolderMessages(IMailFolder folder, IList<UniqueId> uniqueIdList,
            MessageSummaryItems items = SummaryItems)
        {
            return folder.Fetch(uniqueIdList, items);
        }

        private static IList<IMessageSummary> FetchFolderMessages(IMailFolder folder, IList<int> indexes,
            MessageSummaryItems items = SummaryItems)
        {
            return folder.Fetch(indexes, items);
        }

        private static IList<UniqueId> SearchFolder(IMailFolder folder, IImapFilterCriteria filters)
        {
            // all criteria should be in a single criteria expression
            return folder.Search((SearchQuery)(ImapFilterCriteria)filters);
        }

        public int GetSequenceNumber(string mailboxName, string uniqueId)
        {
            // Downloads a full summary just to read the sequence number.
            return DownloadMessageSummary(mailboxName, uniqueId).SequenceNumber;
        }

        public string GetUniqueId(string mailboxName, int sequenceNumber)
        {
            var summaries = (IList<IMessageSummary>)Repeater.Call(() =>
            {
                SelectMailbox(mailboxName);
                // sequenceNumber is passed unchanged as the fetch index.
                return FetchFolderMessageIds(_selectedFolder, new List<int> { sequenceNumber });
            }, "FetchFolderMessageIds failure");

            string uniqueId = summaries.FirstOrDefault()?.UniqueId.ToStringId();

            // An empty fetch result leaves uniqueId null and raises EmailClientException.
            return uniqueId ?? throw new EmailClientException($"Could not find email message with sequence number {sequenceNumber}");
        }

        /// <summary>
        /// Parses only, with no server call: "1234_56" gives 1234.
        /// </summary>
        public long GetValidity(string uniqueId) => uniqueId.ToUniqueId().Validity;

        #endregion

        #region IEmailClient Members

        public void UploadSentMessage(string mailboxName, IEmailMessage message)
        {
            Repeater.Call(() =>
            {
                // Appends to the named folder without SelectMailbox, so _selectedFolder is left
                // unchanged.
                Client.GetFolder(mailboxName).Append((EmailMessage)message);
            }, "UploadSentMessage failure.");
        }

        public IList<Dictionary<string, string>> MoveMessages(string sourceMailbox, ICollection<string> uniqueIds, string targetMailbox)
        {
            var uniqueIdList = uniqueIds.Select(id => id.ToUniqueId()).ToList();

            return ((UniqueIdMap)Repeater.Call(() =>
            {
                SelectMailbox(sourceMailbox);
                var folder = Client.GetFolder(targetMailbox);

                // MoveTo returns a map from source UIDs to their UIDs in the target folder; each
                // pair becomes a dictionary with "Old Unique ID" and "New Unique ID" in
                // validity_id form.
                return _selectedFolder.MoveTo(uniqueIdList, folder);
            }, "MoveMessages failure"))
                .Select(item => new Dictionary<string, string>
                {
                    { "Old Unique ID", item.Key.ToStringId() },
                    { "New Unique ID", item.Value.ToStringId() }
                })
                .ToList();
        }

        public uint SelectedMailboxValidity
        {
            get
            {
                // Throws if no mailbox has been selected yet or after Reset cleared it.
                EnsureThat.Param<IMailFolder> _ = EnsureThat.Ensure.That(_selectedFolder);
                EnsureThat.EnsureThatAnyExtensions.IsNotNull(ref _);

                return _selectedFolder.UidValidity;
            }
        }

        #endregion
    }

    public static class UniqueIdExtensions
    {
        /// <summary>
        /// Validity 1234 and id 56 give "1234_56"; StringUniqueIdExtensions.ToUniqueId reverses
        /// this.
        /// </summary>
        public static string ToStringId(this UniqueId id) => $"{id.Validity}_{id.Id}";
    }

    public static class StringUniqueIdExtensions
    {
        public static UniqueId ToUniqueId(this string id)
        {
            // "1234_56" splits into 1234 and 56; "56", "1_2_3" or "x_56" throw, as does any part
            // outside the uint range.
            var idParts = id.Split('_');
            var invalidIdMessageFormat = "Invalid unique ID " + id + ". The expected ID format is <validity>_<idValue>.";

            if (idParts.Length != 2)
            {
                throw new EmailClientException(invalidIdMessageFormat);
            }

            if (!uint.TryParse(idParts[0], out uint validity))
            {
                throw new EmailClientException(invalidIdMessageFormat);
            }

            if (!uint.TryParse(idParts[1], out uint uniqueIdValue))
            {
                throw new EmailClientException(invalidIdMessageFormat);
            }

            return new UniqueId(validity, uniqueIdValue);
        }
    }
}
