using System;
using System.Data;
using System.ComponentModel;

namespace ComponentPro.Net
{
	/// <summary>
	/// Provides data for the <see cref="EmailValidator.Progress"/> event
	/// </summary>
	/// <seealso cref="EmailValidator.Progress"/>
	/// <seealso cref="EmailValidator.ValidateEmails(IDataReader)"/>
	/// <seealso cref="EmailValidator.ValidateEmails(IDataReader,string)"/>
	/// <seealso cref="EmailValidator.ValidateEmails(DataTable)"/>
	/// <seealso cref="EmailValidator.ValidateEmails(DataTable,string)"/>
	/// <seealso cref="EmailValidator.ValidateEmails(DataSet)"/>
	/// <seealso cref="EmailValidator.ValidateEmails(DataSet,string,string)"/>
	public class EmailValidatorProgressEventArgs : AsyncEventArgs
	{
		private readonly string m_emailAddress;
		private readonly int m_threadId;
		/// <summary>
		/// The level, the data reader, the data row, the index and the address are set only by the
		/// per-email constructor.
		/// </summary>
		private readonly ValidationLevel m_level;
		private readonly bool m_passed;
		private readonly int m_totalEmails;
		private readonly int m_emailsProcessed;
		private readonly int m_index;
		private readonly IDataReader m_dataReader;
		private readonly DataRow m_dataRow;
		
		internal EmailValidatorProgressEventArgs(AsyncOperation asyncOperation, int threadId, 
			int totalEmails, int emailsProcessed, 
			int index, string emailAddress, IDataReader dataReader, DataRow dataRow, ValidationLevel level, bool passed) : base (asyncOperation)
		{
			m_threadId = threadId;
			m_totalEmails = totalEmails;
			m_emailsProcessed = emailsProcessed;
			m_index = index;
			m_dataReader = dataReader;
			m_dataRow = dataRow;
			m_emailAddress = emailAddress;
			m_level = level;
			m_passed = passed;
		}

		/// <summary>
		/// This constructor is for the end of a list. It sets processed equal to total so that
		/// ProgressPercentage reports 100, leaves the address and data source null, and leaves the
		/// index and level at 0 rather than -1.
		/// </summary>
		internal EmailValidatorProgressEventArgs(AsyncOperation asyncOperation, int threadId, 
			int totalEmails, bool passed) : base (asyncOperation)
		{	
			m_threadId = threadId;
			m_totalEmails = totalEmails;
			// An example: a total of 50 gives 50*100/50 = 100. A total of 0 makes
			// ProgressPercentage report 100 as well.
			m_emailsProcessed = totalEmails;
			m_passed = passed;
		}

		/// <summary>
		/// Gets the email address that just got validated.
		/// </summary>
		public string EmailAddress
		{
			get
			{
				return m_emailAddress;
			}
		}

		/// <summary>
		/// Gets the level that the email address validated at.
		/// </summary>
		public ValidationLevel Level
		{
			get
			{
				return m_level;
			}
		}
		/// <summary>
		/// Gets a Boolean value indicated whether the email address has passed the validation test.
		/// </summary>
		public bool Passed
		{
			get
			{
				return m_passed;
			}
		}

		/// <summary>
		/// Gets the thread id that validates the email address. -1 if thread id is not available.
		/// </summary>
		/// <seealso cref="EmailValidator.AllowMultiThreads"/>
		public int ThreadId
		{
			get
			{
				return m_threadId;
			}
		}
		
		/// <summary>
		/// Gets an estimate, as a percentage, of how many emails in the email list have already been processed.
		/// </summary>
		/// <remarks>
		/// This property gets a value that indicates the progress of an emails list disposed of listing underneath this event. To get the total number of emails
		/// in the list, use the <see cref="TotalEmails"/> property.
		/// </remarks>
		/// <exception cref="InvalidOperationException">
		/// this property is not available if the event is raised as a result of the validation of  
		/// an email
		/// </exception>
		/// <seealso cref="TotalEmails"/>
		public int ProgressPercentage
		{
			get
			{
				if(m_totalEmails==-1)
					throw new InvalidOperationException("ProgressPercentage property is not available in this context.");

				if(m_totalEmails==0)
					return 100;

				// The percentage truncates: 1 of 3 gives 33.
				return (m_emailsProcessed*100)/m_totalEmails;
			}
		}

		/// <summary>
		/// Gets the total number of emails in the list.
		/// </summary>
		/// <exception cref="InvalidOperationException">
		/// this property is not available if the event is raised as a result of the validation of  
		/// an email
		/// </exception>
		/// <seealso cref="ProgressPercentage"/>
		public int TotalEmails
		{
			get
			{
				return m_totalEmails;
			}
		}

		/// <summary>
		/// Gets a value indicating the number of emails processed.
		/// </summary>
		/// <remarks>
		/// This property gets a value that indicates the progress of an emails list being iterated underneath this event. To get the percentage of emails 
		/// in the list that have been processed, use the <see cref="ProgressPercentage"/> property.
		/// </remarks>
		/// <exception cref="InvalidOperationException">
		/// this property is not available if the event is raised as a result of the validation of  
		/// an email
		/// </exception>
		/// <seealso cref="ProgressPercentage"/>
		public int EmailsProcessed
		{
			get
			{
				return m_emailsProcessed;
			}
		}

		/// <summary>
		/// Gets the index of the email address about to be validated if the email list is represented by an array or a list; otherwise returns -1.
		/// </summary>
		public int Index
		{
			get
			{
				return m_index;
			}
		}

		/// <summary>
		/// Gets the <see cref="IDataReader"/> instance that associated with the validation operation.
		/// </summary>
		/// <remarks>
		/// <para>Use this property to identify the <see cref="IDataReader"/> instance on process.</para>
		/// </remarks>
		/// <seealso cref="EmailValidator.ValidateEmails(IDataReader)"/>
		/// <seealso cref="EmailValidator.ValidateEmails(IDataReader,string)"/>
		public IDataReader DataReader
		{
			get
			{
				return m_dataReader;
			}
		}

		/// <summary>
		/// Gets the <see cref="DataRow"/> instance that associated with the validation operation.
		/// </summary>
		/// <remarks>
		/// <para>This peoperty is usefull in the scenario that you validate a DataSet or a DataTable.
		/// </para>
		/// </remarks>
		/// <seealso cref="EmailValidatingEventArgs.DataRow"/>
		public DataRow DataRow
		{
			get
			{
				return m_dataRow;
			}
		}
	}
}
