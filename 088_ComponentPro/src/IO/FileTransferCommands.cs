/*
 * Three commands for a transfer: create a directory, delete an empty directory, and delete a file.
 * Each passes its base class an error message format, its progress, done and failed transfer
 * states, a confirm reason and an exception status, then overrides DoWork with one synchronous
 * FileSystem call. Each DoWork reads _fullPath after base.DoWork has run. The one exception is the
 * ensure-created branch, which assigns _fullPath from FullPath itself.
 */
using System.IO;
using System.Security;
using ComponentPro;
using ComponentPro.Compatibility;
using ComponentPro.IO.Properties;

namespace ComponentPro.IO {
    sealed class CreateEmptyDirectoryCommand : FileSystemCommand
    {
        /// <summary>
        /// CreateRecursive treats an existing directory as already done. EnsureCreatedRecursive
        /// hands the whole job to EnsuresDirectoryCreatedSync. Any other value, including the
        /// default 0, always calls CreateDirectorySync with no existence check.
        /// </summary>
        internal enum CreateMethod
        {
            CreateRecursive = 1,
            EnsureCreatedRecursive = 2
        }

        private CreateMethod _method;

        public CreateEmptyDirectoryCommand(string path, bool isAutoRun, AsyncOperation asyncOp, FileSystem fileSys, ProgressFileItem fileProgInfo, CreateMethod method)
            : base(path, "Unable to create empty directory '{0}'.", false, isAutoRun, asyncOp, fileSys, fileProgInfo, TransferConfirmNextActions.Rename, TransferState.CreatingDirectory, TransferState.DirectoryCreated, TransferState.DirectoryCreationFailed, TransferConfirmReason.DirectoryCreationFailed, FileSystemExceptionStatus.CannotCreateDirectory)
        {
            _method = method;
        }

        public override void AdjustTransferState(string path)
        {
            FileSystem.AdjustState(asyncOperation, _isSource, path);
        }


        public override CommandResult DoWork()
        {
            // A false result from CheckState aborts before any file system call is made.
            if (!FileSystem.CheckState(asyncOperation, _isSource, fileProgressInfo))
                return CommandResult.Abort;

            if (_method == CreateMethod.EnsureCreatedRecursive)
            {
                _fullPath = FullPath;
                // When EnsuresDirectoryCreatedSync returns false, control falls through and DoWork
                // returns Done instead of OperationComplete.
                if (FileSystem.EnsuresDirectoryCreatedSync(_fullPath, asyncOperation, fileProgressInfo))
                    return CommandResult.OperationComplete;
            }
            else
            {
                base.DoWork();
                // Under CreateRecursive, an existing directory returns OperationComplete and
                // CreateDirectorySync is skipped.
                if (_method == CreateMethod.CreateRecursive && FileSystem.DirectoryExistsSync(_fullPath, fileProgressInfo))
                    return CommandResult.OperationComplete;
                FileSystem.CreateDirectorySync(_fullPath, asyncOperation, fileProgressInfo);
            }

            return CommandResult.Done;
        }
    }


    sealed class DeleteEmptyDirectoryCommand : FileSystemCommand
    {
        /// <summary>
        /// isDestination picks the destination or source set of deleting, deleted and failed
        /// states, so one class serves both sides of a transfer.
        /// </summary>
        public DeleteEmptyDirectoryCommand(string path,
            bool isAutoRun,
            AsyncOperation asyncOp,
            FileSystem fileSys,
            ProgressFileItem fileProgInfo,
            bool isDestination)
            : base(path, "Unable to delete empty directory '{0}'.", false, isAutoRun, asyncOp, fileSys, fileProgInfo, 0, isDestination ? TransferState.DeletingDestDirectory : TransferState.DeletingSourceDirectory, isDestination ? TransferState.DestDirectoryDeleted : TransferState.SourceDirectoryDeleted, isDestination ? TransferState.DestDirectoryDeletionFailed : TransferState.SourceDirectoryDeletionFailed, TransferConfirmReason.EmptyDirectoryDeletionFailed, FileSystemExceptionStatus.CannotDeleteDirectory)
        {
        }

        public override CommandResult DoWork()
        {
            base.DoWork();
            FileSystem.DeleteDirectorySync(_fullPath, asyncOperation, fileProgressInfo);
            return CommandResult.Done;
        }
    }

    sealed class DeleteFileCommand : FileSystemCommand
    {
        public DeleteFileCommand(string path,
            bool isAutoRun,
            AsyncOperation asyncOp,
            FileSystem fileSys,
            ProgressFileItem fileProgInfo)
            : base(path, "Unable to delete file '{0}'.", true, isAutoRun, asyncOp, fileSys, fileProgInfo, 0, TransferState.DeletingFile, TransferState.FileDeleted, TransferState.FileDeletionFailed, TransferConfirmReason.FileDeletionFailed, FileSystemExceptionStatus.CannotDeleteFile)
        {
        }

        public override CommandResult DoWork()
        {
            base.DoWork();

            try
            {
                FileSystem.DeleteFileSync(_fullPath, asyncOperation, fileProgressInfo);
            }
            catch
            {
                // The ReadOnly check needs both the disk-compatible interface, to reset
                // attributes, and a file info object.
                IDiskCompatibleFileSystem sys = FileSystem as IDiskCompatibleFileSystem;
                FileInfoBase info;
                // During an async operation the cached source or destination info is chosen by
                // _isSource. Otherwise the item is looked up again by path.
                if (asyncOperation != null)
                {
                    if (_isSource)
                        info = asyncOperation.SourceFileInfo;
                    else
                        info = asyncOperation.DestinationFileInfo;
                }
                else
                    info = FileSystem.GetItemInfo(_fullPath);
                // Only a read-only file is retried, and only once. If the second DeleteFileSync
                // fails, its exception propagates. In every other case the bare throw rethrows the
                // original exception with its stack intact.
                if (sys != null && info != null && (info.Attributes & FileAttributes.ReadOnly) != 0)
                {
                    // If DeleteFile fail, try to remove the ReadOnly attribute first and then delete the file.
                    sys.SetAttributesSync(info, FileAttributes.Normal, fileProgressInfo);
                    FileSystem.DeleteFileSync(_fullPath, asyncOperation, fileProgressInfo);
                }
                else
                    throw;
            }


            return CommandResult.Done;
        }
    }
}
