using System;
using System.ComponentModel;
using System.Data;

namespace ComponentPro.Net
{
	#region EmailValidatingEventArgs Class

	/// <summary>
	/// Provides data for the ValidatingEmail event.
	/// </summary>
	public class EmailValidatingEventArgs : AsyncEventArgs
    {
		/// <summary>
		/// Cancel and Skipped are the only writable fields, so a handler can send its decision back
		/// to the validator.
		/// </summary>
		private bool cancel;
        private bool skipped;
		private readonly string emailAddress;
		private readonly int threadId;
		private readonly int totalEmails;
		private readonly int emailsProcessed;
        private readonly int index;

        /// <summary>
        /// The reader and the row come from the caller's data source. Either may be null, depending
        /// on whether the input was a reader, a table or a plain list.
        /// </summary>
        private readonly IDataReader dataReader;
        private readonly DataRow dataRow;

        /// <summary>
        /// Description: EmailValidatingEventArgs constructor.
        /// </summary>
        internal EmailValidatingEventArgs(AsyncOperation asyncOp, int threadId, int totalEmails, int emailsProcessed, int index, string emailAddress, IDataReader dataReader, DataRow dataRow)
            : base(asyncOp)
        {
            this.threadId = threadId;
            this.totalEmails = totalEmails;
            this.emailsProcessed = emailsProcessed;
            this.index = index;
            this.dataReader = dataReader;
            this.dataRow = dataRow;
            this.emailAddress = emailAddress;
        }

		/// <summary>
		/// Gets or sets a boolean value specifying whether to cancel the validation process.
		/// </summary>
		/// <value>The Cancel value.</value>
		public  bool Cancel
		{
			get 
            {
                return cancel;
            }
			set 
            {
                cancel = value;
            }
		}

        /// <summary>
        /// Gets or sets a boolean value indicating whether to skip the validation 
        ///	of email address, and classify the email address as invalid (i.e. FAIL).
        /// </summary>
        /// <value>The Skipped value.</value>
        public bool Skipped
        {
            get
            {
                return skipped;
            }
            set
            {
                skipped = value;
            }
        }

        /// <summary>
        /// Gets email address that will be verified for existence.
        /// </summary>
        /// <value>The EmailAddress value.</value>
        public string EmailAddress
        {
            get
            {
                return emailAddress;
            }
        }

		/// <summary>
		/// Gets the thread identifier on which exception occurred.
		/// </summary>
		/// <value>The ThreadId value.</value>
		public  int ThreadId
        {
            get
            {
                return threadId;
            }
        }

        /// <summary>
        /// Gets the estimated percentage of completion of the mail 
        /// exchange validation.
        /// </summary>
        /// <value>The ProgressPercentage value.</value>
        public int ProgressPercentage
        {
            get
            {
                // A total of -1 means the total count is unknown, for example when reading from a
                // forward-only source. Reading the percentage then throws instead of dividing by a
                // meaningless count.
                if (totalEmails == -1)
                {
                    // not supported;
                    throw new InvalidOperationException("ProgressPercentage property " +
											"is not available in this context.");
                }

                // Integer division truncates, so 7 processed out of 9 gives 700 / 9 = 77, not 78.
                // A total of zero would throw DivideByZeroException. Multiplying by 100 overflows
                // once the processed count goes above about 21 million.
                return (int)((emailsProcessed * 100) / totalEmails);
            }
        }

		/// <summary>
		/// Gets the total emails.
		/// </summary>
		/// <value>The TotalEmails value.</value>
		public  int TotalEmails
        {
            get
            {
                return totalEmails;
            }
        }

		/// <summary>
		/// Gets the emails processed so far
		/// </summary>
		/// <value>The EmailsProcessed value.</value>
		public int EmailsProcessed
        {
            get
            {
                return emailsProcessed;
            }
        }

		/// <summary>
		/// Gets zero based index of email address being validated.
		/// </summary>
		/// <value>The Index value.</value>
		public int Index
        {
            get
            {
                return index;
            }
        }

		/// <summary>
		/// Returns an IDataReader interface providing access to the
		/// data records that are being imported.
		/// </summary>
		/// <value>The DataReader value.</value>
		public  IDataReader DataReader
        {
            get
            {
                return dataReader;
            }
        }
        /// <summary>
        /// Returns an DataRow interface providing access to the
        /// data row that are being imported.
        /// </summary>
        /// <value>The DataRow value.</value>
        public DataRow DataRow
		{
			get
			{
				return dataRow;
			}
		}
	}

	#endregion EmailValidatingEventArgs Class

	#region EmailValidatedEventArgs Class

