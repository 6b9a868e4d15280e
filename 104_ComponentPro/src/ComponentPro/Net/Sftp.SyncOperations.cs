using System;
using System.IO;
using System.Net.Sockets;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.IO;

namespace ComponentPro.Net
{
	/// <summary>
	/// Implements the FTP protocol over <see cref="SecureShellConnection"/>.
	/// </summary>
	public partial class Sftp : FileSystem, IRemoteFileSystem, IFileSystem, IDisposable, ISecureShellClient
	{
		#region Public Events

		/// <summary>
		/// Occurs when the file system encountered an error and reconnected to the server.
		/// </summary>
		[Description("Occurs when the file system encountered an error and reconnected to the server.")]
		public event ReconnectedEventHandler Reconnected
		{
			// Handlers are stored in bc, which OnReconnected reads. Adding or removing here is not
			// synchronized beyond what delegate combination itself provides.
			add { bc += value; }
			remove { bc -= value; }
		}

		#endregion Public Events

		#region Protected Methods

		/// <summary>
		/// Raises the <see cref="Reconnected"/> event.
		/// </summary>
		/// <param name="sender">
		/// Sender of the event.
		/// </param>
		/// <param name="e">
		/// Event parameter.
		/// </param>
		protected internal virtual void OnReconnected(object sender, ReconnectedEventArgs e)
		{
			// Copied to a local so a handler removed on another thread between the null test and
			// the call cannot cause a NullReferenceException.
			ReconnectedEventHandler del = bc;
			if (del != null)
				if (e.AsyncOp == null)
					del(sender, e);
				else
					e.AsyncOp.SynchronizationContext.Send(
						delegate(object param)
						{
							del(sender, e);
						}, null);
		}

		#endregion Protected Methods

		#region Public Methods

		#region Properties

		/// <summary>
		/// Determines whether an exception or its inner exception indicates the connection to the server is broken.
		/// </summary>
		/// <param name="ex">
		/// An <see cref="Exception"/> to check.
		/// </param>
		/// <returns>
		/// <b>true</b> if the exception or its inner exception indicates the connection to the server is broken; otherwise, <b>false</b>.
		/// </returns>
		public bool IsFatalError(Exception ex)
		{
			// Classifies with the shared c_KAA operation, so the same handler override applies
			// here as during transfers.
			return IsConnectionBroken(ex, c_KAA);
		}

		/// <summary>
		/// Gets a Boolean value indicating whether the file system encountered a fatal error.
		/// </summary>
		/// <returns>
		/// <b>true</b> if the file system encountered a fatal error; otherwise, <b>false</b>.
		/// </returns>
		public bool EncounteredFatalError
		{
			get { return c_K6F; }
		}

		#endregion Properties

		#region Auxillary Methods

		// Summary:
		//     Determines whether an exception or its inner exception indicates the
		//     connection is broken.
		//
		// Parameters:
		//   ex:
		//     An System.Exception to check.
		//
		// Returns:
		//     true if the exception or its inner exception indicates the connection
		//     to the server is broken; otherwise, false.
		private bool IsConnectionBroken(System.Exception ex, AsyncOperation asyncOp)
		{
			// A handler for ReconnectionErrorChecking can force the answer either way. Only the
			// default value falls through to the built-in checks below. The event is raised with
			// c_KAA even when asyncOp is passed in.
			var re = new ReconnectionErrorCheckingEventArgs(c_KAA, ex);
			this.OnReconnectionErrorChecking(this, re);
			
			switch (re.ReconnectionRequired)
			{
				case OptionValue.False:
					return false;
				case OptionValue.True:
					return true;
				default:
					break;
			}

			// Only the innermost exception is classified, so a socket error wrapped in any number
			// of other exceptions still counts as a broken connection.
			while(ex.InnerException != null)
				ex = ex.InnerException;

			// Check for socket exception
			var sex = ex as System.Net.Sockets.SocketException;
			if (sex != null)
				return true;

			// Check for I/O invalid operations exception
			var x = ex as System.InvalidOperationException;
			// Every InvalidOperationException counts as broken, not only ones that come from I/O,
			// so any such error inside a wrapped call triggers a reconnect.
			if (x != null)
				return true;

			// Check for error in the safe shell protocol
			var sshex = ex as SecureShellException;
			// A SecureShellException counts only when its c_RQE member is true.
			if (sshex != null && sshex.c_RQE)
				return true;

			var fex = ex as SftpException;
			if (fex != null)
			{
				// For SFTP errors, only Timeout and ConnectionClosed mean the link is gone. Other
				// statuses are server replies on a live session and are rethrown unchanged.
				if (fex.Status == SftpExceptionStatus.Timeout ||
					fex.Status == SftpExceptionStatus.ConnectionClosed)
					return true;
			}

			// Anything not matched above, including server-side file errors, goes back to the
			// caller without a reconnect.
			return false;
		}

		#endregion Auxillary Methods

		#region Other Methods

		/// <summary>
		/// Blocks the calling thread until reconnected, cancelled, or out of retries. It either
		/// returns normally with the session re-established or throws.
		/// </summary>
		private void Reconnect(Exception error, AsyncOperation asyncOp)
		{
			int attempt = 1;
			// Captured before the first reconnect so the working folder can be restored
			// afterwards. A fresh session does not start in it.
			string lastDirectory = c_WSG;
			while (true)
			{
				ReconnectingEventArgs e = new ReconnectingEventArgs(asyncOp, error, attempt, false, 0);
				OnReconnecting(this, e);
				// A handler can cancel before any wait or connect. The caller then gets the
				// original error, not a reconnection error.
				if (e.Cancel)
				{
					XTrace.WriteLine(this, TraceEventType.Information, "Info", "Reconnection canceled. Error: " + error.Message);
					throw error;
				}

				XTrace.WriteLine(this, TraceEventType.Error, "Info", "Connection to the server has been lost");

				// Environment.TickCount is a wrapping int, but the subtraction wraps the same way,
				// so the gap stays correct across the rollover. Example: ReconnectionFailureDelay
				// 5000 and a gap of 3000 ms mean the wait below runs. A larger gap skips the wait
				// and reconnects at once.
				int startTick = Environment.TickCount;
				if (startTick - this.c_H6F <= this.ReconnectionFailureDelay)
				{
					XTrace.WriteLine(this, TraceEventType.Information, "Info", string.Format("Waiting for {0} seconds to reconnect...", this.ReconnectionFailureDelay / 1000.0f));
					int elapsed;
					// The wait is measured from startTick, not from the recorded tick, so the full
					// delay is waited each time. Polling every 50 ms lets cancellation, through
					// IsCancelling or the event's Cancel, stop it within about one tick.
					while((elapsed = Environment.TickCount - startTick) < this.ReconnectionFailureDelay && !IsCancelling())
					{
						Thread.Sleep(50);
						// The second argument true and the elapsed milliseconds mark this as a
						// progress report from inside the wait. The first report of each attempt
						// passes false and 0.
						e = new ReconnectingEventArgs(asyncOp, error, attempt, true, elapsed);
						OnReconnecting(this, e);
						if (e.Cancel)
						{
							XTrace.WriteLine(this, TraceEventType.Information, "Info", "Reconnection canceled. Error: " + error.Message);
							throw error;
						}
					}
				}

				// Checked again after the wait because the loop also ends on IsCancelling. Without
				// this check, a cancel during the wait would still go on to reconnect.
				if (IsCancelling())
				{
					XTrace.WriteLine(this, TraceEventType.Information, "Info", "Reconnection canceled. Error: " + error.Message);
					throw error;
				}

				XTrace.WriteLine(this, TraceEventType.Information, "Info", "Trying to reconnect...");
				c_MYB(asyncOp, false);
				try
				{
					((IRemoteFileSystem)this).Connect(((IRemoteFileSystem)this).GetConnectionParameters());
					((IRemoteFileSystem)this).Authenticate(((IRemoteFileSystem)this).GetAuthenticationParameters());
				}
				catch (Exception reconnectError)
				{
					c_J6F();

					attempt++;

					// If we reach end of retries to reconnect, let the user handle the error.
					if (attempt > this.ReconnectionMaxRetries || !IsConnectionBroken(reconnectError, asyncOp))
					{
						// Sets the value that EncounteredFatalError returns. Once set, it stays
						// true, because nothing in this class resets it.
						this.c_K6F = true;
						XTrace.WriteLine(this, TraceEventType.Error, "Info", "Reconnection fails. Error: " + reconnectError.Message);
						// Rethrows the connect failure, not the error that started the
						// reconnection.
						throw;
					}
					// Loops back to raise Reconnecting with the new attempt number and to apply
					// the delay check again.
					continue;
				}
				break;
			}

			// Failures while changing back to the folder are swallowed, so a folder that has
			// disappeared does not undo a successful reconnection.
			if (lastDirectory != null)
				try
				{
					// This calls the inner folder change directly, not the reconnecting wrapper
					// c_RGF. A failure here therefore cannot start a nested reconnection.
					c_T6F(lastDirectory, asyncOp);
				}
				catch {}

			// attempt is the number of the connect try that succeeded. It is 1 when the first try
			// works.
			var re = new ReconnectedEventArgs(asyncOp, error, attempt);
			OnReconnected(this, re);
		}

