/*
 * Concrete run-time context that adds the activity's email client and configuration to the
 * request, response and logger handled by ExecuteContextBase. Unlike DesignContext it keeps no
 * cache, so each read of MailboxNames calls Utils.GetMailboxNames again.
 */
using System.Collections.Generic;
using Evmeto.Common.Integration.Activity.Log;
using Microsoft.SystemCenter.Orchestrator.Integration;
using Evmeto.IntegrationPack.Email.Service;

namespace Evmeto.IntegrationPack.Email.Domain
{
    public class ExecuteContext : ExecuteContextBase
    {
        private readonly IEmailClient _emailClient;
        private readonly EmailClientConfiguration _config;

        public ExecuteContext(
            IActivityRequest activityRequest,
            IActivityResponse activityResponse,
            IActivityLogger logger,
            IEmailClient emailClient,
            EmailClientConfiguration config) :
                base(activityRequest, activityResponse, logger)
        {
            _emailClient = emailClient;
            _config = config;
        }

        public override IEmailClient EmailClient { get { return _emailClient; } }

        public override EmailClientConfiguration Configuration { get { return _config; } }

        public override ICollection<string> MailboxNames
        {
            // Each access fetches again, so a caller that needs the list more than once should
            // keep the result.
            get { return Utils.GetMailboxNames(this); }
        }
    }
}
