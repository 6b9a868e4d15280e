/*
 * Covers the reading side of the email client: browsing mailboxes and listing, downloading,
 * deleting, purging and moving messages, plus uploading a copy of a sent message. Most calls
 * address a message by mailbox name plus unique id. GetSequenceNumber and GetUniqueId convert
 * between a unique id and its sequence number within a mailbox. ListMessages and ListMessageIds
 * each have three overloads: the whole mailbox, filter criteria, or a given set of unique ids. The
 * interface extends IDisposable, so a caller that obtains one should dispose of it when finished.
 */
using System.Collections.Generic;

namespace Evmeto.IntegrationPack.Email.Service
{
    public interface IEmailClientIncoming : IEmailClient, System.IDisposable
    {
        IMailboxInfo GetMailboxInfo(string mailboxName);

        void DeleteMessages(string mailboxName, ICollection<string> uniqueIds);

        uint SelectedMailboxValidity { get; }

        bool SupportsPurgeMessage { get; }

        void PurgeMessages(string mailboxName, ICollection<string> uniqueIds);

        void PurgeMailbox(string mailboxName);

        ICollection<string> ListMailboxNames();

        ICollection<IMailboxInfo> ListMailboxes();

        IEmailMessage DownloadMessage(string mailboxName, string uniqueId);

        IEmailMessageSummary DownloadMessageSummary(string mailboxName, string uniqueId);

        ICollection<IEmailMessageSummary> ListMessages(string mailboxName);

        ICollection<IEmailMessageSummary> ListMessages(string mailboxName, IImapFilterCriteria filters);

        ICollection<IEmailMessageSummary> ListMessages(string mailboxName, ICollection<string> uniqueIds);

        ICollection<string> ListMessageIds(string mailboxName);

        ICollection<string> ListMessageIds(string mailboxName, IImapFilterCriteria filters);

        ICollection<string> ListMessageIds(string mailboxName, ICollection<string> uniqueIds);

        int GetSequenceNumber(string mailboxName, string uniqueId);

        string GetUniqueId(string mailboxName, int sequenceNumber);

        long GetValidity(string uniqueId);

        void UploadSentMessage(string mailboxName, IEmailMessage message);

        IList<Dictionary<string, string>> MoveMessages(string sourceMailbox, ICollection<string> uniqueIds, string targetMailbox);

    }
}
