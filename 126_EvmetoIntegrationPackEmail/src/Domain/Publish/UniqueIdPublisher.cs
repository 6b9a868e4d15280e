/*
 * Publishes the Unique ID input string exactly as received, which may list several IDs, together
 * with a separately supplied message count.
 */
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Domain.Publish
{
    public class UniqueIdPublisher : IPublisher
    {
        private readonly string _uniqueId;
        private readonly int _count;

        public UniqueIdPublisher(string uniqueId, int count)
        {
            _uniqueId = uniqueId;
            _count = count;
        }

        public void Publish(IActivityResponse response)
        {
            response.Publish("Unique ID", _uniqueId);
            response.Publish("Message Count", _count);
        }
    }
}
