using System;
using System.Net.Sockets;

namespace ComponentPro.Net
{
	/// <summary>
	/// Specifies the class of exception that the library can throw.
	/// </summary>
	public class FtpException : NetworkException
	{
		/// <summary>
		/// Network exception for FTP failures. The FTP status and protocol details are kept in
		/// Data, so wrapping constructors can copy them over.
		/// </summary>
		bool isHardAbort;

		/// <summary>
		/// Initializes a new instance of the FtpException class.
		/// </summary>
		/// <inheritdoc />
		public FtpException()
			: this("Unclassifiable FTP error.", null, FtpExceptionStatus.UnknownError)
		{
		}

		/// <summary>
		/// Initializes a new instance of the FtpException class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <inheritdoc />
		public FtpException(string message)
			: this(message, null, FtpExceptionStatus.UnknownError)
		{
		}

		internal FtpException(FtpException existing)
			: this(existing, existing.Message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the FtpException class with the specified FTP response.
		/// </summary>
		/// <param name="response">An instance of FtpResponse. Its Description property is used for the exception's message.</param>
		public FtpException(FtpResponse response)
			: this(response, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the FtpException class with the specified error message and status.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="status">Status that specifies the error condition.</param>
		public FtpException(string message, FtpExceptionStatus status)
			: this(message, (Exception)null, status)
		{
		}

		internal FtpException(FtpException existing, string msg)
			: this(existing, msg, existing.Status)
		{
		}

		/// <summary>
		/// Initializes a new instance of the FtpException class with a specified error message and a reference to the inner exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception.</param>
		/// <inheritdoc />
		public FtpException(string message, Exception innerException)
			: this(message, innerException, FtpExceptionStatus.UnknownError)
		{
		}

		internal FtpException(SocketException socketException, FtpExceptionStatus status)
			: this(global::SocketErrorMessage.GetSocketExceptionMessage(socketException), socketException, status)
		{
		}

		/// <summary>
		/// The message is built from response before the null check below, so a null response
		/// throws before that check is reached. For description "File unavailable." and code 550
		/// the message is "File unavailable (550).".
		/// </summary>
		internal FtpException(FtpResponse response, Exception innerException)
			: base(string.Concat(new object[]
			{
				response.Description.Trim(new char[]
				{
					' ',
					'.'
				}),
				" (",
				response.Code,
				")."
			}), innerException)
		{
			if (response != null)
			{
				SetResponse(response);
				base.Data["FtpStatus"] = FtpExceptionStatus.ProtocolError;
			}
			else
				base.Data["FtpStatus"] = FtpExceptionStatus.UnknownError;
			UpdateNetworkStatus();
		}

		internal FtpException(string message, FtpExceptionStatus status, FtpResponse response)
			: this(message, null, status)
		{
			SetResponse(response);
		}

		/// <summary>
		/// Copies the transfer details from the inner exception so that the outer one reports the
		/// same paths, response and byte count while carrying its own status.
		/// </summary>
		internal FtpException(FtpException innerException, string msg, FtpExceptionStatus status)
			: base(msg, innerException)
		{
			base.Data["Transferred"] = innerException.Data["Transferred"];
			base.Data["ProtocolCode"] = innerException.Data["ProtocolCode"];
			base.Data["ProtocolMessage"] = innerException.Data["ProtocolMessage"];
			base.Data["FtpResponse"] = innerException.Data["FtpResponse"];
			base.Data["RemotePath"] = innerException.Data["RemotePath"];
			base.Data["LocalPath"] = innerException.Data["LocalPath"];
			base.Data["ProblemType"] = innerException.Data["ProblemType"];
			base.Data["FtpStatus"] = status;
			UpdateNetworkStatus();
		}

		/// <summary>
		/// Initializes a new instance of the FtpException class with a specified error message, status, and a reference to the inner exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception.</param>
		/// <param name="status">Status that specifies the error condition.</param>
		public FtpException(string message, Exception innerException, FtpExceptionStatus status)
			: base(message, innerException)
		{
			// ProtocolError is reserved for exceptions built from a server response, so without
			// one it falls back to UnknownError.
			if (status == FtpExceptionStatus.ProtocolError)
				status = FtpExceptionStatus.UnknownError;
			base.Data["FtpStatus"] = status;
			UpdateNetworkStatus();
		}

		internal FtpException(string message, FtpException innerException, FtpExceptionStatus status, long transfered)
			: this(message, innerException, status)
		{
			base.Data["Transferred"] = transfered;
		}

		void SetResponse(FtpResponse response)
		{
			// Formats with the invariant culture so the code text does not depend on the current
			// locale.
			base.ProtocolCode = response.Code.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
			base.ProtocolMessage = response.Description;
			base.Data["FtpResponse"] = response;
		}

		/// <summary>
		/// Maps the FTP-specific status to the general network status. Unlisted values fall back to
		/// UnknownError, and Pending maps to OperationFailed.
		/// </summary>
		void UpdateNetworkStatus()
		{
			switch (Status)
			{
				case FtpExceptionStatus.ConnectionFailed:
					base.Status = NetworkExceptionStatus.ConnectionFailed;
					return;
				case FtpExceptionStatus.ConnectionClosed:
					base.Status = NetworkExceptionStatus.ConnectionClosed;
					return;
				case FtpExceptionStatus.ReceiveFailure:
				case FtpExceptionStatus.SendFailure:
				case FtpExceptionStatus.SocketError:
					base.Status = NetworkExceptionStatus.SocketError;
					return;
				case FtpExceptionStatus.UnknownHost:
				case FtpExceptionStatus.UnknownProxyHost:
					base.Status = NetworkExceptionStatus.UnknownHost;
					return;
				case FtpExceptionStatus.Pending:
				case FtpExceptionStatus.OperationFailed:
					base.Status = NetworkExceptionStatus.OperationFailed;
					return;
				case FtpExceptionStatus.ProtocolError:
					base.Status = NetworkExceptionStatus.ProtocolError;
					return;
				case FtpExceptionStatus.OperationAborted:
					base.Status = NetworkExceptionStatus.OperationAborted;
					return;
				case FtpExceptionStatus.UnknownError:
					base.Status = NetworkExceptionStatus.UnknownError;
					return;
				case FtpExceptionStatus.InvalidResponse:
					base.Status = NetworkExceptionStatus.InvalidResponse;
					return;
				case FtpExceptionStatus.Timeout:
					base.Status = NetworkExceptionStatus.Timeout;
					return;
				case FtpExceptionStatus.AsyncError:
					base.Status = NetworkExceptionStatus.AsyncError;
					return;
				default:
					base.Status = NetworkExceptionStatus.UnknownError;
					return;
			}
		}

		internal bool IsHardAbort
		{
			get
			{
				return isHardAbort;
			}
			set
			{
				isHardAbort = value;
			}
		}

		/// <summary>
		/// Gets the path of the local file involved in a failed file transfer.
		/// </summary>
		/// <value>A string containing the local path related to a failed file transfer.</value>
		public string LocalPath
		{
			get
			{
				return base.Data["LocalPath"] as string;
			}
		}

		/// <summary>
		/// Gets the path of the remote file involved in a failed file transfer.
		/// </summary>
		/// <value>A string containing the remote path related to a failed file transfer.</value>
		public string RemotePath
		{
			get
			{
				return base.Data["RemotePath"] as string;
			}
		}

		/// <summary>
		/// Gets the FTP response causing the failed file transfer.
		/// </summary>
		/// <value>The FtpResponse error causing the failed transfer.</value>
		public FtpResponse Response
		{
			get
			{
				return base.Data["FtpResponse"] as FtpResponse;
			}
		}

		/// <summary>
		/// Gets the status of File Transfer Protocol exceptions.
		/// </summary>
		/// <value>The status of File Transfer Protocol exceptions.</value>
		public FtpExceptionStatus Status
		{
			get
			{
				// Data may hold no status or a foreign value. Either case reads as UnknownError.
				object obj = base.Data["FtpStatus"];
				if (obj is FtpExceptionStatus)
					return (FtpExceptionStatus)obj;
				else
					return FtpExceptionStatus.UnknownError;
			}
		}

		/// <summary>
		/// Gets the number of bytes transfered in the context of the exception.
		/// </summary>
		/// <value>Returns the number of bytes transfered in the context of the exception. For most cases this will be 0.</value>
		[Obsolete("The Transfered property is deprecated. Please use the Transferred property instead.", true)]
		public long Transfered
		{
			get
			{
				return Transferred;
			}
		}

		/// <summary>
		/// Gets the number of bytes transfered in the context of the exception.
		/// </summary>
		/// <value>Returns the number of bytes transfered in the context of the exception. For most cases this will be 0.</value>
		public long Transferred
		{
			get
			{
				// The value counts only when it is a long, so any other type stored under this key
				// reads as 0.
				object obj = base.Data["Transferred"];
				if (obj is long)
					return (long)obj;
				else
					return 0;
			}
		}
	}
}
