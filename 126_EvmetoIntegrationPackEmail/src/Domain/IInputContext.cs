/*
 * Reads activity inputs by name through a method or the indexer, checks whether an input exists or
 * is empty, and exposes the activity filters.
 */
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Domain
{
    public interface IInputContext
    {
        bool ContainsInput(string name);

        IRuntimeValue GetInputValue(string name);

        IRuntimeValue this[string name] { get; }

        bool IsNullOrEmpty(string name);

        IFilterCollection ActivityFilters { get; }
    }
}
