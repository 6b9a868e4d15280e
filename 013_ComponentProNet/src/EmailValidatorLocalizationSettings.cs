using System.Collections.Generic;

namespace ComponentPro.Net
{
    /// <summary>
    /// Provides string values for key messages that are used in details log event during validation process.
    /// </summary>
    public class EmailValidatorLocalizationSettings
    {
        #region Key Messages

        /// <summary>
        /// Every text here is a plain default that callers may replace. Texts containing "{0}" are
        /// probably used as format strings, so a replacement text should keep that placeholder.
        /// </summary>
        string validatingEmailCompletedString = "Validating email completed";
        /// <summary>
        /// Gets or sets a string value that is used for key message: "Validating email completed".
        /// </summary>
        /// <value>The ValidatingEmailCompletedString value.</value>
        public string ValidatingEmailCompletedString
        {
            get { return validatingEmailCompletedString; }
            set { validatingEmailCompletedString = value; }
        }

        /// <summary>
        /// "{0}" receives the address being validated.
        /// </summary>
        string validatingEmailStartedString = "Validating email '{0}' started";
        /// <summary>
        /// Gets or sets string that is used issued when validation level: ValidatingEmail started.
        /// </summary>
        /// <value>The ValidatingEmailStartedString value.</value>
        public string ValidatingEmailStartedString
        {
            get { return validatingEmailStartedString; }
            set { validatingEmailStartedString = value; }
        }

        string checkingInEmailListsString = "Checking in email lists started";
        /// <summary>
        /// Gets or sets string that is used issued when validation level: CheckingInEmailLists started.
        /// </summary>
        /// <value>The CheckingInEmailListsString value.</value>
        public string CheckingInEmailListsString
        {
            get { return checkingInEmailListsString; }
            set { checkingInEmailListsString = value; }
        }
        string checkingInEmailListsCompletedString = "Checking in email lists completed";
        /// <summary>
        /// Gets or sets string that is used issued when validation level: CheckingInEmailLists completed.
        /// </summary>
        /// <value>The CheckingInEmailListsCompletedString value.</value>
        public string CheckingInEmailListsCompletedString
        {
            get { return checkingInEmailListsCompletedString; }
            set { checkingInEmailListsCompletedString = value; }
        }

        /// <summary>
        /// "{0}" receives the address that matched the black list.
        /// </summary>
        string foundInBlackListString = "Found '{0}' in black email list";
        /// <summary>
        /// Gets or sets string that is used in case when a found in black list email is sent to be validated.
        /// </summary>
        /// <value>The FoundInBlackListString value.</value>
        public string FoundInBlackListString
        {
            get { return foundInBlackListString; }
            set { foundInBlackListString = value; }
        }

        /// <summary>
        /// The property description says this is used only when a white list has been specified.
        /// </summary>
        string notFoundInWhiteListString = "Not found '{0}' in white email list";
        /// <summary>
        /// Gets or sets string that is used in case when an email is not found in white lists and white list is specified.
        /// </summary>
        /// <value>The NotFoundInWhiteListString value.</value>
        public string NotFoundInWhiteListString
        {
            get { return notFoundInWhiteListString; }
            set { notFoundInWhiteListString = value; }
        }

        string checkingInMailboxDomainListString = "Checking in Mailbox domain List started";
        /// <summary>
        /// Gets or sets string that is used issued when validation level: CheckingInMailboxDomainList started.
        /// </summary>
        /// <value>The CheckingInMailboxDomainListString value.</value>
        public string CheckingInMailboxDomainListString
        {
            get { return checkingInMailboxDomainListString; }
            set { checkingInMailboxDomainListString = value; }
        }

        /// <summary>
        /// "{0}" receives the address that matched the mailbox domain list.
        /// </summary>
        string foundInMailboxDomainListString = "Found '{0}' in Mailbox domain List";
        /// <summary>
        /// Gets or sets string that is used in case when a found in MailboxDomainList list email is sent to be validated.
        /// </summary>
        /// <value>The FoundInMailboxDomainListString value.</value>
        public string FoundInMailboxDomainListString
        {
            get { return foundInMailboxDomainListString; }
            set { foundInMailboxDomainListString = value; }
        }

        string checkingInMailboxDomainListCompletedString = "Checking in Mailbox domain List completed";
        /// <summary>
        /// Gets or sets string that is used issued when validation level: CheckingInMailboxDomainList completed.
        /// </summary>
        /// <value>The CheckingInMailboxDomainListCompletedString value.</value>
        public string CheckingInMailboxDomainListCompletedString
        {
            get { return checkingInMailboxDomainListCompletedString; }
            set { checkingInMailboxDomainListCompletedString = value; }
        }

        string checkingEmailSyntaxString = "Checking email syntax started";
        /// <summary>
        /// Gets or sets string that is used issued when validation level: CheckingEmailSyntax started.
        /// </summary>
        /// <value>The CheckingEmailSyntaxString value.</value>
        public string CheckingEmailSyntaxString
        {
            get { return checkingEmailSyntaxString; }
            set { checkingEmailSyntaxString = value; }
        }

