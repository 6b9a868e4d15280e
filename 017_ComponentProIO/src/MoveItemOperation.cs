/*
 * Moves or renames one item from sourcePath to destinationPath on the owner file system. With
 * overwrite set, it first removes whatever sits at the progress item's destination: a whole tree
 * when the source is a directory, or a single file otherwise. If that removal is incomplete, it
 * returns false without renaming.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace ComponentPro.IO
{
    internal sealed class MoveItemOperation : FileSystemOperation
    {
        public MoveItemOperation(string sourcePath, string destinationPath, bool overwrite, AsyncOperation asyncOperation, FileSystem fileSystem, ProgressFileItem progressItem) : base(null, asyncOperation, fileSystem, progressItem, TransferConfirmNextActions.Rename, TransferState.MovingItem, TransferState.ItemMoved, TransferState.ItemMoveFailed, TransferConfirmReason.ItemMoveFailed, FileSystemExceptionStatus.CannotMoveItem)
        {
            this.sourcePath = sourcePath;
            this.destinationPath = destinationPath;
            this.overwrite = overwrite;
        }

        public override bool Execute()
        {
            if (overwrite)
            {
                // The overwrite path reads ProgressItem, so callers that set overwrite must supply
                // a progress item with both file infos.
                if (this.ProgressItem.SourceFileInfo.IsDirectory)
                {
                    FileSystemTransferStatistics stats = OwnerFileSystem.DeleteInternal(this.ProgressItem.DestinationFileInfo.FullName, true, null, true, new MultiFileOperationOptions(true, true, null, SymlinksResolveAction.Skip), 0, false, AsyncOperation);
                    // An incomplete deletion blocks the move: with 2 directories and 5 files found
                    // but only 6 items processed, 7 > 6 and Execute returns false.
                    if (stats.TotalDirectories + stats.TotalFiles > stats.DirectoriesProcessed + stats.FilesProcessed)
                    {
                        return false;
                    }
                }
                else if (!ComponentPro.IO.FileSystem.ExecCommand(new DeleteFileOperation(this.ProgressItem.DestinationFileInfo.FullName, false, AsyncOperation, OwnerFileSystem, this.ProgressItem)))
                {
                    // A false result from the nested file delete, run as its own destination-side
                    // operation, also stops before the rename.
                    return false;
                }
            }
            OwnerFileSystem.RenameSync(sourcePath, destinationPath, ProgressItem, AsyncOperation);
            return true;
        }

        public override void SetSourcePath(string path)
        {
            sourcePath = path;
        }

        public override void SetDestinationPath(string path)
        {
            destinationPath = path;
        }

        public override string GetErrorMessage()
        {
            return string.Format("Unable to move item '{0}' to '{1}'.", sourcePath, destinationPath);
        }

        /// <summary>
        /// Both infos are created with true as the second argument, even when the source is a
        /// directory.
        /// </summary>
        public override FileInfoBase CreateItemInfo(bool forSource)
        {
            if (forSource)
            {
                return OwnerFileSystem.CreateFileInfo(sourcePath, true);
            }
            return OwnerFileSystem.CreateFileInfo(destinationPath, true);
        }

        private string sourcePath;

        private string destinationPath;

        private bool overwrite;
    }
}
