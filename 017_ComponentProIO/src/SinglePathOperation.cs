/*
 * Base for operations on one path. It keeps the item path, a message format, whether the item is a
 * file and whether it is the source side. Execute resolves workingPath, and subclasses call it
 * first and then pass that path to the file system. The path setters change itemPath only for the
 * matching side, while RenameItem replaces the path's final name.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace ComponentPro.IO
{
    internal abstract class SinglePathOperation : FileSystemOperation
    {
        public SinglePathOperation(string path, string errorFormat, bool isFile, bool isSource, AsyncOperation asyncOperation, FileSystem fileSystem, ProgressFileItem progressItem, TransferConfirmNextActions nextActions, TransferState startState, TransferState completedState, TransferState failedState, TransferConfirmReason confirmReason, FileSystemExceptionStatus exceptionStatus) : base(null, asyncOperation, fileSystem, progressItem, nextActions, startState, completedState, failedState, confirmReason, exceptionStatus)
        {
            itemPath = path;
            this.errorFormat = errorFormat;
            this.isFile = isFile;
            this.isSource = isSource;
        }

        public override bool Execute()
        {
            // A file system that works in the parent directory gets that parent made current and
            // only the name as workingPath; any other file system uses the full itemPath.
            if (OwnerFileSystem.WorksInParentDirectory)
            {
                string directory;
                string name;
                FileSystemPath.SplitPath(itemPath, OwnerFileSystem.DirectorySeparators, out directory, out name);
                // A relative parent is first combined with the current directory before it is made
                // current.
                if (!OwnerFileSystem.IsPathRooted(directory))
                {
                    directory = OwnerFileSystem.CombinePath(OwnerFileSystem.GetCurrentDirectorySync(AsyncOperation), directory);
                }
                // An empty parent leaves the current directory unchanged.
                if (directory.Length > 0)
                {
                    OwnerFileSystem.SetCurrentDirectorySync(directory, AsyncOperation);
                }
                workingPath = name;
            }
            else
            {
                workingPath = itemPath;
            }
            return true;
        }

        public override void SetSourcePath(string path)
        {
            if (isSource)
            {
                itemPath = path;
            }
        }

        public override void SetDestinationPath(string path)
        {
            if (!isSource)
            {
                itemPath = path;
            }
        }

        /// <summary>
        /// The parent part is kept whatever isSource is; only the final name changes.
        /// </summary>
        public override void RenameItem(string newName)
        {
            string directory;
            string name;
            FileSystemPath.SplitPath(itemPath, OwnerFileSystem.DirectorySeparators, out directory, out name);
            itemPath = OwnerFileSystem.CombinePath(directory, newName);
        }

        public override string GetErrorMessage()
        {
            return string.Format(errorFormat, itemPath);
        }

        /// <summary>
        /// Returns null when asked for the side this operation does not act on.
        /// </summary>
        public override FileInfoBase CreateItemInfo(bool forSource)
        {
            if (forSource != isSource)
            {
                return null;
            }
            return OwnerFileSystem.CreateFileInfo(itemPath, isFile);
        }

        protected internal string itemPath;

        private string errorFormat;

        private bool isFile;

        protected bool isSource;

        /// <summary>
        /// Holds nothing useful until Execute has run; the subclasses here either read it right
        /// after base.Execute or assign it themselves.
        /// </summary>
        protected string workingPath;
    }
}
