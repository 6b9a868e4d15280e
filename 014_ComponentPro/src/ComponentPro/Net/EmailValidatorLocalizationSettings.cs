/*
 * Holds the editable text of each progress and log message the validator can report, one string
 * property per step: syntax checking, list lookups, MX record lookup, SMTP connection and mailbox
 * checks. Each property simply reads and writes its backing field with no validation, so a null or
 * empty value is stored as given. The field initializers and the DefaultValue attributes carry the
 * same text, which lets designers tell a changed message from a default one. Strings whose
 * description mentions {0} are format templates filled with an email or server address.
 */
namespace ComponentPro.Net
{
	using System.ComponentModel;
	using System.Net.Sockets;
	using System.Security;
	using System.Security.Cryptography;
	using System.Runtime.Serialization.Formatters.Binary;

	/// <summary>
	/// ExpandableObjectConverter lets a property grid open this object and edit each string in
	/// place. EditorBrowsable Advanced hides the type from simple editor completion lists.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter)), EditorBrowsable(EditorBrowsableState.Advanced)]
public class EmailValidatorLocalizationSettings
{
	#region Properties
	/// <summary>
	/// Localizable(true) marks the text for per-culture resources in the designer. The DefaultValue
	/// here must match the field initializer, or the designer treats the untouched text as changed
	/// and writes it out.
	/// </summary>
	[LocalizableAttribute(true), DescriptionAttribute("This message is shown after validation completed."), DefaultValue("Validating email completed")]
	public string ValidatingEmailCompletedString
	{
		get
		{
			return validatingEmailCompletedString;
		}

		set
		{
			validatingEmailCompletedString = value;
		}
	}

	[LocalizableAttribute(true), DescriptionAttribute("This message is shown when validator starts the validation progress. {0} is email address."), DefaultValue("Validating email '{0}' started")]
	public string ValidatingEmailStartedString
	{
		get
		{
			return validatingEmailStartedString;
		}

		set
		{
			validatingEmailStartedString = value;
		}
	}

	/// <summary>
	/// Has no placeholder, so its text is shown exactly as set.
	/// </summary>
	[LocalizableAttribute(true), DescriptionAttribute("This message is shown when validator starts checking the email address in BlackList and WhiteList."), DefaultValue("Checking in email lists started")]
	public string CheckingInEmailListsString
	{
		get
		{
			return checkingInEmailListsString;
		}

		set
		{
			checkingInEmailListsString = value;
		}
	}

	/// <summary>
	/// Closing message for the black and white list step, with no placeholder.
	/// </summary>
	[LocalizableAttribute(true), DescriptionAttribute("This message is shown after validator completes checking in BlackList and WhiteList."), DefaultValue("Checking in email lists completed")]
	public string CheckingInEmailListsCompletedString
	{
		get
		{
			return checkingInEmailListsCompletedString;
		}

		set
		{
			checkingInEmailListsCompletedString = value;
		}
	}

	/// <summary>
	/// Template filled with the address that matched the black list; a custom value without {0}
	/// shows the same text for every address.
	/// </summary>
	[LocalizableAttribute(true), DescriptionAttribute("This message is shown when the email address is found in the BlackList. {0} is email address."), DefaultValue("Found '{0}' in black email list")]
	public string FoundInBlackListString
	{
		get
		{
			return foundInBlackListString;
		}

		set
		{
			foundInBlackListString = value;
		}
	}

	/// <summary>
	/// The default text reports an address absent from the white list and takes the address as {0}.
	/// </summary>
	[LocalizableAttribute(true), DescriptionAttribute("This message is shown when email address is found in the WhiteList. {0} is email address."), DefaultValue("Not found '{0}' in white email list")]
	public string NotFoundInWhiteListString
	{
		get
		{
			return notFoundInWhiteListString;
		}

		set
		{
			notFoundInWhiteListString = value;
		}
	}

	[LocalizableAttribute(true), DescriptionAttribute("This message is shown when validator starts checking Mailbox."), DefaultValue("Checking in Mailbox domain List started")]
	public string CheckingInMailboxDomainListString
	{
		get
		{
			return checkingInMailboxDomainListString;
		}

		set
		{
			checkingInMailboxDomainListString = value;
		}
	}

