using System;
using System.Data;
using System.ComponentModel;

namespace ComponentPro.Net
{
	/// <summary>
	/// Provides data for the <see cref="EmailValidator.Validated"/> event
	/// </summary>
	/// <remarks>
	/// <para>
	/// The <see cref="EmailValidator.Validated"/> event occurs after an email is validated. 
	/// You can handle this event to get the email list progress status.
	/// </para>
	/// </remarks>
	/// <seealso cref="EmailValidator.Validated"/>
	/// <seealso cref="EmailValidator.ValidateEmails(IDataReader)"/>
	/// <seealso cref="EmailValidator.ValidateEmails(IDataReader,string)"/>
	/// <seealso cref="EmailValidator.ValidateEmails(DataTable)"/>
	/// <seealso cref="EmailValidator.ValidateEmails(DataTable,string)"/>
	/// <seealso cref="EmailValidator.ValidateEmails(DataSet)"/>
	/// <seealso cref="EmailValidator.ValidateEmails(DataSet,string,string)"/>
	public class EmailValidatedEventArgs : AsyncEventArgs
	{
		/// <summary>
		/// Cancel is writable, and m_smtpTranscript is internal rather than readonly, so the
		/// validator can attach the transcript after the instance is built. Every other field is
		/// fixed by the constructor.
		/// </summary>
		private bool m_cancel;
        private readonly ValidationLevel m_validatedLevel;
		private readonly string m_emailAddress;
		/// <summary>
		/// This field is not set by the constructor and stays null until the validator assigns it,
		/// so handlers may see null.
		/// </summary>
		internal string m_smtpTranscript;
		private readonly Exception m_exception;
		private readonly int m_threadId;
		private readonly DateTime m_startTime;
		private readonly DateTime m_endTime;
		private readonly int m_totalEmails;
		private readonly int m_emailsProcessed;
		private readonly int m_index;
		private readonly IDataReader m_dataReader;
		private readonly DataRow m_dataRow;

		/// <summary>
		/// Error may be null for a successful validation, while the level records how far the
		/// address got. Both come from the caller unchanged.
		/// </summary>
		internal EmailValidatedEventArgs(AsyncOperation asyncOperation, int threadId, 
			int totalEmails, int emailsProcessed, int index, string emailAddress, IDataReader dataReader, DataRow dataRow,
			ValidationLevel validatedLevel, Exception exception, DateTime startTime, DateTime endTime) : 
			base (asyncOperation)
		{
			m_threadId = threadId;
			m_totalEmails = totalEmails;
			m_emailsProcessed = emailsProcessed;
			m_index = index;
			m_dataReader = dataReader;
			m_dataRow = dataRow;
			m_emailAddress = emailAddress;
            m_validatedLevel = validatedLevel;
			m_exception = exception;
			m_startTime = startTime;
			m_endTime = endTime;
		}

		/// <summary>
		/// Gets the validation start time.
		/// </summary>
		public DateTime StartTime
		{
			get
			{
				return m_startTime;
			}
		}

		/// <summary>
		/// Gets the validation end time.
		/// </summary>
		public DateTime EndTime
		{
			get
			{
				return m_endTime;
			}
		}

