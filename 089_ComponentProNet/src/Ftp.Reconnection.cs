/*
 * Wraps FTP file-system operations in automatic reconnect-and-retry logic and exposes three events
 * that let callers decide on, follow and cancel a reconnection. Most internal overrides call their
 * underlying operation directly when ReconnectionMaxRetries is 0. Otherwise they loop:
 * ShouldReconnect classifies each exception, first by asking ReconnectionErrorChecking handlers
 * and then by inspecting the innermost exception. Reconnect then waits, connects, authenticates
 * and restores the working path before the operation runs again. The two stream-transfer wrappers
 * also realign offsets and byte counters from the destination's measured length, so a retry
 * continues where the data stopped. The DownloadAsync overloads fill in defaults and funnel into
 * fuller overloads.
 */
namespace ComponentPro.Net
{
	public partial class Ftp
		: ComponentPro.IO.FileSystem, ComponentPro.IO.IRemoteFileSystem, ComponentPro.IO.IFileSystem, System.IDisposable
	{
		[System.ComponentModel.DescriptionAttribute("Occurs when the file system has encountered an error and need to determine whether the it should reconnect to the server.")]
		public event ReconnectionErrorCheckingEventHandler ReconnectionErrorChecking
		{
			add
			{
				// Lock-free subscribe: combine onto a snapshot of the handler chain and publish it
				// with CompareExchange, retrying if another thread changed the field in between,
				// so concurrent adds are never lost.
				ReconnectionErrorCheckingEventHandler current = this.aw;
				ReconnectionErrorCheckingEventHandler previous;
				do
				{
					previous = current;
					ReconnectionErrorCheckingEventHandler combined = (ReconnectionErrorCheckingEventHandler)System.Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.aw, combined, previous);
				}
				while (current != previous);
			}
			remove
			{
				// Lock-free unsubscribe, mirroring add; removing a handler that was never added
				// leaves the chain unchanged.
				ReconnectionErrorCheckingEventHandler current = this.aw;
				ReconnectionErrorCheckingEventHandler previous;
				do
				{
					previous = current;
					ReconnectionErrorCheckingEventHandler remaining = (ReconnectionErrorCheckingEventHandler)System.Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.aw, remaining, previous);
				}
				while (current != previous);
			}
		}
		
		protected internal virtual void OnReconnectionErrorChecking(object sender, ReconnectionErrorCheckingEventArgs e)
		{
			
			// Snapshot the chain once so an unsubscribe on another thread between the null check
			// and the call cannot cause a null invocation.
			var ReconnectionErrorChecking = this.aw;
			if (ReconnectionErrorChecking != null)
			{
				// Without an async operation the handlers run on the calling thread. Otherwise
				// Send runs them synchronously on the operation's context, so any
				// ReconnectionRequired choice made by a handler is visible to ShouldReconnect as
				// soon as this returns.
				if (e.AsyncOp == null) { ReconnectionErrorChecking(sender, e); }
				else { e.AsyncOp.SynchronizationContext.Send((object param0) => {
					ReconnectionErrorChecking(sender, e);
				
				}, null); }
				
			}
			
		}
		
		[System.ComponentModel.DescriptionAttribute("Occurs when the file system has encountered an error and trying to reconnect to the server.")]
		public event ReconnectingEventHandler Reconnecting
		{
			add
			{
				ReconnectingEventHandler current = this.ax;
				ReconnectingEventHandler previous;
				do
				{
					previous = current;
					ReconnectingEventHandler combined = (ReconnectingEventHandler)System.Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.ax, combined, previous);
				}
				while (current != previous);
			}
			remove
			{
				ReconnectingEventHandler current = this.ax;
				ReconnectingEventHandler previous;
				do
				{
					previous = current;
					ReconnectingEventHandler remaining = (ReconnectingEventHandler)System.Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.ax, remaining, previous);
				}
				while (current != previous);
			}
		}
		
		protected internal virtual void OnReconnecting(object sender, ReconnectingEventArgs e)
		{
			
			var Reconnecting = this.ax;
			if (Reconnecting != null)
			{
				// Send blocks until the handlers finish, so a Cancel set by a handler is seen by
				// Reconnect on the very next line after this call.
				if (e.AsyncOp == null) { Reconnecting(sender, e); }
				else { e.AsyncOp.SynchronizationContext.Send((object param0) => {
					Reconnecting(sender, e);
				
				}, null); }
				
			}
			
		}

		[System.ComponentModel.DescriptionAttribute("Occurs when the file system encountered an error and reconnected to the server.")]
		public event ReconnectedEventHandler Reconnected
		{
			add
			{
				ReconnectedEventHandler current = this.ay;
				ReconnectedEventHandler previous;
				do
				{
					previous = current;
					ReconnectedEventHandler combined = (ReconnectedEventHandler)System.Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.ay, combined, previous);
				}
				while (current != previous);
			}
			remove
			{
				ReconnectedEventHandler current = this.ay;
				ReconnectedEventHandler previous;
				do
				{
					previous = current;
					ReconnectedEventHandler remaining = (ReconnectedEventHandler)System.Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.ay, remaining, previous);
				}
				while (current != previous);
			}
		}
		
		protected internal virtual void OnReconnected(object sender, ReconnectedEventArgs e)
		{
			
			var Reconnected = this.ay;
			if (Reconnected != null)
			{
				// Same dispatch as the other two events; Reconnected handlers run before Reconnect
				// returns to the retrying operation.
				if (e.AsyncOp == null) { Reconnected(sender, e); }
				else { e.AsyncOp.SynchronizationContext.Send((object param0) => {
					Reconnected(sender, e);
				
				}, null); }
				
			}
			
		}

		public System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath, ComponentPro.IO.TransferOptions options, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> callback, object userState)
		{
			
			// The local target is always a new disk file system, so localDirectoryPath is treated
			// as a path on disk.
			ComponentPro.IO.FileSystem destinationFileSystem = new ComponentPro.IO.DiskFileSystem();
			this.c_QDF(remoteFileOrDirectoryPath, destinationFileSystem, localDirectoryPath, "localDirectoryPath", options, ComponentPro.IO.FileSystem.TransferType.Download);
			// c_KAA splits the remote path into directoryName and fileName using this file
			// system's separators; the transfer below is rooted at directoryName.
			ComponentPro.IO.FileSystemPath.c_KAA(remoteFileOrDirectoryPath, this.DirectorySeparators, out string directoryName, out string fileName);
			// When the path yields no file name, null is passed in place of the one-item name
			// list; otherwise the list holds just that name. The remaining array items are handed
			// on to c_LHA through c_RU.c_WHA together with the callback and user state.
			return ComponentPro.c_RU.c_WHA<ComponentPro.IO.FileSystemTransferStatistics>(this, callback, userState, new ComponentPro.c_NA(ComponentPro.IO.FileSystem.c_LHA), 0, new object[] { this, directoryName, string.IsNullOrEmpty(fileName) ? null : new object[] { fileName }, destinationFileSystem, localDirectoryPath, options });
		}

		public System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath, ComponentPro.IO.TransferOptions options, object userState)
		{
			// Convenience overload: completion is reported through OnDownloadCompleted.
			return this.DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, options, new ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics>(this.OnDownloadCompleted), userState);
		}

		public System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath, ComponentPro.IO.TransferOptions options)
		{
			return this.DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, options, new ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics>(this.OnDownloadCompleted), null);
		}
		
		
		public System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, ComponentPro.IO.FileSystem destinationFileSystem, string destinationDirectoryPath, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> callback, object userState)
		{
			// Defaults to a recursive transfer.
			return this.DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, true, callback, userState);
		}

		public System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, ComponentPro.IO.FileSystem destinationFileSystem, string destinationDirectoryPath, object userState)
		{
			return this.DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, new ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics>(this.OnDownloadCompleted), userState);
		}

		public System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, ComponentPro.IO.FileSystem destinationFileSystem, string destinationDirectoryPath)
		{
			return this.DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, new ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics>(this.OnDownloadCompleted), null);
		}		
		
		
		
		public System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, ComponentPro.IO.FileSystem destinationFileSystem, string destinationDirectoryPath, bool recursive, ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> callback, object userState)
		{
			// Builds the options for this shortcut: recursion taken from the flag, existing
			// destination files overwritten only when newer, and symlinks ignored.
			ComponentPro.IO.TransferOptions transferOptions = new ComponentPro.IO.TransferOptions(true, recursive ? ComponentPro.IO.RecursionMode.Recursive : ComponentPro.IO.RecursionMode.NonRecursive, true, null, ComponentPro.IO.FileExistsResolveAction.OverwriteIfNewer, ComponentPro.IO.SymlinksResolveAction.Ignore);
			return this.DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, transferOptions, callback, userState);
		}

		public System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, ComponentPro.IO.FileSystem destinationFileSystem, string destinationDirectoryPath, bool recursive, object userState)
		{
			return this.DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, recursive, new ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics>(this.OnDownloadCompleted), userState);
		}

		public System.Threading.Tasks.Task<ComponentPro.IO.FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, ComponentPro.IO.FileSystem destinationFileSystem, string destinationDirectoryPath, bool recursive)
		{
			return this.DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, recursive, new ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics>(this.OnDownloadCompleted), null);
		}

		protected internal override void OnTransferConfirm(object sender, ComponentPro.IO.TransferConfirmEventArgs e)
		{
			// An error that ShouldReconnect accepts is not passed to the base confirmation
			// handling. That check also raises ReconnectionErrorChecking, so handlers can settle
			// the outcome here.
			if (e.Exception != null && this.ShouldReconnect(e.Exception, ((ComponentPro.AsyncEventArgs)e).AsyncOp))
			{
				return;
			}
			base.OnTransferConfirm(sender, e);
		}
		
		
		public bool IsFatalError(System.Exception ex)
		{
			// Returns true when the error would trigger a reconnection, using c_FAA as the async
			// operation.
			return this.ShouldReconnect(ex, this.c_FAA);
		}

		public bool EncounteredFatalError
		{
			get
			{
				// Becomes true when Reconnect gives up, either because retries ran out or because
				// a reconnect error was not recoverable.
				return this.c_ZTE;
			}
		}
		/// <summary>
		/// Decides whether an error warrants reconnecting. A handler's explicit True or False wins;
		/// any other value falls through to classification of the innermost exception.
		/// </summary>
		bool ShouldReconnect(System.Exception error, System.ComponentModel.AsyncOperation asyncOp)
		{
			
			ReconnectionErrorCheckingEventArgs e = new ReconnectionErrorCheckingEventArgs(this.c_FAA, error);
			this.OnReconnectionErrorChecking(this, e);
			switch (e.ReconnectionRequired)
			{
				case ComponentPro.OptionValue.False:
					{
						return false;
					}
				case ComponentPro.OptionValue.True:
					{
						return true;
					}
			}
			// Unwrap to the innermost exception, so an IOException wrapping a SocketException is
			// still treated as a socket failure.
			while (error.InnerException != null)
			{
				error = error.InnerException;
			}
			System.Net.Sockets.SocketException socketError = error as System.Net.Sockets.SocketException;
			if (socketError != null)
			{
				return true;
			}
			System.InvalidOperationException invalidOperationError = error as System.InvalidOperationException;
			if (invalidOperationError != null)
			{
				return true;
			}
			global::c_WC connectionError = error as global::c_WC;
			if (connectionError != null)
			{
				return true;
			}
			FtpException ftpError = error as FtpException;
			if (ftpError != null)
			{
				// Example: an FtpException whose response code is 421, 425 or 426 returns true, as
				// do Timeout and ConnectionClosed statuses. A 550 response falls through to the
				// c_JSE check below.
				if (ftpError.Status == FtpExceptionStatus.Timeout || ftpError.Status == FtpExceptionStatus.ConnectionClosed || ftpError.Response != null && (ftpError.Response.Code == 421 || ftpError.Response.Code == 425 || ftpError.Response.Code == 426))
				{
					return true;
				}
			}
			if (this.c_JSE.c_NEF(error))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Loops connect-plus-authenticate attempts until one succeeds, the caller cancels, or the
		/// retry limit or a non-recoverable error stops it; in those cases it throws.
		/// </summary>
		void Reconnect(System.Exception originalError, System.ComponentModel.AsyncOperation asyncOp)
		{
			
			// Counting restarts at 1 on every call, so ReconnectionMaxRetries bounds the attempts
			// for one failure, not how many times a wrapper may retry its operation.
			int attempt = 1;
			// Captured before reconnecting because a fresh session starts elsewhere; the path is
			// re-entered after success.
			string currentDirectory = this.c_YTE;
			ReconnectingEventArgs reconnectingArgs;
			
			while (true)
			{
				// The first Reconnecting notice of each attempt has the waiting flag false and 0
				// elapsed.
				reconnectingArgs = new ReconnectingEventArgs(asyncOp, originalError, attempt, false, 0);
				this.OnReconnecting(this, reconnectingArgs);
				if (reconnectingArgs.Cancel)
				{
					ComponentPro.Diagnostics.XTrace.WriteLine(this, ComponentPro.Diagnostics.TraceEventType.Information, "Info", "Reconnection canceled. Error: " + originalError.Message);
					throw originalError;
				}
				ComponentPro.Diagnostics.XTrace.WriteLine(this, ComponentPro.Diagnostics.TraceEventType.Error, "Info", "Connection to the server has been lost");
				int startTick = System.Environment.TickCount;
				// The delay applies only when c_LDF is within ReconnectionFailureDelay of now. The
				// int TickCount subtraction stays correct across wraparound.
				if ((startTick - this.c_LDF) <= this.ReconnectionFailureDelay)
				{
					ComponentPro.Diagnostics.XTrace.WriteLine(this, ComponentPro.Diagnostics.TraceEventType.Information, "Info", string.Format("Waiting for {0} seconds to reconnect...", (this.ReconnectionFailureDelay / 1000.0f)));
					int elapsed;
					// Example: a delay of 5000 ms logs "Waiting for 5 seconds" and sleeps in 50 ms
					// steps, about 100 of them. Each step raises Reconnecting with the waiting
					// flag set and the elapsed milliseconds, so handlers can show progress or
					// cancel. The wait also ends early if IsCancelling reports true.
					while ((elapsed = ((System.Environment.TickCount - startTick))) < this.ReconnectionFailureDelay && !this.IsCancelling())
					{
						System.Threading.Thread.Sleep(50);
						reconnectingArgs = new ReconnectingEventArgs(asyncOp, originalError, attempt, true, elapsed);
						this.OnReconnecting(this, reconnectingArgs);
						if (reconnectingArgs.Cancel)
						{
							ComponentPro.Diagnostics.XTrace.WriteLine(this, ComponentPro.Diagnostics.TraceEventType.Information, "Info", "Reconnection canceled. Error: " + originalError.Message);
							throw originalError;
						}
					}
				}
				// Checked again after the wait because cancellation may have ended it early; the
				// original error is rethrown rather than any reconnect error.
				if (this.IsCancelling())
				{
					ComponentPro.Diagnostics.XTrace.WriteLine(this, ComponentPro.Diagnostics.TraceEventType.Information, "Info", "Reconnection canceled. Error: " + originalError.Message);
					throw originalError;
				}
				ComponentPro.Diagnostics.XTrace.WriteLine(this, ComponentPro.Diagnostics.TraceEventType.Information, "Info", "Trying to reconnect...");
				this.c_XDB(global::c_DQ.E, asyncOp);
				try
				{
					((ComponentPro.IO.IRemoteFileSystem)(this)).Connect(((ComponentPro.IO.IRemoteFileSystem)(this)).GetConnectionParameters());
					((ComponentPro.IO.IRemoteFileSystem)(this)).Authenticate(((ComponentPro.IO.IRemoteFileSystem)(this)).GetAuthenticationParameters());
				}
				catch (System.Exception reconnectError)
				{
					// Runs c_WUE on the failed connection before the attempt count is raised.
					this.c_WUE();
					attempt++;
					// Example: with ReconnectionMaxRetries 3, attempts 1, 2 and 3 may fail. After
					// the third, attempt is 4, so the flag is set and the reconnect error, not the
					// original one, is rethrown. A reconnect error that ShouldReconnect rejects
					// stops the loop immediately.
					if ((attempt > this.ReconnectionMaxRetries || !this.ShouldReconnect(reconnectError, asyncOp)))
					{
						this.c_ZTE = true;
						
						ComponentPro.Diagnostics.XTrace.WriteLine(this, ComponentPro.Diagnostics.TraceEventType.Error, "Info", "Reconnection fails. Error: " + reconnectError.Message);
						throw;
					}
					// No delay is skipped here: the next pass raises Reconnecting again and may
					// wait before connecting.
					continue;
				}
				break;
			}
			
			if (currentDirectory != null)
			{
				try
				{
					// Errors are swallowed so a path that cannot be re-entered does not undo a
					// successful reconnection.
					this.c_M5E(currentDirectory, asyncOp);
				}
				catch { }
			}
			// The count passed to handlers is the attempt number that succeeded.
			ReconnectedEventArgs reconnectedArgs = new ReconnectedEventArgs(asyncOp, originalError, attempt);
			this.OnReconnected(this, reconnectedArgs);
		}
		
		/// <summary>
		/// Retry wrapper around c_N3E. The same shape repeats below: a direct call when retries are
		/// disabled, else a loop where a recoverable error triggers Reconnect and a rerun, and any
		/// other error is rethrown unchanged.
		/// </summary>
		internal override void c_PAA(string path, ComponentPro.IO.ProgressFileItem progressItem, System.ComponentModel.AsyncOperation asyncOp)
		{
			
			// With retries disabled the call is made outside any try, so ShouldReconnect and its
			// event are never involved.
			if (this.ReconnectionMaxRetries == 0)
			{
				this.c_N3E(path, progressItem, asyncOp);
				return;
			}
			while (true)
			{
				try
				{
					this.c_N3E(path, progressItem, asyncOp);
				}
				catch (System.Exception ex)
				{
					if (!this.ShouldReconnect(ex, asyncOp))
					{
						throw;
					}
					// If Reconnect gives up it throws, which leaves this loop; otherwise the
					// operation is rerun from the start.
					this.Reconnect(ex, asyncOp);
					continue;
				}
				break;
			}
		}
		
		internal override void c_YDA(string path, System.ComponentModel.AsyncOperation asyncOp)
		{
			
			if (this.ReconnectionMaxRetries == 0)
			{
				this.c_M5E(path, asyncOp);
				return;
			}
			while (true)
			{
				try
				{
					this.c_M5E(path, asyncOp);
				}
				catch (System.Exception ex)
				{
					if (!this.ShouldReconnect(ex, asyncOp))
					{
						throw;
					}
					this.Reconnect(ex, asyncOp);
					continue;
				}
				break;
			}
		}
		
		/// <summary>
		/// Retry wrapper around c_Y4E. The bool result is returned only from a run that completed
		/// without throwing.
		/// </summary>
		internal override bool c_GAA(string path, System.ComponentModel.AsyncOperation asyncOp)
		{
			
			if (this.ReconnectionMaxRetries == 0)
			{
				return this.c_Y4E(path, asyncOp);
			}
			bool result;
			while (true)
			{
				try
				{
					result = this.c_Y4E(path, asyncOp);
				}
				catch (System.Exception ex)
				{
					if (!this.ShouldReconnect(ex, asyncOp))
					{
						throw;
					}
					this.Reconnect(ex, asyncOp);
					continue;
				}
				break;
			}
			return result;
		}
		
		internal override bool c_EAA(string path, System.ComponentModel.AsyncOperation asyncOp)
		{
			
			if (this.ReconnectionMaxRetries == 0)
			{
				return this.c_Z4E(path, asyncOp);
			}
			bool result;
			while (true)
			{
				try
				{
					result = this.c_Z4E(path, asyncOp);
				}
				catch (System.Exception ex)
				{
					if (!this.ShouldReconnect(ex, asyncOp))
					{
						throw;
					}
					this.Reconnect(ex, asyncOp);
					continue;
				}
				break;
			}
			return result;
		}
		
		/// <summary>
		/// Retry wrapper around c_O5E with a completion check after reconnecting.
		/// </summary>
		internal override void c_OAA(string path, ComponentPro.IO.ProgressFileItem progressItem, System.ComponentModel.AsyncOperation asyncOp)
		{
			
			if (this.ReconnectionMaxRetries == 0)
			{
				this.c_O5E(path, progressItem, asyncOp);
				return;
			}
			while (true)
			{
				try
				{
					this.c_O5E(path, progressItem, asyncOp);
				}
				catch (System.Exception ex)
				{
					if (!this.ShouldReconnect(ex, asyncOp))
					{
						throw;
					}
					this.Reconnect(ex, asyncOp);
					// The failed call may already have taken effect before the link dropped. When
					// c_Y4E reports true for the path, the operation is treated as done and not
					// repeated.
					if (this.c_Y4E(path, asyncOp))
					{
						break;
					}
					continue;
				}
				break;
			}
		}
		
		/// <summary>
		/// Retry wrapper around c_Q5E; after reconnecting, a true result from c_Z4E for the path
		/// ends the loop instead of rerunning.
		/// </summary>
		internal override void c_NAA(string path, ComponentPro.IO.ProgressFileItem progressItem, System.ComponentModel.AsyncOperation asyncOp)
		{
			
			if (this.ReconnectionMaxRetries == 0)
			{
				this.c_Q5E(path, progressItem, asyncOp);
				return;
			}
			while (true)
			{
				try
				{
					this.c_Q5E(path, progressItem, asyncOp);
				}
				catch (System.Exception ex)
				{
					if (!this.ShouldReconnect(ex, asyncOp))
					{
						throw;
					}
					this.Reconnect(ex, asyncOp);
					if (this.c_Z4E(path, asyncOp))
					{
						break;
					}
					continue;
				}
				break;
			}
		}
		
		/// <summary>
		/// Retry wrapper around c_KZE that returns its file information.
		/// </summary>
		internal override ComponentPro.IO.AbstractFileInfo c_BBA(string path, System.ComponentModel.AsyncOperation asyncOp)
		{
			
			if (this.ReconnectionMaxRetries == 0)
			{
				return this.c_KZE(path, asyncOp);
			}
			ComponentPro.IO.AbstractFileInfo result;
			while (true)
			{
				try
				{
					result = this.c_KZE(path, asyncOp);
				}
				catch (System.Exception ex)
				{
					if (!this.ShouldReconnect(ex, asyncOp))
					{
						throw;
					}
					this.Reconnect(ex, asyncOp);
					continue;
				}
				break;
			}
			return result;
		}
		
		/// <summary>
		/// Retry wrapper around c_L5E that returns its DateTime.
		/// </summary>
		internal override System.DateTime c_EEA(string path, System.ComponentModel.AsyncOperation asyncOp)
		{
			
			if (this.ReconnectionMaxRetries == 0)
			{
				return this.c_L5E(path, asyncOp);
			}
			System.DateTime result;
			while (true)
			{
				try
				{
					result = this.c_L5E(path, asyncOp);
				}
				catch (System.Exception ex)
				{
					if (!this.ShouldReconnect(ex, asyncOp))
					{
						throw;
					}
					this.Reconnect(ex, asyncOp);
					continue;
				}
				break;
			}
			return result;
		}
		
		/// <summary>
		/// Retry wrapper around c_E5E; the same dateTime is sent again on each rerun.
		/// </summary>
		internal override void c_CEA(string path, System.DateTime dateTime, System.ComponentModel.AsyncOperation asyncOp)
		{
			
			if (this.ReconnectionMaxRetries == 0)
			{
				this.c_E5E(path, dateTime, asyncOp);
				return;
			}
			while (true)
			{
				try
				{
					this.c_E5E(path, dateTime, asyncOp);
				}
				catch (System.Exception ex)
				{
					if (!this.ShouldReconnect(ex, asyncOp))
					{
						throw;
					}
					this.Reconnect(ex, asyncOp);
					continue;
				}
				break;
			}
		}
		
		/// <summary>
		/// Retry wrapper around c_X4E. The upload wrapper below calls c_X4E directly, because it is
		/// already inside its own retry loop.
		/// </summary>
		internal override long c_FEA(string path, System.ComponentModel.AsyncOperation asyncOp)
		{
			
			if (this.ReconnectionMaxRetries == 0)
			{
				return this.c_X4E(path, asyncOp);
			}
			long result;
			while (true)
			{
				try
				{
					result = this.c_X4E(path, asyncOp);
				}
				catch (System.Exception ex)
				{
					if (!this.ShouldReconnect(ex, asyncOp))
					{
						throw;
					}
					this.Reconnect(ex, asyncOp);
					continue;
				}
				break;
			}
			return result;
		}
		
		/// <summary>
		/// Retry wrapper around c_J4E. A rerun starts the whole listing again, so the result comes
		/// from the last, complete run only.
		/// </summary>
		internal override ComponentPro.IO.FileInfoCollection c_LDA(string path, ComponentPro.IO.SearchCondition searchCondition, bool recursive, System.ComponentModel.AsyncOperation asyncOp)
		{
			
			if (this.ReconnectionMaxRetries == 0)
			{
				return this.c_J4E(path, searchCondition, recursive, asyncOp);
			}
			ComponentPro.IO.FileInfoCollection result;
			while (true)
			{
				try
				{
					result = this.c_J4E(path, searchCondition, recursive, asyncOp);
				}
				catch (System.Exception ex)
				{
					if (!this.ShouldReconnect(ex, asyncOp))
					{
						throw;
					}
					this.Reconnect(ex, asyncOp);
					continue;
				}
				break;
			}
			return result;
		}
		
		/// <summary>
		/// Retry wrapper around c_C4E taking source and target paths.
		/// </summary>
		internal override void c_ZDA(string path, string newPath, ComponentPro.IO.ProgressFileItem progressItem, System.ComponentModel.AsyncOperation asyncOp)
		{
			
			if (this.ReconnectionMaxRetries == 0)
			{
				this.c_C4E(path, newPath, progressItem, asyncOp);
				return;
			}
			while (true)
			{
				try
				{
					this.c_C4E(path, newPath, progressItem, asyncOp);
				}
				catch (System.Exception ex)
				{
					if (!this.ShouldReconnect(ex, asyncOp))
					{
						throw;
					}
					this.Reconnect(ex, asyncOp);
					continue;
				}
				break;
			}
		}
		
		/// <summary>
		/// Retry wrapper around the stream transfer c_Q2E. After reconnecting it measures the
		/// destination and moves the item's offsets to the end of the data already written, so the
		/// rerun continues rather than restarts.
		/// </summary>
		internal override long c_GBA(bool resume, ComponentPro.IO.ProgressFileItem item, System.IO.Stream destinationStream, System.ComponentModel.AsyncOperation asyncOp)
		{
			
			if (this.ReconnectionMaxRetries == 0)
			{
				return this.c_Q2E(resume, item, destinationStream, asyncOp);
			}
			long destinationLength, transferred;
			long result;
			while (true)
			{
				try
				{
					result = this.c_Q2E(resume, item, destinationStream, asyncOp);
				}
				catch (System.Exception ex)
				{
					if (!this.ShouldReconnect(ex, asyncOp))
					{
						throw;
					}
					this.Reconnect(ex, asyncOp);
					// Flushed first so buffered bytes reach the destination and are counted in the
					// length measured next; flush errors are ignored.
					if (destinationStream != null)
					{
						try
						{
							destinationStream.Flush();
						}
						catch { }
					}
					try
					{
						// Measured through the destination file system's own c_FEA, which may
						// itself be a retrying wrapper.
						destinationLength = item.DestinationFileInfo.FileSystem.c_FEA(item.DestinationFileInfo.FullName, asyncOp);
					}
					catch
					{
						// Without a length the bytes counted in this attempt cannot be trusted.
						// They are removed from the running total and the rerun starts from the
						// unchanged offsets.
						item.TransferStatistics.TotalBytesTransferred -= item.BytesTransferred;
						item.BytesTransferred = 0;
						continue;
					}
					// Example: DestinationOffset 1000 and a measured length of 5000 give
					// transferred 4000. Both offsets move to 5000. If 4500 bytes had been counted
					// before the failure, the total drops by 500 to match what actually landed,
					// and the per-attempt counter is reset.
					transferred = (destinationLength - item.DestinationOffset);
					item.DestinationOffset += transferred;
					item.SourceOffset += transferred;
					item.TransferStatistics.TotalBytesTransferred += (transferred - item.BytesTransferred);
					item.BytesTransferred = 0;
					continue;
				}
				break;
			}
			return result;
		}
		
		/// <summary>
		/// Retry wrapper around the stream transfer c_G2E. It realigns the source stream and
		/// offsets from the measured length of the remote destination after reconnecting.
		/// </summary>
		internal override long c_HBA(ComponentPro.IO.ProgressFileItem item, System.IO.Stream sourceStream, System.ComponentModel.AsyncOperation asyncOp)
		{
			
			if (this.ReconnectionMaxRetries == 0)
			{
				return this.c_G2E(item, sourceStream, asyncOp);
			}
			long startPosition;
			long result;
			long destinationLength, transferred;
			while (true)
			{
				// Recorded before every attempt. The value -1 marks a stream that cannot be
				// repositioned; such a stream is reused as-is on rerun.
				if ((sourceStream != null && sourceStream.CanSeek))
				{
					startPosition = sourceStream.Position;
				}
				else
				{
					startPosition = -1;
				}
				try
				{
					result = this.c_G2E(item, sourceStream, asyncOp);
				}
				catch (System.Exception ex)
				{
					if (!this.ShouldReconnect(ex, asyncOp))
					{
						throw;
					}
					this.Reconnect(ex, asyncOp);
					try
					{
						// The remote length comes from c_X4E on the destination path, not from the
						// destination file info's own file system as in the stream wrapper above.
						destinationLength = this.c_X4E(item.DestinationFileInfo.FullName, asyncOp);
					}
					catch
					{
						// Rewinds to where this attempt began so the rerun resends the same data
						// from the unchanged offsets.
						if (startPosition != -1)
						{
							sourceStream.Position = startPosition;
						}
						item.TransferStatistics.TotalBytesTransferred -= item.BytesTransferred;
						item.BytesTransferred = 0;
						continue;
					}
					// Example: start position 0, DestinationOffset 0 and a remote length of 3000
					// give transferred 3000. The source is seeked to 3000 and both offsets advance
					// by 3000 before rerunning.
					transferred = (destinationLength - item.DestinationOffset);
					if (startPosition != -1)
					{
						sourceStream.Position = (startPosition + transferred);
					}
					item.DestinationOffset += transferred;
					item.SourceOffset += transferred;
					item.TransferStatistics.TotalBytesTransferred += (transferred - item.BytesTransferred);
					item.BytesTransferred = 0;
					continue;
				}
				break;
			}
			return result;
		}
		
		/// <summary>
		/// Retry wrapper around c_P5E that returns its string.
		/// </summary>
		internal override string c_XDA(System.ComponentModel.AsyncOperation asyncOp)
		{
			
			if (this.ReconnectionMaxRetries == 0)
			{
				return this.c_P5E(asyncOp);
			}
			string result;
			while (true)
			{
				try
				{
					result = this.c_P5E(asyncOp);
				}
				catch (System.Exception ex)
				{
					if (!this.ShouldReconnect(ex, asyncOp))
					{
						throw;
					}
					this.Reconnect(ex, asyncOp);
					continue;
				}
				break;
			}
			return result;
		}
		
		/// <summary>
		/// Retry wrapper that sends command through c_D5E. A command that took effect before the
		/// failure is sent again after reconnecting.
		/// </summary>
		void ExecuteCommandWithRetry(string command, System.ComponentModel.AsyncOperation asyncOp)
		{
			
			if (this.ReconnectionMaxRetries == 0)
			{
				this.c_D5E(command, asyncOp);
				return;
			}
			while (true)
			{
				try
				{
					this.c_D5E(command, asyncOp);
				}
				catch (System.Exception ex)
				{
					if (!this.ShouldReconnect(ex, asyncOp))
					{
						throw;
					}
					this.Reconnect(ex, asyncOp);
					continue;
				}
				break;
			}
		}
		
		/// <summary>
		/// Retry wrapper around c_Z5E for oldPath and newPath; no check after reconnecting, so the
		/// call is always rerun.
		/// </summary>
		void RenameWithRetry(string oldPath, string newPath, System.ComponentModel.AsyncOperation asyncOp)
		{
			
			if (this.ReconnectionMaxRetries == 0)
			{
				this.c_Z5E(oldPath, newPath, asyncOp);
				return;
			}
			while (true)
			{
				try
				{
					this.c_Z5E(oldPath, newPath, asyncOp);
				}
				catch (System.Exception ex)
				{
					if (!this.ShouldReconnect(ex, asyncOp))
					{
						throw;
					}
					this.Reconnect(ex, asyncOp);
					continue;
				}
				break;
			}
		}
		
		/// <summary>
		/// Retry wrapper around c_F4E, passing the listing command and search condition unchanged
		/// on each rerun.
		/// </summary>
		string[] ListWithRetry(string path, FtpListingCommand listingCommand, ComponentPro.IO.SearchCondition searchCondition, System.ComponentModel.AsyncOperation asyncOp)
		{
			
			if (this.ReconnectionMaxRetries == 0)
			{
				return this.c_F4E(path, listingCommand, searchCondition, asyncOp);
			}
			string[] result;
			while (true)
			{
				try
				{
					result = this.c_F4E(path, listingCommand, searchCondition, asyncOp);
				}
				catch (System.Exception ex)
				{
					if (!this.ShouldReconnect(ex, asyncOp))
					{
						throw;
					}
					this.Reconnect(ex, asyncOp);
					continue;
				}
				break;
			}
			return result;
		}
		
		/// <summary>
		/// Retry wrapper around c_A5E; the same checksum type and offset range are requested on
		/// each rerun.
		/// </summary>
		internal override string c_NEA(ComponentPro.IO.FileChecksumType checksumType, string path, long startOffset, long endOffset, System.ComponentModel.AsyncOperation asyncOp)
		{
			
			if (this.ReconnectionMaxRetries == 0)
			{
				return this.c_A5E(checksumType, path, startOffset, endOffset, asyncOp);
			}
			string result;
			while (true)
			{
				try
				{
					result = this.c_A5E(checksumType, path, startOffset, endOffset, asyncOp);
				}
				catch (System.Exception ex)
				{
					if (!this.ShouldReconnect(ex, asyncOp))
					{
						throw;
					}
					this.Reconnect(ex, asyncOp);
					continue;
				}
				break;
			}
			return result;
		}
		
		/// <summary>
		/// Retry wrapper around c_K4E that returns the response from the last, successful run.
		/// </summary>
		FtpResponse SendCommandWithRetry(string command, System.ComponentModel.AsyncOperation asyncOp)
		{
			
			if (this.ReconnectionMaxRetries == 0)
			{
				return this.c_K4E(command, asyncOp);
			}
			FtpResponse result;
			while (true)
			{
				try
				{
					result = this.c_K4E(command, asyncOp);
				}
				catch (System.Exception ex)
				{
					if (!this.ShouldReconnect(ex, asyncOp))
					{
						throw;
					}
					this.Reconnect(ex, asyncOp);
					continue;
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// These explicit interface members forward straight to the base FileSystem implementations
		/// with the same arguments.
		/// </summary>
		string ComponentPro.IO.IFileSystem.GetFileChecksum(ComponentPro.IO.FileChecksumType checksumType, string remoteFilePath, long startOffset, long endOffset)
		{
			return base.GetFileChecksum(checksumType, remoteFilePath, startOffset, endOffset);
		}
		string ComponentPro.IO.IFileSystem.NormalizePath(string path)
		{
			return base.NormalizePath(path);
		}
		long ComponentPro.IO.IFileSystem.CopyTo(ComponentPro.IO.AbstractFileInfo sourceFileInfo, ComponentPro.IO.FileSystem destinationFileSystem, string destinationFilePath)
		{
			return base.CopyTo(sourceFileInfo, destinationFileSystem, destinationFilePath);
		}
		long ComponentPro.IO.IFileSystem.CopyTo(string sourceFilePath, ComponentPro.IO.FileSystem destinationFileSystem, string destinationFilePath)
		{
			return base.CopyTo(sourceFilePath, destinationFileSystem, destinationFilePath);
		}
		long ComponentPro.IO.IFileSystem.CopyTo(ComponentPro.IO.AbstractFileInfo sourceFileInfo, long startOffset, ComponentPro.IO.AbstractFileInfo destinationFileInfo, long destinationOffset, long bytesToCopy)
		{
			return base.CopyTo(sourceFileInfo, startOffset, destinationFileInfo, destinationOffset, bytesToCopy);
		}
		long ComponentPro.IO.IFileSystem.CopyTo(ComponentPro.IO.AbstractFileInfo sourceFileInfo, long startOffset, ComponentPro.IO.FileSystem destinationFileSystem, string destinationFilePath, long destinationOffset, long bytesToCopy)
		{
			return base.CopyTo(sourceFileInfo, startOffset, destinationFileSystem, destinationFilePath, destinationOffset, bytesToCopy);
		}
		long ComponentPro.IO.IFileSystem.CopyTo(string sourcePath, long startOffset, ComponentPro.IO.FileSystem destinationFileSystem, string destinationFilePath, long destinationOffset, long bytesToCopy)
		{
			return base.CopyTo(sourcePath, startOffset, destinationFileSystem, destinationFilePath, destinationOffset, bytesToCopy);
		}
	}
}
