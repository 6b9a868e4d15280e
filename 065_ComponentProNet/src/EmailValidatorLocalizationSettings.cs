/*
 * Holds the editable texts for each validation step, with English defaults set in field
 * initializers. Each text sits in a private field behind a get/set property that stores any value
 * unchanged, null and empty included. Most steps have a started text and a completed text. The
 * texts containing {0} carry one format item for a single value.
 */
using System.Collections.Generic;
using ComponentPro.Net;

#pragma warning disable 0809, 1591

namespace ComponentPro.Net
{
	/// <summary>
	/// An instance starts with the defaults and is changed through its properties; nothing here
	/// formats or checks the texts.
	/// </summary>
	public class EmailValidatorLocalizationSettings
	{
		/// <summary>
		/// Closing text of a whole email's validation; it has no format item.
		/// </summary>
		private string validatingEmailCompletedString		= "Validating email completed";
		/// <summary>
		/// Opening text of a whole email's validation; {0} is its one slot for a value.
		/// </summary>
		private string validatingEmailStartedString			= "Validating email '{0}' started";
		private string checkingInEmailListsString			= "Checking in email lists started";
		private string checkingInEmailListsCompletedString = "Checking in email lists completed";
		/// <summary>
		/// The list-hit texts carry {0}, which the default wording places inside quotes.
		/// </summary>
		private string foundInBlackListString = "Found '{0}' in black email list";
		private string notFoundInWhiteListString = "Not found '{0}' in white email list";
		private string checkingInMailboxDomainListString = "Checking in Mailbox domain List started";
		private string foundInMailboxDomainListString = "Found '{0}' in Mailbox domain List";
		private string checkingInMailboxDomainListCompletedString = "Checking in Mailbox domain List completed";
		/// <summary>
		/// Syntax check texts: a started text, a failure text with {0}, and a completed text.
		/// </summary>
		private string checkingEmailSyntaxString = "Checking email syntax started";
		private string emailSyntaxIsNotCorrectString = "Email '{0}' is not correct";
		private string checkingEmailSyntaxCompletedString = "Checking email syntax completed";
		/// <summary>
		/// The opening and closing texts of the mail exchange record step carry no format item.
		/// </summary>
		private string mailExchangeRecordValidationStartedString = "MailExchangeRecords validation started";
		private string mailExchangeRecordValidationCompletedString = "MailExchangeRecords validation completed";
		/// <summary>
		/// Both connection texts carry {0}; by default the failure text ends with an exclamation
		/// mark.
		/// </summary>
		private string connectingToString = "Connecting to {0}...";
		private string connectionToFailedString = "Connection to {0} failed!";
		private string mailboxValidationStartedString			= "Mailbox validation started";
		private string mailboxValidString = "Mailbox valid";
		/// <summary>
		/// In the default texts, upper case sets the invalid outcome apart from MailboxValidString.
		/// </summary>
		private string mailboxInvalidString = "MAILBOX INVALID!";
		private string mailboxValidationCompletedString	= "Mailbox validation completed";
		/// <summary>
		/// Opening and closing texts of the SMTP step, separate from the mailbox step texts.
		/// </summary>
		private string smtpValidationStartedString			= "Smtp validation started";
		private string smtpValidationCompletedString		= "Smtp validation completed";

		/// <summary>
		/// Does no work: every default comes from the field initializers, so each new instance
		/// starts with the same English texts.
		/// </summary>
		public EmailValidatorLocalizationSettings()
		{
		}

		/// <summary>
		/// Setting a property changes only this instance; the other texts keep their current
		/// values.
		/// </summary>
		public string ValidatingEmailCompletedString
		{
			get{ return validatingEmailCompletedString; }
			set{ this.validatingEmailCompletedString = value; }
		}

		public string ValidatingEmailStartedString
		{
			get{ return validatingEmailStartedString; }
			set{ this.validatingEmailStartedString = value; }
		}

		/// <summary>
		/// Opening text of the list check; it pairs with CheckingInEmailListsCompletedString even
		/// though its name lacks Started.
		/// </summary>
		public string CheckingInEmailListsString
		{
			get{ return checkingInEmailListsString; }
			set{ this.checkingInEmailListsString = value; }
		}

		public string CheckingInEmailListsCompletedString
		{
			get{ return checkingInEmailListsCompletedString; }
			set{ this.checkingInEmailListsCompletedString = value; }
		}

		public string FoundInBlackListString
		{
			get{ return foundInBlackListString; }
			set{ this.foundInBlackListString = value; }
		}

		public string NotFoundInWhiteListString
		{
			get{ return notFoundInWhiteListString; }
			set{ this.notFoundInWhiteListString = value; }
		}

		/// <summary>
		/// Opening text of the mailbox domain list check; FoundInMailboxDomainListString reports a
		/// match through {0}.
		/// </summary>
		public string CheckingInMailboxDomainListString
		{
			get{ return checkingInMailboxDomainListString; }
			set{ this.checkingInMailboxDomainListString = value; }
		}

		public string FoundInMailboxDomainListString
		{
			get{ return foundInMailboxDomainListString; }
			set{ this.foundInMailboxDomainListString = value; }
		}

		public string CheckingInMailboxDomainListCompletedString
		{
			get{ return checkingInMailboxDomainListCompletedString; }
			set{ this.checkingInMailboxDomainListCompletedString = value; }
		}

		public string CheckingEmailSyntaxString
		{
			get{ return checkingEmailSyntaxString; }
			set{ this.checkingEmailSyntaxString = value; }
		}

		public string EmailSyntaxIsNotCorrectString
		{
			get{ return emailSyntaxIsNotCorrectString; }
			set{ this.emailSyntaxIsNotCorrectString = value; }
		}

		public string CheckingEmailSyntaxCompletedString
		{
			get{ return checkingEmailSyntaxCompletedString; }
			set{ this.checkingEmailSyntaxCompletedString = value; }
		}

		public string MailExchangeRecordValidationStartedString
		{
			get{ return mailExchangeRecordValidationStartedString; }
			set{ this.mailExchangeRecordValidationStartedString = value; }
		}

		public string MailExchangeRecordValidationCompletedString
		{
			get{ return mailExchangeRecordValidationCompletedString; }
			set{ this.mailExchangeRecordValidationCompletedString = value; }
		}

		public string ConnectingToString
		{
			get{ return connectingToString; }
			set{ this.connectingToString = value; }
		}

		public string ConnectionToFailedString
		{
			get{ return connectionToFailedString; }
			set{ this.connectionToFailedString = value; }
		}
		
		public string MailboxValidationStartedString
		{
			get{ return mailboxValidationStartedString; }
			set{ this.mailboxValidationStartedString = value; }
		}

		/// <summary>
		/// Outcome texts for a mailbox check, one for a valid mailbox and one for an invalid one.
		/// </summary>
		public string MailboxValidString
		{
			get{ return mailboxValidString; }
			set{ this.mailboxValidString = value; }
		}

		public string MailboxInvalidString
		{
			get{ return mailboxInvalidString; }
			set{ this.mailboxInvalidString = value; }
		}

		public string MailboxValidationCompletedString
		{
			get{ return mailboxValidationCompletedString; }
			set{ this.mailboxValidationCompletedString = value; }
		}

		public string SmtpValidationStartedString
		{
			get{ return smtpValidationStartedString; }
			set{ this.smtpValidationStartedString = value; }
		}

		public string SmtpValidationCompletedString
		{
			get{ return smtpValidationCompletedString; }
			set{ this.smtpValidationCompletedString = value; }
		}
	}
}
