using System;
using System.Data;
using System.ComponentModel;

namespace ComponentPro.Net
{
	/// <summary>
	/// Represents the event data used in <see cref="EmailValidator.ThreadsCompleted"/> event. 
	/// </summary>
	public class EmailValidatorThreadsCompletedEventArgs : EventArgs
	{
		#region Constructor

		/// <summary>
		/// The thread array is stored as given, not copied, so later changes to it by the caller or
		/// the validator show through Result.
		/// </summary>
		internal EmailValidatorThreadsCompletedEventArgs(EmailValidatorThreadInfo[] result,
                                                 int emailsProcessed, int emailsPassed)
		{
			// Result may be null if the caller passes null; nothing here checks it.
			m_Result = result;
			// Both totals are taken as given; nothing checks that EmailsPassed stays at or below
			// EmailsProcessed.
			m_EmailsProcessed = emailsProcessed;
			m_EmailsPassed = emailsPassed;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Returns an array of validation result of all threads. 
		/// </summary>
		public EmailValidatorThreadInfo[] Result
		{
			get { return m_Result; }
		}
		readonly EmailValidatorThreadInfo[] m_Result;

		/// <summary>
		/// Gets total emails processed by all threads.
		/// </summary>
		public int EmailsProcessed
		{
			get { return m_EmailsProcessed; }
		}
		readonly int m_EmailsProcessed;

		/// <summary>
		/// Gets total emails processed and passed  by all threads.
		/// </summary>
		public int EmailsPassed
		{
			get { return m_EmailsPassed; }
		}
		readonly int m_EmailsPassed;
		#endregion
	}

	/// <summary>
	/// Indicates the validation result and status of the email validator thread in a multi-threaded email validation process. 
	/// </summary>
	public class EmailValidatorThreadInfo
	{
		#region Constructor

		/// <summary>
		/// A thread result holds only its id, last error and cancel flag; per-thread counts are
		/// carried by the ThreadCompleted event data instead.
		/// </summary>
		internal EmailValidatorThreadInfo(int threadId, Exception lastException, bool cancelled)
		{
			m_ThreadId = threadId;
			// Null means the thread recorded no exception, not that every address passed.
			m_LastException = lastException;
			m_Cancelled = cancelled;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets a value that represents the thread Id. 
		/// </summary>
		public int ThreadId
		{
			get { return m_ThreadId; }
		}
		readonly int m_ThreadId;

        /// <summary>
        /// Gets the last exception occurred in the related thread. 
        /// </summary>
		public Exception LastException
		{
			get { return m_LastException; }
		}
		readonly Exception m_LastException;

        /// <summary>
        /// Gets a value indicating whether the validation was canceled. 
        /// </summary>
		public bool Cancelled
		{
			get { return m_Cancelled; }
		}
		readonly bool m_Cancelled;
		#endregion
	}

	/// <summary>
	/// Represents the event data raised by <see cref="EmailValidator.ThreadCompleted"/> event once a thread completed. 
	/// </summary>
	public class EmailValidatorThreadCompletedEventArgs : EventArgs
	{
		#region Constructor

		/// <summary>
		/// Same fields as EmailValidatorThreadInfo plus the per-thread counts, raised once per
		/// thread before the combined ThreadsCompleted data is built.
		/// </summary>
		internal EmailValidatorThreadCompletedEventArgs(int threadId, Exception lastException, bool cancelled,
                                                        int emailsProcessed, int emailsPassed)
		{
			m_ThreadId = threadId;
			m_LastException = lastException;
			m_Cancelled = cancelled;
			m_EmailsProcessed = emailsProcessed;
			m_EmailsPassed = emailsPassed;
		}
		#endregion

		#region Properties

        /// <summary>
        /// Gets a value that represents the thread Id. 
        /// </summary>
		public int ThreadId
		{
			get { return m_ThreadId; }
		}
		readonly int m_ThreadId;

        /// <summary>
        /// Gets the last exception occurred in the related thread.  
        /// </summary>
		public Exception LastException
		{
			get { return m_LastException; }
		}
		readonly Exception m_LastException;

        /// <summary>
        /// Gets a value indicating whether the validation was canceled. 
        /// </summary>
		public bool Cancelled
		{
			get { return m_Cancelled; }
		}
		readonly bool m_Cancelled;

        /// <summary>
        /// Gets total emails processed in the related thread.  
        /// </summary>
		public int EmailsProcessed
		{
			get { return m_EmailsProcessed; }
		}
		readonly int m_EmailsProcessed;

