/*
 * Deletes one directory through the owner file system's DeleteDirectorySync, after the base
 * single-path step has resolved the working path.
 */
using System.ComponentModel;

namespace ComponentPro.IO
{
    internal sealed class DeleteEmptyDirectoryOperation : SinglePathOperation
    {
        /// <summary>
        /// emptyingDirectory only swaps which start, completed and failed states are reported; the
        /// confirm reason, exception status and message stay the same.
        /// </summary>
        public DeleteEmptyDirectoryOperation(string path, bool isSource, AsyncOperation asyncOperation, FileSystem fileSystem, ProgressFileItem progressItem, bool emptyingDirectory) : base(path, "Unable to delete empty directory '{0}'.", false, isSource, asyncOperation, fileSystem, progressItem, default(TransferConfirmNextActions), emptyingDirectory ? TransferState.EmptyingDirectory : TransferState.DeletingEmptyDirectory, emptyingDirectory ? TransferState.DirectoryEmptied : TransferState.EmptyDirectoryDeleted, emptyingDirectory ? TransferState.DirectoryEmptyingFailed : TransferState.EmptyDirectoryDeletionFailed, TransferConfirmReason.EmptyDirectoryDeletionFailed, FileSystemExceptionStatus.CannotDeleteDirectory)
        {
        }

        public override bool Execute()
        {
            // The base step must run first so that workingPath is set for the call to DeleteDirectorySync.
            base.Execute();
            OwnerFileSystem.DeleteDirectorySync(workingPath, ProgressItem, AsyncOperation);
            // Returns true whenever no exception escapes; a failed deletion shows up only as an
            // exception.
            return true;
        }
    }
}
