/*
 * Deletes one file through the owner file system; if the first delete throws, it clears a
 * read-only attribute and retries once.
 */
using System.IO;
using System.ComponentModel;

namespace ComponentPro.IO
{
    internal sealed class DeleteFileOperation : SinglePathOperation
    {
        public DeleteFileOperation(string path, bool isSource, AsyncOperation asyncOperation, FileSystem fileSystem, ProgressFileItem progressItem) : base(path, "Unable to delete file '{0}'.", true, isSource, asyncOperation, fileSystem, progressItem, default(TransferConfirmNextActions), TransferState.DeletingFile, TransferState.FileDeleted, TransferState.FileDeletionFailed, TransferConfirmReason.FileDeletionFailed, FileSystemExceptionStatus.CannotDeleteFile)
        {
        }

        public override bool Execute()
        {
            base.Execute();
            try
            {
                OwnerFileSystem.DeleteFileSync(workingPath, ProgressItem, AsyncOperation);
            }
            catch
            {
                // The retry needs a file system that can set attributes and an item info. The info
                // comes from the progress item's source or destination side, chosen by isSource,
                // or is looked up by path when there is no progress item.
                IDiskCompatibleFileSystem diskCompatibleFileSystem = OwnerFileSystem as IDiskCompatibleFileSystem;
                FileInfoBase abstractFileInfo;
                if (ProgressItem != null)
                {
                    if (isSource)
                    {
                        abstractFileInfo = ProgressItem.SourceFileInfo;
                    }
                    else
                    {
                        abstractFileInfo = ProgressItem.DestinationFileInfo;
                    }
                }
                else
                {
                    abstractFileInfo = OwnerFileSystem.GetItemInfo(workingPath);
                }
                // Rethrows the original exception unchanged unless all three hold: attribute
                // support, a known info, and the ReadOnly flag set.
                if (diskCompatibleFileSystem == null || abstractFileInfo == null || (abstractFileInfo.Attributes & FileAttributes.ReadOnly) == 0)
                {
                    throw;
                }
                diskCompatibleFileSystem.SetAttributesSync(abstractFileInfo, FileAttributes.Normal, AsyncOperation);
                // A failure on this second attempt propagates to the caller with no further retry.
                OwnerFileSystem.DeleteFileSync(workingPath, ProgressItem, AsyncOperation);
            }
            return true;
        }
    }
}