	/// <summary>
	/// Template that takes the address as {0} when it is found in the mailbox domain list.
	/// </summary>
	[LocalizableAttribute(true), DescriptionAttribute("This message is shown after validation found the email address in Mailbox. {0} is email address."), DefaultValue("Found '{0}' in Mailbox domain List")]
	public string FoundInMailboxDomainListString
	{
		get
		{
			return foundInMailboxDomainListString;
		}

		set
		{
			foundInMailboxDomainListString = value;
		}
	}

	[LocalizableAttribute(true), DescriptionAttribute("This message is shown after validator completes checking Mailbox."), DefaultValue("Checking in Mailbox domain List completed")]
	public string CheckingInMailboxDomainListCompletedString
	{
		get
		{
			return checkingInMailboxDomainListCompletedString;
		}

		set
		{
			checkingInMailboxDomainListCompletedString = value;
		}
	}

	[LocalizableAttribute(true), DescriptionAttribute("This message is shown when validator starts checking email syntax."), DefaultValue("Checking email syntax started")]
	public string CheckingEmailSyntaxString
	{
		get
		{
			return checkingEmailSyntaxString;
		}

		set
		{
			checkingEmailSyntaxString = value;
		}
	}

	/// <summary>
	/// Template for a failed syntax check, taking the address as {0}.
	/// </summary>
	[LocalizableAttribute(true), DescriptionAttribute("This message is shown when email is not correct in syntax. {0} is email address."), DefaultValue("Email '{0}' is not correct")]
	public string EmailSyntaxIsNotCorrectString
	{
		get
		{
			return emailSyntaxIsNotCorrectString;
		}

		set
		{
			emailSyntaxIsNotCorrectString = value;
		}
	}

	[LocalizableAttribute(true), DescriptionAttribute("This message is shown after validator completes checking email syntax."), DefaultValue("Checking email syntax completed")]
	public string CheckingEmailSyntaxCompletedString
	{
		get
		{
			return checkingEmailSyntaxCompletedString;
		}

		set
		{
			checkingEmailSyntaxCompletedString = value;
		}
	}

	/// <summary>
	/// Plain text for the start of the MX record lookup step, with no placeholder.
	/// </summary>
	[LocalizableAttribute(true), DescriptionAttribute("This message is shown when validator starts checking MXRecords."), DefaultValue("MailExchangeRecords validation started")]
	public string MailExchangeRecordValidationStartedString
	{
		get
		{
			return mailExchangeRecordValidationStartedString;
		}

		set
		{
			mailExchangeRecordValidationStartedString = value;
		}
	}

	[LocalizableAttribute(true), DescriptionAttribute("This message is shown after validator completes checking MXRecords."), DefaultValue("MailExchangeRecords validation completed")]
	public string MailExchangeRecordValidationCompletedString
	{
		get
		{
			return mailExchangeRecordValidationCompletedString;
		}

		set
		{
			mailExchangeRecordValidationCompletedString = value;
		}
	}

	/// <summary>
	/// Template taking the server address as {0}, so server mx.example.com gives "Connecting to
	/// mx.example.com...".
	/// </summary>
	[LocalizableAttribute(true), DescriptionAttribute("This message is shown when validator is trying to connect to SMTP server. {0} is server address."), DefaultValue("Connecting to {0}...")]
	public string ConnectingToString
	{
		get
		{
			return connectingToString;
		}

		set
		{
			connectingToString = value;
		}
	}

	/// <summary>
	/// Pairs with ConnectingToString and takes the same server address as {0}.
	/// </summary>
	[LocalizableAttribute(true), DescriptionAttribute("This message is shown after validator failed to connect to SMTP server. {0} is server address."), DefaultValue("Connection to {0} failed!")]
	public string ConnectionToFailedString
	{
		get
		{
			return connectionToFailedString;
		}

		set
		{
			connectionToFailedString = value;
		}
	}

	[LocalizableAttribute(true), DescriptionAttribute("This message is shown when validator starts checking Mailbox."), DefaultValue("Mailbox validation started")]
	public string MailboxValidationStartedString
	{
		get
		{
			return mailboxValidationStartedString;
		}

		set
		{
			mailboxValidationStartedString = value;
		}
	}

