using System.ComponentModel;
using System.Drawing.Design;
using System.Security.Permissions;

namespace ComponentPro.Net
{
	/// <summary>
	/// A class that wraps Email Validator's localizable properties in one unit so they appear 
	/// in the properties browser as expandable items. 
	/// </summary>	
	/// <seealso cref="EmailValidator.LocalizationSettings"/>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[EditorBrowsable(EditorBrowsableState.Advanced)]	
	public class EmailValidatorLocalizationSettings
	{
		/// <summary>
		/// The defaults must stay identical to the DefaultValue attribute on each property.
		/// Otherwise the designer treats the default as changed and serializes it.
		/// </summary>
		private string m_validatingEmailCompleted = "Validating email completed";
		/// <summary>
		/// Any format string containing "{0}" receives the email address when it is formatted. A
		/// replacement string that uses a higher index such as "{1}" makes string.Format throw.
		/// </summary>
		private string m_validatingEmailStarted = "Validating email '{0}' started";
		private string m_checkingInEmailLists = "Checking in email lists started";
		private string m_checkingInEmailListsCompleted = "Checking in email lists completed";
		private string m_foundInBlackList = "Found '{0}' in black email list";
		/// <summary>
		/// The property is named NotFoundInWhiteListString and the text reports that the address
		/// was not found, while the property description speaks of finding it.
		/// </summary>
		private string m_notFoundInWhiteList = "Not found '{0}' in white email list";
		private string m_checkingInMailboxDomainList = "Checking in Mailbox domain List started";
		private string m_foundInMailboxDomainList = "Found '{0}' in Mailbox domain List";
		private string m_checkingInMailboxDomainListCompleted = "Checking in Mailbox domain List completed";
		private string m_checkingEmailSyntax = "Checking email syntax started";
		private string m_emailSyntaxIsNotCorrect = "Email '{0}' is not correct";
		private string m_checkingEmailSyntaxCompleted = "Checking email syntax completed";
		private string m_mailExchangeRecordValidation = "MailExchangeRecords validation started";
		private string m_mailExchangeRecordValidationCompleted = "MailExchangeRecords validation completed";
		/// <summary>
		/// In this string and the next, "{0}" is the server address rather than the email address.
		/// </summary>
		private string m_connectingTo = "Connecting to {0}...";
		private string m_connectionToFailed = "Connection to {0} failed!";
		private string m_mailboxValidation = "Mailbox validation started";
		private string m_mailboxValid = "Mailbox valid";
		private string m_mailboxInvalid = "MAILBOX INVALID!";
		private string m_mailboxValidationCompleted = "Mailbox validation completed";
		private string m_smtpValidationStarted = "Smtp validation started";
		private string m_smtpValidationCompleted = "Smtp validation completed";

		/// <summary>
		/// Initializes a new instance of the <see cref="EmailValidatorLocalizationSettings"/> class.
		/// </summary>
		public EmailValidatorLocalizationSettings()
		{}

		/// <summary>
		/// Gets or sets a string value. This message is shown after validation completed.
		/// </summary>
		[Description("This message is shown after validation completed.")]
		[Localizable(true),DefaultValue("Validating email completed")]
		public string ValidatingEmailCompletedString
		{
			get
			{
				return m_validatingEmailCompleted;
			}
			set
			{
				// Setters accept any value, including null, and no format placeholders are
				// checked.
				m_validatingEmailCompleted = value;
			}
		}

		/// <summary>
		/// Gets or sets a string value. This message is shown when validator starts the validation progress. {0} is email address.
		/// </summary>
		[Description("This message is shown when validator starts the validation progress. {0} is email address.")]
		[Localizable(true),DefaultValue("Validating email '{0}' started")]
		public string ValidatingEmailStartedString
		{
			get
			{
				return m_validatingEmailStarted;
			}
			set
			{
				m_validatingEmailStarted = value;
			}
		}

		/// <summary>
		/// Gets or sets a string value. This message is shown when validator starts checking the email address in BlackList and WhiteList.
		/// </summary>
		[Description("This message is shown when validator starts checking the email address in BlackList and WhiteList.")]
		[Localizable(true),DefaultValue("Checking in email lists started")]
		public string CheckingInEmailListsString
		{
			get
			{
				return m_checkingInEmailLists;
			}
			set
			{
				m_checkingInEmailLists = value;
			}
		}

