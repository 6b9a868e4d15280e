/*
 * Relays one local socket over one SSH channel in both directions. Local-to-remote runs as a chain
 * of asynchronous socket receives, each pushed completely into the channel before the next receive
 * starts. Remote-to-local runs from the channel's extended-data events, reading into remoteBuffer
 * and chaining asynchronous socket sends. headerInserted, guarded by thisLock, marks a
 * remote-to-local send in flight, so an event and a send completion never start two sends at once.
 * End of input on one side shuts down the other direction, and a failure closes the side that was
 * being written.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using ComponentPro.Diagnostics;
using ComponentPro.Net;
using ComponentPro.Net.Terminal;

namespace ComponentPro.Net.Terminal
{
	class TerminalShellPortForward
	{
		/// <summary>
		/// currentIndex up to updateThreshold is the slice of remoteBuffer read from the channel
		/// but not yet sent locally; both reset to 0 once that slice is empty.
		/// </summary>
		private int currentIndex;
		private int updateThreshold;
		private readonly byte[] localBuffer;
		private readonly Socket localSocket;
		private readonly byte[] remoteBuffer;
		private readonly SecureShellChannel remoteChannel;
		private readonly int id;
		private readonly object thisLock;
		private readonly SshClient client;
		private bool remoteEof;
		private bool headerInserted;
		/// <summary>
		/// Shared by all instances; Interlocked.Increment in the constructor gives each forward a
		/// distinct ID, starting at 1.
		/// </summary>
		private static int nextForwardID;

		public int ID
		{
			get { return this.id; }
		}

		public TerminalShellPortForward(SshClient client, Socket localSocket, SecureShellChannel remoteChannel)
		{
			this.id = Interlocked.Increment(ref nextForwardID);
			this.client = client;
			this.localSocket = localSocket;
			this.remoteChannel = remoteChannel;
			this.thisLock = new object();
			this.localBuffer = new byte[4096 * 4];
			this.remoteBuffer = new byte[4096 * 4];
			this.remoteChannel.ExtendedDataMode = SecureShellChannelExtendedDataMode.Both;
			this.remoteChannel.ExtendedDataReceived += new EventHandler<SshExtendedDataReceivedEventArgs>(Channel_StdErrReceived);
			// Later local receives are re-armed only from LocalReceiveCompleted.
			this.localSocket.BeginReceive(this.localBuffer, 0, this.localBuffer.Length, SocketFlags.None, new AsyncCallback(this.LocalReceiveCompleted), null);
			// Drains anything the channel already buffered before the first event arrives, under the lock and the
			// flag the channel events take, so that an event meanwhile starts no second send.
			lock (this.thisLock)
			{
				this.headerInserted = true;
				this.TrySendRemoteToLocal();
			}
		}

		private bool EnsureConnected()
		{
			// The remote side is usable only while no EOF has been seen, the channel is Opened and
			// the client is still connected.
			return !this.remoteEof && this.remoteChannel.State == SecureShellChannelState.Opened && this.client.IsConnected;
		}

		/// <summary>
		/// Half-closes the channel, sending EOF and then shutting it down, only while it is usable.
		/// Errors are ignored because this runs on cleanup paths.
		/// </summary>
		internal void CloseRemote()
		{
			try
			{
				if (this.EnsureConnected())
				{
					this.remoteChannel.SendEof();
					this.remoteChannel.Shutdown();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Returns true for errors that just end the transfer, which callers then don't log: any
		/// ObjectDisposedException, a SecureShellException once the remote side is unusable, or a
		/// SocketException with error code 10053. A SocketException with any other code while
		/// connected returns false.
		/// </summary>
		private bool IsTransferException(Exception ex)
		{
			if ((!(ex is SecureShellException) || this.EnsureConnected()) && !(ex is ObjectDisposedException))
			{
				SocketException socketException = ex as SocketException;
				if (socketException == null || socketException.ErrorCode != 10053)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Must run under thisLock with headerInserted set. Example: the channel yields 100 bytes,
		/// so updateThreshold is 100 and bytes 0-99 are sent. If the send takes 60, currentIndex
		/// becomes 60; the next call appends channel data after byte 100 and resends from 60. If no
		/// send starts, the flag is cleared so the next event can restart the drain.
		/// </summary>
		private void TrySendRemoteToLocal()
		{
			if (remoteChannel.Available > 0 || remoteEof)
			{
				if (this.currentIndex == this.updateThreshold)
				{
					this.updateThreshold = 0;
					this.currentIndex = 0;
				}

				updateThreshold += remoteChannel.Receive(remoteBuffer, updateThreshold, remoteBuffer.Length - updateThreshold);
				if (localSocket.Connected)
				{
					// A read that added nothing while nothing is pending means the remote side has
					// ended, so the local socket is half-closed and then closed.
					if (updateThreshold > currentIndex)
					{
						localSocket.BeginSend(remoteBuffer, this.currentIndex, this.updateThreshold - this.currentIndex, SocketFlags.None, new AsyncCallback(this.LocalSendCompleted), null);
						return;
					}
					else
					{
						localSocket.Shutdown(SocketShutdown.Send);
						localSocket.Close();
					}
				}
			}
			this.headerInserted = false;
		}

		internal void CloseLocal()
		{
			try
			{
				if (this.localSocket.Connected)
				{
					this.localSocket.Close();
				}
			}
			catch
			{
			}
		}

		//
		// LocalSendCompleted private event handler.
		//
		private void LocalSendCompleted(IAsyncResult ar)
		{
			try
			{
				if (localSocket.Connected)
				{
					bool lockTaken = false;
					try
					{
						System.Threading.Monitor.Enter(thisLock, ref lockTaken);
						// EndSend may report fewer bytes than requested; the rest stays in the
						// slice and is resent by TrySendRemoteToLocal.
						this.currentIndex += localSocket.EndSend(ar);
						this.TrySendRemoteToLocal();
					}
					finally
					{
						if (lockTaken)
							System.Threading.Monitor.Exit(thisLock);
					}
				}
			}
			catch (Exception ex)
			{
				if (!IsTransferException(ex))
				{
					DebugLogException("Error while proxying data", ex);
				}
				CloseLocal();
			}
		}

		//
		// LocalReceiveCompleted private event handler.
		//
		private void LocalReceiveCompleted(IAsyncResult ar)
		{
			try
			{
				int i;
				try
				{
					// A closed or disposed socket counts as a zero-byte read, that is, end of
					// local input.
					if (!this.localSocket.Connected)
					{
						i = 0;
					}
					else
					{
						i = this.localSocket.EndReceive(ar);
					}
				}
				catch (ObjectDisposedException)
				{
					i = 0;
				}
				if (i == 0)
				{
					if (this.EnsureConnected())
					{
						this.remoteChannel.Shutdown();
					}
				}
				else
				{
					// Offset into localBuffer, separate from the field of the same name. Send may
					// take fewer bytes than given, so the loop runs until all i bytes are in the
					// channel, and stops silently if the remote side becomes unusable.
					int currentIndex = 0;
					while (i > 0)
					{
						if (!this.EnsureConnected())
						{
							return;
						}
						int num2 = this.remoteChannel.Send(this.localBuffer, currentIndex, i);
						currentIndex += num2;
						i -= num2;
					}
					try
					{
						if (this.localSocket.Connected)
						{
							this.localSocket.BeginReceive(this.localBuffer, 0, this.localBuffer.Length, SocketFlags.None, new AsyncCallback(this.LocalReceiveCompleted), null);
							return;
						}
					}
					catch
					{
					}
					// Reached when the local socket has disconnected or re-arming the receive
					// threw.
					this.CloseRemote();
				}
			}
			catch (Exception ex)
			{
				if (!IsTransferException(ex))
				{
					DebugLogException("Error while proxying data", ex);
				}
				CloseRemote();
			}
		}

		//
		// Channel_StdErrReceived private event handler.
		//
		private void Channel_StdErrReceived(object sender, SshExtendedDataReceivedEventArgs e)
		{
			try
			{
				// Only type code 0 is handled. A zero-length event marks remote end of input, and
				// if the channel is already closed the client is told about this forward first.
				if (e.TypeCode == 0)
				{
					bool lockTaken = false;
					try
					{
						System.Threading.Monitor.Enter(thisLock, ref lockTaken);

						if (e.Length == 0)
						{
							if (remoteChannel.State == SecureShellChannelState.Closed)
							{
								client.UpdateTerminalPortForwarded(this);
							}
							this.remoteEof = true;
						}

						// Starts a drain only when none is in flight; otherwise the pending send
						// completion picks up the new data.
						if (!this.headerInserted)
						{
							this.headerInserted = true;
							this.TrySendRemoteToLocal();
						}
					}
					finally
					{
						if (lockTaken)
							System.Threading.Monitor.Exit(thisLock);
					}
				}
			}
			catch (Exception ex)
			{
				try
				{
					if (!IsTransferException(ex))
					{
						DebugLogException("Error while proxying data", ex);
					}
					CloseLocal();
				}
				catch (Exception ex2)
				{
					DebugLogException("Error while closing socket", ex2);
				}
			}
		}

		//
		// private debug helper methods.
		//
		private void DebugLogException(string message, Exception ex)
		{
			client.TraceEvent(TraceEventType.Error, 0, "SSH", "{0}: {1}", new object[] { message, ex });
		}
	}
}