        /// <summary>
        /// Gets total emails processed and passed in the related thread. 
        /// </summary>
		public int EmailsPassed
		{
			get { return m_EmailsPassed; }
		}
		readonly int m_EmailsPassed;
		#endregion
	}

    /// <summary>
    /// Represents the arguments raised by <see cref="EmailValidator.Log"/> event. 
    /// </summary>
    public class EmailValidatorLogEventArgs : AsyncEventArgs
    {
        #region Constructor

        /// <summary>
        /// The AsyncOperation goes to the base class so the event can be raised through the
        /// operation's context.
        /// </summary>
        internal EmailValidatorLogEventArgs(AsyncOperation asyncOperation, int threadId, string message, string smtpTranscript)
            : base(asyncOperation)
        {
            m_ThreadId = threadId;
            m_Message = message;
            // The transcript and the message are kept apart so a handler can show either one
            // alone.
            m_SmtpTranscript = smtpTranscript;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the SMTP transaction transcript.
        /// </summary>
        public string SmtpTranscript
        {
            get { return m_SmtpTranscript; }
        }
        readonly string m_SmtpTranscript;

        /// <summary>
        /// Gets the log message. 
        /// </summary>
        public string Message
        {
            get { return m_Message; }
        }
        readonly string m_Message;

        /// <summary>
        /// Gets a value that represents the thread Id. 
        /// </summary>
        public int ThreadId
        {
            get { return m_ThreadId; }
        }
        readonly int m_ThreadId;
        #endregion
    }

    /// <summary>
    /// Represents the event data of the <see cref="EmailValidator.Validating"/> event.
    /// </summary>
    public class EmailValidatingEventArgs : AsyncEventArgs
    {
        #region Constructor

        /// <summary>
        /// Either dataReader or dataRow may be null, depending on whether addresses come from a
        /// reader, a table or an array.
        /// </summary>
        internal EmailValidatingEventArgs(AsyncOperation asyncOperation, int threadId, int totalEmails,
                                          int emailsProcessed, int index, string emailAddress,
                                          IDataReader dataReader, DataRow dataRow)
            : base(asyncOperation)
        {
            m_ThreadId = threadId;
            // A totalEmails of -1 marks an unknown total, as with a forward-only reader, and turns
            // ProgressPercentage into an error.
            m_TotalEmails = totalEmails;
            m_EmailsProcessed = emailsProcessed;
            m_Index = index;
            m_DataReader = dataReader;
            m_DataRow = dataRow;
            m_EmailAddress = emailAddress;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether to cancel the validation process.
        /// </summary>
        public bool Cancel
        {
            // Cancel and Skipped are the only writable members; the validator reads them back
            // after handlers return.
            get { return m_Cancel; }
            set { m_Cancel = value; }
        }
        private bool m_Cancel = false;

        /// <summary>
        /// Gets or sets a value indicating whether to skip the email validation or not. 
        /// </summary>
        public bool Skipped
        {
            // Skipped affects only this one address, while Cancel stops the whole process.
            get { return m_Skipped; }
            set { m_Skipped = value; }
        }
        bool m_Skipped = false;

        /// <summary>
        /// Gets the email address that await validation. 
        /// </summary>
        public string EmailAddress
        {
            get { return m_EmailAddress; }
        }
        readonly string m_EmailAddress;

        /// <summary>
        /// Gets a value that represents the thread Id. 
        /// </summary>
        public int ThreadId
        {
            get { return m_ThreadId; }
        }
        readonly int m_ThreadId;

        /// <summary>
        /// Gets the progress percentage. 
        /// </summary>
        public int ProgressPercentage
        {
            get
            {
                // Check for -1 before dividing; a total of 0 is not caught here and would throw
                // DivideByZeroException.
                if (m_TotalEmails == -1) throw new InvalidOperationException("ProgressPercentage property is not available in this context.");
                // Integer division truncates, for example 7 processed of 9 gives 700 / 9 = 77, not
                // 77.8. The product overflows int once processed passes about 21 million.
                return m_EmailsProcessed * 100 / m_TotalEmails;
            }
        }

        /// <summary>
        /// Gets total email addresses to validate.
        /// </summary>
        public int TotalEmails
        {
            get { return m_TotalEmails; }
        }
        readonly int m_TotalEmails;

        /// <summary>
        ///  Gets total email addresses processed.
        /// </summary>
        public int EmailsProcessed
        {
            get { return m_EmailsProcessed; }
        }
        readonly int m_EmailsProcessed;

        /// <summary>
        /// Gets the index of the email address in the array. 
        /// </summary>
        public int Index
        {
            get { return m_Index; }
        }
        readonly int m_Index;

        /// <summary>
        /// Gets the <see cref="IDataReader"/> that read emails.
        /// </summary>
        public IDataReader DataReader
        {
            get { return m_DataReader; }
        }
        readonly IDataReader m_DataReader;

        /// <summary>
        /// Gets the <see cref="DataRow"/> that belongs to the validating email.
        /// </summary>
        public DataRow DataRow
        {
            get { return m_DataRow; }
        }
        readonly DataRow m_DataRow;
        #endregion
    }