	/// <summary>
	/// Provides data for the ValidatedEmail event.
	/// </summary>
	public class EmailValidatedEventArgs : AsyncEventArgs
	{
		private bool cancel;
        private readonly ValidationLevel validatedLevel;
        private readonly string emailAddress;
        /// <summary>
        /// This field is internal and not readonly, so the transcript can be attached after
        /// construction. The constructor never sets it, so it stays null until assigned.
        /// </summary>
        internal string smtpTranscript;
        private readonly Exception error;
		private readonly int threadId;
        private readonly DateTime startTime;
        private readonly DateTime endTime;
		private readonly int totalEmails;
		private readonly int emailsProcessed;
		private readonly int index;

		private readonly IDataReader dataReader;
		private readonly DataRow dataRow;

		/// <summary>
		/// Description: EmailValidatedEventArgs constructor.
		/// </summary>
		internal EmailValidatedEventArgs(AsyncOperation asyncOp,  int threadId, 
			int totalEmails, int emailsProcessed, int index, string emailAddress, 
			IDataReader dataReader, DataRow dataRow,
			ValidationLevel validatedLevel, Exception error, DateTime startTime, DateTime endTime) 
			: base(asyncOp)
		{
			this.threadId = threadId;
			this.totalEmails = totalEmails;
			this.emailsProcessed = emailsProcessed;
			this.index = index;
			this.dataReader = dataReader;
			this.dataRow = dataRow;
			this.emailAddress = emailAddress;
			this.validatedLevel = validatedLevel;
			this.error = error;
			this.startTime = startTime;
			this.endTime = endTime;
		}

        #region Properties Section
		
		/// <summary>
		/// Gets the start time of the validation process.
		/// </summary>
		/// <value>The StartTime value.</value>
		public DateTime StartTime
		{
			get
			{
				return this.startTime;
			}
		}

		/// <summary>
		/// Gets the end time of the validation process.
		/// </summary>
		/// <value>The EndTime value.</value>
		public DateTime EndTime
		{
			get
			{
				return this.endTime;
			}
		}

		/// <summary>
		/// Gets the time elapsed to validate the email.
		/// </summary>
		/// <value>The Elapsed value.</value>
		public TimeSpan Elapsed
		{
			get
			{
				// This is the end time minus the start time. It comes out negative if the two were
				// captured in the wrong order.
				return this.endTime - this.startTime;
			}
		}

		/// <summary>
		/// Gets or sets a boolean value specifying whether to cancel the validation process.
		/// </summary>
		/// <value>The Cancel value.</value>
		public bool Cancel
		{
			get
			{
				return cancel;
			}
			set
			{
				cancel = value;
			}
		}

		/// <summary>
		/// Gets email address that is sent to be validated.
		/// </summary>
		/// <value>The EmailAddress value.</value>
		public string EmailAddress
		{
			get
			{
				return emailAddress;
			}
		}

		/// <summary>
		/// Gets validation level that has highest level and is ok for the sent email address.
		/// </summary>
		/// <value>The ValidatedLevel value.</value>
		public ValidationLevel ValidatedLevel
		{
			get
			{
				return validatedLevel;
			}
		}

		/// <summary>
		/// Gets the thread identifier.
		/// </summary>
		/// <value>The ThreadId value.</value>
		public int ThreadId
		{
			get
			{
				return threadId;
			}
		}

		/// <summary>
		/// Gets any exception generated while the validation process.
		/// </summary>
		/// <value>The Error value.</value>
		public Exception Error
		{
			get
			{
				return error;
			}
		}

        /// <summary>
        /// Gets the estimated percentage of completion of the mail exchange validation.
        /// </summary>
        /// <remarks>Calculates the percentage of completion of the mail exchange validation.</remarks>
        /// <value>The ProgressPercentage value.</value>
        public int ProgressPercentage
        {
            get
            {
                // The same -1 convention as the validating event applies here: the total is
                // unknown and no percentage can be given.
                if (totalEmails == -1)
                {
                    // not supported;
                    throw new InvalidOperationException("ProgressPercentage property " +
											"is not available in this context.");
                }

                // Truncating integer division, so 1 of 3 gives 33. A zero total throws.
                return (int)((emailsProcessed * 100) / totalEmails);
            }
        }

		/// <summary>
		/// Gets the total emails.
		/// </summary>
		/// <value>The TotalEmails value.</value>
		public int TotalEmails
		{
			get
			{
				return totalEmails;
			}
		}

		/// <summary>
		/// Gets the emails processed.
		/// </summary>
		/// <value>The EmailsProcessed value.</value>
		public int EmailsProcessed
		{
			get
			{
				return emailsProcessed;
			}
		}

		/// <summary>
		/// Gets zero based index of email address being validated.
		/// </summary>
		/// <value>The Index value.</value>
		public int Index
		{
			get
			{
				return index;
			}
		}

        /// <summary>
        /// Gets smtp transcript presents all commands sent and response received for smtp validation level.
        /// </summary>
        /// <remarks>The values are assigned by the validator SmtpTranscript event.</remarks>
        /// <value>The SmtpTranscript value.</value>
        public string SmtpTranscript
        {
            get
            {
                return smtpTranscript;
            }
        }

