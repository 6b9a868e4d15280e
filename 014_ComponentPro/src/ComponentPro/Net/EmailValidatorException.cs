/*
 * Carries an email-validation failure together with a status code that picks its message. Most
 * constructors pass the status and any arguments through GetMessage to build the text given to the
 * base exception. The string-based constructors take the text as given instead. GetObjectData
 * writes the status as an int under "Status", and the protected serialization constructor reads it
 * back under the same key, so the two must stay in step for a round trip.
 */
namespace ComponentPro.Net
{
	using System;
	using System.Net.Sockets;
	using System.Data;
	using System.Security;
	using System.Security.Cryptography;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Formatters.Binary;

using ComponentPro;
using ComponentPro.IO;

	/// <summary>
	/// Marked serializable so the status survives a formatter round trip through GetObjectData and
	/// the protected constructor.
	/// </summary>
	[Serializable()]
public class EmailValidatorException : Exception, ISerializable
{
	
/// <summary>
/// Defaults to GeneralFailure, which produces the message "General failure.".
/// </summary>
public EmailValidatorException() : this(EmailValidatorExceptionStatus.GeneralFailure)
{
}

/// <summary>
/// The message is fixed here from the status, so setting Status later does not rewrite Message.
/// </summary>
public EmailValidatorException(EmailValidatorExceptionStatus status, params object[] parameters) : base(GetMessage(status, parameters))
{
	
	this.status = status;
}

/// <summary>
/// Status is not assigned, so it keeps the enum's default value whatever the message says.
/// </summary>
public EmailValidatorException(string message) : base(message)
{
}

	protected EmailValidatorException(SerializationInfo info, StreamingContext context)
			: base (info, context)
{
	
	// The serialized data must hold an Int32 entry named Status, as written by GetObjectData. The
	// cast back to the enum accepts any integer, including ones with no named member.
	if (info == null) 
	{
		throw new ArgumentNullException("info");
	}

	status = (EmailValidatorExceptionStatus) info.GetInt32("Status");
}

public EmailValidatorException(string message, Exception innerException) : base(message, innerException)
{
}

/// <summary>
/// Like the status constructor, but it also keeps the cause as InnerException.
/// </summary>
public EmailValidatorException(Exception innerException, EmailValidatorExceptionStatus status, 
		params object[] parameters) : base(GetMessage(status, parameters), innerException)
{
	
	this.status = status;
}

/// <summary>
/// Picks a fixed template for each status and formats it with the caller's arguments, and templates
/// without {0} ignore them. Templates with {0} need at least one argument or string.Format throws
/// FormatException. For example, DataTableColumnNotFound with "Email" yields "Unable to find Column
/// 'Email' in the given DataTable object.".
/// </summary>
private static string GetMessage(EmailValidatorExceptionStatus status, params object[] parameters)
{
	switch (status)
	{
		case EmailValidatorExceptionStatus.AsyncError:
			return string.Format((IFormatProvider) null, "Asynchronous call exception.", parameters);

		case EmailValidatorExceptionStatus.OperationAborted:
			return string.Format((IFormatProvider) null, "The operation was aborted.", parameters);

		case EmailValidatorExceptionStatus.OperationTimeout:
			return string.Format((IFormatProvider) null, "The operation has timed out.", parameters);

		case EmailValidatorExceptionStatus.DnsMxRecordContainsInvalidPointer:
			return string.Format((IFormatProvider) null, "DNS MX record contains invalid pointer.", parameters);

		case EmailValidatorExceptionStatus.DnsMxRecordIsInvalid:
			return string.Format((IFormatProvider) null, "DNS MX record ends prematurely.", parameters);

		case EmailValidatorExceptionStatus.DnsMxTimeout:
			return string.Format((IFormatProvider) null, "DNS MX query timed out.", parameters);

		case EmailValidatorExceptionStatus.DnsInvalidAnswer:
			return string.Format((IFormatProvider) null, "Invalid answer for DNS MX query.", parameters);

		case EmailValidatorExceptionStatus.DnsUnableToDetermineDnsServers:
			return string.Format((IFormatProvider) null, "Unable to determine DNS servers.", parameters);

		case EmailValidatorExceptionStatus.BadDigestMd5Response:
			return string.Format((IFormatProvider) null, "Bad Digest-MD5 Response.", parameters);

		case EmailValidatorExceptionStatus.InvalidSmtpCode:
			return string.Format((IFormatProvider) null, "Invalid Smtp Code.", parameters);

		case EmailValidatorExceptionStatus.InvalidSmtpResponse:
			return string.Format((IFormatProvider) null, "Invalid Smtp Response.", parameters);

		case EmailValidatorExceptionStatus.UnsupportedAuthenticationMethod:
			return string.Format((IFormatProvider) null, "Unsupported Smtp Authentication Method.", parameters);

		case EmailValidatorExceptionStatus.AnotherValidationProcessIsAlreadyStarted:
			return string.Format((IFormatProvider) null, "Another validation process is already started.", parameters);

		case EmailValidatorExceptionStatus.DataReaderFieldNotFound:
			return string.Format((IFormatProvider) null, "The given DataReader does not contains field '{0}'.", parameters);

		case EmailValidatorExceptionStatus.DataReaderNoFields:
			return string.Format((IFormatProvider) null, "The given IDataReader interface does not contain any field.", parameters);

		case EmailValidatorExceptionStatus.DataSetDataTableNotFound:
			return string.Format((IFormatProvider) null, "Unable to find DataTable '{0}' in the given DataSet object.", parameters);

		case EmailValidatorExceptionStatus.DataSetNoDataTable:
			return string.Format((IFormatProvider) null, "The given DataSet object does not contain any Table.", parameters);

		case EmailValidatorExceptionStatus.DataTableColumnNotFound:
			return string.Format((IFormatProvider) null, "Unable to find Column '{0}' in the given DataTable object.", parameters);

		case EmailValidatorExceptionStatus.DataTableNoDataColumn:
			return string.Format((IFormatProvider) null, "The given DataTable does not contain any Column.", parameters);

		case EmailValidatorExceptionStatus.InvalidEmailSyntax:
			return string.Format((IFormatProvider) null, "Invalid email address syntax '{0}'.", parameters);

		case EmailValidatorExceptionStatus.GeneralFailure:
			return string.Format((IFormatProvider) null, "General failure.", parameters);

		// A status value with no case prints its integer, so (EmailValidatorExceptionStatus)99
		// gives "Unrecognized Exception Status ('99').".
		default:
			return string.Format((IFormatProvider) null, "Unrecognized Exception Status ('{0}').", (int) status);
	}
}

/// <summary>
/// Serializes Exception in object state.
/// </summary>
[SecurityCritical()]
public override void GetObjectData(SerializationInfo info, StreamingContext context)
{
	
	if (info == null)
	{
		throw new ArgumentNullException("info");
	}

	// Base data is written first so the Status entry sits alongside the standard exception fields.
	base.GetObjectData(info, context);

	info.AddValue("Status", (int) status, typeof(int));
}

private EmailValidatorExceptionStatus status;
/// <summary>
/// Gets or sets the exception status.
/// </summary>
public EmailValidatorExceptionStatus Status
{
	get { return status; }
	set { status = value; }
}

/// <summary>
/// Explicit interface implementation that forwards to the public override, so callers going through
/// ISerializable get the same data.
/// </summary>
[SecurityCritical()]
void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
{
	GetObjectData(info, context);
}

}
}
