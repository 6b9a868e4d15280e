/*
 * Gives Ftp its explicit IFileSystem members, each of which passes its arguments unchanged to the
 * FileSystem base member with the same name and parameter list, so code holding the interface sees
 * the base behaviour. It also defines private nested types used by the rest of Ftp: two enums, a
 * struct that pairs a byte count with a server reply, and transfer-confirm event data that retries
 * a permission change.
 */
using System;
using System.Threading.Tasks;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Diagnostics;
using ComponentPro.Net;

namespace ComponentPro.Net {
    /// <summary>
    /// Defines the FTP file system.
    /// </summary>
    public partial class Ftp : FileSystem, IRemoteFileSystem {

        #region Explicite Implementions

        /// <summary>
        /// Read-only through the interface; the value is the base class's UniqueId.
        /// </summary>
        int IFileSystem.UniqueId {
            get { return base.UniqueId; }
        }

        /// <summary>
        /// Both accessors go to the base property, so a value set through IFileSystem is the same
        /// one read through Ftp or FileSystem.
        /// </summary>
        int IFileSystem.ProgressInterval {
            get { return base.ProgressInterval; }
            set { base.ProgressInterval = value; }
        }

        /// <summary>
        /// Each MoveFilesAsync overload below forwards to the base overload whose parameters match,
        /// in the same order, and returns its task unchanged, including null arguments. These
        /// overloads take an IEnumerable of sources, while the later ones take a single source
        /// string.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(IEnumerable source, string destFolder, TransferOptions options, object userState) {
            return base.MoveFilesAsync(source, destFolder, options, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(IEnumerable source, string destFolder, TransferOptions options) {
            return base.MoveFilesAsync(source, destFolder, options);
        }

        Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string source, string destFolder, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completeHandler, object userState) {
            return base.MoveFilesAsync(source, destFolder, options, completeHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string source, string destFolder, TransferOptions options, object userState) {
            return base.MoveFilesAsync(source, destFolder, options, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string source, string destFolder, TransferOptions options) {
            return base.MoveFilesAsync(source, destFolder, options);
        }

        Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string source, string destFolder, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completeHandler, object userState) {
            return base.MoveFilesAsync(source, destFolder, completeHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string source, string destFolder, object userState) {
            return base.MoveFilesAsync(source, destFolder, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string source, string destFolder) {
            return base.MoveFilesAsync(source, destFolder);
        }

        /// <summary>
        /// These overloads pass the recursion flag, the action for existing files and the symlink
        /// action straight through to the base.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string source, string destFolder, bool recursive, FileExistsResolveAction fileExistsAction, SymlinksResolveAction symlinksAction, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completeHandler, object userState) {
            return base.MoveFilesAsync(source, destFolder, recursive, fileExistsAction, symlinksAction, completeHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string source, string destFolder, bool recursive, FileExistsResolveAction fileExistsAction, SymlinksResolveAction symlinksAction, object userState) {
            return base.MoveFilesAsync(source, destFolder, recursive, fileExistsAction, symlinksAction, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string source, string destFolder, bool recursive, FileExistsResolveAction fileExistsAction, SymlinksResolveAction symlinksAction) {
            return base.MoveFilesAsync(source, destFolder, recursive, fileExistsAction, symlinksAction);
        }

        /// <summary>
        /// These overloads filter the moved items with a SearchCondition handled entirely by the
        /// base overload.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string source, string destFolder, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completeHandler, object userState) {
            return base.MoveFilesAsync(source, destFolder, searchCondition, completeHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string source, string destFolder, SearchCondition searchCondition, object userState) {
            return base.MoveFilesAsync(source, destFolder, searchCondition, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string source, string destFolder, SearchCondition searchCondition) {
            return base.MoveFilesAsync(source, destFolder, searchCondition);
        }

        /// <summary>
        /// These overloads filter by a pattern string; the pattern is handed to the base as it is.
        /// </summary>
        Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string source, string destFolder, string searchPattern, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> completeHandler, object userState) {
            return base.MoveFilesAsync(source, destFolder, searchPattern, completeHandler, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string source, string destFolder, string searchPattern, object userState) {
            return base.MoveFilesAsync(source, destFolder, searchPattern, userState);
        }

        Task<FileSystemTransferStatistics> IFileSystem.MoveFilesAsync(string source, string destFolder, string searchPattern) {
            return base.MoveFilesAsync(source, destFolder, searchPattern);
        }

        /// <summary>
        /// Each event below adds to and removes from the base event of the same name. A handler
        /// attached through IFileSystem therefore joins the base event's invocation list and is
        /// removed from that same list.
        /// </summary>
        event TransferConfirmEventHandler IFileSystem.TransferConfirm {
            add { base.TransferConfirm += value; }
            remove { base.TransferConfirm -= value; }
        }

        /// <summary>
        /// Completion events for single-item operations; the generic argument of each handler type
        /// is the result type delivered to the handler.
        /// </summary>
        event AsyncCompletedEventHandler IFileSystem.CreateDirectoryCompleted {
            add { base.CreateDirectoryCompleted += value; }
            remove { base.CreateDirectoryCompleted -= value; }
        }

        event AsyncCompletedEventHandler IFileSystem.SetCurrentDirectoryCompleted {
            add { base.SetCurrentDirectoryCompleted += value; }
            remove { base.SetCurrentDirectoryCompleted -= value; }
        }

        event ExtendedAsyncCompletedEventHandler<string> IFileSystem.GetCurrentDirectoryCompleted {
            add { base.GetCurrentDirectoryCompleted += value; }
            remove { base.GetCurrentDirectoryCompleted -= value; }
        }

        event AsyncCompletedEventHandler IFileSystem.DeleteFileCompleted {
            add { base.DeleteFileCompleted += value; }
            remove { base.DeleteFileCompleted -= value; }
        }

        event ExtendedAsyncCompletedEventHandler<bool> IFileSystem.DirectoryExistsCompleted {
            add { base.DirectoryExistsCompleted += value; }
            remove { base.DirectoryExistsCompleted -= value; }
        }

        event ExtendedAsyncCompletedEventHandler<bool> IFileSystem.FileExistsCompleted {
            add { base.FileExistsCompleted += value; }
            remove { base.FileExistsCompleted -= value; }
        }

        event ExtendedAsyncCompletedEventHandler<DateTime> IFileSystem.GetLastWriteTimeCompleted {
            add { base.GetLastWriteTimeCompleted += value; }
            remove { base.GetLastWriteTimeCompleted -= value; }
        }

        event ExtendedAsyncCompletedEventHandler<long> IFileSystem.GetFileLengthCompleted {
            add { base.GetFileLengthCompleted += value; }
            remove { base.GetFileLengthCompleted -= value; }
        }

        event ExtendedAsyncCompletedEventHandler<AbstractFileInfo> IFileSystem.GetFileInfoCompleted {
            add { base.GetFileInfoCompleted += value; }
            remove { base.GetFileInfoCompleted -= value; }
        }

        event ExtendedAsyncCompletedEventHandler<FileInfoCollection> IFileSystem.ListDirectoryCompleted {
            add { base.ListDirectoryCompleted += value; }
            remove { base.ListDirectoryCompleted -= value; }
        }

        event ExtendedAsyncCompletedEventHandler<string[]> IFileSystem.ListNameCompleted {
            add { base.ListNameCompleted += value; }
            remove { base.ListNameCompleted -= value; }
        }

        event AsyncCompletedEventHandler IFileSystem.RenameCompleted {
            add { base.RenameCompleted += value; }
            remove { base.RenameCompleted -= value; }
        }

        event AsyncCompletedEventHandler IFileSystem.SetLastWriteTimeCompleted {
            add { base.SetLastWriteTimeCompleted += value; }
            remove { base.SetLastWriteTimeCompleted -= value; }
        }

        event ExtendedAsyncCompletedEventHandler<string> IFileSystem.GetFileChecksumCompleted {
            add { base.GetFileChecksumCompleted += value; }
            remove { base.GetFileChecksumCompleted -= value; }
        }

        event ExtendedAsyncCompletedEventHandler<long> IFileSystem.CopyToCompleted {
            add { base.CopyToCompleted += value; }
            remove { base.CopyToCompleted -= value; }
        }

        event ExtendedAsyncCompletedEventHandler<long> IFileSystem.CopyFromCompleted {
            add { base.CopyFromCompleted += value; }
            remove { base.CopyFromCompleted -= value; }
        }

        event ExtendedAsyncCompletedEventHandler<long> IFileSystem.GetDirectorySizeCompleted {
            add { base.GetDirectorySizeCompleted += value; }
            remove { base.GetDirectorySizeCompleted -= value; }
        }

        /// <summary>
        /// These completion events carry FileSystemTransferStatistics, the same result type as the
        /// tasks returned by the MoveFilesAsync overloads above.
        /// </summary>
        event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryCompleted {
            add { base.DeleteDirectoryCompleted += value; }
            remove { base.DeleteDirectoryCompleted -= value; }
        }

        event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> IFileSystem.DeleteFilesCompleted {
            add { base.DeleteFilesCompleted += value; }
            remove { base.DeleteFilesCompleted -= value; }
        }

        event AsyncCompletedEventHandler IFileSystem.SynchronizeCompleted {
            add { base.SynchronizeCompleted += value; }
            remove { base.SynchronizeCompleted -= value; }
        }

        /// <summary>
        /// Thread completion events subscribe to the base events in the same way as the events
        /// above.
        /// </summary>
        event ThreadsCompletedEventHandler IFileSystem.ThreadsCompleted {
            add { base.ThreadsCompleted += value; }
            remove { base.ThreadsCompleted -= value; }
        }

        event ThreadCompletedEventHandler IFileSystem.ThreadCompleted {
            add { base.ThreadCompleted += value; }
            remove { base.ThreadCompleted -= value; }
        }

        /// <summary>
        /// Progress reports come from the base event, so their rate follows the ProgressInterval
        /// forwarded above.
        /// </summary>
        event FileSystemProgressEventHandler IFileSystem.Progress {
            add { base.Progress += value; }
            remove { base.Progress -= value; }
        }

        event ExtendedAsyncCompletedEventHandler<FileInfoCollection> IFileSystem.SearchCompleted {
            add { base.SearchCompleted += value; }
            remove { base.SearchCompleted -= value; }
        }

        event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> IFileSystem.MoveFilesCompleted {
            add { base.MoveFilesCompleted += value; }
            remove { base.MoveFilesCompleted -= value; }
        }

        #endregion

        #region Internal Types

        /// <summary>
        /// Three states in order with values 0 to 2, the same numbering ClientInternal keeps as
        /// plain integers in _responseStatus.
        /// </summary>
        private enum ResponseState {
            None,
            FirstLine,
            MultiLine,
        }

        /// <summary>
        /// Thirty values, Operation00 to Operation29, declared in order, so each underlying integer
        /// equals its numeric suffix.
        /// </summary>
        private enum FtpOperation {
            Operation00,
            Operation01,
            Operation02,
            Operation03,
            Operation04,
            Operation05,
            Operation06,
            Operation07,
            Operation08,
            Operation09,
            Operation10,
            Operation11,
            Operation12,
            Operation13,
            Operation14,
            Operation15,
            Operation16,
            Operation17,
            Operation18,
            Operation19,
            Operation20,
            Operation21,
            Operation22,
            Operation23,
            Operation24,
            Operation25,
            Operation26,
            Operation27,
            Operation28,
            Operation29,
        }

        /// <summary>
        /// A value type, so assigning or passing it copies both fields; the response object itself
        /// is shared, not cloned.
        /// </summary>
        internal struct AsyncState {
            public long BytesSent;
            public FtpResponse SetPermResultResponse;

            /// <summary>
            /// Parsed on every read from the response Description through
            /// ModifyFilePermResponse.Parse. It needs SetPermResultResponse to be non-null, since a
            /// null reference there throws when Description is read.
            /// </summary>
            public string SetPermResult {
                get { return global::ModifyFilePermResponse.Parse(SetPermResultResponse.Description); }
            }

            /// <summary>
            /// Sets both fields in one step; the parameterless default leaves the response null and
            /// BytesSent at 0.
            /// </summary>
            public AsyncState(FtpResponse response, long bytesSent) {
                SetPermResultResponse = response;
                BytesSent = bytesSent;
            }
        }

        /// <summary>
        /// The base receives null for its first two arguments, true, the directory flag, default
        /// next actions and fixed state, reason and status values, so every instance describes the
        /// same kind of failure.
        /// </summary>
        private sealed class ConfirmFolderActionEventArgs : TransferConfirmEventArgs {
            /// <summary>
            /// Kept so that Retry can resend the same permission string.
            /// </summary>
            private string _permissions;

            public ConfirmFolderActionEventArgs(string permissions, bool isDirectory, AsyncOperation asyncOperation, FileSystem fileSystem, ProgressFileItem item) : base(null, null, true, isDirectory, asyncOperation, fileSystem, item, default(TransferConfirmNextActions), (TransferState)9, (TransferState)69, (TransferState)98, (TransferConfirmReason)10, (FileSystemExceptionStatus)11) {
                _permissions = permissions;
            }

            /// <summary>
            /// After the base retry logic runs, the permission change is started again with the
            /// stored permissions, the base's _details and _userState. It always returns true.
            /// </summary>
            public override bool Retry() {
                base.Retry();

                ((Ftp)_fs).ModifyFilePermissionsAsync(_details, _permissions, _userState);

                return true;
            }

            /// <summary>
            /// With _details of "docs/a.txt" the message reads "Unable to set file permissions file
            /// or directory 'docs/a.txt'.".
            /// </summary>
            public override string GenerateMessage() {
                return string.Format("Unable to {0} file or directory '{1}'.", "set file permissions", _details);
            }
        }

        #endregion

    }

}
