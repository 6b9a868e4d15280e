using System;
using System.Data;
using System.ComponentModel;

namespace ComponentPro.Net
{
	/// <summary>
	/// Provides data for the <see cref="EmailValidator.Validating"/> event.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The <see cref="EmailValidator.Validating"/> event occurs right before the validation process starts.
	/// You can set the <see cref="Cancel"/> property to <see langword="true"/> to cancel the validation for this email address
	/// or handle this event to get the email list progress status.
	/// </para>
	/// </remarks>
	/// <seealso cref="EmailValidator.Validating"/>
	/// <seealso cref="EmailValidator.ValidateEmails(IDataReader)"/>
	/// <seealso cref="EmailValidator.ValidateEmails(IDataReader,string)"/>
	/// <seealso cref="EmailValidator.ValidateEmails(DataTable)"/>
	/// <seealso cref="EmailValidator.ValidateEmails(DataTable,string)"/>
	/// <seealso cref="EmailValidator.ValidateEmails(DataSet)"/>
	/// <seealso cref="EmailValidator.ValidateEmails(DataSet,string,string)"/>
	public class EmailValidatingEventArgs : AsyncEventArgs
	{
		/// <summary>
		/// Cancel and Skipped are the only writable fields, so a handler can send a decision back
		/// to the validator through this instance.
		/// </summary>
		private bool m_cancel;
		private bool m_skipped;
		private readonly string m_emailAddress;
		private readonly int m_threadId;
		/// <summary>
		/// A value of -1 marks an event raised for a single address rather than a list, and
		/// ProgressPercentage relies on that sentinel.
		/// </summary>
		private readonly int m_totalEmails;
		private readonly int m_emailsProcessed;
		private readonly int m_index;
		private readonly IDataReader m_dataReader;
		private readonly DataRow m_dataRow;

		/// <summary>
		/// The arguments are positional and several are ints, so swapping totalEmails,
		/// emailsProcessed and index compiles but reports the wrong progress.
		/// </summary>
		internal EmailValidatingEventArgs(AsyncOperation asyncOperation, int threadId,	
			int totalEmails, int emailsProcessed, int index, string emailAddress, IDataReader dataReader, DataRow dataRow) : 
			base (asyncOperation)
		{
			m_threadId = threadId;
			m_totalEmails = totalEmails;
			m_emailsProcessed = emailsProcessed;
			m_index = index;
			m_dataReader = dataReader;
			m_dataRow = dataRow;
			m_emailAddress = emailAddress;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the validation process should be canceled. Set this property to <see langword="true"/> to cancel the validation process.
		/// </summary>
		public bool Cancel
		{
			get
			{
				return m_cancel;
			}
			set
			{
				m_cancel = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the validation process should be skipped. 
		/// Set this property to <see langword="true"/> to just skip this email and continue with the next one in the email list..
		/// </summary>
		public bool Skipped
		{
			get
			{
				return m_skipped;
			}
			set
			{
				m_skipped = value;
			}
		}

		/// <summary>
		/// Gets the email address about to be validated.
		/// </summary>
		public string EmailAddress
		{
			get
			{
				return m_emailAddress;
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
		/// <seealso cref="TotalEmails"/>
		/// <exception cref="InvalidOperationException">
		/// this property is not available if the event is raised as a result of the validation of  
		/// an email
		/// </exception>
		public int ProgressPercentage
		{
			get
			{
				// Only -1 is treated as "no list". A total of zero makes the division below throw
				// DivideByZeroException instead of this exception.
				if(m_totalEmails==-1)
					throw new InvalidOperationException("ProgressPercentage property is not available in this context.");

				// The multiplication is done before the division so integer math keeps the
				// precision, for example 7 of 40 gives 700/40 = 17. The product overflows int once
				// emailsProcessed passes about 21 million.
				return (m_emailsProcessed*100)/m_totalEmails;
			}
		}

		/// <summary>
		/// Gets the total number of emails in the list.
		/// </summary>
		/// <seealso cref="ProgressPercentage"/>
		/// <exception cref="InvalidOperationException">
		/// this property is not available if the event is raised as a result of the validation of  
		/// an email
		/// </exception>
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
		/// This property gets a value that indicates the progress of an emails list disposed of listing underneath this event. To get the percentage of emails 
		/// in the list that have been processed, use the <see cref="ProgressPercentage"/> property.
		/// </remarks>
		/// <seealso cref="ProgressPercentage"/>
		/// <exception cref="InvalidOperationException">
		/// this property is not available if the event is raised as a result of the validation of  
		/// an email
		/// </exception>
		public int EmailsProcessed
		{
			get
			{
				return m_emailsProcessed;
			}
		}

		/// <summary>
		/// Gets the index of the email address about to be validated.
		/// </summary>
		/// <seealso cref="EmailAddress"/>
		public int Index
		{
			get
			{
				return m_index;
			}
		}

		/// <summary>
		/// Gets the <see cref="IDataReader"/> instance associated with the validation operation.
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
		/// Gets the <see cref="DataRow"/> instance associated with the validation operation.
		/// </summary>
		/// <remarks>
		/// <para>Use this property to get the extra user parameters return in the email list.
		/// For example, you have an email list from a <see cref="DataSet"/> call Members which have following fields:
		/// <code>
		/// Member FirstName LastName Email
		/// </code>
		/// Then you can validate it:
		/// <code>
		/// ' Visual Basic Example
		/// EmailValidator.ValidateEmails(dataSet.Tables("Member"))
		/// 
		/// // C# Example
		/// EmailValidator.ValidateEmails(dataSet.Tables["Member"]);
		/// </code>
		/// </para>
		/// </remarks>
		/// <seealso cref="EmailValidator.ValidateEmails(DataSet)"/>
		/// <seealso cref="EmailValidator.ValidateEmails(DataSet,string,string)"/>
		/// <seealso cref="EmailValidator.ValidateEmails(DataTable)"/>
		/// <seealso cref="EmailValidator.ValidateEmails(DataTable,string)"/>
		public DataRow DataRow
		{
			get
			{
				return m_dataRow;
			}
		}
	}
}
