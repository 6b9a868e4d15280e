/*
 * Adds FTP-specific nested members to Ftp. The IFileSystem move-completed event is routed to the
 * base class event. ResponseWithOffset pairs a parsed server reply with a long offset.
 * FileItemChmodOperation performs the per-item step of a permission change, and two private enums
 * name the connection and client states.
 */
using System.ComponentModel;
using System.Globalization;
using ComponentPro.IO;

namespace ComponentPro.Net
{
    /// <summary>
    /// Ftp allows you to transfer files and directories directly from your application using FTP/SSL.
    /// </summary>
    public partial class Ftp : FileSystem, IRemoteFileSystem
    {
        /// <summary>
        /// Explicit implementation, so callers holding the object as IFileSystem subscribe to and
        /// unsubscribe from the same handler list as base.MoveFilesCompleted.
        /// </summary>
        event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> IFileSystem.MoveFilesCompleted
        {
            add { base.MoveFilesCompleted += value; }
            remove { base.MoveFilesCompleted -= value; }
        }

        internal struct ResponseWithOffset
        {
            public long Offset;
            public FtpResponse Response;

            /// <summary>
            /// Converts the reply's description bytes to text on every read; nothing is cached.
            /// </summary>
            public string Description => ComponentProStringUtility.BytesToString(Response.Description);

            public ResponseWithOffset(FtpResponse response, long offset)
            {
                Response = response;
                Offset = offset;
            }
        }

        private sealed class FileItemChmodOperation : ProgressFileItemOperation
        {
            private string _permissions;

            /// <summary>
            /// Passes null for the first two base arguments and fixes the item's state progression
            /// to ProcessingFile, SettingFilePermissions, FilePermissionsSet. FileItemChmodError
            /// serves as both the confirm reason and the exception status if the step fails.
            /// </summary>
            public FileItemChmodOperation(string permissions, bool enableEvents, AsyncOperation userOperation, FileSystem fileSystem, ProgressFileItem progressItem) : base(null, null, true, enableEvents, userOperation, fileSystem, progressItem, TransferConfirmNextActions.None, TransferState.ProcessingFile, TransferState.SettingFilePermissions, TransferState.FilePermissionsSet, TransferConfirmReason.FileItemChmodError, FileSystemExceptionStatus.FileItemChmodError)
            {
                _permissions = permissions;
            }

            public override bool PerformSingleStep()
            {
                // The base step runs first, then the permission string is applied to the source
                // path through the owning instance; the cast requires FileSystem to be an Ftp.
                base.PerformSingleStep();
                ((Ftp) this.FileSystem).SetFilePermissionsCore(this.SourceItemPath, _permissions, this.UserOperation);
                return true;
            }

            public override string GetFailureDescription()
            {
                return string.Format(CultureInfo.InvariantCulture, "Unable to {0} file or directory '{1}'.", "set file permissions", this.SourceItemPath);
            }
        }

        private enum FtpConnectionState
        {
            Offline,
            Connecting,
            Connected
        }

        private enum FtpClientStatus
        {
            None,
            ConnectionClosed,
            CommandChannelOutOfSync,
            DownloadReceive,
            UploadSend,
            ListSendRequest,
            ListReceiveData,
            ListReceiveResponse,
            RetrieveChar,
            RetrieveReceiveString,
            RetrieveReceiveStringLines,
            RetrieveReceiveStringAll,
            ConnectingToDirect,
            ConnectingToMainServer,
            ConnectionEstablished,
            ConnectingToDataServer,
            ConnectionClosing,
            WaitingPort,
            AborSend,
            NoopSendReceive,
            FeatSendReceive,
            ReceiveFeatures,
            SystSendReceive,
            PwdSendReceive,
            CwdSendReceive,
            TypeSendReceive,
            PasvSendReceive,
            PortSendReceive,
            SizeSendReceive,
            Ready
        }
    }
}
