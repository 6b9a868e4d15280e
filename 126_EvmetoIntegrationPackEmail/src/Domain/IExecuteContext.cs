/*
 * This is the context used at run time: email and input access, plus the activity response and a
 * logger.
 */
using Microsoft.SystemCenter.Orchestrator.Integration;
using Evmeto.Common.Integration.Activity.Log;

namespace Evmeto.IntegrationPack.Email.Domain
{
    public interface IExecuteContext : IEmailContext, IInputContext
    {
        IActivityResponse ActivityResponse { get; }

        IActivityLogger Logger { get; }
    }
}
