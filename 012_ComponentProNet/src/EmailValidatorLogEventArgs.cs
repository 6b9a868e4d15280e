using System.ComponentModel;

namespace ComponentPro.Net
{
	/// <summary>
	/// Provides data for the <see cref="EmailValidator.Log"/> event
	/// </summary>
	/// <remarks>
	/// <para>
	/// The <see cref="EmailValidator.Log"/> event is useful for diagnostic and debugging purposes, both at
	/// design-time and at run-time. Handle this event to track validator operation. 
	/// </para>
	/// </remarks>
	/// <seealso cref="EmailValidator.Log"/>
	public class EmailValidatorLogEventArgs : AsyncEventArgs
	{
		/// <summary>
		/// Nothing here checks for null; the values are stored exactly as the validator passes them
		/// and every field is readonly, so handlers see a fixed snapshot.
		/// </summary>
		private readonly int m_threadId;
		private readonly string m_message;
		private readonly string m_smtpTranscript;
		
		internal EmailValidatorLogEventArgs(AsyncOperation asyncOperation, int threadId, string message, string smtpTranscript) : base (asyncOperation)
		{
			m_threadId = threadId;
			m_message = message;
			// The transcript can be null, for example when the validator does not capture the SMTP
			// conversation.
			m_smtpTranscript = smtpTranscript;
		}

		/// <summary>
		/// Gets the Smtp server conversation transcript for this log request
		/// </summary>
		/// <seealso cref="EmailValidator.CapturingMode"/>		
		public string SmtpTranscript
		{
			get
			{
				return m_smtpTranscript;
			}
		}

		/// <summary>
		/// Gets the error or information message
		/// </summary>
		public string Message
		{
			get
			{
				return m_message;
			}
		}

		/// <summary>
		/// Gets the thread id for this log request, return -1 if thread id is not available.
		/// </summary>
		public int ThreadId
		{
			get
			{
				return m_threadId;
			}
		}
	
	}
}
