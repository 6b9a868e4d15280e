/*
 * Gives an activity the email client, its configuration and the mailbox names, on top of reading
 * inputs.
 */
using System.Collections.Generic;
using Evmeto.IntegrationPack.Email.Service;

namespace Evmeto.IntegrationPack.Email.Domain
{
    public interface IEmailContext : IInputContext
    {
        IEmailClient EmailClient { get; }

        EmailClientConfiguration Configuration { get; }

        ICollection<string> MailboxNames { get; }
    }
}
