using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Resources;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Net;
using ComponentPro.Security;

namespace ComponentPro.Net
{
	/// <summary>  
	/// The Ftp component allows you to client-side access any FTP server.
	/// The Ftp component implements all important FTP features, including synchronous and asynchronous methods.
	/// </summary>
	public partial class Ftp : FileSystem, ITraceSource, IRemoteFileSystem, IFileSystem, IDisposable
	{
		/// <summary>    
		/// Occurs when an asynchronous UploadUniqueFileAsync operation completes.
		/// </summary>
		[BrowsableAttribute(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Occurs when an asynchronous UploadUniqueFileAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<string> UploadUniqueFileCompleted {
            // Lock-free subscribe: combine with the snapshot, then publish only if the field still
            // holds that snapshot. If another thread changed the field in between, CompareExchange
            // returns the newer value and the loop retries with it, so no concurrent subscription
            // is lost.
            add { ExtendedAsyncCompletedEventHandler<string> eventHandler = uploadUniqueFileCompleted, eventHandler2; do { eventHandler2 = eventHandler; eventHandler = (ExtendedAsyncCompletedEventHandler<string>) Delegate.Combine(eventHandler, value); eventHandler = System.Threading.Interlocked.CompareExchange(ref uploadUniqueFileCompleted, eventHandler, eventHandler2); } while (eventHandler != eventHandler2); }
            // Same retry loop as add, using Delegate.Remove. Removing a handler that was never
            // added leaves the list unchanged, and the loop ends on the first pass.
            remove { ExtendedAsyncCompletedEventHandler<string> eventHandler = uploadUniqueFileCompleted, eventHandler2; do { eventHandler2 = eventHandler; eventHandler = (ExtendedAsyncCompletedEventHandler<string>) Delegate.Remove(eventHandler, value); eventHandler = System.Threading.Interlocked.CompareExchange(ref uploadUniqueFileCompleted, eventHandler, eventHandler2); } while (eventHandler != eventHandler2); }
        }
        
		/// <summary>
		/// Called when the UploadUniqueFileAsync operation completes.
		/// </summary>
		/// <param name="sender">sender.</param>
		/// <param name="e">Arguments.</param>
        [BrowsableAttribute(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]        protected virtual void OnUploadUniqueFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
        {
            // Copy the field into a local first, so an unsubscribe on another thread between the
            // null check and the call cannot make the invocation throw on null.
            ExtendedAsyncCompletedEventHandler<string> handler = uploadUniqueFileCompleted;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

		/// <summary>
		/// Adds a file to the current directory on the server using the specified source stream and writes its base name. The operation is asynchronous.
		/// This overload does not block the calling thread. The UploadUniqueFileCompleted event is raised when
		/// the operation completes, after the component finishes transferring the data.
		/// </summary>
		/// <param name="sourceStream">The source stream.</param>
		/// <param name="userState">An optional application-defined parameter to be passed to the operation.</param>
		/// <returns>The path of the file created on the FTP server.</returns>
        public Task<string> UploadUniqueFileAsync(System.IO.Stream sourceStream, object userState = null)
        {
            // The stream overload routes completion through OnUploadUniqueFileCompleted, so
            // subclasses overriding that method see every completion before subscribers do.
            return UploadUniqueFileAsync(sourceStream, new ExtendedAsyncCompletedEventHandler<string>(OnUploadUniqueFileCompleted), userState);
        }

		/// <summary>
		/// Adds a file to the current directory on the server using the specified local path and writes its base name. The operation is asynchronous.
		/// This overload does not block the calling thread. The UploadUniqueFileCompleted event is raised when
		/// the operation completes, after the component finishes transferring the data.
		/// </summary>
		/// <param name="localPath">The local path.</param>
		/// <param name="userState">An optional application-defined parameter to be passed to the operation.</param>
		/// <returns>The path of the file created on the FTP server.</returns>
        public Task<string> UploadUniqueFileAsync(string localPath, object userState = null)
        {
            // Same as the stream overload, but the data comes from the local path.
            return UploadUniqueFileAsync(localPath, new ExtendedAsyncCompletedEventHandler<string>(OnUploadUniqueFileCompleted), userState);
        }

		/// <summary>    
		/// Occurs when an asynchronous ReadResponseAsync operation completes.
		/// </summary>
		[BrowsableAttribute(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Occurs when an asynchronous ReadResponseAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<FtpResponse> ReadResponseCompleted {
            // Same compare-exchange retry pattern as UploadUniqueFileCompleted, applied to the
            // response-completed list.
            add { ExtendedAsyncCompletedEventHandler<FtpResponse> eventHandler = readResponseCompleted, eventHandler2; do { eventHandler2 = eventHandler; eventHandler = (ExtendedAsyncCompletedEventHandler<FtpResponse>) Delegate.Combine(eventHandler, value); eventHandler = System.Threading.Interlocked.CompareExchange(ref readResponseCompleted, eventHandler, eventHandler2); } while (eventHandler != eventHandler2); }
            remove { ExtendedAsyncCompletedEventHandler<FtpResponse> eventHandler = readResponseCompleted, eventHandler2; do { eventHandler2 = eventHandler; eventHandler = (ExtendedAsyncCompletedEventHandler<FtpResponse>) Delegate.Remove(eventHandler, value); eventHandler = System.Threading.Interlocked.CompareExchange(ref readResponseCompleted, eventHandler, eventHandler2); } while (eventHandler != eventHandler2); }
        }
        
		/// <summary>
		/// Called when the ReadResponseAsync operation completes.
		/// </summary>
		/// <param name="sender">sender.</param>
		/// <param name="e">Arguments.</param>
        [BrowsableAttribute(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]        protected virtual void OnReadResponseCompleted(object sender, ExtendedAsyncCompletedEventArgs<FtpResponse> e)
        {
            // Snapshot the delegate so a concurrent removal cannot null the field between the
            // check and the call.
            ExtendedAsyncCompletedEventHandler<FtpResponse> handler = readResponseCompleted;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

		/// <summary>
		/// Reads the FTP response. The operation is asynchronous.
		/// This overload does not block the calling thread. The ReadResponseCompleted event is raised when
		/// the operation completes, after the component finishes transferring the data.
		/// </summary>
		/// <param name="userState">An optional application-defined object that identifies this
		///            asynchronous operation.</param>
		/// <returns>The response.</returns>
        public Task<FtpResponse> ReadResponseAsync(object userState = null)
        {
            // Completion goes through the virtual OnReadResponseCompleted, so an override can
            // intercept or suppress the event.
            return ReadResponseAsync(new ExtendedAsyncCompletedEventHandler<FtpResponse>(OnReadResponseCompleted), userState);
        }

		/// <summary>    
		/// Occurs when an asynchronous SendCommandAsync operation completes.
		/// </summary>
		[BrowsableAttribute(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Occurs when an asynchronous SendCommandAsync operation completes.")]
		public event AsyncCompletedEventHandler SendCommandCompleted {
            // Compare-exchange retry loop; a subscription that races with another add or remove is
            // retried, not dropped.
            add { AsyncCompletedEventHandler eventHandler = sendCommandCompleted, eventHandler2; do { eventHandler2 = eventHandler; eventHandler = (AsyncCompletedEventHandler) Delegate.Combine(eventHandler, value); eventHandler = System.Threading.Interlocked.CompareExchange(ref sendCommandCompleted, eventHandler, eventHandler2); } while (eventHandler != eventHandler2); }
            remove { AsyncCompletedEventHandler eventHandler = sendCommandCompleted, eventHandler2; do { eventHandler2 = eventHandler; eventHandler = (AsyncCompletedEventHandler) Delegate.Remove(eventHandler, value); eventHandler = System.Threading.Interlocked.CompareExchange(ref sendCommandCompleted, eventHandler, eventHandler2); } while (eventHandler != eventHandler2); }
        }
        
		/// <summary>
		/// Called when the SendCommandAsync operation completes.
		/// </summary>
		/// <param name="sender">sender.</param>
		/// <param name="e">Arguments.</param>
        [BrowsableAttribute(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]        protected virtual void OnSendCommandCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Local copy guards against the list becoming null after the check.
            AsyncCompletedEventHandler handler = sendCommandCompleted;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

		/// <summary>
		/// Sends the specified FTP command to the server. The operation is asynchronous.
		/// This overload does not block the calling thread. The SendCommandCompleted event is raised when
		/// the operation completes, after the component finishes transferring the data.
		/// </summary>
		/// <param name="command">The FTP command to send.</param>
		/// <param name="userState">An optional application-defined object that identifies this
		///            asynchronous operation.</param>
        public Task SendCommandAsync(string command, object userState = null)
        {
            // Binds completion to OnSendCommandCompleted; the returned Task carries no result,
            // only success, failure or cancellation.
            return SendCommandAsync(command, new AsyncCompletedEventHandler(OnSendCommandCompleted), userState);
        }

		/// <summary>    
		/// Occurs when an asynchronous ReinitializeAsync operation completes.
		/// </summary>
		[BrowsableAttribute(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Occurs when an asynchronous ReinitializeAsync operation completes.")]
		public event AsyncCompletedEventHandler ReinitializeCompleted {
            // Same lock-free add and remove pattern as the other completion events.
            add { AsyncCompletedEventHandler eventHandler = reinitializeCompleted, eventHandler2; do { eventHandler2 = eventHandler; eventHandler = (AsyncCompletedEventHandler) Delegate.Combine(eventHandler, value); eventHandler = System.Threading.Interlocked.CompareExchange(ref reinitializeCompleted, eventHandler, eventHandler2); } while (eventHandler != eventHandler2); }
            remove { AsyncCompletedEventHandler eventHandler = reinitializeCompleted, eventHandler2; do { eventHandler2 = eventHandler; eventHandler = (AsyncCompletedEventHandler) Delegate.Remove(eventHandler, value); eventHandler = System.Threading.Interlocked.CompareExchange(ref reinitializeCompleted, eventHandler, eventHandler2); } while (eventHandler != eventHandler2); }
        }
        
		/// <summary>
		/// Called when the ReinitializeAsync operation completes.
		/// </summary>
		/// <param name="sender">sender.</param>
		/// <param name="e">Arguments.</param>
        [BrowsableAttribute(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]        protected virtual void OnReinitializeCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Snapshot before invoking, for the same race reason as the other raisers.
            AsyncCompletedEventHandler handler = reinitializeCompleted;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

		/// <summary>
		/// Reinitializes the FTP session. The operation is asynchronous.
		/// This overload does not block the calling thread. The ReinitializeCompleted event is raised when
		/// the operation completes, after the component finishes transferring the data.
		/// </summary>
		/// <param name="userState">An optional application-defined object that identifies this
		///            asynchronous operation.</param>
        public Task ReinitializeAsync(object userState = null)
        {
            // Completion is reported through the virtual OnReinitializeCompleted.
            return ReinitializeAsync(new AsyncCompletedEventHandler(OnReinitializeCompleted), userState);
        }

		/// <summary>    
		/// Occurs when an asynchronous SiteAsync operation completes.
		/// </summary>
		[BrowsableAttribute(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Occurs when an asynchronous SiteAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<string> SiteCompleted {
            // Same compare-exchange retry pattern; the string payload carries the server's
            // response text.
            add { ExtendedAsyncCompletedEventHandler<string> eventHandler = siteCompleted, eventHandler2; do { eventHandler2 = eventHandler; eventHandler = (ExtendedAsyncCompletedEventHandler<string>) Delegate.Combine(eventHandler, value); eventHandler = System.Threading.Interlocked.CompareExchange(ref siteCompleted, eventHandler, eventHandler2); } while (eventHandler != eventHandler2); }
            remove { ExtendedAsyncCompletedEventHandler<string> eventHandler = siteCompleted, eventHandler2; do { eventHandler2 = eventHandler; eventHandler = (ExtendedAsyncCompletedEventHandler<string>) Delegate.Remove(eventHandler, value); eventHandler = System.Threading.Interlocked.CompareExchange(ref siteCompleted, eventHandler, eventHandler2); } while (eventHandler != eventHandler2); }
        }
        
		/// <summary>
		/// Called when the SiteAsync operation completes.
		/// </summary>
		/// <param name="sender">sender.</param>
		/// <param name="e">Arguments.</param>
        [BrowsableAttribute(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]        protected virtual void OnSiteCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
        {
            // Local snapshot avoids a null call if the last handler is removed concurrently.
            ExtendedAsyncCompletedEventHandler<string> handler = siteCompleted;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

		/// <summary>
		/// Executes the specified FTP command in the context of a remote FTP server. The operation is asynchronous.
		/// This overload does not block the calling thread. The SiteCompleted event is raised when
		/// the operation completes, after the component finishes transferring the data.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <param name="userState">An optional application-defined object that identifies this
		///            asynchronous operation.</param>
		/// <returns>The FTP response text.</returns>
        public Task<string> SiteAsync(string command, object userState = null)
        {
            // Routes completion through OnSiteCompleted so overrides see the response text first.
            return SiteAsync(command, new ExtendedAsyncCompletedEventHandler<string>(OnSiteCompleted), userState);
        }

		/// <summary>    
		/// Occurs when an asynchronous RemoteCopyAsync operation completes.
		/// </summary>
		[BrowsableAttribute(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Occurs when an asynchronous RemoteCopyAsync operation completes.")]
		public event AsyncCompletedEventHandler RemoteCopyCompleted {
            // Lock-free subscription list for remote copy completion, same retry rule as above.
            add { AsyncCompletedEventHandler eventHandler = remoteCopyCompleted, eventHandler2; do { eventHandler2 = eventHandler; eventHandler = (AsyncCompletedEventHandler) Delegate.Combine(eventHandler, value); eventHandler = System.Threading.Interlocked.CompareExchange(ref remoteCopyCompleted, eventHandler, eventHandler2); } while (eventHandler != eventHandler2); }
            remove { AsyncCompletedEventHandler eventHandler = remoteCopyCompleted, eventHandler2; do { eventHandler2 = eventHandler; eventHandler = (AsyncCompletedEventHandler) Delegate.Remove(eventHandler, value); eventHandler = System.Threading.Interlocked.CompareExchange(ref remoteCopyCompleted, eventHandler, eventHandler2); } while (eventHandler != eventHandler2); }
        }
        
		/// <summary>
		/// Called when the RemoteCopyAsync operation completes.
		/// </summary>
		/// <param name="sender">sender.</param>
		/// <param name="e">Arguments.</param>
        [BrowsableAttribute(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]        protected virtual void OnRemoteCopyCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Snapshot so concurrent unsubscription cannot null the field mid-raise.
            AsyncCompletedEventHandler handler = remoteCopyCompleted;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        
		/// <summary>
		/// Copies files from one FTP server to another FTP server. The operation is asynchronous.
		/// This overload does not block the calling thread. The RemoteCopyCompleted event is raised when
		/// the operation completes, after the component finishes transferring the data.
		/// </summary>
		/// <param name="destinationFtpServer">The destination FTP server.</param>
		/// <param name="sourcePath">The source path.</param>
		/// <param name="destinationPath">The destination path.</param>
		/// <param name="userState">An optional application-defined object that identifies this
		///            asynchronous operation.</param>
        public Task RemoteCopyAsync(Ftp destinationFtpServer, string sourcePath, string destinationPath, object userState = null)
        {
            // The destination is another Ftp instance. Completion is raised on this instance, the
            // source side, through OnRemoteCopyCompleted.
            return RemoteCopyAsync(destinationFtpServer, sourcePath, destinationPath, new AsyncCompletedEventHandler(OnRemoteCopyCompleted), userState);
        }

		/// <summary>    
		/// Occurs when an FTP response to the previously send FTP command is received.
		/// </summary>
		public event EventHandler<CommandResponseEventArgs> CommandResponse {
            // Compare-exchange retry loop, so handlers added from several threads are all kept.
            add { EventHandler<CommandResponseEventArgs> eventHandler = commandResponse, eventHandler2; do { eventHandler2 = eventHandler; eventHandler = (EventHandler<CommandResponseEventArgs>) Delegate.Combine(eventHandler, value); eventHandler = System.Threading.Interlocked.CompareExchange(ref commandResponse, eventHandler, eventHandler2); } while (eventHandler != eventHandler2); }
            remove { EventHandler<CommandResponseEventArgs> eventHandler = commandResponse, eventHandler2; do { eventHandler2 = eventHandler; eventHandler = (EventHandler<CommandResponseEventArgs>) Delegate.Remove(eventHandler, value); eventHandler = System.Threading.Interlocked.CompareExchange(ref commandResponse, eventHandler, eventHandler2); } while (eventHandler != eventHandler2); }
        }
        
		/// <summary>    
		/// Occurs when the state changes between connecting and
		/// disconnected.
		/// </summary>
		public event EventHandler<RemoteFileSystemStateChangedEventArgs> StateChanged {
            // Same lock-free pattern for state change notifications.
            add { EventHandler<RemoteFileSystemStateChangedEventArgs> eventHandler = stateChanged, eventHandler2; do { eventHandler2 = eventHandler; eventHandler = (EventHandler<RemoteFileSystemStateChangedEventArgs>) Delegate.Combine(eventHandler, value); eventHandler = System.Threading.Interlocked.CompareExchange(ref stateChanged, eventHandler, eventHandler2); } while (eventHandler != eventHandler2); }
            remove { EventHandler<RemoteFileSystemStateChangedEventArgs> eventHandler = stateChanged, eventHandler2; do { eventHandler2 = eventHandler; eventHandler = (EventHandler<RemoteFileSystemStateChangedEventArgs>) Delegate.Remove(eventHandler, value); eventHandler = System.Threading.Interlocked.CompareExchange(ref stateChanged, eventHandler, eventHandler2); } while (eventHandler != eventHandler2); }
        }
        
		/// <summary>    
		/// Occurs when each item are received when the ListDirectory* is called.
		/// </summary>
		public event EventHandler<FtpListItemReceivedEventArgs> ListItemReceived {
            // This accessor uses the field's own += and -= instead of the explicit
            // compare-exchange loop written out for the other events.
            add { listItemReceived += value; }
            remove { listItemReceived -= value; }
        }

        /// <summary>    
		/// Occurs when the server's certificate is received.
		/// </summary>
		public event EventHandler<CertificateReceivedEventArgs> CertificateReceived {
            // Compare-exchange retry loop for certificate-received subscribers.
            add { EventHandler<CertificateReceivedEventArgs> eventHandler = certificateReceived, eventHandler2; do { eventHandler2 = eventHandler; eventHandler = (EventHandler<CertificateReceivedEventArgs>) Delegate.Combine(eventHandler, value); eventHandler = System.Threading.Interlocked.CompareExchange(ref certificateReceived, eventHandler, eventHandler2); } while (eventHandler != eventHandler2); }
            remove { EventHandler<CertificateReceivedEventArgs> eventHandler = certificateReceived, eventHandler2; do { eventHandler2 = eventHandler; eventHandler = (EventHandler<CertificateReceivedEventArgs>) Delegate.Remove(eventHandler, value); eventHandler = System.Threading.Interlocked.CompareExchange(ref certificateReceived, eventHandler, eventHandler2); } while (eventHandler != eventHandler2); }
        }
        
		/// <summary>    
		/// Occurs when the certificate required event.
		/// </summary>
		public event EventHandler<CertificateRequiredEventArgs> CertificateRequired {
            // Compare-exchange retry loop for certificate-required subscribers.
            add { EventHandler<CertificateRequiredEventArgs> eventHandler = certificateRequired, eventHandler2; do { eventHandler2 = eventHandler; eventHandler = (EventHandler<CertificateRequiredEventArgs>) Delegate.Combine(eventHandler, value); eventHandler = System.Threading.Interlocked.CompareExchange(ref certificateRequired, eventHandler, eventHandler2); } while (eventHandler != eventHandler2); }
            remove { EventHandler<CertificateRequiredEventArgs> eventHandler = certificateRequired, eventHandler2; do { eventHandler2 = eventHandler; eventHandler = (EventHandler<CertificateRequiredEventArgs>) Delegate.Remove(eventHandler, value); eventHandler = System.Threading.Interlocked.CompareExchange(ref certificateRequired, eventHandler, eventHandler2); } while (eventHandler != eventHandler2); }
        }
        
		/// <summary>    
		/// Occurs when the list progress.
		/// </summary>
		public event EventHandler<RemoteFileSystemListProgressEventArgs> ListProgress {
            // Compare-exchange retry loop for list progress subscribers.
            add { EventHandler<RemoteFileSystemListProgressEventArgs> eventHandler = listProgress, eventHandler2; do { eventHandler2 = eventHandler; eventHandler = (EventHandler<RemoteFileSystemListProgressEventArgs>) Delegate.Combine(eventHandler, value); eventHandler = System.Threading.Interlocked.CompareExchange(ref listProgress, eventHandler, eventHandler2); } while (eventHandler != eventHandler2); }
            remove { EventHandler<RemoteFileSystemListProgressEventArgs> eventHandler = listProgress, eventHandler2; do { eventHandler2 = eventHandler; eventHandler = (EventHandler<RemoteFileSystemListProgressEventArgs>) Delegate.Remove(eventHandler, value); eventHandler = System.Threading.Interlocked.CompareExchange(ref listProgress, eventHandler, eventHandler2); } while (eventHandler != eventHandler2); }
        }

        #region Connect/authenticate

        /// <summary>
        /// Explicit interface implementation, so the parameters are reachable only through an
        /// IRemoteFileSystem reference. The stored array itself is returned, not a copy.
        /// </summary>
        object[] IRemoteFileSystem.GetConnectionParameters()
        {
            return connectionParameters;
        }

        /// <summary>
        /// Returns the stored authentication array itself, as with the connection parameters;
        /// callers see later changes to it.
        /// </summary>
        object[] IRemoteFileSystem.GetAuthenticationParameters()
        {
            return authenticationParameters;
        }
        #endregion

        #region Items and Attributes
        protected internal override GetItemInfoParts GetItemInfoPartsBeforeTransferring(FileSystem anotherFileSystem, bool copy)
        {
            // For protocol versions v1 and v4 no item information is collected before a transfer.
            // Returning 0 is the empty GetItemInfoParts value, which skips the pre-transfer
            // lookup.
            if (protocolVersion == Network.ProtocolVersion.v1 || protocolVersion == Network.ProtocolVersion.v4)
                return 0;

            // Every other protocol version uses the base class's choice of which parts to fetch.
            return base.GetItemInfoPartsBeforeTransferring(anotherFileSystem, copy);
        }
        #endregion

        #region Paths
        [BrowsableAttribute(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override char[] DirectorySeparators
        {
            get
            {
                // The shared default separators are returned.
                return FileSystemPath.DefaultDirectorySeparators;
            }
        }

        [BrowsableAttribute(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override char[] InvalidPathChars
        {
            get
            {
                // The shared file path invalid-character set is returned.
                return FileSystemPath.InvalidFilePathChars;
            }
        }
        #endregion

        #region Streams
        [BrowsableAttribute(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected internal override CanGetStreamResult CanGetStreamForWriting
        {
            get
            {
                // Writing always needs a new stream instance, so the base class must call
                // GetStreamForWriting for each transfer instead of reusing one.
                return CanGetStreamResult.NewInstanceRequired;
            }
        }

        [BrowsableAttribute(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected internal override CanGetStreamResult CanGetStreamForReading
        {
            get
            {
                // Reading likewise always needs a fresh stream from GetStreamForReading.
                return CanGetStreamResult.NewInstanceRequired;
            }
        }
        #endregion


        #region Factory

        [BrowsableAttribute(false), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public override FileInfoBase CreateFileInfo(string path, string originalPath, bool isFile)
        {
            // Relative paths are resolved against the cached current directory; no server round
            // trip is made here. For example, "a.txt" with current directory "/pub" combines to
            // "/pub/a.txt".
            string fullPath = IsPathRooted(path) ? path : CombinePath(currentDirectory, path);
            // Normalization runs only when PathNormalization is on; otherwise the combined path is
            // kept exactly as built.
            if (PathNormalization)
                fullPath = base.NormalizePath(fullPath, true, OptionValue.Enabled, OptionValue.No);
            
            // No server lookup is done. Size -1 and DateTime.MinValue mark the length and times as
            // unknown, and isFile alone decides between File and Folder.
            return new FtpFileInfo(this, fullPath, originalPath, -1L, isFile ? FtpFileType.File : FtpFileType.Folder, DateTime.MinValue, DateTime.MinValue);
        }
        protected internal override FileInfoBase CreateFileInfoSync(string path, GetItemInfoParts infoParts, AsyncOperation asyncOp)
        {
            // Query the server first; a null result means the item was not found.
            FtpFileInfo item = (FtpFileInfo) GetItemInfoSync(path, infoParts, asyncOp);
            if (item == null)
            {
                // The item doesn't exist; create an item for the path anyway.

                string fullPath = path;
                // Only relative paths need the server's current directory. Fetching it can fail,
                // for example when the current directory is invalid.
                if (!IsPathRooted(path))
                {
                    // If the current directory is invalid, file info with an invalid path cannot be created.
                    try
                    {
                        // Unlike CreateFileInfo, this asks the server for the current directory
                        // instead of using the cached value.
                        fullPath = CombinePath(GetCurrentDirectorySync(asyncOp), path);
                    }
                    catch
                    {
                        // If the directory lookup fails, the original path is dropped and fullPath
                        // stays the relative input.
                        path = null;
                    }
                }
                else
                {
                    // A rooted path already is the full path, so no separate original path is
                    // kept.
                    path = null;
                }

                // The placeholder is always typed as a file with unknown size (-1) and times,
                // since nothing on the server confirms what it is.
                item = new FtpFileInfo(this, fullPath, path, -1L, FtpFileType.File, DateTime.MinValue, DateTime.MinValue);
            }

            // Never null: either the server's item or the placeholder.
            return item;
        }

        protected internal override FileInfoCollection CreateItemCollection()
        {
            // The collection is typed to FtpFileInfo, matching the info objects this class
            // creates.
            return new FileInfoCollection<FtpFileInfo>();
        }

        protected internal override Stream GetStreamForWriting(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            // The stream is opened from the item's original path, mapped by UpdateProtocol, and
            // positioned at offset bytes from the start, so resumed uploads continue at that
            // offset.
            return OpenUploadStreamSync(UpdateProtocol(file.OriginalPath), SeekOrigin.Begin, offset, asyncOp);
        }

        protected internal override Stream GetStreamForReading(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            // Download counterpart: starts reading at offset bytes from the beginning of the
            // remote file.
            return OpenDownloadStreamSync(UpdateProtocol(file.OriginalPath), SeekOrigin.Begin, offset, asyncOp);
        }
        #endregion

        #region Features
        [BrowsableAttribute(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override FileSystemFeatures FileSystemFeatures
        {
            get
            {
                // The stored feature set is returned.
                return fileSystemFeatures;
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets whether to change the current directory before the directory listing operations. If this property is false, the component lists
        /// items on the specified path without modifying the current directory. If you enable this property, the FTP server must support the CWD command
        /// in order to fully use the component.
        /// </summary>
        public bool ChangeDirectoryBeforeListing
        {
            get
            {
                // When true, listing first changes into the target directory, which requires
                // server support for CWD.
                return this.changeDirectoryBeforeListing;
            }
            set
            {
                // Takes effect on the next listing; copied to clones by Clone.
                this.changeDirectoryBeforeListing = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to change the current directory before file operations such as Creation, Deletion and Moving. If this property is false, the component performs file operations
        /// without modifying the current directory. If you enable this property, the FTP server must support the CWD command
        /// in order to fully use the component.
        /// </summary>
        public bool ChangeDirectoryBeforeFileOperation
        {
            get
            {
                // When true, create, delete and move first change directory, which needs CWD
                // support on the server.
                return this.changeDirectoryBeforeFileOperation;
            }
            set
            {
                // Takes effect on the next file operation; copied to clones by Clone.
                this.changeDirectoryBeforeFileOperation = value;
            }
        }

        #region Others
        protected internal override FileSystem Clone()
        {
            // The clone starts as a new, separate Ftp instance; the base class copies its own
            // members first, then the FTP-specific fields follow.
            Ftp clone = new Ftp();
            CopyMembersToAnotherSystem(clone);

            // Parameter arrays and settings are assigned by reference, so the clone shares the
            // same array instances as this object.
            clone.authenticationParameters = authenticationParameters;
            clone.sessionSetting1 = sessionSetting1;
            clone.sessionSetting2 = sessionSetting2;
            clone.sessionSetting3 = sessionSetting3;
            clone.connectionParameters = connectionParameters;
            clone.changeDirectoryBeforeListing = changeDirectoryBeforeListing;
            clone.changeDirectoryBeforeFileOperation = changeDirectoryBeforeFileOperation;
            clone.sessionSetting4 = sessionSetting4;
            clone.sessionSetting5 = sessionSetting5;
            clone.sessionSetting6 = sessionSetting6;
            clone.sessionSetting7 = sessionSetting7;
            clone.sessionSetting8 = sessionSetting8;
            clone.sessionSetting9 = sessionSetting9;
            clone.sessionSetting10 = sessionSetting10;
            clone.sessionSetting11 = sessionSetting11;
            clone.sessionSetting12 = sessionSetting12;
            clone.sessionSetting13 = sessionSetting13;
            clone.sessionSetting14 = sessionSetting14;
            clone.sessionSetting15 = sessionSetting15;
            clone.sessionSetting16 = sessionSetting16;
            clone.sessionSetting17 = sessionSetting17;
            clone.sessionSetting18 = sessionSetting18;
            clone.sessionSetting19 = sessionSetting19;
            clone.sessionSetting20 = sessionSetting20;
            clone.sessionSetting21 = sessionSetting21;
            // Config is the one member cloned rather than shared, so changing the clone's
            // configuration does not affect this instance.
            clone.config = (FtpConfig) config.Clone();

            // Handler lists are copied as they stand now. Delegates are immutable, so later
            // subscriptions on either instance do not appear on the other.
            clone.stateChanged = stateChanged;
            clone.commandResponse = commandResponse;
            clone.listItemReceived = listItemReceived;
            clone.certificateReceived = certificateReceived;
            clone.certificateRequired = certificateRequired;
            clone.sessionSetting22 = sessionSetting22;

            return clone;
        }

        protected internal override void EnsureFileSystem(FileSystem fileSystem, object[] conn, object[] authn)
        {
            // Resolves the file system from the given connection and authentication parameters and
            // stores the result in ensuredFileSystem. The fileSystem argument is not used here.
            ensuredFileSystem = FileSystem.ExtractResource(this, conn, authn);
        }
        #endregion
    }

}
