/*
 * Abstract SSH service contract: it is attached to a transport, fed messages by type, closed, and
 * asked for its channels and name.
 */
namespace ComponentPro.Sftp.Sftp
{
    internal abstract class SshService
    {
        public abstract SshChannelBase[] GetChannels();
        protected internal abstract void Attach(SshTransport transport);
        protected internal abstract void ProcessMessage(SshMessageType type, SshPacket packet);
        protected internal abstract void Close();
        public abstract string Name { get; }
    }
}
