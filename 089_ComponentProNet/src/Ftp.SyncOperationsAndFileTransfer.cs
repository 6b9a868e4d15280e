#region

using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using ComponentPro.Diagnostics;
using ComponentPro.IO;

#endregion

namespace ComponentPro.Net
{
    public partial class Ftp : FileSystem, IRemoteFileSystem, ITraceSource
    {
        #region Protected methods

        #region Common methods

        /// <summary>
        /// Retries the delete after each recoverable failure. After a reconnect it stops without
        /// retrying if the path is a parent of the current directory.
        /// </summary>
        protected internal override void DeleteDirectorySync(string path, ProgressFileItem item,
                                                             AsyncOperation asyncOp)
        {
            // A zero retry limit skips the loop, so any failure reaches the caller unchanged.
            if (ReconnectionMaxRetries == 0)
            {
                DeleteDirectorySyncWithoutReconnecting(path, item, asyncOp);
                return;
            }
            while (true)
            {
                try
                {
                    DeleteDirectorySyncWithoutReconnecting(path, item, asyncOp);
                    break;
                }
                catch (Exception exception)
                {
                    // Only failures that ReconnectingNeeded accepts are retried; anything else is
                    // rethrown with its original stack.
                    if (!ReconnectingNeeded(exception, asyncOp))
                        throw;
                    HandleReconnecting(exception, asyncOp);
                    // The loop ends without deleting again in this case; the check is made only
                    // after a successful reconnect.
                    if (IsParentDirectoryOfCurrentDirSync(path, asyncOp)) break;
                }
            }
        }

        /// <summary>
        /// Same retry pattern as the other wrappers: retry until success or until a failure is not
        /// judged recoverable. Retry limits are enforced inside HandleReconnecting, not in this
        /// loop.
        /// </summary>
        protected internal override FileInfoBase GetItemInfoSync(string path, GetItemInfoParts parts,
                                                                 AsyncOperation asyncOp)
        {
            // A zero limit skips the loop and returns or throws straight from the call.
            if (ReconnectionMaxRetries == 0) return GetItemInfoSyncWithoutReconnecting(path, parts, asyncOp);
            FileInfoBase info;
            while (true)
            {
                try
                {
                    info = GetItemInfoSyncWithoutReconnecting(path, parts, asyncOp);
                    break;
                }
                catch (Exception exception)
                {
                    if (!ReconnectingNeeded(exception, asyncOp))
                        throw;
                    HandleReconnecting(exception, asyncOp);
                }
            }
            return info;
        }

        protected internal override DateTime GetLastWriteTimeSync(string path, AsyncOperation asyncOp)
        {
            if (ReconnectionMaxRetries == 0) return GetLastWriteTimeSyncWithoutReconnecting(path, asyncOp);
            DateTime writeTime;
            while (true)
            {
                try
                {
                    writeTime = GetLastWriteTimeSyncWithoutReconnecting(path, asyncOp);
                    break;
                }
                catch (Exception exception)
                {
                    if (!ReconnectingNeeded(exception, asyncOp))
                        throw;
                    HandleReconnecting(exception, asyncOp);
                }
            }
            return writeTime;
        }

        protected internal override void SetLastWriteTimeSync(string path, DateTime time, AsyncOperation asyncOp)
        {
            if (ReconnectionMaxRetries == 0)
            {
                SetLastWriteTimeSyncWithoutReconnecting(path, time, asyncOp);
                return;
            }
            while (true)
            {
                try
                {
                    SetLastWriteTimeSyncWithoutReconnecting(path, time, asyncOp);
                    break;
                }
                catch (Exception exception)
                {
                    if (!ReconnectingNeeded(exception, asyncOp))
                        throw;
                    HandleReconnecting(exception, asyncOp);
                }
            }
        }

        protected internal override long GetFileLengthSync(string path, AsyncOperation asyncOp)
        {
            if (ReconnectionMaxRetries == 0) return GetFileLengthSyncWithoutReconnecting(path, asyncOp);
            long fileLength;
            while (true)
            {
                try
                {
                    fileLength = GetFileLengthSyncWithoutReconnecting(path, asyncOp);
                    break;
                }
                catch (Exception exception)
                {
                    if (!ReconnectingNeeded(exception, asyncOp))
                        throw;
                    HandleReconnecting(exception, asyncOp);
                }
            }
            return fileLength;
        }
        /// <summary>
        /// Listing is retried whole, so a partial result from a failed attempt is never returned.
        /// </summary>
        protected internal override FileInfoCollection ListDirectorySync(string path, string basePath,
                                                                         SearchCondition searchCondition,
                                                                         ListDirFlags flags, AsyncOperation asyncOp)
        {
            if (ReconnectionMaxRetries == 0)
                return ListDirectorySyncWithoutReconnecting(path, basePath, searchCondition, flags, asyncOp);
            FileInfoCollection infos;
            while (true)
            {
                try
                {
                    infos = ListDirectorySyncWithoutReconnecting(path, basePath, searchCondition, flags, asyncOp);
                    break;
                }
                catch (Exception exception)
                {
                    if (!ReconnectingNeeded(exception, asyncOp))
                        throw;
                    HandleReconnecting(exception, asyncOp);
                }
            }
            return infos;
        }

        /// <summary>
        /// The whole rename is retried after reconnecting, so a rename the server finished before
        /// the link dropped may be attempted a second time.
        /// </summary>
        protected internal override void RenameSync(string path, string newPath, ProgressFileItem item,
                                                    AsyncOperation asyncOp)
        {
            if (ReconnectionMaxRetries == 0)
            {
                RenameSyncWithoutReconnecting(path, newPath, item, asyncOp);
                return;
            }
            while (true)
            {
                try
                {
                    RenameSyncWithoutReconnecting(path, newPath, item, asyncOp);
                    break;
                }
                catch (Exception exception)
                {
                    if (!ReconnectingNeeded(exception, asyncOp))
                        throw;
                    HandleReconnecting(exception, asyncOp);
                }
            }
        }

