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
		bool cp;
		ExtendedAsyncCompletedEventHandler<long> ct;
		ExtendedAsyncCompletedEventHandler<long> cu;
		int d;
		ExtendedAsyncCompletedEventHandler<long> cv;
		ExtendedAsyncCompletedEventHandler<long> cw;
		ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> cy;
		ThrottledSecureShellChannel da;
		bool dc { get { return _authStatus != null; } set { _authStatus = value ? new SecureShellAuthentication() : null; } }
		string dd;
		int? de;
		WebProxyEx dg;
		SftpServerSession dh;
		int di;
		int? dj;
		bool dk;
		string dl;
		int e;
		int f;
		bool eg;
		internal SecureShellConnection SshConnection { get { return _driver; } }
		object[] em;
		object[] en;
		ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> ep;
	}
}
