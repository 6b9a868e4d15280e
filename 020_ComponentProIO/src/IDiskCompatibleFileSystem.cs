namespace ComponentPro.IO
{
    using System.IO;
    using System.ComponentModel;

    /// <summary>
    /// Provides methods to manipulate attributes of a FileInfoBase instance.
    /// </summary>
    public interface IDiskCompatibleFileSystem
    {
        /// <summary>
        /// Both overloads apply attributes immediately. The Sync variants additionally take an
        /// AsyncOperation, which ties the call to an asynchronous operation context supplied by the
        /// caller.
        /// </summary>
        void SetAttributes(FileInfoBase info, FileAttributes attributes);

        void SetAttributes(string file, FileAttributes attributes);

        void SetAttributesSync(string file, FileAttributes attributes, AsyncOperation asyncOp);

        void SetAttributesSync(FileInfoBase file, FileAttributes attributes, AsyncOperation asyncOp);
    }
}