        /// <summary>
        /// Download with reconnect: after each recoverable failure the progress item is re-based on
        /// how many bytes the destination actually holds, so the next attempt continues from there
        /// rather than from the start.
        /// </summary>
        protected internal override long TransferDataFromFileToStreamSync(bool forComparison,
                                                                          ProgressFileItem currentProgressFileItem,
                                                                          Stream outputStream, AsyncOperation asyncOp)
        {
            if (ReconnectionMaxRetries == 0)
                return TransferDataFromFileToStreamSyncWithoutReconnecting
                    (forComparison, currentProgressFileItem, outputStream, asyncOp);
            // length is the number of bytes the destination gained past the old DestinationOffset;
            // reconnectedFileLength is the destination length measured after reconnecting.
            long length, reconnectedFileLength, result;
            while (true)
            {
                try
                {
                    result = TransferDataFromFileToStreamSyncWithoutReconnecting
                        (forComparison, currentProgressFileItem, outputStream, asyncOp);
                    break;
                }
                catch (Exception exception)
                {
                    if (!ReconnectingNeeded(exception, asyncOp))
                        throw;
                    HandleReconnecting(exception, asyncOp);
                    // Flush pending output before measuring the destination, so buffered bytes
                    // count in its length; a flush error is ignored because the destination is
                    // measured anyway.
                    if (outputStream != null)
                        try
                        {
                            outputStream.Flush();
                        }
                        catch
                        {
                            ; // Ignore this error
                        }

                    // After retrying download, a file length property is updated based on a new transfer stream.
                    //
                    try
                    {
                        // The length is read through the destination's own file system (for a
                        // download, usually the disk), so this call is not the remote
                        // reconnect-wrapped path.
                        reconnectedFileLength = currentProgressFileItem.DestinationFileInfo.FileSystem.GetFileLengthSync(
                            currentProgressFileItem.DestinationFileInfo.FullName, asyncOp);
                    }
                    catch // Reconnection didn't retrieve expecting file length
                    {
                        // When the destination cannot be measured, the bytes counted for this item
                        // are taken back out of the totals and the attempt repeats with the
                        // offsets unchanged.
                        currentProgressFileItem.TransferStatistics.TotalBytesTransferred -=
                            currentProgressFileItem.BytesTransferred; // Subtract current progress file item progress
                        currentProgressFileItem.BytesTransferred = 0;
                        continue;
                    }
                    // Example: DestinationOffset 1000, destination now 4000 bytes, so length 3000;
                    // both offsets move to 4000 and the source resumes at the matching byte.
                    length = reconnectedFileLength -
                             currentProgressFileItem.DestinationOffset; // new source length to be transferred.
                    currentProgressFileItem.DestinationOffset += length;
                    currentProgressFileItem.SourceOffset += length;
                    // BytesTransferred already held this attempt's partial count, so only the
                    // difference is added. With length 3000 and BytesTransferred 2500, the total
                    // rises by 500 and ends up counting 3000 for this span.
                    currentProgressFileItem.TransferStatistics.TotalBytesTransferred +=
                        (length - currentProgressFileItem.BytesTransferred);
                    // Cleared so the next attempt counts from the new offsets and no bytes are
                    // counted twice.
                    currentProgressFileItem.BytesTransferred = 0; // These bytes are added to above line.
                }
            }
            return result;
        }

        /// <summary>
        /// Upload with reconnect: the server file length after reconnecting decides where the
        /// source stream and both offsets resume.
        /// </summary>
        protected internal override long TransferDataFromStreamToFileSync(ProgressFileItem currentProgressFileItem,
                                                                          Stream sourceStream, AsyncOperation asyncOp)
        {
            if (ReconnectionMaxRetries == 0)
                return TransferDataFromStreamToFileSyncWithoutReconnecting
                    (currentProgressFileItem, sourceStream, asyncOp);
            long sourcePos, length, reconnectedFileLength, result;
            while (true)
            {
                // The position is saved before each attempt so a failed attempt can rewind or skip
                // ahead from a known point; -1 marks a stream that cannot seek, whose position is
                // then never touched.
                if (sourceStream != null && sourceStream.CanSeek) // Save original source stream position
                    sourcePos = sourceStream.Position;
                else
                    sourcePos = -1;
                try
                {
                    result = TransferDataFromStreamToFileSyncWithoutReconnecting
                        (currentProgressFileItem, sourceStream, asyncOp);
                    break;
                }
                catch (Exception exception)
                {
                    if (!ReconnectingNeeded(exception, asyncOp))
                        throw;
                    HandleReconnecting(exception, asyncOp);

                    // After retrying upload, a file length property is updated based on a new transfer stream.
                    //
                    try
                    {
                        // This call skips the reconnect wrapper so a second failure here goes to
                        // the catch below instead of starting a nested retry loop.
                        reconnectedFileLength =
                            GetFileLengthSyncWithoutReconnecting(currentProgressFileItem.DestinationFileInfo.FullName,
                                                                 asyncOp);
                    }
                    catch // Reconnection didn't retrieve expecting file length
                    {
                        // When the remote length is unknown, the stream rewinds to where this
                        // attempt began and the item's counted bytes are removed, so the attempt
                        // repeats as if it never ran.
                        if (sourcePos != -1) sourceStream.Position = sourcePos;
                        currentProgressFileItem.TransferStatistics.TotalBytesTransferred -=
                            currentProgressFileItem.BytesTransferred; // Subtract current progress file item progress
                        currentProgressFileItem.BytesTransferred = 0;
                        continue;
                    }
                    // Example: DestinationOffset 0 and the server file now 6000 bytes gives length
                    // 6000, so a seekable source moves to its saved position plus 6000 before
                    // retrying.
                    length = reconnectedFileLength - currentProgressFileItem.DestinationOffset; // source length
                    if (sourcePos != -1) sourceStream.Position = sourcePos + length;
                    currentProgressFileItem.DestinationOffset += length;
                    currentProgressFileItem.SourceOffset += length;
                    // Only the uncounted part of what the server accepted is added to the totals;
                    // the item's own counter is then reset for the next attempt.
                    currentProgressFileItem.TransferStatistics.TotalBytesTransferred +=
                        (length - currentProgressFileItem.BytesTransferred);
                    currentProgressFileItem.BytesTransferred = 0; // These bytes are added to above line.
                }
            }
            return result;
        }

        /// <summary>
        /// The current directory is read again after reconnecting, so the returned value reflects
        /// the new session.
        /// </summary>
        protected internal override string GetCurrentDirectorySync(AsyncOperation asyncOp)
        {
            if (ReconnectionMaxRetries == 0) return GetCurrentDirectorySyncWithoutReconnecting(asyncOp);
            string directory;
            while (true)
            {
                try
                {
                    directory = GetCurrentDirectorySyncWithoutReconnecting(asyncOp);
                    break;
                }
                catch (Exception exception)
                {
                    if (!ReconnectingNeeded(exception, asyncOp))
                        throw;
                    HandleReconnecting(exception, asyncOp);
                }
            }
            return directory;
        }