		#endregion Other Methods

		#region Wrapper Methods

		internal override void c_QMF(string path, ProgressFileItem item, AsyncOperation asyncOp)
		{
			// With zero retries there is no loop and no catch, so every error, broken connection
			// or not, reaches the caller unchanged.
			if (this.ReconnectionMaxRetries == 0)
			{
				c_V6F(path, item, asyncOp);
				return;
			}

			while(true)
			{
				try
				{
					c_V6F(path, item, asyncOp);
				}
				catch(Exception ex)
				{
					// Only broken-connection errors are retried. Protocol or argument errors
					// propagate at once, even when retries are enabled.
					if (!IsConnectionBroken(ex, asyncOp))
						throw;

					// Reconnect either returns with a working session or throws, so this loop ends
					// only by success or by an exception from Reconnect.
					Reconnect(ex, asyncOp);
					continue;
				}
				break;
			}
		}

		internal override void c_RGF(string path, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				c_T6F(path, asyncOp);
				return;
			}

			while(true)
			{
				try
				{
					c_T6F(path, asyncOp);
				}
				catch(Exception ex)
				{
					if (!IsConnectionBroken(ex, asyncOp))
						throw;

					Reconnect(ex, asyncOp);
					continue;
				}
				break;
			}
		}

		internal override bool c_GQF(string path, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				return c_W6F(path, asyncOp);
			}

