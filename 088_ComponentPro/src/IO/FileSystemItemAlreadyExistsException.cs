/*
 * Reports that a file or directory already exists, choosing the message and the FileAlreadyExists
 * or DirectoryAlreadyExists status from whether the item is a file. The item becomes SourceItem.
 */
namespace ComponentPro.IO {
    public sealed class FileSystemItemAlreadyExistsException : FileSystemException {
        public FileSystemItemAlreadyExistsException(FileInfoBase item) : base(string.Format(item.IsFile ? "File '{0}' already exists." : "Directory '{0}' already exists.", item.FullName), null, item.IsFile ? FileSystemExceptionStatus.FileAlreadyExists : FileSystemExceptionStatus.DirectoryAlreadyExists, item, null) {
        }
        /// <summary>
        /// Builds the item itself through fileSystem.CreateFileInfo, so fileSystem must be
        /// non-null.
        /// </summary>
        public FileSystemItemAlreadyExistsException(FileSystem fileSystem, string path, bool isFile) : base(string.Format(isFile ? "File '{0}' already exists." : "Directory '{0}' already exists.", path), null, isFile ? FileSystemExceptionStatus.FileAlreadyExists : FileSystemExceptionStatus.DirectoryAlreadyExists, fileSystem.CreateFileInfo(path, isFile), null) {
        }
    }
}
