using System.Runtime.CompilerServices;

// The Sftp unit (ComponentPro.Sftp) derives Sftp from FileSystem and overrides its protected internal members.
[assembly: InternalsVisibleTo("ComponentPro.Sftp")]
[assembly: InternalsVisibleTo("ComponentPro.Sftp.Tests")]

namespace ComponentPro.IO
{
    public abstract partial class FileSystem
    {
        /// <summary>
        /// The transfer the Sftp client's Upload and Download methods start: the items of a folder, a list or a
        /// search result, from one file system into a folder of another.
        /// </summary>
        internal static FileSystemTransferStatistics Main_Transfer(FileSystem sourceFileSystem, string sourcePath, bool includeBaseDirectory,
            System.Collections.IEnumerable sourceFilesToTransfer, SearchFileList fileList, FileSystem destinationFileSystem,
            string destinationDirectoryPath, TransferOptions options, int threads, bool waitForThreads, System.ComponentModel.AsyncOperation asyncOp)
        {
            return TransferFilesInternal(sourceFileSystem, null, sourcePath, includeBaseDirectory, sourceFilesToTransfer ?? fileList,
                destinationFileSystem, destinationDirectoryPath, options, threads, waitForThreads, asyncOp);
        }

        /// <summary>
        /// A path that ends with a separator names a folder's contents: the separator is taken off and false is
        /// returned (the folder itself is left out of the transfer); any other path gives true.
        /// </summary>
        internal bool SetupEndsWithDirectorySeparator(ref string path)
        {
            if (path != null && path.Length > 1 && System.Array.IndexOf(DirectorySeparators, path[path.Length - 1]) >= 0)
            {
                path = path.TrimEnd(DirectorySeparators);
                return false;
            }
            return true;
        }
    }
}
