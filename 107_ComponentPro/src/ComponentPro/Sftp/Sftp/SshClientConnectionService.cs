/*
 * Client side of the SSH connection service, which opens "session" channels asynchronously.
 * BeginOpenSession reserves a local channel id, sends a channel-open message and parks an
 * OpenSessionResult under that id. The server's confirmation or failure arrives through
 * ProcessMessage and completes it, while EndOpenSession blocks until then. Once a channel is
 * registered, channel messages are routed to it by recipient id. Server-initiated global requests
 * and channel opens end the connection with a protocol error.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace ComponentPro.Sftp.Sftp
{
    internal class SshClientConnectionService : SshConnectionService
    {
        /// <summary>
        /// Set by Attach; BeginOpenSession refuses to run while it is null.
        /// </summary>
        private SshTransport _transport;
        private readonly object _syncRoot;
        /// <summary>
        /// Opens still waiting for an answer, keyed by local channel id and guarded by _syncRoot.
        /// </summary>
        private readonly Dictionary<int, OpenSessionResult> _pendingOpens;

        public SshClientConnectionService()
            :
            base(null)
        {
            _syncRoot = new object();
            _pendingOpens = new Dictionary<int, OpenSessionResult>();
        }

        public IAsyncResult BeginOpenSession(AsyncCallback callback, object state)
        {
            IAsyncResult result;
            // The lock is held across send and registration, and the confirmation handler takes
            // the same lock. So the handler cannot look up the id before the pending entry exists.
            lock (_syncRoot)
            {
                if (_transport == null)
                {
                    throw new InvalidOperationException("Session not active.");
                }
                int channelId = AllocateChannelId();
                bool succeeded = false;
                try
                {
                    ChannelOpenMessage message = new ChannelOpenMessage("session", channelId, 0u);
                    _transport.SendMessage(message);
                    OpenSessionResult pending = new OpenSessionResult(message, callback, state);
                    _pendingOpens.Add(channelId, pending);
                    succeeded = true;
                    result = pending;
                }
                finally
                {
                    // If sending or registering throws, the reserved id is released so it is not
                    // left taken by a null placeholder.
                    if (!succeeded)
                    {
                        ReleaseChannel(channelId);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Blocks the caller until the open is answered, then returns the channel or rethrows the
        /// failure. Only results made by BeginOpenSession are accepted.
        /// </summary>
        public SshChannelBase EndOpenSession(IAsyncResult asyncResult)
        {
            OpenSessionResult result = asyncResult as OpenSessionResult;
            if (result == null)
            {
                throw new ArgumentException("Invalid async result.", "asyncResult");
            }
            result.AsyncWaitHandle.WaitOne();
            return result.GetChannel();
        }

        protected internal override void Attach(SshTransport transport)
        {
            // Both the base and this class keep the transport, because the base's field is
            // private.
            base.Attach(transport);
            _transport = transport;
        }

        protected internal override void ProcessMessage(SshMessageType type, SshPacket packet)
        {
            switch (type)
            {
                // A client does not accept global requests or channel opens from the server;
                // either one ends the connection.
                case SshMessageType.GlobalRequest:
                    {
                        throw new SshException(true, SshDisconnectReason.ProtocolError, "Unexpected packet received.");
                    }
                // Replies to global requests are ignored.
                case SshMessageType.RequestSuccess:
                case SshMessageType.RequestFailure:
                    {
                        return;
                    }
                case SshMessageType.ChannelOpen:
                    {
                        throw new SshException(true, SshDisconnectReason.ProtocolError, "Unexpected packet received.");
                    }
                case SshMessageType.ChannelOpenConfirmation:
                    {
                        ChannelOpenConfirmationMessage confirmation = new ChannelOpenConfirmationMessage(packet);
                        int channelId = confirmation.RecipientChannel;
                        // A reserved but unconfirmed id maps to null, so a non-null channel means
                        // a duplicate confirmation. An unknown id throws inside GetChannel.
                        SshChannel channel = GetChannel(channelId);
                        if (channel != null)
                        {
                            throw new SshException(true, SshDisconnectReason.ProtocolError, "Channel is already active.");
                        }
                        OpenSessionResult pending;
                        bool lockTaken = false;
                        try
                        {
                            Monitor.Enter(_syncRoot, ref lockTaken);
                            // The indexer throws KeyNotFoundException if no open is pending for
                            // this id.
                            pending = _pendingOpens[channelId];
                            _pendingOpens.Remove(channelId);
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                Monitor.Exit(_syncRoot);
                            }
                        }
                        // The channel is registered before the pending open completes, so a waiter
                        // woken by Complete finds it in the table.
                        channel = new SshChannel(_transport, this, pending.OpenMessage, confirmation, true);
                        SetChannel(channelId, channel);
                        pending.Complete(channel);
                        return;
                    }
                case SshMessageType.ChannelOpenFailure:
                    {
                        ChannelOpenFailureMessage failure = new ChannelOpenFailureMessage(packet);
                        int channelId = failure.RecipientChannel;
                        SshChannel channel = GetChannel(channelId);
                        if (channel != null)
                        {
                            throw new SshException(true, SshDisconnectReason.ProtocolError, "Channel is already active.");
                        }
                        OpenSessionResult pending;
                        bool lockTaken = false;
                        try
                        {
                            Monitor.Enter(_syncRoot, ref lockTaken);
                            // The reserved id is released under the same lock that removes the
                            // pending entry.
                            ReleaseChannel(channelId);
                            pending = _pendingOpens[channelId];
                            _pendingOpens.Remove(channelId);
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                Monitor.Exit(_syncRoot);
                            }
                        }
                        // The waiter in EndOpenSession receives this exception, built from the
                        // failure message text.
                        pending.Fail(new SshException(false, SshDisconnectReason.ProtocolError, failure.ToString()));
                        return;
                    }
                case SshMessageType.ChannelWindowAdjust:
                case SshMessageType.ChannelData:
                case SshMessageType.ChannelExtendedData:
                case SshMessageType.ChannelEof:
                case SshMessageType.ChannelClose:
                case SshMessageType.ChannelRequest:
                case SshMessageType.ChannelSuccess:
                case SshMessageType.ChannelFailure:
                    {
                        int channelId;
                        try
                        {
                            // Every channel message starts with the recipient channel id; a read
                            // failure is wrapped in an SshException.
                            channelId = packet.ReadInt32();
                        }
                        catch (Exception error)
                        {
                            throw new SshException(false, SshDisconnectReason.ProtocolError, "Error while parsing packet.", error);
                        }
                        SshChannel channel = GetChannel(channelId);
                        channel.ProcessMessage(type, packet);
                        // The id is released only after the channel has handled its close message.
                        if (type == SshMessageType.ChannelClose)
                        {
                            ReleaseChannel(channelId);
                        }
                        return;
                    }
            }
            // Any type not listed above ends the connection.
            throw new SshException(true, SshDisconnectReason.ProtocolError, "Unknown packet received.");
        }

        /// <summary>
        /// Complete or Fail stores the outcome, signals a manual-reset event that stays set, and
        /// queues the callback on the thread pool, so CompletedSynchronously is always false.
        /// </summary>
        private class OpenSessionResult : IAsyncResult
        {
            private SshException _error;
            private SshChannelBase _channel;
            private readonly ChannelOpenMessage _openMessage;
            private readonly AsyncCallback _callback;
            private readonly ManualResetEvent _waitHandle;
            private readonly object _state;
            /// <summary>
            /// Volatile so callers polling IsCompleted see the flag set by the completing thread.
            /// </summary>
            private volatile bool _isCompleted;

            public OpenSessionResult(ChannelOpenMessage openMessage, AsyncCallback callback, object state)
            {
                _openMessage = openMessage;
                _callback = callback;
                _state = state;
                _waitHandle = new ManualResetEvent(false);
            }

            public SshChannelBase GetChannel()
            {
                // A failed open rethrows the stored exception here, on the thread of the
                // EndOpenSession caller.
                if (_error != null)
                {
                    throw _error;
                }
                return _channel;
            }

            public void Complete(SshChannelBase channel)
            {
                _channel = channel;
                SetCompleted();
            }

            /// <summary>
            /// The thread-pool state argument is unused; the callback receives this result.
            /// </summary>
            private void InvokeCallback(object state)
            {
                _callback(this);
            }

            private void SetCompleted()
            {
                // The flag and event are set before the callback is queued, so the callback can
                // call EndOpenSession without blocking.
                _isCompleted = true;
                _waitHandle.Set();
                if (_callback != null)
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(InvokeCallback));
                }
            }

            public void Fail(SshException error)
            {
                _error = error;
                SetCompleted();
            }

            public object AsyncState
            {
                get
                {
                    return _state;
                }
            }

            public WaitHandle AsyncWaitHandle
            {
                get
                {
                    return _waitHandle;
                }
            }

            public bool CompletedSynchronously
            {
                get
                {
                    return false;
                }
            }

            public AsyncCallback Callback
            {
                get
                {
                    return _callback;
                }
            }

            public ChannelOpenMessage OpenMessage
            {
                get
                {
                    return _openMessage;
                }
            }

            public bool IsCompleted
            {
                get
                {
                    return _isCompleted;
                }
            }
        }
    }
}
