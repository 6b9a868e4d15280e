/*
 * Tracks the channels of one connection service in a table keyed by channel id and guarded by a
 * single lock, and passes user-specific requests through to the user session it was created with.
 * An id is reserved first with a null entry, bound to a channel with SetChannel, looked up with
 * GetChannel and removed with ReleaseChannelId. Looking up or releasing an id that is not in the
 * table throws a protocol-error exception.
 */
using System;
using System.Collections.Generic;

internal abstract class ChannelServiceBase : SshService
{
  private int nextChannelId;
  private SshTransport session;
  private readonly object syncRoot;
  /// <summary>
  /// Maps channel id to channel; a null value marks an id that is reserved but not yet bound to a
  /// channel.
  /// </summary>
  private readonly Dictionary<int, SshChannel> channels;
  private readonly IUserSession account;

  public ChannelServiceBase(IUserSession user)
  : base()
  {
    syncRoot = new object();
    channels = new Dictionary<int, SshChannel>();
    account = user;
  }

  public override IChannelInfo[] GetChannels()
  {
    List<IChannelInfo> result = new List<IChannelInfo>();
    object obj = syncRoot;
    lock (obj) {
      foreach (IChannelInfo channel in channels.Values)
      {
        result.Add(channel);
      }
    }
    return result.ToArray();
  }

  /// <summary>
  /// Reserves the next free channel id with a null placeholder. The id is filled in later by
  /// SetChannel, and ids already in use are skipped.
  /// </summary>
  internal int ReserveChannelId()
  {
    int result = 0;
    object obj = syncRoot;
    lock (obj)
    {
      int id;
      // Walks forward from nextChannelId past ids still in the table: with ids 3 and 4 taken and
      // nextChannelId at 3, it returns 5 and leaves nextChannelId at 6.
      do {
        id = nextChannelId;
        nextChannelId++;
      }
      while (channels.ContainsKey(id));
      channels.Add(id, null);
      result = id;
    }
    return result;
  }

  internal void ReleaseChannelId(int id)
  {
    object obj = syncRoot;
    lock (obj)
    {
      if (!channels.ContainsKey(id))
      {
        throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, string.Format("Channel {0} does not exist.", id));
      }
      channels.Remove(id);
    }
  }

  internal void SetChannel(int id, SshChannel channel)
  {
    object obj = syncRoot;
    lock (obj)
    {
      channels[id] = channel;
    }
  }

  internal SshChannel GetChannel(int id)
  {
    SshChannel result;
    object obj = syncRoot;
    lock (obj) {
      SshChannel channel;
      // A reserved id whose channel has not been set yet is present with a null value, so the
      // lookup returns null instead of throwing.
      if (!channels.TryGetValue(id, out channel)) {
        throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, string.Format("Channel {0} does not exist.", id));
      }
      result = channel;
    }
    return result;
  }

  internal object GetUserContext()
  {
    return account.GetUserContext();
  }
  
  protected internal override void Attach(SshTransport owner)
  {
    session = owner;
  }

  internal bool TryOpenForwarding(string name, int value, Action<IChannelHandler> callback)
  {
    return account.TryOpenForwarding(name, value, callback);
  }

  internal IChannelHandler OpenSubsystem(string name, string argument, out string error)
  {
    return account.OpenSubsystem(name, argument, out error);
  }

  public override string Name {
    get {
      return "ssh-connection";
    }
  }
}
