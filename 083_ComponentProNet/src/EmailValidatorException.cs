using System;
using System.Runtime.Serialization;
using System.Security;
using System.Globalization;
using System.Resources;

namespace ComponentPro.Net
{
	/// <summary>
	/// The exception that is thrown when the EmailValidator is unable to do some actions.
	/// </summary>
	[Serializable()] 
	public class EmailValidatorException : Exception, ISerializable
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <b>EmailValidatorException</b> class.
		/// </summary>
		public EmailValidatorException() : this(EmailValidatorExceptionStatus.GeneralFailure, new object[0]) { }
		/// <summary>
		/// Initializes a new instance of the <b>EmailValidatorException</b> class
		/// with a specified exception status.
		/// </summary>
		/// <param name="status">A <see cref="EmailValidatorExceptionStatus"/> descriptive exception error code.</param>
		/// <param name="parameters">An array of parameters to use when formatting the message that describes the current exception.</param>
		public EmailValidatorException( EmailValidatorExceptionStatus status, params object[] parameters) : base(GetMessage(status, parameters))
		{
			// Status is kept alongside the formatted message so callers can branch on the code
			// instead of parsing text.
			m_Status = status;
		}
		/// <summary>
		/// Initializes a new instance of the <b>EmailValidatorException</b> class
		/// with a specified error message.
		/// </summary>
		/// <param name="message">A <see cref="System.String"/> that describes the error.</param>
		public EmailValidatorException(string message) : base(message)
        {}
		/// <summary>
		/// Initializes a new instance of the <b>EmailValidatorException</b> class
		/// with the serialized data.
		/// </summary>
		/// <param name="info"> The <B><see cref="SerializationInfo">SerializationInfo</see></B>
		/// that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <B><see cref="StreamingContext">StreamingContext</see></B>
		/// that contains contextual information about the source or destination. </param>
		protected EmailValidatorException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// Guards the Status read below; the base constructor runs first and has already used
			// info.
			if(info ==  null)
				throw new ArgumentNullException("info");
			// Reads back the "Status" int written by GetObjectData; the key name and int type must
			// match on both sides.
			m_Status = (EmailValidatorExceptionStatus)info.GetInt32("Status");
		}
		/// <summary>
		/// Initializes a new instance of the <b>EmailValidatorException</b> class
		/// with a specified error message and a reference to the inner exception that is the cause of
		/// this exception.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="innerException">The exception that is the cause of the current exception.</param>
		public EmailValidatorException(string message, Exception innerException) : base(message, innerException)
		{}
		/// <summary>
		/// Initializes a new instance of the <b>EmailValidatorException</b> class
		/// with a specified error status and a reference to the inner exception that is the cause of
		/// this exception.
		/// </summary>
		/// <param name="innerException">The exception that is the cause of the current exception.</param>
		/// <param name="status">A <see cref="EmailValidatorExceptionStatus"/> descriptive exception error code.</param>
		/// <param name="parameters">An array of parameters to use when formatting the message that describes the current exception.</param>
		public EmailValidatorException(Exception innerException, EmailValidatorExceptionStatus status, params object[] parameters)
			: base(GetMessage(status, parameters), innerException)
		{
			m_Status = status;
		}
		#endregion

		#region Static methods
		/// <summary>
		/// Formats with the current culture. A '{0}' message given too few parameters makes
		/// string.Format throw FormatException while the exception is being built.
		/// </summary>
		private static string GetMessage(EmailValidatorExceptionStatus status, params object[] parameters)
		{
			switch ( status )
			{
				// Messages without placeholders ignore any parameters passed.
				case EmailValidatorExceptionStatus.GeneralFailure: 
					return string.Format(CultureInfo.CurrentCulture,
						"General failure.", parameters);

				case  EmailValidatorExceptionStatus.InvalidEmailSyntax:
					return string.Format(CultureInfo.CurrentCulture,
						"Invalid email address syntax '{0}'.", parameters);
					
				case  EmailValidatorExceptionStatus.DataSetDataTableNotFound:
					return string.Format(CultureInfo.CurrentCulture,
						"Unable to find DataTable '{0}' in the given DataSet object.", parameters);
					
				case  EmailValidatorExceptionStatus.DataSetNoDataTable:
					return string.Format(CultureInfo.CurrentCulture,
						"The given DataSet object does not contain any Table.", parameters);

				case  EmailValidatorExceptionStatus.DataTableColumnNotFound:
					return string.Format(CultureInfo.CurrentCulture,
						"Unable to find Column '{0}' in the given DataTable object.", parameters);
					
				case  EmailValidatorExceptionStatus.DataTableNoDataColumn:
					return string.Format(CultureInfo.CurrentCulture,
						"The given DataTable does not contain any Column.", parameters);
					
				case  EmailValidatorExceptionStatus.DataReaderFieldNotFound:
					return string.Format(CultureInfo.CurrentCulture,
						"The given DataReader does not contains field '{0}'.", parameters);
				
				case  EmailValidatorExceptionStatus.DataReaderNoFields:
					return string.Format(CultureInfo.CurrentCulture,
						"The given IDataReader interface does not contain any field.", parameters);
					
				case  EmailValidatorExceptionStatus.AnotherValidationProcessIsAlreadyStarted:
					return string.Format(CultureInfo.CurrentCulture,
						"Another validation process is already started.", parameters);
					
				case  EmailValidatorExceptionStatus.UnsupportedAuthenticationMethod:
					return string.Format(CultureInfo.CurrentCulture,
						"Unsupported Smtp Authentication Method.", parameters);

				case  EmailValidatorExceptionStatus.InvalidSmtpResponse:
					return string.Format(CultureInfo.CurrentCulture,
						"Invalid Smtp Response.", parameters);

				case  EmailValidatorExceptionStatus.InvalidSmtpCode:
					return string.Format(CultureInfo.CurrentCulture,
						"Invalid Smtp Code.", parameters);

				case  EmailValidatorExceptionStatus.BadDigestMd5Response:
					return string.Format(CultureInfo.CurrentCulture,
						"Bad Digest-MD5 Response.", parameters);

				case EmailValidatorExceptionStatus.DnsUnableToDetermineDnsServers:
					return string.Format(CultureInfo.CurrentCulture,
						"Unable to determine DNS servers.", parameters);

				case EmailValidatorExceptionStatus.DnsInvalidAnswer:
					return string.Format(CultureInfo.CurrentCulture,
						"Invalid answer for DNS MX query.", parameters);

				case EmailValidatorExceptionStatus.DnsMxTimeout:
					return string.Format(CultureInfo.CurrentCulture,
						"DNS MX query timed out.", parameters);

				case EmailValidatorExceptionStatus.DnsMxRecordIsInvalid:
					return string.Format(CultureInfo.CurrentCulture,
						"DNS MX record ends prematurely.", parameters);

				case EmailValidatorExceptionStatus.DnsMxRecordContainsInvalidPointer:
					return string.Format(CultureInfo.CurrentCulture,
						"DNS MX record contains invalid pointer.", parameters);

				case EmailValidatorExceptionStatus.OperationTimeout:
					return string.Format(CultureInfo.CurrentCulture,
						"The operation has timed out.", parameters);

				case EmailValidatorExceptionStatus.OperationAborted:
					return string.Format(CultureInfo.CurrentCulture,
						"The operation was aborted.", parameters);

				case EmailValidatorExceptionStatus.AsyncError:
					return string.Format(CultureInfo.CurrentCulture,
						"Asynchronous call exception.", parameters);

				default:
					// Unknown codes show their numeric value, for example status 99 gives
					// "Unrecognized Exception Status ('99')."
					return string.Format(CultureInfo.CurrentCulture, "Unrecognized Exception Status ('{0}').", (int)status);

			}
		}
		#endregion
	
		#region GetObjectData method
		/// <summary>
		/// Populates a SerializationInfo with the data needed to serialize the target object.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
		/// <param name="context">The destination (see <see cref="StreamingContext"/>) for this serialization.</param>
		/// <exception cref="ArgumentNullException">The info parameter is a null reference (Nothing in Visual Basic).</exception>
		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if(info == null)
				throw new ArgumentNullException("info");
			// The base data is written first, then Status is added under the same key the
			// serialization constructor reads.
			base.GetObjectData (info, context);
			// Stored as int so deserializing does not depend on the enum type's layout.
			info.AddValue("Status",(int)m_Status, typeof(int));
		}
		#endregion

		#region ISerializable Members
		[SecurityCritical]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The explicit interface member forwards to the public override, so subclasses that
			// override GetObjectData are still used.
			GetObjectData(info, context);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or Sets thr status of this exception.
		/// </summary>
		public EmailValidatorExceptionStatus Status
		{
			get { return m_Status; }
			// Setting Status does not change Message, which was fixed when the exception was
			// constructed.
			set { m_Status = value; }
		}
		private EmailValidatorExceptionStatus m_Status;
		#endregion
	}
}
