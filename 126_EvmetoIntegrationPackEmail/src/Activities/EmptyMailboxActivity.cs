/*
 * Activity that resolves the "Empty Mailbox" command for the configured incoming protocol and
 * forwards both Design and Execute to it.
 */
using Evmeto.IntegrationPack.Email.Domain;
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Activities
{
    [Activity("Empty Mailbox", ShowInputs = true, ShowFilters = false)]
    public class EmptyMailboxActivity : ActivityBaseIncoming
    {
        protected override void Design(IDesignContext ctx)
        {
            // The factory receives the protocol string; in the configuration the only offered
            // option is "IMAP".
            var command = CommandFactory.CreateCommand("Empty Mailbox", Config.IncomingEmailProtocol);
            command.Design(ctx);
        }

        protected override void Execute(IExecuteContext ctx)
        {
            var command = CommandFactory.CreateCommand("Empty Mailbox", Config.IncomingEmailProtocol);
            command.Execute(ctx);
        }
    }
}
