/*
 * Execute context for sending. The outgoing client and configuration fill the base EmailClient and
 * Configuration. An incoming client and its configuration are kept in separate properties
 * alongside them.
 */
using Evmeto.Common.Integration.Activity.Log;
using Microsoft.SystemCenter.Orchestrator.Integration;
using Evmeto.IntegrationPack.Email.Service;

namespace Evmeto.IntegrationPack.Email.Domain
{
    public class SendExecuteContext : ExecuteContext
    {
        public SendExecuteContext(
            IActivityRequest activityRequest,
            IActivityResponse activityResponse,
            IActivityLogger logger,
            IEmailClient emailClientOutgoing,
            EmailClientConfiguration configOutgoing,
            IEmailClientIncoming emailClientIncoming,
            EmailClientConfiguration configIncoming) :
                base(activityRequest, activityResponse, logger, emailClientOutgoing, configOutgoing)
        {
            EmailClientIncoming = emailClientIncoming;
            ConfigIncoming = configIncoming;
        }

        /// <summary>
        /// Private setters fix the incoming client and configuration at construction.
        /// </summary>
        public IEmailClientIncoming EmailClientIncoming { get; private set; }

        public EmailClientConfiguration ConfigIncoming { get; private set; }
    }
}