		/// <summary>
		/// Gets or sets a string value. This message is shown after validator completes checking in BlackList and WhiteList.
		/// </summary>
		[Description("This message is shown after validator completes checking in BlackList and WhiteList.")]
		[Localizable(true),DefaultValue("Checking in email lists completed")]
		public string CheckingInEmailListsCompletedString
		{
			get
			{
				return m_checkingInEmailListsCompleted;
			}
			set
			{
				m_checkingInEmailListsCompleted = value;
			}
		}

		/// <summary>
		/// Gets or sets a string value. This message is shown when the email address is found in the BlackList. {0} is email address.
		/// </summary>
		[Description("This message is shown when the email address is found in the BlackList. {0} is email address.")]
		[Localizable(true),DefaultValue("Found '{0}' in black email list")]
		public string FoundInBlackListString
		{
			get
			{
				return m_foundInBlackList;
			}
			set
			{
				m_foundInBlackList = value;
			}
		}

		/// <summary>
		/// Gets or sets a string value. This message is shown when email address is found in the WhiteList. {0} is email address.
		/// </summary>
		[Description("This message is shown when email address is found in the WhiteList. {0} is email address.")]
		[Localizable(true),DefaultValue("Not found '{0}' in white email list")]
		public string NotFoundInWhiteListString
		{
			get
			{
				return m_notFoundInWhiteList;
			}
			set
			{
				m_notFoundInWhiteList = value;
			}
		}

		/// <summary>
		/// Gets or sets a string value. This message is shown when validator starts checking Mailbox.
		/// </summary>
		[Description("This message is shown when validator starts checking Mailbox.")]
		[Localizable(true),DefaultValue("Checking in Mailbox domain List started")]
		public string CheckingInMailboxDomainListString
		{
			get
			{
				return m_checkingInMailboxDomainList;
			}
			set
			{
				m_checkingInMailboxDomainList = value;
			}
		}

		/// <summary>
		/// Gets or sets a string value. This message is shown after validation found the email address in Mailbox. {0} is email address.
		/// </summary>
		[Description("This message is shown after validation found the email address in Mailbox. {0} is email address.")]
		[Localizable(true),DefaultValue("Found '{0}' in Mailbox domain List")]
		public string FoundInMailboxDomainListString
		{
			get
			{
				return m_foundInMailboxDomainList;
			}
			set
			{
				m_foundInMailboxDomainList = value;
			}
		}

		/// <summary>
		/// Gets or sets a string value. This message is shown after validator completes checking Mailbox.
		/// </summary>
		[Description("This message is shown after validator completes checking Mailbox.")]
		[Localizable(true),DefaultValue("Checking in Mailbox domain List completed")]
		public string CheckingInMailboxDomainListCompletedString
		{
			get
			{
				return m_checkingInMailboxDomainListCompleted;
			}
			set
			{
				m_checkingInMailboxDomainListCompleted = value;
			}
		}

		/// <summary>
		/// Gets or sets a string value. This message is shown when validator starts checking email syntax.
		/// </summary>
		[Description("This message is shown when validator starts checking email syntax.")]
		[Localizable(true),DefaultValue("Checking email syntax started")]
		public string CheckingEmailSyntaxString
		{
			get
			{
				return m_checkingEmailSyntax;
			}
			set
			{
				m_checkingEmailSyntax = value;
			}
		}

		/// <summary>
		/// Gets or sets a string value. This message is shown when email is not correct in syntax. {0} is email address.
		/// </summary>
		[Description("This message is shown when email is not correct in syntax. {0} is email address.")]
		[Localizable(true),DefaultValue("Email '{0}' is not correct")]
		public string EmailSyntaxIsNotCorrectString
		{
			get
			{
				return m_emailSyntaxIsNotCorrect;
			}
			set
			{
				m_emailSyntaxIsNotCorrect = value;
			}
		}

		/// <summary>
		/// Gets or sets a string value. This message is shown after validator completes checking email syntax.
		/// </summary>
		[Description("This message is shown after validator completes checking email syntax.")]
		[Localizable(true),DefaultValue("Checking email syntax completed")]
		public string CheckingEmailSyntaxCompletedString
		{
			get
			{
				return m_checkingEmailSyntaxCompleted;
			}
			set
			{
				m_checkingEmailSyntaxCompleted = value;
			}
		}

