/*
 * Wraps Ftp's synchronous operations in reconnect-and-retry loops, and adds public upload,
 * download, resume and directory-transfer overloads that fill in default arguments, validate them
 * and hand off to shared copy routines. Each retry wrapper calls the plain operation directly when
 * ReconnectionMaxRetries is 0. Otherwise it loops: on an exception, ShouldReconnect decides
 * whether to rethrow, and if not, ReconnectOnError runs and the operation is tried again. The two
 * stream-transfer wrappers also measure the destination after a failure, so the next attempt
 * resumes where the data really stopped. Async overloads without a callback pass the protected
 * On...Completed methods, which raise the matching public events.
 */
using System;
using System.Runtime.CompilerServices;
using System.Net.Sockets;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using ComponentPro.Network;
using ComponentPro.Specialized;
using ComponentPro.ComponentModel;
using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Diagnostics;

namespace ComponentPro.Net
{
    #region class Ftp

    public partial class Ftp : FileSystem, IRemoteFileSystem, ITraceSource
    {
        #region SwitchToMethodsWithRetries

        /// <summary>
        /// Retries a transfer whose destination is an output stream. After each failed attempt it
        /// moves the item's source and destination offsets to the destination file's measured
        /// length, so the next attempt appends rather than restarts. Example: DestinationOffset is
        /// 1000, BytesTransferred is 500 at failure, and the destination now measures 1400. Then d
        /// = 400, both offsets grow by 400, and TotalBytesTransferred grows by 400 - 500 = -100.
        /// The statistics then count only the 400 bytes that actually arrived.
        /// </summary>
        protected internal override long TransferDataFromFileToStreamSync(bool forComparison,
            ProgressFileItem currentProgressFileItem, Stream outputStream, AsyncOperation asyncOp)
        {
            // No retries necessary
            if (ReconnectionMaxRetries == 0)
                return base.TransferDataFromFileToStreamSync(forComparison,
                currentProgressFileItem, outputStream, asyncOp);

            // The loop keeps no retry count of its own; it ends only by a successful call or by a
            // rethrow when ShouldReconnect refuses.
            long length;
            while (true)
            {
                try
                {
                    // Each attempt reads the item's offsets afresh, so the values changed in the
                    // catch block decide where the retried transfer starts.
                    length = base.TransferDataFromFileToStreamSync(
                        forComparison, currentProgressFileItem, outputStream, asyncOp);
                }
                catch (Exception ex)
                {
                    // Check if we need to retry
                    if (!ShouldReconnect(ex, asyncOp))
                        throw;
                    // Reconnection happens before the destination length is queried and before the
                    // stream is flushed, so both run against a restored session. Flush errors are
                    // swallowed on purpose.
                    ReconnectOnError(ex, asyncOp);

                    // Try flushing the stream, otherwise ignore
                    if (outputStream != null)
                        try { outputStream.Flush(); }
                        catch { }

                    // Try determine the destination data offset
                    long newDestinationOffset;
                    // Flushing first lets buffered bytes reach the destination before its length
                    // is measured; unflushed bytes would make the measured length too small.
                    try
                    {
                        // The length comes from the destination item's own file system, not from
                        // this FTP session, because here the destination need not be remote.
                        newDestinationOffset = currentProgressFileItem.
                            DestinationFileInfo.FileSystem.GetFileLengthSync(
                            currentProgressFileItem.DestinationFileInfo.FullName, asyncOp);
                    }
                    catch
                    {
                        // ignore error, we will just start from the previous destination offset
                        // That might cause us to lose or duplicate some data, but it is better than
                        // to fail the complete file transfer

                        // Just revert transfer progress of the current file to
                        // as it was when the current file transfer has started
                        currentProgressFileItem.TransferStatistics.TotalBytesTransferred
                            -= currentProgressFileItem.BytesTransferred;
                        // When the length can't be read, the offsets stay untouched and only the
                        // progress counters are rolled back. The retry then restarts this file's
                        // transfer from the offsets of the failed attempt.
                        currentProgressFileItem.BytesTransferred = 0;
                        continue;
                    }
                    // d is how far the destination actually advanced during the failed attempt. It
                    // is measured from the attempt's starting offset, not from the progress
                    // counters, which may include bytes that were never written.
                    long d = newDestinationOffset - currentProgressFileItem.DestinationOffset;

                    // Fix destination and source offsets
                    currentProgressFileItem.DestinationOffset += d;
                    // Shifting the source by the same d keeps source and destination byte
                    // positions paired, so no range is skipped or sent twice.
                    currentProgressFileItem.SourceOffset += d;

                    // Fix bytes transferred for current file
                    currentProgressFileItem.TransferStatistics.TotalBytesTransferred
                        += d - currentProgressFileItem.BytesTransferred;
                    // Reset because the next attempt counts its own bytes from the new offsets;
                    // keeping the old count would add those bytes twice.
                    currentProgressFileItem.BytesTransferred = 0;

                    continue;
                }
                // Only reached after a call that did not throw, so length is always assigned
                // before it is returned.
                break;
            }
            return length;
        }