		/// <summary>
		/// Returns an IDataReader interface providing access to the data records that are being imported.
		/// </summary>
		/// <value>The DataReader value.</value>
		public IDataReader DataReader
		{
			get
			{
				return dataReader;
			}
		}

		/// <summary>
		/// Returns an DataRow interface providing access to the data row that are being imported.
		/// </summary>
		/// <value>The DataRow value.</value>
		public DataRow DataRow
		{
			get
			{
				return dataRow;
			}
		}

        #endregion //Properties Section
	}

	#endregion EmailValidatedEventArgs Class

	#region EmailValidatorProgressEventArgs Class
	
	/// <summary>
	/// Provides data for the EmailValidatorProgress event.
	/// </summary>
	public class EmailValidatorProgressEventArgs : AsyncEventArgs
	{
		private readonly string emailAddress;
		private readonly int threadId;
		private readonly ValidationLevel level;
		private readonly bool passed;
		private readonly int totalEmails;
		private readonly int emailsProcessed;
		private readonly int index;

		private readonly IDataReader dataReader;
		private readonly DataRow dataRow;

		/// <summary>
		/// Description: EmailValidatorProgressEventArgs constructor.
		/// </summary>
		internal EmailValidatorProgressEventArgs(AsyncOperation asyncOp,  int threadId, int totalEmails, int emailsProcessed, int index, 
			string emailAddress, IDataReader dataReader, DataRow dataRow, ValidationLevel level, bool passed) : base(asyncOp)
		{
			this.threadId = threadId;
			this.totalEmails = totalEmails;
			this.emailsProcessed = emailsProcessed;
			this.index = index;
			this.dataReader = dataReader;
			this.dataRow = dataRow;
			this.emailAddress = emailAddress;
			this.level = level;
			this.passed = passed;
		}
        /// <summary>
        /// Description: EmailValidatorProgressEventArgs constructor.
        /// </summary>
        internal EmailValidatorProgressEventArgs(AsyncOperation asyncOp, int threadId, int totalEmails, bool passed)
            : base(asyncOp)
		{
            // This overload reports the end of a run. Processed is set equal to the total, so the
            // percentage is always 100 when the total is positive. Address, level, index, reader
            // and row keep their default values.
            this.threadId = threadId;
			this.totalEmails = totalEmails;
            this.emailsProcessed = totalEmails;
			this.passed = passed;
		}

		/// <summary>
		/// Gets email address.
		/// </summary>
		/// <value>The EmailAddress value.</value>
		public string EmailAddress
		{
			get
			{
				return emailAddress;
			}
		}

		/// <summary>
		/// Gets validation level that has been processed.
		/// </summary>
		/// <value>The Level value.</value>
		public ValidationLevel Level
		{
			get
			{
				return level;
			}
		}

		/// <summary>
		/// Gets a boolean value indicating weather validation level has been passed or not.
		/// </summary>
		/// <value>The Passed value.</value>
		public bool Passed
		{
			get
			{
				return passed;
			}
		}

		/// <summary>
		/// Gets the thread identifier.
		/// </summary>
		/// <value>The ThreadId value.</value>
		public int ThreadId
		{
			get
			{
				return threadId;
			}
		}

        /// <summary>
        /// Gets the estimated percentage of completion of the mail 
        /// exchange validation.
        /// </summary>
        /// <value>The ProgressPercentage value.</value>
        public int ProgressPercentage
        {
            get
            {
                // If the overload above was called with a total of -1, this throws even though the
                // run has finished.
                if (totalEmails == -1)
                {
                    // not supported;
                    throw new InvalidOperationException("ProgressPercentage property " +
											"is not available in this context.");
                }

                // For the completion overload this is (total * 100) / total, which is 100.
                return (int)((emailsProcessed * 100) / totalEmails);
            }
        }

		/// <summary>
		/// Gets the total emails.
		/// </summary>
		/// <value>The TotalEmails value.</value>
		public int TotalEmails
		{
			get
			{
				return totalEmails;
			}
		}

		/// <summary>
		/// Gets the emails processed so far.
		/// </summary>
		/// <value>The EmailsProcessed value.</value>
		public int EmailsProcessed
		{
			get
			{
				return emailsProcessed;
			}
		}

		/// <summary>
		/// Gets zero based index of email address being validated.
		/// </summary>
		/// <value>The Index value.</value>
		public int Index
		{
			get
			{
				return index;
			}
		}

		/// <summary>
		/// Returns an IDataReader interface providing access to the
		/// data records that are being imported.
		/// </summary>
		/// <value>The DataReader value.</value>
		public IDataReader DataReader
		{
			get
			{
				return dataReader;
			}
		}

        /// <summary>
        /// Returns an DataRow interface providing access to the
        /// data row that are being imported.
        /// </summary>
        /// <value>The DataRow value.</value>
        public DataRow DataRow
		{
			get
			{
				return dataRow;
			}
		}
	}

	#endregion //EmailValidatorProgressEventArgs Class
}//namespace
