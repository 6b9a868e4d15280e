using System.ComponentModel;

namespace ComponentPro.IO
{
    /// <summary>
    /// The useFullPath flag selects between creating from the full path with EnsuresDirectoryCreatedSync, and the base
    /// working-directory handling followed by CreateDirectorySync.
    /// </summary>
    internal sealed class CreateDirectoryOperation : SinglePathOperation
    {
        /// <summary>
        /// The confirm reason passed here is DirectoryCreationFailed, as this operation creates a
        /// directory.
        /// </summary>
        public CreateDirectoryOperation(string path, bool isSource, AsyncOperation asyncOperation, FileSystem fileSystem, ProgressFileItem progressItem, bool useFullPath) : base(path, "Unable to create empty directory '{0}'.", false, isSource, asyncOperation, fileSystem, progressItem, TransferConfirmNextActions.Rename, TransferState.CreatingDirectory, TransferState.DirectoryCreated, TransferState.DirectoryCreationFailed, TransferConfirmReason.DirectoryCreationFailed, FileSystemExceptionStatus.CannotCreateDirectory)
        {
            this.useFullPath = useFullPath;
        }

        public override bool Execute()
        {
            if (useFullPath)
            {
                workingPath = itemPath;
                OwnerFileSystem.EnsuresDirectoryCreatedSync(workingPath, ProgressItem, AsyncOperation);
            }
            else
            {
                base.Execute();
                OwnerFileSystem.CreateDirectorySync(workingPath, ProgressItem, AsyncOperation);
            }
            return true;
        }

        private bool useFullPath;
    }
}
