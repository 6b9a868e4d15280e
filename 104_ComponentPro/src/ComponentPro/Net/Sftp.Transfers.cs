/*
 * Gives the Sftp class its single-file and multi-file transfer entry points, mostly as layers of
 * overloads that fill in defaults and funnel into a few private routines. Synchronous single-file
 * downloads go straight to c_E8F. Asynchronous uploads and downloads pass through
 * StartUploadFileAsync or StartDownloadFileAsync, which first call c_A8F or c_D8F with the raw
 * arguments and then hand a boxed argument array to c_A.c_FBA. Overloads without a callback pass
 * OnUploadFileCompleted or OnDownloadFileCompleted, which invoke the handlers kept in the fields
 * bf and bg. Multi-file and single-path downloads validate their arguments, then call c_XRF with
 * this client and c_KAA.
 */
using System;
using System.IO;
using System.Security;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using ComponentPro.IO;
using ComponentPro.Net;
using System.Threading.Tasks;

namespace ComponentPro.Net
{
	partial class Sftp
	{
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFile1"]/*'/>
		public long DownloadFile(string remotePath, string localPath, long remoteOffset, long localOffset, long length)
		{
			// Every argument is passed through unchanged, and the long returned by c_E8F becomes
			// this method's result.
			return c_E8F(remotePath, localPath, remoteOffset, localOffset, length);
		}

		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFile3"]/*'/>
		public long DownloadFile(string remotePath, Stream outputStream, long remoteOffset)
		{
			// The stream overloads reuse the four-argument c_E8F form; an omitted length is passed
			// as -1, so this call and the one in the next overload differ only in that value.
			return c_E8F(remotePath, outputStream, remoteOffset, -1);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFile4"]/*'/>
		public long DownloadFile(string remotePath, Stream outputStream, long remoteOffset, long length)
		{
			return c_E8F(remotePath, outputStream, remoteOffset, length);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFile5"]/*'/>
		public long DownloadFile(string remotePath, Stream outputStream)
		{
			// Reading from the start with no length is written as offset 0 and length -1; for
			// example, DownloadFile(path, s) behaves exactly like DownloadFile(path, s, 0, -1).
			return c_E8F(remotePath, outputStream, 0, -1);
		}

		/// <include file="help.xml" path='Help/Fxs/Fx[@name="UploadFile12"]/*'/>
		[System.ComponentModel.Description("Occurs when an asynchronous UploadFileAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<long> UploadFileCompleted
		{
			// Subscribing uses a lock-free retry loop rather than a lock, so concurrent add and
			// remove calls cannot overwrite each other's change to the handler list.
			add
			{
				// The current invocation list is read once before the loop; previous is assigned
				// inside the loop before it is first read.
				ExtendedAsyncCompletedEventHandler<long> current = bf, previous;
				do
				{
					previous = current;
					// CompareExchange stores the combined delegate only if bf still holds
					// previous, and it returns whatever bf held. For example, if another thread
					// added handler X after the read, current comes back as the list with X,
					// differs from previous, and the loop combines value on top of that newer
					// list.
					current = Interlocked.CompareExchange(ref bf, (ExtendedAsyncCompletedEventHandler<long>)Delegate.Combine(previous, value), previous);
				} while (current != previous);
			}
			// Unsubscribing mirrors the add accessor; Delegate.Remove drops the last occurrence of
			// value and yields null once the list is empty, which is why the raise method checks
			// for null.
			remove
			{
				ExtendedAsyncCompletedEventHandler<long> current = bf, previous;
				do
				{
					previous = current;
					// The loop retries until the exchange lands on an unchanged bf. Removing a
					// handler that was never added returns the same list, so the exchange succeeds
					// and the loop exits after one pass.
					current = Interlocked.CompareExchange(ref bf, (ExtendedAsyncCompletedEventHandler<long>)Delegate.Remove(previous, value), previous);
				} while (current != previous);
			}
		}

		///<summary>Raises the <seealso cref="UploadFileCompleted"/> event. </summary>
		///<param name="sender">The source of the <see cref="System.ComponentModel.AsyncCompletedEventHandler"/> event.</param>
		///<param name="e">A <see cref="ExtendedAsyncCompletedEventArgs{long}"/> that contains event data.</param>
		protected virtual void OnUploadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
		{
			// Reading bf once into a local means a concurrent remove that empties the list cannot
			// slip in between the null check and the call.
			ExtendedAsyncCompletedEventHandler<long> handler = bf;
			// With no subscribers nothing is raised. An override that does not call this base
			// method stops UploadFileCompleted subscribers from being notified.
			if (handler != null)
				handler(sender, e);
		}
		/// <summary>
		/// This starter is shared by every path-to-path upload overload. It takes remoteOffset
		/// before localOffset, the reverse of the public upload signatures, so callers must swap
		/// them.
		/// </summary>
		private Task<long> StartUploadFileAsync(string remotePath, string localPath, long remoteOffset, long localOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			// c_A8F receives the arguments before any task exists, so anything it throws reaches
			// the caller directly instead of through the returned task.
			c_A8F(remotePath, localPath, remoteOffset, localOffset, length);
			// The arguments are boxed into an object array in this method's parameter order, and
			// the constant 14 differs from the 15 passed by the stream starter.
			return c_A.c_FBA<long>(this, callback, userState, c_XAA, 14, new object[] { remotePath, localPath, remoteOffset, localOffset, length });
		}
		
		/// <summary>
		/// This is the stream counterpart of the starter above: it takes no local offset, only the
		/// remote offset and the length.
		/// </summary>
		private Task<long> StartUploadFileAsync(string remotePath, Stream sourceStream, long remoteOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			// It makes the same early call as the path form, with the stream in place of the local
			// path.
			c_A8F(remotePath, sourceStream, remoteOffset, length);
			// Four boxed arguments instead of five are passed, together with the constant 15.
			return c_A.c_FBA<long>(this, callback, userState, c_XAA, 15, new object[] { remotePath, sourceStream, remoteOffset, length });
		}

		/// <include file="help.xml" path='Help/Fxs/Fx[@name="UploadFileAsync6"]/*'/>
		public Task<long> UploadFileAsync(Stream sourceStream, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			// A whole-stream upload is expressed as remote offset 0 and length -1.
			return StartUploadFileAsync(remotePath, sourceStream, 0, -1, callback, userState);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="UploadFileAsync7"]/*'/>
		public Task<long> UploadFileAsync(Stream sourceStream, string remotePath, object userState)
		{
			// Passing OnUploadFileCompleted as the callback is what routes completion to
			// UploadFileCompleted subscribers when the caller supplies no delegate of its own.
			return UploadFileAsync(sourceStream, remotePath, OnUploadFileCompleted, userState);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="UploadFileAsync8"]/*'/>
		public Task<long> UploadFileAsync(Stream sourceStream, string remotePath)
		{
			// This is the same as the overload above, with a null userState.
			return UploadFileAsync(sourceStream, remotePath, OnUploadFileCompleted, null);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="UploadFileAsync009"]/*'/>
		public Task<long> UploadFileAsync(string localPath, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			// A path upload with no offsets uses 0 for both and -1 for the length; the starter
			// receives remotePath first.
			return StartUploadFileAsync(remotePath, localPath, 0, 0, -1, callback, userState);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="UploadFileAsync10"]/*'/>
		public Task<long> UploadFileAsync(string localPath, string remotePath, object userState)
		{
			// The default callback forwards completion to the UploadFileCompleted event.
			return UploadFileAsync(localPath, remotePath, OnUploadFileCompleted, userState);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="UploadFileAsync11"]/*'/>
		public Task<long> UploadFileAsync(string localPath, string remotePath)
		{
			// The default callback and a null userState are used.
			return UploadFileAsync(localPath, remotePath, OnUploadFileCompleted, null);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="UploadFileAsync21"]/*'/>
		public Task<long> UploadFileAsync(Stream sourceStream, string remotePath, long remoteOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			// remoteOffset and length pass straight through, since the stream form has no local
			// offset to fill.
			return StartUploadFileAsync(remotePath, sourceStream, remoteOffset, length, callback, userState);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="UploadFileAsync22"]/*'/>
		public Task<long> UploadFileAsync(Stream sourceStream, string remotePath, long remoteOffset, long length, object userState)
		{
			// An explicit offset and length are kept, and completion goes to the event.
			return UploadFileAsync(sourceStream, remotePath, remoteOffset, length, OnUploadFileCompleted, userState);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="UploadFileAsync23"]/*'/>
		public Task<long> UploadFileAsync(Stream sourceStream, string remotePath, long remoteOffset, long length)
		{
			return UploadFileAsync(sourceStream, remotePath, remoteOffset, length, OnUploadFileCompleted, null);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="UploadFileAsync24"]/*'/>
		public Task<long> UploadFileAsync(Stream sourceStream, string remotePath, long remoteOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			// The omitted length becomes -1 while remoteOffset is kept.
			return StartUploadFileAsync(remotePath, sourceStream, remoteOffset, -1, callback, userState);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="UploadFileAsync25"]/*'/>
		public Task<long> UploadFileAsync(Stream sourceStream, string remotePath, long remoteOffset, object userState)
		{
			// The caller's offset is kept, and completion goes to UploadFileCompleted.
			return UploadFileAsync(sourceStream, remotePath, remoteOffset, OnUploadFileCompleted, userState);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="UploadFileAsync26"]/*'/>
		public Task<long> UploadFileAsync(Stream sourceStream, string remotePath, long remoteOffset)
		{
			return UploadFileAsync(sourceStream, remotePath, remoteOffset, OnUploadFileCompleted, null);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="UploadFileAsync27"]/*'/>
		public Task<long> UploadFileAsync(string localPath, string remotePath, long localOffset, long remoteOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			// The public order (localOffset, remoteOffset) is swapped to the starter's
			// (remoteOffset, localOffset). For example, localOffset 100 and remoteOffset 0 reach
			// c_A8F as remoteOffset 0 and localOffset 100.
			return StartUploadFileAsync(remotePath, localPath, remoteOffset, localOffset, length, callback, userState);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="UploadFileAsync28"]/*'/>
		public Task<long> UploadFileAsync(string localPath, string remotePath, long localOffset, long remoteOffset, long length, object userState)
		{
			// All three numeric arguments are kept, and completion goes to the event.
			return UploadFileAsync(localPath, remotePath, localOffset, remoteOffset, length, OnUploadFileCompleted, userState);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="UploadFileAsync29"]/*'/>
		public Task<long> UploadFileAsync(string localPath, string remotePath, long localOffset, long remoteOffset, long length)
		{
			// This is the same as above, with a null userState.
			return UploadFileAsync(localPath, remotePath, localOffset, remoteOffset, length, OnUploadFileCompleted, null);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="UploadFileAsync30"]/*'/>
		public Task<long> UploadFileAsync(string localPath, string remotePath, long localOffset, long remoteOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			// The omitted length becomes -1, and the offsets are swapped into starter order as in
			// the overload above.
			return StartUploadFileAsync(remotePath, localPath, remoteOffset, localOffset, -1, callback, userState);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="UploadFileAsync31"]/*'/>
		public Task<long> UploadFileAsync(string localPath, string remotePath, long localOffset, long remoteOffset, object userState)
		{
			// The offsets are forwarded in public order, and the callback overload swaps them.
			return UploadFileAsync(localPath, remotePath, localOffset, remoteOffset, OnUploadFileCompleted, userState);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="UploadFileAsync32"]/*'/>
		public Task<long> UploadFileAsync(string localPath, string remotePath, long localOffset, long remoteOffset)
		{
			// This goes through the seven-argument overload with an explicit -1 length, ending in
			// the same starter call as the callback-only form with no length.
			return UploadFileAsync(localPath, remotePath, localOffset, remoteOffset, -1, OnUploadFileCompleted, null);
		}

		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFileAsync12"]/*'/>
		[System.ComponentModel.Description("Occurs when an asynchronous DownloadFileAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<long> DownloadFileCompleted
		{
			// Subscribing uses the same lock-free scheme as UploadFileCompleted, but over bg.
			add
			{
				ExtendedAsyncCompletedEventHandler<long> current = bg, previous;
				do
				{
					previous = current;
					// CompareExchange installs the combined list only if bg is unchanged since the
					// read; otherwise it returns the newer list and the loop retries.
					current = Interlocked.CompareExchange(ref bg, (ExtendedAsyncCompletedEventHandler<long>)Delegate.Combine(previous, value), previous);
				} while (current != previous);
			}
			// Removal mirrors the add accessor, and emptying the list leaves bg null.
			remove
			{
				ExtendedAsyncCompletedEventHandler<long> current = bg, previous;
				do
				{
					previous = current;
					// A value that is not in the list leaves bg as it was, so the loop ends after
					// one pass.
					current = Interlocked.CompareExchange(ref bg, (ExtendedAsyncCompletedEventHandler<long>)Delegate.Remove(previous, value), previous);
				} while (current != previous);
			}
		}

		///<summary>Raises the <seealso cref="DownloadFileCompleted"/> event. </summary>
		///<param name="sender">The source of the <see cref="System.ComponentModel.AsyncCompletedEventHandler"/> event.</param>
		///<param name="e">A <see cref="ExtendedAsyncCompletedEventArgs{long}"/> that contains event data.</param>
		protected virtual void OnDownloadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
		{
			// The local copy keeps bg from becoming null between the check and the call.
			ExtendedAsyncCompletedEventHandler<long> handler = bg;
			// With no subscribers, a completed download raises nothing.
			if (handler != null)
				handler(sender, e);
		}

		/// <summary>
		/// This starter serves the path-to-path download overloads. Unlike uploads, the public
		/// download signatures already list remoteOffset before localOffset, so no swap happens on
		/// the way in.
		/// </summary>
		private Task<long> StartDownloadFileAsync(string remotePath, string localPath, long remoteOffset, long localOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			// c_D8F sees the arguments before any task is created, so anything it throws reaches
			// the caller synchronously.
			c_D8F(remotePath, localPath, remoteOffset, localOffset, length);
			// The constant 16 differs from the 14 and 15 used for uploads and the 17 used for
			// stream downloads.
			return c_A.c_FBA<long>(this, callback, userState, c_XAA, 16, new object[] { remotePath, localPath, remoteOffset, localOffset, length });
		}

		/// <summary>
		/// This is the stream download starter, taking a remote offset and a length but no local
		/// offset.
		/// </summary>
		private Task<long> StartDownloadFileAsync(string remotePath, Stream outputStream, long remoteOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			// It makes the same early call as the path form, with the output stream in place of
			// the local path.
			c_D8F(remotePath, outputStream, remoteOffset, length);
			// Four boxed arguments are passed, with the constant 17.
			return c_A.c_FBA<long>(this, callback, userState, c_XAA, 17, new object[] { remotePath, outputStream, remoteOffset, length });
		}

		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFileAsync6"]/*'/>
		public Task<long> DownloadFileAsync(string remotePath, Stream outputStream, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			// Downloading the whole remote file is expressed as offset 0 and length -1.
			return StartDownloadFileAsync(remotePath, outputStream, 0, -1, callback, userState);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFileAsync7"]/*'/>
		public Task<long> DownloadFileAsync(string remotePath, Stream outputStream, object userState)
		{
			// The default callback sends completion to DownloadFileCompleted subscribers.
			return DownloadFileAsync(remotePath, outputStream, OnDownloadFileCompleted, userState);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFileAsync8"]/*'/>
		public Task<long> DownloadFileAsync(string remotePath, Stream outputStream)
		{
			return DownloadFileAsync(remotePath, outputStream, OnDownloadFileCompleted, null);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFileAsync009"]/*'/>
		public Task<long> DownloadFileAsync(string remotePath, string localPath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			// Both offsets are 0 and the length is -1.
			return StartDownloadFileAsync(remotePath, localPath, 0, 0, -1, callback, userState);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFileAsync10"]/*'/>
		public Task<long> DownloadFileAsync(string remotePath, string localPath, object userState)
		{
			// Completion goes to the DownloadFileCompleted event.
			return DownloadFileAsync(remotePath, localPath, OnDownloadFileCompleted, userState);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFileAsync11"]/*'/>
		public Task<long> DownloadFileAsync(string remotePath, string localPath)
		{
			return DownloadFileAsync(remotePath, localPath, OnDownloadFileCompleted, null);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFileAsync21"]/*'/>
		public Task<long> DownloadFileAsync(string remotePath, Stream outputStream, long remoteOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			// Only the length is defaulted, to -1.
			return StartDownloadFileAsync(remotePath, outputStream, remoteOffset, -1, callback, userState);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFileAsync22"]/*'/>
		public Task<long> DownloadFileAsync(string remotePath, Stream outputStream, long remoteOffset, object userState)
		{
			// The remote offset is kept, and the event callback is supplied.
			return DownloadFileAsync(remotePath, outputStream, remoteOffset, OnDownloadFileCompleted, userState);
		}

		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFileAsync23"]/*'/>
		public Task<long> DownloadFileAsync(string remotePath, Stream outputStream, long remoteOffset)
		{
			return DownloadFileAsync(remotePath, outputStream, remoteOffset, OnDownloadFileCompleted, null);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFileAsync24"]/*'/>
		public Task<long> DownloadFileAsync(string remotePath, string localPath, long remoteOffset, long localOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			// Both offsets are kept and the length is -1; the argument order already matches the
			// starter.
			return StartDownloadFileAsync(remotePath, localPath, remoteOffset, localOffset, -1, callback, userState);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFileAsync25"]/*'/>
		public Task<long> DownloadFileAsync(string remotePath, string localPath, long remoteOffset, long localOffset, object userState)
		{
			// Completion goes to DownloadFileCompleted.
			return DownloadFileAsync(remotePath, localPath, remoteOffset, localOffset, OnDownloadFileCompleted, userState);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFileAsync26"]/*'/>
		public Task<long> DownloadFileAsync(string remotePath, string localPath, long remoteOffset, long localOffset)
		{
			return DownloadFileAsync(remotePath, localPath, remoteOffset, localOffset, OnDownloadFileCompleted, null);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFileAsync27"]/*'/>
		public Task<long> DownloadFileAsync(string remotePath, string localPath, long remoteOffset, long localOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			// All numeric arguments pass straight through.
			return StartDownloadFileAsync(remotePath, localPath, remoteOffset, localOffset, length, callback, userState);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFileAsync28"]/*'/>
		public Task<long> DownloadFileAsync(string remotePath, string localPath, long remoteOffset, long localOffset, long length, object userState)
		{
			// The event callback is used with the caller's userState.
			return DownloadFileAsync(remotePath, localPath, remoteOffset, localOffset, length, OnDownloadFileCompleted, userState);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFileAsync29"]/*'/>
		public Task<long> DownloadFileAsync(string remotePath, string localPath, long remoteOffset, long localOffset, long length)
		{
			return DownloadFileAsync(remotePath, localPath, remoteOffset, localOffset, length, OnDownloadFileCompleted, null);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFileAsync30"]/*'/>
		public Task<long> DownloadFileAsync(string remotePath, Stream outputStream, long remoteOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			// The stream form with an explicit remote offset and length goes straight to the
			// starter.
			return StartDownloadFileAsync(remotePath, outputStream, remoteOffset, length, callback, userState);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFileAsync31"]/*'/>
		public Task<long> DownloadFileAsync(string remotePath, Stream outputStream, long remoteOffset, long length, object userState)
		{
			// Completion is routed to the event.
			return DownloadFileAsync(remotePath, outputStream, remoteOffset, length, OnDownloadFileCompleted, userState);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFileAsync32"]/*'/>
		public Task<long> DownloadFileAsync(string remotePath, Stream outputStream, long remoteOffset, long length)
		{
			return DownloadFileAsync(remotePath, outputStream, remoteOffset, length, OnDownloadFileCompleted, null);
		}

		/// <summary>
		/// These checks are shared by the DownloadFiles overloads. destinationParamName is
		/// forwarded so that the destination's c_OJF check gets the name the caller actually used,
		/// either destinationDirectoryPath or localDirectoryPath.
		/// </summary>
		private void ValidateDownloadFilesArguments(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, string destinationParamName, TransferOptions options, int threads)
		{
			// A null remote directory is accepted only when a file list is given; with both null
			// there is nothing to download.
			if (remoteDirectoryPath == null)
			{
				if (remoteFilesToTransfer == null)
					throw new ArgumentException("No directory path or files specified to download.");
			}
			else
				c_OJF(remoteDirectoryPath, "remoteDirectoryPath");
			// The destination file system must be non-null before its own c_OJF is called on it
			// below.
			if (destinationFileSystem == null)
				throw new ArgumentNullException("destinationFileSystem");
			// The destination path is checked by the destination file system rather than by this
			// client.
			destinationFileSystem.c_OJF(destinationDirectoryPath, destinationParamName);
			// Options are required here, even though several public overloads build them on the
			// caller's behalf.
			if (options == null)
				throw new ArgumentNullException("options");
			// Zero threads is accepted, and it is the value every overload without a thread count
			// passes; only negative counts are rejected.
			if (threads < 0)
				throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
		}

		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFiles9"]/*'/>
		public FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, int threads, bool waitForThreads)
		{
			// Validation runs before c_XRF, so bad arguments throw before any transfer work
			// starts.
			ValidateDownloadFilesArguments(remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, "destinationDirectoryPath", options, threads);
			return c_XRF(this, remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, threads, waitForThreads, c_KAA);
		}

		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFiles10"]/*'/>
		public FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer, string localDirectoryPath, TransferOptions options, int threads, bool waitForThreads)
		{
			// The local-path overloads target a new DiskFileSystem. It is created before
			// validation because the destination path check is made through it.
			FileSystem destinationFileSystem = new DiskFileSystem();
			// The parameter name passed is "localDirectoryPath", to match this overload's
			// signature.
			ValidateDownloadFilesArguments(remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, localDirectoryPath, "localDirectoryPath", options, threads);
			return c_XRF(this, remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, localDirectoryPath, options, threads, waitForThreads, c_KAA);
		}

		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFiles20"]/*'/>
		public FileSystemTransferStatistics DownloadFiles(IEnumerable remoteFilesToTransfer, string localDirectoryPath, TransferOptions options, int threads, bool waitForThreads)
		{
			// This download takes only a file list, so the directory is null and
			// remoteFilesToTransfer must be non-null to pass validation.
			return DownloadFiles(null, remoteFilesToTransfer, localDirectoryPath, options, threads, waitForThreads);
		}

		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFiles30"]/*'/>
		public FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, string localDirectoryPath, TransferOptions options, int threads, bool waitForThreads)
		{
			// This download takes only a directory, so the file list is null and
			// remoteDirectoryPath must be non-null and pass c_OJF.
			return DownloadFiles(remoteDirectoryPath, null, localDirectoryPath, options, threads, waitForThreads);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFiles35"]/*'/>
		public FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, string localDirectoryPath, int threads, bool waitForThreads)
		{
			// The default options use no search condition and overwrite existing files. The cast
			// selects the SearchCondition constructor rather than the string-pattern one used by
			// the searchPattern overload.
			TransferOptions options = new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);
			return DownloadFiles(remoteDirectoryPath, null, localDirectoryPath, options, threads, waitForThreads);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFiles96"]/*'/>
		public FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
		{
			// Without thread arguments, threads is 0 and waitForThreads is false.
			return DownloadFiles(remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, 0, false);
		}

		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFiles97"]/*'/>
		public FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer, string localDirectoryPath, TransferOptions options)
		{
			// The same defaults of 0 threads and no waiting apply here.
			return DownloadFiles(remoteDirectoryPath, remoteFilesToTransfer, localDirectoryPath, options, 0, false);
		}


		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFiles98"]/*'/>
		public FileSystemTransferStatistics DownloadFiles(IEnumerable remoteFilesToTransfer, string localDirectoryPath, TransferOptions options)
		{
			return DownloadFiles(null, remoteFilesToTransfer, localDirectoryPath, options, 0, false);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFiles112"]/*'/>
		public FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, string localDirectoryPath, TransferOptions options)
		{
			return DownloadFiles(remoteDirectoryPath, null, localDirectoryPath, options, 0, false);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFiles120"]/*'/>
		public FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, string localDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction)
		{
			// recursive chooses between RecursionMode.AllLevels and RecursionMode.FilesOnly, and
			// the caller's file-conflict and symlink actions pass through unchanged.
			TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.AllLevels : RecursionMode.FilesOnly, true, null, fileExistsResolveAction, symlinksResolveAction);
			return DownloadFiles(remoteDirectoryPath, null, localDirectoryPath, options, 0, false);
		}

		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFiles158"]/*'/>
		public FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, string localDirectoryPath, string searchPattern)
		{
			// The search pattern goes into the options, with existing files overwritten.
			TransferOptions options = new TransferOptions(searchPattern, FileExistsResolveAction.Overwrite);
			return DownloadFiles(remoteDirectoryPath, null, localDirectoryPath, options, 0, false);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFiles163"]/*'/>
		public FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, string localDirectoryPath, SearchCondition searchCondition)
		{
			// This is the same as the pattern overload, with a SearchCondition object instead of a
			// string.
			TransferOptions options = new TransferOptions(searchCondition, FileExistsResolveAction.Overwrite);
			return DownloadFiles(remoteDirectoryPath, null, localDirectoryPath, options, 0, false);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="DownloadFiles170"]/*'/>
		public FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, string localDirectoryPath)
		{
			// The options are identical to those of the threaded directory overload, but with 0
			// threads and no waiting.
			TransferOptions options = new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);
			return DownloadFiles(remoteDirectoryPath, null, localDirectoryPath, options, 0, false);
		}

		/// <include file="help.xml" path='Help/Fxs/Fx[@name="Download3"]/*'/>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, string localDirectoryPath)
		{
			// This call defaults to a recursive download.
			return Download(remoteFileOrDirectoryPath, localDirectoryPath, true);
		}

		/// <include file="help.xml" path='Help/Fxs/Fx[@name="Download1"]/*'/>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, string localDirectoryPath, bool recursive)
		{
			// These options match DownloadFiles' recursive overload, except that the conflict
			// action is fixed to Overwrite and symlinks to Follow.
			TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.AllLevels : RecursionMode.FilesOnly, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Follow);
			return Download(remoteFileOrDirectoryPath, localDirectoryPath, options);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="Download2"]/*'/>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, string localDirectoryPath, TransferOptions options)
		{
			// threads is 0 and waitForThreads is false.
			return Download(remoteFileOrDirectoryPath, localDirectoryPath, options, 0, false);
		}

		/// <include file="help.xml" path='Help/Fxs/Fx[@name="Download14"]/*'/>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath)
		{
			// This call defaults to a recursive download into the caller's file system.
			return Download(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, true);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="Download15"]/*'/>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, bool recursive)
		{
			// The same fixed Overwrite and Follow options are used as in the local-path form.
			TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.AllLevels : RecursionMode.FilesOnly, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Follow);
			return Download(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, options);
		}

		/// <include file="help.xml" path='Help/Fxs/Fx[@name="Download13"]/*'/>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
		{
			// No threading arguments means 0 and false.
			return Download(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, options, 0, false);
		}

		/// <include file="help.xml" path='Help/Fxs/Fx[@name="Download5"]/*'/>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, string localDirectoryPath, bool recursive, int threads, bool waitForThreads)
		{
			// The options are built as in the non-threaded recursive overload; only the thread
			// arguments differ.
			TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.AllLevels : RecursionMode.FilesOnly, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Follow);
			return Download(remoteFileOrDirectoryPath, localDirectoryPath, options, threads, waitForThreads);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="Download6"]/*'/>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, string localDirectoryPath, TransferOptions options, int threads, bool waitForThreads)
		{
			// As with DownloadFiles, the local-path form targets a new DiskFileSystem.
			FileSystem destinationFileSystem = new DiskFileSystem();
			// Unlike DownloadFiles, this single remote path is mandatory and is always checked by
			// c_OJF.
			ValidateDownloadArguments(remoteFileOrDirectoryPath, destinationFileSystem, localDirectoryPath, "localDirectoryPath", options, threads);
			string remoteDirectoryPath, remoteFileName = null;
			// c_JJF splits the remote path, using this client's DirectorySeparators, into a
			// directory part and a file-name part that reach c_XRF separately.
			FileSystemPath.c_JJF(remoteFileOrDirectoryPath, DirectorySeparators, out remoteDirectoryPath, out remoteFileName);
			// A non-empty file name becomes the only entry of the file list; a null or empty name
			// passes a null list, so c_XRF gets only the directory.
			return c_XRF(this, remoteDirectoryPath, string.IsNullOrEmpty(remoteFileName) ? null : new object[] { remoteFileName },
				destinationFileSystem, localDirectoryPath, options, threads, waitForThreads, c_KAA);
		}

		/// <include file="help.xml" path='Help/Fxs/Fx[@name="Download16"]/*'/>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, bool recursive, int threads, bool waitForThreads)
		{
			// The options are built as in the other recursive overloads, then the caller's file
			// system is used.
			TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.AllLevels : RecursionMode.FilesOnly, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Follow);
			return Download(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, options, threads, waitForThreads);
		}
		/// <include file="help.xml" path='Help/Fxs/Fx[@name="Download17"]/*'/>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, int threads, bool waitForThreads)
		{
			// This runs the same validation as the local-path form, with the caller's file system
			// and the name "destinationDirectoryPath".
			ValidateDownloadArguments(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath,
				"destinationDirectoryPath", options, threads);
			string remoteDirectoryPath;
			string remoteFileName;
			// The split is the same as in the local-path form.
			FileSystemPath.c_JJF(remoteFileOrDirectoryPath, DirectorySeparators, out remoteDirectoryPath, out remoteFileName);
			// The file list is built the same way: one name or null.
			return c_XRF(this, remoteDirectoryPath, string.IsNullOrEmpty(remoteFileName) ? null : new object[] { remoteFileName }, 
				destinationFileSystem, destinationDirectoryPath, options, threads, waitForThreads, c_KAA);
		}

		/// <summary>
		/// These checks serve the Download overloads. They resemble ValidateDownloadFilesArguments,
		/// but require one remote path and allow no file-list alternative.
		/// </summary>
		private void ValidateDownloadArguments(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, string destinationParamName, TransferOptions options, int threads)
		{
			// The remote path is checked by this client's c_OJF, and the destination path by the
			// destination file system's own c_OJF.
			c_OJF(remoteFileOrDirectoryPath, "remoteFileOrDirectoryPath");
			if (destinationFileSystem == null)
				throw new ArgumentNullException("destinationFileSystem");
			destinationFileSystem.c_OJF(destinationDirectoryPath, destinationParamName);
			// Options must be non-null, even when built internally.
			if (options == null)
				throw new ArgumentNullException("options");
			// Zero threads is accepted. This exception also carries the rejected value, so threads
			// -2 is reported together with -2.
			if (threads < 0)
				throw new ArgumentOutOfRangeException("threads", threads, "Argument is out of range of valid values.");
		}
	}
}
