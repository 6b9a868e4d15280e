using System;
using System.IO;
using System.ComponentModel;
using System.Xml.Serialization;


namespace ComponentPro.IO
{
    public interface IDiskCompatibleFileSystem
    {
        /// <summary>
        /// Overloads take either a FileInfoBase or a path string for the same item.
        /// </summary>
        void SetAttributes(FileInfoBase info, FileAttributes attributes);

        void SetAttributes(string file, FileAttributes attributes);

        /// <summary>
        /// Sync variants take an AsyncOperation so a caller running them on a worker thread can
        /// pass its operation context.
        /// </summary>
        void SetAttributesSync(string file, FileAttributes attributes, AsyncOperation asyncOp);

        void SetAttributesSync(FileInfoBase file, FileAttributes attributes, AsyncOperation asyncOp);
    }

    [Flags]
    public enum FileSystemFeatures
    {
        /// <summary>
        /// Flag values are distinct powers of two so features can be combined with bitwise OR and
        /// tested with HasFlag.
        /// </summary>
        DiskFileSystemCompatible =
            1, // Sync or async methods in DiskFileSystem can be called on an instance of this class

        DirectFileCopyFromDiskFileSystem = 2, // Local drive and this drive have fast file copy.

        ReconnectAfterCancel = 4, // Reconnect to the server after a task was canceled

        ListDirectory = 8, // Get an array of top level items in the specified directory

        CopyFileFromAnotherFileSystem = 16, // Copy file from another file system

        CopyFileToAnotherFileSystem = 32, // Copy file to another file system

        ResolveSymlink = 64, // resolve symbolic links to find out the target item

        ResumeCopyFrom = 128, // resume copy from at the specified location

        ResumeCopyTo = 256, // resume copy to at the specified location

        RequirePathNormalization = 512, // Normalize path before sending operation requests

        MultipleOperationOnSingleInstance = 1024, // Execute multiple operations on an instance (Concurrent, Async, etc)

        InMemory = 2048, //Files and folders are always in memory

        /// <summary>
        /// Bits 4096 and 8192 are not defined here, so this jumps straight to 16384.
        /// </summary>
        SameSystemFileCopy = 16384, // Transfer a file to another location on the same file system instance
    }
}
