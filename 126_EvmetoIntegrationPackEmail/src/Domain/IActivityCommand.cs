/*
 * An activity declares its inputs and outputs through Design and does its work through Execute.
 */
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Domain
{
    public interface IActivityCommand
    {
        string Name { get; set; }

        void Design(IDesignContext ctx);

        void Execute(IExecuteContext ctx);
    }
}
