namespace ComponentPro.Net
{
	using System;
	using System.Net.Sockets;
	using System.Security;
	using System.Security.Cryptography;
	using System.Runtime.Serialization.Formatters.Binary;

	
/// <summary>
/// Represent information about the destroyed thread.
/// </summary>
public class EmailValidatorThreadCompletedEventArgs : EventArgs
{
	/// <summary>
	/// Create a new instance (this constructor is internal).
	/// </summary>
	internal  EmailValidatorThreadCompletedEventArgs(int threadId_local, Exception lastException_local, bool cancelled_local, int emailsProcessed_local, int emailsPassed_local)
	{
		
		// Per-thread completion data. The counts cover only this thread, not the whole run.
		threadId = threadId_local;
		// A null lastException means the thread finished without an error.
		lastException = lastException_local;
		cancelled = cancelled_local;
		// emailsPassed is expected to be no greater than emailsProcessed, but the constructor does
		// not check this.
		emailsProcessed = emailsProcessed_local;
		emailsPassed = emailsPassed_local;
	}
		

	private readonly int threadId;
	private readonly Exception lastException;
	private readonly bool cancelled;
	private readonly int emailsProcessed;
	private readonly int emailsPassed;

	/// <summary>
	/// Returns the thread ID of the destroyed thread.
	/// </summary>
	public int ThreadId
	{
		get { return threadId; }
	}

	/// <summary>
	/// Return the last exception occured, null if the task completed without error.
	/// </summary>
	public Exception LastException
	{
		get { return lastException; }
	}
		
	/// <summary>
	/// Return true if operation was cancelled, this property is meanigfull only if the task was started
	/// asynchronously.
	/// </summary>
	public bool Cancelled
	{
		get { return cancelled; }
	}

	/// <summary>
	/// The number of email addresses processed.
	/// </summary>
	public int EmailsProcessed
	{
		get { return emailsProcessed; }
	}

	/// <summary>
	/// The number of emails passed the validation.
	/// </summary>
	public int EmailsPassed
	{
		get { return emailsPassed; }
	}
}
}