        private void ChangeDirectorySync(string path, AsyncOperation asyncOp)
        {
            if (ReconnectionMaxRetries == 0)
            {
                ChangeDirectorySyncWithoutReconnecting(path, asyncOp);
                return;
            }
            while (true)
            {
                try
                {
                    ChangeDirectorySyncWithoutReconnecting(path, asyncOp);
                    break;
                }
                catch (Exception exception)
                {
                    if (!ReconnectingNeeded(exception, asyncOp))
                        throw;
                    HandleReconnecting(exception, asyncOp);
                }
            }
        }

        private void SendPathCommandSync(string command, string path, AsyncOperation asyncOp)
        {
            if (ReconnectionMaxRetries == 0)
            {
                SendPathCommandSyncWithoutReconnecting(command, path, asyncOp);
                return;
            }
            while (true)
            {
                try
                {
                    SendPathCommandSyncWithoutReconnecting(command, path, asyncOp);
                    break;
                }
                catch (Exception exception)
                {
                    if (!ReconnectingNeeded(exception, asyncOp))
                        throw;
                    HandleReconnecting(exception, asyncOp);
                }
            }
        }

        private string[] GetListingItemsSync(string path, FtpListingType listingType,
                                             SearchCondition searchCondition, AsyncOperation asyncOp)
        {
            if (ReconnectionMaxRetries == 0)
                return GetListingItemsSyncWithoutReconnecting(path, listingType, searchCondition, asyncOp);
            string[] items;
            while (true)
            {
                try
                {
                    items = GetListingItemsSyncWithoutReconnecting(path, listingType, searchCondition, asyncOp);
                    break;
                }
                catch (Exception exception)
                {
                    if (!ReconnectingNeeded(exception, asyncOp))
                        throw;
                    HandleReconnecting(exception, asyncOp);
                }
            }
            return items;
        }

        /// <summary>
        /// The checksum request is repeated with the same offset and length after each reconnect.
        /// </summary>
        protected internal override Checksum GetFileChecksumSync(FileChecksumType type, string path, long offset,
                                                                 long length, AsyncOperation asyncOp)
        {
            if (ReconnectionMaxRetries == 0)
                return GetFileChecksumSyncWithoutReconnecting(type, path, offset, length, asyncOp);
            Checksum checksum;
            while (true)
            {
                try
                {
                    checksum = GetFileChecksumSyncWithoutReconnecting(type, path, offset, length, asyncOp);
                    break;
                }
                catch (Exception exception)
                {
                    if (!ReconnectingNeeded(exception, asyncOp))
                        throw;
                    HandleReconnecting(exception, asyncOp);
                }
            }
            return checksum;
        }

        /// <summary>
        /// Raw command with reconnect; a command with side effects may reach the server more than
        /// once if the failure came after the server acted on it.
        /// </summary>
        private FtpResponse SendCommandSync(string command, AsyncOperation asyncOp)
        {
            if (ReconnectionMaxRetries == 0) return SendCommandSyncWithoutReconnecting(command, asyncOp);
            FtpResponse response;
            while (true)
            {
                try
                {
                    response = SendCommandSyncWithoutReconnecting(command, asyncOp);
                    break;
                }
                catch (Exception exception)
                {
                    if (!ReconnectingNeeded(exception, asyncOp))
                        throw;
                    HandleReconnecting(exception, asyncOp);
                }
            }
            return response;
        }

        #endregion
        #endregion        

        #region Synchronous methods

        #region Synchronous Resuming methods

        /// <summary>
        /// Uploads from an opened input stream to the specified remote path starting from the length of current remote file length.
        /// The offset on the remote file is equal to the length of the remote file, if any.
        /// The length to transfer from the input stream is the length of the input stream - offset. The offset
        /// on the input stream is also equal to the length of the remote file, if any.
        /// </summary>
        /// <param name="sourceStream">Uploaded stream. The stream's position is the offset to upload.</param>
        /// <param name="remotePath">A file path on remote file system to upload to.</param>
        public long ResumeUploadFile(Stream sourceStream, string remotePath)
        {
            // Checked here because the resume helper is given the stream directly, with no upload
            // argument validation in between.
            if (sourceStream == null)
                throw new ArgumentNullException("sourceStream");
            return ResumeCopyFromStreamToFileSync(sourceStream, this, remotePath, null);
        }

        /// <summary>
        /// Resumes uploading from the local path to the specified remote path starting from the length of current remote file length.
        /// The offset on the remote file is equal to the length of the remote file, if any.
        /// The length to transfer from the disk file is the length of the disk file - offset. The offset
        /// on the disk file is also equal to the length of the remote file, if any.
        /// </summary>
        /// <param name="localPath">The disk file path to upload the contents of.</param>
        /// <param name="remotePath">A file path on remote file system to upload to.</param>
        public long ResumeUploadFile(string localPath, string remotePath)
        {
            // Only the remote path is checked here; the local path is left to the copy call.
            ValidatePath(remotePath, "remotePath");
            // CopyFileToFileSync needs an out argument for the remote length; this overload
            // discards it.
            var zero = 0L;
            return CopyFileToFileSync(new DiskFileSystem(), null, localPath, this, remotePath, out zero, null);
        }

        /// <summary>
        /// Resumes downloading to the local path starting from the length of the disk file. Discards the remote length.
        /// The offset on the disk file is equal to the length of the disk file, if any.
        /// The length to transfer from the remote file is the length of the remote file - offset. The offset
        /// on the remote file is also equal to the length of the disk file, if any.
        /// </summary>
        /// <param name="remotePath">A file path on remote file system to download the contents of.</param>
        /// <param name="localPath">The local path to download to.</param>
        public long ResumeDownloadFile(string remotePath, string localPath)
        {
            // The remote length is not returned by this overload.
            long devNull;
            return ResumeDownloadFile(remotePath, localPath, out devNull);
        }

        /// <summary>
        /// Resumes downloading from the remote path to the specified disk file path starting from the length of the disk file.
        /// Outputs the remote length in the specified 3rd argument.
        /// The offset on the disk file is equal to the length of the disk file, if any.
        /// The length to transfer from the remote file is the length of the remote file - offset. The offset
        /// on the remote file is also equal to the length of the disk file, if any.
        /// </summary>
        /// <param name="remotePath">A file path on remote file system to download the contents of.</param>
        /// <param name="localPath">The local path to download to.</param>
        /// <param name="remoteSize"></param>
        public long ResumeDownloadFile(string remotePath, string localPath, out long remoteSize)
        {
            return CopyFileToFileSync(this, null, remotePath, new DiskFileSystem(), localPath, out remoteSize, null);
        }
        #endregion

        #region Synchronous UploadFile and DownloadFile methods

