/*
 * Deletes a single file as one operation step, and when the first attempt throws on a
 * disk-compatible file system because the file carries the ReadOnly attribute, clears that
 * attribute and tries exactly once more.
 */
using System.ComponentModel;
using System.IO;

namespace ComponentPro.IO
{
    sealed class DeleteFileOperation : c_K
    {
        /// <summary>
        /// Passes the delete-specific error text, transfer states, confirm reason and exception
        /// status to the base class; the next-actions argument is left at its default.
        /// </summary>
        public DeleteFileOperation(string path, bool isSourceItem, AsyncOperation asyncOperation, FileSystem fileSystem, ProgressFileItem progressItem) :
            base(path, ErrorMessages.CannotDeleteFile, true, isSourceItem, asyncOperation, fileSystem, progressItem, default(TransferConfirmNextActions), TransferState.DeletingFile, TransferState.FileDeleted, TransferState.FileDeletionFailed, TransferConfirmReason.FileDeletionFailed, FileSystemExceptionStatus.CannotDeleteFile)
        {
        }

        public override bool c_SJA()
        {
            base.c_SJA();
            try
            {
                c_F.c_OAA(c_DMA, c_OJA, c_FAA);
            }
            catch
            {
                IDiskCompatibleFileSystem diskFileSystem = c_F as IDiskCompatibleFileSystem;
                AbstractFileInfo SourceOrDestinationFileInfo;

                if (c_OJA != null)
                {
                    // c_GMA selects whether the source or the destination file info of c_OJA is
                    // checked.
                    if (c_GMA)
                        SourceOrDestinationFileInfo = c_OJA.SourceFileInfo;
                    else
                        SourceOrDestinationFileInfo = c_OJA.DestinationFileInfo;
                }
                else
                    SourceOrDestinationFileInfo = c_F.GetFileInfo(c_DMA);

                if (diskFileSystem != null &&
                    SourceOrDestinationFileInfo != null &&
                    SourceOrDestinationFileInfo.Attributes.HasFlag(System.IO.FileAttributes.ReadOnly))
                {
                    diskFileSystem.SetFileAttributesSync(SourceOrDestinationFileInfo,
                        System.IO.FileAttributes.Normal, c_FAA);
                    // A failure of this second attempt is not caught here and propagates to the
                    // caller.
                    c_F.c_OAA(c_DMA, c_OJA, c_FAA);
                }
                else
                    throw;
            }

            return true;
        }
    }
}
