/*
 * Adapts ActivityBase to incoming mail: the client, the execute context and the design context are
 * all built from Config.IncomingConfig.
 */
using Evmeto.Common.Integration.Activity.Log;
using Evmeto.IntegrationPack.Email.Domain;
using Evmeto.IntegrationPack.Email.Service;
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Activities
{
    public abstract class ActivityBaseIncoming : ActivityBase
    {
        protected override IEmailClient CreateEmailClient(IActivityLogger logger)
        {
            // The factory receives the configuration object itself, so values set through
            // EmailConfiguration's incoming properties take effect.
            return EmailClientFactory.CreateEmailClientIncoming(Config.IncomingConfig, logger);
        }

        protected override IExecuteContext CreateExecuteContext(
            IActivityRequest request,
            IActivityResponse response,
            IActivityLogger logger,
            IEmailClient emailClient)
        {
            // The context receives the client that the base class created and will dispose.
            return new ExecuteContext(request, response, logger, emailClient, Config.IncomingConfig);
        }

        protected override IDesignContext CreateDesignContext(
            IActivityDesigner designer,
            IRedesignRequest redesignRequest,
            IEmailClient emailClient)
        {
            return new DesignContext(designer, redesignRequest, emailClient, Config.IncomingConfig);
        }
    }
}