        /// <summary>
        /// Copies an input stream contents to the specified remote file path overwriting any existing contents.
        /// Resumes transfer is supported, and after reconnecting, wrong bytes aren't transferred.
        /// Supports synchronization timeout, speed limit and retrying number of times to transfer, while protocol and network settings are preserved.
        /// </summary>
        /// <param name="sourceStream">Stream to upload its contents.</param>
        /// <param name="remotePath">Remote file path to save the uploaded contents with.</param>
        public long UploadFile(Stream sourceStream, string remotePath)
        {
            // Offset 0 and length -1 copy the whole stream from the start; the -1 means "to the
            // end", not a real byte count.
            return UploadFileSync(remotePath, sourceStream, 0, -1);
        }

        /// <summary>
        /// Copies the disk file contents to the specified remote file path overwriting any existing contents.
        /// Resume transfer is supported, and after reconnecting, wrong bytes aren't transferred.
        /// Supports synchronization timeout, speed limit and retrying number of times to transfer, while protocol and network settings are preserved.
        /// </summary>
        /// <param name="localPath">File to upload its contents.</param>
        /// <param name="remotePath">Remote file path to save the uploaded contents with.</param>
        public long UploadFile(string localPath, string remotePath)
        {
            // Local and remote offsets 0 and length -1 upload the whole file from its first byte.
            return UploadFileSync(remotePath, localPath, 0, 0, -1);
        }

        /// <summary>
        /// Uploads the contents of the input stream to the remote path.
        /// </summary>
        /// <param name="sourceStream">Stream to upload its contents.</param>
        /// <param name="remotePath">Remote file path to save the uploaded contents with.</param>
        /// <param name="remoteOffset">Remote offset pointer of the output stream.</param>
        /// <param name="length">Source length to copy.</param>
        public long UploadFile(Stream sourceStream, string remotePath, long remoteOffset, long length)
        {
            return UploadFileSync(remotePath, sourceStream, remoteOffset, length);
        }

        /// <summary>
        /// Uploads the contents of the input stream to the remote path.
        /// </summary>
        /// <param name="sourceStream">Stream to upload its contents.</param>
        /// <param name="remotePath">Remote file path to save the uploaded contents with.</param>
        /// <param name="remoteOffset">Remote offset pointer of the output stream.</param>
        public long UploadFile(Stream sourceStream, string remotePath, long remoteOffset)
        {
            return UploadFileSync(remotePath, sourceStream, remoteOffset, -1);
        }

        /// <summary>
        /// Copies the disk file contents to the specified remote file path overwriting any existing contents.
        /// Resumes transfer is supported, and after reconnecting, wrong bytes aren't transferred.
        /// Supports synchronization timeout, speed limit and retrying number of times to transfer, while protocol and network settings are preserved.
        /// </summary>
        /// <param name="localPath">File to upload its contents.</param>
        /// <param name="remotePath">Remote file path to save the uploaded contents with.</param>
        /// <param name="localOffset">Local position offset of the source stream.</param>
        /// <param name="remoteOffset">Remote offset pointer of the output stream.</param>
        /// <param name="length">Source length to copy.</param>
        public long UploadFile(string localPath, string remotePath, long localOffset, long remoteOffset,
                               long length)
        {
            return UploadFileSync(remotePath, localPath, remoteOffset, localOffset, length);
        }

        /// <summary>
        /// Copies the disk file contents to the specified remote file path overwriting any existing contents.
        /// Resumes transfer is supported, and after reconnecting, wrong bytes aren't transferred.
        /// Supports synchronization timeout, speed limit and retrying number of times to transfer, while protocol and network settings are preserved.
        /// </summary>
        /// <param name="localPath">File to upload its contents.</param>
        /// <param name="remotePath">Remote file path to save the uploaded contents with.</param>
        /// <param name="localOffset">Local position offset of the source stream.</param>
        /// <param name="remoteOffset">Remote offset pointer of the output stream.</param>
        public long UploadFile(string localPath, string remotePath, long localOffset, long remoteOffset)
        {
            return UploadFileSync(remotePath, localPath, remoteOffset, localOffset, -1);
        }

        /// <summary>
        /// Copies the contents of the remote file to the specified disk file path overwriting any existing contents.
        /// Resumes transfer is supported, and after reconnecting, wrong bytes aren't transferred.
        /// Supports synchronization timeout, speed limit and retrying number of times to transfer, while protocol and network settings are preserved.
        /// </summary>
        /// <param name="remotePath">File to read its contents on the current directory.</param>
        /// <param name="localPath">Local file path to save the read contents with.</param>
        public long DownloadFile(string remotePath, string localPath)
        {
            return DownloadFileSync(remotePath, localPath, 0, 0, -1);
        }

        /// <summary>
        /// Downloads the contents of the remote file to the disk file.
        /// </summary>
        /// <param name="localPath">Local file path to download its contents with.</param>
        /// <param name="remotePath">Remote file path to read its contents from.</param>
        /// <param name="remoteOffset">Remote position offset of the source stream.</param>
        /// <param name="localOffset">Local offset pointer of the output stream.</param>
        public long DownloadFile(string remotePath, string localPath, long remoteOffset,
                                 long localOffset)
        {
            return DownloadFileSync(remotePath, localPath, remoteOffset, localOffset, -1);
        }

        /// <summary>
        /// Downloads the contents of the remote file to the disk file.
        /// </summary>
        /// <param name="localPath">Local file path to download its contents with.</param>
        /// <param name="remotePath">Remote file path to read its contents from.</param>
        /// <param name="remoteOffset">Remote position offset of the source stream.</param>
        /// <param name="localOffset">Local offset pointer of the output stream.</param>
        /// <param name="length">Source length to copy.</param>
        public long DownloadFile(string remotePath, string localPath, long remoteOffset,
                                 long localOffset, long length)
        {
            return DownloadFileSync(remotePath, localPath, remoteOffset, localOffset, length);
        }

        /// <summary>
        /// Copies the contents of the remote file to the output stream.
        /// </summary>
        /// <param name="outputStream">Stream to save its contents.</param>
        /// <param name="remotePath">Remote file path to read its contents from.</param>
        /// <param name="remoteOffset">Remote position offset of the source stream.</param>
        public long DownloadFile(string remotePath, Stream outputStream, long remoteOffset)
        {
            return DownloadFileSync(remotePath, outputStream, remoteOffset, -1);
        }

        /// <summary>
        /// Copies the contents of the remote file to the output stream.
        /// </summary>
        /// <param name="outputStream">Stream to save its contents.</param>
        /// <param name="remotePath">Remote file path to read its contents from.</param>
        /// <param name="remoteOffset">Remote position offset of the source stream.</param>
        /// <param name="length">Source length to copy.</param>
        public long DownloadFile(string remotePath, Stream outputStream, long remoteOffset,
                                 long length)
        {
            return DownloadFileSync(remotePath, outputStream, remoteOffset, length);
        }

