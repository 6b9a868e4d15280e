using System;
using System.ComponentModel;
using System.Text;
using ComponentPro.IO;

namespace ComponentPro.Net
{
	// The fields of the client that the given Sftp pieces and ComponentPro.Net.SftpNetClient.cs use and no file declares
	// (those Sftp.cs declares are used under its names), with the types their uses demand.
	public partial class Sftp
	{
		readonly string objectName = "Sftp";
		bool encounteredFatalError;
		ExtendedAsyncCompletedEventHandler<long> _resumeUploadFileCompleted;
		ExtendedAsyncCompletedEventHandler<long> _resumeDownloadFileCompleted;
		int lastReconnectionTick;
		ExtendedAsyncCompletedEventHandler<long> _uploadFileCompleted;
		ExtendedAsyncCompletedEventHandler<long> _downloadFileCompleted;
		ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> _downloadCompleted;
		ThrottledSecureShellChannel throttledChannel;
		bool hasAuthentication { get { return _authStatus != null; } set { _authStatus = value ? new SecureShellAuthentication() : null; } }
		string homeDirectory;
		int? lastKeepAliveSent;
		WebProxyEx proxy;
		SftpServerSession sftpSession;
		int keepAliveRequestId;
		int? keepAliveRequestSent;
		bool ownsConnection;
		string currentDirectory;
		int maxDownloadSpeed;
		int maxUploadSpeed;
		bool fileSystemEnsured;
		internal SecureShellConnection SshConnection { get { return _driver; } }
		object[] connectArgs;
		object[] authArgs;
		ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> _setMultipleFilesAttributesCompleted;
	}
}
