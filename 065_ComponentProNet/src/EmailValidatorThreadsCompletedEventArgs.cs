using System;
using ComponentPro.Net;

namespace ComponentPro.Net
{
	/// <summary>
	/// Class to provide validator completed async event data.
	/// </summary>
	public class EmailValidatorThreadsCompletedEventArgs : EventArgs
	{
		/// <summary>
		/// The array is stored and returned as the same reference, so changes made by a caller are
		/// visible to every holder of these args.
		/// </summary>
		private readonly EmailValidatorThreadInfo[] result;
		private readonly int emailsChecked, emailsValid;

		/// <summary>
		/// Created only inside this assembly. The counts are stored exactly as given.
		/// </summary>
		internal EmailValidatorThreadsCompletedEventArgs(EmailValidatorThreadInfo[] result, int emailsChecked, int emailsValid)
		{
			this.result = result;
			this.emailsChecked = emailsChecked;
			this.emailsValid = emailsValid;
		}

		/// <summary>
		/// Validation thread results
		/// </summary>
		public EmailValidatorThreadInfo[] Result
		{
			get { return this.result; }
		}

		/// <summary>
		/// Gets the total number of checked emails.
		/// </summary>
		public int EmailsProcessed
		{
			get { return this.emailsChecked; }
		}

		/// <summary>
		/// Gets the number of valid emails.
		/// </summary>
		public int EmailsPassed
		{
			get { return this.emailsValid; }
		}
	}
}
