using System;
using System.Data;
using ComponentPro;
using ComponentPro.Net;

namespace ComponentPro.Net {
    /// <summary>
    /// This class provides information and control over the <see cref="EmailValidator.BeforeEmailValidating"/> event. 
    /// </summary>
    /// <remarks>Instances of this class are passed as arguments to <see cref="EmailValidator.BeforeEmailValidating"/>. Set the properties of this object in the event handler to modify them.</remarks>
    public class EmailValidatingEventArgs : AsyncEventArgs
    {
        private bool _cancel;
        private bool _skipped;
        private readonly string _emailAddress;
        private readonly int _threadId;
        private readonly int _totalEmails, _emailsProcessed, _index;
        private readonly IDataReader dataReader;
        private readonly DataRow dataRow;

        internal EmailValidatingEventArgs(System.ComponentModel.AsyncOperation asyncOp, int threadId, int totalEmails, int processedEmails, int index, string emailAddress, IDataReader dataReader, DataRow dataRow)
            : base(asyncOp) {
            this._threadId = threadId;
            this._totalEmails = totalEmails;
            this._emailsProcessed = processedEmails;
            this._index = index;
            this.dataReader = dataReader;
            this.dataRow = dataRow;
            this._emailAddress = emailAddress;
        }

        /// <summary>
        /// Gets or sets a value that determines whether the method should be canceled.
        /// </summary>
        public bool Cancel {
            get { return this._cancel; }
            set { this._cancel = value; }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the email address should be skipped.
        /// </summary>
        public bool Skipped {
            get { return this._skipped; }
            set { this._skipped = value; }
        }

        /// <summary>
        /// Gets the email address.
        /// </summary>
        public string EmailAddress {
            get { return this._emailAddress; }
        }

        /// <summary>
        /// Gets the thread id of the raising <see cref="EmailValidator"/>. It is always 0 for a single thread mode.
        /// </summary>
        /// <remarks>It is not guaranteed that the thread id is the unique id of a individual thread. It is the index of the thread pool content.</remarks>
        public int ThreadId {
            get { return this._threadId; }
        }

        /// <summary>
        /// Gets the progress percentage.
        /// </summary>
        /// <remarks>Throws <c>InvalidOperationException</c> exception when the property is not applicable to the context.</remarks>
        /// <exception cref="InvalidOperationException">Property is not applicable to the context.</exception>
        public int ProgressPercentage {
            get {
                // A total of -1 means the count is unknown.
                if (TotalEmails == -1)
                    throw new InvalidOperationException("ProgressPercentage property is not available in this context.");
                // Integer division rounds down, so 3 of 8 processed gives 37. A total of 0 would
                // throw DivideByZeroException.
                return EmailsProcessed * 100 / TotalEmails;
            }
        }

        /// <summary>
        /// Gets the number of total emails.
        /// </summary>
        public int TotalEmails {
            get { return this._totalEmails; }
        }

        /// <summary>
        /// Gets the number of emails processed.
        /// </summary>
        public int EmailsProcessed {
            get { return this._emailsProcessed; }
        }

        /// <summary>
        /// Gets the email index.
        /// </summary>
        public int Index {
            get { return this._index; }
        }

        /// <summary>
        /// Gets the <see cref="IDataReader"/> object.
        /// </summary>
        public IDataReader DataReader {
            get { return this.dataReader; }
        }

        /// <summary>
        /// Gets the passed <see cref="DataRow"/> object.
        /// </summary>
        public DataRow DataRow {
            get { return this.dataRow; }
        }
    }

