namespace ComponentPro.Net
{
	using System;
	using System.Net.Sockets;
	using System.Security;
	using System.Security.Cryptography;
	using System.Runtime.Serialization.Formatters.Binary;

	
/// <summary>
/// Summary raised once all worker threads have finished, with totals across threads.
/// </summary>
public class EmailValidatorThreadsCompletedEventArgs : EventArgs
{
	
internal EmailValidatorThreadsCompletedEventArgs(EmailValidatorThreadInfo[] result_local, int emailsProcessed_local, int emailsPassed_local)
{
	
	// The array is stored by reference, and Result returns that same array. Changes made through
	// it are seen by every handler.
	this.result = result_local;
	this.emailsProcessed = emailsProcessed_local;
	this.emailsPassed = emailsPassed_local;

}

	private readonly EmailValidatorThreadInfo[] result;
	private readonly int emailsProcessed;
	private readonly int emailsPassed;
	
	/// <summary>
	/// Get the list of threads that are destroyed as a result of the validation task.
	/// </summary>
	public EmailValidatorThreadInfo[] Result
	{
		get { return result; }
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
