/*
 * This is the context used at design time. On top of email and input access, it declares inputs,
 * outputs and correlated outputs. InputDesigner is resolved through the static import of
 * DesignContextBase.
 */
using Microsoft.SystemCenter.Orchestrator.Integration;
using static Evmeto.IntegrationPack.Email.Domain.DesignContextBase;

namespace Evmeto.IntegrationPack.Email.Domain
{
    public interface IDesignContext : IEmailContext, IInputContext
    {
        InputDesigner DesignInput(string name);

        IActivityOutput DesignOutput(string name);

        void DesingCorrelatedOutputs(System.Type type);
    }
}
