using System;
using ComponentPro.Net;

namespace ComponentPro.Net
{
	/// <summary>
	/// Class to provide validation thread information.
	/// </summary>
	public class EmailValidatorThreadInfo
	{
		private readonly int id;
		private readonly Exception lastException;
		private readonly bool cancelled;

		/// <summary>
		/// Created only inside this assembly. lastException may be null.
		/// </summary>
		internal EmailValidatorThreadInfo(int id, Exception lastException, bool cancelled)
		{
			this.id = id;
			this.lastException = lastException;
			this.cancelled = cancelled;
		}

		/// <summary>
		/// Gets the thread worker Id.
		/// </summary>
		public int ThreadId
		{
			get { return this.id; }
		}

		/// <summary>
		/// Gets Last exception during thread execution
		/// </summary>
		public Exception LastException
		{
			get { return this.lastException; }
		}

		/// <summary>
		/// Gets a value indicating whether the thread is canceled.
		/// </summary>
		public bool Cancelled
		{
			get { return this.cancelled; }
		}
	}
}
