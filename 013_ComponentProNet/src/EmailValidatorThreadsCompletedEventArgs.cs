using System;
namespace ComponentPro.Net
{
    #region EmailValidatorThreadsCompletedEventArgs Class

    /// <summary>
    /// Provides data for the EmailValidatorThreadsCompleted event.
    /// </summary>
    public class EmailValidatorThreadsCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// This array holds one entry per validator thread, in the order the caller built it.
        /// </summary>
        private readonly EmailValidatorThreadInfo[] result;
        private readonly int emailsProcessed;
        /// <summary>
        /// The passed count can never be more than the processed count; it counts only addresses
        /// that cleared every level.
        /// </summary>
        private readonly int emailsPassed;

        /// <summary>
        /// Description: EmailValidatorThreadsCompletedEventArgs constructor.
        /// </summary>
        internal EmailValidatorThreadsCompletedEventArgs(EmailValidatorThreadInfo[] result, int emailsProcessed, int emailsPassed)
        {
            this.result = result;
            this.emailsProcessed = emailsProcessed;
            this.emailsPassed = emailsPassed;
        }

        /// <summary>
        /// Gets array of EmailValidatorThreadInfo objects containing information about different validator threades.
        /// </summary>
        /// <value>The Result value.</value>
        public EmailValidatorThreadInfo[] Result
        {
            get
            {
                return result;
            }
        }

        /// <summary>
        /// Gets the total number of emails processed.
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
        /// Gets the number of emails passed all validating levels.
        /// </summary>
        /// <value>The EmailsPassed value.</value>
        public int EmailsPassed
        {
            get
            {
                return emailsPassed;
            }
        }
    }

#endregion EmailValidatorThreadsCompletedEventArgs Class
}//namespace
