/*
 * Declares every file system operation as abstract, with no fields or shared logic. A concrete
 * subclass must therefore supply copying, renaming, creating and deleting, listing, opening
 * streams, reading and writing node info, and its path semantics itself. Callers see only the
 * operations that IFileSystem defines.
 */
namespace ComponentPro
{
    internal abstract class NativeFileSystemBase : IFileSystem
    {
        #region Methods

        /// <inheritdoc />
        public abstract void CopyFile(string source, string destination);

        /// <inheritdoc />
        public abstract void CreateDirectory(string path);

        /// <inheritdoc />
        public abstract PathSemantics GetPathSemantics();

        /// <inheritdoc />
        public abstract void DeleteDirectory(string path);

        /// <inheritdoc />
        public abstract void DeleteFile(string path);

        /// <inheritdoc />
        public abstract NodeInfo GetNodeInfo(string path);

        /// <inheritdoc />
        public abstract ListEnumerator List(string path, string pattern);

        /// <inheritdoc />
        public abstract NodeStream OpenFile(string path, NodeFileMode mode, NodeFileAccess access);

        /// <inheritdoc />
        public abstract void RenameFile(string source, string destination);

        #endregion
        
        /// <inheritdoc />
        public abstract void SetNodeInfo(string path, NodeInfo nodeInfo);
    }
}
