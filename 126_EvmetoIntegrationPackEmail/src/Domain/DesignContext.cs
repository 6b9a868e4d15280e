/*
 * Supplies the design-time context for email activities. It holds the email client and
 * configuration and fetches mailbox names on first use for the list browsers. Names are stored in
 * a static dictionary keyed by Utils.MakeUniqueKey(Configuration), so every DesignContext with the
 * same key shares one list and only the first read contacts the server.
 */
using System.Collections.Generic;
using Microsoft.SystemCenter.Orchestrator.Integration;
using Evmeto.IntegrationPack.Email.Service;

namespace Evmeto.IntegrationPack.Email.Domain
{
    public class DesignContext : DesignContextBase
    {
        private readonly IEmailClient _emailClient;
        private readonly EmailClientConfiguration _config;
        /// <summary>
        /// Static, so entries outlive each context and are never removed. A mailbox added on the
        /// server later is not seen under the same key while the process runs.
        /// </summary>
        private static readonly Dictionary<string, ICollection<string>> MailboxNamesMap =
            new Dictionary<string, ICollection<string>>();

        public DesignContext(
            IActivityDesigner designer,
            IEmailClient emailClient,
            EmailClientConfiguration config)
            : this(designer, null, emailClient, config)
        {
        }

        public DesignContext(
            IActivityDesigner designer,
            IRedesignRequest redesignRequest,
            IEmailClient emailClient,
            EmailClientConfiguration config) :
                base(designer, redesignRequest)
        {
            _emailClient = emailClient;
            _config = config;
        }

        public override IEmailClient EmailClient { get { return _emailClient; } }

        public override EmailClientConfiguration Configuration { get { return _config; } }

        /// <summary>
        /// Retrieve mailbox names by intial connection to email server.
        /// </summary>
        public override ICollection<string> MailboxNames
        {
            get
            {
                string uniqueKey = Utils.MakeUniqueKey(Configuration);
                // On a miss, names are fetched through Utils.GetMailboxNames and stored. Later
                // reads return that same collection instance.
                if (MailboxNamesMap.ContainsKey(uniqueKey))
                    return MailboxNamesMap[uniqueKey];
                else
                {
                    var mailboxNames = Utils.GetMailboxNames(this);
                    MailboxNamesMap.Add(uniqueKey, mailboxNames);
                    return mailboxNames;
                }
            }
        }
    }
}