    /// <summary>
    /// Represents the event data of the <see cref="EmailValidator.Validated"/> event.
    /// </summary>
    public class EmailValidatedEventArgs : AsyncEventArgs
    {
        #region Constructor

        /// <summary>
        /// The start and end times are stored apart so Elapsed can be worked out on demand.
        /// </summary>
        internal EmailValidatedEventArgs(AsyncOperation asyncOperation, int threadId, int totalEmails,
                                         int emailsProcessed, int index, string emailAddress,
                                         IDataReader dataReader, DataRow dataRow,
                                         ValidationLevel validatedLevel, Exception error,
                                         DateTime startTime, DateTime endTime)
            : base(asyncOperation)
        {
            m_ThreadId = threadId;
            m_TotalEmails = totalEmails;
            m_EmailsProcessed = emailsProcessed;
            m_Index = index;
            m_DataReader = dataReader;
            m_DataRow = dataRow;
            m_EmailAddress = emailAddress;
            m_ValidatedLevel = validatedLevel;
            // A non-null error means the check stopped at ValidatedLevel instead of passing every
            // level.
            m_Error = error;
            m_StartTime = startTime;
            m_EndTime = endTime;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the start time of the email validation.
        /// </summary>
        public DateTime StartTime
        {
            get { return m_StartTime; }
        }
        readonly DateTime m_StartTime;

        /// <summary>
        /// Gets the end time of the email validation.
        /// </summary>
        public DateTime EndTime
        {
            get { return m_EndTime; }
        }
        readonly DateTime m_EndTime;

        /// <summary>
        /// Gets the amount of time that had passed from start to end. 
        /// </summary>
        public TimeSpan Elapsed
        {
            // Both times come from the caller, so Elapsed can be negative if endTime is before
            // startTime; for example 10:00:05 minus 10:00:02 gives 3 seconds.
            get { return m_EndTime - m_StartTime; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to cancel the validation process.
        /// </summary>
        public bool Cancel
        {
            get { return m_Cancel; }
            // Setting Cancel stops processing after this address; the current result is already
            // final.
            set { m_Cancel = value; }
        }
        private bool m_Cancel = false;

        /// <summary>
        /// Gets the email address that validated.
        /// </summary>
        public string EmailAddress
        {
            get { return m_EmailAddress; }
        }
        readonly string m_EmailAddress;

        /// <summary>
        /// Gets a value that specifies which validation level of an email address was reached during validation.
        /// </summary>
        public ValidationLevel ValidatedLevel
        {
            get { return m_ValidatedLevel; }
        }
        readonly ValidationLevel m_ValidatedLevel;

        /// <summary>
        /// Gets a value that represents the thread Id. 
        /// </summary>
        public int ThreadId
        {
            get { return m_ThreadId; }
        }
        readonly int m_ThreadId;

        /// <summary>
        /// Gets the exception object for the error that occurred while validating process. 
        /// </summary>
        public Exception Error
        {
            get { return m_Error; }
        }
        readonly Exception m_Error;

        /// <summary>
        /// Gets the progress percentage. 
        /// </summary>
        public int ProgressPercentage
        {
            get
            {
                // Same rule as in EmailValidatingEventArgs: -1 means the total is unknown.
                if (m_TotalEmails == -1) throw new InvalidOperationException("ProgressPercentage property is not available in this context.");
                // Truncates toward zero, for example 1 of 3 gives 33.
                return m_EmailsProcessed * 100 / m_TotalEmails;
            }
        }

        /// <summary>
        /// Gets total emails to validate.
        /// </summary>
        public int TotalEmails
        {
            get { return m_TotalEmails; }
        }
        readonly int m_TotalEmails;

        /// <summary>
        /// Gets total emails processed.
        /// </summary>
        public int EmailsProcessed
        {
            get { return m_EmailsProcessed; }
        }
        readonly int m_EmailsProcessed;

        /// <summary>
        /// Gets the index of the email address in the array.
        /// </summary>
        public int Index
        {
            get { return m_Index; }
        }
        readonly int m_Index;

        /// <summary>
        /// Gets the <see cref="IDataReader"/> that read emails.
        /// </summary>
        public IDataReader DataReader
        {
            get { return m_DataReader; }
        }
        readonly IDataReader m_DataReader;

        /// <summary>
        /// Gets the <see cref="DataRow"/> that belongs to the validated email. 
        /// </summary>
        public DataRow DataRow
        {
            get { return m_DataRow; }
        }
        readonly DataRow m_DataRow;

        /// <summary>
        /// Gets the SMTP communication transcript if available; otherwise returns blank string.
        /// </summary>
        public string SmtpTranscript
        {
            get { return m_SmtpTranscript; }
        }
        /// <summary>
        /// This field is internal and writable so the validator can attach the transcript after
        /// construction; until then it is null, not blank.
        /// </summary>
        internal string m_SmtpTranscript;
        #endregion
    }

    /// <summary>
    /// Represents the event data of the <see cref="EmailValidator.ValidationProgress"/> event.
    /// </summary>
    public class EmailValidatorProgressEventArgs : AsyncEventArgs
    {
        #region Constructor

        /// <summary>
        /// Per-level progress for one address; passed tells whether that level succeeded.
        /// </summary>
        internal EmailValidatorProgressEventArgs(AsyncOperation asyncOperation, int threadId, int totalEmails,
                                                int emailsProcessed, int index, string emailAddress,
                                                IDataReader dataReader, DataRow dataRow,
                                                ValidationLevel level, bool passed)
            : base(asyncOperation)
        {
            m_ThreadId = threadId;
            m_TotalEmails = totalEmails;
            m_EmailsProcessed = emailsProcessed;
            m_Index = index;
            m_DataReader = dataReader;
            m_DataRow = dataRow;
            m_EmailAddress = emailAddress;
            m_Level = level;
            m_Passed = passed;
        }

        /// <summary>
        /// Summary overload: setting processed to the total makes ProgressPercentage report 100.
        /// Address, index, reader, row and level keep their defaults (null, 0, default enum value).
        /// </summary>
        internal EmailValidatorProgressEventArgs(AsyncOperation asyncOperation, int threadId, int totalEmails, bool passed)
            : base(asyncOperation)
        {
            m_ThreadId = threadId;
            m_TotalEmails = totalEmails;
            // With totalEmails of 0 this still divides by zero in ProgressPercentage.
            m_EmailsProcessed = totalEmails;
            m_Passed = passed;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the email address.
        /// </summary>
        public string EmailAddress
        {
            get { return m_EmailAddress; }
        }
        readonly string m_EmailAddress;

        /// <summary>
        /// Gets a value that specifies which validation level of an email address was reached. 
        /// </summary>
        public ValidationLevel Level
        {
            get { return m_Level; }
        }
        readonly ValidationLevel m_Level;

        /// <summary>
        /// Gets a value indicating whether the validation was passed or not. 
        /// </summary>
        public bool Passed
        {
            get { return m_Passed; }
        }
        readonly bool m_Passed;

        /// <summary>
        /// Gets a value that represents the thread Id. 
        /// </summary>
        public int ThreadId
        {
            get { return m_ThreadId; }
        }
        readonly int m_ThreadId;

        /// <summary>
        /// Gets the progress percentage. 
        /// </summary>
        public int ProgressPercentage
        {
            get
            {
                // Throws only for -1; any other total is used as the divisor.
                if (m_TotalEmails == -1) throw new InvalidOperationException("ProgressPercentage property is not available in this context.");
                // For example 45 processed of 200 gives 4500 / 200 = 22.
                return m_EmailsProcessed * 100 / m_TotalEmails;
            }
        }

        /// <summary>
        /// Gets total emails to validate.
        /// </summary>
        public int TotalEmails
        {
            get { return m_TotalEmails; }
        }
        readonly int m_TotalEmails;

        /// <summary>
        /// Gets total emails processed.
        /// </summary>
        public int EmailsProcessed
        {
            get { return m_EmailsProcessed; }
        }
        readonly int m_EmailsProcessed;

        /// <summary>
        /// Gets the index of the email address in the array.
        /// </summary>
        public int Index
        {
            get { return m_Index; }
        }
        readonly int m_Index;

        /// <summary>
        /// Gets the <see cref="IDataReader"/> that read emails.
        /// </summary>
        public IDataReader DataReader
        {
            get { return m_DataReader; }
        }
        readonly IDataReader m_DataReader;

        /// <summary>
        /// Gets the <see cref="DataRow"/> that belongs to the validating email.
        /// </summary> 
        public DataRow DataRow
        {
            get { return m_DataRow; }
        }
        readonly DataRow m_DataRow;
        #endregion
    }
}
