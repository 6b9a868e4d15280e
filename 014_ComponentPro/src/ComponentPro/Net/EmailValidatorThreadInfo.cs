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
public class EmailValidatorThreadInfo
{
	/// <summary>
	/// Create a new instance (this constructor is internal).
	/// </summary>
	internal EmailValidatorThreadInfo(int threadId_local, Exception lastException_local, bool cancelled_local)
	{
		
		// The values are fixed at construction, and nothing here changes them later.
		threadId = threadId_local;
		lastException = lastException_local;
		// The Cancelled flag is only meaningful for asynchronous runs. For synchronous runs it
		// carries no information.
		cancelled = cancelled_local;
	}
		

	private readonly int threadId;
	private readonly Exception lastException;
	private readonly bool cancelled;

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
}
}