    /// <summary>
    /// This class provides information about a validated email address.
    /// </summary>
    public class EmailValidatedEventArgs : AsyncEventArgs
    {
        #region Constructors
        internal EmailValidatedEventArgs(System.ComponentModel.AsyncOperation asyncOp, int threadId, int totalEmails, int processedEmails, int index, string emailAddress, IDataReader dataReader, DataRow dataRow, ValidationLevel validatedLevel, System.Exception error, DateTime start, DateTime end)
            : base(asyncOp) {
            this._threadId = threadId;
            // The two counts are stored in crossed fields. TotalEmails and EmailsProcessed read
            // them crossed back, so callers still get the values passed in. Swap both places
            // together or neither.
            this.processedEmails = totalEmails;
            this._totalEmails = processedEmails;
            this._emailIndex = index;
            this.dataReader = dataReader;
            this.dataRow = dataRow;
            this._emailAddress = emailAddress;
            this._validatedLevel = validatedLevel;
            this._error = error;
            this.startTime = start;
            this.endTime = end;
        }
        #endregion

        #region Fields
        private bool _cancel;
        private readonly string _emailAddress;
        private readonly ValidationLevel _validatedLevel;
        private readonly System.Exception _error;
        private readonly int _threadId;
        private readonly int _totalEmails;
        private readonly int processedEmails;
        private readonly IDataReader dataReader;
        private readonly DataRow dataRow;
        private readonly int _emailIndex;
        private readonly DateTime startTime;
        private readonly DateTime endTime;
        /// <summary>
        /// Internal and writable, so the transcript can be attached after the object is built.
        /// </summary>
        internal string _smtpTranscript;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the time when the validation started.
        /// </summary>
        public DateTime StartTime {
            get { return this.startTime; }
        }

        /// <summary>
        /// Gets the time when the validation ended.
        /// </summary>
        public DateTime EndTime {
            get { return this.endTime; }
        }

        /// <summary>
        /// Gets the time elapsed.
        /// </summary>
        public TimeSpan Elapsed {
            // This is negative if end is earlier than start. Both times come from the caller.
            get { return this.endTime - this.startTime; }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the method should be canceled.
        /// </summary>
        public bool Cancel {
            get { return this._cancel; }
            set { this._cancel = value; }
        }

        /// <summary>
        /// Gets the email address.
        /// </summary>
        public string EmailAddress {
            get { return this._emailAddress; }
        }

        /// <summary>
        /// Gets the validated <see cref="ValidationLevel"/>.
        /// </summary>
        public ValidationLevel ValidatedLevel {
            get { return this._validatedLevel; }
        }

        /// <summary>
        /// Gets the thread id of the raising <see cref="EmailValidator"/>. It is always 0 for a single thread mode.
        /// </summary>
        /// <remarks>It is not guaranteed that the thread id is the unique id of a individual thread. It is the index of the thread pool content.</remarks>
        public int ThreadId {
            get { return this._threadId; }
        }

        /// <summary>
        /// Gets an exception that occurred during the validation.
        /// </summary>
        public System.Exception Error {
            get { return this._error; }
        }

        /// <summary>
        /// Gets the progress percentage.
        /// </summary>
        /// <remarks>Throws <c>InvalidOperationException</c> exception when the property is not applicable to the context.</remarks>
        /// <exception cref="InvalidOperationException">Property is not applicable to the context.</exception>
        public int ProgressPercentage {
            get {
                if (TotalEmails == -1)
                    throw new InvalidOperationException("ProgressPercentage property is not available in this context.");
                // For example, 5 processed of 20 gives 25. Integer division drops any fraction.
                return this.EmailsProcessed * 100 / this.TotalEmails;
            }
        }

        /// <summary>
        /// Gets the number of total emails.
        /// </summary>
        public int TotalEmails {
            get { return this.processedEmails; }
        }

        /// <summary>
        /// Gets the number of emails processed.
        /// </summary>
        public int EmailsProcessed {
            get { return this._totalEmails; }
        }

        /// <summary>
        /// Gets the email index.
        /// </summary>
        public int Index {
            get { return this._emailIndex; }
        }

        /// <summary>
        /// Gets the <see cref="IDataReader"/> object.
        /// </summary>
        public IDataReader DataReader {
            get { return this.dataReader; }
        }

        /// <summary>
        /// Gets the passed <see cref="DataRow"/> object.
        /// </summary>
        public DataRow DataRow {
            get { return this.dataRow; }
        }

        /// <summary>
        /// The SMTP transcript during the SMTP validation.
        /// </summary>
        public string SmtpTranscript {
            get {
                return this._smtpTranscript;
            }
        }
        #endregion
    }

