using System;

namespace ComponentPro.Net
{
	/// <summary>
	/// Provides information about a <see cref="Ftp"/> session.
	/// </summary>
	[Serializable]
	public class FtpConnectionState
	{
		private readonly bool connected;
		private readonly int nativeErrorCode;

		/// <summary>
		/// Indicates whether a reply from the server is received when a connection is made to the server.
		/// </summary>
		public bool Connected
		{
			get { return connected; }
		}

		/// <summary>
		/// Gets the native FTP response code when an error occurs.
		/// </summary>
		public int NativeErrorCode
		{
			get { return nativeErrorCode; }
		}

		/// <summary>
		/// The error code is the FTP reply code; 0 is used together with a successful connection.
		/// </summary>
		internal FtpConnectionState(bool isConnected, int nativeErrorCode)
		{
			this.connected = isConnected;
			this.nativeErrorCode = nativeErrorCode;
		}

		internal static readonly FtpConnectionState Success = new FtpConnectionState(true, 0);

	}
}
