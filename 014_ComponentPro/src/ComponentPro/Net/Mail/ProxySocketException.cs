using System;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Thrown by ProxySocket when a send, connect or proxy exchange fails; written from its callers.
	/// </summary>
	public class ProxySocketException : Exception
	{
		private readonly ProxySocketExceptionStatus _status;

		public ProxySocketException(string message, ProxySocketExceptionStatus status) : base(message)
		{
			_status = status;
		}

		public ProxySocketException(string message, ProxySocketExceptionStatus status, Exception innerException) : base(message, innerException)
		{
			_status = status;
		}

		/// <summary>
		/// Gets the reason of the failure.
		/// </summary>
		public ProxySocketExceptionStatus Status
		{
			get { return _status; }
		}
	}
}