    /// <summary>
    /// This class provides information about various aspects of the <see cref="EmailValidator.EmailValidatorProgress"/> event.
    /// </summary>
    public class EmailValidatorProgressEventArgs : AsyncEventArgs
    {
        // Fields
        private readonly string _emailAddress;
        private readonly int _threadId;
        private readonly int _totalEmails, _emailsProcessed, _index;
        private readonly ValidationLevel _level;
        private readonly IDataReader dataReader;
        private readonly DataRow dataRow;
        /// <summary>
        /// This is only meaningful in the completion form. The per-address form passes whatever the
        /// caller computed so far.
        /// </summary>
        private readonly bool _passed;

        // Methods
        internal EmailValidatorProgressEventArgs(System.ComponentModel.AsyncOperation asyncOp, int threadId, int totalEmails, int processedEmails, int index, string emailAddress, IDataReader dataReader, DataRow dataRow, ValidationLevel level, bool passed)
            : base(asyncOp)
        {
            this._threadId = threadId;
            this._totalEmails = totalEmails;
            this._emailsProcessed = processedEmails;
            this._index = index;
            this.dataReader = dataReader;
            this.dataRow = dataRow;
            this._emailAddress = emailAddress;
            this._level = level;
            this._passed = passed;
        }

        /// <summary>
        /// Completion form: processed equals total, so ProgressPercentage reports 100. The address,
        /// level, index and data source stay at their defaults.
        /// </summary>
        internal EmailValidatorProgressEventArgs(System.ComponentModel.AsyncOperation asyncOp, int threadId, int totalEmails, bool passed)
            : base(asyncOp)
        {
            this._threadId = threadId;
            this._totalEmails = totalEmails;
            this._emailsProcessed = totalEmails;
            this._passed = passed;
        }

        // Properties
        public string EmailAddress
        {
            get
            {
                return this._emailAddress;
            }
        }
        public ValidationLevel Level
        {
            get
            {
                return this._level;
            }
        }
        /// <summary>
        /// Gets the result of the whole email validation. True only when all the passed email address validation result succeeds.
        /// </summary>
        /// <remarks>The property value is valid only when the validation is completed. When it is in the progress of validation, it will provide meaningless value.</remarks>
        public bool Passed
        {
            get
            {
                return this._passed;
            }
        }
        public int ThreadId
        {
            get
            {
                return this._threadId;
            }
        }
        /// <summary>
        /// Gets the progress percentage.
        /// </summary>
        /// <remarks>Throws an <c>InvalidOperationException</c> exception when it is not applicable to the context.</remarks>
        /// <exception cref="InvalidOperationException">Property is not applicable to the context.</exception>
        public int ProgressPercentage
        {
            get
            {
                if (this.TotalEmails == -1)
                {
                    throw new InvalidOperationException("ProgressPercentage property is not available in this context.");
                }
                // A total of 0 throws DivideByZeroException. A total of -1 is rejected first.
                return ((this.EmailsProcessed * 100) / this.TotalEmails);
            }
        }
        public int TotalEmails
        {
            get
            {
                return this._totalEmails;
            }
        }
        public int EmailsProcessed
        {
            get
            {
                return this._emailsProcessed;
            }
        }
        public int Index
        {
            get
            {
                return this._index;
            }
        }
        public IDataReader DataReader
        {
            get
            {
                return this.dataReader;
            }
        }
        public DataRow DataRow
        {
            get
            {
                return this.dataRow;
            }
        }
    }
}
