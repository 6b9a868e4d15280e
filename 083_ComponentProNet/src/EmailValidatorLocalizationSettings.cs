namespace ComponentPro.Net
{
	/// <summary>
	/// Contains all status messages for EmailValidator.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class EmailValidatorLocalizationSettings
	{
		/// <summary>
		/// Gets or sets a string which is used to indicate that the email validation is in a start status.
		/// </summary>
		[System.ComponentModel.DefaultValue("Validating email '{0}' started")]
		[System.ComponentModel.Description("This message is shown when validator starts the validation progress. {0} is email address.")]
		[System.ComponentModel.Localizable(true)]
		public string ValidatingEmailStartedString
		{
			get { return m_ValidatingEmailStartedString;}
			set { m_ValidatingEmailStartedString = value; }
		}
		/// <summary>
		/// Each default must stay equal to its DefaultValue attribute, or designers will wrongly
		/// treat the property as changed and serialize it.
		/// </summary>
		string m_ValidatingEmailStartedString = "Validating email '{0}' started";
		
		/// <summary>
		/// Gets or sets a string which is used to indicate that the email validation is in completed status.
		/// </summary>
		[System.ComponentModel.DefaultValue("Validating email completed")]
		[System.ComponentModel.Description("This message is shown after validation completed.")]
		[System.ComponentModel.Localizable(true)]
		public string ValidatingEmailCompletedString
		{
			get { return m_ValidatingEmailCompletedString;}
			set { m_ValidatingEmailCompletedString = value; }
		}
		string m_ValidatingEmailCompletedString = "Validating email completed";
		
		/// <summary>
		/// Gets or sets a string which is used to indicate that the email validation is started check status.
		/// </summary>
		[System.ComponentModel.DefaultValue("Checking in email lists started")]
		[System.ComponentModel.Description("This message is shown when validator starts checking the email address in BlackList and WhiteList.")]
		[System.ComponentModel.Localizable(true)]
		public string CheckingInEmailListsString
		{
			get { return m_CheckingInEmailListsString;}
			set { m_CheckingInEmailListsString = value; }
		}
		string m_CheckingInEmailListsString = "Checking in email lists started";
		
		/// <summary>
		/// Gets or sets a string which is used to indicate that the email validation is completed check status.
		/// </summary>
		[System.ComponentModel.DefaultValue("Checking in email lists completed")]
		[System.ComponentModel.Description("This message is shown after validator completes checking in BlackList and WhiteList.")]
		[System.ComponentModel.Localizable(true)]
		public string CheckingInEmailListsCompletedString
		{
			get { return m_CheckingInEmailListsCompletedString;}
			set { m_CheckingInEmailListsCompletedString = value; }
		}
		string m_CheckingInEmailListsCompletedString = "Checking in email lists completed";

		/// <summary>
		/// Gets or sets a string which is used to indicate that the email address found in BlackList file.
		/// </summary>
		[System.ComponentModel.DefaultValue("Found '{0}' in black email list")]
		[System.ComponentModel.Description("This message is shown when the email address is found in the BlackList. {0} is email address.")]
		[System.ComponentModel.Localizable(true)]
		public string FoundInBlackListString
		{
			get { return m_FoundInBlackListString;}
			set { m_FoundInBlackListString = value; }
		}
		/// <summary>
		/// The message gets the email address as {0}; a custom string that needs more placeholders
		/// will fail when formatted.
		/// </summary>
		string m_FoundInBlackListString = "Found '{0}' in black email list";
		
		/// <summary>
		/// Gets or sets a string which is used to indicate that the email address is not found in WhiteList.
		/// </summary>
		[System.ComponentModel.DefaultValue("Not found '{0}' in white email list")]
		[System.ComponentModel.Description("This message is shown when email address is found in the WhiteList. {0} is email address.")]
		[System.ComponentModel.Localizable(true)]
		public string NotFoundInWhiteListString
		{
			get { return m_NotFoundInWhiteListString;}
			set { m_NotFoundInWhiteListString = value; }
		}
		/// <summary>
		/// Despite the Description, this message is for an address missing from the WhiteList, as
		/// its name and default text say.
		/// </summary>
		string m_NotFoundInWhiteListString = "Not found '{0}' in white email list";
		
		/// <summary>
		/// Gets or sets a string which is used to indicate that the email validation is started MailboxDomainCheck status.
		/// </summary>
		[System.ComponentModel.DefaultValue("Checking in Mailbox domain List started")]
		[System.ComponentModel.Description("This message is shown when validator starts checking Mailbox.")]
		[System.ComponentModel.Localizable(true)]
		public string CheckingInMailboxDomainListString
		{
			get { return m_CheckingInMailboxDomainListString;}
			set { m_CheckingInMailboxDomainListString = value; }
		}
		string m_CheckingInMailboxDomainListString = "Checking in Mailbox domain List started";
		
		/// <summary>
		/// Gets or sets a string which is used to indicate that the email validation found the email address in Mailbox.
		/// </summary>
		[System.ComponentModel.DefaultValue("Found '{0}' in Mailbox domain List")]
		[System.ComponentModel.Description("This message is shown after validation found the email address in Mailbox. {0} is email address.")]
		[System.ComponentModel.Localizable(true)]
		public string FoundInMailboxDomainListString
		{
			get { return m_FoundInMailboxDomainListString;}
			set { m_FoundInMailboxDomainListString = value; }
		}
		string m_FoundInMailboxDomainListString = "Found '{0}' in Mailbox domain List";
		
		/// <summary>
		/// Gets or sets a string which is used to indicate that the email validation is completed MailboxDomainCheck status.
		/// </summary>
		[System.ComponentModel.DefaultValue("Checking in Mailbox domain List completed")]
		[System.ComponentModel.Description("This message is shown after validator completes checking Mailbox.")]
		[System.ComponentModel.Localizable(true)]
		public string CheckingInMailboxDomainListCompletedString
		{
			get { return m_CheckingInMailboxDomainListCompletedString;}
			set { m_CheckingInMailboxDomainListCompletedString = value; }
		}
		string m_CheckingInMailboxDomainListCompletedString = "Checking in Mailbox domain List completed";
		
		/// <summary>
		/// Gets or sets a string which is used to indicate that the email validation is started check status.
		/// </summary>
		[System.ComponentModel.DefaultValue("Checking email syntax started")]
		[System.ComponentModel.Description("This message is shown when validator starts checking email syntax.")]
		[System.ComponentModel.Localizable(true)]
		public string CheckingEmailSyntaxString
		{
			get { return m_CheckingEmailSyntaxString;}
			set { m_CheckingEmailSyntaxString = value; }
		}
		string m_CheckingEmailSyntaxString = "Checking email syntax started";
		
		/// <summary>
		/// Gets or sets a string which is used to indicate that the email ddress syntax is not correct.
		/// </summary>
		[System.ComponentModel.DefaultValue("Email '{0}' is not correct")]
		[System.ComponentModel.Description("This message is shown when email is not correct in syntax. {0} is email address.")]
		[System.ComponentModel.Localizable(true)]
		public string EmailSyntaxIsNotCorrectString
		{
			get { return m_EmailSyntaxIsNotCorrectString;}
			set { m_EmailSyntaxIsNotCorrectString = value; }
		}
		string m_EmailSyntaxIsNotCorrectString = "Email '{0}' is not correct";
		
		/// <summary>
		/// Gets or sets a string which is used to indicate that the email ddress syntax is correct.
		/// </summary>
		[System.ComponentModel.DefaultValue("Checking email syntax completed")]
		[System.ComponentModel.Description("This message is shown after validator completes checking email syntax.")]
		[System.ComponentModel.Localizable(true)]
		public string CheckingEmailSyntaxCompletedString
		{
			get { return m_CheckingEmailSyntaxCompletedString;}
			set { m_CheckingEmailSyntaxCompletedString = value; }
		}
		string m_CheckingEmailSyntaxCompletedString = "Checking email syntax completed";
		
		/// <summary>
		/// Gets or sets a string which is used to indicate that the email validation is started check status.
		/// </summary>
		[System.ComponentModel.DefaultValue("MailExchangeRecords validation started")]
		[System.ComponentModel.Description("This message is shown when validator starts checking MXRecords.")]
		[System.ComponentModel.Localizable(true)]
		public string MailExchangeRecordValidationStartedString
		{
			get { return m_MailExchangeRecordValidationStartedString;}
			set { m_MailExchangeRecordValidationStartedString = value; }
		}
		string m_MailExchangeRecordValidationStartedString = "MailExchangeRecords validation started";
		
		/// <summary>
		/// Gets or sets a string which is used to indicate that the email validation is completed check status.
		/// </summary>
		[System.ComponentModel.DefaultValue("MailExchangeRecords validation completed")]
		[System.ComponentModel.Description("This message is shown after validator completes checking MXRecords.")]
		[System.ComponentModel.Localizable(true)]
		public string MailExchangeRecordValidationCompletedString
		{
			get { return m_MailExchangeRecordValidationCompletedString;}
			set { m_MailExchangeRecordValidationCompletedString = value; }
		}
		string m_MailExchangeRecordValidationCompletedString = "MailExchangeRecords validation completed";
		
		/// <summary>
		/// Gets or sets a string which is used to indicate that the email validation is check connection.
		/// </summary>
		[System.ComponentModel.DefaultValue("Connecting to {0}...")]
		[System.ComponentModel.Description("This message is shown when validator is trying to connect to SMTP server. {0} is server address.")]
		[System.ComponentModel.Localizable(true)]
		public string ConnectingToString
		{
			get { return m_ConnectingToString;}
			set { m_ConnectingToString = value; }
		}
		/// <summary>
		/// Here {0} is the server address, not the email address.
		/// </summary>
		string m_ConnectingToString = "Connecting to {0}...";
		
		/// <summary>
		/// Gets or sets a string which is used to indicate mail server connection is failed.
		/// </summary>
		[System.ComponentModel.DefaultValue("Connection to {0} failed!")]
		[System.ComponentModel.Description("This message is shown after validator failed to connect to SMTP server. {0} is server address.")]
		[System.ComponentModel.Localizable(true)]
		public string ConnectionToFailedString
		{
			get { return m_ConnectionToFailedString;}
			set { m_ConnectionToFailedString = value; }
		}
		/// <summary>
		/// Shown after connecting fails; {0} is the same server address used in ConnectingToString.
		/// </summary>
		string m_ConnectionToFailedString = "Connection to {0} failed!";
		
		/// <summary>
		/// Gets or sets a string which is used to indicate that the email validation is started check status.
		/// </summary>
		[System.ComponentModel.DefaultValue("Mailbox validation started")]
		[System.ComponentModel.Description("This message is shown when validator starts checking Mailbox.")]
		[System.ComponentModel.Localizable(true)]
		public string MailboxValidationStartedString
		{
			get { return m_MailboxValidationStartedString;}
			set { m_MailboxValidationStartedString = value; }
		}
		string m_MailboxValidationStartedString = "Mailbox validation started";
		
		/// <summary>
		/// Gets or sets a string which is used to indicate that the email mailbox is valid.
		/// </summary>
		[System.ComponentModel.DefaultValue("Mailbox valid")]
		[System.ComponentModel.Description("This message is shown when a Mailbox is valid.")]
		[System.ComponentModel.Localizable(true)]
		public string MailboxValidString
		{
			get { return m_MailboxValidString;}
			set { m_MailboxValidString = value; }
		}
		string m_MailboxValidString = "Mailbox valid";
		
		/// <summary>
		/// Gets or sets a string which is used to indicate that the email mailbox is invalid.
		/// </summary>
		[System.ComponentModel.DefaultValue("MAILBOX INVALID!")]
		[System.ComponentModel.Description("This message is shown when a Mailbox is invalid.")]
		[System.ComponentModel.Localizable(true)]
		public string MailboxInvalidString
		{
			get { return m_MailboxInvalidString;}
			set { m_MailboxInvalidString = value; }
		}
		/// <summary>
		/// The default is upper case and ends with '!' so an invalid mailbox stands out in the log.
		/// </summary>
		string m_MailboxInvalidString = "MAILBOX INVALID!";
		
		/// <summary>
		/// Gets or sets a string which is used to indicate that the email validation is completed check status.
		/// </summary>
		[System.ComponentModel.DefaultValue("Mailbox validation completed")]
		[System.ComponentModel.Description("This message is shown after validator completes Mailbox checking.")]
		[System.ComponentModel.Localizable(true)]
		public string MailboxValidationCompletedString
		{
			get { return m_MailboxValidationCompletedString;}
			set { m_MailboxValidationCompletedString = value; }
		}
		string m_MailboxValidationCompletedString = "Mailbox validation completed";
		
		/// <summary>
		/// Gets or sets a string which is used to indicate that the email validation is started check status.
		/// </summary>
		[System.ComponentModel.DefaultValue("Smtp validation started")]
		[System.ComponentModel.Description("This message is shown when validator starts checking Smtp connection.")]
		[System.ComponentModel.Localizable(true)]
		public string SmtpValidationStartedString
		{
			get { return m_SmtpValidationStartedString;}
			set { m_SmtpValidationStartedString = value; }
		}
		string m_SmtpValidationStartedString = "Smtp validation started";
		
		/// <summary>
		/// Gets or sets a string which is used to indicate that the email validation is completed check status.
		/// </summary>
		[System.ComponentModel.DefaultValue("Smtp validation completed")]
		[System.ComponentModel.Description("This message is shown after validator completes checking Smtp connection.")]
		[System.ComponentModel.Localizable(true)]
		public string SmtpValidationCompletedString
		{
			get { return m_SmtpValidationCompletedString;}
			set { m_SmtpValidationCompletedString = value; }
		}
		string m_SmtpValidationCompletedString = "Smtp validation completed";
	}
}
