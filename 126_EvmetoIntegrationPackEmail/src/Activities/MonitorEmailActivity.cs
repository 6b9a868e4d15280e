/*
 * Polls the incoming mailbox until the "Monitor Email" command publishes something. Execute checks
 * the license and then enters a loop. Each pass creates a fresh incoming client and a
 * MonitorExecuteContext that carries the message IDs seen so far. After the pass, the IDs are
 * taken back from the context. The loop sleeps for the monitor interval before every poll except
 * the first, and it stops only when a poll publishes at least one item or an exception escapes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Evmeto.Common.Integration.Activity.Log;
using Evmeto.IntegrationPack.Email.Domain;
using Evmeto.IntegrationPack.Email.Service;
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Activities
{
    [Activity("Monitor Email", ShowInputs = true, ShowFilters = true)]
    [ActivityMonitor]
    public class MonitorEmailActivity : ActivityBase
    {
        /// <summary>
        /// The minimum interval, in seconds, accepted from the "Monitor Interval (Seconds)" input.
        /// </summary>
        private const int MinMonitorInterval = 15;

        /// <summary>
        /// A null value marks the first poll; after each poll it holds whatever collection the
        /// context returned, and it is passed into the next context.
        /// </summary>
        private ICollection<string> CachedMessageIds { get; set; }

        public override void Execute(IActivityRequest activityRequest, IActivityResponse activityResponse)
        {
            ValidateLicense();

            // This overrides the base Execute, so CreateExecuteContext is never reached on this
            // path; the loop builds its own context instead.
            RunMonitor(activityRequest, activityResponse, NewActivityLogger(activityResponse));
        }

        private void RunMonitor(IActivityRequest activityRequest, IActivityResponse activityResponse, IActivityLogger logger)
        {
            // Monitor only makes a single attempt. Monitor interval is the "retry delay"
            Config.IncomingConfig.MaxRetryCount = 0;

            // The interval is read and checked once, before the first poll, so an invalid value
            // fails without contacting the server.
            var monitorInterval = GetMonitorInterval(activityRequest);

            while (true)
            {
                if (CachedMessageIds != null)
                {
                    // The first poll runs immediately; an interval of 60 means 60000 ms between
                    // later polls.
                    Thread.Sleep(monitorInterval * 1000);
                }

                // A new client is created and disposed on every pass, so no connection is held
                // open during the sleep.
                using (var emailClient = this.CreateEmailClient(logger))
                {
                    var context = new MonitorExecuteContext(activityRequest, activityResponse, logger, emailClient, Config.IncomingConfig, CachedMessageIds);

                    logger.LogInfo("Monitor poll start");
                    Execute(context);
                    logger.LogInfo("Monitor poll end");

                    // Reassign back in our outer scope so that we "remember" the message IDs we've seen
                    CachedMessageIds = context.CachedMessageIds;

                    // A poll that publishes nothing loops again, carrying the updated message IDs
                    // forward.
                    if (context.PublishedCount > 0)
                    {
                        break;
                    }
                }
            }
        }

        private static int GetMonitorInterval(IActivityRequest activityRequest)
        {
            // With an input of 10 the method throws, while 15 or more is returned unchanged.
            var interval = activityRequest.Inputs["Monitor Interval (Seconds)"].AsInt32();
            if (interval < MinMonitorInterval)
            {
                throw ExceptionFactory.InvalidMonitorInterval(MinMonitorInterval);
            }

            return interval;
        }

        protected override void Design(IDesignContext ctx)
        {
            var command = CommandFactory.CreateCommand("Monitor Email", Config.IncomingEmailProtocol);
            command.Design(ctx);
        }

        protected override void Execute(IExecuteContext ctx)
        {
            var command = CommandFactory.CreateCommand("Monitor Email", Config.IncomingEmailProtocol);
            command.Execute(ctx);
        }

        protected override IEmailClient CreateEmailClient(IActivityLogger logger)
        {
            return EmailClientFactory.CreateEmailClientIncoming(Config.IncomingConfig, logger);
        }

        protected override IExecuteContext CreateExecuteContext(IActivityRequest request, IActivityResponse response, IActivityLogger logger, IEmailClient emailClient)
        {
            // RunMonitor builds MonitorExecuteContext directly, so the generic context factory is
            // not supported here.
            throw new NotSupportedException();
        }

        protected override IDesignContext CreateDesignContext(IActivityDesigner designer, IRedesignRequest redesignRequest, IEmailClient emailClient)
        {
            // The design path still uses the base Design, so design-time retries are zeroed and
            // errors are shown in a dialog.
            return new DesignContext(designer, redesignRequest, emailClient, Config.IncomingConfig);
        }
    }    
}
