/*
 * Sets the contract for authentication handlers: Handle consumes each incoming packet,
 * CreateSessionChannel opens the session afterwards, and Stop and Name have empty defaults.
 */
namespace ComponentPro.Net.Secure.Ssh.Internal
{
  /// <summary>
  /// Base of the authentication handlers.
  /// </summary>
  internal abstract class AuthSubsystemBase
  {
    public abstract bool Handle(PacketType commandType, Packet buffer);

    public abstract SshService CreateSessionChannel();

    public virtual void Stop()
    {
    }

    public virtual string Name
    {
      get {
        return null;
      }
    }
  }
}
