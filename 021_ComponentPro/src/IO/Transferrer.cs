namespace ComponentPro.IO
{
    public abstract partial class Transferrer
    {
        /// <summary>
        /// Sets up the destination of the specified item before it is processed.
        /// </summary>
        /// <param name="file">The file or directory to transfer.</param>
        /// <param name="threadInfo">The thread that processes the item.</param>
        internal abstract void InitializeDestinationFileInfo(ProgressFileItem file, TransferThreadInfo threadInfo);

        /// <summary>
        /// Returns the file system that the specified thread uses for the source or the destination.
        /// </summary>
        /// <param name="fileSystem">The original file system.</param>
        /// <param name="threadInfo">The thread that processes the item.</param>
        /// <param name="forSource">true for the source file system; false for the destination file system.</param>
        internal abstract FileSystem InitializeFileSystem(FileSystem fileSystem, TransferThreadInfo threadInfo, bool forSource);
    }
}
