using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Security;

namespace ComponentPro.Net
{
	/// <summary>
	/// Represents the exception that is thrown when an email validation error occurs.
	/// </summary>
	[Serializable]
	public class EmailValidatorException : Exception, ISerializable
	{
		/// <summary>
		/// Status stays at its default value when a constructor takes only a message, because only
		/// the status-based constructors assign it.
		/// </summary>
		private EmailValidatorExceptionStatus m_status;

		/// <overload>
		/// Initializes a new instance of the <see cref="EmailValidatorException"/> class.
		/// </overload>
		/// <summary>
		/// Initializes a new instance of the <see cref="EmailValidatorException"/> class with a default error message.
		/// </summary>
		/// <seealso cref="EmailValidatorExceptionStatus.GeneralFailure"/>
		public EmailValidatorException() : this(EmailValidatorExceptionStatus.GeneralFailure,new object[]{})
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="EmailValidatorException"/> class using a specified <see cref="EmailValidatorExceptionStatus"/> object.
		/// </summary>
		/// <param name="status">The <see cref="EmailValidatorExceptionStatus"/> value.</param>
		/// <param name="parameters">The error message parameters to be passed to the exception message arguments. It could be an empty array.</param>
		public EmailValidatorException(EmailValidatorExceptionStatus status, params object[] parameters) : base(GetMessage(status,parameters))
		{
			m_status = status; 
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EmailValidatorException"/> class using a specified error message.
		/// </summary>
		/// <param name="message"> The error message.</param>
		public EmailValidatorException(string message) : base( message)
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="EmailValidatorException"/> class and deserializes the exception.
		/// </summary>
		/// <param name="info">The serialization information.</param>
		/// <param name="context">The streaming context.</param>
		protected EmailValidatorException(SerializationInfo info, StreamingContext context) : base( info, context )
		{
			// The check runs after the base constructor has already used info, so a null info may
			// fail inside the base constructor before this line is reached.
			if ( info == null )
			{
				throw new ArgumentNullException( "info" ) ;
			}
			
			// Status is read back as an Int32 under the key "Status". This must match the type and
			// key written in GetObjectData, or deserialization fails.
			this.m_status = (EmailValidatorExceptionStatus)info.GetInt32( "Status" ) ;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EmailValidatorException"/> class using a specified error message and inner exception.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public EmailValidatorException(string message, Exception innerException ) : base(message,innerException)
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="EmailValidatorException"/> class using a specified <see cref="EmailValidatorExceptionStatus"/> object and inner exception object.
		/// </summary>
		/// <param name="innerException">The inner exception.</param>
		/// <param name="status">The <see cref="EmailValidatorExceptionStatus"/> value.</param>
		/// <param name="parameters">The error message parameters to be passed to the exception message arguments. It could be an empty array.</param>
		public EmailValidatorException(Exception innerException, EmailValidatorExceptionStatus status, params object[] parameters) : base(GetMessage(status,parameters), innerException)
		{
			m_status = status;
		}



		/// <summary>
		/// Only the messages that contain "{0}" use the parameters. For those cases an empty array
		/// makes string.Format throw FormatException, while extra arguments are ignored everywhere.
		/// </summary>
		private static string GetMessage(EmailValidatorExceptionStatus status, params object[] parameters)
		{
			switch (status)
			{			
				case EmailValidatorExceptionStatus.AnotherValidationProcessIsAlreadyStarted:
					return string.Format("Another validation process is already started.",parameters);
				case EmailValidatorExceptionStatus.InvalidSmtpResponse:
					return string.Format("Invalid Smtp Response.",parameters);
				case EmailValidatorExceptionStatus.UnsupportedAuthenticationMethod:
					return string.Format("Unsupported Smtp Authentication Method.",parameters);
				case EmailValidatorExceptionStatus.BadDigestMd5Response:
					return string.Format("Bad Digest-MD5 Response.",parameters);
				case EmailValidatorExceptionStatus.DataReaderFieldNotFound:
					return string.Format("The given DataReader does not contains field '{0}'.",parameters);
				case EmailValidatorExceptionStatus.DataReaderNoFields:
					return string.Format("The given IDataReader interface does not contain any field.",parameters);
				case EmailValidatorExceptionStatus.DataSetDataTableNotFound:
					return string.Format("Unable to find DataTable '{0}' in the given DataSet object.",parameters);
				case EmailValidatorExceptionStatus.DataSetNoDataTable:
					return string.Format("The given DataSet object does not contain any Table.",parameters);
				case EmailValidatorExceptionStatus.DataTableColumnNotFound:
					return string.Format("Unable to find Column '{0}' in the given DataTable object.",parameters);
				case EmailValidatorExceptionStatus.DataTableNoDataColumn:
					return string.Format("The given DataTable does not contain any Column.",parameters);
				case EmailValidatorExceptionStatus.InvalidEmailSyntax:
					return string.Format("Invalid email address syntax '{0}'.",parameters);
                case EmailValidatorExceptionStatus.InvalidSmtpCode:
                    return string.Format("Invalid Smtp Code.", parameters);
				case EmailValidatorExceptionStatus.AsyncError:
					return string.Format("Asynchronous call exception.",parameters);
				case EmailValidatorExceptionStatus.OperationAborted:
					return string.Format("The operation was aborted.",parameters);
				case EmailValidatorExceptionStatus.OperationTimeout:
					return string.Format("The operation has timed out.",parameters);
                case EmailValidatorExceptionStatus.DnsMxRecordContainsInvalidPointer:
                    return string.Format("DNS MX record contains invalid pointer.", parameters);
                case EmailValidatorExceptionStatus.DnsMxRecordIsInvalid:
                    return string.Format("DNS MX record ends prematurely.", parameters);
                case EmailValidatorExceptionStatus.DnsMxTimeout:
                    return string.Format("DNS MX query timed out.", parameters);
                case EmailValidatorExceptionStatus.DnsInvalidAnswer:
                    return string.Format("Invalid answer for DNS MX query.", parameters);
                case EmailValidatorExceptionStatus.DnsUnableToDetermineDnsServers:
                    return string.Format("Unable to determine DNS servers.", parameters);
                case EmailValidatorExceptionStatus.GeneralFailure:
                    return string.Format("General failure.", parameters); 
            }

			// Values not listed above are reported by their numeric value, so an enum member added
			// without a case here still produces a message.
			return string.Format("Unrecognized Exception Status ('{0}').",(int)status);
		}

		/// <summary>
		/// Serializes the exception.
		/// </summary>
		/// <param name="info">The serialization information.</param>
		/// <param name="context">The streaming context.</param>
#pragma warning disable 3006
		[SecurityCritical,SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
#pragma warning restore 3006
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}
            // The base data is written first and the status is added under the same key the
            // deserializing constructor reads.
            base.GetObjectData(info, context);
            info.AddValue("Status", (int)this.m_status, typeof(int));
		}

#pragma warning disable 109
#pragma warning disable 3006
		/// <summary>
		/// The explicit interface implementation forwards to the public override, so both paths
		/// serialize the same data.
		/// </summary>
		[SecurityCritical,SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
#pragma warning restore 3006
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			GetObjectData(info, context);
		}
#pragma warning restore 109




		/// <summary>
		/// Gets the <see cref="EmailValidatorExceptionStatus"/> object value for this exception.
		/// </summary>
		public EmailValidatorExceptionStatus Status
		{
			get
			{
				return m_status;
			}
			set
			{
				m_status = value;
			}
		}
	}
}