        /// <summary>
        /// Copies the contents of the remote file to the output stream.
        /// </summary>
        /// <param name="outputStream">Stream to save its contents.</param>
        /// <param name="remotePath">Remote file path to read its contents from.</param>
        public long DownloadFile(string remotePath, Stream outputStream)
        {
            return DownloadFileSync(remotePath, outputStream, 0, -1);
        }
        #endregion

        #endregion

        #region Asynchronous methods

        #region Asynchronous ResumeUploadFile methods

        /// <summary>
        /// Occurs when asynchronous ResumeUploadFile operation completes.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event ExtendedAsyncCompletedEventHandler<long> ResumeUploadFileCompleted
        {
            // Lock-free add: the handler list is swapped with CompareExchange and the step repeats
            // if another thread changed it in between, so concurrent subscriptions are never lost.
            add
            {
                ExtendedAsyncCompletedEventHandler<long> handler = _ResumeUploadFileCompleted;
                ExtendedAsyncCompletedEventHandler<long> assumedHandler;
                do
                {
                    assumedHandler = handler;
                    var newHandler =
                        (ExtendedAsyncCompletedEventHandler<long>) Delegate.Combine(assumedHandler, value);
                    handler = Interlocked.CompareExchange(ref _ResumeUploadFileCompleted, newHandler, assumedHandler);
                } while (handler != assumedHandler);
            }
            // Lock-free remove using the same compare-and-retry loop as add.
            remove
            {
                ExtendedAsyncCompletedEventHandler<long> handler = _ResumeUploadFileCompleted;
                ExtendedAsyncCompletedEventHandler<long> assumedHandler;
                do
                {
                    assumedHandler = handler;
                    var newHandler =
                        (ExtendedAsyncCompletedEventHandler<long>) Delegate.Remove(assumedHandler, value);
                    handler = Interlocked.CompareExchange(ref _ResumeUploadFileCompleted, newHandler, assumedHandler);
                } while (handler != assumedHandler);
            }
        }

        /// <summary>
        /// Raises the ResumeUploadFileCompleted event.
        /// </summary>
        /// <param name="sender">Source of the event (this ftp client).</param>
        /// <param name="e">Event data.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected virtual void OnResumeUploadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            // The handler is copied to a local first so that an unsubscribe on another thread
            // between the null check and the call cannot cause a null call.
            ExtendedAsyncCompletedEventHandler<long> handler = _ResumeUploadFileCompleted;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Resumes uploading the contents of the input stream to the specified remote file path overwriting any existing contents.
        /// Resumes transfer is supported, and after reconnecting, wrong bytes aren't transferred.
        /// Supports synchronization timeout, speed limit and retrying number of times to transfer, while protocol and network settings are preserved.
        /// </summary>
        /// <param name="remotePath">File to write uploaded contents to.</param>
        /// <param name="sourceStream">Stream to upload its contents.</param>
        /// <param name="userToken">A user state object that is passed to the caller thread in the completion callback.</param>
        public System.Threading.Tasks.Task<long> ResumeUploadFileAsync(Stream sourceStream, string remotePath,
                                                                       object userToken = null)
        {
            // Without a callback, completion is reported through the ResumeUploadFileCompleted
            // event.
            return ResumeUploadFileAsync(sourceStream, remotePath, OnResumeUploadFileCompleted, userToken);
        }

        /// <summary>
        /// Resumes uploading the disk file contents to the specified remote file path overwriting any existing contents.
        /// Resume transfer is supported, and after reconnecting, wrong bytes aren't transferred.
        /// Supports synchronization timeout, speed limit and retrying number of times to transfer, while protocol and network settings are preserved.
        /// </summary>
        /// <param name="remotePath">File to write uploaded contents to.</param>
        /// <param name="localPath">The disk path to take its contents from.</param>
        /// <param name="userToken">A user state object that is passed to the caller thread in the completion callback.</param>
        public System.Threading.Tasks.Task<long> ResumeUploadFileAsync(string localPath, string remotePath,
                                                                       object userToken = null)
        {
            return ResumeUploadFileAsync(localPath, remotePath, OnResumeUploadFileCompleted, userToken);
        }
        #endregion

        #region Asynchronous ResumeDownloadFile methods

        /// <summary>
        /// Occurs when asynchronous ResumeDownloadFile operation completes.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event ExtendedAsyncCompletedEventHandler<long> ResumeDownloadFileCompleted
        {
            add
            {
                ExtendedAsyncCompletedEventHandler<long> handler = _ResumeDownloadFileCompleted;
                ExtendedAsyncCompletedEventHandler<long> assumedHandler;
                do
                {
                    assumedHandler = handler;
                    var newHandler =
                        (ExtendedAsyncCompletedEventHandler<long>) Delegate.Combine(assumedHandler, value);
                    handler = Interlocked.CompareExchange(ref _ResumeDownloadFileCompleted, newHandler, assumedHandler);
                } while (handler != assumedHandler);
            }
            remove
            {
                ExtendedAsyncCompletedEventHandler<long> handler = _ResumeDownloadFileCompleted;
                ExtendedAsyncCompletedEventHandler<long> assumedHandler;
                do
                {
                    assumedHandler = handler;
                    var newHandler =
                        (ExtendedAsyncCompletedEventHandler<long>) Delegate.Remove(assumedHandler, value);
                    handler = Interlocked.CompareExchange(ref _ResumeDownloadFileCompleted, newHandler, assumedHandler);
                } while (handler != assumedHandler);
            }
        }

        /// <summary>
        /// Raises the ResumeDownloadFileCompleted event.
        /// </summary>
        /// <param name="sender">Source of the event (this ftp client).</param>
        /// <param name="e">Event data.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected virtual void OnResumeDownloadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            ExtendedAsyncCompletedEventHandler<long> handler = _ResumeDownloadFileCompleted;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Resumes downloading the remote file to the specified disk file path overwriting any existing contents.
        /// Resumes transfer is supported, and after reconnecting, wrong bytes aren't transferred.
        /// Supports synchronization timeout, speed limit and retrying number of times to transfer, while protocol and network settings are preserved.
        /// </summary>
        /// <param name="localPath">File to write downloaded contents to.</param>
        /// <param name="remotePath">File to download its contents from.</param> 
        /// <param name="userToken">A user state object that is passed to the caller thread in the completion callback.</param>
        public System.Threading.Tasks.Task<long> ResumeDownloadFileAsync(string localPath, string remotePath,
                                                                         object userToken = null)
        {
            // Arguments go in local, remote order here, the reverse of the synchronous
            // ResumeDownloadFile.
            return ResumeDownloadFileAsync(remotePath, localPath, OnResumeDownloadFileCompleted, userToken);
        }
        #endregion

