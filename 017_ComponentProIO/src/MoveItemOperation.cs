using System;
using System.IO;
using ComponentPro.IO.LongPath;
using System.ComponentModel;

namespace ComponentPro.IO
{
    /// <summary>
    /// Moves a file or directory. When overwrite is set, the existing destination is removed first.
    /// </summary>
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
                // A directory destination is deleted recursively with symlinks skipped. If fewer
                // items were processed than were found, the move is abandoned and false is
                // returned.
                if (this.ProgressItem.SourceFileInfo.IsDirectory)
                {
                    FileSystemTransferStatistics stats = OwnerFileSystem.c_HFM(this.ProgressItem.DestinationFileInfo.FullName, false, RecursionMode.Recursive, true, null, SymlinksResolveAction.Skip, 0, false, AsyncOperation);
                    if (stats.TotalDirectories + stats.TotalFiles > stats.DirectoriesTransferred + stats.FilesTransferred)
                    {
                        return false;
                    }
                }
                else if (!ComponentPro.IO.FileSystem.c_LGM(new DeleteFileOperation(this.ProgressItem.DestinationFileInfo.FullName, false, AsyncOperation, OwnerFileSystem, this.ProgressItem)))
                {
                    return false;
                }
            }
            OwnerFileSystem.c_NGM(sourcePath, destinationPath, ProgressItem, AsyncOperation);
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

        public override AbstractFileInfo CreateItemInfo(bool forSource)
        {
            if (forSource)
            {
                // The attributes are left at their default because the code does not know whether
                // the path is a file or a directory.
                return OwnerFileSystem.CreateFileInfo(sourcePath, default(FileAttributes), -1L, DateTime.MinValue);
            }
            return OwnerFileSystem.CreateFileInfo(destinationPath, default(FileAttributes), -1L, DateTime.MinValue);
        }

        private string sourcePath;

        private string destinationPath;

        private bool overwrite;
    }
}
