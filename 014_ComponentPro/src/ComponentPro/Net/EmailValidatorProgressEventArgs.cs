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
/// Progress data for a single address, or for a whole thread when the short constructor is used.
/// </summary>
public class EmailValidatorProgressEventArgs : AsyncEventArgs
{
	
internal EmailValidatorProgressEventArgs(AsyncOperation operation_local, int threadId_local, int totalEmails_local, 
		int emailsProcessed_local, int index_local, string emailAddress_local, 
		IDataReader reader_local, DataRow row_local, ValidationLevel level_local, bool passed_local) : base(operation_local)
{
		
	threadId = threadId_local;
	totalEmails = totalEmails_local;
	emailsProcessed = emailsProcessed_local;
	index = index_local;

    this.reader = reader_local;
	this.row = row_local;
	this.emailAddress = emailAddress_local;

	this.level = level_local;
	this.passed = passed_local;
}

	/// <summary>
	/// This is the thread-level form. emailsProcessed is set equal to the total, so
	/// ProgressPercentage reports 100. EmailAddress, DataReader and DataRow stay null, and Index
	/// and Level keep their default values.
	/// </summary>
	internal EmailValidatorProgressEventArgs(AsyncOperation operation_local, int threadId_local, 
		int totalEmails_local, bool passed_local)
		: base(operation_local)
{
	threadId = threadId_local;
	totalEmails = totalEmails_local;
	emailsProcessed = totalEmails_local;
	passed = passed_local;
}

	private readonly string emailAddress;
	private readonly int threadId;
	private readonly ValidationLevel level;
	private readonly bool passed;
	private readonly int totalEmails;
	private readonly int emailsProcessed;
	private readonly int index;
	private readonly IDataReader reader;
	private readonly DataRow row;
	/// <summary>
	/// The email address.
	/// </summary>
	public string EmailAddress
	{
		get { return emailAddress; }
	}

	/// <summary>
	/// Level of the last validation performed.
	/// </summary>
	public ValidationLevel Level
	{
		get { return level; }
	}

	/// <summary>
	/// Is the validation passed.
	/// </summary>
	public bool Passed
	{
		get { return passed; }
	}

	/// <summary>
	/// The thread ID.
	/// </summary>
	public int ThreadId
	{
		get { return threadId; }
	}

	/// <summary>
	/// The overall operation progress percentage.
	/// </summary>
	public int ProgressPercentage
	{
		get
		{
			// -1 means the total is unknown. A total of 0, for example from the short constructor
			// after a one-address list, reports 100 as well.
			if (totalEmails == -1)
			{
				throw new InvalidOperationException("ProgressPercentage property is not available in this context.");
			}
			if (totalEmails == 0)
			{
				return 100;
			}
			// The result is truncated toward zero, so 2 of 3 gives 66.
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
}
}
