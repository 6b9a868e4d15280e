/*
 * Abstract provider whose ProcessMessage returns a bool; Close defaults to doing nothing and Name
 * to null.
 */
namespace ComponentPro.Sftp.Sftp
{
    internal abstract class SshServiceProvider
    {
        public abstract bool ProcessMessage(SshMessageType type, SshPacket packet);
        public abstract SshService GetService();
        public virtual void Close() { }
        public virtual string Name { get { return null; } }
    }
}
