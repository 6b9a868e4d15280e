using System;
using System.Security;
using System.Runtime.Serialization;

namespace ComponentPro.Net
{
	/// <summary>
	/// Exception thrown by the EmailValidator class.
	/// </summary>
	[Serializable]
	public class EmailValidatorException : Exception, ISerializable
	{
		/// <summary>
		/// Not set by the constructors that take only a message, so it stays at the default,
		/// Success (0).
		/// </summary>
		private EmailValidatorExceptionStatus status;

		/// <summary>
		/// Initializes a new instance of the EmailValidatorException class.
		/// </summary>
		public EmailValidatorException() : this(EmailValidatorExceptionStatus.GeneralFailure)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EmailValidatorException class with a specified error status.
		/// </summary>
		public EmailValidatorException(EmailValidatorExceptionStatus status, params object[] parameters) : base(GetStatusMessage(status, parameters))
		{
			this.status = status;
		}

		/// <summary>
		/// Initializes a new instance of the EmailValidatorException class with a specified error message.
		/// </summary>
		public EmailValidatorException(string message) : base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EmailValidatorException class with serialized data.
		/// </summary>
		protected EmailValidatorException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// Throws if the Status entry is missing from the serialized data.
			if (info == null) 
				throw new ArgumentNullException("info");
			this.status = (EmailValidatorExceptionStatus)info.GetInt32("Status");
		}

		/// <summary>
		/// Initializes a new instance of the EmailValidatorException class with a specified error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		public EmailValidatorException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EmailValidatorException class with a specified error status and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		public EmailValidatorException(Exception innerException, EmailValidatorExceptionStatus status, params object[] parameters)
			: base(GetStatusMessage(status, parameters), innerException)
		{
			this.status = status;
		}

		/// <summary>
		/// Gets the error string for the specified status.
		/// </summary>
		static string GetStatusMessage(EmailValidatorExceptionStatus status, params object[] parameters)
		{
			// Status values not listed here fall through to UnrecognizedExceptionStatus with the
			// numeric value, and the supplied parameters are ignored. Success is one such value.
			switch (status)
			{
				case EmailValidatorExceptionStatus.GeneralFailure: return String.Format(null, ErrorMessages.GeneralFailure, parameters);
				case EmailValidatorExceptionStatus.InvalidEmailSyntax: return String.Format(null, ErrorMessages.InvalidEmailSyntax, parameters);
				case EmailValidatorExceptionStatus.InvalidSmtpCode: return String.Format(null, ErrorMessages.InvalidSmtpCode, parameters);
				case EmailValidatorExceptionStatus.InvalidSmtpResponse: return String.Format(null, ErrorMessages.InvalidSmtpResponse, parameters);
				case EmailValidatorExceptionStatus.UnsupportedAuthenticationMethod: return String.Format(null, ErrorMessages.UnsupportedAuthenticationMethod, parameters);
				case EmailValidatorExceptionStatus.AnotherValidationProcessIsAlreadyStarted: return String.Format(null, ErrorMessages.AnotherValidationProcessIsAlreadyStarted, parameters);
				case EmailValidatorExceptionStatus.DataReaderFieldNotFound: return String.Format(null, ErrorMessages.DataReaderFieldNotFound, parameters);
				case EmailValidatorExceptionStatus.DataReaderNoFields: return String.Format(null, ErrorMessages.DataReaderNoFields, parameters);
				case EmailValidatorExceptionStatus.DataSetDataTableNotFound: return String.Format(null, ErrorMessages.DataSetDataTableNotFound, parameters);
				case EmailValidatorExceptionStatus.DataSetNoDataTable: return String.Format(null, ErrorMessages.DataSetNoDataTable, parameters);
				case EmailValidatorExceptionStatus.DataTableColumnNotFound: return String.Format(null, ErrorMessages.DataTableColumnNotFound, parameters);
				case EmailValidatorExceptionStatus.DataTableNoDataColumn: return String.Format(null, ErrorMessages.DataTableNoDataColumn, parameters);
				case EmailValidatorExceptionStatus.BadDigestMd5Response: return String.Format(null, ErrorMessages.BadDigestMd5Response, parameters);
				case EmailValidatorExceptionStatus.AsyncError: return String.Format(null, ErrorMessages.AsyncError, parameters);
				case EmailValidatorExceptionStatus.OperationAborted: return String.Format(null, ErrorMessages.OperationAborted, parameters);
				case EmailValidatorExceptionStatus.OperationTimeout: return String.Format(null, ErrorMessages.OperationTimeout, parameters);
				case EmailValidatorExceptionStatus.DnsUnableToDetermineDnsServers: return String.Format(null, ErrorMessages.DnsUnableToDetermineDnsServers, parameters);
				case EmailValidatorExceptionStatus.DnsMxRecordContainsInvalidPointer: return String.Format(null, ErrorMessages.DnsMxRecordContainsInvalidPointer, parameters);
				case EmailValidatorExceptionStatus.DnsMxRecordIsInvalid: return String.Format(null, ErrorMessages.DnsMxRecordIsInvalid, parameters);
				case EmailValidatorExceptionStatus.DnsMxTimeout: return String.Format(null, ErrorMessages.DnsMxTimeout, parameters);
				case EmailValidatorExceptionStatus.DnsInvalidAnswer: return String.Format(null, ErrorMessages.DnsInvalidAnswer, parameters);
				// The UnrecognizedExceptionStatus format has one placeholder, which takes the
				// numeric status value.
				default : return String.Format(null, ErrorMessages.UnrecognizedExceptionStatus, new object[] { (int)status });
			}
		}

		/// <summary>
		/// Sets the System.Runtime.Serialization.SerializationInfo object with the file name, line number, column number, and method where the exception is thrown.
		/// </summary>
		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null) 
				throw new ArgumentNullException("info");
			// The base data must be written first, and the Status key must match the key read by
			// the deserializing constructor.
			base.GetObjectData(info, context);
			info.AddValue("Status", (int)status, typeof(int));
		}

		/// <summary>
		/// Sets the System.Runtime.Serialization.SerializationInfo object with the file name, line number, column number, and method where the exception is thrown.
		/// </summary>
		[SecurityCritical]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Routes the explicit interface call to the public override so both paths store
			// Status.
			GetObjectData(info, context);
		}

		/// <summary>
		/// Gets or sets the status of the exception.
		/// </summary>
		public EmailValidatorExceptionStatus Status
		{
			get { return this.status; }
			// Changing the status does not change Message, which was fixed when the exception was
			// built.
			set { this.status = value; }
		}
	}
}
