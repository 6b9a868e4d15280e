using System.ComponentModel;
namespace ComponentPro.Net	
{
	#region EmailValidatorLogEventArgs Class
	
	/// <summary>
	/// Provides data for the EmailValidatorLog event.
	/// </summary>
	public class EmailValidatorLogEventArgs : AsyncEventArgs
	{
        /// <summary>
        /// Nothing here can change after construction, so a handler may keep the instance and read
        /// it later.
        /// </summary>
        private readonly int threadId;
        private readonly string message;
		private readonly string smtpTranscript;

		/// <summary>
		/// Description: EmailValidatorLogEventArgs constructor.
		/// </summary>
		internal EmailValidatorLogEventArgs(AsyncOperation asyncOp,  int threadId, string message, string smtpTranscript)
			: base(asyncOp)
		{
            this.threadId = threadId;
            this.message = message;
            // The transcript is passed through as given and may be null when the message has no
            // SMTP exchange behind it.
            this.smtpTranscript = smtpTranscript;
		}
		

		/// <summary>
		/// Gets the smtp transcript.
		/// </summary>
		/// <value>The SmtpTranscript.</value>
		public string SmtpTranscript
		{
			get
			{
				return smtpTranscript;
			}
		}

        /// <summary>
        /// Gets the event message.
        /// </summary>
		/// <value>The Message.</value>
        public string Message
        {
            get
            {
                return message;
            }
        }

		/// <summary>
		/// Gets the thread identifier on which exception occurred.
		/// </summary>
		/// <value>The ThreadId.</value>
		public int ThreadId
        {
            get
            {
                return threadId;
            }
        }
	}

	#endregion EmailValidatorLogEventArgs Class
}//namespace