			while(true)
			{
				try
				{
					// Returning from inside the try is the success exit, so the loop needs no
					// break.
					return c_W6F(path, asyncOp);
				}
				catch(Exception ex)
				{
					if (!IsConnectionBroken(ex, asyncOp))
						throw;

					Reconnect(ex, asyncOp);
					continue;
				}
			}
		}

		internal override bool c_GRF(string path, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				return c_X6F(path, asyncOp);
			}

			while(true)
			{
				try
				{
					return c_X6F(path, asyncOp);
				}
				catch(Exception ex)
				{
					if (!IsConnectionBroken(ex, asyncOp))
						throw;

					Reconnect(ex, asyncOp);
					continue;
				}
			}
		}

		internal override void c_CLF(string path, ProgressFileItem item, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				c_Y6F(path, item, asyncOp);
				return;
			}

			while(true)
			{
				try
				{
					c_Y6F(path, item, asyncOp);
					// Returning here is the only success exit. Every other path through the loop
					// either rethrows or retries.
					return;
				}
				catch(Exception ex)
				{
					if (!IsConnectionBroken(ex, asyncOp))
						throw;

					Reconnect(ex, asyncOp);

					// After reconnecting, the check below asks the server about the path. A true
					// result ends the call instead of repeating it, because the request may have
					// reached the server before the connection broke.
					if (c_W6F(path, asyncOp))
						return;

					continue;
				}
			}
		}

		internal override void c_ZHF(string path, ProgressFileItem item, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				c_Z6F(path, item, asyncOp);
				return;
			}

			while(true)
			{
				try
				{
					c_Z6F(path, item, asyncOp);
					return;
				}
				catch(Exception ex)
				{
					if (!IsConnectionBroken(ex, asyncOp))
						throw;

					Reconnect(ex, asyncOp);

					// Same rule as the other post-reconnect check: a true answer for the path
					// after reconnecting is taken as done and the call is not repeated.
					if (c_X6F(path, asyncOp))
						return;

					continue;
				}
			}
		}

		internal override AbstractFileInfo c_YFF(string path, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				return c_A7F(path, asyncOp);
			}

			while(true)
			{
				try
				{
					return c_A7F(path, asyncOp);
				}
				catch(Exception ex)
				{
					if (!IsConnectionBroken(ex, asyncOp))
						throw;

					Reconnect(ex, asyncOp);
					continue;
				}
			}
		}

		internal override DateTime c_PQF(string path, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				return c_B7F(path, asyncOp);
			}

			while(true)
			{
				try
				{
					return c_B7F(path, asyncOp);
				}
				catch(Exception ex)
				{
					if (!IsConnectionBroken(ex, asyncOp))
						throw;

					Reconnect(ex, asyncOp);
					continue;
				}
			}
		}

		internal override void c_LQF(string path, DateTime dateTime, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				c_C7F(path, dateTime, asyncOp);
				return;
			}

			while(true)
			{
				try
				{
					c_C7F(path, dateTime, asyncOp);
				}
				catch(Exception ex)
				{
					if (!IsConnectionBroken(ex, asyncOp))
						throw;

					Reconnect(ex, asyncOp);
					continue;
				}
				break;
			}
		}

		internal override long c_QQF(string path, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				return c_D7F(path, asyncOp);
			}

			while(true)
			{
				try
				{
					return c_D7F(path, asyncOp);
				}
				catch(Exception ex)
				{
					if (!IsConnectionBroken(ex, asyncOp))
						throw;

					Reconnect(ex, asyncOp);
					continue;
				}
			}
		}

		internal override FileInfoCollection c_SGF(string path, SearchCondition condition, bool option, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				return c_F7F(path, condition, option, asyncOp);
			}

			while(true)
			{
				try
				{
					return c_F7F(path, condition, option, asyncOp);
				}
				catch (Exception ex)
				{
					if (!IsConnectionBroken(ex, asyncOp))
						throw;

					Reconnect(ex, asyncOp);
					continue;
				}
			}
		}

		internal override void c_ZMF(string path, string newPath, ProgressFileItem item, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				c_G7F(path, newPath, item, asyncOp);
				return;
			}

			while(true)
			{
				try
				{
					c_G7F(path, newPath, item, asyncOp);
					return;
				}
				catch(Exception ex)
				{
					if (!IsConnectionBroken(ex, asyncOp))
						throw;

					Reconnect(ex, asyncOp);
					continue;
				}
			}
		}

		internal override long c_SCF(bool option, ProgressFileItem item, Stream outputStream, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				return c_J7F(option, item, outputStream, asyncOp);
			}

			while (true)
			{
				try
				{
					return c_J7F(option, item, outputStream, asyncOp);
				}
				catch(Exception ex)
				{
					if (!IsConnectionBroken(ex, asyncOp))
						throw;

					Reconnect(ex, asyncOp);

					// Flushed first so buffered bytes reach the destination before its length is
					// read. Otherwise the measured length would be short and those bytes would be
					// sent again. A failed flush is ignored, and the length check below decides
					// what is kept.
					if (outputStream != null)
						try { outputStream.Flush(); } catch {}

					long destinationLength;
					try
					{
						// The length comes from the destination item's own file system, not from
						// this connection. It may be a local disk file that still holds the bytes
						// written before the drop.
						destinationLength = item.DestinationFileInfo.FileSystem.c_QQF(item.DestinationFileInfo.FullName, asyncOp);
					}
					catch
					{
						// If cannot get here, download from the beginning.
						item.TransferStatistics.TotalBytesTransferred -= item.BytesTransferred;
						// Together with the line above, this takes back everything this attempt
						// added to the total. The retry then starts over without inflating the
						// statistics.
						item.BytesTransferred = 0;
						// The offsets are not changed here, so the retry writes from the same
						// offsets as the failed attempt.
						continue;
					}

					// The destination file's real length is the only reliable record of what
					// survived the drop, so both offsets move by how far it grew. Example:
					// DestinationOffset 1000 and a destination now 1800 bytes long give a delta of
					// 800, so destination and source offsets each advance by 800 and the next
					// attempt starts at source byte SourceOffset + 800.
					long delta = destinationLength - item.DestinationOffset;
					item.DestinationOffset += delta;
					item.SourceOffset += delta;
					// BytesTransferred counts what this attempt reported, which can be more than
					// what reached the destination. Only the persisted delta stays in the running
					// total. Example: 900 reported but only 800 on disk gives 800 - 900 = -100
					// added to TotalBytesTransferred.
					item.TransferStatistics.TotalBytesTransferred += delta - item.BytesTransferred;
					// Reset before the retry so the next attempt counts only its own bytes. If
					// this were left as is, the next correction would subtract them twice.
					item.BytesTransferred = 0;
					continue;
				}
			}
		}

		internal override long c_ZQF(ProgressFileItem item, Stream sourceStream, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				return c_M7F(item, sourceStream, asyncOp);
			}

			while (true)
			{
				// Taken at the top of every pass, so each retry restores the position that
				// belonged to its own attempt and not to the first one.
				long savedPosition;
				if (sourceStream != null && sourceStream.CanSeek)
				{
					savedPosition = sourceStream.Position;
				}
				else
				{
					// -1 means the stream cannot seek or is null. Such a stream is never
					// repositioned, so a retry continues from wherever the failed read left it.
					savedPosition = -1;
				}

				try
				{
					return c_M7F(item, sourceStream, asyncOp);
				}
				catch(Exception ex)
				{
					if (!IsConnectionBroken(ex, asyncOp))
						throw;

					Reconnect(ex, asyncOp);

					long destinationLength;
					try
					{
						// Read through the reconnecting size wrapper, so a drop while measuring
						// also triggers reconnection before the catch below is used.
						destinationLength = c_D7F(item.DestinationFileInfo.FullName, asyncOp);
					}
					catch
					{
						// If the remote size cannot be read, restart from the saved position.
						if (savedPosition != -1)
							sourceStream.Position = savedPosition;

						// The remote length is unknown, so all of this attempt's progress is taken
						// back and the retry resends from the saved position.
						item.TransferStatistics.TotalBytesTransferred -= item.BytesTransferred;
						item.BytesTransferred = 0;
						continue;
					}

					// The remote file length says how many source bytes the server kept. Example:
					// saved position 5000, DestinationOffset 2000 and a remote length of 2600 give
					// a delta of 600, so the stream is moved to 5600 and both offsets advance by
					// 600.
					long delta = destinationLength - item.DestinationOffset;
					if (savedPosition != -1)
						sourceStream.Position = savedPosition + delta;
					item.DestinationOffset += delta;
					item.SourceOffset += delta;
					// Same correction as for downloads: only bytes the server really stored stay
					// in the total. Example: 700 reported and a delta of 600 means 100 is
					// subtracted.
					item.TransferStatistics.TotalBytesTransferred += delta - item.BytesTransferred;
					// Cleared so the next attempt's count starts from zero and is not subtracted
					// again on a later failure.
					item.BytesTransferred = 0;
					continue;
				}
			}
		}

		internal override string[] c_NXF(string path, SearchCondition condition, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				return c_XSG(path, condition, asyncOp);
			}

			while(true)
			{
				try
				{
					return c_XSG(path, condition, asyncOp);
				}
				catch(Exception ex)
				{
					if (!IsConnectionBroken(ex, asyncOp))
						throw;

					Reconnect(ex, asyncOp);
					continue;
				}
			}
		}

		private void SetFileAttributesWithReconnection(string remotePath, SftpFileAttributes attributes, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				c_ATG(remotePath, attributes, asyncOp);
				return;
			}

			while(true)
			{
				try
				{
					c_ATG(remotePath, attributes, asyncOp);
				}
				catch(Exception ex)
				{
					if (!IsConnectionBroken(ex, asyncOp))
						throw;

					Reconnect(ex, asyncOp);
					continue;
				}
				return;
			}
		}

		internal void ExecuteWithReconnection(AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				c_VSG(asyncOp);
				return;
			}

			while(true)
			{
				try
				{
					c_VSG(asyncOp);
				}
				catch(Exception ex)
				{
					if (!IsConnectionBroken(ex, asyncOp))
						throw;

					Reconnect(ex, asyncOp);
					continue;
				}
				break;
			}
		}

		#endregion Wrapper Methods

		#region Resume Upload Methods

		// Synchronous methods

		/// <summary>
		/// Resumes uploading a file on the remote server by appending the remaining bytes.
		/// </summary>
		/// <param name="sourceStream">
		/// A <see cref="Stream"/> to resume uploading.
		/// </param>
		/// <param name="remotePath">
		/// Path of the remote file to resume upload.
		/// </param>
		/// <returns>
		/// Number of bytes uploaded.
		/// </returns>
		/// <exception cref="T:System.ArgumentException">
		/// <para>
		/// <i>remotePath</i> parameter is empty.
		/// </para>
		/// </exception>
		/// <exception cref="T:System.ArgumentNullException">
		/// <para>
		/// <i>remotePath</i> parameter is <b>null</b> or <i>sourceStream</i> parameter is <b>null</b>.
		/// </para>
		/// </exception>
		/// <exception cref="T:System.NotSupportedException">
		/// <para>
		/// <i>sourceStream</i> cannot seek.
		/// </para>
		/// </exception>
		/// <exception cref="T:System.ObjectDisposedException">
		/// <para>
		/// <i>sourceStream</i> is closed.
		/// </para>
		/// </exception>
		/// <exception cref="T:System.IO.IOException">
		/// <para>
		/// Remote server reported an error.
		/// </para>
		/// -or-
		/// Error within the file system it self.
		/// </exception>
		/// <exception cref="T:System.Security.Cryptography.CryptographicException">
		/// <para>
		/// Error in establishing a secure connection.
		/// </para>
		/// </exception>
		/// <remarks>
		/// <para>
		/// This method resumes uploading a file on the remote server.
		/// If the file does not exist, a new file will be created. This method calculates the remaining bytes to be
		/// uploaded, e.g. this method uploads the bytes starting from the current stream position, not from the beginning lf the stream.
		/// The caller must set the stream position to the beginning of the remaining bytes. This method keeps the file open for writing
		/// in storing modes until the whole stream is uploaded to the remote server.
		/// </para>
		/// </remarks>
		/// <seealso cref="ResumeUploadFileAsync(Stream,string)"/>
		public long ResumeUploadFile(Stream sourceStream, string remotePath)
		{
			// Checked here because the stream overload does not pass through path-pair validation
			// before the transfer starts.
			if (sourceStream == null)
				throw new ArgumentNullException("sourceStream");
				
			return c_MYF(sourceStream, this, remotePath, c_KAA);
		}

		/// <summary>
		/// Resumes uploading a file on the remote server by appending the remaining bytes.
		/// </summary>
		/// <param name="localPath">
		/// Path of the local file to resume uploading.
		/// </param>
		/// <param name="remotePath">
		/// Path of the remote file to resume upload.
		/// </param>
		/// <returns>
		/// Number of bytes uploaded.
		/// </returns>
		/// <exception cref="T:System.ArgumentException">
		/// <para>
		/// <i>localPath</i> parameter is empty.
		/// </para>
		/// <para>-or-</para>
		/// <para>
		/// <i>remotePath</i> parameter is empty.
		/// </para>
		/// </exception>
		/// <exception cref="T:System.ArgumentNullException">
		/// <para>
		/// <i>localPath</i> parameter is <b>null</b>.
		/// </para>
		/// <para>-or-</para>
		/// <para>
		/// <i>remotePath</i> parameter is <b>null</b>.
		/// </para>
		/// </exception>
		/// <exception cref="T:System.Exception">
		/// <para>
		/// File specified by <i>localPath</i> parameter was not found.
		/// </para>
		/// </exception>
		/// <exception cref="T:System.IO.IOException">
		/// <para>
		/// Remote server reported an error.
		/// </para>
		/// -or-
		/// Error within the file system it self.
		/// </exception>
		/// <exception cref="T:System.Security.Cryptography.CryptographicException">
		/// <para>
		/// Error in establishing a secure connection.
		/// </para>
		/// </exception>
		/// <remarks>
		/// <para>
		/// This method resumes uploading a file on the remote server.
		/// If the file does not exist, a new file will be created. This method calculates the remaining bytes to be
		/// uploaded, e.g. this method uploads the bytes starting from the end of the remote file, not from the beginning
		/// of the local file. This method does not keep the file open for writing after it returns.
		/// </para>
		/// </remarks>
		/// <seealso cref="ResumeUploadFileAsync(String,String)"/>
		public long ResumeUploadFile(string localPath, string remotePath)
		{
			// Only the remote path is validated here. The local path is checked by the transfer
			// itself.
			c_UHF(remotePath, "remotePath");

			long remoteSize;
			// The remote size output is not needed by this overload and is discarded.
			return FileSystem.c_SXF(new DiskFileSystem(), null, localPath, this, remotePath, out remoteSize, c_KAA);
		}

		/// <summary>
		/// Resumes downloading a file from the remote server to the local disk by appending the
		/// remaining bytes from the remote file.
		/// </summary>
		/// <param name="remotePath">
		/// Path of the remote file to resume downloading.
		/// </param>
		/// <param name="localPath">
		/// Path of the local file to resume downloading.
		/// </param>
		/// <returns>
		/// Number of bytes downloaded.
		/// </returns>
		/// <exception cref="T:System.ArgumentException">
		/// <para>
		/// <i>remotePath</i> parameter is empty.
		/// </para>
		/// <para>-or-</para>
		/// <para>
		/// <i>localPath</i> parameter is empty.
		/// </para>
		/// </exception>
		/// <exception cref="T:System.ArgumentNullException">
		/// <para>
		/// <i>remotePath</i> parameter is <b>null</b>.
		/// </para>
		/// <para>-or-</para>
		/// <para>
		/// <i>localPath</i> parameter is <b>null</b>.
		/// </para>
		/// </exception>
		/// <exception cref="T:System.IO.IOException">
		/// <para>
		/// Remote server reported an error.
		/// </para>
		/// -or-
		/// Error within the file system it self.
		/// </exception>
		/// <exception cref="T:System.Security.Cryptography.CryptographicException">
		/// <para>
		/// Error in establishing a secure connection.
		/// </para>
		/// </exception>
		/// <remarks>
		/// This method resumes downloading a file from the remote server.
		/// If the file does not exist, a new file will be created. This method calculates the remaining bytes to be
		/// downloaded, e.g. this method downloads the bytes starting from the end of the local file, not from the
		/// beginning of the remote file.
		/// </remarks>
		/// <seealso cref="ResumeDownloadFileAsync(string,string)"/>
		public long ResumeDownloadFile(string remotePath, string localPath)
		{
			long size;
			// The remote size is discarded by this overload and only the downloaded byte count is
			// returned.
			return ResumeDownloadFile(remotePath, localPath, out size);
		}

		/// <summary>
		/// Resumes downloading a file from the remote server to the local disk by appending the
		/// remaining bytes from the remote file.
		/// </summary>
		/// <param name="remotePath">
		/// Path of the remote file to resume downloading.
		/// </param>
		/// <param name="localPath">
		/// Path of the local file to resume downloading.
		/// </param>
		/// <param name="remoteSize">
		/// After the method returns contains number of bytes of the the remote file.
		/// </param>
		/// <returns>
		/// Number of bytes downloaded.
		/// </returns>
		/// <exception cref="T:System.ArgumentException">
		/// <para>
		/// <i>remotePath</i> parameter is empty.
		/// </para>
		/// <para>-or-</para>
		/// <para>
		/// <i>localPath</i> parameter is empty.
		/// </para>
		/// </exception>
		/// <exception cref="T:System.ArgumentNullException">
		/// <para>
		/// <i>remotePath</i> parameter is <b>null</b>.
		/// </para>
		/// <para>-or-</para>
		/// <para>
		/// <i>localPath</i> parameter is <b>null</b>.
		/// </para>
		/// </exception>
		/// <exception cref="T:System.IO.IOException">
		/// <para>
		/// Remote server reported an error.
		/// </para>
		/// -or-
		/// Error within the file system it self.
		/// </exception>
		/// <exception cref="T:System.Security.Cryptography.CryptographicException">
		/// <para>
		/// Error in establishing a secure connection.
		/// </para>
		/// </exception>
		/// <remarks>
		/// This method resumes downloading a file from the remote server.
		/// If the file does not exist, a new file will be created. This method calculates the remaining bytes to be
		/// downloaded, e.g. this method downloads the bytes starting from the end of the local file, not from the
		/// beginning of the remote file.
		/// </remarks>
		public long ResumeDownloadFile(string remotePath, string localPath, out long remoteSize)
		{
			// Source and destination are ordered remote then disk, which is what makes this a
			// download.
			return FileSystem.c_SXF(this, null, remotePath, new DiskFileSystem(), localPath, out remoteSize, c_KAA);
		}

		#endregion Resume Upload Methods

		#region Asynchronous Methods

		#region Events

		/// <summary>
		/// Occurs when an asynchronous ResumeUploadFileAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous ResumeUploadFileAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<long> ResumeUploadFileCompleted
		{
			// Stored in bd. OnResumeUploadFileCompleted is the only reader shown.
			add { bd += value; }
			remove { bd -= value; }
		}

		/// <summary>
		/// Raises the <see cref="ResumeUploadFileCompleted"/> event.
		/// </summary>
		/// <param name="sender">
		/// An object that contains state information for this asynchronous operation.
		/// </param>
		/// <param name="e"></param>
		protected virtual void OnResumeUploadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
		{
			// Copied to a local for the same reason as in OnReconnected. Unlike that method, this
			// one calls the handlers directly on the current thread.
			ExtendedAsyncCompletedEventHandler<long> h = this.bd;
			if (h != null)
				h(sender, e);
		}

		#endregion Events

		#region ResumeUploadFileAsync

		/// <summary>
		/// Resumes uploading a file on the remote server by appending the remaining bytes.
		/// </summary>
		/// <param name="sourceStream">
		/// A <see cref="Stream"/> to resume uploading.
		/// </param>
		/// <param name="remotePath">
		/// Path of the remote file to resume uploading.
		/// </param>
		/// <param name="callback">
		/// An callback to invoke when the method completes.
		/// </param>
		/// <param name="userToken">
		/// A user-supplied token or state information.
		/// </param>
		/// <returns>
		/// A <see cref="Task"/> that represents the asynchronous operation.
		/// </returns>
		/// <exception cref="T:System.ArgumentNullException">
		/// <para>
		/// <i>sourceStream</i> parameter is <b>null</b>.
		/// </para>
		/// </exception>
		/// <exception cref="T:System.InvalidOperationException">
		/// <para>
		/// The file system has more than 64 pending asynchronous operations and this method
		/// cannot start a new one.
		/// </para>
		/// -or-
		/// <para>The file system has an asynchronous operation running.</para>
		/// </exception>
		/// <remarks>
		/// <note>
		/// This method invokes the specified callback when the operation fails or completes or
		/// on error or whe the operation is canceled. Always check <see cref="CompletedEventArgs{T}.Error"/> property
		/// to check if the method completes successfully.
		/// </note>
		/// <para>
		/// <b>ResumeDownloadFileAsync</b> returns immediately, but this method does not open
		/// the file associated with the stream until <see cref="FileStream.BeginRead(Byte[],Int32,Int32,AsyncCallback,Object)"/>
		/// method is invoked to begin an asynchronous read operation.
		/// </para>
		/// <para>
		/// This method resumes uploading a file on the remote server.
		/// If the file does not exist, a new file will be created. This method calculates the remaining bytes to be
		/// uploaded, e.g. this method uploads the bytes starting from the current stream position, not from the beginning lf the stream.
		/// The caller must set the stream position to the beginning of the remaining bytes. This method keeps the file open for writing
		/// in storing modes until the whole stream is uploaded to the remote server.
		/// </para>
		/// </remarks>
		/// <seealso cref="ResumeUploadFile(Stream,string)"/>
		public Task<long> ResumeUploadFileAsync(Stream sourceStream, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userToken)
		{
			if (sourceStream == null)
				throw new ArgumentNullException("sourceStream");

			FileSystemPath.ValidateRemotePath(remotePath, "remotePath");

			// The numeric code and the order of the argument array together tell the shared
			// dispatcher which operation to run. The array must keep the order the code expects.
			return c_A.c_FBA<long>(
				this,
				callback,
				userToken,
				c_XAA,
				2,
				new object[] { sourceStream, remotePath });
		}

		/// <summary>
		/// Resumes uploading a file on the remote server by appending the remaining bytes.
		/// </summary>
		/// <param name="sourceStream">
		/// A <see cref="Stream"/> that contains data to resume uploading.
		/// </param>
		/// <param name="remotePath">
		/// Path of the remote file to resume uploading.
		/// </param>
		/// <param name="userToken">
		/// A user-supplied token or state information.
		/// </param>
		/// <returns>
		/// A <see cref="Task"/> that represents the asynchronous operation.
		/// </returns>
		/// <exception cref="T:System.InvalidOperationException">
		/// <para>
		/// The file system has more than 64 pending asynchronous operations and this method
		/// cannot start a new one.
		/// </para>
		/// -or-
		/// <para>The file system has an asynchronous operation running.</para>
		/// </exception>
		/// <remarks>
		/// <note>
		/// This method raises the <see cref="ResumeUploadFileCompleted"/> when
		/// the operation fails or completes or on error or whe the operation is canceled. Always
		/// check <see cref="CompletedEventArgs{T}.Error"/> property to check if the method completes successfully.
		/// </note>
		/// <para>
		/// <b>ResumeDownloadFileAsync</b> returns immediately, but this method does not open
		/// the file associated with the stream until <see cref="FileStream.BeginRead(Byte[],Int32,Int32,AsyncCallback,Object)"/>
		/// method is invoked to begin an asynchronous read operation.
		/// </para>
		/// <para>
		/// This method resumes uploading a file on the remote server.
		/// If the file does not exist, a new file will be created. This method calculates the remaining bytes to be
		/// uploaded, e.g. this method uploads the bytes starting from the current stream position, not from the beginning lf the stream.
		/// The caller must set the stream position to the beginning of the remaining bytes. This method keeps the file open for writing
		/// in storing modes until the whole stream is uploaded to the remote server.
		/// </para>
		/// </remarks>
		/// <seealso cref="ResumeUploadFile(Stream,string)"/>
		public Task<long> ResumeUploadFileAsync(Stream sourceStream, string remotePath, object userToken)
		{
			// Passing OnResumeUploadFileCompleted as the callback is what routes completion to the
			// ResumeUploadFileCompleted event.
			return ResumeUploadFileAsync(sourceStream, remotePath, OnResumeUploadFileCompleted, userToken);
		}

		/// <summary>
		/// Resumes uploading a file on the remote server by appending the remaining bytes.
		/// </summary>
		/// <param name="sourceStream">
		/// A <see cref="Stream"/> that contains data to resume uploading.
		/// </param>
		/// <param name="remotePath">
		/// Path of the remote file to resume uploading.
		/// </param>
		/// <returns>
		/// A <see cref="Task"/> that represents the asynchronous operation.
		/// </returns>
		/// <exception cref="T:System.InvalidOperationException">
		/// <para>
		/// The file system has more than 64 pending asynchronous operations and this method
		/// cannot start a new one.
		/// </para>
		/// -or-
		/// <para>The file system has an asynchronous operation running.</para>
		/// </exception>
		/// <remarks>
		/// <note>
		/// This method raises the <see cref="ResumeUploadFileCompleted"/> when
		/// the operation fails or completes or on error or whe the operation is canceled. Always
		/// check <see cref="CompletedEventArgs{T}.Error"/> property to check if the method completes successfully.
		/// </note>
		/// <para>
		/// <b>ResumeDownloadFileAsync</b> returns immediately, but this method does not open
		/// the file associated with the stream until <see cref="FileStream.BeginRead(Byte[],Int32,Int32,AsyncCallback,Object)"/>
		/// method is invoked to begin an asynchronous read operation.
		/// </para>
		/// <para>
		/// This method resumes uploading a file on the remote server.
		/// If the file does not exist, a new file will be created. This method calculates the remaining bytes to be
		/// uploaded, e.g. this method uploads the bytes starting from the current stream position, not from the beginning lf the stream.
		/// The caller must set the stream position to the beginning of the remaining bytes. This method keeps the file open for writing
		/// in storing modes until the whole stream is uploaded to the remote server.
		/// </para>
		/// </remarks>
		/// <seealso cref="ResumeUploadFile(Stream,string)"/>
		public Task<long> ResumeUploadFileAsync(Stream sourceStream, string remotePath)
		{
			return ResumeUploadFileAsync(sourceStream, remotePath, OnResumeUploadFileCompleted, null);
		}

		/// <summary>
		/// Resumes uploading a file on the remote server by appending the remaining bytes.
		/// </summary>
		/// <param name="localPath">
		/// Path of the local file to resume uploading.
		/// </param>
		/// <param name="remotePath">
		/// Path of the remote file to resume upload.
		/// </param>
		/// <param name="callback">
		/// An callback to invoke when the method completes.
		/// </param>
		/// <param name="userToken">
		/// A user-supplied token or state information.
		/// </param>
		/// <returns>
		/// A <see cref="Task"/> that represents the asynchronous operation.
		/// </returns>
		/// <exception cref="T:System.InvalidOperationException">
		/// <para>
		/// The file system has more than 64 pending asynchronous operations and this method
		/// cannot start a new one.
		/// </para>
		/// -or-
		/// <para>The file system has an asynchronous operation running.</para>
		/// </exception>
		/// <exception cref="T:System.ArgumentException">
		/// <para>
		/// <i>localPath</i> parameter is empty.
		/// </para>
		/// <para>-or-</para>
		/// <para>
		/// <i>remotePath</i> parameter is empty.
		/// </para>
		/// </exception>
		/// <exception cref="T:System.ArgumentNullException">
		/// <para>
		/// <i>localPath</i> parameter is <b>null</b>.
		/// </para>
		/// <para>-or-</para>
		/// <para>
		/// <i>remotePath</i> parameter is <b>null</b>.
		/// </para>
		/// </exception>
		/// <remarks>
		/// <note>
		/// This method invokes the specified callback when the operation fails or completes or
		/// on error or whe the operation is canceled. Always check <see cref="CompletedEventArgs{T}.Error"/> property
		/// to check if the method completes successfully.
		/// </note>
		/// <para>
		/// <b>ResumeDownloadFileAsync</b> returns immediately, but this method does not open
		/// the file associated with the stream until <see cref="FileStream.BeginRead(Byte[],Int32,Int32,AsyncCallback,Object)"/>
		/// method is invoked to begin an asynchronous read operation.
		/// </para>
		/// <para>
		/// This method resumes uploading a file on the remote server.
		/// If the file does not exist, a new file will be created. This method calculates the remaining bytes to be
		/// uploaded, e.g. this method uploads the bytes starting from the end of the remote file, not from the beginning
		/// of the local file. This method does not keep the file open for writing after it returns.
		/// </para>
		/// </remarks>
		/// <seealso cref="ResumeUploadFile(String,String)"/>
		public Task<long> ResumeUploadFileAsync(string localPath, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userToken)
		{
			FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
			FileSystemPath.ValidateLocalPath(localPath, "localPath");

			// This code takes a local path first, the reverse of the download overload's array.
			return c_A.c_FBA<long>(
				this,
				callback,
				userToken,
				c_XAA,
				1,
				new object[] { localPath, remotePath });
		}

		/// <summary>
		/// Resumes uploading a file on the remote server by appending the remaining bytes.
		/// </summary>
		/// <param name="localPath">
		/// Path of the local file to resume uploading.
		/// </param>
		/// <param name="remotePath">
		/// Path of the remote file to resume upload.
		/// </param>
		/// <param name="userToken">
		/// A user-supplied token or state information.
		/// </param>
		/// <returns>
		/// A <see cref="Task"/> that represents the asynchronous operation.
		/// </returns>
		/// <exception cref="T:System.InvalidOperationException">
		/// <para>
		/// The file system has more than 64 pending asynchronous operations and this method
		/// cannot start a new one.
		/// </para>
		/// -or-
		/// <para>The file system has an asynchronous operation running.</para>
		/// </exception>
		/// <remarks>
		/// <note>
		/// This method raises the <see cref="ResumeUploadFileCompleted"/> when
		/// the operation fails or completes or on error or whe the operation is canceled. Always
		/// check <see cref="CompletedEventArgs{T}.Error"/> property to check if the method completes successfully.
		/// </note>
		/// <para>
		/// <b>ResumeDownloadFileAsync</b> returns immediately, but this method does not open
		/// the file associated with the stream until <see cref="FileStream.BeginRead(Byte[],Int32,Int32,AsyncCallback,Object)"/>
		/// method is invoked to begin an asynchronous read operation.
		/// </para>
		/// <para>
		/// This method resumes uploading a file on the remote server.
		/// If the file does not exist, a new file will be created. This method calculates the remaining bytes to be
		/// uploaded, e.g. this method uploads the bytes starting from the end of the remote file, not from the beginning
		/// of the local file. This method does not keep the file open for writing after it returns.
		/// </para>
		/// </remarks>
		/// <seealso cref="ResumeUploadFile(String,String)"/>
		public Task<long> ResumeUploadFileAsync(string localPath, string remotePath, object userToken)
		{
			return ResumeUploadFileAsync(localPath, remotePath, OnResumeUploadFileCompleted, userToken);
		}

		/// <summary>
		/// Resumes uploading a file on the remote server by appending the remaining bytes.
		/// </summary>
		/// <param name="localPath">
		/// Path of the local file to resume uploading.
		/// </param>
		/// <param name="remotePath">
		/// Path of the remote file to resume upload.
		/// </param>
		/// <returns>
		/// A <see cref="Task"/> that represents the asynchronous operation.
		/// </returns>
		/// <exception cref="T:System.InvalidOperationException">
		/// <para>
		/// The file system has more than 64 pending asynchronous operations and this method
		/// cannot start a new one.
		/// </para>
		/// -or-
		/// <para>The file system has an asynchronous operation running.</para>
		/// </exception>
		/// <remarks>
		/// <note>
		/// This method raises the <see cref="ResumeUploadFileCompleted"/> event when
		/// the operation fails or completes or on error or whe the operation is canceled. Always
		/// check <see cref="CompletedEventArgs{T}.Error"/> property to check if the method completes successfully.
		/// </note>
		/// <para>
		/// <b>ResumeDownloadFileAsync</b> returns immediately, but this method does not open
		/// the file associated with the stream until <see cref="FileStream.BeginRead(Byte[],Int32,Int32,AsyncCallback,Object)"/>
		/// method is invoked to begin an asynchronous read operation.
		/// </para>
		/// <para>
		/// This method resumes uploading a file on the remote server.
		/// If the file does not exist, a new file will be created. This method calculates the remaining bytes to be
		/// uploaded, e.g. this method uploads the bytes starting from the end of the remote file, not from the beginning
		/// of the local file. This method does not keep the file open for writing after it returns.
		/// </para>
		/// </remarks>
		/// <seealso cref="ResumeUploadFile(String,String)"/>
		public Task<long> ResumeUploadFileAsync(string localPath, string remotePath)
		{
			return ResumeUploadFileAsync(localPath, remotePath, OnResumeUploadFileCompleted, null);
		}

		#endregion ResumeUploadFileAsync

		#region ResumeDownloadFileAsync

		/// <summary>
		/// Occurs when an asynchronous ResumeDownloadFileAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous ResumeDownloadFileAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<long> ResumeDownloadFileCompleted
		{
			add { be += value; }
			remove { be -= value; }
		}

		/// <summary>
		/// Raises the <see cref="ResumeDownloadFileCompleted"/> event.
		/// </summary>
		/// <param name="sender">
		/// An object that contains state information for this asynchronous operation.
		/// </param>
		/// <param name="e"></param>
		protected virtual void OnResumeDownloadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
		{
			// Same local-copy rule as the other raisers, so a concurrent unsubscribe cannot null
			// the delegate between the test and the call.
			ExtendedAsyncCompletedEventHandler<long> temp = be;
			if (temp != null)
				temp(sender, e);
		}

		/// <summary>
		/// Resumes downloading a file from the remote server to the local disk by appending the
		/// remaining bytes from the remote file.
		/// </summary>
		/// <param name="remotePath">
		/// Path of the remote file to resume downloading.
		/// </param>
		/// <param name="localPath">
		/// Path of the local file to resume downloading.
		/// </param>
		/// <param name="callback">
		/// A callback to invoke when the method completes.
		/// </param>
		/// <param name="userToken">
		/// A user-supplied token or state information.
		/// </param>
		/// <returns>
		/// A <see cref="Task"/> that represents the asynchronous operation.
		/// </returns>
		/// <exception cref="T:System.InvalidOperationException">
		/// <para>
		/// The file system has more than 64 pending asynchronous operations and this method
		/// cannot start a new one.
		/// </para>
		/// -or-
		/// <para>The file system has an asynchronous operation running.</para>
		/// </exception>
		/// <exception cref="T:System.ArgumentException">
		/// <para>
		/// <i>remotePath</i> parameter is empty.
		/// </para>
		/// <para>-or-</para>
		/// <para>
		/// <i>localPath</i> parameter is empty.
		/// </para>
		/// </exception>
		/// <exception cref="T:System.ArgumentNullException">
		/// <para>
		/// <i>remotePath</i> parameter is <b>null</b>.
		/// </para>
		/// <para>-or-</para>
		/// <para>
		/// <i>localPath</i> parameter is <b>null</b>.
		/// </para>
		/// </exception>
		/// <remarks>
		/// <note>
		/// This method invokes the specified callback when the operation fails or completes or
		/// on error or whe the operation is canceled. Always check <see cref="CompletedEventArgs{T}.Error"/> property
		/// to check if the method completes successfully.
		/// </note>
		/// <para>
		/// <b>ResumeDownloadFileAsync</b> returns immediately, but this method does not open
		/// the file associated with the stream until <see cref="FileStream.BeginRead(Byte[],Int32,Int32,AsyncCallback,Object)"/>
		/// method is invoked to begin an asynchronous read operation.
		/// </para>
		/// <para>
		/// This method resumes downloading a file from the remote server.
		/// If the file does not exist, a new file will be created. This method calculates the remaining bytes to be
		/// downloaded, e.g. this method downloads the bytes starting from the end of the local file, not from the
		/// beginning of the remote file.
		/// </para>
		/// </remarks>
		/// <seealso cref="ResumeDownloadFile(String,String)"/>
		/// <seealso cref="ResumeDownloadFileCompleted"/>
		public Task<long> ResumeDownloadFileAsync(string remotePath, string localPath, ExtendedAsyncCompletedEventHandler<long> callback, object userToken)
		{
			FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
			FileSystemPath.ValidateLocalPath(localPath, "localPath");

			// This operation's array puts the remote path before the local path.
			return c_A.c_FBA<long>(
				this,
				callback,
				userToken,
				c_XAA,
				3,
				new object[] { remotePath, localPath });
		}

		/// <summary>
		/// Resumes downloading a file from the remote server to the local disk by appending the
		/// remaining bytes from the remote file.
		/// </summary>
		/// <param name="localPath">
		/// Path of the local file to resume downloading.
		/// </param>
		/// <param name="remotePath">
		/// Path of the remote file to resume downloading.
		/// </param>
		/// <param name="userToken">
		/// A user-supplied token or state information.
		/// </param>
		/// <returns>
		/// A <see cref="Task"/> that represents the asynchronous operation.
		/// </returns>
		/// <exception cref="T:System.InvalidOperationException">
		/// <para>
		/// The file system has more than 64 pending asynchronous operations and this method
		/// cannot start a new one.
		/// </para>
		/// -or-
		/// <para>The file system has an asynchronous operation running.</para>
		/// </exception>
		/// <remarks>
		/// <note>
		/// This method raises the <see cref="ResumeDownloadFileCompleted"/> when
		/// the operation fails or completes or on error or whe the operation is canceled. Always
		/// check <see cref="CompletedEventArgs{T}.Error"/> property to check if the method completes successfully.
		/// </note>
		/// <para>
		/// <b>ResumeDownloadFileAsync</b> returns immediately, but this method does not open
		/// the file associated with the stream until <see cref="FileStream.BeginRead(Byte[],Int32,Int32,AsyncCallback,Object)"/>
		/// method is invoked to begin an asynchronous read operation.
		/// </para>
		/// <para>
		/// This method resumes downloading a file from the remote server.
		/// If the file does not exist, a new file will be created. This method calculates the remaining bytes to be
		/// downloaded, e.g. this method downloads the bytes starting from the end of the local file, not from the
		/// beginning of the remote file.
		/// </para>
		/// </remarks>
		/// <seealso cref="ResumeDownloadFile(String,String)"/>
		/// <seealso cref="ResumeDownloadFileCompleted"/>
		public Task<long> ResumeDownloadFileAsync(string localPath, string remotePath, object userToken)
		{
			return ResumeDownloadFileAsync(remotePath, localPath, OnResumeDownloadFileCompleted, userToken);
		}

		/// <summary>
		/// Resumes downloading a file from the remote server to the local disk by appending the
		/// remaining bytes from the remote file.
		/// </summary>
		/// <param name="localPath">
		/// Path of the local file to resume downloading.
		/// </param>
		/// <param name="remotePath">
		/// Path of the remote file to resume downloading.
		/// </param>
		/// <returns>
		/// A <see cref="Task"/> that represents the asynchronous operation.
		/// </returns>
		/// <exception cref="T:System.InvalidOperationException">
		/// <para>
		/// The file system has more than 64 pending asynchronous operations and this method
		/// cannot start a new one.
		/// </para>
		/// -or-
		/// <para>The file system has an asynchronous operation running.</para>
		/// </exception>
		/// <remarks>
		/// <note>
		/// This method raises the <see cref="ResumeDownloadFileCompleted"/> when
		/// the operation fails or completes or on error or whe the operation is canceled. Always
		/// check <see cref="CompletedEventArgs{T}.Error"/> property to check if the method completes successfully.
		/// </note>
		/// <para>
		/// <b>ResumeDownloadFileAsync</b> returns immediately, but this method does not open
		/// the file associated with the stream until <see cref="FileStream.BeginRead(Byte[],Int32,Int32,AsyncCallback,Object)"/>
		/// method is invoked to begin an asynchronous read operation.
		/// </para>
		/// <para>
		/// This method resumes downloading a file from the remote server.
		/// If the file does not exist, a new file will be created. This method calculates the remaining bytes to be
		/// downloaded, e.g. this method downloads the bytes starting from the end of the local file, not from the
		/// beginning of the remote file.
		/// </para>
		/// </remarks>
		/// <seealso cref="ResumeDownloadFile(String,String)"/>
		/// <seealso cref="ResumeDownloadFileCompleted"/>
		public Task<long> ResumeDownloadFileAsync(string localPath, string remotePath)
		{
			return ResumeDownloadFileAsync(remotePath, localPath, OnResumeDownloadFileCompleted, null);
		}

		#endregion ResumeDownloadFileAsync

		#endregion Asynchronous Methods

		#endregion Resume Upload Methods

		#region Copy Methods

		#region Auxillary Methods

		private void ValidateUploadArguments(string remotePath, string localPath, long remoteOffset, long localOffset, long length)
		{
			FileSystemPath.ValidateLocalPath(remotePath, "remotePath");
			FileSystemPath.ValidateLocalPath(localPath, "localPath");

			// remoteOffset is checked on its own, and the local offset is checked together with
			// length in the call below.
			if (remoteOffset < 0 )
				throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");

			// localOffset and length are validated as a pair. Callers pass -1 for length to mean
			// the rest of the file.
			global::c_L.c_MDA(localOffset, "localOffset", length, "length");
		}

		private long UploadFileCore(string remotePath, string localPath, long remoteOffset, long localOffset, long length)
		{
			ValidateUploadArguments(remotePath, localPath, remoteOffset, localOffset, length);
			
			return new DiskFileSystem().c_QXF(
				null,
				localPath,
				localOffset,
				this,
				null,
				remotePath,
				remoteOffset,
				length,
				c_KAA);
		}

		private void ValidateUploadArguments(string remotePath, Stream sourceStream, long remoteOffset, long length)
		{
			FileSystemPath.ValidateRemotePath(remotePath, "remotePath");

			if (sourceStream == null)
				throw new ArgumentNullException("sourceStream");

			global::c_L.c_MDA(remoteOffset, "remoteOffset", length, "length");
		}

		private long UploadFileCore(string remotePath, Stream sourceStream, long remoteOffset, long length)
		{
			ValidateUploadArguments(remotePath, sourceStream, remoteOffset, length);
			// The second argument is always 0 here, so only remoteOffset and length vary for
			// stream uploads.
			return c_JYF(sourceStream, 0, this, null, remotePath, remoteOffset, length, c_KAA);
		}

		private void ValidateDownloadArguments(string remotePath, string localPath, long remoteOffset, long localOffset, long length)
		{
			FileSystemPath.ValidateLocalPath(localPath, "localPath");
			FileSystemPath.ValidateRemotePath(remotePath, "remotePath");

			// A negative offset is rejected before any connection work. Zero means the start of
			// the file.
			if (remoteOffset < 0)
				throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");

			global::c_L.c_MDA(localOffset, "localOffset", length, "length");
		}

		private long DownloadFileCore(string remotePath, string localPath, long remoteOffset, long localOffset, long length)
		{
			ValidateDownloadArguments(remotePath, localPath, remoteOffset, localOffset, length);

			return base.c_QXF(
						null,
						remotePath,
						remoteOffset,
						new DiskFileSystem(),
						null,
						localPath,
						localOffset,
						length,
						c_KAA);
		}

		private void ValidateDownloadArguments(string remotePath, Stream outputStream, long remoteOffset, long length)
		{
			FileSystemPath.ValidateRemotePath(remotePath, "remotePath");

			if (outputStream == null)
				throw new ArgumentNullException("outputStream");

			global::c_L.c_MDA(remoteOffset, "remoteOffset", length, "length");
		}

		private long DownloadFileCore(string remotePath, Stream outputStream, long remoteOffset, long length)
		{
			ValidateDownloadArguments(remotePath, outputStream, remoteOffset, length);
			
			return base.c_QXF(
						null,
						remotePath,
						outputStream,
						remoteOffset,
						length,
						c_KAA);
		}

		#endregion Auxillary Methods

		#region Public Methods

		// Synchronous methods

		// Summary:
		//     Uploads a file to the file system from a System.IO.Stream from the current
		//     point.
		//
		// Parameters:
		//   sourceStream:
		//     An System.IO.Stream that contains data to upload.
		//
		//   remotePath:
		//     Path of a remote file to upload.
		//
		// Returns:
		//     Number of bytes uploaded.
		//
		// Exceptions:
		//   System.ArgumentNullException:
		//     sourceStream parameter is null.-or- remotePath parameter is null.
		//
		//   System.ArgumentException:
		//     sourceStream does not support reading.-or- remotePath parameter is empty.
		//
		//   System.ObjectDisposedException:
		//     sourceStream is already closed.
		//
		//   System.IO.IOException:
		//     File cannot be copied because a file by the same name exists under certain
		//     file systems or an error within the file systems or an error within the
		//     file system itself.
		//
		//   System.IO.FileNotFoundException:
		//     File system reported that the file not found.
		//
		//   System.IO.DirectoryNotFoundException:
		//     File system reported that a part of the path cannot be found.
		//
		//   System.UnauthorizedAccessException:
		//     File systems reported an attempted to copy a file not being authorized or
		//     attainable.
		public long UploadFile(Stream sourceStream, string remotePath)
		{
			// Offset 0 and length -1 mean the whole stream, starting from its current position,
			// goes to the start of the remote file.
			return UploadFileCore(remotePath, sourceStream, 0, -1);
		}
		//
		// Summary:
		//     Uploads a file from the local file system to the file system.
		//
		// Parameters:
		//   localPath:
		//     Path of a local file to upload.
		//
		//   remotePath:
		//     Path of a remote file to upload.
		//
		// Returns:
		//     Number of bytes uploaded.
		//
		// Exceptions:
		//   System.ArgumentNullException:
		//     localPath parameter is null.-or- remotePath parameter is null.
		//
		//   System.ArgumentException:
		//     localPath parameter is empty.-or- remotePath parameter is empty.
		//
		//   System.IO.IOException:
		//     File cannot be copied because a file by the same name exists under certain
		//     file systems or an error within the file systems or an error within the
		//     file system itself.
		//
		//   System.IO.FileNotFoundException:
		//     File system reported that the file not found.
		//
		//   System.IO.DirectoryNotFoundException:
		//     File system reported that a part of the path cannot be found.
		//
		//   System.UnauthorizedAccessException:
		//     File systems reported an attempted to copy a file not being authorized or
		//     attainable.
		public long UploadFile(string localPath, string remotePath)
		{
			// Both offsets 0 and length -1: a full copy from the start of the local file to the
			// start of the remote file.
			return UploadFileCore(remotePath, localPath, 0, 0, -1);
		}
		//
		// Summary:
		//     Uploads the bytes from a file to the this file system, starting the current
		//     position of the System.IO.Stream.
		//
		// Parameters:
		//   sourceStream:
		//     A System.IO.Stream containing data to upload.
		//
		//   remotePath:
		//     Path of a remote file to upload.
		//
		//   remoteOffset:
		//     Zero-based byte offset in the remote file at which to begin uploading.
		//
		//   length:
		//     Number of bytes to upload or -1 to upload the whole file.
		//
		// Returns:
		//     Number of bytes uploaded.
		//
		// Exceptions:
		//   System.ArgumentNullException:
		//     sourceStream parameter is null.-or- remotePath parameter is null.
		//
		//   System.ArgumentException:
		//     sourceStream does not support reading.-or- remotePath parameter is empty.
		//
		//   System.ObjectDisposedException:
		//     sourceStream is already closed.
		//
		//   System.ArgumentOutOfRangeException:
		//     remoteOffset parameter is out of range of valid values.-or- length parameter
		//     is out of range of valid values.
		//
		//   System.IO.IOException:
		//     File cannot be copied because a file by the same name exists under certain
		//     file systems or an error within the file systems or an error within the
		//     file system itself.
		//
		//   System.IO.FileNotFoundException:
		//     File system reported that the file not found.
		//
		//   System.IO.DirectoryNotFoundException:
		//     File system reported that a part of the path cannot be found.
		//
		//   System.UnauthorizedAccessException:
		//     File systems reported an attempted to copy a file not being authorized or
		//     attainable.
		public long UploadFile(Stream sourceStream, string remotePath, long remoteOffset, long length)
		{
			return UploadFileCore(remotePath, sourceStream, remoteOffset, length);
		}
		//
		// Summary:
		//     Uploads the bytes from a file into the file system starting from current
		//     position of the System.IO.Stream.
		//
		// Parameters:
		//   sourceStream:
		//     A System.IO.Stream containing data to upload.
		//
		//   remotePath:
		//     Path of a remote file to upload.
		//
		//   remoteOffset:
		//     Zero-based byte offset in the remote file at which to begin uploading.
		//
		// Returns:
		//     Number of bytes uploaded.
		//
		// Exceptions:
		//   System.ArgumentNullException:
		//     sourceStream parameter is null.-or- remotePath parameter is null.
		//
		//   System.ArgumentException:
		//     sourceStream does not support reading.-or- remotePath parameter is empty.
		//
		//   System.ObjectDisposedException:
		//     sourceStream is already closed.
		//
		//   System.ArgumentOutOfRangeException:
		//     remoteOffset parameter is out of range of valid values.
		//
		//   System.IO.IOException:
		//     File cannot be copied because a file by the same name exists under certain
		//     file systems or an error within the file systems or an error within the
		//     file system itself.
		//
		//   System.IO.FileNotFoundException:
		//     File system reported that the file not found.
		//
		//   System.IO.DirectoryNotFoundException:
		//     File system reported that a part of the path cannot be found.
		//
		//   System.UnauthorizedAccessException:
		//     File systems reported an attempted to copy a file not being authorized or
		//     attainable.
		public long UploadFile(Stream sourceStream, string remotePath, long remoteOffset)
		{
			return UploadFileCore(remotePath, sourceStream, remoteOffset, -1);
		}
		//
		// Summary:
		//     Uploads the bytes from a local file to this file system.
		//
		// Parameters:
		//   localPath:
		//     Path of a local file to upload.
		//
		//   remotePath:
		//     Path of a remote file to upload.
		//
		//   localOffset:
		//     Zero-based byte offset in the local file at which to begin uploading.
		//
		//   remoteOffset:
		//     Zero-based byte offset in the remote file at which to begin uploading.
		//
		//   length:
		//     Number of bytes to upload or -1 to upload the whole file.
		//
		// Returns:
		//     Number of bytes uploaded.
		//
		// Exceptions:
		//   System.ArgumentNullException:
		//     localPath parameter is null.-or- remotePath parameter is null.
		//
		//   System.ArgumentException:
		//     localPath parameter is empty.-or- remotePath parameter is empty.
		//
		//   System.ArgumentOutOfRangeException:
		//     localOffset is out of range of valid values.-or- remoteOffset is out of
		//     range of valid values.-or- length parameter is out of range of valid values.
		//
		//   System.IO.IOException:
		//     File cannot be copied because a file by the same name exists under certain
		//     file systems or an error within the file systems or an error within the
		//     file system itself.
		//
		//   System.IO.FileNotFoundException:
		//     File system reported that the file not found.
		//
		//   System.IO.DirectoryNotFoundException:
		//     File system reported that a part of the path cannot be found.
		//
		//   System.UnauthorizedAccessException:
		//     File systems reported an attempted to copy a file not being authorized or
		//     attainable.
		public long UploadFile(string localPath, string remotePath, long localOffset, long remoteOffset, long length)
		{
			// The public argument order (localOffset, remoteOffset) is swapped here to match
			// UploadFileCore's (remoteOffset, localOffset).
			return UploadFileCore(remotePath, localPath, remoteOffset, localOffset, length);
		}
		//
		// Summary:
		//     Uploads the bytes from a local file to this file system.
		//
		// Parameters:
		//   localPath:
		//     Path of a local file to upload.
		//
		//   remotePath:
		//     Path of a remote file to upload.
		//
		//   localOffset:
		//     Zero-based byte offset in the local file at which to begin uploading.
		//
		//   remoteOffset:
		//     Zero-based byte offset in the remote file at which to begin uploading.
		//
		// Returns:
		//     Number of bytes uploaded.
		//
		// Exceptions:
		//   System.ArgumentNullException:
		//     localPath parameter is null.-or- remotePath parameter is null.
		//
		//   System.ArgumentException:
		//     localPath parameter is empty.-or- remotePath parameter is empty.
		//
		//   System.ArgumentOutOfRangeException:
		//     localOffset is out of range of valid values.-or- remoteOffset is out of
		//     range of valid values.
		//
		//   System.IO.IOException:
		//     File cannot be copied because a file by the same name exists under certain
		//     file systems or an error within the file systems or an error within the
		//     file system itself.
		//
		//   System.IO.FileNotFoundException:
		//     File system reported that the file not found.
		//
		//   System.IO.DirectoryNotFoundException:
		//     File system reported that a part of the path cannot be found.
		//
		//   System.UnauthorizedAccessException:
		//     File systems reported an attempted to copy a file not being authorized or
		//     attainable.
		public long UploadFile(string localPath, string remotePath, long localOffset, long remoteOffset)
		{
			return UploadFileCore(remotePath, localPath, remoteOffset, localOffset, -1);
		}
		//
		// Summary:
		//     Downloads a file from this file system to the local file system.
		//
		// Parameters:
		//   remotePath:
		//     Path of a remote file to download.
		//
		//   localPath:
		//     Path of a local file to download.
		//
		// Returns:
		//     Number of bytes downloaded.
		//
		// Exceptions:
		//   System.ArgumentNullException:
		//     remotePath parameter is null.-or- localPath parameter is null.
		//
		//   System.ArgumentException:
		//     remotePath parameter is empty.-or- localPath parameter is empty.
		//
		//   System.IO.IOException:
		//     File cannot be copied because a file by the same name exists under certain
		//     file systems or an error within the file systems or an error within the
		//     file system itself.
		//
		//   System.IO.FileNotFoundException:
		//     File system reported that the file not found.
		//
		//   System.IO.DirectoryNotFoundException:
		//     File system reported that a part of the path cannot be found.
		//
		//   System.UnauthorizedAccessException:
		//     File systems reported an attempted to copy a file not being authorized or
		//     attainable.
		public long DownloadFile(string remotePath, string localPath)
		{
			// Both offsets 0 and length -1 mean the whole remote file is written from the start of
			// the local file.
			return DownloadFileCore(remotePath, localPath, 0, 0, -1);
		}
		//
		// Summary:
		//     Downloads the bytes from a file in this file system to a local file.
		//
		// Parameters:
		//   remotePath:
		//     Path of a remote file to download.
		//
		//   localPath:
		//     Path of a local file to download.
		//
		//   remoteOffset:
		//     Zero-based byte offset in the remote file at which to begin downloading.
		//
		//   localOffset:
		//     Zero-based byte offset in the local file at which to begin downloading.
		//
		// Returns:
		//     Number of bytes downloaded.
		//
		// Exceptions:
		//   System.ArgumentNullException:
		//     remotePath parameter is null.-or- localPath parameter is null.
		//
		//   System.ArgumentException:
		//     remotePath parameter is empty.-or- localPath parameter is empty.
		//
		//   System.ArgumentOutOfRangeException:
		//     remoteOffset is out of range of valid values.-or- localOffset is out of
		//     range of valid values.
		//
		//   System.IO.IOException:
		//     File cannot be copied because a file by the same name exists under certain
		//     file systems or an error within the file systems or an error within the
		//     file system itself.
		//
		//   System.IO.FileNotFoundException:
		//     File system reported that the file not found.
		//
		//   System.IO.DirectoryNotFoundException:
		//     File system reported that a part of the path cannot be found.
		//
		//   System.UnauthorizedAccessException:
		//     File systems reported an attempted to copy a file not being authorized or
		//     attainable.
		public long DownloadFile(string remotePath, string localPath, long remoteOffset, long localOffset)
		{
			// Length -1 copies everything from remoteOffset to the end of the remote file.
			return DownloadFileCore(remotePath, localPath, remoteOffset, localOffset, -1);
		}
		#endregion Public Methods
		#endregion Copy Methods
	}
}
