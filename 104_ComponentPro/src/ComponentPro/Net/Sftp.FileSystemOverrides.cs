using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Sockets;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using ComponentPro.Diagnostics;
using ComponentPro.IO;

namespace ComponentPro.Net {
	#region Sftp

	public partial class Sftp : FileSystem, IRemoteFileSystem, ISecureShellClient {

        #region SetFileAttributesAsync

        /// <overloads>
		/// <summary>
		/// Sets the attributes of a file or directory on the remote server.
		/// </summary>
		/// <remarks>
		/// The operation may fail because of any of the following reasons:
		/// <list type="bullet">
		/// <item>
		/// <description>
		/// <see cref="P:ComponentPro.IO.FileSystem.AccessControl"/> is not allowed to open <i>remotePath</i>.
		/// </description>
		/// </item>
		/// <item>
		/// <description>
		/// Either <i>remotePath</i> or its parentdirectory does not exist on the remote server.
		/// </description>
		/// </item>
		/// <item>
		/// <description>
		/// The requested conversion is not supported, for example directory to file conversion.
		/// </description>
		/// </item>
		/// </list>
		/// </remarks>
		/// </overloads>
		/// <summary>
		/// Begins an asynchronous operation to set the attributes of a file or directory on the remote server.
		/// </summary>
		/// <param name="remotePath">
		/// Remote path.
		/// </param>
		/// <param name="attributes">
		/// The new attributes.
		/// </param>
		/// <param name="callback">
		/// The <see cref="T:System.ComponentModel.AsyncCompletedEventHandler"/> delegate to be invoked when the operation
		/// completed. 
		/// </param>
		/// <param name="userState">
		/// The optional user-defined object that is passed to the method invoked when the asynchronous operation
		/// completes.
		/// </param>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="remotePath"/> is a null reference or <paramref name="attributes"/> is a null reference.
		/// </exception>
		public System.Threading.Tasks.Task SetFileAttributesAsync(
			string remotePath, SftpFileAttributes attributes, AsyncCompletedEventHandler callback, object userState
			) {

			// Verify arguments.
			FileSystemPath.ValidateRemotePath(remotePath, "remotePath"); 
			if (attributes == null) {
				throw new ArgumentNullException("attributes");
			}

			// Call async method.
			return c_A.c_FBA(this, callback, userState, c_XAA, 18, new object[] { remotePath, attributes });
		}

		/// <summary>
		/// Begins an asynchronous operation to set the attributes of a file or directory on the remote server.
		/// </summary>
		/// <param name="remotePath">
		/// Remote path.
		/// </param>
		/// <param name="attributes">
		/// The new attributes.
		/// </param>
		/// <param name="userState">
		/// The optional user-defined object that is passed to the method invoked when the asynchronous operation
		/// completes.
		/// </param>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="remotePath"/> is a null reference or <paramref name="attributes"/> is a null reference.
		/// </exception>
		public System.Threading.Tasks.Task SetFileAttributesAsync(string remotePath, SftpFileAttributes attributes, 
			object userState) {

			return SetFileAttributesAsync(remotePath, attributes, new AsyncCompletedEventHandler(
				OnSetFileAttributesCompleted), userState);
		}

		/// <summary>
		/// Begins an asynchronous operation to set the attributes of a file or directory on the remote server.
		/// </summary>
		/// <param name="remotePath">
		/// Remote path.
		/// </param>
		/// <param name="attributes">
		/// The new attributes.
		/// </param>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="remotePath"/> is a null reference or <paramref name="attributes"/> is a null reference.
		/// </exception>
		public System.Threading.Tasks.Task SetFileAttributesAsync(string remotePath, SftpFileAttributes attributes) {

			return SetFileAttributesAsync(remotePath, attributes, new AsyncCompletedEventHandler(
				OnSetFileAttributesCompleted), null);
		}

		#endregion

		#region GetSymlinkPathAsync

		/// <summary>
		/// Occurs when an asynchronous GetSymlinkPathAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous GetSymlinkPathAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<string> GetSymlinkPathCompleted {
			add {
				// Lock-free subscribe: retry the swap until no other thread has changed the
				// delegate in between.
				ExtendedAsyncCompletedEventHandler<string> current, previous = ca;
				do {
					current = previous;
					previous = Interlocked.CompareExchange(ref ca,
						(ExtendedAsyncCompletedEventHandler<string>) Delegate.Combine(current, value), current);
				} while (!ReferenceEquals(previous, current));
			}
			remove {
				ExtendedAsyncCompletedEventHandler<string> current, previous = ca;
				do {
					current = previous;
					previous = Interlocked.CompareExchange(ref ca,
						(ExtendedAsyncCompletedEventHandler<string>) Delegate.Remove(current, value), current);
				} while (!ReferenceEquals(previous, current));
			}
		}

