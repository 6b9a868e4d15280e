using System;

namespace ComponentPro.Net
{
	/// <summary>
	/// Provides data for the <see cref="EmailValidator.ThreadsCompleted"/> event
	/// </summary>
	/// <seealso cref="EmailValidator.ThreadsCompleted"/>
	public class EmailValidatorThreadsCompletedEventArgs : EventArgs
	{
		/// <summary>
		/// The array is exposed as it was passed in, without a copy, so callers that change its
		/// elements change what other handlers see.
		/// </summary>
		private readonly EmailValidatorThreadInfo[] m_result;
		private readonly int m_emailsProcessed;
		private readonly int m_emailsPassed;

		internal EmailValidatorThreadsCompletedEventArgs(EmailValidatorThreadInfo[] list, int emailsProcessed, int emailsPassed)
		{
			m_result = list;
			m_emailsProcessed = emailsProcessed;
			m_emailsPassed = emailsPassed;
		}
		
		/// <summary>
		/// Gets the validator threads running information result
		/// </summary>
		/// <remarks>
		/// This property can contains the exception thrown by the thread and a flag indicating wether the thread was cancelled.
		/// </remarks>
		/// <returns>The validator threads running information result</returns>
		public EmailValidatorThreadInfo[] Result
		{
			get
			{
				return m_result;
			}
		}

		/// <summary>
		/// Gets a value indicating the number of email processed
		/// </summary>
		public int EmailsProcessed
		{
			get
			{
				return m_emailsProcessed;
			}
		}

		/// <summary>
		/// Gets a value indicating the number of email passed in validation
		/// </summary>
		public int EmailsPassed
		{
			get
			{
				return m_emailsPassed;
			}
		}

	}

	/// <summary>
	/// Represent a validator thread running information
	/// </summary>
	/// <seealso cref="EmailValidatorThreadCompletedEventArgs"/>
	public class EmailValidatorThreadInfo
	{
		private readonly int m_threadId;
		private readonly Exception m_exception;
		private readonly bool m_cancelled;

		/// <summary>
		/// The exception can be null when the thread did not fail. ThreadId follows the same -1
		/// "not available" convention used by the other arguments.
		/// </summary>
		internal EmailValidatorThreadInfo(int threadId, Exception exception, bool cancelled)
		{
			m_threadId = threadId;
			m_exception = exception;
			m_cancelled = cancelled;
		}

		/// <summary>
		/// Gets the thread id that validates the email address. -1 if thread id is not available.
		/// </summary>
		/// <seealso cref="EmailValidator.AllowMultiThreads"/>
		/// <returns>The thread id</returns>
		public int ThreadId
		{
			get
			{
				return m_threadId;
			}
		}
		
		/// <summary>
		/// Gets the thread exception.
		/// </summary>
		/// <remarks>
		/// <para>Use this property to check wether the thread failed due to a exception.
		/// </para>
		/// </remarks>
		/// <returns>The thread exception</returns>
		public Exception LastException
		{
			get
			{
				return m_exception;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the thread was cancelled.
		/// </summary>
		/// <remarks>
		/// <para>Use this property to check wether the thread finished due to a cancellation.
		/// </para>
		/// </remarks>
		/// <returns><see langword="true"/> or <see langword="false"/> to indicate wether the thread was cancelled</returns>
		public bool Cancelled
		{
			get
			{
				return m_cancelled;
			}
		}
	}

	/// <summary>
	/// Provides data for the <see cref="EmailValidator.ThreadCompleted"/> event
	/// </summary>
	/// <seealso cref="EmailValidator.ThreadCompleted"/>
	public class EmailValidatorThreadCompletedEventArgs : EventArgs
	{
		private readonly int m_threadId;
		private readonly Exception m_exception;
		private readonly bool m_cancelled;
		private readonly int m_emailsProcessed;
		private readonly int m_emailsPassed;

		/// <summary>
		/// Note that the argument toBeValidated is stored as EmailsProcessed.
		/// </summary>
		internal EmailValidatorThreadCompletedEventArgs(int threadId, Exception exception, bool cancelled, int toBeValidated, int emailsPassed) 
		{
			m_threadId = threadId;
			m_exception = exception;
			m_cancelled = cancelled;
			m_emailsProcessed = toBeValidated;
			m_emailsPassed = emailsPassed;
		}

		/// <summary>
		/// Gets the thread id that validates the email address. -1 if thread id is not available.
		/// </summary>
		/// <seealso cref="EmailValidator.AllowMultiThreads"/>
		/// <returns>The thread id</returns>
		public int ThreadId
		{
			get
			{
				return m_threadId;
			}
		}
		
		/// <summary>
		/// Gets the thread exception. 
		/// </summary>
		/// <remarks>
		/// <para>Use this property to check wether the thread failed due to a exception.
		/// </para>
		/// </remarks>
		public Exception LastException
		{
			get
			{
				return m_exception;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the thread was cancelled.
		/// </summary>
		/// <remarks>
		/// <para>Use this property to check wether the thread finished due to a cancellation.
		/// </para>
		/// </remarks>
		public bool Cancelled
		{
			get
			{
				return m_cancelled;
			}
		}

		/// <summary>
		/// Gets a value indicating the number of email processed
		/// </summary>
		public int EmailsProcessed
		{
			get
			{
				return m_emailsProcessed;
			}
		}

		/// <summary>
		/// Gets a value indicating the number of email passed in validation
		/// </summary>
		public int EmailsPassed
		{
			get
			{
				return m_emailsPassed;
			}
		}
	}
}