        /// <summary>
        /// Retries an upload from a stream into a file on this FTP server. It works like the
        /// file-to-stream wrapper above, and also repositions a seekable source stream so it lines
        /// up with the remote file's measured length. Example: the stream is at 2000 when an
        /// attempt starts, DestinationOffset is 0, and the remote file measures 700 after the
        /// failure. Then d = 700, and the stream moves to 2700 before the retry.
        /// </summary>
        protected internal override long TransferDataFromStreamToFileSync(
            ProgressFileItem currentProgressFileItem, Stream sourceStream, AsyncOperation asyncOp)
        {
            // No retries necessary
            if (ReconnectionMaxRetries == 0)
                return base.TransferDataFromStreamToFileSync(
                    currentProgressFileItem, sourceStream, asyncOp);

            // oldSourceStreamPos uses -1 to mean the stream can't be repositioned, either because
            // it is null or because it doesn't support seeking.
            long length, oldSourceStreamPos, newDestinationOffset;
            while (true)
            {
                // The position is recorded anew before every attempt, so a rollback returns to the
                // start of the most recent attempt, not the first one.
                if (sourceStream != null && sourceStream.CanSeek)
                    oldSourceStreamPos = sourceStream.Position;
                else
                    oldSourceStreamPos = -1;

                try
                {
                    length = base.TransferDataFromStreamToFileSync(
                        currentProgressFileItem, sourceStream, asyncOp);
                }
                catch (Exception ex)
                {
                    // Check if we need to retry
                    if (!ShouldReconnect(ex, asyncOp))
                        throw;
                    // After reconnecting, the destination length is read through this FTP session,
                    // because in this direction the destination file is the remote one.
                    ReconnectOnError(ex, asyncOp);

                    // If the size query fails, a seekable stream is rewound and the file's
                    // progress is rolled back. Offsets are left as they were, so the retry resends
                    // everything from the attempt's starting point.
                    try
                    {
                        // Try determine the destination data offset
                        newDestinationOffset = GetFileLengthSync(
                            currentProgressFileItem.DestinationFileInfo.FullName, asyncOp);
                    }
                    catch
                    {
                        // Revert source stream position, so that we will start from the
                        // begining of the current file, when we retry the next time
                        if (oldSourceStreamPos != -1)
                            sourceStream.Position = oldSourceStreamPos;

                        // Just revert transfer progress of the current file to
                        // as it was when the current file transfer has started
                        currentProgressFileItem.TransferStatistics.TotalBytesTransferred
                            -= currentProgressFileItem.BytesTransferred;
                        currentProgressFileItem.BytesTransferred = 0;
                        continue;
                    }

                    // For a non-seekable stream, only the offsets and counters move by d; the
                    // stream itself continues from wherever the failed read left it.
                    long d = newDestinationOffset - currentProgressFileItem.DestinationOffset;

                    // Fix source stream position, so that we will start from where we
                    // actually stopped the last time when we retry the next time
                    if (oldSourceStreamPos != -1)
                        sourceStream.Position = oldSourceStreamPos + d;

                    // Fix destination and source offsets
                    currentProgressFileItem.DestinationOffset += d;
                    currentProgressFileItem.SourceOffset += d;

                    // Fix bytes transferred for current file
                    currentProgressFileItem.TransferStatistics.TotalBytesTransferred
                        += d - currentProgressFileItem.BytesTransferred;
                    currentProgressFileItem.BytesTransferred = 0;

                    continue;
                }
                // The loop exits here only after a successful transfer; every caught exception
                // either rethrows or continues.
                break;
            }
            return length;
        }

        /// <summary>
        /// The retry loop has no exit other than the return inside the try or a rethrow, so the
        /// method either yields a directory or surfaces the last exception that ShouldReconnect
        /// refused.
        /// </summary>
        protected internal override string GetCurrentDirectorySync(AsyncOperation asyncOp)
        {
            // No retries necessary
            if (ReconnectionMaxRetries == 0)
                return base.GetCurrentDirectorySync(asyncOp);

            while (true)
            {
                try
                {
                    return base.GetCurrentDirectorySync(asyncOp);
                }
                catch (Exception ex)
                {
                    // Check if we need to retry
                    if (!ShouldReconnect(ex, asyncOp))
                        throw;
                    ReconnectOnError(ex, asyncOp);
                }
            }
        }

        #region Directory Methods

