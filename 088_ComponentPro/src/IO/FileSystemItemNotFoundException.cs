/*
 * Reports a missing file or directory. The message wording depends on the item kind, but the
 * status is FileOrDirectoryNotFound in every case.
 */
namespace ComponentPro.IO {
    public class FileSystemItemNotFoundException : FileSystemException {
        /// <summary>
        /// item must be non-null, because IsFile and FullName are read while building the message.
        /// </summary>
        public FileSystemItemNotFoundException(FileInfoBase item) : base(string.Format(item.IsFile ? "File '{0}' not found." : "Directory '{0}' not found.", item.FullName), null, FileSystemExceptionStatus.FileOrDirectoryNotFound, item, null) {
        }
        public FileSystemItemNotFoundException(FileSystem fileSystem, string path, bool isFile) : base(string.Format(isFile ? "File '{0}' not found." : "Directory '{0}' not found.", path), null, FileSystemExceptionStatus.FileOrDirectoryNotFound, fileSystem.CreateFileInfo(path, isFile), null) {
        }
        /// <summary>
        /// Takes only a path, so no SourceItem is attached and the message names neither file nor
        /// directory.
        /// </summary>
        public FileSystemItemNotFoundException(string path) : base(string.Format("File or directory '{0}' not found.", path), FileSystemExceptionStatus.FileOrDirectoryNotFound) {
        }
    }
}
