/*
 * Sends mail through an outgoing client, with an incoming client open as well. The public Execute
 * bypasses the base flow so that one context can carry both clients and both configurations. The
 * command is always resolved with the fixed protocol "SMTP". At design time CreateEmailClient
 * returns an incoming client after validating the outgoing configuration, so a bad outgoing
 * setting appears in the designer's error dialog.
 */
using Evmeto.Common.Integration.Activity.Log;
using Evmeto.IntegrationPack.Email.Domain;
using Evmeto.IntegrationPack.Email.Service;
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Activities
{
    [Activity("Send Email", ShowInputs = true, ShowFilters = false)]
    public class SendEmailActivity : ActivityBaseIncoming
    {
        public override void Execute(IActivityRequest activityRequest, IActivityResponse activityResponse)
        {
            ValidateLicense();

            var logger = NewActivityLogger(activityResponse);
            // The outgoing client is created first; if creating the incoming client throws, the
            // outgoing one is still disposed. At the end the clients are disposed in reverse
            // order.
            using (var outgoingClient = EmailClientFactory.CreateEmailClientOutgoing(Config.OutgoingConfig, logger))
            using (var incomingClient = EmailClientFactory.CreateEmailClientIncoming(Config.IncomingConfig, logger))
            {
                // The context receives both clients and both configurations, unlike the base
                // ExecuteContext, which holds only one client.
                var context = new SendExecuteContext(
                    activityRequest,
                    activityResponse,
                    logger,
                    outgoingClient,
                    Config.OutgoingConfig,
                    incomingClient,
                    Config.IncomingConfig);

                logger.LogInfo("Execute activity start");
                Execute(context);
                logger.LogInfo("Execute activity end");
            }
        }

        protected override void Design(IDesignContext ctx)
        {
            // The protocol is fixed rather than taken from the configuration, because Send Email
            // has only one outgoing protocol option.
            var command = CommandFactory.CreateCommand("Send Email", "SMTP");
            command.Design(ctx);
        }

        protected override void Execute(IExecuteContext ctx)
        {
            var command = CommandFactory.CreateCommand("Send Email", "SMTP");
            command.Execute(ctx);
        }

        protected override IEmailClient CreateEmailClient(IActivityLogger logger)
        {
            // The incoming client is created before validation, and it is not disposed here if
            // ValidateOutgoingConfig throws.
            var incomingClient = EmailClientFactory.CreateEmailClientIncoming(Config.IncomingConfig, logger);
            EmailClientConfiguration.ValidateOutgoingConfig(Config.OutgoingConfig);

            return incomingClient;
        }
    }
}
