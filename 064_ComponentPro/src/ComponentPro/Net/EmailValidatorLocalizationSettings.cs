/*
 * Holds the text of each progress and result message of an email validation run, one string per
 * stage: the whole run, the email lists, the mailbox domain list, syntax, MX records, connecting,
 * the mailbox and SMTP. Each field starts with an English default. Its property returns the field
 * and replaces it with the value given, as is. There is no check for null, an empty string or a
 * missing placeholder. Several defaults are composite format strings with one '{0}' slot for a
 * value supplied with the message.
 */
namespace ComponentPro.Net;

public class EmailValidatorLocalizationSettings
{
	private string validatingEmailCompleted = "Validating email completed";

	/// <summary>
	/// Unlike the completed message above, this default has a '{0}' slot, so the text for the start
	/// of a run carries a value and the text for the end carries none.
	/// </summary>
	private string validatingEmailStarted = "Validating email '{0}' started";

	private string checkingInEmailLists = "Checking in email lists started";

	private string checkingInEmailListsCompleted = "Checking in email lists completed";

	/// <summary>
	/// The black list and white list defaults each hold one '{0}' slot. The black list text reports
	/// a match and the white list text reports a miss, so each says why an address was flagged.
	/// </summary>
	private string foundInBlackList = "Found '{0}' in black email list";

	private string notFoundInWhiteList = "Not found '{0}' in white email list";

	private string checkingInMailboxDomainList = "Checking in Mailbox domain List started";

	/// <summary>
	/// The two messages for the start and end of this check have no slot. Only this match message
	/// holds '{0}'.
	/// </summary>
	private string foundInMailboxDomainList = "Found '{0}' in Mailbox domain List";

	private string checkingInMailboxDomainListCompleted = "Checking in Mailbox domain List completed";

	private string checkingEmailSyntax = "Checking email syntax started";

	/// <summary>
	/// The only syntax message with a '{0}' slot. The start and end messages of the syntax check
	/// are fixed text.
	/// </summary>
	private string emailSyntaxIsNotCorrect = "Email '{0}' is not correct";

	private string checkingEmailSyntaxCompleted = "Checking email syntax completed";

	private string mailExchangeRecordValidationStarted = "MailExchangeRecords validation started";

	private string mailExchangeRecordValidationCompleted = "MailExchangeRecords validation completed";

	/// <summary>
	/// Both connection messages hold one '{0}' slot. The attempt text ends with '...' and the
	/// failure text with '!'.
	/// </summary>
	private string connectingTo = "Connecting to {0}...";

	private string connectionToFailed = "Connection to {0} failed!";

	private string mailboxValidationStarted = "Mailbox validation started";

	private string mailboxValid = "Mailbox valid";

	/// <summary>
	/// The default is in upper case, unlike every other message here, so an invalid mailbox stands
	/// out among the lines.
	/// </summary>
	private string mailboxInvalid = "MAILBOX INVALID!";

	private string mailboxValidationCompleted = "Mailbox validation completed";

	private string smtpValidationStarted = "Smtp validation started";

	private string smtpValidationCompleted = "Smtp validation completed";

	/// <summary>
	/// This property and every one below pass their field straight through. A null or empty value
	/// is stored unchanged and returned by the next get, and a replacement without '{0}' is kept as
	/// given.
	/// </summary>
	public string ValidatingEmailCompletedString
	{
		get
		{
			return validatingEmailCompleted;
		}
		set
		{
			validatingEmailCompleted = value;
		}
	}

	public string ValidatingEmailStartedString
	{
		get
		{
			return validatingEmailStarted;
		}
		set
		{
			validatingEmailStarted = value;
		}
	}

	public string CheckingInEmailListsString
	{
		get
		{
			return checkingInEmailLists;
		}
		set
		{
			checkingInEmailLists = value;
		}
	}

	public string CheckingInEmailListsCompletedString
	{
		get
		{
			return checkingInEmailListsCompleted;
		}
		set
		{
			checkingInEmailListsCompleted = value;
		}
	}

	public string FoundInBlackListString
	{
		get
		{
			return foundInBlackList;
		}
		set
		{
			foundInBlackList = value;
		}
	}

	public string NotFoundInWhiteListString
	{
		get
		{
			return notFoundInWhiteList;
		}
		set
		{
			notFoundInWhiteList = value;
		}
	}

	public string CheckingInMailboxDomainListString
	{
		get
		{
			return checkingInMailboxDomainList;
		}
		set
		{
			checkingInMailboxDomainList = value;
		}
	}

	public string FoundInMailboxDomainListString
	{
		get
		{
			return foundInMailboxDomainList;
		}
		set
		{
			foundInMailboxDomainList = value;
		}
	}

	public string CheckingInMailboxDomainListCompletedString
	{
		get
		{
			return checkingInMailboxDomainListCompleted;
		}
		set
		{
			checkingInMailboxDomainListCompleted = value;
		}
	}

	public string CheckingEmailSyntaxString
	{
		get
		{
			return checkingEmailSyntax;
		}
		set
		{
			checkingEmailSyntax = value;
		}
	}

	public string EmailSyntaxIsNotCorrectString
	{
		get
		{
			return emailSyntaxIsNotCorrect;
		}
		set
		{
			emailSyntaxIsNotCorrect = value;
		}
	}

	public string CheckingEmailSyntaxCompletedString
	{
		get
		{
			return checkingEmailSyntaxCompleted;
		}
		set
		{
			checkingEmailSyntaxCompleted = value;
		}
	}

	public string MailExchangeRecordValidationStartedString
	{
		get
		{
			return mailExchangeRecordValidationStarted;
		}
		set
		{
			mailExchangeRecordValidationStarted = value;
		}
	}

	public string MailExchangeRecordValidationCompletedString
	{
		get
		{
			return mailExchangeRecordValidationCompleted;
		}
		set
		{
			mailExchangeRecordValidationCompleted = value;
		}
	}

	public string ConnectingToString
	{
		get
		{
			return connectingTo;
		}
		set
		{
			connectingTo = value;
		}
	}

	public string ConnectionToFailedString
	{
		get
		{
			return connectionToFailed;
		}
		set
		{
			connectionToFailed = value;
		}
	}

	public string MailboxValidationStartedString
	{
		get
		{
			return mailboxValidationStarted;
		}
		set
		{
			mailboxValidationStarted = value;
		}
	}

	public string MailboxValidString
	{
		get
		{
			return mailboxValid;
		}
		set
		{
			mailboxValid = value;
		}
	}

	public string MailboxInvalidString
	{
		get
		{
			return mailboxInvalid;
		}
		set
		{
			mailboxInvalid = value;
		}
	}

	public string MailboxValidationCompletedString
	{
		get
		{
			return mailboxValidationCompleted;
		}
		set
		{
			mailboxValidationCompleted = value;
		}
	}

	public string SmtpValidationStartedString
	{
		get
		{
			return smtpValidationStarted;
		}
		set
		{
			smtpValidationStarted = value;
		}
	}

	public string SmtpValidationCompletedString
	{
		get
		{
			return smtpValidationCompleted;
		}
		set
		{
			smtpValidationCompleted = value;
		}
	}
}
