using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Domain.Publish
{
    /// <summary>
    /// Null Pattern to help simplify control flow design
    /// </summary>
    public class NullPublisher : IPublisher
    {
        /// <summary>
        /// Single shared instance. Publish does nothing, so commands can always return a publisher.
        /// </summary>
        public static readonly NullPublisher Instance = new NullPublisher();

        private NullPublisher()
        {
            
        }

        public void Publish(IActivityResponse response)
        {
            
        }
    }
}
