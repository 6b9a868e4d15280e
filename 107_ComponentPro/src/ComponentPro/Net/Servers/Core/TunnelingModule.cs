/*
 * Tunneling module registered under the names "Tunneling" and "tunneling". Its CreateSubsystem
 * returns no subsystem and leaves errorMessage null for every user.
 */
using System.Diagnostics.CodeAnalysis;

namespace ComponentPro.Net.Servers.Core
{
    public class TunnelingModule : SshSubsystemModule
    {
        public TunnelingModule()
            : base("Tunneling", "tunneling", FileServerProtocol.Tunneling)
        {
        }

        /// <summary>
        /// The suppression covers errorMessage, which is only ever assigned null here.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "errorMessage")]
        internal override SshSubsystem CreateSubsystem(ServerUser user, out string errorMessage)
        {
            errorMessage = null;

            return null;
        }
    }
}
