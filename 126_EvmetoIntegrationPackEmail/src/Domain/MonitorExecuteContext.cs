/*
 * Run-time context for monitoring activities. Besides the execute context, it carries message IDs
 * cached from earlier checks and a PublishedCount that starts at zero.
 * EmailMessageSummaryPublisher writes the number it published into PublishedCount when given this
 * context.
 */
using System.Collections.Generic;
using Evmeto.Common.Integration.Activity.Log;
using Microsoft.SystemCenter.Orchestrator.Integration;
using Evmeto.IntegrationPack.Email.Service;

namespace Evmeto.IntegrationPack.Email.Domain
{
    public class MonitorExecuteContext : ExecuteContext
    {
        public MonitorExecuteContext(
            IActivityRequest activityRequest,
            IActivityResponse activityResponse,
            IActivityLogger logger,
            IEmailClient emailClient,
            EmailClientConfiguration config,
            ICollection<string> cachedMessageIds) :
                base(activityRequest, activityResponse, logger, emailClient, config)
        {
            CachedMessageIds = cachedMessageIds;
            PublishedCount = 0;
        }

        /// <summary>
        /// The public setter lets the cached ID set be replaced after construction.
        /// </summary>
        public ICollection<string> CachedMessageIds { get; set; }

        public int PublishedCount { get; set; }
    }
}
