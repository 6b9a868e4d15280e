/*
 * Immutable result of a connection attempt: whether it connected, plus a native error code.
 */
namespace ComponentPro.Net.Mail
{
	public class SmtpConnectionState
	{
		public bool Connection
		{
			get
			{
				return _connection;
			}
		}

		public int NativeErrorCode
		{
			get
			{
				return _nativeErrorCode;
			}
		}

		internal SmtpConnectionState(bool connection, int errorCode)
		{
			_connection = connection;
			_nativeErrorCode = errorCode;
		}

		private readonly bool _connection;

		private readonly int _nativeErrorCode;

		/// <summary>
		/// Shared instance for a successful attempt, connected with error code 0.
		/// </summary>
		internal static readonly SmtpConnectionState Success = new SmtpConnectionState(true, 0);
	}
}
