/*
 * Exposes the FTP client's task-returning operations. Each full public overload checks its
 * arguments where the code shows checks, then passes c_RU.c_WHA four things: the static dispatcher
 * c_LHA, a method id, a positional argument array and the caller's callback. c_LHA later casts the
 * owner back to Ftp and switches on that id to run the matching routine with the supplied
 * AsyncOperation, so each array's order must match the casts in its case. Each completion event
 * keeps its handlers in one delegate field, updated by a compare-and-swap loop, and the
 * On...Completed methods are the callback used when the caller gives none. c_W0E copies a data
 * stream opened for remotePath into a destination.
 */
using System.ComponentModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using ComponentPro.Compression;
using ComponentPro.IO;
using ComponentPro.Net;
namespace ComponentPro.Net
{
	public partial class Ftp: ComponentPro.IO.FileSystem, ComponentPro.IO.IRemoteFileSystem, ComponentPro.IO.IFileSystem, System.IDisposable
	{
		/// <summary>
		/// Dispatcher passed as the c_NA delegate by every full ...Async overload in this class.
		/// args arrives exactly as that overload built it and each case casts by position, so a
		/// wrong order or type fails with InvalidCastException at run time, not at compile time.
		/// Cases whose routine yields no value return null.
		/// </summary>
		private static object c_LHA(object owner, System.ComponentModel.AsyncOperation asyncOperation, int methodId, params object[] args)
		{
			Ftp client = (Ftp) owner;
			// The int id is cast back to c_G. An id with no case falls through to the default
			// branch and throws ArgumentException.
			switch ((Ftp.c_G) methodId)
			{
				
				case Ftp.c_G.A: return client.c_G1E((string) args[0], FtpListingCommand.List, (ComponentPro.IO.SearchCondition) args[1], asyncOperation);
				
				case Ftp.c_G.B: 
					// c_H1E is set to the "APPE" text before the transfer is started, as the STOU
					// cases below do with their own text. Nothing here resets it, so the value
					// stays on the client after this case returns.
					client.c_H1E = "APPE";
					// Layout from the path overload of AppendFileAsync: args[0] local path,
					// args[1] remote path, args[2] localOffset, args[3] length. The remote-side
					// offset is fixed at 0L. For AppendFileAsync("a.txt", "/b.txt"), the call
					// receives offset 0 and length -1.
					return new DiskFileSystem().c_WAA(null, (string) args[0], (long) args[2], client, null, (string) args[1], 0L, (long) args[3], asyncOperation);
				
				case Ftp.c_G.C:
					client.c_H1E = "APPE";
					// Same layout as the case above, except that args[0] is the caller's source
					// stream rather than a local path.
					return FileSystem.c_QGA((System.IO.Stream) args[0], (long) args[2], client, null, (string) args[1], 0L, (long) args[3], asyncOperation);

				case Ftp.c_G.G: return client.c_J1E(asyncOperation);

				case Ftp.c_G.M: return client.c_K1E((int) args[0], asyncOperation);

				case Ftp.c_G.L:
					// c_AZE yields no value, so the task result for this id is null.
					client.c_AZE((SslConfig) args[0], (FtpSecureUpgradeType) args[1], asyncOperation);
					return null;

				case Ftp.c_G.H:
					client.c_M1E((string) args[0], (string) args[1], asyncOperation);
					return null;

				case Ftp.c_G.J:
					// The last four arguments are fixed whatever the caller asked for:
					// SymlinksResolveAction.LoadTarget, 0, false and the operation.
					client.c_L1E((string) args[0], (System.Collections.IEnumerable) args[1], (string) args[2], (bool) args[3], (ComponentPro.IO.RecursionMode) args[4], (ComponentPro.IO.SearchCondition) args[5], ComponentPro.IO.SymlinksResolveAction.LoadTarget, 0, false, asyncOperation);
					return null;

				case Ftp.c_G.K: return client.c_N1E((string) args[0], (string) args[1], (string) args[2], asyncOperation);

				case Ftp.c_G.N:
					client.c_O1E(asyncOperation);
					return null;

				case Ftp.c_G.O:
					client.c_SXE((string) args[0], (int) args[1], null, (ComponentPro.Net.FtpSecurityMode) args[2], asyncOperation);
					return null;

				case Ftp.c_G.P:
					client.c_NYE(asyncOperation);
					return null;

				case Ftp.c_G.Q:
				{
					
					// Sends SYST and passes only the raw reply text to c_LQ.c_Q1E; the return
					// value of that call is this case's result.
					string systemResponse = client.c_P1E("SYST", asyncOperation).RawResponse;
					return c_LQ.c_Q1E(systemResponse);
				}

				
				// The caller's text is appended after "SITE " with exactly one space, and the raw
				// reply string becomes the result.
				case Ftp.c_G.R: return client.c_P1E("SITE " + (string) args[0], asyncOperation).RawResponse;

				case Ftp.c_G.S: return client.c_R1E((string) args[0], (System.IO.SeekOrigin) args[1], (long) args[2], asyncOperation);

				
				case Ftp.c_G.T: return client.c_S1E((string) args[0], (System.IO.SeekOrigin) args[1], (long) args[2], asyncOperation);

				case Ftp.c_G.U:
					// The reply to NOOP is discarded, so this case completes with null.
					client.c_P1E("NOOP", asyncOperation);
					return null;

				
				case Ftp.c_G.D: 
				{
					
					long transferred;
					// Local disk is the source and this client the destination. The transferred
					// count written to the out variable is dropped; only c_BFA's return value is
					// passed back.
					return FileSystem.c_BFA(new DiskFileSystem(), null, (string) args[0], client, (string) args[1], out transferred, asyncOperation);
				}

				
				case Ftp.c_G.E: return FileSystem.c_VGA((System.IO.Stream) args[0], client, (string) args[1], asyncOperation);

				
				case Ftp.c_G.F: 
				{
					
					long transferred;
					// Mirror of case D: this client is the source and a new DiskFileSystem the
					// destination, and the out count is again dropped.
					return FileSystem.c_BFA(client, null, (string) args[0], new DiskFileSystem(), (string) args[1], out transferred, asyncOperation);
				}

				
				// Positional layout differs from case B: args[1] is the disk-side path read at
				// offset args[3], args[0] is the client-side path at offset args[2], and args[4]
				// is the length.
				case Ftp.c_G.V: return new DiskFileSystem().c_WAA(null, (string) args[1], (long) args[3], client, null, (string) args[0], (long) args[2], (long) args[4], asyncOperation);

				// The stream is args[1] and its offset is fixed at 0L; args[0] is the client path,
				// with args[2] in the offset slot and args[3] as the length.
				case Ftp.c_G.W: return FileSystem.c_QGA((System.IO.Stream) args[1], 0L, client, null, (string) args[0], (long) args[2], (long) args[3], asyncOperation);

				// Reverse direction of case V: the client path args[0] at offset args[2] is the
				// source, the disk path args[1] at offset args[3] is the destination, and args[4]
				// is the length.
				case Ftp.c_G.X: return client.c_WAA(null, (string) args[0], (long) args[2], new DiskFileSystem(), null, (string) args[1], (long) args[3], (long) args[4], asyncOperation);
				
				// Uses the client's own c_WAA overload that takes a stream: args[0] path, args[1]
				// stream, args[2] and args[3] the two long values.
				case Ftp.c_G.Y: return client.c_WAA(null, (string) args[0], (System.IO.Stream) args[1], (long) args[2], (long) args[3], asyncOperation);
				
				case Ftp.c_G.Z: 
				{
					
					// Sends with "STOU", using the literal "/UndefinedName" as the path and -1L as
					// the length. The transfer's own return value is dropped; the result is
					// c_LQ.c_E1E applied to c_T1E.Description, read after the transfer finishes.
					client.c_H1E = "STOU";
					new DiskFileSystem().c_WAA(null, (string) args[0], 0L, client, null, "/UndefinedName", 0L, -1L, asyncOperation);
					return c_LQ.c_E1E(client.c_T1E.Description);
				}

				
				case Ftp.c_G.AA: 
				{
					
					client.c_H1E = "STOU";
					// Stream form of case Z, with the same placeholder path and -1L length, and
					// the same result taken from c_T1E.Description.
					FileSystem.c_QGA((System.IO.Stream) args[0], 0L, client, null, "/UndefinedName", 0L, -1L, asyncOperation);
					return c_LQ.c_E1E(client.c_T1E.Description);
				}

				
				case Ftp.c_G.BA: 
					client.c_U1E((string) args[0], asyncOperation);
					return null;

				case Ftp.c_G.CA: return client.c_UUE(asyncOperation);
				
				case Ftp.c_G.EA: 
					// c_V1E is static and works on two clients: this one and the Ftp instance
					// passed as args[0], with args[1] and args[2] as the two paths.
					c_V1E((string) args[1], (string) args[2], client, (Ftp) args[0], asyncOperation);
					return null;
				
				default: 
					// The message carries the numeric id and c_MS so that an unmapped id can be
					// identified.
					throw new System.ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, c_MS));
				
			}
		}
		
		/// <summary>
		/// Override that stores the current AsyncOperation in c_B3A, with no checks in either
		/// accessor.
		/// </summary>
		internal override System.ComponentModel.AsyncOperation c_FAA
		{
			get
			{
				return this.c_B3A;
			}
			
			set
			{
				this.c_B3A = value;
			}
			
		}
		
		/// <summary>
		/// Reads the data stream for remotePath into destination and returns the number of bytes
		/// written. c_SSE runs before setup. If setup throws, c_TSE and then c_JHA run, and the
		/// original exception is rethrown with its stack trace intact. Failures in the copy loop
		/// only call c_JHA, since the finally block below does the cleanup.
		/// </summary>
		private long c_W0E(System.ComponentModel.AsyncOperation asyncOperation, string remotePath, global::c_NQ destination)
		{
			this.c_SSE();
			try
			{
				// The new c_TQ takes the previous c_NEB as an argument before c_NEB is
				// overwritten, so the old value is passed in, not lost.
				this.c_NEB = new global::c_TQ(true, this, this.c_NEB, remotePath, 0, -1, asyncOperation);
				this.c_LWE = new global::c_BQ(this.c_NEB);
				// Both handlers are attached to c_LWE before c_NWE runs, so they are already in
				// place when the transfer starts.
				this.c_LWE.c_SRE = this.c_X0E;
				this.c_LWE.c_URE = this.c_Y0E;
				this.c_NWE(asyncOperation, true, remotePath, this.c_NEB, 0L, ComponentPro.IO.TransferState.DataTransferInProgress | ComponentPro.IO.TransferState.Read);
			}
			catch (System.Exception ex)
			{
				this.c_TSE();
				this.c_JHA(ex);
				throw ;
			}

			long TransferedBytes = 0;
			// Each Read asks for c_MYE bytes into c_DTE at offset 0. Stream.Read throws
			// ArgumentException if c_DTE is shorter than c_MYE.
			int maxBuf = this.c_MYE;
			// The context returned here is restored by c_FGA in the finally block, on success and
			// on failure alike.
			ComponentPro.IO.c_C previousContext = c_XFA(asyncOperation);

			try
			{
				System.IO.Stream dstStream = this.c_LWE;
				// In ZlibCompressed mode, reads go through a ZlibStream wrapper; c_LWE itself is
				// never replaced.
				if (this.c_JTE == ComponentPro.Net.FtpTransferMode.ZlibCompressed)
					dstStream = new ComponentPro.Compression.ZlibStream(dstStream);

				// The loop ends either when destination.c_B1E becomes true or when Read returns 0.
				// With c_MYE = 4096 and 10000 bytes available in full reads, it reads 4096, 4096,
				// 1808 and then 0, and returns 10000.
				while (!destination.c_B1E)
				{
					// c_EDA(null, null) runs once before every Read, including the final Read that
					// returns 0.
					this.c_EDA(null, null);
					int count = dstStream.Read(this.c_DTE, 0, maxBuf);
					if (count == 0)
						break;

					destination.Write(this.c_DTE, 0, count);
					TransferedBytes += count;
					// c_UBC is called after each chunk is written and counted, so it sees the
					// running total already updated.
					this.c_UBC();
				}
			}
			catch (System.Exception ex)
			{
				this.c_JHA(ex);
				throw ;
			}
			finally
			{
				// c_NEB is kept in Block mode and cleared in every other mode.
				if (this.c_JTE != ComponentPro.Net.FtpTransferMode.Block)
					this.c_NEB = null;

				// Only c_LWE is closed; the ZlibStream wrapper, when one was created, is not
				// closed here.
				if (this.c_LWE != null)
					this.c_LWE.Close();

				c_FGA(previousContext);
			}

			return TransferedBytes;
		}
		
		[System.ComponentModel.Description("Occurs when an asynchronous AppendFileAsync operation completes.")]
		public event ComponentPro.ExtendedAsyncCompletedEventHandler<long> AppendFileCompleted
		{
			// Reads the field, builds a combined delegate and stores it with CompareExchange only
			// if the field still holds what was read. If another thread changed it in between, the
			// returned value differs and the loop retries with it, so a concurrent subscription is
			// not lost. The same pattern is repeated for every event below.
			add
			{
				ComponentPro.ExtendedAsyncCompletedEventHandler<long> previous;
				ComponentPro.ExtendedAsyncCompletedEventHandler<long> current = this.o;
				do
				{
					previous = current;
					ComponentPro.ExtendedAsyncCompletedEventHandler<long> updated = (ComponentPro.ExtendedAsyncCompletedEventHandler<long>) System.Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange<ComponentPro.ExtendedAsyncCompletedEventHandler<long>>(ref this.o, updated, previous);
				} while ((object) current != (object) previous);
			}
			
			// Delegate.Remove returns the list unchanged when value was never added, and null once
			// the last handler is gone.
			remove
			{
				ComponentPro.ExtendedAsyncCompletedEventHandler<long> previous;
				ComponentPro.ExtendedAsyncCompletedEventHandler<long> current = this.o;
				do
				{
					previous = current;
					ComponentPro.ExtendedAsyncCompletedEventHandler<long> updated = (ComponentPro.ExtendedAsyncCompletedEventHandler<long>) System.Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange<ComponentPro.ExtendedAsyncCompletedEventHandler<long>>(ref this.o, updated, previous);
				} while ((object) current != (object) previous);
			}
			
		}
		
		/// <summary>
		/// The field is copied to a local once, so a handler removed between the null check and the
		/// call cannot cause a NullReferenceException.
		/// </summary>
		protected virtual void OnAppendFileCompleted(object sender, ComponentPro.ExtendedAsyncCompletedEventArgs<long> e)
		{
			ComponentPro.ExtendedAsyncCompletedEventHandler<long> handler = this.o;
			if (handler != null)
				handler(sender, e);
		}
		
		/// <summary>
		/// Stream form with defaults: offset 0 and length -1, the lowest length the full overload
		/// accepts.
		/// </summary>
		public System.Threading.Tasks.Task<long> AppendFileAsync(System.IO.Stream sourceStream, string remotePath, ComponentPro.ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return AppendFileAsync(sourceStream, remotePath, 0L, -1L, callback, userState);
		}
		
		/// <summary>
		/// Passing OnAppendFileCompleted as the callback makes subscribers of AppendFileCompleted
		/// receive the completion when no callback is given.
		/// </summary>
		public System.Threading.Tasks.Task<long> AppendFileAsync(System.IO.Stream sourceStream, string remotePath, object userState)
		{
			return AppendFileAsync(sourceStream, remotePath, OnAppendFileCompleted, userState);
		}
		
		public System.Threading.Tasks.Task<long> AppendFileAsync(System.IO.Stream sourceStream, string remotePath)
		{
			return AppendFileAsync(sourceStream, remotePath, OnAppendFileCompleted, null);
		}
		
		public System.Threading.Tasks.Task<long> AppendFileAsync(string localPath, string remotePath, ComponentPro.ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return AppendFileAsync(localPath, remotePath, 0L, -1L, callback, userState);
		}
		
		public System.Threading.Tasks.Task<long> AppendFileAsync(string localPath, string remotePath, object userState)
		{
			return AppendFileAsync(localPath, remotePath, OnAppendFileCompleted, userState);
		}
		
		public System.Threading.Tasks.Task<long> AppendFileAsync(string localPath, string remotePath)
		{
			return AppendFileAsync(localPath, remotePath, OnAppendFileCompleted, null);
		}
		
		/// <summary>
		/// Only the length is supplied; the offset defaults to 0.
		/// </summary>
		public System.Threading.Tasks.Task<long> AppendFileAsync(System.IO.Stream sourceStream, string remotePath, long length, ComponentPro.ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return AppendFileAsync(sourceStream, remotePath, 0L, length, callback, userState);
		}
		
		public System.Threading.Tasks.Task<long> AppendFileAsync(System.IO.Stream sourceStream, string remotePath, long length, object userState)
		{
			return AppendFileAsync(sourceStream, remotePath, length, OnAppendFileCompleted, userState);
		}
		
		public System.Threading.Tasks.Task<long> AppendFileAsync(System.IO.Stream sourceStream, string remotePath, long length)
		{
			return AppendFileAsync(sourceStream, remotePath, length, OnAppendFileCompleted, null);
		}
		
		/// <summary>
		/// Arguments are checked before anything is queued, so a bad argument throws synchronously
		/// from this call instead of faulting the task. An offset of -1 throws; a length of -1 is
		/// accepted, while -2 throws.
		/// </summary>
		public System.Threading.Tasks.Task<long> AppendFileAsync(string localPath, string remotePath, long localOffset, long length, ComponentPro.ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			FileSystemPath.ValidateLocalPath(localPath, "localPath");
			FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
			if (localOffset < 0)
				throw new System.ArgumentOutOfRangeException("localOffset", localOffset, "Argument is out of range of valid values.");
			
			if (length < -1)
				throw new System.ArgumentOutOfRangeException("length", length, "Argument is out of range of valid values.");
			
			// Array order {localPath, remotePath, localOffset, length} must match the casts in
			// case c_G.B of c_LHA.
			return ComponentPro.c_RU.c_WHA<long>(this, callback, userState, new ComponentPro.c_NA(c_LHA), (int) Ftp.c_G.B, new object[]{localPath, remotePath, localOffset, length});
		}
		
		public System.Threading.Tasks.Task<long> AppendFileAsync(string localPath, string remotePath, long localOffset, long length, object userState)
		{
			return AppendFileAsync(localPath, remotePath, localOffset, length, OnAppendFileCompleted, userState);
		}
		
		public System.Threading.Tasks.Task<long> AppendFileAsync(string localPath, string remotePath, long localOffset, long length)
		{
			return AppendFileAsync(localPath, remotePath, localOffset, length, OnAppendFileCompleted, null);
		}
		
		public System.Threading.Tasks.Task<long> AppendFileAsync(System.IO.Stream sourceStream, string remotePath, long localOffset, long length, ComponentPro.ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			// The stream form checks for null explicitly and has no local path to validate.
			if (sourceStream == null)
				throw new System.ArgumentNullException("sourceStream");
			
			FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
			if (localOffset < 0)
				throw new System.ArgumentOutOfRangeException("localOffset", localOffset, "Argument is out of range of valid values.");
			
			if (length < -1)
				throw new System.ArgumentOutOfRangeException("length", length, "Argument is out of range of valid values.");
			
			// Same positional order as the path form, with the stream in slot 0, read by case
			// c_G.C.
			return ComponentPro.c_RU.c_WHA<long>(this, callback, userState, new ComponentPro.c_NA(c_LHA), (int) Ftp.c_G.C, new object[]{sourceStream, remotePath, localOffset, length});
		}
		
		public System.Threading.Tasks.Task<long> AppendFileAsync(System.IO.Stream sourceStream, string remotePath, long localOffset, long length, object userState)
		{
			return AppendFileAsync(sourceStream, remotePath, localOffset, length, OnAppendFileCompleted, userState);
		}
		
		/// <summary>
		/// Same as the overload above; the stream parameter is just named data here.
		/// </summary>
		public System.Threading.Tasks.Task<long> AppendFileAsync(System.IO.Stream data, string remotePath, long localOffset, long length)
		{
			return AppendFileAsync(data, remotePath, localOffset, length, OnAppendFileCompleted, null);
		}
		
		/// <summary>
		/// Handlers are kept in field p, using the same compare-and-swap add and remove.
		/// </summary>
		[System.ComponentModel.Description("Occurs when an asynchronous AuthenticateAsync operation completes.")]
		public event System.ComponentModel.AsyncCompletedEventHandler AuthenticateCompleted
		{
			add
			{
				System.ComponentModel.AsyncCompletedEventHandler previous;
				System.ComponentModel.AsyncCompletedEventHandler current = this.p;
				do
				{
					previous = current;
					System.ComponentModel.AsyncCompletedEventHandler updated = (System.ComponentModel.AsyncCompletedEventHandler) System.Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange<System.ComponentModel.AsyncCompletedEventHandler>(ref this.p, updated, previous);
				} while ((object) current != (object) previous);
			}
			
			remove
			{
				System.ComponentModel.AsyncCompletedEventHandler previous;
				System.ComponentModel.AsyncCompletedEventHandler current = this.p;
				do
				{
					previous = current;
					System.ComponentModel.AsyncCompletedEventHandler updated = (System.ComponentModel.AsyncCompletedEventHandler) System.Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange<System.ComponentModel.AsyncCompletedEventHandler>(ref this.p, updated, previous);
				} while ((object) current != (object) previous);
			}
			
		}
		
		protected virtual void OnAuthenticateCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
		{
			System.ComponentModel.AsyncCompletedEventHandler handler = this.p;
			if (handler != null)
				handler(sender, e);
		}
		
		/// <summary>
		/// Account is passed as null when not given.
		/// </summary>
		public System.Threading.Tasks.Task AuthenticateAsync(string userName, string password, System.ComponentModel.AsyncCompletedEventHandler callback, object userState)
		{
			return AuthenticateAsync(userName, password, null, callback, userState);
		}
		
		public System.Threading.Tasks.Task AuthenticateAsync(string userName, string password, object userState)
		{
			return AuthenticateAsync(userName, password, OnAuthenticateCompleted, userState);
		}
		
		public System.Threading.Tasks.Task AuthenticateAsync(string userName, string password)
		{
			return AuthenticateAsync(userName, password, OnAuthenticateCompleted, null);
		}
		
		/// <summary>
		/// No arguments are checked here; {userName, password, account} goes straight to case
		/// c_G.K.
		/// </summary>
		public System.Threading.Tasks.Task AuthenticateAsync(string userName, string password, string account, System.ComponentModel.AsyncCompletedEventHandler callback, object userState)
		{
			return ComponentPro.c_RU.c_WHA(this, callback, userState, new ComponentPro.c_NA(c_LHA), (int) Ftp.c_G.K, new object[]{userName, password, account});
		}
		
		public System.Threading.Tasks.Task AuthenticateAsync(string userName, string password, string account, object userState)
		{
			return AuthenticateAsync(userName, password, account, OnAuthenticateCompleted, userState);
		}
		
		public System.Threading.Tasks.Task AuthenticateAsync(string userName, string password, string account)
		{
			return AuthenticateAsync(userName, password, account, OnAuthenticateCompleted, null);
		}
		
		[System.ComponentModel.Description("Occurs when an asynchronous ClearCommandChannelAsync operation completes.")]
		public event System.ComponentModel.AsyncCompletedEventHandler ClearCommandChannelCompleted
		{
			add
			{
				System.ComponentModel.AsyncCompletedEventHandler previous;
				System.ComponentModel.AsyncCompletedEventHandler current = this.q;
				do
				{
					previous = current;
					System.ComponentModel.AsyncCompletedEventHandler updated = (System.ComponentModel.AsyncCompletedEventHandler) System.Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange<System.ComponentModel.AsyncCompletedEventHandler>(ref this.q, updated, previous);
				} while ((object) current != (object) previous);
			}
			
			remove
			{
				System.ComponentModel.AsyncCompletedEventHandler previous;
				System.ComponentModel.AsyncCompletedEventHandler current = this.q;
				do
				{
					previous = current;
					System.ComponentModel.AsyncCompletedEventHandler updated = (System.ComponentModel.AsyncCompletedEventHandler) System.Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange<System.ComponentModel.AsyncCompletedEventHandler>(ref this.q, updated, previous);
				} while ((object) current != (object) previous);
			}
			
		}
		
		protected virtual void OnClearCommandChannelCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
		{
			System.ComponentModel.AsyncCompletedEventHandler handler = this.q;
			if (handler != null)
				handler(sender, e);
		}
		
		public System.Threading.Tasks.Task ClearCommandChannelAsync(System.ComponentModel.AsyncCompletedEventHandler callback, object userState)
		{
			// The array is empty, and case c_G.N reads nothing from it.
			return ComponentPro.c_RU.c_WHA(this, callback, userState, new ComponentPro.c_NA(c_LHA), (int) Ftp.c_G.N, new object[]{});
		}
		
		public System.Threading.Tasks.Task ClearCommandChannelAsync(object userState)
		{
			return ClearCommandChannelAsync(OnClearCommandChannelCompleted, userState);
		}
		
		public System.Threading.Tasks.Task ClearCommandChannelAsync()
		{
			return ClearCommandChannelAsync(OnClearCommandChannelCompleted, null);
		}
		
		[System.ComponentModel.Description("Occurs when an asynchronous ConnectAsync operation completes.")]
		public event System.ComponentModel.AsyncCompletedEventHandler ConnectCompleted
		{
			add
			{
				System.ComponentModel.AsyncCompletedEventHandler previous;
				System.ComponentModel.AsyncCompletedEventHandler current = this.r;
				do
				{
					previous = current;
					System.ComponentModel.AsyncCompletedEventHandler updated = (System.ComponentModel.AsyncCompletedEventHandler) System.Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange<System.ComponentModel.AsyncCompletedEventHandler>(ref this.r, updated, previous);
				} while ((object) current != (object) previous);
			}
			
			remove
			{
				System.ComponentModel.AsyncCompletedEventHandler previous;
				System.ComponentModel.AsyncCompletedEventHandler current = this.r;
				do
				{
					previous = current;
					System.ComponentModel.AsyncCompletedEventHandler updated = (System.ComponentModel.AsyncCompletedEventHandler) System.Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange<System.ComponentModel.AsyncCompletedEventHandler>(ref this.r, updated, previous);
				} while ((object) current != (object) previous);
			}
			
		}
		
		protected virtual void OnConnectCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
		{
			System.ComponentModel.AsyncCompletedEventHandler handler = this.r;
			if (handler != null)
				handler(sender, e);
		}
		
		public System.Threading.Tasks.Task ConnectAsync(string serverName, System.ComponentModel.AsyncCompletedEventHandler callback, object userState)
		{
			// Fills in DefaultPort and FtpSecurityMode.None.
			return ConnectAsync(serverName, DefaultPort, ComponentPro.Net.FtpSecurityMode.None, callback, userState);
		}
		
		public System.Threading.Tasks.Task ConnectAsync(string serverName, object userState)
		{
			return ConnectAsync(serverName, OnConnectCompleted, userState);
		}
		
		public System.Threading.Tasks.Task ConnectAsync(string serverName)
		{
			return ConnectAsync(serverName, OnConnectCompleted, null);
		}
		
		public System.Threading.Tasks.Task ConnectAsync(string serverName, int serverPort, System.ComponentModel.AsyncCompletedEventHandler callback, object userState)
		{
			return ConnectAsync(serverName, serverPort, ComponentPro.Net.FtpSecurityMode.None, callback, userState);
		}
		
		public System.Threading.Tasks.Task ConnectAsync(string serverName, int serverPort, object userState)
		{
			return ConnectAsync(serverName, serverPort, OnConnectCompleted, userState);
		}
		
		public System.Threading.Tasks.Task ConnectAsync(string serverName, int serverPort)
		{
			return ConnectAsync(serverName, serverPort, OnConnectCompleted, null);
		}
		
		public System.Threading.Tasks.Task ConnectAsync(string serverName, int serverPort, ComponentPro.Net.FtpSecurityMode security, System.ComponentModel.AsyncCompletedEventHandler callback, object userState)
		{
			// c_PXE takes serverName and serverPort by ref before the array is built, so the
			// queued values are whatever it leaves. If it throws, ConnectAsync throws before
			// anything is queued. Case c_G.O passes null in the third argument of c_SXE.
			c_PXE(ref serverName, ref serverPort, security);
			return ComponentPro.c_RU.c_WHA(this, callback, userState, new ComponentPro.c_NA(c_LHA), (int) Ftp.c_G.O, new object[]{serverName, serverPort, security});
		}
		
		public System.Threading.Tasks.Task ConnectAsync(string serverName, int serverPort, ComponentPro.Net.FtpSecurityMode security, object userState)
		{
			return ConnectAsync(serverName, serverPort, security, OnConnectCompleted, userState);
		}
		
		public System.Threading.Tasks.Task ConnectAsync(string serverName, int serverPort, ComponentPro.Net.FtpSecurityMode security)
		{
			return ConnectAsync(serverName, serverPort, security, OnConnectCompleted, null);
		}
		
		public System.Threading.Tasks.Task ConnectAsync(string serverName, ComponentPro.Net.FtpSecurityMode security, System.ComponentModel.AsyncCompletedEventHandler callback, object userState)
		{
			// Port 0 is passed on and goes through c_PXE by ref like any other port value.
			return ConnectAsync(serverName, 0, security, callback, userState);
		}
		
		public System.Threading.Tasks.Task ConnectAsync(string serverName, ComponentPro.Net.FtpSecurityMode security, object userState)
		{
			return ConnectAsync(serverName, security, OnConnectCompleted, userState);
		}
		
		public System.Threading.Tasks.Task ConnectAsync(string serverName, ComponentPro.Net.FtpSecurityMode security)
		{
			return ConnectAsync(serverName, security, OnConnectCompleted, null);
		}
		
		public System.Threading.Tasks.Task ConnectAsync(string serverName, int serverPort, ComponentPro.Net.SecurityMode security, System.ComponentModel.AsyncCompletedEventHandler callback, object userState)
		{
			// The enum cast keeps the underlying number, so each SecurityMode maps to the
			// FtpSecurityMode with the same numeric value.
			return ConnectAsync(serverName, serverPort, (ComponentPro.Net.FtpSecurityMode) security, callback, userState);
		}
		
		public System.Threading.Tasks.Task ConnectAsync(string serverName, int serverPort, ComponentPro.Net.SecurityMode security, object userState)
		{
			return ConnectAsync(serverName, serverPort, security, OnConnectCompleted, userState);
		}
		
		public System.Threading.Tasks.Task ConnectAsync(string serverName, int serverPort, ComponentPro.Net.SecurityMode security)
		{
			return ConnectAsync(serverName, serverPort, security, OnConnectCompleted, null);
		}
		
		public System.Threading.Tasks.Task ConnectAsync(string serverName, ComponentPro.Net.SecurityMode security, System.ComponentModel.AsyncCompletedEventHandler callback, object userState)
		{
			// Port 0 again, here routed through the SecurityMode overloads above.
			return ConnectAsync(serverName, 0, security, callback, userState);
		}
		
		public System.Threading.Tasks.Task ConnectAsync(string serverName, ComponentPro.Net.SecurityMode security, object userState)
		{
			return ConnectAsync(serverName, security, OnConnectCompleted, userState);
		}
		
		public System.Threading.Tasks.Task ConnectAsync(string serverName, ComponentPro.Net.SecurityMode security)
		{
			return ConnectAsync(serverName, security, OnConnectCompleted, null);
		}
		
		[System.ComponentModel.Description("Occurs when an asynchronous DisconnectAsync operation completes.")]
		public event System.ComponentModel.AsyncCompletedEventHandler DisconnectCompleted
		{
			add
			{
				System.ComponentModel.AsyncCompletedEventHandler previous;
				System.ComponentModel.AsyncCompletedEventHandler current = this.s;
				do
				{
					previous = current;
					System.ComponentModel.AsyncCompletedEventHandler updated = (System.ComponentModel.AsyncCompletedEventHandler) System.Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange<System.ComponentModel.AsyncCompletedEventHandler>(ref this.s, updated, previous);
				} while ((object) current != (object) previous);
			}
			
			remove
			{
				System.ComponentModel.AsyncCompletedEventHandler previous;
				System.ComponentModel.AsyncCompletedEventHandler current = this.s;
				do
				{
					previous = current;
					System.ComponentModel.AsyncCompletedEventHandler updated = (System.ComponentModel.AsyncCompletedEventHandler) System.Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange<System.ComponentModel.AsyncCompletedEventHandler>(ref this.s, updated, previous);
				} while ((object) current != (object) previous);
			}
			
		}
		
		protected virtual void OnDisconnectCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
		{
			System.ComponentModel.AsyncCompletedEventHandler handler = this.s;
			if (handler != null)
				handler(sender, e);
		}
		
		public System.Threading.Tasks.Task DisconnectAsync(System.ComponentModel.AsyncCompletedEventHandler callback, object userState)
		{
			// Empty array; case c_G.P takes only the AsyncOperation.
			return ComponentPro.c_RU.c_WHA(this, callback, userState, new ComponentPro.c_NA(c_LHA), (int) Ftp.c_G.P, new object[]{});
		}
		
		public System.Threading.Tasks.Task DisconnectAsync(object userState)
		{
			return DisconnectAsync(OnDisconnectCompleted, userState);
		}
		
		public System.Threading.Tasks.Task DisconnectAsync()
		{
			return DisconnectAsync(OnDisconnectCompleted, null);
		}
	}
}