		/// <summary>
		/// Gets the elapsed time since validation started.
		/// </summary>
		public TimeSpan Elapsed
		{
			get
			{
				// The value is computed on each read from the two stored times and is never
				// cached. If the end time is earlier than the start time, the span comes out
				// negative.
				return m_endTime - m_startTime;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the validation process should be canceled. Set this property to <see langword="true"/> to cancel the validation process.
		/// </summary>
		public bool Cancel
		{
			get
			{
				return m_cancel;
			}
			set
			{
				m_cancel = value;
			}
		}

		/// <summary>
		/// Gets the email address that just got validated.
		/// </summary>
		public string EmailAddress
		{
			get
			{
				return m_emailAddress;
			}
		}

		/// <summary>
		/// Gets the level that the email address validated at.
		/// </summary>
		/// <seealso cref="EmailValidator.ValidationLevel"/>
		public ValidationLevel ValidatedLevel
		{
			get
			{
                return m_validatedLevel;
			}
		}

		/// <summary>
		/// Gets the thread id that validates the email address. -1 if thread id is not available.
		/// </summary>
		/// <seealso cref="EmailValidator.AllowMultiThreads"/>
		public int ThreadId
		{
			get
			{
				return m_threadId;
			}
		}

		/// <summary>
		/// Gets any error that occurred during validation. <see langword="null"/> if no error occurred.
		/// </summary>
		/// <seealso cref="EmailValidatorProgressEventArgs.Passed"/>
		public Exception Error
		{
			get
			{
				return m_exception;
			}
		}

		/// <summary>
		/// Gets an estimate, as a percentage, of how many emails in the email list have already been processed.
		/// </summary>
		/// <remarks>
		/// This property gets a value that indicates the progress of an emails list disposed of listing underneath this event. To get the total number of emails
		/// in the list, use the <see cref="TotalEmails"/> property.
		/// </remarks>
		/// <seealso cref="TotalEmails"/>
		/// <exception cref="InvalidOperationException">
		/// this property is not available if the event is raised as a result of the validation of  
		/// an email
		/// </exception>
		public int ProgressPercentage
		{
			get
			{
				// The -1 sentinel guard is the same as in EmailValidatingEventArgs. A zero total
				// still divides by zero.
				if(m_totalEmails==-1)
					throw new InvalidOperationException("ProgressPercentage property is not available in this context.");

				// An example: 3 processed of 12 gives 300/12 = 25.
				return (m_emailsProcessed*100)/m_totalEmails;
			}
		}

		/// <summary>
		/// Gets the total number of emails in the list.
		/// </summary>
		/// <seealso cref="ProgressPercentage"/>
		/// <exception cref="InvalidOperationException">
		/// this property is not available if the event is raised as a result of the validation of  
		/// an email
		/// </exception>
		public int TotalEmails
		{
			get
			{
				return m_totalEmails;
			}
		}

		/// <summary>
		/// Gets a value indicating the number of emails processed.
		/// </summary>
		/// <remarks>
		/// This property gets a value that indicates the progress of an emails list disposed of listing underneath this event. To get the percentage of emails 
		/// in the list that have been processed, use the <see cref="ProgressPercentage"/> property.
		/// </remarks>
		/// <seealso cref="ProgressPercentage"/>
		/// <exception cref="InvalidOperationException">
		/// this property is not available if the event is raised as a result of the validation of  
		/// an email
		/// </exception>
		public int EmailsProcessed
		{
			get
			{
				return m_emailsProcessed;
			}
		}

		/// <summary>
		/// Gets the index of the email address about to be validated.
		/// </summary>
		/// <seealso cref="EmailAddress"/>
		public int Index
		{
			get
			{
				return m_index;
			}
		}

		/// <summary>
		/// Gets the <see cref="IDataReader"/> instance that associated with the validation operation.
		/// </summary>
		/// <remarks>
		/// <para>Use this property to identify the <see cref="IDataReader"/> instance on process.</para>
		/// </remarks>
		/// <seealso cref="EmailValidator.ValidateEmails(IDataReader)"/>
		/// <seealso cref="EmailValidator.ValidateEmails(IDataReader,string)"/>
		public IDataReader DataReader
		{
			get
			{
				return m_dataReader;
			}
		}

		/// <summary>
		/// Gets the <see cref="DataRow"/> instance that associated with the validation operation. This property can be null.
		/// </summary>
		/// <seealso cref="EmailValidatingEventArgs.DataRow"/>
		public DataRow DataRow
		{
			get
			{
				return m_dataRow;
			}
		}

		/// <summary>
		/// Gets the Smtp server conversation transcript for this log request when <see cref="EmailValidator.CapturingMode"/> has CaptureSmtpTranscript set.
		/// </summary>
		public string SmtpTranscript
		{
			get
			{
				return m_smtpTranscript;
			}
		}
	}
}