        #region Asynchronous UploadFile and DownloadFile methods

        #region Private upload and download helpers

        /// <summary>
        /// Local-path upload rules: remoteOffset must not be negative, and localOffset and length
        /// are checked together by ArgumentHelper, which accepts the -1 length that the overloads
        /// pass.
        /// </summary>
        private void ValidateUploadArguments(string remotePath, string localPath, long remoteOffset,
                                             long localOffset, long length)
        {
            ValidatePath(remotePath, "remotePath");
            FileSystemPath.ValidateLocalPath(localPath, "localPath");
            if (remoteOffset < 0)
                throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset,
                                                      "Argument is out of range of valid values.");
            // remoteOffset is checked on its own because it is not paired with a length.
            ArgumentHelper.ValidateOffsetAndLength(localOffset, "localOffset", length, "length");
        }

        private long UploadFileSync(string remotePath, string localPath, long remoteOffset, long localOffset,
                                    long length)
        {
            ValidateUploadArguments(remotePath, localPath, remoteOffset, localOffset, length);
            // The disk file system drives the copy and this client is the destination, so reading
            // and writing pass through the base copy with its reconnect-aware overrides.
            return new DiskFileSystem().CopyToSync(null, localPath, localOffset, this, null, remotePath, remoteOffset,
                                                   length, null);
        }

        /// <summary>
        /// With a stream source there is no local offset, so remoteOffset is paired with length
        /// instead.
        /// </summary>
        private void ValidateUploadArguments(string remotePath, Stream sourceStream, long remoteOffset,
                                             long length)
        {
            ValidatePath(remotePath, "remotePath");
            if (sourceStream == null)
                throw new ArgumentNullException("sourceStream");
            ArgumentHelper.ValidateOffsetAndLength(remoteOffset, "remoteOffset", length, "length");
        }

        private long UploadFileSync(string remotePath, Stream sourceStream, long remoteOffset, long length)
        {
            ValidateUploadArguments(remotePath, sourceStream, remoteOffset, length);
            // Source offset 0: the stream is read from its current position, and remoteOffset
            // selects where writing starts on the server.
            return CopyFromStreamToFileSync(sourceStream, 0, this, null, remotePath, remoteOffset, length, null);
        }

