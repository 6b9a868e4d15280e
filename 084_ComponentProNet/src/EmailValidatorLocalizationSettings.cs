namespace ComponentPro.Net {
    /// <summary>
    ///     This class holds the progress messages reported while validating email addresses.
    /// </summary>
    public class EmailValidatorLocalizationSettings {
        #region General Properties

        /// <summary>
        ///     Gets or sets the value of ValidatingEmailCompletedString.
        /// </summary>
        public string ValidatingEmailCompletedString
        {
            // The property set lets callers replace each progress message, for example with
            // translations. Keep the {0} placeholders wherever the default text has one, because
            // the values are likely passed to string formatting.
            get { return _validatingEmailCompleted; }
            set { _validatingEmailCompleted = value; }
        }

        /// <summary>
        ///     Gets and sets the value of ValidatingEmailStartedString.
        /// </summary>
        public string ValidatingEmailStartedString
        {
            // The default text has a {0} placeholder for the address being validated.
            get { return _validatingEmailStarted; }
            set { _validatingEmailStarted = value; }
        }

        /// <summary>
        ///     Gets and sets the value of CheckingInEmailListsString.
        /// </summary>
        public string CheckingInEmailListsString
        {
            get { return _checkingInEmailListsStarted; }
            set { _checkingInEmailListsStarted = value; }
        }

        /// <summary>
        ///     Gets and sets the value of CheckingInEmailListsCompletedString.
        /// </summary>
        public string CheckingInEmailListsCompletedString
        {
            get { return _checkingInEmailListsCompleted; }
            set { _checkingInEmailListsCompleted = value; }
        }

        /// <summary>
        ///     Gets and sets the value of FoundInBlackListString.
        /// </summary>
        public string FoundInBlackListString
        {
            // The default text uses {0} for the matched entry.
            get { return _foundInBlackList; }
            set { _foundInBlackList = value; }
        }

        /// <summary>
        ///     Gets and sets the value of NotFoundInWhiteListString.
        /// </summary>
        public string NotFoundInWhiteListString
        {
            // The default text uses {0} for the entry that was not found.
            get { return _notFoundInWhiteList; }
            set { _notFoundInWhiteList = value; }
        }

        /// <summary>
        ///     Gets and sets the value of CheckingInMailboxDomainListString.
        /// </summary>
        public string CheckingInMailboxDomainListString
        {
            get { return _checkingInMailboxDomainListStarted; }
            set { _checkingInMailboxDomainListStarted = value; }
        }

        /// <summary>
        ///     Gets and sets the value of FoundInMailboxDomainListString.
        /// </summary>
        public string FoundInMailboxDomainListString
        {
            // The default text uses {0} for the matched domain.
            get { return _foundInMailboxDomainList; }
            set { _foundInMailboxDomainList = value; }
        }

        /// <summary>
        ///     Gets and sets the value of CheckingInMailboxDomainListCompletedString.
        /// </summary>
        public string CheckingInMailboxDomainListCompletedString
        {
            get { return _checkingInMailboxDomainListCompleted; }
            set { _checkingInMailboxDomainListCompleted = value; }
        }

        /// <summary>
        ///     Gets or sets the value of CheckingEmailSyntaxString.
        /// </summary>
        public string CheckingEmailSyntaxString
        {
            get { return _checkingEmailSyntaxStarted; }
            set { _checkingEmailSyntaxStarted = value; }
        }

        /// <summary>
        ///     Gets or sets the value of EmailSyntaxIsNotCorrectString.
        /// </summary>
        public string EmailSyntaxIsNotCorrectString
        {
            // The default text uses {0} for the rejected address.
            get { return _emailSyntaxIsNotCorrect; }
            set { _emailSyntaxIsNotCorrect = value; }
        }

        /// <summary>
        ///     Gets or sets the value of CheckingEmailSyntaxCompletedString.
        /// </summary>
        public string CheckingEmailSyntaxCompletedString
        {
            get { return _checkingEmailSyntaxCompleted; }
            set { _checkingEmailSyntaxCompleted = value; }
        }

        /// <summary>
        ///     Gets or sets the value of MailExchangeRecordValidationStartedString.
        /// </summary>
        public string MailExchangeRecordValidationStartedString
        {
            get { return _mailExchangeRecordValidationStarted; }
            set { _mailExchangeRecordValidationStarted = value; }
        }

        /// <summary>
        ///     Gets or sets the value of MailExchangeRecordValidationCompletedString.
        /// </summary>
        public string MailExchangeRecordValidationCompletedString
        {
            get { return _mailExchangeRecordValidationCompleted; }
            set { _mailExchangeRecordValidationCompleted = value; }
        }

        /// <summary>
        ///     Gets or sets the value of ConnectingToString.
        /// </summary>
        public string ConnectingToString
        {
            // The default text uses {0} for the host being connected to.
            get { return _connectingTo; }
            set { _connectingTo = value; }
        }

        /// <summary>
        ///     Gets or sets the value of ConnectionToFailedString.
        /// </summary>
        public string ConnectionToFailedString
        {
            // The default text uses {0} for the host that failed.
            get { return _connectionToFailed; }
            set { _connectionToFailed = value; }
        }

        /// <summary>
        ///     Gets or sets the value of MailboxValidationStartedString.
        /// </summary>
        public string MailboxValidationStartedString
        {
            get { return _mailboxValidationStarted; }
            set { _mailboxValidationStarted = value; }
        }

        /// <summary>
        ///     Gets or sets the value of MailboxValidString.
        /// </summary>
        public string MailboxValidString
        {
            get { return _mailboxValid; }
            set { _mailboxValid = value; }
        }

        /// <summary>
        ///     Gets or sets the value of MailboxInvalidString.
        /// </summary>
        public string MailboxInvalidString
        {
            get { return _mailboxInvalid; }
            set { _mailboxInvalid = value; }
        }

        /// <summary>
        ///     Gets or sets the value of MailboxValidationCompletedString.
        /// </summary>
        public string MailboxValidationCompletedString
        {
            get { return _mailboxValidationCompleted; }
            set { _mailboxValidationCompleted = value; }
        }

        /// <summary>
        ///     Gets or sets the value of SmtpValidationStartedString.
        /// </summary>
        public string SmtpValidationStartedString
        {
            get { return _smtpValidationStarted; }
            set { _smtpValidationStarted = value; }
        }

        /// <summary>
        ///     Gets or sets the value of SmtpValidationCompletedString.
        /// </summary>
        public string SmtpValidationCompletedString
        {
            get { return _smtpValidationCompleted; }
            set { _smtpValidationCompleted = value; }
        }

        #endregion

        #region Methods and Properties Account Helpers

        /// <summary>
        ///     Validating Email Completed
        /// </summary>
        string _validatingEmailCompleted = "Validating email completed";


        /// <summary>
        ///     Validating email started
        /// </summary>
        string _validatingEmailStarted = "Validating email '{0}' started";

        /// <summary>
        ///     Checking in email lists started
        /// </summary>
        string _checkingInEmailListsStarted = "Checking in email lists started";

        /// <summary>
        ///     Checking in email lists completed
        /// </summary>
        string _checkingInEmailListsCompleted = "Checking in email lists completed";

        /// <summary>
        ///     Found email in black list
        /// </summary>
        string _foundInBlackList = "Found '{0}' in black email list";

        /// <summary>
        ///     Email not found in white list
        /// </summary>
        string _notFoundInWhiteList = "Not found '{0}' in white email list";

        /// <summary>
        ///     Checking in Mailbox domain List started
        /// </summary>
        string _checkingInMailboxDomainListStarted = "Checking in Mailbox domain List started";

        /// <summary>
        ///     Found email domain in Mailbox domain List
        /// </summary>
        string _foundInMailboxDomainList = "Found '{0}' in Mailbox domain List";

        /// <summary>
        ///     Checking in Mailbox domain List Completed
        /// </summary>
        string _checkingInMailboxDomainListCompleted = "Checking in Mailbox domain List completed";

        /// <summary>
        ///     Checking email syntax started
        /// </summary>
        string _checkingEmailSyntaxStarted = "Checking email syntax started";

        /// <summary>
        ///     Email is not correct
        /// </summary>
        string _emailSyntaxIsNotCorrect = "Email '{0}' is not correct";

        /// <summary>
        ///     Checking email syntax completed
        /// </summary>
        string _checkingEmailSyntaxCompleted = "Checking email syntax completed";

        /// <summary>
        ///     Mail exchange records started
        /// </summary>
        string _mailExchangeRecordValidationStarted = "MailExchangeRecords validation started";

        /// <summary>
        ///     Mail exchange records completed
        /// </summary>
        string _mailExchangeRecordValidationCompleted = "MailExchangeRecords validation completed";

        /// <summary>
        ///     Connecting to {0}... String
        /// </summary>
        string _connectingTo = "Connecting to {0}...";

        /// <summary>
        ///     Connection to {0} failed! String
        /// </summary>
        string _connectionToFailed = "Connection to {0} failed!";

        /// <summary>
        ///     Mailbox validation started
        /// </summary>
        string _mailboxValidationStarted = "Mailbox validation started";

        /// <summary>
        ///     Mailbox valid String
        /// </summary>
        string _mailboxValid = "Mailbox valid";

        /// <summary>
        ///     MAILBOX INVALID! String
        /// </summary>
        string _mailboxInvalid = "MAILBOX INVALID!";

        /// <summary>
        ///     Mailbox validation completed String
        /// </summary>
        string _mailboxValidationCompleted = "Mailbox validation completed";

        /// <summary>
        ///     Smtp validation started String
        /// </summary>
        string _smtpValidationStarted = "Smtp validation started";

        /// <summary>
        ///     Smtp validation completed String
        /// </summary>
        string _smtpValidationCompleted = "Smtp validation completed";

        #endregion
    }
}
