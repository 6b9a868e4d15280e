/*
 * Base for SSH connection services that keeps the channel table and forwards host-level requests.
 * Channel ids are reserved with a null placeholder, later filled by SetChannel and removed by
 * ReleaseChannel, all under _syncRoot. User state, TCP forwarding and named requests are passed to
 * the host given to the constructor.
 */
using System.Collections.Generic;

namespace ComponentPro.Sftp.Sftp
{
    internal abstract partial class SshConnectionService : SshService
    {
        private int _nextChannelId;
        private SshTransport _transport;
        private readonly object _syncRoot;
        private readonly Dictionary<int, SshChannel> _channels;
        private readonly SshConnectionHost _host;

        public SshConnectionService(SshConnectionHost host)
        {
            _syncRoot = new object();
            _channels = new Dictionary<int, SshChannel>();
            _host = host;
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while channels change.
        /// </summary>
        public override SshChannelBase[] GetChannels()
        {
            List<SshChannelBase> channels = new List<SshChannelBase>();
            lock (_syncRoot)
            {
                foreach (SshChannelBase channel in _channels.Values) channels.Add(channel);
            }
            return channels.ToArray();
        }

        /// <summary>
        /// Takes the counter value and advances it, skipping ids still in the table. With the
        /// counter at 3 and id 3 in use, it returns 4 and leaves the counter at 5.
        /// </summary>
        internal int AllocateChannelId()
        {
            int result, id;
            lock (_syncRoot)
            {
                do
                {
                    id = _nextChannelId;
                    ++_nextChannelId;
                } while (_channels.ContainsKey(id));
                _channels.Add(id, null);
                result = id;
            }
            return result;
        }

        /// <summary>
        /// Releasing an id that is not in the table is treated as a protocol error.
        /// </summary>
        internal void ReleaseChannel(int id)
        {
            lock (_syncRoot)
            {
                if (!_channels.ContainsKey(id))
                {
                    throw new SshException(true, SshDisconnectReason.ProtocolError, string.Format("Channel {0} does not exist.", id));
                }
                _channels.Remove(id);
            }
        }

        internal void SetChannel(int id, SshChannel channel)
        {
            lock (_syncRoot)
            {
                _channels[id] = channel;
            }
        }

        /// <summary>
        /// Unknown ids throw, while a reserved id not yet set returns null.
        /// </summary>
        internal SshChannel GetChannel(int id)
        {
            SshChannel result;
            lock (_syncRoot)
            {
                SshChannel channel;
                if (!_channels.TryGetValue(id, out channel))
                {
                    throw new SshException(true, SshDisconnectReason.ProtocolError, string.Format("Channel {0} does not exist.", id));
                }
                result = channel;
            }
            return result;
        }

        internal object GetUserState()
        {
            return _host.GetUserState();
        }

        protected internal override void Attach(SshTransport transport)
        {
            _transport = transport;
        }

        internal bool BeginTcpForward(string host, int port, System.Action<SshRequestResult> callback)
        {
            return _host.BeginTcpForward(host, port, callback);
        }

        internal SshRequestResult HandleRequest(string name, string value, out string message)
        {
            return _host.HandleRequest(name, value, out message);
        }

        public override string Name
        {
            get
            {
                return "ssh-connection";
            }
        }
    }
}
