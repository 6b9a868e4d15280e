/*
 * Publishes mailbox information records through response.WithFiltering(), then publishes Mailbox
 * Count from the value PublishRange returns. The single-record constructor wraps one mailbox in a
 * list, so both constructors lead to the same publishing path.
 */
using System.Collections.Generic;
using Microsoft.SystemCenter.Orchestrator.Integration;
using Evmeto.IntegrationPack.Email.Service;

namespace Evmeto.IntegrationPack.Email.Domain.Publish
{
    public class MailboxInfoPublisher : IPublisher
    {
        private readonly ICollection<IMailboxInfo> _mailboxInfoList;

        public MailboxInfoPublisher(ICollection<IMailboxInfo> mailboxInfoList)
        {
            _mailboxInfoList = mailboxInfoList;
        }

        public MailboxInfoPublisher(IMailboxInfo mailboxInfo)
        {
            _mailboxInfoList = new List<IMailboxInfo>(){mailboxInfo}; 
        }

        public void Publish(IActivityResponse response)
        {
            int count = response.WithFiltering().PublishRange(_mailboxInfoList);
            response.Publish("Mailbox Count", count);
        }
    }
}