        /// <summary>
        /// Local path is checked before the remote one, the reverse of the upload order, so which
        /// argument error is reported first depends on this order.
        /// </summary>
        private void ValidateDownloadArguments(string remotePath, string localPath, long remoteOffset,
                                               long localOffset, long length)
        {
            FileSystemPath.ValidateLocalPath(localPath, "localPath");
            ValidatePath(remotePath, "remotePath");
            if (remoteOffset < 0)
                throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset,
                                                      "Argument is out of range of valid values.");
            ArgumentHelper.ValidateOffsetAndLength(localOffset, "localOffset", length, "length");
        }

        private long DownloadFileSync(string remotePath, string localPath, long remoteOffset, long localOffset,
                                      long length)
        {
            ValidateDownloadArguments(remotePath, localPath, remoteOffset, localOffset, length);
            // This client is the source and a new disk file system the destination;
            // base.CopyToSync runs the copy, which comes back through the reconnect-aware
            // overrides above.
            return base.CopyToSync(null, remotePath, remoteOffset, new DiskFileSystem(), null, localPath, localOffset,
                                   length, null);
        }

        private void ValidateDownloadArguments(string remotePath, Stream outputStream, long remoteOffset,
                                               long length)
        {
            ValidatePath(remotePath, "remotePath");
            if (outputStream == null) throw new ArgumentNullException("outputStream");
            ArgumentHelper.ValidateOffsetAndLength(remoteOffset, "remoteOffset", length, "length");
        }

        private long DownloadFileSync(string remotePath, Stream outputStream, long remoteOffset, long length)
        {
            ValidateDownloadArguments(remotePath, outputStream, remoteOffset, length);
            // The stream copy passes only the remote offset; output goes to the stream's current
            // position.
            return base.CopyToSync(null, remotePath, outputStream, remoteOffset, length, null);
        }

        #endregion

        #region Asynchronous UploadFile methods

        /// <summary>
        /// Occurs when asynchronous UploadFile operation completes.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event ExtendedAsyncCompletedEventHandler<long> UploadFileCompleted
        {
            add
            {
                ExtendedAsyncCompletedEventHandler<long> handler = _UploadFileCompleted;
                ExtendedAsyncCompletedEventHandler<long> assumedHandler;
                do
                {
                    assumedHandler = handler;
                    var newHandler =
                        (ExtendedAsyncCompletedEventHandler<long>) Delegate.Combine(assumedHandler, value);
                    handler = Interlocked.CompareExchange(ref _UploadFileCompleted, newHandler, assumedHandler);
                } while (handler != assumedHandler);
            }
            remove
            {
                ExtendedAsyncCompletedEventHandler<long> handler = _UploadFileCompleted;
                ExtendedAsyncCompletedEventHandler<long> assumedHandler;
                do
                {
                    assumedHandler = handler;
                    var newHandler =
                        (ExtendedAsyncCompletedEventHandler<long>) Delegate.Remove(assumedHandler, value);
                    handler = Interlocked.CompareExchange(ref _UploadFileCompleted, newHandler, assumedHandler);
                } while (handler != assumedHandler);
            }
        }

        /// <summary>
        /// Raises the UploadFileCompleted event.
        /// </summary>
        /// <param name="sender">Source of the event (this ftp client).</param>
        /// <param name="e">Event data.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected virtual void OnUploadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            ExtendedAsyncCompletedEventHandler<long> handler = _UploadFileCompleted;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Uploads the contents of the input stream to the specified remote file path overwriting any existing contents.
        /// </summary>
        /// <param name="remotePath">File to write uploaded contents to.</param>
        /// <param name="sourceStream">Stream to upload its contents.</param>
        /// <param name="callback">An asynchronous operation completed event delegate to be executed upon completing the async operation.</param>
        /// <param name="userState">A user state object that is passed to the caller thread in the completion callback.</param>
        public System.Threading.Tasks.Task<long> UploadFileAsync(Stream sourceStream, string remotePath,
                                                                 ExtendedAsyncCompletedEventHandler<long> callback,
                                                                 object userState = null)
        {
            // Stream upload from its current position to the end, remote offset 0.
            return UploadFileAsyncCore(remotePath, sourceStream, 0, -1, callback, userState);
        }

        /// <summary>
        /// Uploads the contents of the input stream to the specified remote file path overwriting any existing contents.
        /// </summary>
        /// <param name="remotePath">File to write uploaded contents to.</param>
        /// <param name="sourceStream">Stream to upload its contents.</param>
        /// <param name="userState">A user state object that is passed to the caller thread in the completion callback.</param>
        public System.Threading.Tasks.Task<long> UploadFileAsync(Stream sourceStream, string remotePath,
                                                                 object userState = null)
        {
            // Passes OnUploadFileCompleted as the callback, so subscribers to UploadFileCompleted
            // are notified when no callback is given.
            return UploadFileAsync(sourceStream, remotePath, OnUploadFileCompleted, userState);
        }

        /// <summary>
        /// Uploads the disk file contents to the specified remote file path overwriting any existing contents.
        /// Resume transfer is supported, and after reconnecting, wrong bytes aren't transferred.
        /// Supports synchronization timeout, speed limit and retrying number of times to transfer, while protocol and network settings are preserved.
        /// </summary>
        /// <param name="remotePath">File to write uploaded contents to.</param>
        /// <param name="localPath">The disk path to take its contents from.</param>
        /// <param name="callback">An asynchronous operation completed event delegate to be executed upon completing the async operation.</param>
        /// <param name="userState">A user state object that is passed to the caller thread in the completion callback.</param>
        public System.Threading.Tasks.Task<long> UploadFileAsync(string localPath, string remotePath,
                                                                 ExtendedAsyncCompletedEventHandler<long> callback,
                                                                 object userState = null)
        {
            return UploadFileAsyncCore(remotePath, localPath, 0, 0, -1, callback, userState);
        }

        /// <summary>
        /// Uploads the disk file contents to the specified remote file path overwriting any existing contents.
        /// Resume transfer is supported, and after reconnecting, wrong bytes aren't transferred.
        /// Supports synchronization timeout, speed limit and retrying number of times to transfer, while protocol and network settings are preserved.
        /// </summary>
        /// <param name="remotePath">File to write uploaded contents to.</param>
        /// <param name="localPath">The disk path to take its contents from.</param>
        /// <param name="userState">A user state object that is passed to the caller thread in the completion callback.</param>
        public System.Threading.Tasks.Task<long> UploadFileAsync(string localPath, string remotePath,
                                                                 object userState = null)
        {
            return UploadFileAsync(localPath, remotePath, OnUploadFileCompleted, userState);
        }

        /// <summary>
        /// Uploads the contents of the input stream to the specified remote file path overwriting any existing contents.
        /// </summary>
        /// <param name="remotePath">File to write uploaded contents to.</param>
        /// <param name="sourceStream">Stream to upload its contents.</param>
        /// <param name="remoteOffset">Remote offset pointer of the output stream.</param>
        /// <param name="length">Source length to copy.</param>
        /// <param name="callback">An asynchronous operation completed event delegate to be executed upon completing the async operation.</param>
        /// <param name="userState">A user state object that is passed to the caller thread in the completion callback.</param>
        public System.Threading.Tasks.Task<long> UploadFileAsync(Stream sourceStream, string remotePath,
                                                                 long remoteOffset, long length,
                                                                 ExtendedAsyncCompletedEventHandler<long> callback,
                                                                 object userState = null)
        {
            return UploadFileAsyncCore(remotePath, sourceStream, remoteOffset, length, callback, userState);
        }

        /// <summary>
        /// Uploads the contents of the input stream to the specified remote file path overwriting any existing contents.
        /// </summary>
        /// <param name="remotePath">File to write uploaded contents to.</param>
        /// <param name="sourceStream">Stream to upload its contents.</param>
        /// <param name="remoteOffset">Remote offset pointer of the output stream.</param>
        /// <param name="length">Source length to copy.</param>
        /// <param name="userState">A user state object that is passed to the caller thread in the completion callback.</param>
        public System.Threading.Tasks.Task<long> UploadFileAsync(Stream sourceStream, string remotePath,
                                                                 long remoteOffset, long length,
                                                                 object userState = null)
        {
            return UploadFileAsync(sourceStream, remotePath, remoteOffset, length, OnUploadFileCompleted, userState);
        }

        /// <summary>
        /// Uploads the disk file contents to the specified remote file path overwriting any existing contents.
        /// Resume transfer is supported, and after reconnecting, wrong bytes aren't transferred.
        /// Supports synchronization timeout, speed limit and retrying number of times to transfer, while protocol and network settings are preserved.
        /// </summary>
        /// <param name="remotePath">File to write uploaded contents to.</param>
        /// <param name="localPath">File to upload its contents.</param>
        /// <param name="localOffset">Local position offset of the source stream.</param>
        /// <param name="remoteOffset">Remote offset pointer of the output stream.</param>
        /// <param name="length">Source length to copy.</param>
        /// <param name="callback">An asynchronous operation completed event delegate to be executed upon completing the async operation.</param>
        /// <param name="userState">A user state object that is passed to the caller thread in the completion callback.</param>
        public System.Threading.Tasks.Task<long> UploadFileAsync(string localPath, string remotePath,
                                                                 long localOffset, long remoteOffset, long length,
                                                                 ExtendedAsyncCompletedEventHandler<long> callback,
                                                                 object userState = null)
        {
            return UploadFileAsyncCore(remotePath, localPath, remoteOffset, localOffset, length, callback, userState);
        }

        /// <summary>
        /// Uploads the disk file contents to the specified remote file path overwriting any existing contents.
        /// Resume transfer is supported, and after reconnecting, wrong bytes aren't transferred.
        /// Supports synchronization timeout, speed limit and retrying number of times to transfer, while protocol and network settings are preserved.
        /// </summary>
        /// <param name="remotePath">File to write uploaded contents to.</param>
        /// <param name="localPath">File to upload its contents.</param>
        /// <param name="localOffset">Local position offset of the source stream.</param>
        /// <param name="remoteOffset">Remote offset pointer of the output stream.</param>
        /// <param name="length">Source length to copy.</param>
        /// <param name="userState">A user state object that is passed to the caller thread in the completion callback.</param>
        public System.Threading.Tasks.Task<long> UploadFileAsync(string localPath, string remotePath,
                                                                 long localOffset, long remoteOffset, long length,
                                                                 object userState = null)
        {
            return UploadFileAsync(localPath, remotePath, localOffset, remoteOffset, length, OnUploadFileCompleted,
                                   userState);
        }

        #endregion

        #region Asynchronous DownloadFile methods

        /// <summary>
        /// Occurs when asynchronous DownloadFile operation completes.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event ExtendedAsyncCompletedEventHandler<long> DownloadFileCompleted
        {
            add
            {
                ExtendedAsyncCompletedEventHandler<long> handler = _DownloadFileCompleted;
                ExtendedAsyncCompletedEventHandler<long> assumedHandler;
                do
                {
                    assumedHandler = handler;
                    var newHandler =
                        (ExtendedAsyncCompletedEventHandler<long>) Delegate.Combine(assumedHandler, value);
                    handler = Interlocked.CompareExchange(ref _DownloadFileCompleted, newHandler, assumedHandler);
                } while (handler != assumedHandler);
            }
            remove
            {
                ExtendedAsyncCompletedEventHandler<long> handler = _DownloadFileCompleted;
                ExtendedAsyncCompletedEventHandler<long> assumedHandler;
                do
                {
                    assumedHandler = handler;
                    var newHandler =
                        (ExtendedAsyncCompletedEventHandler<long>) Delegate.Remove(assumedHandler, value);
                    handler = Interlocked.CompareExchange(ref _DownloadFileCompleted, newHandler, assumedHandler);
                } while (handler != assumedHandler);
            }
        }

        /// <summary>
        /// Raises the DownloadFileCompleted event.
        /// </summary>
        /// <param name="sender">Source of the event (this ftp client).</param>
        /// <param name="e">Event data.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected virtual void OnDownloadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            ExtendedAsyncCompletedEventHandler<long> handler = _DownloadFileCompleted;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Downloads the contents remote file to the output stream.
        /// </summary>
        /// <param name="remotePath">File to read its contents on the current directory.</param>
        /// <param name="outputStream">Stream to save the downloaded contents.</param>
        /// <param name="callback">An asynchronous operation completed event delegate to be executed upon completing the async operation.</param>
        /// <param name="userState">A user state object that is passed to the caller thread in the completion callback.</param>
        public System.Threading.Tasks.Task<long> DownloadFileAsync(string remotePath, Stream outputStream,
                                                                   ExtendedAsyncCompletedEventHandler<long> callback,
                                                                   object userState = null)
        {
            // Whole remote file, from offset 0 to the end (-1), into the stream.
            return DownloadFileAsyncCore(remotePath, outputStream, 0, -1, callback, userState);
        }

        /// <summary>
        /// Downloads the contents remote file to the output stream.
        /// </summary>
        /// <param name="remotePath">File to read its contents on the current directory.</param>
        /// <param name="outputStream">Stream to save the downloaded contents.</param>
        /// <param name="userState">A user state object that is passed to the caller thread in the completion callback.</param>
        public System.Threading.Tasks.Task<long> DownloadFileAsync(string remotePath, Stream outputStream,
                                                                   object userState = null)
        {
            // Completion is raised through DownloadFileCompleted when no callback is given.
            return DownloadFileAsync(remotePath, outputStream, OnDownloadFileCompleted, userState);
        }

        /// <summary>
        /// Downloads the remote file from the specified remote file path to the local file path.
        /// Supports synchronization timeout, speed limit and retrying number of times to transfer, while protocol and network settings are preserved.
        /// </summary>
        /// <param name="remotePath">File to download its contents on the current directory.</param>
        /// <param name="localPath">File to save the downloaded contents.</param>
        /// <param name="callback">An asynchronous operation completed event delegate to be executed upon completing the async operation.</param>
        /// <param name="userState">A user state object that is passed to the caller thread in the completion callback.</param>
        public System.Threading.Tasks.Task<long> DownloadFileAsync(string remotePath, string localPath,
                                                                   ExtendedAsyncCompletedEventHandler<long> callback,
                                                                   object userState = null)
        {
            // Whole remote file to a local path, with both offsets 0.
            return DownloadFileAsyncCore(remotePath, localPath, 0, 0, -1, callback, userState);
        }

        /// <summary>
        /// Downloads the remote file from the specified remote file path to the local file path.
        /// Supports synchronization timeout, speed limit and retrying number of times to transfer, while protocol and network settings are preserved.
        /// </summary>
        /// <param name="remotePath">File to download its contents on the current directory.</param>
        /// <param name="localPath">File to save the downloaded contents.</param>
        /// <param name="userState">A user state object that is passed to the caller thread in the completion callback.</param>
        public System.Threading.Tasks.Task<long> DownloadFileAsync(string remotePath, string localPath,
                                                                   object userState = null)
        {
            return DownloadFileAsync(remotePath, localPath, OnDownloadFileCompleted, userState);
        }

        /// <summary>
        /// Downloads the remote file from the specified remote file path to the local file path.
        /// Supports synchronization timeout, speed limit and retrying number of times to transfer, while protocol and network settings are preserved.
        /// </summary>
        /// <param name="remotePath">File to download its contents on the current directory.</param>
        /// <param name="localPath">File to save the downloaded contents.</param>
        /// <param name="remoteOffset">Remote position offset of the source stream.</param>
        /// <param name="localOffset">Local offset pointer of the output stream.</param>
        /// <param name="length">Source length to copy.</param>
        /// <param name="callback">An asynchronous operation completed event delegate to be executed upon completing the async operation.</param>
        /// <param name="userState">A user state object that is passed to the caller thread in the completion callback.</param>
        public System.Threading.Tasks.Task<long> DownloadFileAsync(string remotePath, string localPath,
                                                                   long remoteOffset, long localOffset, long length,
                                                                   ExtendedAsyncCompletedEventHandler<long> callback,
                                                                   object userState = null)
        {
            return DownloadFileAsyncCore(remotePath, localPath, remoteOffset, localOffset, length, callback,
                                         userState);
        }

        /// <summary>
        /// Downloads the remote file from the specified remote file path to the local file path.
        /// Supports synchronization timeout, speed limit and retrying number of times to transfer, while protocol and network settings are preserved.
        /// </summary>
        /// <param name="remotePath">File to download its contents on the current directory.</param>
        /// <param name="localPath">File to save the downloaded contents.</param>
        /// <param name="remoteOffset">Remote position offset of the source stream.</param>
        /// <param name="localOffset">Local offset pointer of the output stream.</param>
        /// <param name="length">Source length to copy.</param>
        /// <param name="userState">A user state object that is passed to the caller thread in the completion callback.</param>
        public System.Threading.Tasks.Task<long> DownloadFileAsync(string remotePath, string localPath,
                                                                   long remoteOffset, long localOffset, long length,
                                                                   object userState = null)
        {
            return DownloadFileAsync(remotePath, localPath, remoteOffset, localOffset, length, OnDownloadFileCompleted,
                                     userState);
        }

        #endregion

        #endregion

        #endregion
    }
}
