using System.Collections.Generic;

namespace ComponentPro.IO
{
    /// <summary>
    /// Specifies the action that occurs when a source file already exists in a destination folder.
    /// </summary>
    public enum FileExistsAction
    {
        /// <summary>
        /// A confirm dialog is displayed to let the user decide what action should be taken.
        /// </summary>
        Confirm,
        
        /// <summary>
        /// The existing file(s) are skipped.
        /// </summary>
        Skip,
        
        /// <summary>
        /// The source file(s) overwrite the existing file(s).
        /// </summary>
        Overwrite,
        
        /// <summary>
        /// The source file(s) overwrite the existing file(s) if they are older than those in the destination folder.
        /// </summary>
        OverwriteOlderFiles,
        
        /// <summary>
        /// The source file(s) overwrite the existing file(s) if they are different sizes from those in the destination folder.
        /// </summary>
        OverwriteFilesWithDifferentSizes,

        /// <summary>
        /// The source file(s) overwrite the existing file(s) if they have different checksums from those in the destination folder.
        /// </summary>
        OverwriteFilesWithDifferentChecksums,

        /// <summary>
        /// <para>The source file(s) overwrite the existing file(s) in terms of the FileInfo comparison result from the user's self-defined Comparer.</para>
        /// </summary>
        CustomCompare,

        /// <summary>
        /// <para>The source file(s) will resume the interrupted transfer operation.</para>
        /// </summary>
        ResumeFileTransfer,
    }
}
