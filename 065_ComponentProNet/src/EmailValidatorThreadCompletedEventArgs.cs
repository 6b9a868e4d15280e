using System;
using ComponentPro.Net;

namespace ComponentPro.Net
{
	/// <summary>
	/// Class to provide validator thread completed async event data.
	/// </summary>
	public class EmailValidatorThreadCompletedEventArgs : EventArgs
	{
		/// <summary>
		/// Identifies the worker thread these results came from.
		/// </summary>
		private readonly int threadId;
		private readonly Exception lastException;
		private readonly bool cancelled;
		private readonly int emailsChecked, emailsValid;

		/// <summary>
		/// Created only inside this assembly. The counts passed in are stored unchanged.
		/// </summary>
		internal EmailValidatorThreadCompletedEventArgs(int threadId, Exception lastException, bool cancelled, int emailsChecked, int emailsValid)
		{
			this.threadId = threadId;
			this.lastException = lastException;
			this.cancelled = cancelled;
			this.emailsChecked = emailsChecked;
			this.emailsValid = emailsValid;
		}

		/// <summary>
		/// Gets the thread Id.
		/// </summary>
		public int ThreadId
		{
			get { return this.threadId; }
		}

		/// <summary>
		/// Gets the last exception occured.
		/// </summary>
		public Exception LastException
		{
			get { return this.lastException; }
		}

		/// <summary>
		/// Indicates whether thread completed due to its cancelation.
		/// </summary>
		public bool Cancelled
		{
			get { return this.cancelled; }
		}

		/// <summary>
		/// Gets a number of checked emails.
		/// </summary>
		public int EmailsProcessed
		{
			get { return this.emailsChecked; }
		}

		/// <summary>
		/// Gets a number of valid emails.
		/// </summary>
		public int EmailsPassed
		{
			get { return this.emailsValid; }
		}
	}
}
