using ComponentPro.Net;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Represents the status of a mail client session.
	/// </summary>
	public class MailClientSessionStatus
	{
		private readonly bool connected;
		private readonly int nativeErrorCode;

		internal MailClientSessionStatus(bool connected, int nativeErrorCode)
		{
			this.connected = connected;
			this.nativeErrorCode = nativeErrorCode;
		}
		
		/// <summary>
		/// Gets a value indicating whether there is an active connection.
		/// </summary>
		public bool Connected
		{
			get {return connected;}
		}
		
		/// <summary>
		/// Gets a native error code reported after the disconnection.
		/// </summary>
		public int NativeErrorCode
		{
			get {return nativeErrorCode;}
		}
		
		/// <summary>
		/// Shared instance for an active connection with no error code. Its fields are readonly, so
		/// one object serves every caller.
		/// </summary>
		internal static readonly MailClientSessionStatus Connected_ = new MailClientSessionStatus(true, 0);
	}
}