        /// <summary>
        /// Every attempt calls CreateDirectorySyncBase2 with the same path. An attempt that failed
        /// after the server had already created the directory is simply issued again once the
        /// session is reconnected.
        /// </summary>
        private void CreateDirectorySyncBase(string path, AsyncOperation asyncOp)
        {
            // No retries necessary
            if (ReconnectionMaxRetries == 0)
            {
                CreateDirectorySyncBase2(path, asyncOp);
                return;
            }

            while (true)
            {
                try
                {
                    CreateDirectorySyncBase2(path, asyncOp);
                    return;
                }
                catch (Exception ex)
                {
                    // Check if we need to retry
                    if (!ShouldReconnect(ex, asyncOp))
                        throw;
                    ReconnectOnError(ex, asyncOp);
                }
            }
        }

        /// <summary>
        /// Renames with the same retry rule. Both paths are resent unchanged on each attempt, so an
        /// attempt that failed after the server completed the rename is repeated with the original
        /// oldPath.
        /// </summary>
        private void RenameSyncClient(string oldPath, string newPath, AsyncOperation asyncOp)
        {
            // No retries necessary
            if (ReconnectionMaxRetries == 0)
            {
                RenameSyncClient2(oldPath, newPath, asyncOp);
                return;
            }

            while (true)
            {
                try
                {
                    RenameSyncClient2(oldPath, newPath, asyncOp);
                    return;
                }
                catch (Exception ex)
                {
                    // Check if we need to retry
                    if (!ShouldReconnect(ex, asyncOp))
                        throw;
                    ReconnectOnError(ex, asyncOp);
                }
            }
        }

        /// <summary>
        /// The listing is retried as a whole; a partial result from a failed attempt is never
        /// returned, because only the value of a successful call leaves the loop.
        /// </summary>
        private string[] ListDirectoryClient(string remotePath, FtpListingType type,
            SearchCondition cond, AsyncOperation asyncOp)
        {
            // No retries necessary
            if (ReconnectionMaxRetries == 0)
                return ListDirectoryClient2(remotePath, type, cond, asyncOp);

            while (true)
            {
                try
                {
                    return ListDirectoryClient2(remotePath, type, cond, asyncOp);
                }
                catch (Exception ex)
                {
                    // Check if we need to retry
                    if (!ShouldReconnect(ex, asyncOp))
                        throw;
                    ReconnectOnError(ex, asyncOp);
                }
            }
        }

        #endregion

        #region File Methods

        /// <summary>
        /// Checksum requests are retried with the same type, path, offset and length, so a retried
        /// result covers exactly the requested range.
        /// </summary>
        protected internal override Checksum GetFileChecksumSync(FileChecksumType type,
            string path, long offset, long length, AsyncOperation asyncOp)
        {
            // No retries necessary
            if (ReconnectionMaxRetries == 0)
                return base.GetFileChecksumSync(type, path, offset, length, asyncOp);

            while (true)
            {
                try
                {
                    return base.GetFileChecksumSync(type, path, offset, length, asyncOp);
                }
                catch (Exception ex)
                {
                    // Check if we need to retry
                    if (!ShouldReconnect(ex, asyncOp))
                        throw;
                    ReconnectOnError(ex, asyncOp);
                }
            }
        }

        #endregion

        #region ExecuteSync

        /// <summary>
        /// Raw commands follow the same retry rule. The command string is sent again after each
        /// reconnect, so a command with side effects may run more than once if it failed only after
        /// the server acted on it.
        /// </summary>
        private FtpResponse ExecuteSyncBase(string command, AsyncOperation asyncOp)
        {
            // No retries necessary
            if (ReconnectionMaxRetries == 0)
                return ExecuteSyncBase2(command, asyncOp);

            while (true)
            {
                try
                {
                    return ExecuteSyncBase2(command, asyncOp);
                }
                catch (Exception ex)
                {
                    // Check if we need to retry
                    if (!ShouldReconnect(ex, asyncOp))
                        throw;
                    ReconnectOnError(ex, asyncOp);
                }
            }
        }

        #endregion

        #endregion

        #region Resumed Upload/Download Methods

        #region ResumeUploadFile Methods

        /// <summary>
        /// Checks for a null stream here; remotePath isn't validated at this level. FTP is passed
        /// as the destination file system.
        /// </summary>
        public long ResumeUploadFile(Stream sourceStream, string remotePath)
        {
            if (sourceStream == null)
                throw new ArgumentNullException("sourceStream");

            return UploadFileSyncBase(sourceStream, this, remotePath, null);
        }

        /// <summary>
        /// Only remotePath is validated here. The local disk is the source and this FTP session is
        /// the destination, and remoteSize is a throwaway ref argument starting at 0.
        /// </summary>
        public long ResumeUploadFile(string localPath, string remotePath)
        {
            ValidatePath(remotePath, "remotePath");
            long remoteSize = 0;
            return UploadFileSyncBase(new DiskFileSystem(), null, localPath,
                this, remotePath, ref remoteSize, null);
        }

