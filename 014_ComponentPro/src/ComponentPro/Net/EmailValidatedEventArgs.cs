namespace ComponentPro.Net
{
	using System;
	using System.ComponentModel;
	using System.Net.Sockets;
	using System.Data;
	using System.Security;
	using System.Security.Cryptography;
	using System.Runtime.Serialization.Formatters.Binary;

	
/// <summary>
/// Event data raised after an address is validated, with the level reached, any error, and the
/// timing.
/// </summary>
public class EmailValidatedEventArgs : AsyncEventArgs
{
	
internal EmailValidatedEventArgs(AsyncOperation operation_local, int threadId_local, int totalEmails_local, 
		int emailsProcessed_local, int index_local, string emailAddress_local, 
		IDataReader reader_local, DataRow row_local, ValidationLevel validationLevel_local, Exception error_local
		, DateTime startTime_local, DateTime endTime_local)
		: base(operation_local)
{
		
	threadId = threadId_local;
	totalEmails = totalEmails_local;
	emailsProcessed = emailsProcessed_local;
	index = index_local;

    this.reader = reader_local;
	this.row = row_local;
	this.emailAddress = emailAddress_local;
	this.validationLevel = validationLevel_local;
	this.error = error_local;
	this.startTime = startTime_local;
	this.endTime = endTime_local;
}

	/// <summary>
	/// cancel is the only field handlers may change. It is read back after the event is raised.
	/// </summary>
	private bool cancel;
	private readonly ValidationLevel validationLevel;
	private readonly string emailAddress;
	/// <summary>
	/// This field is not readonly and is internal, so it is filled in after construction.
	/// SmtpTranscript stays null until that happens.
	/// </summary>
	internal string smtpTranscript;
	private readonly Exception error;
	private readonly int threadId;
	private readonly DateTime startTime;
	private readonly DateTime endTime;
	private readonly int totalEmails;
	private readonly int emailsProcessed;
	private readonly int index;
	private readonly IDataReader reader;
	private readonly DataRow row;
	/// <summary>
	/// Email validation start time
	/// </summary>
	public DateTime StartTime
	{
		get { return startTime; }
	}

	/// <summary>
	/// Email validation end time
	/// </summary>
	public DateTime EndTime
	{
		get { return endTime; }
	}

	/// <summary>
	/// Email validation elapsed time
	/// </summary>
	public TimeSpan Elapsed
	{
		// This is negative if endTime is earlier than startTime. No check is made.
		get { return endTime - startTime; }
	}

	/// <summary>
	/// Set this member to true to cancel the operation.
	/// </summary>
	public bool Cancel
	{
		get { return cancel; }
		set { cancel = value; }
	}

	/// <summary>
	/// The email address.
	/// </summary>
	public string EmailAddress
	{
		get { return emailAddress; }
	}

	/// <summary>
	/// The validation level.
	/// </summary>
	public ValidationLevel ValidatedLevel
	{
		get { return validationLevel; }
	}

	/// <summary>
	/// The thread ID.
	/// </summary>
	public int ThreadId
	{
		get { return threadId; }
	}

	/// <summary>
	/// Null if the operation passed else returns an Exception class indicating the error.
	/// </summary>
	public Exception Error
	{
		get { return error; }
	}

	/// <summary>
	/// The overall operation progress percentage.
	/// </summary>
	public int ProgressPercentage
	{
		get
		{
			// -1 marks an unknown total. A total of 0 would throw DivideByZeroException here.
			if (totalEmails == -1)
			{
				throw new InvalidOperationException("ProgressPercentage property is not available in this context.");
			}
			// The result is truncated, so 1 of 3 gives 33. The multiplication by 100 overflows int
			// above about 21 million processed.
			return (emailsProcessed * 100) / totalEmails;
		}
	}

	/// <summary>
	/// Total emails in this thread.
	/// </summary>
	public int TotalEmails
	{
		get { return totalEmails; }
	}

	/// <summary>
	/// The email processed so far in this thread.
	/// </summary>
	public int EmailsProcessed
	{
		get { return emailsProcessed; }
	}


	/// <summary>
	/// The current index (one basis).
	/// </summary>
	public int Index
	{
		get { return index; }
	}

	/// <summary>
	/// The sql data reader object. This property is available when the ValidateEmails method
	/// is called with an IDataReader parameter.
	/// </summary>
	public IDataReader DataReader
	{
		get { return reader; }
	}

	/// <summary>
	/// The current data row. This property is available when the ValidateEmails method
	/// is called with a DataTable parameter.
	/// </summary>
	public DataRow DataRow
	{
		get { return row; }
	}

    /// <summary>
	/// The SMTP transcript.
	/// </summary>
	public string SmtpTranscript
	{
		get { return smtpTranscript; }
	}
}
}
