/*
 * Publishes one response entry per ID mapping from a move, each a dictionary of names to values.
 * It then publishes Message Count as the number of mappings.
 */
using System.Collections.Generic;
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Domain.Publish
{
    public class MoveEmailPublisher : IPublisher
    {
        private readonly IList<Dictionary<string, string>> _idMapping;

        public MoveEmailPublisher(IList<Dictionary<string, string>> idMapping)
        {
            _idMapping = idMapping;
        }

        public void Publish(IActivityResponse response)
        {
            foreach (var m in _idMapping)
            {
                response.Publish(m);
            }

            // The number of mappings, not the number of messages requested.
            response.Publish("Message Count", _idMapping.Count);
        }
    }
}
