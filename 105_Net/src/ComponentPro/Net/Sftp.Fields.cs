using System;
using System.ComponentModel;
using System.Text;
using ComponentPro.IO;

namespace ComponentPro.Net
{
	// The given Sftp pieces and ComponentPro.Net.SftpNetClient.cs name the client's fields by short names that no file declares;
	// Sftp.cs declares the same fields under readable names. Where a readable twin stands, the short name is a
	// property over it, so that both halves read and write one value; the others are declared here with the types
	// their uses demand.
	public partial class Sftp
	{
		readonly string a = "Sftp";
		string c { get { return _ServerName; } set { _ServerName = value; } }
		RemoteFileSystemState cf { get { return _state; } set { _state = value; } }
		bool cp;
		EventHandler<ReconnectionErrorCheckingEventArgs> cq;
		EventHandler<ReconnectingEventArgs> cr;
		EventHandler<ReconnectedEventArgs> cs;
		ExtendedAsyncCompletedEventHandler<long> ct;
		ExtendedAsyncCompletedEventHandler<long> cu;
		int d;
		int cj { get { return _ServerPort; } set { _ServerPort = value; } }
		string ck { get { return _UserName; } set { _UserName = value; } }
		SearchCondition[] cm { get { return _AsciiFileSearchConditions; } set { _AsciiFileSearchConditions = value; } }
		int cn { get { return _FailureMaxRetires; } set { _FailureMaxRetires = value; } }
		int co { get { return _FailureDelay; } set { _FailureDelay = value; } }
		ExtendedAsyncCompletedEventHandler<long> cv;
		ExtendedAsyncCompletedEventHandler<long> cw;
		ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> cx;
		ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> cy;
		SecureShellChannel cz;
		ThrottledSecureShellChannel da;
		bool db { get { return _connected; } set { _connected = value; } }
		bool dc { get { return _authStatus != null; } set { _authStatus = value ? new SecureShellAuthentication() : null; } }
		string dd;
		int? de;
		Encoding df { get { return _Encoding; } set { _Encoding = value; } }
		WebProxyEx dg;
		SftpServerSession dh;
		int di;
		int? dj;
		bool dk;
		string dl;
		SftpServerBrand dm { get { return _serverBrand; } set { _serverBrand = value; } }
		RemoteServerOs dn { get { return _serverOs; } set { _serverOs = value; } }
		SecureShellConnection dp { get { return _driver; } set { _driver = value; } }
		ISocket dq { get { return _ShellChannel; } set { _ShellChannel = value; } }
		ISocket dr { get { return _MainChannel; } set { _MainChannel = value; } }
		object ds { get { return _lockObj; } }
		FileTransferType dt { get { return _tranferType; } set { _tranferType = value; } }
		SftpConfig du { get { return _Config; } set { _Config = value; } }
		ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> dv;
		AsyncCompletedEventHandler dw;
		AsyncCompletedEventHandler dx;
		int e;
		int f;
		int g { get { return _timeout; } set { _timeout = value; } }
		int ea { get { return _LingerTime; } set { _LingerTime = value; } }
		bool eb { get { return _useEventSelect; } set { _useEventSelect = value; } }
		ISocketFactory ec { get { return _socketFactory; } set { _socketFactory = value; } }
		int ed { get { return _globalCommandTimeoutMs; } set { _globalCommandTimeoutMs = value; } }
		bool ee { get { return _disabledConnectionCheck; } set { _disabledConnectionCheck = value; } }
		bool ef { get { return _reconnect; } set { _reconnect = value; } }
		bool eg;
		EventHandler<SftpListItemReceivedEventArgs> el;
		internal SecureShellConnection SshConnection { get { return dp; } }
		object[] em;
		object[] en;
		FileSystemFeatures eo { get { return _fileSystemFeatures; } set { _fileSystemFeatures = value; } }
		ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> ep;
	}
}
