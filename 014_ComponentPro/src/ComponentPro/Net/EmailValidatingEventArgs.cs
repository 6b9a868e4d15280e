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
/// Event data raised before an address is validated. Handlers can set Cancel or Skipped, and the
/// raising code reads them back after the handlers return.
/// </summary>
public class EmailValidatingEventArgs : AsyncEventArgs
{
	
internal EmailValidatingEventArgs(AsyncOperation operation_local, int threadId_local, int totalEmails_local, 
		int emailsProcessed_local, int index_local, string emailAddress_local,
		IDataReader reader_local, DataRow row_local)
		: base(operation_local)
{
		
	threadId = threadId_local;
	totalEmails = totalEmails_local;
	emailsProcessed = emailsProcessed_local;
	index = index_local;

    // At most one of reader and row is expected to be set, depending on the ValidateEmails
    // overload used. The other stays null.
    this.reader = reader_local;
	this.row = row_local;
	this.emailAddress = emailAddress_local;
}

	private bool cancel;
	private bool skipped;
	private readonly string emailAddress;
	private readonly int threadId;
	private readonly int totalEmails;
	private readonly int emailsProcessed;
	private readonly int index;
	private readonly IDataReader reader;
	private readonly DataRow row;

	/// <summary>
	/// Set this member to true to cancel the operation.
	/// </summary>
	public bool Cancel
	{
		get { return cancel; }
		set { cancel = value; }
	}

	/// <summary>
	/// Set this member to true to skip the operation.
	/// </summary>
	public bool Skipped
	{
		get { return skipped; }
		set { skipped = value; }
	}

	/// <summary>
	/// The email address.
	/// </summary>
	public string EmailAddress
	{
		get { return emailAddress; }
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
			// A totalEmails of -1 means the total is unknown, so no percentage can be given. A
			// total of 0 would raise DivideByZeroException instead.
			if (totalEmails == -1)
			{
				throw new InvalidOperationException("ProgressPercentage property is not available in this context.");
			}
			// Integer division truncates, so 3 of 8 gives 37, not 37.5. emailsProcessed * 100
			// overflows int once emailsProcessed passes about 21 million.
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
