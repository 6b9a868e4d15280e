/*
 * Mailbox statistics as typed properties, plus access to any other property by name through a
 * generic getter or the indexer.
 */
namespace Evmeto.IntegrationPack.Email.Service
{
    public interface IMailboxInfo
    {
        string MailboxName { get; }

        ulong MailboxSize { get; }

        int MessageCount { get; }

        int UnreadMessageCount { get; }

        T GetPropertyValue<T>(string propertyName);

        object this[string propertyName] { get; }
    }
}