        #endregion

        #region ResumeDownloadFile Methods

        /// <summary>
        /// Convenience form that discards the remoteSize value reported by the resume routine.
        /// </summary>
        public long ResumeDownloadFile(string remotePath, string localPath)
        {
            long remoteSize;
            return ResumeDownloadFile(remotePath, localPath, out remoteSize);
        }

        /// <summary>
        /// remoteSize must be assigned before it can be passed by ref. The resume download reuses
        /// the same UploadFileSyncBase routine as the resume upload, with FTP as the source and the
        /// local disk as the destination, so the argument order alone sets the direction.
        /// </summary>
        public long ResumeDownloadFile(string remotePath, string localPath, out long remoteSize)
        {
            remoteSize = 0;
            return UploadFileSyncBase(this, null, remotePath,
                new DiskFileSystem(), localPath,
                ref remoteSize, null);
        }

        #endregion

        #region ResumeUploadFile Completed Methods

        /// <summary>
        /// Raised by OnResumeUploadFileCompleted, which the async overloads below pass as their
        /// callback when the caller supplies none.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<long> ResumeUploadFileCompleted;

        protected virtual void OnResumeUploadFileCompleted(object sender,
            ExtendedAsyncCompletedEventArgs<long> e)
        {
            // Copying the delegate to a local first means an unsubscribe on another thread between
            // the null check and the call can't cause a NullReferenceException.
            ExtendedAsyncCompletedEventHandler<long> handler = ResumeUploadFileCompleted;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Every ResumeUploadFileAsync overload here passes OnResumeUploadFileCompleted as its
        /// callback, so completion reaches subscribers through ResumeUploadFileCompleted; userToken
        /// is forwarded unchanged, and the forms without it pass null.
        /// </summary>
        public ExtendedAsyncResult<long> ResumeUploadFileAsync(Stream sourceStream,
            string remotePath, object userToken)
        {
            return ResumeUploadFileAsync(sourceStream, remotePath,
                OnResumeUploadFileCompleted, userToken);
        }

        public ExtendedAsyncResult<long> ResumeUploadFileAsync(Stream sourceStream,
            string remotePath)
        {
            return ResumeUploadFileAsync(sourceStream, remotePath,
                OnResumeUploadFileCompleted, null);
        }

        public ExtendedAsyncResult<long> ResumeUploadFileAsync(string localPath,
            string remotePath, object userToken)
        {
            return ResumeUploadFileAsync(localPath, remotePath,
                OnResumeUploadFileCompleted, userToken);
        }

        public ExtendedAsyncResult<long> ResumeUploadFileAsync(string localPath, string remotePath)
        {
            return ResumeUploadFileAsync(localPath, remotePath,
                OnResumeUploadFileCompleted, null);
        }

        #endregion

        #region ResumeDownloadFile Completed Methods

        /// <summary>
        /// Raised through OnResumeDownloadFileCompleted by the resume-download async overloads
        /// below.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<long> ResumeDownloadFileCompleted;

        protected virtual void OnResumeDownloadFileCompleted(object sender,
            ExtendedAsyncCompletedEventArgs<long> e)
        {
            ExtendedAsyncCompletedEventHandler<long> handler = ResumeDownloadFileCompleted;
            if (handler != null)
                handler(sender, e);
        }
        
        /// <summary>
        /// These overloads take localPath first and remotePath second, the reverse of
        /// ResumeDownloadFile's parameter order, and pass them on in that order.
        /// </summary>
        public ExtendedAsyncResult<long> ResumeDownloadFileAsync(string localPath,
            string remotePath, object userToken)
        {
            return ResumeDownloadFileAsync(localPath, remotePath,
                OnResumeDownloadFileCompleted, userToken);
        }

        public ExtendedAsyncResult<long> ResumeDownloadFileAsync(string localPath, string remotePath)
        {
            return ResumeDownloadFileAsync(localPath, remotePath,
                OnResumeDownloadFileCompleted, null);
        }

        #endregion

        #endregion

        #region Upload/Download Methods

        #region ValidateCopyToArgs

        /// <summary>
        /// remoteOffset must be at least 0, and localOffset and length are checked together by the
        /// shared helper. The public overloads pass -1 for length when the caller gives none.
        /// </summary>
        private void UploadFileSyncArgsValidate(string remotePath,
            string localPath, long remoteOffset, long localOffset, long length)
        {
            ValidatePath(remotePath, "remotePath");
            FileSystemPath.ValidateLocalPath(localPath, "localPath");
            if (remoteOffset < 0)
                throw new ArgumentOutOfRangeException("remoteOffset",
                    "Argument is out of range of valid values.");

            Utils.ThrowHelper.AssertOffsetAndLength(
                localOffset, "localOffset", length, "length");
        }

        /// <summary>
        /// Validates the arguments first, then copies with a new DiskFileSystem as the source and
        /// this FTP session as the destination. CopyToSync receives its arguments in the order
        /// source path, source offset, destination, destination path, destination offset and
        /// length.
        /// </summary>
        private long UploadFileSyncBase(string remotePath,
            string localPath, long remoteOffset, long localOffset, long length)
        {
            UploadFileSyncArgsValidate(remotePath, localPath,
                remoteOffset, localOffset, length);
            return new DiskFileSystem().CopyToSync(null, localPath,
                localOffset, this, null, remotePath, remoteOffset,
                length, null);
        }

        #endregion

        #region UploadFileSyncBase(Stream ...)

        /// <summary>
        /// With a stream source, there is no local offset to check, so remoteOffset is the value
        /// checked together with length.
        /// </summary>
        private void UploadFileSyncArgsValidate(string remotePath, Stream sourceStream,
            long remoteOffset, long length)
        {
            ValidatePath(remotePath, "remotePath");
            if (sourceStream == null)
                throw new ArgumentNullException("sourceStream");

            Utils.ThrowHelper.AssertOffsetAndLength(
                remoteOffset, "remoteOffset", length, "length");
        }

        private long UploadFileSyncBase(string remotePath, Stream sourceStream,
            long remoteOffset, long length)
        {
            UploadFileSyncArgsValidate(remotePath, sourceStream,
                remoteOffset, length);
            // The stream side gets offset 0, and the remote offset and length are passed through
            // unchanged.
            return UploadFileSyncBase(sourceStream, 0, this, null, remotePath,
                remoteOffset, length, null);
        }

        #endregion

        #region DownloadFileSyncArgsValidate

        /// <summary>
        /// Runs the same checks as the local-file upload validator, but validates localPath before
        /// remotePath. When both are invalid, the exception reports localPath.
        /// </summary>
        private void DownloadFileSyncArgsValidate(string remotePath,
            string localPath, long remoteOffset, long localOffset, long length)
        {
            FileSystemPath.ValidateLocalPath(localPath, "localPath");
            ValidatePath(remotePath, "remotePath");
            if (remoteOffset < 0)
                throw new ArgumentOutOfRangeException("remoteOffset",
                    "Argument is out of range of valid values.");
            Utils.ThrowHelper.AssertOffsetAndLength(
                localOffset, "localOffset", length, "length");
        }

        private long DownloadFileSyncBase(string remotePath, string localPath,
            long remoteOffset, long localOffset, long length)
        {
            DownloadFileSyncArgsValidate(remotePath, localPath,
                remoteOffset, localOffset, length);
            // base.CopyToSync calls FileSystem's implementation directly, even if Ftp overrides
            // it. This FTP session is the source and a new DiskFileSystem is the destination.
            return base.CopyToSync(null, remotePath,
                remoteOffset, new DiskFileSystem(), null, localPath,
                localOffset, length, null);
        }

        private void DownloadFileSyncArgsValidate(string remotePath,
            Stream outputStream, long remoteOffset, long length)
        {
            ValidatePath(remotePath, "remotePath");
            if (outputStream == null)
                throw new ArgumentNullException("outputStream");

            Utils.ThrowHelper.AssertOffsetAndLength(
                remoteOffset, "remoteOffset", length, "length");
        }

        /// <summary>
        /// The stream form passes remoteOffset and length unchanged to the stream overload of the
        /// base copy, which writes into outputStream.
        /// </summary>
        private long DownloadFileSyncBase(string remotePath, Stream outputStream,
            long remoteOffset, long length)
        {
            DownloadFileSyncArgsValidate(remotePath, outputStream, remoteOffset, length);

            return base.CopyToSync(null, remotePath, outputStream,
                remoteOffset, length, null);
        }

        #endregion

        #region UploadFile Methods

        /// <summary>
        /// Whole-stream upload, with the remote offset at 0 and a length of -1.
        /// </summary>
        public long UploadFile(Stream sourceStream, string remotePath)
        {
            return UploadFileSyncBase(remotePath, sourceStream, 0, -1);
        }

        /// <summary>
        /// Whole-file upload, with both offsets at 0 and a length of -1.
        /// </summary>
        public long UploadFile(string localPath, string remotePath)
        {
            return UploadFileSyncBase(remotePath, localPath, 0, 0, -1);
        }

        public long UploadFile(Stream sourceStream, string remotePath,
            long remoteOffset, long length)
        {
            return UploadFileSyncBase(remotePath, sourceStream, remoteOffset, length);
        }

        public long UploadFile(Stream sourceStream, string remotePath, long remoteOffset)
        {
            return UploadFileSyncBase(remotePath, sourceStream, remoteOffset, -1);
        }

        /// <summary>
        /// The public order is localOffset then remoteOffset, but the private routine takes
        /// remoteOffset first, so the arguments are swapped here deliberately.
        /// </summary>
        public long UploadFile(string localPath, string remotePath, long localOffset,
            long remoteOffset, long length)
        {
            return UploadFileSyncBase(remotePath, localPath,
                remoteOffset, localOffset, length);
        }

        public long UploadFile(string localPath, string remotePath,
            long localOffset, long remoteOffset)
        {
            return UploadFileSyncBase(remotePath, localPath,
                remoteOffset, localOffset, -1);
        }

        #endregion

        #region DownloadFile Methods

        /// <summary>
        /// Whole-file download, with both offsets at 0 and a length of -1.
        /// </summary>
        public long DownloadFile(string remotePath, string localPath)
        {
            return DownloadFileSyncBase(remotePath, localPath, 0, 0, -1);
        }

        /// <summary>
        /// Unlike UploadFile, the public download overloads take remoteOffset before localOffset,
        /// which matches the private routine's order.
        /// </summary>
        public long DownloadFile(string remotePath, string localPath,
            long remoteOffset, long localOffset)
        {
            return DownloadFileSyncBase(remotePath, localPath,
                remoteOffset, localOffset, -1);
        }

        public long DownloadFile(string remotePath, string localPath,
            long remoteOffset, long localOffset, long length)
        {
            return DownloadFileSyncBase(remotePath, localPath,
                remoteOffset, localOffset, length);
        }

        public long DownloadFile(string remotePath, Stream outputStream, long remoteOffset)
        {
            return DownloadFileSyncBase(remotePath, outputStream, remoteOffset, -1);
        }
        
        public long DownloadFile(string remotePath, Stream outputStream,
            long remoteOffset, long length)
        {
            return DownloadFileSyncBase(remotePath, outputStream, remoteOffset, length);
        }

        /// <summary>
        /// Downloads the whole remote file into outputStream, starting at remote offset 0 with a
        /// length of -1.
        /// </summary>
        public long DownloadFile(string remotePath, Stream outputStream)
        {
            return DownloadFileSyncBase(remotePath, outputStream, 0, -1);
        }

        #endregion

        #region UploadFile Completed Methods

        /// <summary>
        /// Raised by OnUploadFileCompleted, which every UploadFileAsync overload without a callback
        /// parameter supplies.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<long> UploadFileCompleted;

        protected virtual void OnUploadFileCompleted(object sender,
            ExtendedAsyncCompletedEventArgs<long> e)
        {
            ExtendedAsyncCompletedEventHandler<long> handler = UploadFileCompleted;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Forms that take an explicit callback go straight to UploadFileAsyncBase with offset 0
        /// and length -1. The forms below route back through them, passing OnUploadFileCompleted.
        /// </summary>
        public ExtendedAsyncResult<long> UploadFileAsync(Stream sourceStream,
            string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return UploadFileAsyncBase(remotePath,
                sourceStream, 0, -1, callback, userState);
        }

        public ExtendedAsyncResult<long> UploadFileAsync(Stream sourceStream, string remotePath,
            object userState)
        {
            return UploadFileAsync(sourceStream, remotePath, OnUploadFileCompleted, userState);
        }

        public ExtendedAsyncResult<long> UploadFileAsync(Stream sourceStream, string remotePath)
        {
            return UploadFileAsync(sourceStream, remotePath, OnUploadFileCompleted, null);
        }

        public ExtendedAsyncResult<long> UploadFileAsync(string localPath,
            string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return UploadFileAsyncBase(remotePath, localPath,
                0, 0, -1, callback, userState);
        }

        public ExtendedAsyncResult<long> UploadFileAsync(string localPath, string remotePath,
            object userState)
        {
            return UploadFileAsync(localPath, remotePath, OnUploadFileCompleted, userState);
        }

        public ExtendedAsyncResult<long> UploadFileAsync(string localPath, string remotePath)
        {
            return UploadFileAsync(localPath, remotePath, OnUploadFileCompleted, null);
        }

        public ExtendedAsyncResult<long> UploadFileAsync(Stream sourceStream,
            string remotePath, long remoteOffset, long length,
            ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return UploadFileAsyncBase(remotePath,
                sourceStream, remoteOffset, length, callback, userState);
        }

        public ExtendedAsyncResult<long> UploadFileAsync(Stream sourceStream,
            string remotePath, long remoteOffset, long length, object userState)
        {
            return UploadFileAsync(sourceStream, remotePath, remoteOffset,
                length, OnUploadFileCompleted, userState);
        }

        public ExtendedAsyncResult<long> UploadFileAsync(Stream sourceStream, string remotePath,
            long remoteOffset, long length)
        {
            return UploadFileAsync(sourceStream, remotePath, remoteOffset,
                length, OnUploadFileCompleted, null);
        }

        /// <summary>
        /// As with the sync overload, localOffset and remoteOffset arrive in public order and are
        /// swapped into UploadFileAsyncBase's remote-first order.
        /// </summary>
        public ExtendedAsyncResult<long> UploadFileAsync(string localPath, string remotePath,
            long localOffset, long remoteOffset, long length,
            ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return UploadFileAsyncBase(remotePath, localPath, remoteOffset,
                localOffset, length, callback, userState);
        }

        public ExtendedAsyncResult<long> UploadFileAsync(string localPath, string remotePath,
            long localOffset, long remoteOffset, long length, object userState)
        {
            return UploadFileAsync(localPath, remotePath, localOffset,
                remoteOffset, length, OnUploadFileCompleted, userState);
        }

        public ExtendedAsyncResult<long> UploadFileAsync(string localPath, string remotePath,
            long localOffset, long remoteOffset, long length)
        {
            return UploadFileAsync(localPath, remotePath, localOffset,
                remoteOffset, length, OnUploadFileCompleted, null);
        }

        #endregion

        #region DownloadFile Completed Methods

        /// <summary>
        /// Raised by OnDownloadFileCompleted, the default callback for DownloadFileAsync overloads
        /// that take no callback.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<long> DownloadFileCompleted;

        protected virtual void OnDownloadFileCompleted(object sender,
            ExtendedAsyncCompletedEventArgs<long> e)
        {
            ExtendedAsyncCompletedEventHandler<long> handler = DownloadFileCompleted;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Forms with an explicit callback go to DownloadFileAsyncBase, and the remaining forms
        /// route through them with OnDownloadFileCompleted and a null or given userState.
        /// </summary>
        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, Stream outputStream,
            ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return DownloadFileAsyncBase(remotePath,
                outputStream, 0, -1, callback, userState);
        }

        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, Stream outputStream,
            object userState)
        {
            return DownloadFileAsync(remotePath, outputStream,
                OnDownloadFileCompleted, userState);
        }

        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, Stream outputStream)
        {
            return DownloadFileAsync(remotePath, outputStream,
                OnDownloadFileCompleted, null);
        }

        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath,
            string localPath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return DownloadFileAsyncBase(remotePath, localPath,
                0, 0, -1, callback, userState);
        }

        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath,
            string localPath, object userState)
        {
            return DownloadFileAsync(remotePath, localPath,
                OnDownloadFileCompleted, userState);
        }

        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, string localPath)
        {
            return DownloadFileAsync(remotePath, localPath, OnDownloadFileCompleted, null);
        }

        /// <summary>
        /// Offsets are already in remote-first order here, so they pass straight through to
        /// DownloadFileAsyncBase.
        /// </summary>
        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, string localPath,
            long remoteOffset, long localOffset, long length,
            ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return DownloadFileAsyncBase(remotePath, localPath, remoteOffset,
                localOffset, length, callback, userState);
        }

        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, string localPath,
            long remoteOffset, long localOffset, long length, object userState)
        {
            return DownloadFileAsync(remotePath, localPath, remoteOffset,
                localOffset, length, OnDownloadFileCompleted, userState);
        }

        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, string localPath,
            long remoteOffset, long localOffset, long length)
        {
            return DownloadFileAsync(remotePath, localPath, remoteOffset,
                localOffset, length, OnDownloadFileCompleted, null);
        }

        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath,
            Stream outputStream, long remoteOffset, long length,
            ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return DownloadFileAsyncBase(remotePath,
                outputStream, remoteOffset, length, callback, userState);
        }

        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath,
            Stream outputStream, long remoteOffset, long length, object userState)
        {
            return DownloadFileAsync(remotePath, outputStream, remoteOffset,
                length, OnDownloadFileCompleted, userState);
        }

        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, Stream outputStream,
            long remoteOffset, long length)
        {
            return DownloadFileAsync(remotePath, outputStream, remoteOffset,
                length, OnDownloadFileCompleted, null);
        }

        #endregion

        #endregion

        #region Directory Transfer Methods

        #region FileSystem.DirectoryTransfer helper methods

        /// <summary>
        /// Checks that fileList, the destination file system and options aren't null, and that the
        /// destination path is acceptable to that file system. threads may be 0 but not negative.
        /// </summary>
        private void FileSystemTransferOperationInputValidate(
            SearchFileList fileList, FileSystem destinationFileSystem,
            string destinationDirectoryPath, string parameterPart,
            TransferOptions options, int threads)
        {
            if (fileList == null)
                throw new ArgumentNullException("fileList");

            if (destinationFileSystem == null)
                throw new ArgumentNullException("destinationFileSystem");

            destinationFileSystem.ValidatePathCanBeEmpty(
                destinationDirectoryPath, parameterPart);

            if (options == null)
                throw new ArgumentNullException("options");

            if (threads < 0)
                throw new ArgumentOutOfRangeException("threads",
                    "Argument is out of range of valid values.");
        }

        /// <summary>
        /// remotePath may be null only when an explicit file collection is supplied. When
        /// remotePath is given, it is validated even if files are also supplied.
        /// </summary>
        private void FileSystemTransferOperationInputValidate(string remotePath,
            IEnumerable remoteFilesToTransfer, FileSystem destinationFileSystem,
            string destinationDirectoryPath, string parameterPart,
            TransferOptions options, int threads)
        {
            if (remotePath == null)
            {
                if (remoteFilesToTransfer == null)
                    throw new ArgumentException("No directory path or files specified to download.");
            }
            else
                ValidatePathCanBeEmpty(remotePath, "remotePath");

            if (destinationFileSystem == null)
                throw new ArgumentNullException("destinationFileSystem");

            destinationFileSystem.ValidatePathCanBeEmpty(
                destinationDirectoryPath, parameterPart);

            if (options == null)
                throw new ArgumentNullException("options");

            if (threads < 0)
                throw new ArgumentOutOfRangeException("threads",
                    "Argument is out of range of valid values.");
        }

        #endregion

        #region Download

        /// <summary>
        /// Downloads into any destination file system, with this FTP session as the source. No
        /// search-file list is passed, so the files come from remotePath or remoteFilesToTransfer.
        /// </summary>
        public FileSystemTransferStatistics Download(string remotePath,
            bool includeBaseDirectory, IEnumerable remoteFilesToTransfer,
            FileSystem destinationFileSystem, string destinationDirectoryPath,
            TransferOptions options, int threads, bool waitForThreads)
        {
            FileSystemTransferOperationInputValidate(
                remotePath, remoteFilesToTransfer, destinationFileSystem,
                destinationDirectoryPath, "destinationDirectoryPath", options, threads);

            return TransferSyncBase(this, remotePath, includeBaseDirectory, remoteFilesToTransfer,
                null, destinationFileSystem, destinationDirectoryPath,
                options, threads, waitForThreads, null);
        }

        public FileSystemTransferStatistics Download(string remotePath,
            bool includeBaseDirectory, IEnumerable remoteFilesToTransfer,
            string localPath, TransferOptions options, int threads, bool waitForThreads)
        {
            // The disk file system is created before validation because localPath is checked by
            // that file system's own path rules.
            FileSystem fileSystem = new DiskFileSystem();
            FileSystemTransferOperationInputValidate(remotePath, remoteFilesToTransfer,
                fileSystem, localPath, "localPath", options, threads);

            return TransferSyncBase(this, remotePath, includeBaseDirectory, remoteFilesToTransfer,
                null, fileSystem, localPath, options, threads, waitForThreads, null);
        }

        public FileSystemTransferStatistics Download(IEnumerable remoteFilesToTransfer,
            string localPath, TransferOptions options, int threads, bool waitForThreads)
        {
            // A null remotePath and includeBaseDirectory set to false mean only the listed items
            // are transferred, not a directory tree.
            return Download(null, false, remoteFilesToTransfer, localPath, options, threads, waitForThreads);
        }

        public FileSystemTransferStatistics Download(string remotePath,
            string localPath, TransferOptions options, int threads, bool waitForThreads)
        {
            // PrepareRemotePathForClone may rewrite remotePath, and its return value decides
            // whether the base directory itself is copied. It must run before the path is passed
            // on.
            bool includeBaseDirectory = PrepareRemotePathForClone(ref remotePath);
            return Download(remotePath, includeBaseDirectory, null,
                localPath, options, threads, waitForThreads);
        }

        public FileSystemTransferStatistics Download(string remotePath,
            string localPath, int threads, bool waitForThreads)
        {
            // Without caller options, the download uses TransferOptions with a null first argument
            // and FileOverwriteMode.Update.
            TransferOptions options = new TransferOptions(null, FileOverwriteMode.Update);
            bool includeBaseDirectory = PrepareRemotePathForClone(ref remotePath);
            return Download(remotePath, includeBaseDirectory, null,
                localPath, options, threads, waitForThreads);
        }

        public FileSystemTransferStatistics Download(SearchFileList fileList, string localPath)
        {
            // The defaults here are Update overwrite mode, 0 threads and waitForThreads set to
            // false, passed to the SearchFileList overload.
            TransferOptions options = new TransferOptions();
            options.FileOverwriteMode = FileOverwriteMode.Update;
            return Download(fileList, localPath, options, 0, false);
        }

        /// <summary>
        /// Same route as above but with the caller's options, still passing 0 threads and
        /// waitForThreads set to false.
        /// </summary>
        public FileSystemTransferStatistics Download(SearchFileList fileList,
            string localPath, TransferOptions options)
        {
            return Download(fileList, localPath, options, 0, false);
        }

        #endregion



        #endregion
    }

    #endregion
}