	/// <summary>
	/// Plain text for a mailbox that passes, the counterpart of MailboxInvalidString.
	/// </summary>
	[LocalizableAttribute(true), DescriptionAttribute("This message is shown when a Mailbox is valid."), DefaultValue("Mailbox valid")]
	public string MailboxValidString
	{
		get
		{
			return mailboxValidString;
		}

		set
		{
			mailboxValidString = value;
		}
	}

	/// <summary>
	/// Shown for a mailbox that fails the check; unlike the address-based templates, it has no
	/// placeholder.
	/// </summary>
	[LocalizableAttribute(true), DescriptionAttribute("This message is shown when a Mailbox is invalid."), DefaultValue("MAILBOX INVALID!")]
	public string MailboxInvalidString
	{
		get
		{
			return mailboxInvalidString;
		}

		set
		{
			mailboxInvalidString = value;
		}
	}

	[LocalizableAttribute(true), DescriptionAttribute("This message is shown after validator completes Mailbox checking."), DefaultValue("Mailbox validation completed")]
	public string MailboxValidationCompletedString
	{
		get
		{
			return mailboxValidationCompletedString;
		}

		set
		{
			mailboxValidationCompletedString = value;
		}
	}

	/// <summary>
	/// Plain text marking the start of the SMTP step; SmtpValidationCompletedString marks its end.
	/// </summary>
	[LocalizableAttribute(true), DescriptionAttribute("This message is shown when validator starts checking Smtp connection."), DefaultValue("Smtp validation started")]
	public string SmtpValidationStartedString
	{
		get
		{
			return smtpValidationStartedString;
		}

		set
		{
			smtpValidationStartedString = value;
		}
	}

	[LocalizableAttribute(true), DescriptionAttribute("This message is shown after validator completes checking Smtp connection."), DefaultValue("Smtp validation completed")]
	public string SmtpValidationCompletedString
	{
		get
		{
			return smtpValidationCompletedString;
		}

		set
		{
			smtpValidationCompletedString = value;
		}
	}
	#endregion


	#region Members
	/// <summary>
	/// The backing fields start at the same text as the DefaultValue attributes above, and editing
	/// one without the other breaks that match.
	/// </summary>
	private string validatingEmailCompletedString = "Validating email completed";
	private string validatingEmailStartedString = "Validating email '{0}' started";
	private string checkingInEmailListsString = "Checking in email lists started";
	private string checkingInEmailListsCompletedString = "Checking in email lists completed";
	private string foundInBlackListString = "Found '{0}' in black email list";
	private string notFoundInWhiteListString = "Not found '{0}' in white email list";
	/// <summary>
	/// Of the mailbox domain list messages, the started and completed texts are plain, while the
	/// found text takes the address.
	/// </summary>
	private string checkingInMailboxDomainListString = "Checking in Mailbox domain List started";
	private string foundInMailboxDomainListString = "Found '{0}' in Mailbox domain List";
	private string checkingInMailboxDomainListCompletedString = "Checking in Mailbox domain List completed";
	private string checkingEmailSyntaxString = "Checking email syntax started";
	private string emailSyntaxIsNotCorrectString = "Email '{0}' is not correct";
	private string checkingEmailSyntaxCompletedString = "Checking email syntax completed";
	private string mailExchangeRecordValidationStartedString = "MailExchangeRecords validation started";
	private string mailExchangeRecordValidationCompletedString = "MailExchangeRecords validation completed";
	/// <summary>
	/// By their descriptions, only this field and connectionToFailedString take a server address
	/// rather than an email address as {0}.
	/// </summary>
	private string connectingToString = "Connecting to {0}...";
	private string connectionToFailedString = "Connection to {0} failed!";
	private string mailboxValidationStartedString = "Mailbox validation started";
	private string mailboxValidString = "Mailbox valid";
	private string mailboxInvalidString = "MAILBOX INVALID!";
	private string mailboxValidationCompletedString = "Mailbox validation completed";
	private string smtpValidationStartedString = "Smtp validation started";
	/// <summary>
	/// This is the last default; a new message needs both a field here and a matching property with
	/// its DefaultValue above.
	/// </summary>
	private string smtpValidationCompletedString = "Smtp validation completed";
	#endregion
}
}
