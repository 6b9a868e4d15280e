using System;

namespace ComponentPro.Net
{
	/// <summary>
	/// The exception that is thrown when a DNS operation fails.
	/// </summary>
	public class DnsException : Exception
	{
		/// <summary>
		/// Left at the enum's default value by the constructors that take only a message.
		/// </summary>
		private DnsExceptionStatus _status;

		/// <summary>
		/// Initializes a new instance of the <see cref="DnsException"/> class.
		/// </summary>
		public DnsException()
			: this(DnsExceptionStatus.GeneralFailure)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DnsException"/> class with the specified status.
		/// </summary>
		/// <param name="status">The exception status.</param>
		/// <param name="parameters">The message format parameters.</param>
		public DnsException(DnsExceptionStatus status, params object[] parameters)
			: base(GetMessage(status, parameters))
		{
			this._status = status;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DnsException"/> class with the specified message.
		/// </summary>
		/// <param name="message">The error message.</param>
		public DnsException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DnsException"/> class with the specified message and inner exception.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public DnsException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DnsException"/> class with the specified inner exception and status.
		/// </summary>
		/// <param name="innerException">The inner exception.</param>
		/// <param name="status">The exception status.</param>
		/// <param name="parameters">The message format parameters.</param>
		public DnsException(Exception innerException, DnsExceptionStatus status, params object[] parameters)
			: base(GetMessage(status, parameters), innerException)
		{
			this._status = status;
		}

		/// <summary>
		/// Only the default case has a placeholder; the other messages contain none, so parameters
		/// are ignored for them. An unknown status shows as its number, e.g. "Unrecognized
		/// Exception Status ('7').".
		/// </summary>
		private static string GetMessage(DnsExceptionStatus status, params object[] parameters)
		{
			switch (status)
			{
				case DnsExceptionStatus.MsgBufferError:
					return string.Format(null, "Unexpected violent reading message buffer.", parameters);
				case DnsExceptionStatus.NoAvailableDnsServers:
					return string.Format(null, "No available Dns servers or no internet connection.", parameters);
				case DnsExceptionStatus.GeneralFailure:
					return string.Format(null, "General failure.", parameters);
				case DnsExceptionStatus.AsyncError:
					return string.Format(null, "An asynchronous error occurred.", parameters);
				default:
					return string.Format(null, "Unrecognized Exception Status ('{0}').", new object[] { (int)status });
			}
		}

		/// <summary>
		/// Gets or sets the exception status.
		/// </summary>
		public DnsExceptionStatus Status
		{
			get { return this._status; }
			// Setting this does not change Message, which was fixed at construction.
			set { this._status = value; }
		}
	}
}