		/// <summary>
		/// Raises the <see cref="GetSymlinkPathCompleted"/> event.
		/// </summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// A ExtendedAsyncCompletedEventArgs`1 that contains the event data.
		/// </param>
		protected virtual void OnGetSymlinkPathCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e) {
			// The handler is copied first so a concurrent unsubscribe cannot null it between the
			// check and the call.
			var handler = ca;
			if (handler != null) {
				handler(sender, e);
			}
		}

		/// <overloads>
		/// <summary>
		/// Gets a the path to which the specified symbolic link on the remote server points.
		/// </summary>
		/// <remarks>
		/// The operation may fail because of any of the following reasons:
		/// <list type="bullet">
		/// <item>
		/// <description>
		/// <see cref="P:ComponentPro.IO.FileSystem.AccessControl"/> is not allowed to access the remote file.
		/// </description>
		/// </item>
		/// <item>
		/// <description>
		/// The path does not refer to a symbolic link.
		/// </description>
		/// </item>
		/// <item>
		/// <description>
		/// The path does not exist on the remote server.
		/// </description>
		/// </item>
		/// </list>
		/// </remarks>
		/// </overloads>
		/// <summary>
		/// Begins an asynchronous operation to the get path to which the specified symbolic link on the remote server
		/// points.
		/// </summary>
		/// <param name="remotePath">
		/// Remote path.
		/// </param>
		/// <param name="callback">
		/// The <see cref="P:ComponentPro.Net.Sftp.GetSymlinkPathCompleted"/> delegate to be invoked when the operation
		/// completed. If no callback is specified, the GetSymlinkPathCompleted event should be handled.
		/// </param>
		/// <param name="userState">
		/// The optional user-defined object that is passed to the method invoked when the asynchronous operation
		/// completes.
		/// </param>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="remotePath"/> is a null reference.
		/// </exception>
		public Task<string> GetSymlinkPathAsync(string remotePath,
			ExtendedAsyncCompletedEventHandler<string> callback, object userState) {

			// Verify arguments.
			c_UHF(remotePath, "remotePath"); 

			// Call async method.
			return c_A.c_FBA<string>(this, callback, userState, c_XAA, 20, new object[] { remotePath });
		}

		/// <summary>
		/// Begins an asynchronous operation to the get path to which the specified symbolic link on the remote server
		/// points.
		/// </summary>
		/// <param name="remotePath">
		/// Remote path.
		/// </param>
		/// <param name="userState">
		/// The optional user-defined object that is passed to the method invoked when the asynchronous operation
		/// completes.
		/// </param>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="remotePath"/> is a null reference.
		/// </exception>
		public Task<string> GetSymlinkPathAsync(string remotePath, object userState) {
			return GetSymlinkPathAsync(remotePath, new ExtendedAsyncCompletedEventHandler<string>(
				OnGetSymlinkPathCompleted), userState);
		}

		/// <summary>
		/// Begins an asynchronous operation to the get path to which the specified symbolic link on the remote server
		/// points.
		/// </summary>
		/// <param name="remotePath">
		/// Remote path.
		/// </param>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="remotePath"/> is a null reference.
		/// </exception>
		public Task<string> GetSymlinkPathAsync(string remotePath) {
			return GetSymlinkPathAsync(remotePath, new ExtendedAsyncCompletedEventHandler<string>(
				OnGetSymlinkPathCompleted), null);
		}

		#endregion GetSymlinkPathAsync

		#region ListItemReceived

		/// <summary>
		/// Occurs when a file and directory listing item is received by ListDirectory, ListRawName or ListName methods.
		/// </summary>
		[Description(
			"Occurs when a file and directory listing item is received by ListDirectory, ListRawName or ListName "
			+ "methods."
			)]
		public event SftpListItemReceivedEventHandler ListItemReceived {
			add {
				SftpListItemReceivedEventHandler current, previous = cb;
				do {
					current = previous;
					previous = Interlocked.CompareExchange(ref cb,
						(SftpListItemReceivedEventHandler) Delegate.Combine(current, value), current);
				} while (!ReferenceEquals(previous, current));
			}
			remove {
				SftpListItemReceivedEventHandler current, previous = cb;
				do {
					current = previous;
					previous = Interlocked.CompareExchange(ref cb,
						(SftpListItemReceivedEventHandler) Delegate.Remove(current, value), current);
				} while (!ReferenceEquals(previous, current));
			}
		}

		/// <summary>
		/// Raises the <see cref="E:ListItemReceived"/> event.
		/// </summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// A SftpListItemReceivedEventArgs that contains the event data.
		/// </param>
		protected virtual void OnListItemReceived(object sender, SftpListItemReceivedEventArgs e) {
			var handler = cb;
			if (handler != null) {
				if (e.AsyncOp == null) {
					handler(sender, e);
				} else {
					// For an async operation, the handler runs synchronously on the operation's
					// context, so listing waits for each handler to finish.
					e.AsyncOp.SynchronizationContext.Send(state => handler(sender, e), null);
				}
			}
		}

		#endregion ListItemReceived

		#region Debug

		#region c_W9F

		internal void c_W9F(c_NL packet, AsyncOperation asyncOp) {

			if (XTrace.HasListeners()) {

				// Packets of type c_JX or c_KX are traced as warnings. All others are traced as
				// information.
				var eventType = packet is c_JX || packet is c_KX ? TraceEventType.Warning : TraceEventType.Information;
				c_DSC(eventType, c_CE.TransactionBoundary, packet.ToString());
			}

			// Raise CommandResponse event.
            OnCommandResponse(this, new CommandResponseEventArgs(packet.ToString(), null, asyncOp));
		}

		#endregion c_W9F

		#region c_X9F

		internal void c_X9F(Type requestType, c_NL response, AsyncOperation asyncOp) {

			if (XTrace.HasListeners()) {

				var eventType = TraceEventType.Information;

				if (requestType == typeof(c_KX)) {

					var status = response as c_QW;
					// For a c_KX request, a status reply whose c_H1G is 0 is traced as a warning.
					// The cast assumes such requests always get a c_QW reply; any other reply
					// would be null here.
					if (status.c_H1G == 0) { eventType = TraceEventType.Warning; }

				} else if (requestType == typeof(c_JX) && response is c_SW) {

					eventType = TraceEventType.Warning;
				}

				c_DSC(eventType, c_CE.Response, response.ToString());
			}

			// Raise CommandResponse event.
			OnCommandResponse(this, new CommandResponseEventArgs(null, response.ToString(), asyncOp));
		}

		#endregion c_X9F

		#region c_DSC

		internal void c_DSC(TraceEventType eventType, c_CE category, string message) {
			XTrace.WriteLine(this, eventType, category.ToString(), message);
		}

		internal void c_DSC(TraceEventType eventType, c_CE category, string format, params object[] args) {
			XTrace.WriteLine(this, eventType, category.ToString(), format, args);
		}

		internal void c_DSC(
			TraceEventType eventType, c_CE category, string message, byte[] data, int offset, int count
			) {
			XTrace.WriteLine(this, eventType, category.ToString(), message, data, offset, count);
		}

		#endregion c_DSC

		#endregion Debug

		#region IRemoteFileSystem
		object[] IRemoteFileSystem.GetConnectionParameters() => c_REG;
		object[] IRemoteFileSystem.GetAuthenticationParameters() => c_VQG;
		#endregion

		#region FileSystem

		#region DirectorySeparators

		public override char[] DirectorySeparators {
			get {
				// A Windows server accepts the default separators. Any other server OS uses the
				// c_K3F set.
				return c_XAG == RemoteServerOs.Windows
					? FileSystemPath.DefaultDirectorySeparators 
					: FileSystemPath.c_K3F;
			}
		}

		#endregion DirectorySeparators

		#region InvalidPathChars

		public override char[] InvalidPathChars {
			get { return FileSystemPath.c_AFF; }
		}

		#endregion InvalidPathChars

		#region c_GNF

		internal override bool c_GNF {
			get { return !c_E6F; }
		}

		#endregion c_GNF

		#region c_SHF

		internal override c_RT c_SHF {
			get { return c_RT.Seek; }
		}

		#endregion c_SHF

		#region c_THF

		internal override c_RT c_THF {
			get { return c_RT.Seek; }
		}

		#endregion c_THF

		#region CreateFileInfo

		public override AbstractFileInfo CreateFileInfo(
			string path, FileAttributes attrs, long size, DateTime lastWriteTime
			) {

			// The value 0x4000 marks a directory in the SFTP permission bits. All other
			// FileAttributes flags are dropped.
			var fileAttrs = 0u; if ((attrs & FileAttributes.Directory) != 0) { fileAttrs |= 0x4000; }

			path = NormalizePath(path);
			// Relative paths are resolved against c_WSG so the file info always holds a rooted
			// path.
			if (!IsPathRooted(path)) { path = CombinePath(c_WSG, path); }
			var attributes = new SftpFileAttributes(fileAttrs);
			if (lastWriteTime != DateTime.MinValue) { attributes.LastWriteTime = lastWriteTime; }
			attributes.c_QXG = size;
#pragma warning disable 0618
			var fileInfo = new SftpFileInfo(this, path, attributes);
#pragma warning restore 0618
			return fileInfo;
		}

		#endregion CreateFileInfo

		#region c_VHF

		internal override AbstractFileInfo c_VHF(string path, AsyncOperation asyncOp) {

			var fileInfo = (SftpFileInfo) c_YFF(path, asyncOp);
			if (fileInfo == null) {
				path = NormalizePath(path);
				if (!IsPathRooted(path)) { path = CombinePath(c_WSG, path); }
				// When no info can be fetched, a regular-file entry is built with size -1 and
				// MinValue times, so callers get an object rather than null.
				fileInfo = new SftpFileInfo(this, path, -1, SftpFileType.RegularFile, DateTime.MinValue, DateTime.MinValue);
			}
			return fileInfo;
		}

		#endregion c_VHF

		#region c_WHF

		internal override FileInfoCollection c_WHF() {
			return new SftpFileInfoCollection();
		}

		#endregion c_WHF

		#region c_UHF

		internal override void c_UHF(string path, string paramName) {
			FileSystemPath.ValidateRemotePath(path, paramName);
		}

		#endregion c_UHF

		#region c_OJF

		internal override void c_OJF(string path, string paramName) {
			FileSystemPath.ValidateRemotePathCanBeEmpty(path, paramName);
		}

		#endregion c_OJF

		#region c_BRF

		internal override Stream c_BRF(AbstractFileInfo fileInfo, long offset, AsyncOperation asyncOp) {
#pragma warning disable 0618
			return c_QQG(fileInfo.FullName, SeekOrigin.Begin, offset, asyncOp);
#pragma warning restore 0618
		}

		#endregion c_BRF

		#region c_CRF

		internal override Stream c_CRF(AbstractFileInfo fileInfo, long offset, AsyncOperation asyncOp) {
#pragma warning disable 0618
			return c_RQG(fileInfo.FullName, SeekOrigin.Begin, offset, asyncOp);
#pragma warning restore 0618
		}

		#endregion c_CRF

		#region FileSystemFeatures

		public override FileSystemFeatures FileSystemFeatures { get { return c_Z5F; } }

		#endregion FileSystemFeatures

		#region c_QGF

		internal override bool c_QGF {
			get { return false; }
			set { throw new FileSystemNotSupportedException("ChangeDirectoryBeforeListing"); }
		}

		#endregion c_QGF

		#region c_RHF

		internal override bool c_RHF {
			get { return false; }
			set { throw new FileSystemNotSupportedException("ChangeDirectoryBeforeFileOperation"); }
		}

		#endregion c_RHF

		#region c_T0B

		internal override FileSystem c_T0B() {

			// A new, unconnected client with the same settings and event handlers as this one.
			var sftp = new Sftp();

			// Copy FileSystem settings.
			c_HRF(sftp);

			// Copy Sftp settings.
			sftp.c_VQG = c_VQG;
			sftp.c_REG = c_REG;
			sftp.c_F0B = c_F0B;
			sftp.c_EKB = c_EKB;
			sftp.c_FKB = c_FKB;
			sftp.c_KWG = c_KWG;
			sftp.c_JWG = c_JWG;
			sftp.c_MWG = c_MWG;
			sftp.c_LWG = c_LWG;
			sftp.c_NWG = c_NWG;
			sftp.c_OWG = c_OWG;
			sftp.c_C6F = c_C6F;
			sftp.c_F6F = c_F6F;
			sftp.c_G6F = c_G6F;
			sftp.c_E6F = c_E6F;
			sftp.c_RWG = c_RWG;
			sftp.c_SWG = c_SWG;
			sftp.c_XWG = c_XWG;
			sftp.c_FTB = c_FTB;
			sftp.c_XAG = c_XAG;
			sftp.c_AHA = c_AHA;
			sftp.c_MHG = c_MHG;
			sftp.c_LHG = c_LHG;
			sftp.c_V2A = c_V2A;
			sftp.c_CUE = c_CUE;
			sftp.c_F3G = c_F3G;
			sftp.c_FTB = c_FTB;
			sftp.c_XAG = c_XAG;
			sftp.c_AHA = c_AHA;
			sftp.c_MHG = c_MHG;
			sftp.c_LHG = c_LHG;
			sftp.c_V2A = c_V2A;

			// Copy event handlers.
			sftp.bt = bt;
			sftp.bu = bu;
			sftp.br = br;
			sftp.bs = bs;
			sftp.bv = bv;
			sftp.cb = cb;
			sftp.bw = bw;

			return sftp;
		}

		#endregion c_T0B

		#region c_M7F

		internal long c_M7F(ProgressFileItem item, Stream source, AsyncOperation asyncOp) {

			// Note: Do not implement sub-path creation for any upload method! This causes unexpected exceptions and the
			// task manager is broken.

			var length = item.Length;
			var offset = item.DestinationOffset;
			// Without the resume-offset flag c_UWG, an upload starting at offset 0 or below adds
			// flag E to the open flags; a positive offset leaves it out so earlier data can be
			// kept.
			var openFlags = offset <= 0 && !c_UWG ? c_NX.E : 0;
			var savedTransferType = unchecked((FileTransferType) (-1));
			// Files that match the c_C6F condition are switched to Text mode for this upload only.
			// The previous mode is saved, and -1 marks that nothing was changed.
			if (c_C6F != null && SearchCondition.MatchesOneCondition(item.DestinationFileInfo, c_C6F)) { savedTransferType = c_F3G; c_F3G = FileTransferType.Text; }
			long transferred = 0;
			try {

			c_NW channel;
			var remotePath = default(string);
			lock (c_YDB) { c_LTG(); channel = c_L5F; remotePath = GetAbsolutePath(item.DestinationFileInfo.FullName); }

			// Send open file command requirements.
			openFlags |= c_NX.C;

			// Open file to append.
			var handle = default(c_KW);
			// Open the file without creating it when resuming at a positive offset without flag F,
			// or when c_SYG is c_OX.C. The call passes false, so a null handle falls through to
			// the create-style open below.
			if ((openFlags & c_NX.F) == 0 && offset > 0 || c_SYG == c_OX.C) {
				handle = channel.c_A0G(remotePath, openFlags, false, asyncOp);
			}

			// Request open file.
			if (handle == null) { 
				// Flag E is always added here, so the second open request cannot come back empty
				// in the same way as the first.
				openFlags |= c_NX.E;
				handle = channel.c_A0G(remotePath, openFlags, true, asyncOp); 
			}

			// The number of outstanding requests are limited to the value of the MaxWriteRequestCount property. If
			// affordable to the server, outstanding requests can be pipelined to improve performance. The server can
			// execute requests possibly out of order. However the results (success or failure) of 
			// pipelined requests are delivered to the client in a FIFO order.

			var maxRequests = 0;
			if (!c_PWG) { maxRequests = c_MWG; } else {
				maxRequests = 0;
				c_DSC(TraceEventType.Warning, c_CE.TaskExecution, "Request queuing disabled.");
			}
			var requests = new Queue();
			long pending = 0;
			long reported = 0;
			var now = 0;

			// Set buffer size.
			var bufferSize = c_LWG;	// Final buffer size.
			if (c_QWG) { bufferSize = 4096; }

			// Raise ProgressChanged event.
			var progress = new FileSystemProgressEventArgs(asyncOp, TransferState.UploadInitialized, 0, 0, item);
			FileSystemProgressEventArgs.c_WDF(progress);
			var lastTick = Environment.TickCount;

			try {

			// Read data and at the same time send write requests.
			var buffer = new byte[bufferSize + 1];
			var pendingCr = false;	// A carriage return was held back from the previous block.
			while (!item.c_VQF()) {

				// Calculate block size.
				var blockSize = bufferSize;
				// A speed limit between 1 and 1023 caps each block at limit × 256 bytes. For
				// example, a MaxUploadSpeed of 8 gives blocks of at most 2048 bytes. A value of
				// 1024 or more leaves the buffer size unchanged.
				if (c_LHG > 0 && c_LHG < 1024) { blockSize = Math.Min(blockSize, c_LHG * 256); }
				var count = blockSize;	// Actual read size.

				// Read.
				if (!pendingCr) {
					// With a known length, never read past its end. For example, length 10000 with
					// 8192 already sent leaves a read of 1808 bytes.
					if (item.c_OHF >= 0) { count = (int) Math.Min(length - transferred, count); }
					if (count > 0) { count = source.Read(buffer, 0, count); }
				} else {

					// Send the held back carriage return.
					pendingCr = false;
					if (length >= 0) { count = (int) Math.Min(length - transferred, count); }
					// Byte 13 is the carriage return held back from the end of the previous block.
					// It is placed first, and at most count - 1 new bytes are read after it.
					buffer[0] = 13;
					if (count > 1) { count = 1 + source.Read(buffer, 1, count - 1);  }

					// If no data read, send write request and exit.
					if (count <= 1) {

						// Write.
						var requestId = channel.c_Q1G(handle, offset, buffer, 0, 1, asyncOp);
						requests.Enqueue(requestId);
						transferred++; offset++; pending++; count = 0;
					}
				}

				// If all data is read, wait for outstanding requests and exit.
				if (count == 0) {
					if (transferred > reported)  {

						// Raise ProgressChanged event.
						progress = new FileSystemProgressEventArgs(asyncOp, TransferState.UploadInitialized, transferred, pending,
							item);
						FileSystemProgressEventArgs.c_WDF(progress);
					}
					break;
				}

				// Since the CRLF sequences read must be sent as single LF on ZOS systems, we need to check if CR is the
				// last character in the data read. If so, we hold it back and see in the next read whether it is
				// followed by LF.
				if (c_F3G == FileTransferType.Text && c_XAG == RemoteServerOs.ZOpenSystemsProfile) {

					// Replacing CRLF with LF *inside* the block.
					for (var index = 1; index < count; index++) {
						if (buffer[index] == 10 && buffer[index - 1] == 13) {
							Array.Copy(buffer, index, buffer, index - 1, count - index);
							count--;
						}
					}

					// Holding back CR *at the end* of the block.
					if (buffer[count - 1] == 13) {
						pendingCr = true; count--;
						if (count == 0) { continue; }
					}
				}

				// Write.
				var writeId = channel.c_Q1G(handle, offset, buffer, 0, count, asyncOp);
				requests.Enqueue(writeId);

				// If outstanding requests queue is full, wait for a write request and discard response.
				if (requests.Count > maxRequests) {
					writeId = (uint) requests.Dequeue();
					channel.c_R1G(writeId, asyncOp);
				}

				// Update conters.
				transferred += count;
				offset += count;

				// Raise ProgressChanged event.
				if (base.ProgressInterval == 0 || (now = Environment.TickCount) - lastTick >= base.ProgressInterval) {
					progress = new FileSystemProgressEventArgs(asyncOp, TransferState.UploadInitialized, transferred, 
						pending + count, item);
					FileSystemProgressEventArgs.c_WDF(progress);
					lastTick = now;
					pending = 0;
					reported = transferred;
				} else {
					pending += count;
				}
			}

			} finally {

				// Discard outstanding requests.
				while (requests.Count > 0) {
					var requestId = (uint) requests.Dequeue();
					channel.c_R1G(requestId, asyncOp);
				}

				// Close file.
				channel.c_ZUB(handle, true, asyncOp);
			}

			} catch (SocketException exc) { throw c_TYG(exc, asyncOp); }
			catch (SecureShellException exc) { throw c_TYG(exc, asyncOp); }
			catch (Exception exc) { c_NOE(exc); throw; }
			finally { if (savedTransferType != (FileTransferType) (-1)) { c_F3G = savedTransferType; } }
			return transferred;
		}

		#endregion c_M7F

		#region c_J7F

		internal long c_J7F(
			bool isDownload, ProgressFileItem item, Stream destination, AsyncOperation asyncOp
			) {

			var length = item.c_OHF;
			var offset = item.SourceOffset;
			var remotePath = item.SourceFileInfo.FullName;

			long transferred = 0;

			var lastTick = Environment.TickCount;

			try {

			// Open data channel and get file system info.
			c_NW channel;
			lock (c_YDB) { c_LTG(); channel = c_L5F; remotePath = GetAbsolutePath(remotePath); }

			// We download data as pipelined requests 
			var maxRequests = 0;
			if (!c_PWG) { maxRequests = c_NWG; } else {
				maxRequests = 0;
				c_DSC(TraceEventType.Warning, c_CE.TaskExecution, "Request queuing disabled.");
			}

			var convertLineEndings = c_F3G == FileTransferType.Text && c_XAG == RemoteServerOs.ZOpenSystemsProfile;
			c_MW writer = new c_MW(destination, convertLineEndings);

			var requests = new Queue();
			var openFlags = c_NX.B;
			if (c_XWG) { openFlags |= c_NX.G; }
			var handle = channel.c_A0G(remotePath, openFlags, true, asyncOp);

			// Raise ProgressChanged event.
			var progress = new FileSystemProgressEventArgs(asyncOp, isDownload ? TransferState.DownloadInitialized : 
				TransferState.UploadInitialized, 0, 0, item);
			FileSystemProgressEventArgs.c_WDF(progress);

			var pending = 0L;
			var reported = 0L;
			var now = 0;
			try {

			// Send read requests initially.
			var startOffset = offset;
			while (!item.c_VQF()) {

				// Calculate block size.
				var blockSize = c_OWG;
				if (c_MHG > 0 && c_MHG < 1024) { blockSize = Math.Min(blockSize, c_MHG * 256); }
				
				// Calculate actual read size.
				int count;
				if (length >= 0) {
					// Never request past startOffset + length. When that limit is reached, count
					// becomes 0 and no new request is sent; the loop only drains the queue.
					count = (int) Math.Min(startOffset + length - offset, blockSize);
				} else {
					count = blockSize;
				}

				// Send the next read request...
				var queued = requests.Count;
				if (count > 0) {
					var request = new c_LW(writer, offset, count);
					channel.c_K1G(handle, offset, count, request, asyncOp);
					requests.Enqueue(request);
					queued++; offset += count;
					// Keep issuing read requests without waiting until maxRequests are
					// outstanding. Only then is the oldest reply awaited.
					if (queued < maxRequests) { continue; }
				}
				
				// ... and wait for the oldest response.
				var response = default(c_LW);
				if (queued > 0) {
					response = (c_LW) requests.Dequeue();
					count = channel.c_L1G(response.c_N0G, asyncOp);	// Get response (blocks until response arrives).
				} else { response = null; count = 0; }
				
				// No more data to read...
				if (count == 0) {

					if (transferred > reported) {

						// Raise ProgressChanged event.
						progress = new FileSystemProgressEventArgs(asyncOp, isDownload ? TransferState.DownloadInitialized : 
							TransferState.UploadInitialized, transferred, pending,
							item);
						FileSystemProgressEventArgs.c_WDF(progress);
					}
					break;	// ... quit!
				}

				// Update data transferred.
				transferred += count;

				// Handle exceptions.
				if (response.c_J2B != null) { throw response.c_J2B; }

				// Raise ProgressChanged event.
				if (base.ProgressInterval == 0 || (now = Environment.TickCount) - lastTick >= base.ProgressInterval) {
					progress = new FileSystemProgressEventArgs(asyncOp, isDownload ? TransferState.DownloadInitialized : 
						TransferState.UploadInitialized, transferred, pending + count, item);
					FileSystemProgressEventArgs.c_WDF(progress);
					lastTick = now;
					pending = 0;
					reported = transferred;
				} else {
					pending += count;
				}

				// If read request has incomplete response...
				if (response.c_K9A != count) {

					// Discard outstanging requests
					maxRequests = 0;

					// Update read offset.
					offset = response.c_L0G + count;

					// Discard remaining responses.
					while (requests.Count > 0) {
						response = (c_LW) requests.Dequeue();
						channel.c_L1G(response.c_N0G, asyncOp);	// Get response.
						if (response.c_J2B != null) { throw response.c_J2B; }
					}
					// Clearing c_K0G on the writer after the drain affects how later replies are
					// written. It is only set to false after a short reply.
					writer.c_K0G = false;
				}
			}
			} finally {

				// Discard outstanding read requests and their responses...
				while (requests.Count > 0) {
					c_DSC(TraceEventType.Warning, c_CE.TaskExecution,
						"Waiting for {0} outstanding read requests to arrive.", requests.Count);
					var response = (c_LW) requests.Dequeue();
					channel.c_L1G(response.c_N0G, asyncOp);	// Get response (waits for response to arrive!)
				}

				// Close remote data channel...
				channel.c_ZUB(handle, true, asyncOp);
			}

			} catch (SocketException exc) { throw c_TYG(exc, asyncOp); }
			catch (SecureShellException exc) { throw c_TYG(exc, asyncOp); }
			catch (Exception exc) { c_NOE(exc); throw; }
			return transferred; // Return number of bytes transferred.
		}

		#endregion c_J7F

		#region c_JRF

		internal override string c_JRF(
			FileChecksumType checksumType, string path, long offset, long length, AsyncOperation asyncOp
			) {
			throw new FileSystemNotSupportedException("GetFileChecksum", "You can use the SecureShellChannel " +
				"class to execute a custom command to get the checksum. i.e 'md5-sum myfile'.");
		}

		#endregion c_JRF

		#endregion FileSystem

		#region General
		#region Proxy

		/// <summary>
		/// Gets or sets the proxy object to use proxy servers.
		/// </summary>
		/// <exception cref="T:System.ArgumentNullException">
		/// The value assigned is a null reference.
		/// </exception>
		public WebProxyEx Proxy {

			get { lock (c_YDB) { if (c_CUE == null) { c_CUE = new WebProxyEx(); } return c_CUE as WebProxyEx; } }
			set {

				// Verify arguments.
				if (value == null) { throw new ArgumentNullException("value"); }

				// Set proxy.
				lock (c_YDB) { c_CUE = value; }
			}
		}

		#region c_EWG

		/// <exclude />
		internal void c_EWG(c_YF proxy) { lock (c_YDB) { c_CUE = proxy; } }

		#endregion c_EWG

		#endregion Proxy
		#region Encoding

		/// <summary>
		/// Gets or sets the encoding for all path and file names.
		/// </summary>
		/// <exception cref="T:System.ArgumentNullException">
		/// The value assigned is a null reference.
		/// </exception>
		public Encoding Encoding {
			get { return c_FTB; }
			set {

				// Verify arguments.
				if (value == null) { throw new ArgumentNullException("value"); }

				// Check if encoding has changed.
				if (c_FTB == value) { return; }

				// Set encoding.
				c_FTB = value;
				// An encoding change is applied to the live channel and connection as well as to
				// future ones.
				var channel = c_L5F;
				if (channel != null) { channel.c_MTB = value; }
				var connection = c_KLE;
				if (connection != null) { connection.Encoding = value; }
			}
		}

		#endregion Encoding
		#region TransferType

		/// <summary>
		/// Gets or sets the type of the file being transferred: Text, Binary.
		/// </summary>
		/// <exception cref="T:System.ArgumentOutOfRangeException">
		/// The value assigned is neither <b>FileTransferType.Binary</b> nor <b>FileTransferType.Text</b>.
		/// </exception>
		public FileTransferType TransferType {
			get { return c_F3G; }
			set {

				// Verify argumets.
				switch (value) {
					case FileTransferType.Binary:
					case FileTransferType.Text: c_F3G = value; return;
					default: throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
				}
			}
		}

		#endregion TransferType
		#region ServerOs

		/// <summary>
		/// Gets or sets a value indicating the operating system of the remote server.
		/// </summary>
		/// <remarks>
		/// Note that this setting affects transfer done in <see cref="F:FileTransferType.Text"/> mode.
		/// </remarks>
		public RemoteServerOs ServerOs {
			get { return c_XAG; }
			set {
				switch (value) {
					case RemoteServerOs.CrossPlatformDotNet:
					case RemoteServerOs.Windows:
					case RemoteServerOs.ZOpenSystemsProfile: break;
					default: throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
				}
				c_XAG = value;
			}
		}

		#endregion ServerOs
		#region Security

		/// <summary>
		/// Gets or sets authentication options.
		/// </summary>
		public SecureShellConfig Security {
			get { return c_V2A; }
			set {

				// Verify arguments.
				if (value == null) { throw new ArgumentNullException("value"); }

				c_V2A = value;
			}
		}

		#endregion Security
		#region MaxDownloadSpeed

		/// <summary>
		/// Gets or sets the maximum kilobytes per second the component can download.
		/// </summary>
		/// <remarks>
		/// 0 means unlimited.
		/// </remarks>
		public int MaxDownloadSpeed {
			get { return c_MHG; }
			set {

				// Verify arguments.
				if (value < 0) { throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values."); }

				// Set speed.
				c_BW throttle;
				// The throttle is updated under the same lock as the field, so it never holds a
				// stale limit.
				lock (c_YDB) { c_MHG = value; throttle = c_UYG; if (throttle != null) { throttle.c_E9F = c_MHG; } }
			}
		}

		#endregion MaxDownloadSpeed
		#region MaxUploadSpeed

		/// <summary>
		/// Gets or sets the maximum kilobytes per second the component can upload.
		/// </summary>
		/// <remarks>
		/// 0 means unlimited.
		/// </remarks>
		public int MaxUploadSpeed {
			get { return c_LHG; }
			set {

				// Verify arguments.
				if (value < 0) { throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values."); }

				// Set speed.
				c_BW throttle;
				lock (c_YDB) { c_LHG = value; throttle = c_UYG; if (throttle != null) { throttle.c_G9F = c_LHG; } }
			}
		}

		#endregion MaxUploadSpeed
		#region Timeout

		/// <summary>
		/// Gets or sets a time-out value, in milliseconds, to wait for an expected reply from the remote server.
		/// </summary>
		/// <remarks>
		///     <para>
		///     The time-out applies to all underlying channel and protocol operations.
		///     </para>
		///     <para>
		///     A value of 0 or -1 means no time-out. Values below 1000 are raised to 1000.
		///     </para>
		/// </remarks>
		public int Timeout {
			get { if (c_AHA == int.MaxValue) { return -1; } return c_AHA; }
			set {

				// Verify arguments.
				if (value < -1) { throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values."); }
				// Values of 0 and -1 are stored as int.MaxValue, which the getter reports back as
				// -1. Values from 1 to 999 are raised to 1000; for example, 250 becomes 1000.
				if (value < 1) { value = int.MaxValue; } else if (value < 1000) { value = 1000; }

				// Set timeout.
				lock (c_YDB) {
					c_AHA = value;
					if (c_KLE != null) { c_KLE.Timeout = value; }
					if (c_L5F != null) { c_L5F.c_LTB = value; }
					if (c_LNB != null) { c_LNB.c_LTB = value; }
				}
			}
		}

		#endregion Timeout
		#endregion General

		#region Properties

		#region ProtocolVersion

		///<summary>
		///Gets the SFTP protocol version. The SFTP version the client and the server try to negotiate..
		///</summary>
		///<remarks>
		///Version 3 is the most widely deployed version and version currently specified in the IETF SSHv2 WG
		///documents. 
		///</remarks>
		/// <exception cref="T:ComponentPro.Net.SecureShellException">
		/// The client could not connect to the remote server because of : 
		/// <list type="bullet">
		/// <item> <description> Authentication failure.</description> </item>
		/// <item> <description> Timeout occurred.</description> </item>
		/// <item> <description> Server sends unexpected answers.</description> </item>
		/// <item> <description> An improper argument is attempted to be passed.</description> </item>
		/// <item> <description> The attempted operation is not permitted by the operating system
		/// because of an access violation.</description> </item>
		/// <item> <description> An operation that needed an resource not available occurred.</description> </item>
		/// </list>
		/// </exception>
        public int ProtocolVersion {
            get {
                lock (c_YDB) {
                    // Reading the protocol version requires c_LTG to succeed first, which may
                    // throw if the client is not ready.
                    c_LTG();
                    return c_L5F.c_WTD;
                }
            }
        }

		#endregion ProtocolVersion
		#region State

		/// <summary>
		/// Gets the current state of the file system.
		/// </summary>
		public RemoteFileSystemState State { get { return c_ZEA; } }

		#endregion State
		#region LocalEndPoint

		/// <summary>
		/// Gets the local endpoint.
		/// </summary>
		/// <exception cref="T:System.InvalidOperationException">
		/// The file system is not connected.
		/// </exception>
		public EndPoint LocalEndPoint {
			get {
				EndPoint endPoint;
				lock (c_YDB) {
					// The endpoint is read under the lock so the connection cannot be cleared
					// between the check and the read.
					if (c_KLE == null) { throw new InvalidOperationException("Not connected to the server."); }
					endPoint = c_KLE.c_NTB.c_TXB;
				}
				return endPoint;
			}
		}

		#endregion LocalEndPoint

		#endregion Properties

	}

	#endregion Sftp

}
