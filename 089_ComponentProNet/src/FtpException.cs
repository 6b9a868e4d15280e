namespace ComponentPro.Net
{
	using System;
	using System.Net.Sockets;
	using System.Security.Permissions;
	/// <summary>
	/// Represents an FTP exception.
	/// </summary>
	public class FtpException : Exception
	{
		/// <summary>
		/// Set once at construction; a wrapping constructor copies it rather than recomputing it.
		/// </summary>
		private readonly FtpExceptionStatus fStatus;
		private readonly FtpResponse fResponse;
		/// <summary>
		/// Not readonly because the transfer code may update the byte count after the exception is
		/// created.
		/// </summary>
		private long fTransferred;
		internal FtpException(FtpException e, string message)
			: base(message, e)
		{
			// Copies status, response and byte count from the wrapped exception so a rethrow with
			// a new message keeps the original classification and progress.
			fStatus = e.fStatus;
			fResponse = e.fResponse;
			fTransferred = e.fTransferred;
		}

		internal FtpException(FtpException e)
			: this(e, e.Message)
		{ }

		/// <summary>
		/// Gets the status of the exception.
		/// </summary>
		public FtpExceptionStatus Status
		{
			get { return fStatus; }
		}

		/// <summary>
		/// Gets the response received from the server.
		/// </summary>
		public FtpResponse Response
		{
			get { return fResponse; }
		}

		/// <summary>
		/// Gets the approximate number of bytes transferred, or 0 if not applicable.
		/// </summary>
		public long Transferred
		{
			get { return fTransferred; }
			internal set { fTransferred = value; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpException"/> class
		/// with the specified error message, status and the response received
		/// from the FTP server.
		/// </summary>
		/// <param name="message">A String that describes the error.</param>
		/// <param name="status">One of the FtpExceptionStatus values indicating the source of the exception.</param>
		/// <param name="response">An FtpResponse containing the response received from the FTP server.</param>
		public FtpException(string message, FtpExceptionStatus status, FtpResponse response)
			: base(message)
		{
			fResponse = response;
			fStatus = status;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpException"/> class.
		/// </summary>
		public FtpException()
			: this("Unclassifiable FTP error.", (Exception)null, FtpExceptionStatus.UnknownError)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpException"/> class with the specified error message.
		/// </summary>
		/// <param name="message">The message string indicating the error that occurred.</param>
		public FtpException(string message)
			: this(message, (Exception)null, FtpExceptionStatus.UnknownError)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpException"/> class
		/// with the specified error message and status.
		/// </summary>
		/// <param name="message">The message string indicating the error that occurred.</param>
		/// <param name="status">One of the FtpExceptionStatus values indicating the source of the exception.</param>
		public FtpException(string message, FtpExceptionStatus status)
			: this(message, (Exception)null, status)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpException"/> class
		/// with the specified message and an inner exception.
		/// </summary>
		/// <param name="message">The message string indicating the error that occurred.</param>
		/// <param name="innerException">The Exception instance that caused the current FtpException instance to be thrown.</param>
		public FtpException(string message, Exception innerException)
			: this(message, innerException, FtpExceptionStatus.UnknownError)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpException"/> class
		/// with the specified message, inner exception and status.
		/// </summary>
		/// <param name="message">The message string indicating the error that occurred.</param>
		/// <param name="innerException">The Exception instance that caused the current FtpException instance to be thrown.</param>
		/// <param name="status">One of the FtpExceptionStatus values indicating the source of the exception.</param>
		public FtpException(string message, Exception innerException,
		                    FtpExceptionStatus status)
			: base(message, innerException)
		{
			// ProtocolError is reserved for exceptions built from a server response; passing it
			// here without a response is downgraded to UnknownError.
			if (status == FtpExceptionStatus.ProtocolError)
				fStatus = FtpExceptionStatus.UnknownError;
			else
				fStatus = status;
		}

		internal FtpException(string message, FtpException innerException, FtpExceptionStatus status, long transferred)
			: this(message, innerException, status)
		{
			// Records how many bytes were moved before the failure; other constructors leave this
			// at 0.
			fTransferred = transferred;
		}

		internal FtpException(SocketException innerException, FtpExceptionStatus status)
			: this(ProxySocketException.GetSocketExceptionMessage(innerException), innerException, status)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpException"/> class
		/// with the specified error and the response received from the FTP server.
		/// </summary>
		/// <param name="response">An FtpResponse containing the response received from the FTP server.</param>
		public FtpException(FtpResponse response)
			: base(response.Description.Trim(' ', '.') + " (" + response.Code + ").")
		{
			// Only response-based constructors set ProtocolError, so a ProtocolError status always
			// comes with a Response.
			fResponse = response;
			fStatus = FtpExceptionStatus.ProtocolError;
		}

		internal FtpException(FtpResponse response, Exception innerException)
			: base(response.Description.Trim(' ', '.') + " (" + response.Code + ").", innerException)
		{
			fResponse = response;
			fStatus = FtpExceptionStatus.ProtocolError;
		}
	}
}