        /// <summary>
        /// "{0}" receives the address that failed the syntax check.
        /// </summary>
        string emailSyntaxIsNotCorrectString = "Email '{0}' is not correct";
        /// <summary>
        /// Gets or sets string that is used in case when an email has not correct syntax.
        /// </summary>
        /// <value>The EmailSyntaxIsNotCorrectString value.</value>
        public string EmailSyntaxIsNotCorrectString
        {
            get { return emailSyntaxIsNotCorrectString; }
            set { emailSyntaxIsNotCorrectString = value; }
        }

        string checkingEmailSyntaxCompletedString = "Checking email syntax completed";
        /// <summary>
        /// Gets or sets string that is used issued when validation level: CheckingEmailSyntax for completed.
        /// </summary>
        /// <value>The CheckingEmailSyntaxCompletedString value.</value>
        public string CheckingEmailSyntaxCompletedString
        {
            get { return checkingEmailSyntaxCompletedString; }
            set { checkingEmailSyntaxCompletedString = value; }
        }


        string mailExchangeRecordValidationStartedString = "MailExchangeRecords validation started";
        /// <summary>
        /// Gets or sets string that is used issued when validation level: MailExchangeRecordValidation started.
        /// </summary>
        /// <value>The MailExchangeRecordValidationStartedString value.</value>
        public string MailExchangeRecordValidationStartedString
        {
            get { return mailExchangeRecordValidationStartedString; }
            set { mailExchangeRecordValidationStartedString = value; }
        }

        string mailExchangeRecordValidationCompletedString = "MailExchangeRecords validation completed";
        /// <summary>
        /// Gets or sets string that is used issued when validation level: MailExchangeRecordValidation completed.
        /// </summary>
        /// <value>The MailExchangeRecordValidationCompletedString value.</value>
        public string MailExchangeRecordValidationCompletedString
        {
            get { return mailExchangeRecordValidationCompletedString; }
            set { mailExchangeRecordValidationCompletedString = value; }
        }

        /// <summary>
        /// "{0}" receives the mail exchange host. The trailing dots suggest a follow-up line
        /// reporting the outcome.
        /// </summary>
        string connectingToString = "Connecting to {0}...";
        /// <summary>
        /// Gets or sets string that is used in case when your code try to connect to the specified mail exchange record.
        /// </summary>
        /// <value>The ConnectingToString value.</value>
        public string ConnectingToString
        {
            get { return connectingToString; }
            set { connectingToString = value; }
        }
        /// <summary>
        /// "{0}" receives the same host named in the connecting text.
        /// </summary>
        string connectionToFailedString = "Connection to {0} failed!";
        /// <summary>
        /// Gets or sets string that is used in case when the connection to the specified mail exchange is failed.
        /// </summary>
        /// <value>The ConnectionToFailedString value.</value>
        public string ConnectionToFailedString
        {
            get { return connectionToFailedString; }
            set { connectionToFailedString = value; }
        }


        string mailboxValidationStartedString = "Mailbox validation started";
        /// <summary>
        /// Gets or sets string that is used issued when validation level: MailboxValidation (RCPT) started.
        /// </summary>
        /// <value>The MailboxValidationStartedString value.</value>
        public string MailboxValidationStartedString
        {
            get { return mailboxValidationStartedString; }
            set { mailboxValidationStartedString = value; }
        }
        string mailboxValidString = "Mailbox valid";
        /// <summary>
        /// Gets or sets string that is used in case when RCPT response is valid.
        /// </summary>
        /// <value>The MailboxValidString value.</value>
        public string MailboxValidString
        {
            get { return mailboxValidString; }
            set { mailboxValidString = value; }
        }
        /// <summary>
        /// This default is in capitals, unlike the others, so it stands out in a log.
        /// </summary>
        string mailboxInvalidString = "MAILBOX INVALID!";
        /// <summary>
        /// Gets or sets string that is used in case when RCPT response is not valid.
        /// </summary>
        /// <value>The MailboxInvalidString value.</value>
        public string MailboxInvalidString
        {
            get { return mailboxInvalidString; }
            set { mailboxInvalidString = value; }
        }
        string mailboxValidationCompletedString = "Mailbox validation completed";
        /// <summary>
        /// Gets or sets string that is used issued when validation level: MailboxValidation (RCPT) completed.
        /// </summary>
        /// <value>The MailboxValidationCompletedString value.</value>
        public string MailboxValidationCompletedString
        {
            get { return mailboxValidationCompletedString; }
            set { mailboxValidationCompletedString = value; }
        }

        string smtpValidationStartedString = "Smtp validation started";
        /// <summary>
        /// Gets or sets string that is used issued when validation level: SmtpValidation started.
        /// </summary>
        /// <value>The SmtpValidationStartedString value.</value>
        public string SmtpValidationStartedString
        {
            get { return smtpValidationStartedString; }
            set { smtpValidationStartedString = value; }
        }

        string smtpValidationCompletedString = "Smtp validation completed";
        /// <summary>
        /// Gets or sets string that is used issued when validation level: SmtpValidation completed.
        /// </summary>
        /// <value>The SmtpValidationCompletedString value.</value>
        public string SmtpValidationCompletedString
        {
            get { return smtpValidationCompletedString; }
            set { smtpValidationCompletedString = value; }
        }


        #endregion
    }
}
