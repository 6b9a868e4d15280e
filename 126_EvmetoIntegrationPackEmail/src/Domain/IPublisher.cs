/*
 * Publishes results into the activity response it is given.
 */
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Domain
{
    public interface IPublisher
    {
        void Publish(IActivityResponse response);
    }
}
