using System;

namespace ComponentPro.Net
{

    #region EmailValidatorThreadInfo Class
    /// <summary>
    /// Provides information about a validator thread.
    /// </summary>
    public class EmailValidatorThreadInfo
    {
        private readonly int threadId;
        /// <summary>
        /// This is null when the thread finished without an exception.
        /// </summary>
        private readonly Exception lastException;
        /// <summary>
        /// This is true only for the thread that cancelled. Other threads may report false even
        /// though the run stopped.
        /// </summary>
        private readonly bool cancelled;

        /// <summary>
        /// EmailValidatorThreadInfo constructor.
        /// </summary>
        internal EmailValidatorThreadInfo(int threadId, Exception lastException, bool cancelled)
        {
            this.threadId = threadId;
            this.lastException = lastException;
            this.cancelled = cancelled;
        }


        /// <summary>
        /// Gets a numeric identifier for the thread.
        /// </summary>
        /// <value>The ThreadId value.</value>
        public int ThreadId
        {
            get
            {
                return this.threadId;
            }
        }

        /// <summary>
        /// Gets Thread's last exception.
        /// </summary>
        /// <value>The LastException value.</value>
        public Exception LastException
        {
            get
            {
                return this.lastException;
            }
        }

        /// <summary>
        /// Gets whether this thread cancelled the validation process.
        /// </summary>
        /// <value>The Cancelled value.</value>
        public bool Cancelled
        {
            get
            {
                return cancelled;
            }
        }


    }

    #endregion //EmailValidatorThreadInfo Class

    #region EmailValidatorThreadCompletedEventArgs Class
    /// <summary>
    /// Provides data for the EmailValidatorThreadCompleted event.
    /// </summary>
    public class EmailValidatorThreadCompletedEventArgs : EventArgs
    {
        private readonly int threadId;
        private readonly Exception lastException;
        private readonly bool cancelled;
        /// <summary>
        /// These counts cover this thread only. Summed over all threads, they give the totals in
        /// the threads-completed event.
        /// </summary>
        private readonly int emailsProcessed;
        private readonly int emailsPassed;

        /// <summary>
        /// Description: EmailValidatorThreadCompletedEventArgs constructor.
        /// </summary>
		internal EmailValidatorThreadCompletedEventArgs(int threadId, Exception lastException, bool cancelled, int emailsProcessed, int emailsPassed)
        {
            this.threadId = threadId;
            this.lastException = lastException;
            this.cancelled = cancelled;
			this.emailsProcessed = emailsProcessed;
			this.emailsPassed = emailsPassed;
        }

        /// <summary>
        /// Gets a numeric identifier for the thread.
        /// </summary>
        /// <value>The ThreadId value.</value>
        public int ThreadId
        {
            get
            {
                return this.threadId;
            }
        }

        /// <summary>
        /// Gets thread's last exception.
        /// </summary>
        /// <value>The LastException value.</value>
        public Exception LastException
        {
            get
            {
                return this.lastException;
            }
        }

        /// <summary>
        /// Gets whether this thread cancelled the validation process.
        /// </summary>
        /// <value>The Cancelled value.</value>
        public bool Cancelled
        {
            get
            {
                return cancelled;
            }
        }

        /// <summary>
        /// Gets the number of emails processed in this thread.
        /// </summary>
        /// <value>The EmailsProcessed value.</value>
        public int EmailsProcessed
        {
            get
            {
                return this.emailsProcessed;
            }
        }

        /// <summary>
        /// Gets the number of emails passed all validating levels in this thread.
        /// </summary>
        /// <value>The EmailsPassed value.</value>
        public int EmailsPassed
        {
            get
            {
                return this.emailsPassed;
            }
        }
    }
    #endregion //EmailValidatorThreadCompletedEventArgs Class

}//namespace