		/// <summary>
		/// Gets or sets a string value. This message is shown when validator starts checking MXRecords.
		/// </summary>
		[Description("This message is shown when validator starts checking MXRecords.")]
		[Localizable(true),DefaultValue("MailExchangeRecords validation started")]
		public string MailExchangeRecordValidationStartedString
		{
			get
			{
				return m_mailExchangeRecordValidation;
			}
			set
			{
				m_mailExchangeRecordValidation = value;
			}
		}

		/// <summary>
		/// Gets or sets a string value. This message is shown after validator completes checking MXRecords.
		/// </summary>
		[Description("This message is shown after validator completes checking MXRecords.")]
		[Localizable(true),DefaultValue("MailExchangeRecords validation completed")]
		public string MailExchangeRecordValidationCompletedString
		{
			get
			{
				return m_mailExchangeRecordValidationCompleted;
			}
			set
			{
				m_mailExchangeRecordValidationCompleted = value;
			}
		}

		/// <summary>
		/// Gets or sets a string value. This message is shown when validator is trying to connect to SMTP server. {0} is server address.
		/// </summary>
		[Description("This message is shown when validator is trying to connect to SMTP server. {0} is server address.")]
		[Localizable(true),DefaultValue("Connecting to {0}...")]
		public string ConnectingToString
		{
			get
			{
				return m_connectingTo;
			}
			set
			{
				m_connectingTo = value;
			}
		}

		/// <summary>
		/// Gets or sets a string value. This message is shown after validator failed to connect to SMTP server. {0} is server address.
		/// </summary>
		[Description("This message is shown after validator failed to connect to SMTP server. {0} is server address.")]
		[Localizable(true),DefaultValue("Connection to {0} failed!")]
		public string ConnectionToFailedString
		{
			get
			{
				return m_connectionToFailed;
			}
			set
			{
				m_connectionToFailed = value;
			}
		}

		/// <summary>
		/// Gets or sets a string value. This message is shown when validator starts checking Mailbox.
		/// </summary>
		[Description("This message is shown when validator starts checking Mailbox.")]
		[Localizable(true),DefaultValue("Mailbox validation started")]
		public string MailboxValidationStartedString
		{
			get
			{
				return m_mailboxValidation;
			}
			set
			{
				m_mailboxValidation = value;
			}
		}

		/// <summary>
		/// Gets or sets a string value. This message is shown when a Mailbox is valid.
		/// </summary>
		[Description("This message is shown when a Mailbox is valid.")]
		[Localizable(true),DefaultValue("Mailbox valid")]
		public string MailboxValidString
		{
			get
			{
				return m_mailboxValid;
			}
			set
			{
				m_mailboxValid = value;
			}
		}

		/// <summary>
		/// Gets or sets a string value. This message is shown when a Mailbox is invalid.
		/// </summary>
		[Description("This message is shown when a Mailbox is invalid.")]
		[Localizable(true),DefaultValue("MAILBOX INVALID!")]
		public string MailboxInvalidString
		{
			get
			{
				return m_mailboxInvalid;
			}
			set
			{
				m_mailboxInvalid = value;
			}
		}

		/// <summary>
		/// Gets or sets a string value. This message is shown after validator completes Mailbox checking.
		/// </summary>
		[Description("This message is shown after validator completes Mailbox checking.")]
		[Localizable(true),DefaultValue("Mailbox validation completed")]
		public string MailboxValidationCompletedString
		{
			get
			{
				return m_mailboxValidationCompleted;
			}
			set
			{
				m_mailboxValidationCompleted = value;
			}
		}

		/// <summary>
		/// Gets or sets a string value. This message is shown when validator starts checking Smtp connection.
		/// </summary>
		[Description("This message is shown when validator starts checking Smtp connection.")]
		[Localizable(true),DefaultValue("Smtp validation started")]
		public string SmtpValidationStartedString
		{
			get
			{
				return m_smtpValidationStarted;
			}
			set
			{
				m_smtpValidationStarted = value;
			}
		}

		/// <summary>
		/// Gets or sets a string value. This message is shown after validator completes checking Smtp connection.
		/// </summary>
		[Description("This message is shown after validator completes checking Smtp connection.")]
		[Localizable(true),DefaultValue("Smtp validation completed")]
		public string SmtpValidationCompletedString
		{
			get
			{
				return m_smtpValidationCompleted;
			}
			set
			{
				m_smtpValidationCompleted = value;
			}
		}

	}
}
