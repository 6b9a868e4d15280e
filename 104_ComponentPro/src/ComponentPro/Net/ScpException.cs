namespace ComponentPro.Net
{
	using global::System;

	using ComponentPro.IO;

	/// <summary>Defines the exception that is thrown when an error occurs while transferring file systems through SCP.</summary>
	public class ScpException : NetworkException
	{
		#region Fields

		private const string ScpStatusName = "ScpStatus";
		private const string ScpTransferredName = "ScpTransferred";
		#endregion

		#region Properties

		/// <summary>Gets the status of this error.</summary>
		public ScpExceptionStatus Status
		{
			// Falls back to UnknownError when no status has been stored in Data.
			get
			{
				var status = this.Data[ScpStatusName];
                if (status is ScpExceptionStatus)
                {
					return (ScpExceptionStatus)status;
                }
				else
				{
					return ScpExceptionStatus.UnknownError;
                }
			}

			private set
			{
				this.Data[ScpStatusName] = value;
				// Every time a status is set, the matching base NetworkException status is set
				// too.
				throwInternalException();
			}
		}

		/// <summary>
		/// Gets the number of bytes successfully transferred.</summary>
		public long Transferred
		{
			// Reports 0 unless a transferred count was stored.
			get
			{
				var status = this.Data[ScpTransferredName];
                if (status is long)
                {
					return (long)this.Data[ScpTransferredName];
                }
				else
				{
                    return 0;
                }
			}

			private set
			{
				this.Data[ScpTransferredName] = value;
			}
		}
		#endregion

		#region Constructors


		/// <summary>Initializes a new instance of the <see cref="ScpException"></see> class. </summary>
		public ScpException() :
			this("Unclassifiable SCP error.", (Exception)null, ScpExceptionStatus.UnknownError)
		{
		}

		/// <summary>Initializes a new instance of the <see cref="ScpException"></see> class with a specified error message. </summary>
		/// <param name="message">The message that describes the error. </param>
		public ScpException(string message) :
			this(message, (Exception)null, ScpExceptionStatus.UnknownError)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ScpException"></see> class with a specified error message and Status. </summary>
		/// <param name="message">The message that describes the error. </param><param name="status">The <see cref="Status"></see> of this error. </param>
		public ScpException(string message, ScpExceptionStatus status) :
			this(message, (Exception)null, status)
		{
		}

		/// <summary>
		/// Copies the status, the transferred count and the base status from another ScpException.
		/// </summary>
		internal ScpException(ScpException exception) :
			base(exception.Message, exception)
		{
			this.Status = exception.Status;
			this.Transferred = exception.Transferred;

			// From the base class.
			base.Status = ((NetworkException)exception).Status;
		}

		internal ScpException(string message, ScpException innerException, ScpExceptionStatus status, long transferred) :
			this(message, innerException, status)
		{
			this.Transferred = transferred;
		}

		/// <summary>Initializes a new instance of the <see cref="ScpException"></see> class with a specified error message and a reference to the inner exception that is the cause of this exception. </summary>
		/// <param name="message">The message that describes the error. </param><param name="innerException">The exception that is the cause of the current exception. </param>
		public ScpException(string message, Exception innerException) :
			this(message, innerException, ScpExceptionStatus.UnknownError)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ScpException"></see> class with a specified error message, Status and a reference to the inner exception that is the cause of this exception. </summary>
		/// <param name="message">The message that describes the error. </param><param name="innerException">The exception that is the cause of the current exception. </param><param name="status">The <see cref="Status"></see> of this error. </param>
		public ScpException(string message, Exception innerException, ScpExceptionStatus status) :
			base(message, innerException)
		{
			this.Status = status;
		}
		#endregion

		#region Implementations

		/// <summary>
		/// The message is built from the socket error.
		/// </summary>
		internal ScpException(System.Net.Sockets.SocketException exception, ScpExceptionStatus status) :
			this(NetworkI.GetErrorString(exception), exception, status)
		{
		}

		/// <summary>
		/// Connection failures and timeouts keep their meaning; every other secure-shell status is
		/// mapped to ConnectionClosed.
		/// </summary>
		internal ScpException(SecureShellException exception) :
			base(exception.Message, exception)
		{
			switch (exception.Status)
			{
            case SecureShellExceptionStatus.ConnectionFailed:
				this.Status = ScpExceptionStatus.ConnectionFailed;
	            break;

            case SecureShellExceptionStatus.Timeout:
				this.Status = ScpExceptionStatus.Timeout;
	            break;

            default:
				this.Status = ScpExceptionStatus.ConnectionClosed;
	            break;
			}
		}

		// Throws the internal exception.
		private void throwInternalException()
		{
			NetworkExceptionStatus status;

			// Converts the ScpExceptionStatus.
			switch (this.Status)
			{
            case ScpExceptionStatus.ConnectionFailed:
				status = NetworkExceptionStatus.ConnectionFailed;
	            break;

            case ScpExceptionStatus.ConnectionClosed:
				status = NetworkExceptionStatus.ConnectionClosed;
	            break;

            case ScpExceptionStatus.SocketError:
				status = NetworkExceptionStatus.SocketError;
	            break;

            case ScpExceptionStatus.UnknownHost:
            case ScpExceptionStatus.UnknownProxyHost:
				status = NetworkExceptionStatus.UnknownHost;
	            break;

            case ScpExceptionStatus.ProtocolError:
				status = NetworkExceptionStatus.ProtocolError;
	            break;

            case ScpExceptionStatus.UnknownError:
				status = NetworkExceptionStatus.UnknownError;
	            break;

            case ScpExceptionStatus.ServerProtocolViolation:
				status = NetworkExceptionStatus.ServerProtocolViolation;
	            break;

            case ScpExceptionStatus.Timeout:
				status = NetworkExceptionStatus.Timeout;
	            break;

            case ScpExceptionStatus.AsyncError:
				status = NetworkExceptionStatus.AsyncError;
	            break;

            case ScpExceptionStatus.OperationFailure:
				status = NetworkExceptionStatus.OperationFailure;
	            break;

            default:
				status = NetworkExceptionStatus.UnknownError;
	            break;
			}

			// From base class.
			base.Status = status;
		}
		#endregion
	}
}
