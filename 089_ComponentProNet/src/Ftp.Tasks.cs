/*
 * Adds an UploadAsync overload that copies from any source FileSystem to the server and raises the
 * upload completion event.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

using ComponentPro;
using ComponentPro.Net;
using ComponentPro.IO;
using ComponentPro.Exceptions;
using ComponentPro.Diagnostics;



namespace ComponentPro.Net
{
    public partial class Ftp
    {
        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourcePath, bool includeBaseDirectory,
            IEnumerable sourceFilesToTransfer, string remotePath, TransferOptions options, object userState = null)
        {
            // Uses OnUploadCompleted as the callback, so completion raises the upload completion
            // event.
            return UploadAsync(sourceFileSystem, sourcePath, includeBaseDirectory, sourceFilesToTransfer, remotePath, options,
                OnUploadCompleted, userState);
        }
    }
}
