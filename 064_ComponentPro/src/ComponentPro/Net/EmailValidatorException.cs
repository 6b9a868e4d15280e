using System;
namespace ComponentPro.Net;

/// <summary>
/// Carries an EmailValidatorExceptionStatus so callers can branch on the kind of failure instead of
/// the message text.
/// </summary>
public class EmailValidatorException : Exception
{
	private EmailValidatorExceptionStatus exceptionStatus;

	public EmailValidatorExceptionStatus Status
	{
		get
		{
			return exceptionStatus;
		}
		set
		{
			exceptionStatus = value;
		}
	}

	//
	// Summary:
	//     Initializes a new instance of the ComponentPro.Net.EmailValidatorException class
	//     with default values.
	public EmailValidatorException()
		: this(EmailValidatorExceptionStatus.GeneralFailure)
	{
	}

	//
	// Summary:
	//     Initializes a new instance of the ComponentPro.Net.EmailValidatorException
	//     class with the specified status code.
	//
	// Parameters:
	//   status:
	//     An error code describing the status of the exception.
	//
	//   parameters:
	//     Exception parameters.
	public EmailValidatorException(EmailValidatorExceptionStatus status, params object[] parameters)
		: base(getMessage(status, parameters))
	{
		// The status is set only by the status-based constructors; the message-only ones leave it
		// at the enum's default value.
		exceptionStatus = status;
	}

	//
	// Summary:
	//     Initializes a new instance of the ComponentPro.Net.EmailValidatorException
	//     class with a specified error message.
	//
	// Parameters:
	//   message:
	//     A string that describes the exception.
	public EmailValidatorException(string message)
		: base(message)
	{
	}

	//
	// Summary:
	//     Initializes a new instance of the ComponentPro.Net.EmailValidatorException
	//     class with a specified error message and a reference to the inner exception
	//     that is the cause of this exception.
	//
	// Parameters:
	//   message:
	//     A string that describes the exception.
	//
	//   innerException:
	//     The exception that is the cause of the current exception.
	public EmailValidatorException(string message, Exception innerException)
		: base(message, innerException)
	{
	}

	//
	// Summary:
	//     Initializes a new instance of the ComponentPro.Net.EmailValidatorException
	//     class with the specified error code and a reference to the inner exception that
	//     is the cause of this exception.
	//
	// Parameters:
	//   innerException:
	//     The exception that is the cause of the current exception.
	//
	//   status:
	//     An error code describing the status of the exception.
	//
	//   parameters:
	//     Exception parameters.
	public EmailValidatorException(Exception innerException, EmailValidatorExceptionStatus status, params object[] parameters)
		: base(getMessage(status, parameters), innerException)
	{
		exceptionStatus = status;
	}

	/// <summary>
	/// Builds the English message for a status, filling '{0}' from parameters. A status that needs
	/// '{0}' but gets no parameters makes string.Format throw. Messages without a placeholder
	/// ignore any parameters.
	/// </summary>
	private static string getMessage(EmailValidatorExceptionStatus code, params object[] parameters)
	{
		return code switch
		{
			EmailValidatorExceptionStatus.InvalidEmailSyntax => string.Format(null, "Invalid email address syntax '{0}'.", parameters), 
			EmailValidatorExceptionStatus.DataSetDataTableNotFound => string.Format(null, "Unable to find DataTable '{0}' in the given DataSet object.", parameters), 
			EmailValidatorExceptionStatus.DataSetNoDataTable => string.Format(null, "The given DataSet object does not contain any Table.", parameters), 
			EmailValidatorExceptionStatus.DataTableColumnNotFound => string.Format(null, "Unable to find Column '{0}' in the given DataTable object.", parameters), 
			EmailValidatorExceptionStatus.DataTableNoDataColumn => string.Format(null, "The given DataTable does not contain any Column.", parameters), 
			EmailValidatorExceptionStatus.DataReaderFieldNotFound => string.Format(null, "The given DataReader does not contains field '{0}'.", parameters), 
			EmailValidatorExceptionStatus.DataReaderNoFields => string.Format(null, "The given IDataReader interface does not contain any field.", parameters), 
			EmailValidatorExceptionStatus.AnotherValidationProcessIsAlreadyStarted => string.Format(null, "Another validation process is already started.", parameters), 
			EmailValidatorExceptionStatus.UnsupportedAuthenticationMethod => string.Format(null, "Unsupported Smtp Authentication Method.", parameters), 
			EmailValidatorExceptionStatus.BadDigestMd5Response => string.Format(null, "Bad Digest-MD5 Response.", parameters), 
			EmailValidatorExceptionStatus.InvalidSmtpCode => string.Format(null, "Invalid Smtp Code. Received response: {0}", parameters), 
			EmailValidatorExceptionStatus.InvalidSmtpResponse => string.Format(null, "Invalid Smtp Response.", parameters), 
			EmailValidatorExceptionStatus.AsyncError => string.Format(null, "Asynchronous call exception.", parameters), 
			EmailValidatorExceptionStatus.OperationAborted => string.Format(null, "The operation was aborted.", parameters), 
			EmailValidatorExceptionStatus.OperationTimeout => string.Format(null, "The operation has timed out.", parameters), 
			EmailValidatorExceptionStatus.GeneralFailure => string.Format(null, "General failure.", parameters), 
			EmailValidatorExceptionStatus.DnsMxRecordContainsInvalidPointer => string.Format(null, "DNS MX record contains invalid pointer.", parameters), 
			EmailValidatorExceptionStatus.DnsMxRecordIsInvalid => string.Format(null, "DNS MX record ends prematurely.", parameters), 
			EmailValidatorExceptionStatus.DnsMxTimeout => string.Format(null, "DNS MX query timed out.", parameters), 
			EmailValidatorExceptionStatus.DnsInvalidAnswer => string.Format(null, "Invalid answer for DNS MX query.", parameters), 
			EmailValidatorExceptionStatus.DnsUnableToDetermineDnsServers => string.Format(null, "Unable to determine DNS servers.", parameters), 
			_ => string.Format(null, "Unrecognized Exception Status ('{0}').", (int)code), 
		};
	}
}
