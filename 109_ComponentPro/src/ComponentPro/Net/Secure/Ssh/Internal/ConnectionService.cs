/*
 * Opens SSH "session" channels asynchronously and routes channel traffic to them. BeginOpenSession
 * takes a channel id, sends the open request and parks a PendingChannel under that id.
 * HandleMessage then either turns a confirmation into a registered SessionChannel or fails the
 * pending request. Later channel messages are sent to the channel by the id at their start.
 * syncRoot guards the pending table, and Attach must run before any open, because transport stays
 * null until then.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace ComponentPro.Net.Secure.Ssh.Internal
{
	internal class ConnectionService : ChannelServiceBase
	{
		private SshTransport transport;

		private readonly object syncRoot;

		/// <summary>
		/// Maps each locally allocated channel id to its in-flight open request; entries exist only
		/// between BeginOpenSession and the server's confirmation or failure.
		/// </summary>
		private readonly Dictionary<int, PendingChannel> pendingChannels;

		public ConnectionService() : base(null)
		{
			syncRoot = new object();
			pendingChannels = new Dictionary<int, PendingChannel>();
		}

		public IAsyncResult BeginOpenSession(AsyncCallback callback, object state)
		{
			// The lock is held across Send and the dictionary insert, so a confirmation handled on
			// another thread waits at its own lock on syncRoot until the pending entry exists.
			lock (syncRoot) {
				if (transport == null) {
					throw new InvalidOperationException("Session not active.");
				}
				int channelId = AllocateChannelId();
				// If Send or Add throws, registered stays false and the finally block returns the
				// id, so a failed open does not keep an id allocated.
				bool registered = false;
				try {
					ChannelOpenMessage openMessage = new ChannelOpenMessage("session", channelId, 0u);
					transport.Send(openMessage);
					PendingChannel pending = new PendingChannel(openMessage, callback, state);
					pendingChannels.Add(channelId, pending);
					registered = true;
					return pending;
				} finally {
					if (!registered) {
						ReleaseChannelId(channelId);
					}
				}
			}
		}

		public SshChannel EndOpenSession(IAsyncResult asyncResult)
		{
			PendingChannel pending = asyncResult as PendingChannel;
			if (pending == null) {
				throw new ArgumentException("Invalid async result.", "asyncResult");
			}
			// Blocks the caller until the server answers; GetResult then rethrows any open failure
			// as the stored SecureSessionException.
			pending.AsyncWaitHandle.WaitOne();
			return pending.GetResult();
		}

		protected internal override void Attach(SshTransport transport)
		{
			base.Attach(transport);
			this.transport = transport;
		}

		protected internal override void HandleMessage(PacketType messageType, Packet buffer)
		{
			switch (messageType) {
			// Server-initiated global requests and channel opens are refused by aborting the
			// session; replies to global requests are ignored.
			case PacketType.SSH_MSG_GLOBAL_REQUEST:
				throw new SecureSessionException(true, SecureSessionExceptionState.Error, "Unexpected packet received.");
			case PacketType.SSH_MSG_REQUEST_SUCCESS:
			case PacketType.SSH_MSG_REQUEST_FAILURE:
				return;
			case PacketType.SSH_MSG_CHANNEL_OPEN:
				throw new SecureSessionException(true, SecureSessionExceptionState.Error, "Unexpected packet received.");
			case PacketType.SSH_MSG_CHANNEL_OPEN_CONFIRMATION: {
				ChannelOpenConfirmationMessage confirmation = new ChannelOpenConfirmationMessage(buffer);
				int channelId = confirmation.RecipientChannel;
				// The recipient channel in the server's reply is the id this side chose in
				// BeginOpenSession; finding a live channel under it means the id was confirmed
				// twice.
				SessionChannel channel = GetChannel(channelId);
				if (channel != null) {
					throw new SecureSessionException(true, SecureSessionExceptionState.Error, "Channel is already active.");
				}
				PendingChannel pending;
				lock (syncRoot) {
					pending = pendingChannels[channelId];
					pendingChannels.Remove(channelId);
				}
				// The confirmed channel keeps its id allocated until SSH_MSG_CHANNEL_CLOSE; only a
				// failed open releases its id right away, below.
				channel = new SessionChannel(transport, this, pending.OpenMessage, confirmation, true);
				RegisterChannel(channelId, channel);
				pending.Complete(channel);
				return;
			}
			case PacketType.SSH_MSG_CHANNEL_OPEN_FAILURE: {
				ChannelOpenFailureMessage failure = new ChannelOpenFailureMessage(buffer);
				int channelId = failure.RecipientChannel;
				SessionChannel channel = GetChannel(channelId);
				if (channel != null) {
					throw new SecureSessionException(true, SecureSessionExceptionState.Error, "Channel is already active.");
				}
				PendingChannel pending;
				lock (syncRoot) {
					ReleaseChannelId(channelId);
					pending = pendingChannels[channelId];
					pendingChannels.Remove(channelId);
				}
				pending.Fail(new SecureSessionException(false, SecureSessionExceptionState.Error, failure.ToString()));
				return;
			}
			case PacketType.SSH_MSG_CHANNEL_WINDOW_ADJUST:
			case PacketType.SSH_MSG_CHANNEL_DATA:
			case PacketType.SSH_MSG_CHANNEL_EXTENDED_DATA:
			case PacketType.SSH_MSG_CHANNEL_EOF:
			case PacketType.SSH_MSG_CHANNEL_CLOSE:
			case PacketType.SSH_MSG_CHANNEL_REQUEST:
			case PacketType.SSH_MSG_CHANNEL_SUCCESS:
			case PacketType.SSH_MSG_CHANNEL_FAILURE: {
				int channelId;
				try {
					// Every message type in this group begins with the recipient channel id, so it
					// is read first and the remaining buffer goes to the channel.
					channelId = buffer.ReadInt32();
				} catch (Exception ex) {
					throw new SecureSessionException(false, SecureSessionExceptionState.Error, "Error while parsing packet.", ex);
				}
				SessionChannel channel = GetChannel(channelId);
				channel.HandleMessage(messageType, buffer);
				// The id is freed only after the channel has processed the close, so a new open
				// cannot reuse it while the old channel still handles it.
				if (messageType == PacketType.SSH_MSG_CHANNEL_CLOSE) {
					ReleaseChannelId(channelId);
				}
				return;
			}
			default:
				throw new SecureSessionException(true, SecureSessionExceptionState.Error, "Unknown packet received.");
			}
		}

		/// <summary>
		/// Serves as the IAsyncResult for one open request; the result or error is stored before
		/// SetCompleted, so a thread woken by the wait handle always sees it.
		/// </summary>
		private class PendingChannel : IAsyncResult
		{
			private SecureSessionException error;

			private SshChannel channel;

			private readonly ChannelOpenMessage openMessage;

			private readonly AsyncCallback callback;

			private readonly ManualResetEvent waitHandle;

			private readonly object state;

			private volatile bool completed;

			public PendingChannel(ChannelOpenMessage openMessage, AsyncCallback callback, object state)
			{
				this.openMessage = openMessage;
				this.callback = callback;
				this.state = state;
				waitHandle = new ManualResetEvent(false);
			}

			/// <summary>
			/// Throws the stored failure if Fail was called, otherwise returns the channel set by
			/// Complete.
			/// </summary>
			public SshChannel GetResult()
			{
				if (error != null) {
					throw error;
				}
				return channel;
			}

			public void Complete(SshChannel channel)
			{
				this.channel = channel;
				SetCompleted();
			}

			private void InvokeCallback(object unused)
			{
				callback(this);
			}

			/// <summary>
			/// The callback is queued on the thread pool instead of being called directly, so user
			/// code never runs on the thread that is processing incoming packets.
			/// </summary>
			private void SetCompleted()
			{
				completed = true;
				waitHandle.Set();
				if (callback != null) {
					ThreadPool.QueueUserWorkItem(InvokeCallback);
				}
			}

			public void Fail(SecureSessionException error)
			{
				this.error = error;
				SetCompleted();
			}

			public object AsyncState
			{
				get {
					return state;
				}
			}

			public WaitHandle AsyncWaitHandle
			{
				get {
					return waitHandle;
				}
			}

			/// <summary>
			/// Always false, because completion comes only from a later server reply.
			/// </summary>
			public bool CompletedSynchronously
			{
				get {
					return false;
				}
			}

			public AsyncCallback Callback
			{
				get {
					return callback;
				}
			}

			public ChannelOpenMessage OpenMessage
			{
				get {
					return openMessage;
				}
			}

			public bool IsCompleted
			{
				get {
					return completed;
				}
			}
		}
	}
}
