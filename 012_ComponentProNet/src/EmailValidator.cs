using System;
using System.Globalization;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.ComponentModel;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Drawing.Design;

using System.Data;
using ComponentPro.Net.Mail;
using ComponentPro.Collections.EmailValidator;
using ComponentPro.Licensing.EmailValidator;
namespace ComponentPro.Net
{
   /// <summary>
   /// Represents an email validator.
   /// <p>
   /// The EmailValidator is a non-visual class that is simple, but powerful and flexible for developers.
   /// It provides a convenience way to validate email addresses without actually sending an e-mail.
   /// The email validation process includes several validation levels. At the top level, 
   /// it performs a syntax check to see if the email address syntax is correct. At the second level, 
   /// it checks if the email address is blocked by the BlackList or matches the criteria defined in WhiteList.
   /// At the third level, it performs a DNS lookup to get the Mail Exchange records for the domain name and check if 
   /// the mail server exists. At the forth level, a SMTP connection is established to the mail server to check if the mail server 
   /// is alive. At the fifth level, by executing SMTP commands to check if the mailbox exists.
   /// By default, the EmailValidator performs full validation. It first checks the syntax correctness, 
   /// then checks if the email address is blocked by black list or not in white list, next performs DNS lookup, 
   /// at last uses SMTP communications to check if the mailbox is valid.
   /// <p>
   /// The EmailValidator class provides <see cref="ValidateCompleted"/> and <see cref="EmailValidated"/> events to allow user to handle 
   /// the result of each validated email address.
   /// This class also provides methods with asynchronous support to help achieving higher throughput in your application.
   /// Duplicative domain lookups are avoided by using DNS cache which comes 
   /// by default, the cache is hold by a static property of EmailValidator class, which means the cache will work 
   /// across EmailValidator instances and during an AppDomain lifetime. Be aware of using DNS cache since the case is highly 
   /// related to application runtime behavior. If your application runs for a long time and requires a immediately MX record 
   /// returned for recently changed DNS records, this will cause problem. You can use MailExchangeRecordCacheTimeout property 
   /// to set a timeout value(by minutes) that the DNS cache will be cleared and requery new road. 
   /// The DNS servers used for lookups can be specified using the <see cref="DnsServers"/> property.
   /// </p>
   /// </summary>
   /// <example>
   /// The following code example validates emails by using the EmailValidator.
   /// <code>
   /// <![CDATA[
   ///    ' Validate a single email address.
   ///    Sub ValidateAnEmail(ByVal addr As String)
   ///        Dim returnCode As ValidationLevel
   ///        returnCode = EmailValidator1.Validate(addr)
   ///        If returnCode = ValidationLevel.Success Then
   ///            ' passed all validation - email address exists
   ///            Console.WriteLine("Congratulations, email address (" + addr + ") has been validated!")
   ///        Else
   ///            Console.WriteLine("Failed to validate email address (" + addr + ")! Error code: " + returnCode.ToString())
   ///        End If
   ///    End Sub
   ///    ' Validate emails stored in a database via db connection.
   ///    Sub ValidateEmailsFromDB(ByVal conn As SqlConnection)
   ///        Dim cmd As New SqlCommand("select email from emails;", conn)
   ///        Dim reader As SqlDataReader = cmd.ExecuteReader
   ///        EmailValidator1.ValidateEmails(reader, "email")
   ///    End Sub
   ///    ' Validate emails stored in a datatable
   ///    Sub ValidateEmailsFromDataTable(ByVal table As DataTable)
   ///        EmailValidator1.ValidateEmails(table)
   ///    End Sub
   ///    ' Validate emails stored in a string
   ///    Sub ValidateEmailsFromString(ByVal str As String)
   ///        EmailValidator1.ValidateEmails(str)
   ///    End Sub
   ///    ' Validate emails stored in a string collections
   ///    Sub ValidateEmailsFromStrings(ByVal emails As Collections.Specialized.StringCollection)
   ///        EmailValidator1.ValidateEmails(emails)
   ///    End Sub
   ///    ' Validate emails in batch from a test file
   ///    Sub ValidateEmailsFromFile(ByVal fullPath As String)
   ///        EmailValidator1.ValidateTextFile(fullPath)
   ///    End Sub
   ///    ' Event handler of email validated
   ///    Private Sub EmailValidator1_EmailValidated(ByVal sender As System.Object, ByVal e As EmailValidatedEventArgs) Handles EmailValidator1.EmailValidated
   ///        Console.WriteLine("Email address (" + e.EmailAddress + ") has been validated! Return code: " + e.ValidationLevel.ToString())        
   ///    End Sub
   /// ]]>
   /// </code>
   /// </example>
   [ToolboxBitmap(typeof( EmailValidator ),"EmailValidator.bmp")]
   [ToolboxItem(true)]
   [  Description("EmailValidator provides a convenience way to validate email addresses without sending anything to the recipient.")]
   public class EmailValidator : Component, IAsyncComponent
   {
#region Fields and Constructors
		/// <summary>
		/// Shared by every EmailValidator in the AppDomain. Entries stay until the timeout check or
		/// ClearDnsCache removes them.
		/// </summary>
		static readonly DnsCache s_dnsCache = new DnsCache();
		static DateTime s_lastCacheClear = DateTime.Now;
		/// <summary>
		/// Set by Cancel and polled between steps and between items. Each new run, and each
		/// single-address validation, sets it back to false.
		/// </summary>
		internal  bool CancelRequested;
		/// <summary>
		/// The default characters trimmed from every address before validation: space, CR, LF and
		/// tab.
		/// </summary>
		private char[] _removeChars = {' ', '\r','\n','\t'};
        string _heloDomain = "microsoft.com";
        string _fromEmail = "someone@microsoft.com";
        int _proxyPort = 1080;

        private EmailValidatorLocalizationSettings _localizationSettings;
        private UltimateStringCollection _blackList;
        private UltimateStringCollection _whiteList;
        private TextWriter _logger;
        private UltimateStringCollection _dnsServers;
        private bool _useRandomDnsServer;
        private bool _deepMailboxCheck;
        private int _dnsTimeout;
        private string _emailSyntaxPattern;
        private int _smtpPort;
        private int _smtpTimeout;
        private StringBuilder _transcript;
        private bool _useMailExchangeRecordCache;
        private ValidationLevel _validationLevel;

        /// <summary>
        /// Create an instance of EmailValidator class.
        /// </summary>
        public EmailValidator()
        {
			// Initialize checks the license and sets every default, so all constructors must call
			// it before applying their own values.
			Initialize();
        }
        /// <summary>
        /// Create an instance of EmailValidator class.
        /// </summary>
        /// <param name="container">The container of this component.</param>
        public EmailValidator(IContainer container)
        {
           // Checked before Initialize so a null container fails fast, without a license check or
           // component registration.
           if (container == null) throw new ArgumentNullException("container");
			Initialize();
            container.Add(this);
        }
        /// <summary>
        /// Create an instance of EmailValidator class.
        /// </summary>
        /// <param name="proxyType">Proxy Type</param>
        /// <param name="proxyAuthenticationMethod">Proxy Authentication Method</param>
        /// <param name="proxyHost">Proxy Server Host</param>
        /// <param name="proxyPort">Proxy Port</param>
        /// <param name="proxyUserName">Proxy Authentication Username</param>
        /// <param name="proxyPassword">Proxy Authentication Password</param>
        /// <param name="domain">Proxy Authentication Domain</param>
        public EmailValidator(ProxyType proxyType, ProxyHttpConnectAuthMethod proxyAuthenticationMethod, string proxyHost, int proxyPort, string proxyUserName, string proxyPassword, string domain)
        {
			// Initialize runs first, so the proxy values given here are not overwritten by
			// defaults.
			Initialize();
			
			_proxyType = proxyType;
			_proxyAuthMethod = proxyAuthenticationMethod;
			_proxyHost = proxyHost;
			_proxyPort = proxyPort;
			_proxyUserName = proxyUserName;
			_proxyPassword = proxyPassword;
			_proxyDomain = domain;
        }

        /// <summary>
        /// Cancels an asynchronous validation asynchronously.
        /// <p>
        /// If this method is called when there is no asynchronous validation was job started, 
        /// it would not change anything.
        /// </p>
        /// </summary>
        public void Cancel()
        {
            // Only sets the flag. Work already inside a DNS query or SMTP exchange finishes that
            // call before the flag is seen.
            CancelRequested = true;
        }

		private void Initialize()
		{
			UltimateLicenseManager.CheckLicense();
		    DnsTimeout = 15000;
		    _dnsServers = null;
		    UseRandomDnsServer = true;
		    EmailSyntaxPattern = "^[\\w-\\.]{1,}\\@([\\da-zA-Z-]{1,}\\.){1,}[\\da-zA-Z-]{2,3}$";
		    SmtpPort = 25;
		    SmtpTimeout = 15000;
		    _transcript = new StringBuilder();
		    UseMailExchangeRecordCache = true;
		    // Stored as a TimeSpan. MailExchangeRecordCacheTimeout reads and writes it in whole
		    // minutes.
		    _cacheTimeout = TimeSpan.FromMinutes(30);
		    // Mailbox is the deepest level, so by default every step runs.
		    ValidationLevel = ValidationLevel.Mailbox;
		    _blackList = null;
		    EmailValidated = null;
		    _localizationSettings = new EmailValidatorLocalizationSettings();
		}

        /// <summary>
        /// Returns false for null or empty input without running the pattern. The Regex is built
        /// from the current EmailSyntaxPattern on every call, so a change to the property takes
        /// effect on the next address.
        /// </summary>
        private bool IsSyntaxValid(string emailAddress)
        {
            if (string.IsNullOrEmpty(emailAddress)) return false;

            bool blReturn;

            // A pattern that fails to parse or match surfaces as EmailValidatorException carrying
            // the pattern text, not as the raw regex exception.
            try
            {
                blReturn = new Regex(_emailSyntaxPattern).IsMatch(emailAddress);
            }
            catch (Exception)
            {
                throw new EmailValidatorException(EmailValidatorExceptionStatus.EmailSyntaxPatternIsInvalid, EmailSyntaxPattern);
            }

            return blReturn;
        }

        /// <summary>
        /// Writes one log line to three places in this order: the MessageLogging event, the
        /// in-memory transcript and the optional Logger. When raw is false the line is prefixed
        /// with a timestamp and ends with CRLF, for example "[14:05:09:37] text\r\n". When raw is
        /// true it is written exactly as given.
        /// </summary>
        private void Log(int threadId, string message, bool raw, AsyncOperation asyncOp)
        {
            string strMessage;

            if (!raw)
                strMessage = "[" + DateTime.Now.ToString("HH:mm:ss:ff") + "] " + message + "\r\n";
            else
                strMessage = message;

            // The event receives both the bare message and the formatted line, so handlers can
            // choose either one.
            EmailValidatorLogEventArgs e = new EmailValidatorLogEventArgs(asyncOp, threadId, message, strMessage);

            OnMessageLogging(e);
            // The transcript only grows. It is not cleared between addresses here, so
            // SmtpTranscript and TranscriptText hold every line logged since the last assignment
            // to SmtpTranscript.
            _transcript.Append(strMessage);

            if (_logger != null)
            {
                _logger.Write(strMessage);
            }
        }

        // Remove expired records in DnsCache accoring to specified timeout/cache life
        private void RemoveExpiredCacheRecords()
        {
            // When caching is off, the shared cache is left untouched rather than cleared.
            if (!UseMailExchangeRecordCache)
                return;
            // The cache and its clear time are static, so expiry is measured across all instances
            // and the whole cache is dropped at once, not per domain. With the default 30 minutes,
            // a check 31 minutes after the last clear empties it, and the next lookup for every
            // domain queries DNS again.
            if (DateTime.Now.Subtract(s_lastCacheClear).TotalMinutes >= _cacheTimeout.TotalMinutes)
            {
                s_dnsCache.Clear();
                s_lastCacheClear = DateTime.Now;
            }

        }

        /// <summary>
        /// Clear the cache data for each domain.
        /// </summary>
        public static void ClearDnsCache()
        {
            s_dnsCache.Clear();
        }
 
#endregion

#region Events


        /// <summary>
        /// Occurs after an email address is validated.
        /// <p>
        /// This event is used with validation methods that are invoked multiple times like ValidateEmails. 
        /// EmailValidatedEventArgs offers the validation result of the email address. 
        /// If the email address is validated successfully, its validation level equals to success, otherwise 
        /// the validation level indicates the first problematic level.
        /// </p>
        /// </summary>
        [Description("Occurs after an email is validated.")]
        public event EventHandler<EmailValidatedEventArgs> EmailValidated;
        /// <summary>
        /// Raises the <see cref="EmailValidated"/> event.
        /// </summary>
        /// <param name="e">A <see cref="EmailValidatedEventArgs"/> that contains the event data.</param>
        protected virtual void OnEmailValidated(EmailValidatedEventArgs e)
        {
            // Raised once per address, after all levels have run, including when an exception was
            // caught.
            Util.OnEventRaise(EmailValidated, this, e);
        }

        /// <summary>
        /// Occurs when an email address is being validated.
        /// <para>
        /// This event is used with validation methods that are invoked multiple times like ValidateEmails. 
        /// EmailValidatingEventArgs allows you to skip the email address or cancel the validation.
        /// </para>
        /// </summary>
        [Description("Occurs when an email is being validated.")]
        public event EventHandler<EmailValidatingEventArgs> EmailValidating;
        /// <summary>
        /// Raises the <see cref="EmailValidating"/> event.
        /// </summary>
        /// <param name="e">A <see cref="EmailValidatingEventArgs"/> that contains the event data.</param>
        protected virtual void OnEmailValidating(EmailValidatingEventArgs e)
        {
            // Handlers may set Cancel to stop the whole run or Skipped to pass over one address.
            // Both are checked before any validation work starts.
            Util.OnEventRaise(EmailValidating, this, e);
        }

        /// <summary>
        /// Occurs when transcript data are being logged.
        /// <p>
        /// You can obtain transcript data like the SMTP communication with EmailValidatorLogEventArgs. It's a good
        /// method to log the transcript to text file or database.
        /// </p>
        /// </summary>
        [Description("Occurs when a log message is being logged.")]
        public event EventHandler<EmailValidatorLogEventArgs> MessageLogging;
        /// <summary>
        /// Raises the <see cref="MessageLogging"/> event.
        /// </summary>
        /// <param name="e">A <see cref="EmailValidatorLogEventArgs"/> that contains the event data.</param>
        protected virtual void OnMessageLogging(EmailValidatorLogEventArgs e)
        {
            Util.OnEventRaise(MessageLogging, this, e);
        }

        /// <summary>
        /// Occurs during email validation.
        /// <p>
        /// EmailValidatorProgressEventArgs allows you to know ValidationLevel of current processed 
        /// email and will be raised after a validation level completed. 
        /// </p>
        /// </summary>
        [Description("Occurs during the validation process.")]
        public event EventHandler<EmailValidatorProgressEventArgs> Progress;

        /// <summary>
        /// Raises the <see cref="Progress"/> event.
        /// </summary>
        /// <param name="e">A <see cref="EmailValidatorProgressEventArgs"/> that contains the event data.</param>
        protected virtual void OnProgress(EmailValidatorProgressEventArgs e)
        {
            Util.OnEventRaise(Progress, this, e);
        }

        /// <summary>
        /// Occurs when a thread completed.
        /// <p>
        /// EmailValidatorThreadCompletedEventArgs offers validation thread information, error info and validation result of current thread.
        /// If you invoke MultiThreadsValidateEmails method or
        /// its overloads, more than one thread will be proceed during the validation process and
        /// this event will be raised when a thread completed.
        /// </p>
        /// </summary>
        [Description("Occurs after a thread using this EmailValidator instance has been completed.")]
        public event EventHandler<EmailValidatorThreadCompletedEventArgs> ThreadCompleted;

        /// <summary>
        /// Raise the <see cref="ThreadCompleted"/> event.
        /// </summary>
        /// <param name="e">A <see cref="EmailValidatorThreadCompletedEventArgs"/> that contains the event data.</param>
        protected virtual void OnThreadCompleted(EmailValidatorThreadCompletedEventArgs e)
        {
            // Raised on the worker thread while it holds the lock on the shared state, so handlers
            // run one at a time.
            if (ThreadCompleted != null)
                ThreadCompleted(this, e);
        }

        /// <summary>
        /// Occurs when all of the threads completed.
        /// <p>
        /// EmailValidatorThreadsCompletedEventArgs offers validation result of all thread and a thread completed information array.
        /// If you invoke MultiThreadsValidateEmails method or
        /// its overloads, more than one thread will be proceed during the validation process and
        /// this event will be raised when all of the threads completed.
        /// </p>
        /// </summary>
        [Description("Occurs after all threads have been completed.")]
        public event EventHandler<EmailValidatorThreadsCompletedEventArgs> ThreadsCompleted;

        /// <summary>
        /// Raise the <see cref="ThreadsCompleted"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EmailValidatorThreadsCompletedEventArgs"/> that contains the event data.</param>
        protected virtual void OnThreadsCompleted(EmailValidatorThreadsCompletedEventArgs e)
        {
            // Raised by whichever worker finishes last, still inside the lock and before the
            // completion event is set.
            if (ThreadsCompleted != null)
                ThreadsCompleted(this, e);
        }


#endregion

#region Multi-thread operations


        /// <summary>
        /// Hands out the next item from the shared source. It returns an item with a null address
        /// once the source is exhausted.
        /// </summary>
        private delegate EmailValidator.WorkItem FetchItemHandler(EmailValidator.WorkState state);
        private delegate void ThreadProcHandler(int threadId, EmailValidator.WorkState state);
        /// <summary>
        /// Worker loop run on each pool thread. Workers share one WorkState and pull items until
        /// the source runs out, a handler cancels or another worker records an error.
        /// </summary>
        private void ValidateThreadProc(int threadId, EmailValidator.WorkState state)
        {
            int intTotal = 0;
            int intValidCount = 0;
            WorkItem item;
            string strEmailAddress;
            ValidationLevel vlReturn;
            bool blReported = false;

            try
            {
                // Stopped is shared. One worker that is cancelled or fails makes the other workers
                // leave their loops after finishing their current item.
                while (!state.Stopped)
                {
                    // Throwing here sends control to the catch below, which records the abort as
                    // this run's Error and stops all workers.
                    if (CancelRequested) throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                    // get new record
                    item = state.Fetch(state);

                    // end of the list?
                    if (item.EmailAddress == null) break;

                    // filter out empty string
                    strEmailAddress = item.EmailAddress.Trim(_removeChars);
                    // Blank entries, such as those left by a trailing delimiter, still advance
                    // Position but count as neither processed nor valid.
                    if (strEmailAddress.Length == 0)
                    {
                        // Position is updated outside any lock.
                        state.Position++;
                        continue;
                    }

                    // process one record
                    vlReturn = ValidateCore(item.Total, ref state.Position, item.Index, strEmailAddress, item.DataReader, item.DataRow, threadId, null);
                    // Cancelled comes from an EmailValidating or EmailValidated handler. It stops
                    // all workers, not only this one.
                    if (vlReturn == ValidationLevel.Cancelled)
                    {
                        state.Stopped = true;
                    }
                    else if (vlReturn == ValidationLevel.Success)
                    {
                        Interlocked.Increment(ref state.ValidCount);
                        intValidCount++;
                    }

                    // Per-thread totals go to ThreadCompleted. The shared ProcessedCount and
                    // ValidCount go to ThreadsCompleted.
                    intTotal++;
                    Interlocked.Increment(ref state.ProcessedCount);
                    // move to next record
                    state.Position ++;
                }


                blReported = true;
                ReportThreadCompleted(threadId, state, intTotal, intValidCount);
            }
            catch (Exception e)
            {
                // report thread has been completed
                if (!(e is ThreadAbortException))
                {
                    state.Error = e;
                    state.Stopped = true;
                    if (!blReported) ReportThreadCompleted(threadId, state, intTotal, intValidCount);
                }
            }
        }

        private void ReportThreadCompleted(int threadId, EmailValidator.WorkState state, int intTotal, int intValidCount)
        {
                EmailValidatorThreadInfo tiThreadInfo;
                // The lock keeps the completion counter and ThreadInfos slots consistent, so
                // exactly one worker sees CompletedThreads reach ThreadCount.
                lock (state)
                {

                    // report thread has been completed
                    tiThreadInfo = new EmailValidatorThreadInfo(threadId, state.Error, state.Stopped);
                    // CompletedThreads doubles as the next free slot, so ThreadInfos is filled in
                    // completion order, not by thread id.
                    state.ThreadInfos[state.CompletedThreads++] = tiThreadInfo;
                    OnThreadCompleted(new EmailValidatorThreadCompletedEventArgs(threadId, state.Error, state.Stopped, intTotal, intValidCount));

                    // report all of the threads have been completed
                    if (state.CompletedThreads == state.ThreadCount)
                    {
                        OnThreadsCompleted(new EmailValidatorThreadsCompletedEventArgs(state.ThreadInfos, state.ProcessedCount, state.ValidCount));
                        // Releases a synchronous caller that is blocked in WaitForCompletion.
                        state.CompletedEvent.Set();
                    }
                }
        }
		/// <summary>
		/// Completes the BeginInvoke call for each worker. The handler travels as AsyncState so
		/// EndInvoke is called on the same delegate that started it.
		/// </summary>
		private static void EndThreadProc(IAsyncResult result)
		{
			ThreadProcHandler handler = (ThreadProcHandler)result.AsyncState;
			handler.EndInvoke(result);
		}

        /// <summary>
        /// Resets cancellation, then starts the given number of workers on a shared WorkState. With
        /// asynchronous set, it returns at once and completion is reported only through
        /// ThreadsCompleted. Otherwise it blocks until the last worker signals.
        /// </summary>
        private void StartThreads(int threads, EmailValidator.FetchItemHandler fetch, object list, object column, bool asynchronous)
		{
            CancelRequested = false;
			// The checks come after the cancellation reset, so invalid arguments still clear a
			// pending Cancel.
			if (list == null) throw new ArgumentNullException("list");
			if (threads <= 0) throw new ArgumentOutOfRangeException("threads");

			int i;
			WorkState state = new EmailValidator.WorkState(fetch, list, column, threads);
			for(i=0;i<threads;i++)
			{
				ThreadProcHandler handler = new ThreadProcHandler(ValidateThreadProc);
				// Delegate BeginInvoke runs each worker on a thread-pool thread. Thread i receives
				// id i, from 0 to threads - 1.
				handler.BeginInvoke(i,state, new AsyncCallback(EndThreadProc), handler);
			}

            if (!asynchronous)
            {
                state.WaitForCompletion();
                // The event is closed only on the synchronous path, after the wait has returned.
                state.CloseEvent();
            }
		}

        /// <summary>
        /// Under the lock, it reads the next index and claims it. Once the end is reached,
        /// NextIndex stops moving, so every later call also returns a null address. For a 3-item
        /// list, the calls return indexes 0, 1 and 2, then null.
        /// </summary>
        private static WorkItem FetchListItem(WorkState state)
        {
            IList list = (IList)state.Source;
            int intIndex;
            string strEmailAddress;
            WorkItem item;

            lock (state)
            {
                intIndex = state.NextIndex;
                // A non-string element fails the cast here, inside the worker, and is recorded as
                // that run's error.
                strEmailAddress = intIndex >= list.Count ? null : (string)list[state.NextIndex++];

                item = new WorkItem(list.Count, intIndex, strEmailAddress);
            }

            return item;
        }
        /// <summary>
        /// Validates email addresses with multi-threads mode.
        /// <p>
        /// In music industry, array is a set of sounds played separately but together, or in order. In object-oriented program, array is very useful tools to organize similar objects' reference(music sound). 
        /// If you want to validate three emails, you will find there are three similar process, initiate EmailValidator, validate email. 
        /// It looks like an enterprise production sign and warp goods. It's a boring job for repeat. 
        /// ComponentPro EmailValidator gives user more interface to customize thread management and deal with it easily.
        /// You can defined your customized threads, invoke the method and handle the Events say EmailValidated, ThreadCompleted and ThreadsCompleted events to control the validation process.
        /// If you validate big amounts records, you may get into trouble for thread management, but invoking this method can resolve such trouble easily.
        /// When all the items of the IList is validated, the ThreadsCompleted event will be raised.
        /// </p>
        /// </summary>
        /// <param name="emailAddresses">MultiThreadsValidateEmails method will validate the email addresses one by one.</param>
        /// <param name="delimiters">The delimiters used to delimit email set.</param>
        /// <param name="threads">To be validated thread count</param>
        /// <param name="asynchronous">Display whether the process is asynchronous</param>
        /// <example>
        /// The following code example validates emails with multi-threads.
        /// <code>
        /// <![CDATA[
        ///Private EmailValidator1 As New EmailValidator()
        ///Private textBox1 As String
        ///Private textBox2 As String
        ///'The Event handler EmailValidator_EmailValidatedHandler will handle the instance event EmailValidated, it will be used in the following code.
        ///Private Sub EmailValidator_EmailValidatedHandler(sender As Object, e As EmailValidatedEventArgs)
        ///Console.WriteLine(e.EmailAddress + " Output result:" + (e.ValidationLevel = ValidationLevel.Success).ToString())
        ///End Sub
        ///
        ///
        ///
        ///'The Event handler EmailValidator_ThreadCompletedHandler will handle the instance event ThreadCompleted, it will be used in the following code.
        ///Private Sub EmailValidator_ThreadCompletedHandler(sender As Object, e As EmailValidatorThreadCompletedEventArgs)
        ///Console.WriteLine(e.EmailValidator + "thread completed. Emails validated :" + e.Total.ToString())
        ///End Sub
        ///
        ///
        ///'The Event handler EmailValidator_ThreadsCompletedHandler will handle the instance event ThreadsCompleted, it will be used in the following code.
        ///Private Sub EmailValidator_ThreadsCompletedHandler(sender As Object, e As EmailValidatorThreadsCompletedEventArgs)
        ///Dim r As String = "All: " + e.Total.ToString() + ", Valid: " + e.ValidCount.ToString()
        ///Dim i As Integer
        ///For i = 0 To e.ThreadsResults.Length - 1
        ///Dim tr As EmailValidatorThreadInfo = e.ThreadsResults(i)
        ///r = String.Concat(r, ((("Thread " + tr.Id.ToString()) & ": Error: ") + tr.ExceptionError), ((("<" + tr.ExceptionError.Message) & ">, Canceled: ") + tr.Cancelled.ToString()) & "; ")
        ///Next
        ///Console.WriteLine(r)
        ///End Sub
        ///
        ///'The Event handler EmailValidator_ProgressHandler will handle the instance event Progress, it will be used in the following code.
        ///Private Sub EmailValidator_ProgressHandler(sender As Object, e As EmailValidatorProgressEventArgs)
        ///'You can received the information you need from e here.
        ///'e.Index ... 	e.Id....e.Percent	'Validated amount = e.Percent * number of threads
        ///Console.WriteLine("Thread No.: " + e.Id.ToString() + " Attempted email addresses: " + e.Total.ToString() + ". Validated emails: " + e.Index.ToString())
        ///End Sub
        ///
        ///Private Sub EmailValidator_MultiThreadsValidateEmailSet(ByVal emails As String)
        ///EmailValidator1.ValidationLevel = ValidationLevel.MailExchangeRecords
        ///'For deal with thread by item (it's a very good way incase you are not sure which item's validation is time-consuming 
        ///'and e.Id...not helps to trace which item is time-consuming)
        ///SetHandler(EmailValidator1)
        ///
        ///AddHandler EmailValidator1.Progress, AddressOf EmailValidator_ProgressHandler
        ///EmailValidator1.MultiThreadsValidateEmails(emails, 4, True)
        ///End Sub
        ///Sub SetHandler(hostEmailValidator As EmailValidator)
        ///AddHandler hostEmailValidator.EmailValidated, AddressOf EmailValidator_EmailValidatedHandler
        ///AddHandler hostEmailValidator.ThreadCompleted, AddressOf EmailValidator_ThreadCompletedHandler
        ///AddHandler hostEmailValidator.ThreadsCompleted, AddressOf EmailValidator_ThreadsCompletedHandler
        ///End Sub
        ///
        ///Private Sub button_Click(sender As Object, e As EventArgs)
        ///EmailValidator_MultiThreadsValidateEmailSet("info@first.example,sales@second.example,support@third.example,")
        ///End Sub
        /// ]]>
        /// </code>
        /// </example>
		public void MultiThreadsValidateEmails(string emailAddresses, char[] delimiters, int threads, bool asynchronous)
		{
			if (emailAddresses == null) throw new ArgumentNullException("emailAddresses");
			string[] emails = emailAddresses.Split(delimiters);
			MultiThreadsValidateEmails((IList)emails, threads, asynchronous);
		}

        /// <summary>
        /// Validates email addresses with multi-threads mode.
        /// <p>
        /// In music industry, array is a set of sounds played separately but together, or in order. In object-oriented program, array is very useful tools to organize similar objects' reference(music sound). 
        /// If you want to validate three emails, you will find there are three similar process, initiate EmailValidator, validate email. 
        /// It looks like an enterprise production sign and warp goods. It's a boring job for repeat. 
        /// ComponentPro EmailValidator gives user more interface to customize thread management and deal with it easily.
        /// You can defined your customized threads, invoke the method and handle the Events say EmailValidated, ThreadCompleted and ThreadsCompleted events to control the validation process.
        /// If you validate big amounts records, you may get into trouble for thread management, but invoking this method can resolve such trouble easily.
        /// When all the items of the IList is validated, the ThreadsCompleted event will be raised.
        /// </p>
        /// </summary>
        /// <param name="emails">Array of email list string</param>
        /// <param name="threads">To be validated thread count</param>
        /// <param name="asynchronous">Display whether the process is asynchronous</param>
		public void MultiThreadsValidateEmails(string emails, int threads, bool asynchronous)
		{
			// The default delimiters are comma, semicolon, CR and LF.
			MultiThreadsValidateEmails(emails, new char[]{',',';','\r','\n'},threads, asynchronous);
		}
        /// <summary>
        /// Validates an IList of email addresses with multi-threads mode.
        /// <p>
        /// In music industry, array is a set of sounds played separately but together, or in order. In object-oriented program, array is very useful tools to organize similar objects' reference(music sound). 
        /// If you want to validate three emails, you will find there are three similar process, initiate EmailValidator, validate email. 
        /// It looks like an enterprise production sign and warp goods. It's a boring job for repeat. 
        /// ComponentPro EmailValidator gives user more interface to customize thread management and deal with it easily.
        /// You can defined your customized threads, invoke the method and handle the Events say EmailValidated, ThreadCompleted and ThreadsCompleted events to control the validation process.
        /// If you validate big amounts records, you may get into trouble for thread management, but invoking this method can resolve such trouble easily.
        /// When all the items of the IList is validated, the ThreadsCompleted event will be raised.
        /// </p>
        /// </summary>
        /// <param name="list">MultiThreadsValidateEmails method will validate the email addresses one by one.</param>
        /// <param name="threads">To be validated thread count</param>
        /// <param name="asynchronous">Display whether the process is asynchronous</param>
		public void MultiThreadsValidateEmails(IList list, int threads, bool asynchronous)
		{
			StartThreads(threads, new FetchItemHandler(FetchListItem), list, null, asynchronous);
		}

       /// <summary>
       /// Like FetchListItem but over table rows. Column holds the boxed column index chosen by the
       /// caller, and the row travels with the item for event handlers.
       /// </summary>
       private static EmailValidator.WorkItem FetchTableRow(EmailValidator.WorkState state)
        {
            DataRowCollection rows = ((DataTable)state.Source).Rows;
            int intIndex;
            DataRow dr;
            WorkItem item;

            lock(state)
            {
                intIndex = state.NextIndex;
                dr = intIndex >= rows.Count ? null : rows[state.NextIndex++];

                // DBNull converts to an empty string, which the worker then skips as blank.
                item = new WorkItem(rows.Count, intIndex, dr == null ? null : dr[(int)state.Column].ToString(), dr);
            }

            return item;
        }

        /// <summary>
        /// Validates email addresses with multi-threads mode.
        /// <p>
        /// In music industry, array is a set of sounds played separately but together, or in order. In object-oriented program, array is very useful tools to organize similar objects' reference(music sound). 
        /// If you want to validate three emails, you will find there are three similar process, initiate EmailValidator, validate email. 
        /// It looks like an enterprise production sign and warp goods. It's a boring job for repeat. 
        /// ComponentPro EmailValidator gives user more interface to customize thread management and deal with it easily.
        /// You can defined your customized threads, invoke the method and handle the Events say EmailValidated, ThreadCompleted and ThreadsCompleted events to control the validation process.
        /// If you validate big amounts records, you may get into trouble for thread management, but invoking this method can resolve such trouble easily.
        /// When all the items of the IList is validated, the ThreadsCompleted event will be raised.
        /// If the email addresses presented in a database table, you should use this method to reduce your code.
        /// </p>
        /// </summary>
        /// <param name="validateDataTable">Email addresses presented in a database table</param>
        /// <param name="threads">To be validated thread count</param>
        /// <param name="asynchronous">Display whether the process is asynchronous</param>
        /// <param name="emailColumnName">Email column's name</param>
		public void MultiThreadsValidateEmails(DataTable validateDataTable, string emailColumnName, int threads, bool asynchronous)
		{
			if (validateDataTable == null) throw new ArgumentNullException("validateDataTable");

			int intColumnIndex;
			// A named column must exist. Without a name, the first column is used, and a table
			// with no columns is rejected before any thread starts.
			if (!string.IsNullOrEmpty(emailColumnName))
			{
				intColumnIndex = validateDataTable.Columns.IndexOf(emailColumnName); 
				if (intColumnIndex == -1) throw new EmailValidatorException(EmailValidatorExceptionStatus.DataTableNoSuchColumn, emailColumnName);
			}
			else
			{
				intColumnIndex = validateDataTable.Columns.Count > 0 ? 0 : -1; 
				if (intColumnIndex == -1) throw new EmailValidatorException(EmailValidatorExceptionStatus.DataTableNoDataColumn);
			}


			StartThreads(threads, new FetchItemHandler(FetchTableRow), validateDataTable, intColumnIndex, asynchronous);
		}
        /// <summary>
        /// Validates email addresses with multi-threads mode. The overload uses default column name.
        /// <p>
        /// In music industry, array is a set of sounds played separately but together, or in order. In object-oriented program, array is very useful tools to organize similar objects' reference(music sound). 
        /// If you want to validate three emails, you will find there are three similar process, initiate EmailValidator, validate email. 
        /// It looks like an enterprise production sign and warp goods. It's a boring job for repeat. 
        /// ComponentPro EmailValidator gives user more interface to customize thread management and deal with it easily.
        /// You can defined your customized threads, invoke the method and handle the Events say EmailValidated, ThreadCompleted and ThreadsCompleted events to control the validation process.
        /// If you validate big amounts records, you may get into trouble for thread management, but invoking this method can resolve such trouble easily.
        /// When all the items of the IList is validated, the ThreadsCompleted event will be raised.
        /// If the email addresses presented in a database table, you should use this method to reduce your code.
        /// </p>
        /// </summary>
        /// <param name="validateDataTable">Email addresses presented in a database table</param>
        /// <param name="threads">To be validated thread count</param>
        /// <param name="asynchronous">Display whether the process is asynchronous</param>
		public void MultiThreadsValidateEmails(DataTable validateDataTable, int threads, bool asynchronous)
		{
			MultiThreadsValidateEmails(validateDataTable, null, threads, asynchronous);
		}
        
        /// <summary>
        /// Validates email addresses with multi-threads mode.
        /// <p>
        /// In music industry, array is a set of sounds played separately but together, or in order. In object-oriented program, array is very useful tools to organize similar objects' reference(music sound). 
        /// If you want to validate three emails, you will find there are three similar process, initiate EmailValidator, validate email. 
        /// It looks like an enterprise production sign and warp goods. It's a boring job for repeat. 
        /// ComponentPro EmailValidator gives user more interface to customize thread management and deal with it easily.
        /// You can defined your customized threads, invoke the method and handle the Events say EmailValidated, ThreadCompleted and ThreadsCompleted events to control the validation process.
        /// If you validate big amounts records, you may get into trouble for thread management, but invoking this method can resolve such trouble easily.
        /// When all the items of the IList is validated, the ThreadsCompleted event will be raised.
        /// If the email addresses presented in a database dataset, you should use this method to reduce your code.
        /// </p>
        /// </summary>
        /// <param name="validateDataSet">Email addresses presented in a database dataset</param>
        /// <param name="threads">To be validated thread count</param>
        /// <param name="asynchronous">Display whether the process is asynchronous</param>
        /// <param name="emailListTableName">Table Name of the database dataset</param>
        /// <param name="emailColumnName">Column Name of the database dataset</param>
		public void MultiThreadsValidateEmails(DataSet validateDataSet, string emailListTableName, string emailColumnName, int threads, bool asynchronous)
		{
			if (validateDataSet == null) throw new ArgumentNullException("validateDataSet");

			DataTable ds;
			if (!string.IsNullOrEmpty(emailListTableName)) 
			{
				// A named table must exist. Without a name, the first table is used.
				ds = validateDataSet.Tables[emailListTableName];
				if (ds == null) throw new EmailValidatorException(EmailValidatorExceptionStatus.DataSetNoSuchTable, emailListTableName);
			}
			else
			{
				ds = validateDataSet.Tables.Count > 0 ? validateDataSet.Tables[0] : null;
				if (ds == null) throw new EmailValidatorException(EmailValidatorExceptionStatus.DataSetNoDataTable);
			}
			MultiThreadsValidateEmails(ds, emailColumnName, threads, asynchronous);
		}
        /// <summary>
        /// Validates email addresses with multi-threads mode. The overload uses default table and column names.
        /// <p>
        /// In music industry, array is a set of sounds played separately but together, or in order. In object-oriented program, array is very useful tools to organize similar objects' reference(music sound). 
        /// If you want to validate three emails, you will find there are three similar process, initiate EmailValidator, validate email. 
        /// It looks like an enterprise production sign and warp goods. It's a boring job for repeat. 
        /// ComponentPro EmailValidator gives user more interface to customize thread management and deal with it easily.
        /// You can defined your customized threads, invoke the method and handle the Events say EmailValidated, ThreadCompleted and ThreadsCompleted events to control the validation process.
        /// If you validate big amounts records, you may get into trouble for thread management, but invoking this method can resolve such trouble easily.
        /// When all the items of the IList is validated, the ThreadsCompleted event will be raised.
        /// If the email addresses presented in a database dataset, you should use this method to reduce your code.
        /// </p>
        /// </summary>
        /// <param name="validateDataSet">Email addresses presented in a database dataset</param>
        /// <param name="threads">To be validated thread count</param>
        /// <param name="asynchronous">Display whether the process is asynchronous</param>
		public void MultiThreadsValidateEmails(DataSet validateDataSet, int threads, bool asynchronous)
		{
			MultiThreadsValidateEmails(validateDataSet, null, null, threads, asynchronous);
		}



        /// <summary>
        /// Read email list string from target file and then validates emails in multi-threads mode.
        /// Custom delimiter is allowed.
        /// <p>
        /// If your email list is stored into a text or csv file and you don't want to rewrite the file path as a string while invoking the Sub, you can 
        /// use the following method: MultiThreadsValidateTextFile. It will read the file and then validate the email list. As you may notice, you can use your
        /// customized delimiters to separate email elements.
        /// In music industry, array is a set of sounds played separately but together, or in order. In object-oriented program, array is very useful tools to organize similar objects' reference(music sound). 
        /// If you want to validate three emails, you will find there are three similar process, initiate EmailValidator, validate email. 
        /// It looks like an enterprise production sign and warp goods. It's a boring job for repeat. 
        /// ComponentPro EmailValidator gives user more interface to customize thread management and deal with it easily.
        /// You can defined your customized threads, invoke the method and handle the Events say EmailValidated, ThreadCompleted and ThreadsCompleted events to control the validation process.
        /// If you validate big amounts records, you may get into trouble for thread management, but invoking this method can resolve such trouble easily.
        /// When all the items of the IList is validated, the ThreadsCompleted event will be raised.
        /// </p>
        /// </summary>
        /// <param name="filePath">The path of the email list file, such as "c:\data\mail.txt".</param>
        /// <param name="threads">Validated thread count</param>
        /// <param name="asynchronous">Determination whether it's asynchronous</param>
        /// <param name="delimiters">email separators char array, such as {',','\n'}.</param>
		public void MultiThreadsValidateTextFile(string filePath, char[] delimiters, int threads, bool asynchronous)
		{
			// The whole file is read into memory and split before any thread starts.
			StreamReader reader = File.OpenText(filePath);
			string content = reader.ReadToEnd();
			reader.Close();

			if (content != null)
				MultiThreadsValidateEmails(content, delimiters, threads, asynchronous);
		}
        /// <summary>
        ///  Read email list string from target file and then validates emails in multi-threads mode. The overload uses default delimiters.
        /// <p>
        /// If your email list is stored into a text or csv file and you don't want to rewrite the file path as a string while invoking the Sub, you can 
        /// use the following method: MultiThreadsValidateTextFile. It will read the file and then validate the email list. As you may notice, you can use your
        /// customized delimiters to separate email elements.
        /// In music industry, array is a set of sounds played separately but together, or in order. In object-oriented program, array is very useful tools to organize similar objects' reference(music sound). 
        /// If you want to validate three emails, you will find there are three similar process, initiate EmailValidator, validate email. 
        /// It looks like an enterprise production sign and warp goods. It's a boring job for repeat. 
        /// ComponentPro EmailValidator gives user more interface to customize thread management and deal with it easily.
        /// You can defined your customized threads, invoke the method and handle the Events say EmailValidated, ThreadCompleted and ThreadsCompleted events to control the validation process.
        /// If you validate big amounts records, you may get into trouble for thread management, but invoking this method can resolve such trouble easily.
        /// When all the items of the IList is validated, the ThreadsCompleted event will be raised.
        /// </p>
        /// </summary>
        /// <param name="filePath">The path of the email list file, such as "c:\data\mail.txt".</param>
        /// <param name="threads">Validated thread count</param>
        /// <param name="asynchronous">Determination whether it's asynchronous</param>
		public void MultiThreadsValidateTextFile(string filePath, int threads, bool asynchronous)
		{
			// This file overload's defaults are comma, semicolon and LF only, unlike the other
			// default lists, so a stray CR stays on each entry until trimming removes it.
			MultiThreadsValidateTextFile(filePath, new char[]{',',';','\n'}, threads, asynchronous);
		}

#endregion

#region Properties

       /// <summary>
        /// The strings used to notify user of the validation result. 
        /// This class allows you to customize notification messages for localization.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Localization")]
        [  Description("Specifies the LocalizationSettings that is used to generate messages.")]
        public EmailValidatorLocalizationSettings LocalizationSettings
        {
            // Lazily created, so the property never returns null even if the field was cleared.
            get { if (_localizationSettings == null) _localizationSettings = new EmailValidatorLocalizationSettings(); return _localizationSettings; }
        }

        /// <summary>
        /// The BlackList is a collection of strings, which can be exact email addresses or email templates including wildcard symbols (* and ?).
        /// <p>
        /// It helps user to easily add known bad addresses to the  the black list. Those email addresses matching the bad addresses are regarded as bad email addresses
        /// unless they also match the WhiteList.
        /// </p>
        /// </summary>
        [Category("Behavior")]
        [  Description("Specifies the collection of strings that represents know bad email-addresses.")]
        [  Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design", typeof(UITypeEditor))]
        public UltimateStringCollection BlackList
        {
            // Lazily created. An empty black list matches nothing, so no address is rejected by
            // the lists.
            get { if (_blackList == null) _blackList = new UltimateStringCollection(); return  _blackList; }
        }
        /// <summary>
        /// The WhiteList is a collection of strings, which can be exact email addresses or email templates including wildcard symbols (* and ?).
        /// <p>
        /// It helps user to easily add known accepted addresses to the  the white list. An email address matching the BlackList is only accepted if it also matches the WhiteList.
        /// </p>
        /// </summary>
        [  Description("Specifies the collection of strings that represents know/accepted email-addresses.")]
        [  Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design", typeof(UITypeEditor))]
        [Category("Behavior")]
        public UltimateStringCollection WhiteList
        {
            // Lazily created. The white list is consulted only for addresses that matched the
            // black list.
            get { if (_whiteList == null) _whiteList = new UltimateStringCollection(); return _whiteList; }
        }
        
        /// <summary>
        /// The value specifies the TextWriter used to log the email validation.
        /// <p>
        /// User can specify a logger during email validation and the EmailValidator will write validation log to the writer. It's a very useful tools for application debugging.
        /// </p>
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TextWriter Logger
        {
            get { return _logger; }
            set { _logger = value; }
        }
        /// <summary>
        /// Specified the collection of DNS servers which will be used to perform MX record lookup.
        /// <p>
        /// By default, the collection is filled with the name servers of the system.
        /// </p>
        /// </summary>
        [Category("Dns")]
        [  Description("Specified the collection of DNS servers that will be used to perform MX record lookup.")]
        [  Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design", typeof(UITypeEditor))]
        public UltimateStringCollection DnsServers
        {
            // Filled once from the system name servers on first access. If that lookup throws, the
            // collection stays empty and is not filled again, because it is no longer null.
            get 
            {
                if (_dnsServers == null) 
                {
                    _dnsServers = new UltimateStringCollection();
                    try { foreach (string svr in DnsResolver.GetNameServers()) _dnsServers.Add(svr); } catch {}
                }
                return _dnsServers; 
            }
        }


        /// <summary>
        /// Specifies the value indicates that whether the EmailValidator will use a random DNS server from the DnsServers collection.
        /// </summary>
        [Category("Dns")]
        [  Description("Specifies the value indicates that whether the EmailValidator will use a random DNS server from the DnsServers collection.")]
        [  DefaultValue(true)]
        public bool UseRandomDnsServer
        {
            get { return _useRandomDnsServer; }
            set { _useRandomDnsServer = value; }
        }
        /// <summary>
        /// Specifies the value indicates that whether the Validator will deeply check mailboxes with DATA SMTP command.
        /// <p>
        /// Obviously, doing this thorough checking is slower and makes more network activity but can revert the surprising structures like greylist, 
        /// overquota mailbox and so on, which you cannot know directly during SMTP session by using TO commands.
        /// </p>
        /// </summary>
        [DefaultValue(false)]
        [  Description("Specifies the value indicates that whether the Validator will deeply check mailboxes with DATA SMTP command.")]
        [Category("Behavior")]
        public bool DeepMailboxCheck
        {
            get {return _deepMailboxCheck;}
            set {_deepMailboxCheck = value;}
        }

        /// <summary>
        /// Specifies the characters that are trimmed from each email address before it is validated.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public char[] RemoveChars
        {
            get 
            {
                return this._removeChars;
            }
            set
            {
                this._removeChars = value;
            }
        }
        /// <summary>
        /// Specifies the amount of time a Dns query will wait to receive a response. Units are milliseconds
        /// </summary>
        [Description("Specifies the amount of time a Dns query will wait to receive a response. Units are milliseconds, the default value is 15000.")]
        [DefaultValue(15000)]
        [Category("Dns")]
        public int DnsTimeout
        {
            get { return _dnsTimeout; }
            set { _dnsTimeout = value; }
        }
        /// <summary>
        /// Specifies the regular expression pattern used to validate email syntax.
        /// </summary>
        [Description("Specifies the regular expression pattern used to validate email syntax.")]
        [DefaultValue("^[\\w-\\.]{1,}\\@([\\da-zA-Z-]{1,}\\.){1,}[\\da-zA-Z-]{2,3}$")]
        [Category("Behavior")]
        public string EmailSyntaxPattern
        {
            get { return _emailSyntaxPattern; }
            set { _emailSyntaxPattern = value; }
        }

        /// <summary>
        /// Kept as a TimeSpan and exposed in whole minutes.
        /// </summary>
        private TimeSpan _cacheTimeout;
        /// <summary>
        /// Specifies the internal MX Records for the domains Cache timeout
        /// </summary>
        [Category("Dns")]
        [  Description("Specifies the internal MX Records for the domains Cache timeout. By default, the timeout is a timespan of 30 minutes.")]
        [  DefaultValue(30)]
        public int MailExchangeRecordCacheTimeout
        {
            // The cast truncates partial minutes, for example 90 seconds reads back as 1.
            get { return (int)_cacheTimeout.TotalMinutes; }
            set { _cacheTimeout = TimeSpan.FromMinutes(value); }
        }
        /// <summary>
        /// Specifies the originating domain passed to the SMTP server as the HELO parameter.
        /// </summary>
        [  Description("Specifies the originating domain passed to the SMTP server as the HELO parameter.")]
        [  DefaultValue("microsoft.com")]
        [Category("Smtp")]
        public string SmtpHeloDomain
        {
            get {return _heloDomain;}
            set {_heloDomain = value;}
        }
        /// <summary>
        /// Specifies the from email address to use when attempting a send.
        /// </summary>
        [  Category("Smtp")]
        [  DefaultValue("someone@microsoft.com")]
        [  Description("Specifies the from email address to use when attempting a send.")]
        public string SmtpFromEmail
        {
            get {return _fromEmail;}
            set {_fromEmail = value;}
        }
        /// <summary>
        /// Specifies the mail port to use when attempting a send.
        /// 
        /// Default is 25.
        /// </summary>
        [  DefaultValue(25)]
        [  Description("Specifies the mail port to use when attempting a send. Default value is 25.")]
        [Category("Smtp")]
        public int SmtpPort
        {
            get { return _smtpPort; }
            set { _smtpPort = value; }
        }
        /// <summary>
        /// Specifies the SMTP server timeout value in time span milliseconds. Default value is 15000 milliseconds (15 secs).
        /// </summary>
        [  Category("Smtp")]
        [  Description("Specifies the SMTP server timeout value in milliseconds. Default value is 15000 milliseconds (15 secs).")]
        [  DefaultValue(15000)]
        public int SmtpTimeout
        {
            get { return _smtpTimeout; }
            set { _smtpTimeout = value; }
        }
        /// <summary>
        /// Specifies the text of the most recent SMTP communications transcript.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SmtpTranscript
        {
            get { return _transcript.ToString(); }
            // Assigning replaces the transcript buffer. This is the only way shown to reset the
            // accumulated text.
            set { _transcript = new StringBuilder(value); }
        }
        /// <summary>
        /// Indicates whether MX records should be cached for future reference.
        /// </summary>
        [  Description("Indicates whether to use dns caching.")]
        [Category("Dns")]
        [  DefaultValue(true)]
        public bool UseMailExchangeRecordCache
        {
            get { return _useMailExchangeRecordCache; }
            set { _useMailExchangeRecordCache = value; }
        }
        /// <summary>
        /// Specifies the level at which to perform validation.
        /// </summary>
        [Category("Behavior")]
        [Description("Specifies the level at which to perform validation.")]
        [DefaultValue(ValidationLevel.Mailbox)]
        public ValidationLevel ValidationLevel
        {
            get { return _validationLevel; }
            set { _validationLevel = value; }
        }


        private ProxyType _proxyType;
        /// <summary>
        /// Specifies the proxy type.
        /// </summary>
        [  Category("Proxy")]
        [  DefaultValue(ProxyType.None)]
        [  Description("Specifies the proxy type.")]
        public ProxyType ProxyType
        {
            get { return _proxyType; }
            set { _proxyType = value; }
        }
        private ProxyHttpConnectAuthMethod _proxyAuthMethod;
        /// <summary>
        /// Specifies the authentication method.
        /// </summary>
        [  DefaultValue(ProxyHttpConnectAuthMethod.Basic)]
        [  Description("Specifies the authentication method.")]
        [  Category("Proxy")]
        public ProxyHttpConnectAuthMethod ProxyHttpConnectAuthMethodMethod
        {
            get { return _proxyAuthMethod; }
            set { _proxyAuthMethod = value; }
        }

        private string _proxyHost;
        /// <summary>
        /// Specifies the hostname of the proxy server.
        /// </summary>
        [  Description("Specifies the hostname of the proxy server.")]
        [  DefaultValue("")]
        [  Category("Proxy")]
        public string ProxyHost
        {
            get { return _proxyHost; }
            set { _proxyHost = value; }
        }
        /// <summary>
        /// Specifies the port of the proxy server.
        /// </summary>
        [  DefaultValue(1080)]
        [  Description("Specifies the port of the proxy server.")]
        [  Category("Proxy")]
        public int ProxyPort
        {
            get { return _proxyPort; }
            set { _proxyPort = value; }
        }
        private string _proxyUserName;
        /// <summary>
        /// Specifies the user name to submit to the proxy server for authentication.
        /// </summary>
        [  Category("Proxy")]
        [  DefaultValue("")]
        [  Description("Specifies the user name to submit to the proxy server for authentication.")]
        public string ProxyUserName
        {
            get { return _proxyUserName; }
            set { _proxyUserName = value; }
        }
        private string _proxyPassword;
        /// <summary>
        /// Specifies the password to submit to the proxy server for authentication.
        /// </summary>
        [  DefaultValue("")]
        [  Category("Proxy")]
        [  Description("Specifies the password to submit to the proxy server for authentication.")]
        public string ProxyPassword
        {
            get { return _proxyPassword; }
            set { _proxyPassword = value; }
        }
        private string _proxyDomain;
        /// <summary>
        /// Specifies the domain to submit to the proxy server for authentication.
        /// </summary>
        [  DefaultValue(null)]
        [  Category("Proxy")]
        [  Description("Specifies the domain to submit to the proxy server for authentication.")]
        public string ProxyDomain
        {
            get { return _proxyDomain; }
            set { _proxyDomain = value; }
        }
#endregion

#region Private Methods

        /// <summary>
        /// Runs the levels in order (syntax, lists, MX records, SMTP connection, mailbox) and stops
        /// at the first failure or at the configured ValidationLevel. It returns the level reached,
        /// Success when every requested level passed, or Cancelled when a handler asked to stop.
        /// index is the caller's running index and is passed by ref. total is -1 when the count is
        /// unknown.
        /// </summary>
        private ValidationLevel ValidateCore(int total, ref int index, int position, string emailAddress, IDataReader reader, DataRow row, int threadId, AsyncOperation asyncOp)
        {
            // Resetting here means a Cancel issued while a batch is between addresses is cleared
            // before the next address starts.
            CancelRequested = false;
            EmailValidatingEventArgs e = new EmailValidatingEventArgs(asyncOp, threadId, total, index, position, emailAddress, reader, row);
            OnEmailValidating(e);
            if (e.Cancel) return ValidationLevel.Cancelled;
            // Cancel is checked before Skipped, so a handler setting both stops the run.
            if (e.Skipped) return ValidationLevel.Skipped;

            // None short-circuits to Success without logging and without raising EmailValidated.
            if (ValidationLevel == ValidationLevel.None) 
                return ValidationLevel.Success;

            Exception exception = null;

            bool blProcess = false;
            // level tracks the step in progress, so a failure or exception reports the level that
            // was being checked.
            ValidationLevel level = ValidationLevel.Syntax;
            DateTime startTime = DateTime.Now;

            SmtpSession mxSession = null, hostSession = null;
            LogHandler logHandler = new LogHandler(Log);

            try
            {
                #region Validating sequence

                // Empty sender or HELO values are filled in on the instance itself, so the first
                // validated address becomes the sender for every later one.
                if (string.IsNullOrEmpty(_fromEmail)) _fromEmail = emailAddress;
                if (string.IsNullOrEmpty(_heloDomain)) _heloDomain = System.Net.Dns.GetHostName();

                emailAddress = emailAddress.Trim();
                // Expiry is checked once per address, before any lookup.
                RemoveExpiredCacheRecords();
                Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.ValidatingEmailStartedString, emailAddress), false, asyncOp);

                #region Matching the Pattern

                // Basic check
                Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.CheckingEmailSyntaxString), false, asyncOp);
                if (!(blProcess = IsSyntaxValid(emailAddress)))
                    Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.EmailSyntaxIsNotCorrectString, emailAddress), false, asyncOp);

                OnProgress(new EmailValidatorProgressEventArgs(asyncOp, threadId, total, index, position, emailAddress, reader, row, ValidationLevel.Syntax, blProcess));
                Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.CheckingEmailSyntaxCompletedString), false, asyncOp);

                #endregion

                // Each deeper step runs only when the previous one passed and the configured level
                // asks for more. This relies on the ValidationLevel values being ordered from
                // shallow to deep.
                if (blProcess && this.ValidationLevel != ValidationLevel.Syntax)
                {
                    #region Check in BlackList & WhiteList

                    Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.CheckingInEmailListsString), false, asyncOp);
                    level = ValidationLevel.Lists;
                    // Here blProcess first means "found on the black list". A match is then
                    // overturned only by a white-list match. An address not on the black list
                    // passes without consulting the white list.
                    if (blProcess = BlackList.CheckWildcards(emailAddress) >= 0)
                        Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.FoundInBlackListString, emailAddress), false, asyncOp);

                    if (blProcess)
                    {
                        if (!(blProcess = WhiteList.CheckWildcards(emailAddress) >= 0))
                            Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.NotFoundInWhiteListString, emailAddress), false, asyncOp);
                    }
                    else
                    {
                        blProcess = true;
                    }

                    OnProgress(new EmailValidatorProgressEventArgs(asyncOp, threadId, total, index, position, emailAddress, reader, row, ValidationLevel.Lists, blProcess));
                    Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.CheckingInEmailListsCompletedString), false, asyncOp);

                    #endregion
                    if (blProcess && this.ValidationLevel != ValidationLevel.Lists)
                    {
                        #region Mail Exchange Records

                        if (CancelRequested) throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                        Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.MailExchangeRecordValidationStartedString), false, asyncOp);
                        level = ValidationLevel.MailExchangeRecords;

                        Regex hostRegex = new Regex("(?<user>[^@]+)@(?<host>.+)");
                        string host = hostRegex.Match(emailAddress).Groups["host"].Value;
                        MailExchangeRecord[] records = GetMailExchangeRecords(host);

                        Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.MailExchangeRecordValidationCompletedString, emailAddress), false, asyncOp);
                        // This progress step always reports true, even when no records were found.
                        // The outcome is decided by the connection steps below.
                        OnProgress(new EmailValidatorProgressEventArgs(asyncOp, threadId, total, index, position, emailAddress, reader, row, ValidationLevel.MailExchangeRecords, true));

                        #endregion

                        // With no MX records, the domain host itself is tried as the mail server.
                        // This branch runs regardless of whether ValidationLevel stops at
                        // MailExchangeRecords.
                        if (records == null || records.Length == 0)
                        {
                            if (CancelRequested) throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);

                            blProcess = false;
                            Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.ConnectingToString, host), false, asyncOp);
                            level = ValidationLevel.SmtpConnection;
                            SmtpCommunicator communicator = new SmtpCommunicator(this, _heloDomain, _fromEmail, _smtpPort, _smtpTimeout, _deepMailboxCheck);
                            
                            hostSession = communicator.Connect(threadId, host, logHandler, asyncOp);

                            if (CancelRequested) throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                            if (hostSession != null)
                            {
                                // A successful connection alone counts as passing when
                                // ValidationLevel is SmtpConnection.
                                blProcess = true;
                                OnProgress(new EmailValidatorProgressEventArgs(asyncOp, threadId, total, index, position, emailAddress, reader, row, ValidationLevel.SmtpConnection, true));

                                if (this.ValidationLevel > ValidationLevel.SmtpConnection)
                                {
                                    Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.MailboxValidationStartedString), false, asyncOp);
                                    level = ValidationLevel.Mailbox;
                                    if (communicator.CheckMailbox(asyncOp, hostSession, emailAddress, logHandler, threadId))
                                    {
                                        Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.MailboxValidString, emailAddress), false, asyncOp);
                                    }
                                    else
                                    {
                                        blProcess = false;
                                        Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.MailboxInvalidString, emailAddress), false, asyncOp);
                                    }

                                    Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.MailboxValidationCompletedString), false, asyncOp);
                                    OnProgress(new EmailValidatorProgressEventArgs(asyncOp, threadId, total, index, position, emailAddress, reader, row, ValidationLevel.Mailbox, blProcess));
                                }

                                // Closed and nulled here so the finally block only needs to handle
                                // mxSession.
                                hostSession.Close();
                                hostSession = null;
                            }
                            else
                                Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.ConnectionToFailedString, host), false, asyncOp);

                        }
                        else
                        {

                            if (CancelRequested) throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);

                            #region Smtp Connection

                            // At MailExchangeRecords level, having records is enough, and
                            // blProcess is still true from the list step.
                            if (this.ValidationLevel > ValidationLevel.MailExchangeRecords)
                            {
                                Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.SmtpValidationStartedString), false, asyncOp);
                                level = ValidationLevel.SmtpConnection;

                                // Exchanges are tried in the order the resolver returned them. The
                                // first one that accepts a connection decides the result, and the
                                // rest are not tried.
                                foreach (MailExchangeRecord record in records)
                                {
                                    if (CancelRequested) throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);

                                    Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.ConnectingToString, record.ExchangeName), false, asyncOp);

                                    // A fresh communicator is used per exchange, so no session
                                    // state carries over between attempts.
                                    SmtpCommunicator communicator = new SmtpCommunicator(this, _heloDomain, _fromEmail, _smtpPort, _smtpTimeout, _deepMailboxCheck);
                                    mxSession = communicator.Connect(threadId, record.ExchangeName, logHandler, asyncOp);

                                    if (CancelRequested) throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                                    if (mxSession != null)
                                    {
                                        OnProgress(new EmailValidatorProgressEventArgs(asyncOp, threadId, total, index, position, emailAddress, reader, row, ValidationLevel.SmtpConnection, true));
                                        if (this.ValidationLevel > ValidationLevel.SmtpConnection)
                                        {
                                            Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.MailboxValidationStartedString), false, asyncOp);
                                            level = ValidationLevel.Mailbox;
                                            if (communicator.CheckMailbox(asyncOp, mxSession, emailAddress, logHandler, threadId))
                                            {
                                                blProcess = true;
                                                Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.MailboxValidString, emailAddress), false, asyncOp);
                                            }
                                            else
                                            {
                                                blProcess = false;
                                                Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.MailboxInvalidString, emailAddress), false, asyncOp);
                                            }

                                            Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.MailboxValidationCompletedString), false, asyncOp);
                                            OnProgress(new EmailValidatorProgressEventArgs(asyncOp, threadId, total, index, position, emailAddress, reader, row, ValidationLevel.Mailbox, blProcess));
                                        }

                                        mxSession.Close();
                                        mxSession = null;
                                        // The break skips the reset below, keeping the result from
                                        // this exchange.
                                        break;
                                    }
                                    else
                                    {
                                        OnProgress(new EmailValidatorProgressEventArgs(asyncOp, threadId, total, index, position, emailAddress, reader, row, ValidationLevel.SmtpConnection, false));
                                        Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.ConnectionToFailedString, host), false, asyncOp);
                                    }

                                    // Reached only after a failed connection. If every exchange
                                    // fails, the address fails at SmtpConnection.
                                    blProcess = false;
                                }
                                Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.SmtpValidationCompletedString), false, asyncOp);
                            }
                            #endregion
                        }
                    }
                }
                #endregion

            }
            catch (Exception e2)
            {
                // Any exception, including cancellation, ends the sequence. The level at which it
                // happened is reported with a failed progress step, and the address cannot be
                // Success.
                exception = e2;
                OnProgress(new EmailValidatorProgressEventArgs(asyncOp, threadId, total, index, position, emailAddress, reader, row, level, false));
            }
            finally
            {
                // Releases an MX session left open by an exception thrown during the mailbox
                // check.
                if (mxSession != null) mxSession.Close();
            }

            Log(threadId, string.Format(CultureInfo.InvariantCulture, LocalizationSettings.ValidatingEmailCompletedString, emailAddress), false, asyncOp);

            if (blProcess && exception == null)
                level = ValidationLevel.Success;

            // When the count is known and this is the last index, one extra summary progress event
            // is raised.
            if (total != -1 && index == total - 1) OnProgress(new EmailValidatorProgressEventArgs(asyncOp, threadId, index, blProcess));
            // The reported index is 1-based. A single validation (index -1) reports 1.
            EmailValidatedEventArgs validatedArgs = new EmailValidatedEventArgs(asyncOp, threadId, total, index >= 0 ? index + 1 : 1, position, emailAddress, reader, row, level, exception, startTime, DateTime.Now);
            validatedArgs.TranscriptText = SmtpTranscript;
            OnEmailValidated(validatedArgs);
            // A handler can stop a batch from EmailValidated too. That overrides the level
            // returned to the loop.
            return validatedArgs.Cancel ? ValidationLevel.Cancelled : level;
        }


#endregion

#region Single Email Validation


        /// <summary>
        /// Validates a single email address.
        /// <p>
        /// By default, Validate() validates the email address piecemeal with at least four steps.
        /// 1) Matching the Pattern - The email will be validated by the regular expression pattern EmailSyntaxPattern.
        /// 2) Validating Using BlackList - If the email matches the criteria in the black list, it is regarded as bad email unless it also matches the WhiteList.
        /// 3) Validating Using WhiteList - An email matching the black list is regarded as good email only if it matches any criteria in the WhiteList.
        /// 4) Validating with DNS MX Host - The MX records of the TLD of the email will be retrieved to check if the mail server is alive.
        /// 5) Validating using SMTP conversation - The mail server will be connected and checked if the email address exists by executing SMTP commands.
        /// </p>
        /// </summary>
        /// <param name="emailAddress">Email address to check for email validity</param>
        /// <returns>Errors should one have occurred</returns>
        public ValidationLevel Validate(string emailAddress)
        {
            // Trimming happens here as well as inside ValidateCore, because RemoveChars can differ
            // from the default whitespace trimmed there.
            if (emailAddress == null) throw new ArgumentNullException("emailAddress");

            int intIndex = -1;

            emailAddress = emailAddress.Trim(_removeChars);

            // Single validations pass total -1 and thread id 0, so no summary progress event is
            // raised.
            return ValidateCore(-1, ref intIndex, -1, emailAddress, null, null, 0, null);
        }
#endregion

#region Single File Validation

        /// <summary>
        /// Read email list string from target file and then validates emails.
        /// <p>
        /// If your email list is stored into a text or csv file and you don't want to rewrite the file path as a string while invoking the Sub, you can 
        /// use the following method: ValidateTextFile. It will read the file and then validate the email list. As you may notice, you can use your
        /// customized delimiters to separate email elements.
        /// </p>
        /// </summary>
        /// <param name="filePath">The path of the email list file, such as "c:\data\mail.txt".</param>
        /// <param name="delimiters">email separators char array, such as {',','\n'}.</param>
        public void ValidateTextFile(string filePath, char[] delimiters)
        {
            ValidateTextFileCore(filePath, delimiters, null);
        }
        /// <summary>
        /// Reads the whole file synchronously, then validates the split entries on the calling
        /// thread.
        /// </summary>
        private void ValidateTextFileCore(string filePath, char[] delimiters, AsyncOperation asyncOp)
        {
            StreamReader reader = File.OpenText(filePath);
            string content = reader.ReadToEnd();
            reader.Close();

            if (content != null) ValidateEmailsCore(content.Split(delimiters), asyncOp);
        }

        /// <summary>
        /// Read email list string from target file and then validates emails. The overload uses default delimiters.
        /// <p>
        /// If your email list is stored into a text or csv file and you don't want to rewrite the file path as a string while invoking the Sub, you can 
        /// use the following method: ValidateTextFile. It will read the file and then validate the email list. As you may notice, you can use your
        /// customized delimiters to separate email elements.
        /// </p>
        /// </summary>
        /// <param name="filePath">The path of the email list file, such as "c:\data\mail.txt".</param>
        public void ValidateTextFile(string filePath)
        {
            ValidateTextFile(filePath, new char[] { ',', ';', '\r', '\n' });
        }
#endregion

#region Email list files validation
        /// <summary>
        /// Validate an IList of email addresses.
        /// <p>
        /// User can have multiple email addresses stored in IList which can be ArrayList, StringCollection and so on.
        /// It's very easy to validate them by invoking this method. The EmailValidator will walk through them and check one by one.
        /// </p>
        /// </summary>
        /// <exception cref="ArgumentNullException">Parameter 'list' was empty!</exception>
        /// <param name="list">The email addresses to validate one by one.</param>
        public void ValidateEmails(IList list)
        {
            ValidateEmailsCore(list, null);
        }

        /// <summary>
        /// Walks the list in order on the calling thread. Blank entries are skipped but still
        /// advance the index, so reported positions match list positions. A null element throws
        /// from ToString.
        /// </summary>
        private void ValidateEmailsCore(IList list, AsyncOperation asyncOp)
        {
            CancelRequested = false;
            if (list == null) throw new ArgumentNullException("list");

            int intIndex = 0;
            string strEmailAddress;
            foreach (object item in list)
            {
                if (CancelRequested) throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);

                strEmailAddress = item.ToString();
                strEmailAddress = strEmailAddress.Trim(_removeChars);

                // empty strings are not validated
                if (!string.IsNullOrEmpty(strEmailAddress) && ValidateCore(list.Count, ref intIndex, intIndex, strEmailAddress, null, null, 0, asyncOp) == ValidationLevel.Cancelled)
                    break;
                // Incremented after ValidateCore, which receives the index by ref and could change
                // it.
                intIndex++;
            }

        }

        /// <summary>
        /// Split a string of email addresses with specific delimiters and then validate them.
        /// <p>
        /// This method provides user a very useful interface for a string of email addresses. The user can customize the delimiters to
        /// split the string to email elements.
        /// </p>
        /// </summary>
        /// <param name="emailAddresses">emailAddressesString</param>
        /// <param name="delimiters">Can be ',', ';', '\r', '\n', or others</param>
        public void ValidateEmails(string emailAddresses, char[] delimiters)
        {
            if (emailAddresses == null) throw new ArgumentNullException("emailAddresses");
            if (delimiters == null) throw new ArgumentNullException("delimiters");
            string[] emails = emailAddresses.Split(delimiters);
            ValidateEmailsCore(emails, null);
        }

        /// <summary>
        /// Split a string of email addresses with default delimiters, then validate them.
        /// <p>
        /// This method provides user a very useful interface for a string of email addresses. For this overload, the delimiters are ',', ';', '\r' and '\n', however user
        /// can use other method to specify their customized delimiters that he thinks useful for his application.
        /// </p>
        /// </summary>
        /// <param name="emails">Email address string</param>
        public void ValidateEmails(string emails)
        {
            ValidateEmails(emails, new char[]{',',';','\r','\n'});
        }

        /// <summary>
        /// Validates email addresses presented in a database dataset.
        /// <p>
        /// Sometimes, email addresses are stored to disk, database etc. If you want use EmailValidator to help your check them, you can easily do so by direct invoking
        /// the method with your stored address.
        /// </p>
        /// </summary>
        /// <param name="emailListTableName">The name of the table in DataSet to validate, set to null if the DataSet has only one table. You can find the name from the Property Tables of a DataSet.</param>
        /// <param name="validateDataSet">DataSet stored with emails to be checked for validation</param>
        /// <param name="emailColumnName">The email column name in the table of validateDataSet. Set to empty to get the first column. A Collection representing the columns of a DataTable</param>
        public void ValidateEmails(DataSet validateDataSet, string emailListTableName, string emailColumnName)
        {
            if (validateDataSet == null) throw new ArgumentNullException("validateDataSet");
            ValidateEmailsCore(validateDataSet, emailListTableName, emailColumnName, null);
        }
        /// <summary>
        /// Resolves the table the same way as the multi-thread overload: the named table, or else
        /// the first one.
        /// </summary>
        private void ValidateEmailsCore(DataSet dataSet, string tableName, string columnName, AsyncOperation asyncOp)
        {
            DataTable ds;
            if (!string.IsNullOrEmpty(tableName)) 
            {
                ds = dataSet.Tables[tableName];
                if (ds == null) throw new EmailValidatorException(EmailValidatorExceptionStatus.DataSetNoSuchTable, tableName);
            }
            else
            {
                ds = dataSet.Tables.Count > 0 ? dataSet.Tables[0] : null;
                if (ds == null) throw new EmailValidatorException(EmailValidatorExceptionStatus.DataSetNoDataTable);
            }
            ValidateEmailsCore(ds, columnName, asyncOp);
        }

        /// <summary>
        /// Validates email addresses presented in a database dataset with default table and empty coloumn name.
        /// <p>
        /// Sometimes, email addresses are stored to disk, database etc. If you want use EmailValidator to help your check them, you can easily do so by direct invoking
        /// the method with your stored address.
        /// </p>
        /// </summary>
        /// <param name="validateDataSet">DataSet stored with emails to be checked for validation</param>
        public void ValidateEmails(DataSet validateDataSet)
        {
            ValidateEmails(validateDataSet, null, null);
        }


        /// <summary>
        /// Validates email addresses presented in a database table.
        /// <p>
        /// Sometimes, email addresses are stored to disk, database etc. If you want use EmailValidator to help your check them, you can easily do so by direct invoking
        /// the method with your stored address.
        /// </p>
        /// </summary>
        /// <param name="emailColumnName">Email column name in the table of validateDataTable, set to null to get the first column. A Collection representing the columns of a DataTable</param>
        /// <param name="validateDataTable">Email address which needs to be checked for validation.</param>
        /// <exception cref="EmailValidatorException">The table does not have the named column or does not have any column.</exception>
        public void ValidateEmails(DataTable validateDataTable, string emailColumnName)
        {
            if (validateDataTable == null) throw new ArgumentNullException("validateDataTable");
            ValidateEmailsCore(validateDataTable, emailColumnName, null);
        }
        /// <summary>
        /// A named column must exist. Otherwise the first column is used. Rows are processed in
        /// order on the calling thread, and DBNull values are skipped as blank.
        /// </summary>
        private void ValidateEmailsCore(DataTable table, string columnName, AsyncOperation asyncOp)
        {
            CancelRequested = false;
            int intColumnIndex;
            if (!string.IsNullOrEmpty(columnName))
            {
                intColumnIndex = table.Columns.IndexOf(columnName); 
                if (intColumnIndex == -1) throw new EmailValidatorException(EmailValidatorExceptionStatus.DataTableNoSuchColumn, columnName);
            }
            else
            {
                intColumnIndex = table.Columns.Count > 0 ? 0 : -1; 
                if (intColumnIndex == -1) throw new EmailValidatorException(EmailValidatorExceptionStatus.DataTableNoDataColumn);
            }

            int intIndex = 0;
            int intTotal = table.Rows.Count;
            string strEmailAddress;
            foreach (DataRow dr in table.Rows)
            {
                if (CancelRequested) throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                strEmailAddress = dr[intColumnIndex].ToString();
                strEmailAddress = strEmailAddress.Trim(_removeChars);
                // empty strings are not validated
                if (!string.IsNullOrEmpty(strEmailAddress) && ValidateCore(intTotal, ref intIndex, intIndex, strEmailAddress, null, dr, 0, asyncOp) == ValidationLevel.Cancelled)
                    break;
                intIndex++;
            }
        }
        
        /// <summary>
        /// Validates email addresses presented in a database table with default column name.
        /// <p>
        /// Sometimes, email addresses are stored to disk, database etc. If you want use EmailValidator to help your check them, you can easily do so by direct invoking
        /// the method with your stored address.
        /// </p>
        /// </summary>
        /// <param name="validateDataTable">Email address which needs to be checked for validation.</param>
        public void ValidateEmails(DataTable validateDataTable)
        {
            ValidateEmails(validateDataTable, null);
        }

        /// <summary>
        /// Validates email addresses presented in a data reader with specific field.
        /// <p>
        /// ComponentPro EmailValidator provides
        /// specific and general methods to deal problem with customized and default data read field.
        /// </p>
        /// </summary>
        /// <param name="emailFieldName">Email field name</param>
        /// <param name="validateDataReader">Email addresses|Data Reader stored for validation. Retrieves a data stream as an IDataReader</param>

        public void ValidateEmails(IDataReader validateDataReader, string emailFieldName)
        {
            if (validateDataReader == null) throw new ArgumentNullException("validateDataReader");
            ValidateEmailsCore(validateDataReader, emailFieldName, null);
        }
        /// <summary>
        /// The reader is consumed forward only. Its row count is unknown, so every address is
        /// reported with total -1 and index 1. The reader is not closed here.
        /// </summary>
        private void ValidateEmailsCore(IDataReader dataReader, string fieldName, AsyncOperation asyncOp)
        {
            CancelRequested = false;
            int intColumnIndex;

            #region Field index

            if (!string.IsNullOrEmpty(fieldName))
            {
                intColumnIndex = dataReader.GetOrdinal(fieldName); 
                if (intColumnIndex == -1) throw new EmailValidatorException(EmailValidatorExceptionStatus.DataReaderNoSuchField, fieldName);
            }
            else
            {
                // With no field name, the first field is used, and a reader without fields is
                // rejected before reading.
                if (dataReader.FieldCount == 0) throw new EmailValidatorException(EmailValidatorExceptionStatus.DataReaderNoFields);
                intColumnIndex = 0;
            }

            #endregion
            string strEmailAddress;
            int intIndex;
            while(dataReader.Read())
            {
                if (CancelRequested) throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                strEmailAddress = dataReader.GetValue(intColumnIndex).ToString();
                strEmailAddress = strEmailAddress.Trim(_removeChars);
                // filter out empty string
                if (string.IsNullOrEmpty(strEmailAddress)) continue;
                intIndex = -1;
                if (ValidateCore(-1, ref intIndex, -1, strEmailAddress, null, null, 0, asyncOp) == ValidationLevel.Cancelled)
                    break;
            }
        }
        /// <summary>
        /// Validates email address from DataReader with default field name.
        /// <p>
        /// ComponentPro EmailValidator provides
        /// specific and general methods to deal problem with customized and default data read field.
        /// </p>
        /// </summary>
        /// <param name="validateDataReader">Email addresses|Data Reader stored for validation. Retrieves a data stream as an IDataReader</param>

        public void ValidateEmails(IDataReader validateDataReader)
        {
            ValidateEmails(validateDataReader, null);
        }
#endregion


#region MailExchangeRecord Looking Up

        /// <summary>
        /// Get mail exchange records
        /// </summary>
        /// <param name="domainName">Domain name to lookup records for</param>
        /// <returns>The mail exchange records of the domain.</returns>

        public MailExchangeRecord[] GetMailExchangeRecords(string domainName)
        {
            if (domainName == null) throw new ArgumentNullException("domainName");
            return LookupMailExchangeRecords(domainName);
        }

        /// <summary>
        /// Builds a resolver from the current DNS settings on every call, even when the answer
        /// comes from the cache.
        /// </summary>
        private MailExchangeRecord[] LookupMailExchangeRecords(string domainName)
        {

            MailExchangeRecord[] records;
            DnsResolver resolver = new DnsResolver();
            resolver.UseRandomDnsServer = _useRandomDnsServer;
            resolver.QueryNameServers(DnsServers);
            resolver.Timeout = _dnsTimeout;
            if (UseMailExchangeRecordCache)
            {
                // A null Records value marks a domain that has not been queried yet. The entry is
                // created first and filled after the query. Whatever the resolver returns,
                // including an empty array, is kept until the next expiry.
                if (s_dnsCache[domainName] == null)
                {
                    DnsCacheItem dci = new DnsCacheItem();
                    dci.DomainName = domainName;
                    dci.Records = null;
                    s_dnsCache.Add(dci);
                }

                if (s_dnsCache[domainName].Records == null)
                {
                    records = resolver.QueryMailExchangeRecords(domainName);
                    s_dnsCache[domainName].Records = records;
                    return records;
                }
                return s_dnsCache[domainName].Records;
            }
            // With caching off, every call queries DNS.
            return resolver.QueryMailExchangeRecords(domainName);
        }
#endregion

#region Async methods of EmailValidator

		AsyncOperation IAsyncComponent.CurrentOperation
		{
			get {return _asyncOperation;}
			set {_asyncOperation = value;}
		}
        AsyncOperation _asyncOperation;

        /// <summary>
        /// Dispatcher for every *Async method. The integer methodId passed to Util.RunAsync must
        /// equal the AsyncMethodId position, and args must match the order each case casts them in.
        /// </summary>
        private static object InvokeAsyncMethod(object component, AsyncOperation asyncOp, int methodId, params object[] args)
        {
            EmailValidator validator = (EmailValidator)component;

            switch ((AsyncMethodId)methodId)
            {
                case AsyncMethodId.Validate:
                    int intIndex = -1;
                    // Uses the instance's RemoveChars, matching what Validate does.
                    string strEmailAddress = ((string)args[0]).Trim(validator._removeChars);
                    return validator.ValidateCore(-1, ref intIndex, -1, strEmailAddress, null, null, 0, asyncOp);

                case AsyncMethodId.ValidateTextFile:
					validator.ValidateTextFileCore((string)args[0], (char[])args[1], asyncOp);
                    return null;

                case AsyncMethodId.ValidateList:
                	validator.ValidateEmailsCore((IList)args[0], asyncOp);
                    return null;

                case AsyncMethodId.ValidateDataSet:
					validator.ValidateEmailsCore((DataSet)args[0], (string)args[1], (string)args[2], asyncOp);
                    return null;

                case AsyncMethodId.ValidateDataTable:
                	validator.ValidateEmailsCore((DataTable)args[0], (string)args[1], asyncOp);
                    return null;

                case AsyncMethodId.ValidateDataReader:
					validator.ValidateEmailsCore((IDataReader)args[0], (string)args[1], asyncOp);
					return null;

				case AsyncMethodId.GetMailExchangeRecords:
					return validator.LookupMailExchangeRecords((string)args[0]);
                default:
                    throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, "EmailValidator"));
            }
        }

		/// <summary>
		/// The order is significant. The *Async methods pass these positions as literal integers 0
		/// to 6, so reordering or inserting members changes which operation runs.
		/// </summary>
		private enum AsyncMethodId
		{
			Validate,
			ValidateTextFile,
			ValidateList,
			ValidateDataSet,
			ValidateDataTable,
			ValidateDataReader,
			GetMailExchangeRecords,
		}


        /// <summary>
        /// Occurs after an asynchronous email address validation operation completes.
        /// <p>
        /// Use this event to handle your method after the asynchronous validation complished. Because asynchronous
        /// operation may bring up invocation threads issues, you can use the Invoke method of the form, such as the following
        /// code demonstrates, or something else to fix this problem.
        /// </p>
        /// </summary>
        /// <example>
        /// The following code example validates emails asynchonously.
        /// <code>
        /// <![CDATA[
        ///Private EmailValidator1 As New EmailValidator()
        ///Private textBox1 As String
        ///Private textBox2 As String
        ///
        ///'Validate single email address asynchronously
        ///Private Sub EmailValidator_ValidateAnEmailSingleAsync(text As String)
        ///EmailValidator1.ValidationLevel = ValidationLevel.Mailbox
        ///AddHandler EmailValidator1.ValidateCompleted, AddressOf EmailValidator_ValidateCompletedHandler
        ///Dim state As String = "Information"
        ///'Validate Email
        ///EmailValidator1.ValidateAsync(text, state)
        ///End Sub
        ///
        ///
        ///Private Sub EmailValidator_ValidateCompletedHandler(sender As Object, e As ExtendedAsyncCompletedEventArgs(Of ValidationLevel))
        ///'Invalid! You need to ignore the event when validation fails
        ///If e.Cancelled = True Then
        ///Return
        ///End If
        ///If Not (e.Error Is Nothing) Then
        ///Dim status As String = TryCast(e.UserState, String)
        ///
        ///If Not (status Is Nothing) Then
        ///Console.WriteLine(status + ":" + e.Error.ToString())
        ///Else
        ///Console.WriteLine(e.Error.ToString())
        ///End If
        ///End If
        ///
        ///If Not (e.Error Is Nothing) Then
        ///Console.WriteLine("Email " + textBox2 + " validationresults show it is not existed. Please input another email address for validation.")
        ///Else
        ///Console.WriteLine("Email " + textBox2 + " validationresults show it is valid.")
        ///End If
        ///End Sub
        ///
        ///Private Sub button2_Click(sender As Object, e As EventArgs)
        ///textBox2 = "someone@mail.example"
        ///Me.EmailValidator_ValidateAnEmailSingleAsync(textBox2)
        ///End Sub
        ///
        /// ]]>
        /// </code>
        /// </example>
        [Description("Occurs after a ValidateAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<ValidationLevel> ValidateCompleted;
        /// <summary>
        /// Raises the <see cref="ValidateCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="ExtendedAsyncCompletedEventArgs{T}"/> that contains the event data.</param>
        protected virtual void OnValidateCompleted(object sender, ExtendedAsyncCompletedEventArgs<ValidationLevel> e)
        {
            if (this.ValidateCompleted != null)
            {
                this.ValidateCompleted(sender, e);
            }
        }
        /// <summary>
        /// Validates an email address asynchronously.
        /// <p>
        /// By default, ValidateAsync() validates the email address piecemeal with at least four steps.
        /// 1) Matching the Pattern - The email will be validated by the regular expression pattern EmailSyntaxPattern.
        /// 2) Validating Using BlackList - If the email matches the criteria in the black list, it is regarded as bad email unless it also matches the WhiteList.
        /// 3) Validating Using WhiteList - An email matching the black list is regarded as good email only if it matches any criteria in the WhiteList.
        /// 4) Validating with DNS MX Host - The MX records of the TLD of the email will be retrieved to check if the mail server is alive.
        /// 5) Validating using SMTP conversation - The mail server will be connected and checked if the email address exists by executing SMTP commands.
        /// </p>
        /// </summary>
        /// <param name="emailAddress">The email address to validate.</param>
        /// <param name="callback">When the asynchronous operation completed, the callback method will be invoked.</param>
        /// <param name="userState">User state to pass to the callback method.</param>
        /// <returns>A task that represents the validation.</returns>
        public System.Threading.Tasks.Task<ValidationLevel> ValidateAsync(string emailAddress, ExtendedAsyncCompletedEventHandler<ValidationLevel> callback, object userState = null)
        {
            if (emailAddress == null) throw new ArgumentNullException("emailAddress");

            return Util.RunAsync<ValidationLevel>(this, callback, userState, InvokeAsyncMethod, 0, emailAddress);
        }

        /// <summary>
        /// Validates an email address asynchronously and raises the <see cref="ValidateCompleted"/> event when completed.
        /// </summary>
        /// <param name="emailAddress">The email address to validate.</param>
        /// <param name="userState">User state to pass to the event handler.</param>
        /// <returns>A task that represents the validation.</returns>
        public System.Threading.Tasks.Task<ValidationLevel> ValidateAsync(string emailAddress, object userState = null)
        {
            // Routes completion through OnValidateCompleted, so ValidateCompleted subscribers are
            // notified.
            return ValidateAsync(emailAddress, new ExtendedAsyncCompletedEventHandler<ValidationLevel>(OnValidateCompleted), userState);
        }

        /// <summary>
        /// Validates the emails in a text file asynchronously by using delimiters specified by user.
        /// </summary>
        /// <param name="filePath">The path of the email list file, such as "c:\data\mail.txt".</param>
        /// <param name="delimiters">email separators char array, such as {',','\n'}.</param>
        /// <param name="callback">When the asynchronous operation completed, the callback method will be invoked.</param>
        /// <param name="userState">User state to pass to the callback method.</param>
        public System.Threading.Tasks.Task ValidateTextFileAsync(string filePath, char[] delimiters, AsyncCompletedEventHandler callback, object userState)
        {
            // Id 1 selects ValidateTextFile, and args are (path, delimiters).
            return Util.RunAsync(this, callback, userState, InvokeAsyncMethod, 1, filePath, delimiters);
        }

        /// <summary>
        /// Validates the emails in a text file asynchronously by using delimiters specified by user.
        /// </summary>
        /// <param name="filePath">The path of the email list file, such as "c:\data\mail.txt".</param>
        /// <param name="delimiters">email separators char array, such as {',','\n'}.</param>
        /// <param name="userState">User state to pass to the event handler.</param>
        public System.Threading.Tasks.Task ValidateTextFileAsync(string filePath, char[] delimiters, object userState = null)
        {
            return ValidateTextFileAsync(filePath, delimiters, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), userState);
        }

        /// <summary>
        /// Validates the emails in a text file asynchronously by using default delimiters.
        /// </summary>
        /// <param name="filePath">The path of the email list file, such as "c:\data\mail.txt".</param>
        /// <param name="callback">When the asynchronous operation completed, the callback method will be invoked.</param>
        /// <param name="userState">User state to pass to the callback method.</param>
        public System.Threading.Tasks.Task ValidateTextFileAsync(string filePath, AsyncCompletedEventHandler callback, object userState = null)
        {
            return ValidateTextFileAsync(filePath, new char[]{',',';','\r','\n'}, callback, userState);
        }

        /// <summary>
        /// Validates the emails in a text file asynchronously by using default delimiters.
        /// </summary>
        /// <param name="filePath">The path of the email list file, such as "c:\data\mail.txt".</param>
        /// <param name="userState">User state to pass to the event handler.</param>
        public System.Threading.Tasks.Task ValidateTextFileAsync(string filePath, object userState = null)
        {
            return ValidateTextFileAsync(filePath, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), userState);
        }


        /// <summary>
        /// Occurs when bulk email addresses validation has completed. Use this event to handle your code after bulk-validation completed.
        /// </summary>
        [Description("Occurs after a ValidateEmailsAsync call has been completed.")]
        public event AsyncCompletedEventHandler ValidateEmailsCompleted;
        /// <summary>
        /// Raises the <see cref="EmailValidator.ValidateEmailsCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="AsyncCompletedEventArgs"/> that contains the event data.</param>
        protected virtual void OnValidateEmailsCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (this.ValidateEmailsCompleted != null)
            {
                this.ValidateEmailsCompleted(sender, e);
            }
        }



       /// <summary>
        /// Validates the emails in an IList asynchronously.
       /// </summary>
        /// <param name="list">The email addresses to validate one by one.</param>
        /// <param name="callback">When the asynchronous operation completed, the callback method will be invoked.</param>
        /// <param name="userState">User state to pass to the callback method.</param>
        public System.Threading.Tasks.Task ValidateEmailsAsync(IList list, AsyncCompletedEventHandler callback, object userState = null)
        {
            // Id 2 selects ValidateList.
            return Util.RunAsync(this, callback, userState, InvokeAsyncMethod, 2, list);
        }

       /// <summary>
        /// Validates the emails in an IList asynchronously.
       /// </summary>
        /// <param name="list">The email addresses to validate one by one.</param>
        /// <param name="userState">User state to pass to the event handler.</param>
        public System.Threading.Tasks.Task ValidateEmailsAsync(IList list, object userState = null)
        {
            return ValidateEmailsAsync(list, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), userState);
        }

       /// <summary>
       /// Validates the array of emails string in an IList asynchronously with user-customized delimiters.
       /// </summary>
       /// <param name="emailAddresses">The string of email addresses.</param>
       /// <param name="delimiters">The delimiters used to split the string.</param>
       /// <param name="callback">When the asynchronous operation completed, the callback method will be invoked.</param>
       /// <param name="userState">User state to pass to the callback method.</param>
        public System.Threading.Tasks.Task ValidateEmailsAsync(string emailAddresses, char[] delimiters, AsyncCompletedEventHandler callback, object userState)
        {
            if (emailAddresses == null) throw new ArgumentNullException("emailAddresses");
            if (delimiters == null) throw new ArgumentNullException("delimiters");
            string[] emails = emailAddresses.Split(delimiters);
            // Splits before going async, so null arguments fail on the caller's thread, then
            // reuses the list path with id 2.
            return Util.RunAsync(this, callback, userState, InvokeAsyncMethod, 2, emails);
       }

       /// <summary>
       /// Validates the array of emails string in an IList asynchronously with user-customized delimiters.
       /// </summary>
       /// <param name="emailAddresses">The string of email addresses.</param>
       /// <param name="delimiters">The delimiters used to split the string.</param>
       /// <param name="userState">User state to pass to the event handler.</param>
        public System.Threading.Tasks.Task ValidateEmailsAsync(string emailAddresses, char[] delimiters, object userState = null)
        {
            return ValidateEmailsAsync(emailAddresses, delimiters, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), userState);
        }

       /// <summary>
        /// Validates the array of emails string in an IList asynchronously.
       /// </summary>
        /// <param name="emailAddresses">The string of email addresses.</param>
        /// <param name="callback">When the asynchronous operation completed, the callback method will be invoked.</param>
        /// <param name="userState">User state to pass to the callback method.</param>
        public System.Threading.Tasks.Task ValidateEmailsAsync(string emailAddresses, AsyncCompletedEventHandler callback, object userState = null)
        {
            return ValidateEmailsAsync(emailAddresses, new char[]{',',';','\r','\n'}, callback, userState);
        }

       /// <summary>
       /// Validates the array of emails string in an IList asynchronously.
       /// </summary>
       /// <param name="userState">User state to pass to the event handler.</param>
       /// <param name="emailAddresses">The string of email addresses.</param>
       public System.Threading.Tasks.Task ValidateEmailsAsync(string emailAddresses, object userState = null)
       {
             return ValidateEmailsAsync(emailAddresses, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), userState);
       }

       /// <summary>
        /// Validate emails in a database dataset|Returns a DataSet that contains emails|Email dataset asynchronously.
       /// </summary>
        /// <param name="validateDataSet">The DataSet that contains the emails.</param>
        /// <param name="emailColumnName">The email column name.</param>
        /// <param name="emailListTableName">The table name.</param>
        /// <param name="callback">When the asynchronous operation completed, the callback method will be invoked.</param>
        /// <param name="userState">User state to pass to the callback method.</param>
        public System.Threading.Tasks.Task ValidateEmailsAsync(DataSet validateDataSet, string emailListTableName, string emailColumnName, AsyncCompletedEventHandler callback, object userState = null)
        {
            if (validateDataSet == null) throw new ArgumentNullException("validateDataSet");
            // Id 3 selects ValidateDataSet, and args are (dataset, table name, column name). Null
            // names select the first table and first column.
            return Util.RunAsync(this, callback, userState, InvokeAsyncMethod, 3, validateDataSet, emailListTableName, emailColumnName);
        }

       /// <summary>
        /// Validate emails in a database dataset asynchronously.
       /// </summary>
        /// <param name="validateDataSet">The DataSet that contains the emails.</param>
        /// <param name="emailColumnName">The email column name.</param>
        /// <param name="emailListTableName">The table name.</param>
        /// <param name="userState">User state to pass to the event handler.</param>
        public System.Threading.Tasks.Task ValidateEmailsAsync(DataSet validateDataSet, string emailListTableName, string emailColumnName, object userState)
        {
            return ValidateEmailsAsync(validateDataSet, emailListTableName, emailColumnName, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), userState);
        }

       /// <summary>
        /// Validate emails in a database dataset|Returns a DataSet that contains emails|Email dataset asynchronously with default upload settings.
       /// </summary>
        /// <param name="validateDataSet">The DataSet that contains the emails.</param>
        /// <param name="emailColumnName">The email column name.</param>
        /// <param name="emailListTableName">The table name.</param>
        public System.Threading.Tasks.Task ValidateEmailsAsync(DataSet validateDataSet, string emailListTableName, string emailColumnName)
        {
            return ValidateEmailsAsync(validateDataSet, emailListTableName, emailColumnName, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), null);
        }

       /// <summary>
       /// Validates email addresses presented in a database dataset.
       /// </summary>
       /// <param name="callback">When the asynchronous operation completed, the callback method will be invoked.</param>
       /// <param name="userState">User state to pass to the callback method.</param>
       /// <param name="validateDataSet">The DataSet that contains the emails.</param>
       public System.Threading.Tasks.Task ValidateEmailsAsync(DataSet validateDataSet, AsyncCompletedEventHandler callback, object userState = null)
       {
             return ValidateEmailsAsync(validateDataSet, null, null, callback, userState);
        }

       /// <summary>
       /// Validates email addresses presented in a database dataset without callback information.
       /// </summary>
       /// <param name="userState">User state to pass to the event handler.</param>
       /// <param name="validateDataSet">The DataSet that contains the emails.</param>
       public System.Threading.Tasks.Task ValidateEmailsAsync(DataSet validateDataSet, object userState = null)
       {
             return ValidateEmailsAsync(validateDataSet, null, null, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), userState);
        }

       #region dataTable

	   /// <summary>
       /// Validates email addresses presented in a database table asynchronously.
	   /// </summary>
       /// <param name="validateDataTable">Email address which needs to be checked for validation.</param>
       /// <param name="emailColumnName">Email column name in the table of validateDataTable, set to null to get the first column. A Collection representing the columns of a DataTable</param>
       /// <param name="callback">When the asynchronous operation completed, the callback method will be invoked.</param>
       /// <param name="userState">User state to pass to the callback method.</param>
        public System.Threading.Tasks.Task ValidateEmailsAsync(DataTable validateDataTable, string emailColumnName, AsyncCompletedEventHandler callback, object userState)
        {
            if (validateDataTable == null) throw new ArgumentNullException("validateDataTable");

            // Id 4 selects ValidateDataTable, and args are (table, column name).
            return Util.RunAsync(this, callback, userState, InvokeAsyncMethod, 4, validateDataTable, emailColumnName);
        }

	  /// <summary>
	  /// Validates email addresses presented in a database table asynchronously with default settings.
	  /// </summary>
      /// <param name="validateDataTable">Email address which needs to be checked for validation.</param>
      /// <param name="emailColumnName">Email column name in the table of to-be-validated email address.</param>
      /// <param name="userState">User state to pass to the event handler.</param>
	  public System.Threading.Tasks.Task ValidateEmailsAsync(DataTable validateDataTable, string emailColumnName, object userState = null)
	  {
          return ValidateEmailsAsync(validateDataTable, emailColumnName, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), userState);
      }

	  /// <summary>
      /// Validates email addresses presented in a database table asynchronously.
	  /// </summary>
      /// <param name="validateDataTable">Email address which needs to be checked for validation.</param>
      /// <param name="callback">When the asynchronous operation completed, the callback method will be invoked.</param>
      /// <param name="userState">User state to pass to the callback method.</param>
      public System.Threading.Tasks.Task ValidateEmailsAsync(DataTable validateDataTable, AsyncCompletedEventHandler callback, object userState = null)
      {
          return ValidateEmailsAsync(validateDataTable, null, callback, userState);
      }

	  /// <summary>
      /// Validates email addresses presented in a database table asynchronously.
	  /// </summary>
      /// <param name="validateDataTable">Email address which needs to be checked for validation.</param>
      /// <param name="userState">User state to pass to the event handler.</param>
      public System.Threading.Tasks.Task ValidateEmailsAsync(DataTable validateDataTable, object userState = null)
      {
          return ValidateEmailsAsync(validateDataTable, null, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), userState);
      }

	  #endregion

	  #region IDataReader

	  /// <summary>
      /// Validates email addresses presented in a data reader asynchronously.
	  /// </summary>
      /// <param name="validateDataReader">Email addresses|Data Reader stored for validation. Retrieves a data stream as an IDataReader</param>
      /// <param name="callback">When the asynchronous operation completed, the callback method will be invoked.</param>
      /// <param name="userState">User state to pass to the callback method.</param>
      public System.Threading.Tasks.Task ValidateEmailsAsync(IDataReader validateDataReader, AsyncCompletedEventHandler callback, object userState = null)
      {
          if (validateDataReader == null) throw new ArgumentNullException("validateDataReader");
          // Id 5 selects ValidateDataReader. A null field name selects the first field.
          return Util.RunAsync(this, callback, userState, InvokeAsyncMethod, 5, validateDataReader, null);
      }

	  /// <summary>
	  /// Validates email addresses presented in a data reader asynchronously with default settings.
	  /// </summary>
      /// <param name="validateDataReader">Email addresses|Data Reader stored for validation. Retrieves a data stream as an IDataReader</param>
      /// <param name="userState">User state to pass to the event handler.</param>
	  public System.Threading.Tasks.Task ValidateEmailsAsync(IDataReader validateDataReader, object userState = null)
	  {
          return ValidateEmailsAsync(validateDataReader, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), userState);
      }

	  #endregion

      /// <summary>
      /// Occurs after an asynchronous mail exchange records lookup operation completes.
      /// </summary>
      [Description("Occurs after an asynchronous mail exchange records lookup operation completes.")]
      public event ExtendedAsyncCompletedEventHandler<MailExchangeRecord[]> GetMailExchangeRecordsCompleted;
      /// <summary>
      /// Raises the <see cref="EmailValidator.GetMailExchangeRecordsCompleted"/> event.
      /// </summary>
      /// <param name="sender">The source of the event.</param>
      /// <param name="e">A <see cref="ExtendedAsyncCompletedEventArgs{T}"/> that contains the event data.</param>
      protected virtual void OnGetMailExchangeRecordsCompleted(object sender, ExtendedAsyncCompletedEventArgs<MailExchangeRecord[]> e)
      {
          if (this.GetMailExchangeRecordsCompleted != null)
          {
              this.GetMailExchangeRecordsCompleted(sender, e);
          }
      }

      /// <summary>
      /// Gets the mail exchange records of a domain asynchronously.
      /// </summary>
      /// <param name="domainName">Domain name to lookup records for</param>
      /// <param name="callback">When the asynchronous operation completed, the callback method will be invoked.</param>
      /// <param name="userState">User state to pass to the callback method.</param>
        public System.Threading.Tasks.Task<MailExchangeRecord[]> GetMailExchangeRecordsAsync(string domainName, ExtendedAsyncCompletedEventHandler<MailExchangeRecord[]> callback, object userState)
      {
          if (domainName == null) throw new ArgumentNullException("domainName");

          // Id 6 selects GetMailExchangeRecords, which goes through the same cache as the
          // synchronous lookup.
          return Util.RunAsync<MailExchangeRecord[]>(this, callback, userState, InvokeAsyncMethod, 6, domainName);
      }
      /// <summary>
      /// Gets the mail exchange records of a domain asynchronously and raises the <see cref="GetMailExchangeRecordsCompleted"/> event when completed.
      /// </summary>
      /// <param name="domainName">Domain name to lookup records for</param>
      /// <param name="userState">User state to pass to the event handler.</param>
      public System.Threading.Tasks.Task<MailExchangeRecord[]> GetMailExchangeRecordsAsync(string domainName, object userState = null)
      {
          return GetMailExchangeRecordsAsync(domainName, new ExtendedAsyncCompletedEventHandler<MailExchangeRecord[]>(OnGetMailExchangeRecordsCompleted), userState);
      }
#endregion


#region Private Utility Classes

        /// <summary>
        /// One unit handed to a worker. A null EmailAddress means the source is exhausted. Total is
        /// -1 when the count is unknown.
        /// </summary>
        class WorkItem
		{
			public WorkItem(int total, int index, string emailAddress)
			{
				Total = total;
				Index = index;
				EmailAddress = emailAddress;
			}
            public WorkItem(string emailAddress, IDataReader dataReader)
            {
                Total = -1;
                EmailAddress = emailAddress;
                DataReader = dataReader;
            }
			public WorkItem(int total, int index, string emailAddress, DataRow dataRow)
			{
				Total = total;
				Index = index;
				EmailAddress = emailAddress;
				DataRow = dataRow;
			}
			
			public readonly int Total;
			public readonly int Index;
			public readonly string EmailAddress;
			public readonly IDataReader DataReader;
			public readonly DataRow DataRow;
		}


        /// <summary>
        /// State shared by all workers of one multi-thread run. NextIndex and the completion fields
        /// are changed under a lock on this object. Position and the counters are also changed
        /// outside that lock.
        /// </summary>
        class WorkState
        {
            public readonly FetchItemHandler Fetch;
            public readonly object Source;
            public readonly object Column;
            public readonly int ThreadCount;
            public int NextIndex;
            /// <summary>
            /// Advanced by every worker for every item, blank items included, and passed by ref
            /// into ValidateCore.
            /// </summary>
            public int Position;

            public int ProcessedCount;
            public int ValidCount;
            public int CompletedThreads;

			/// <summary>
			/// Auto-reset and set once by the last worker, so only the single synchronous waiter is
			/// released.
			/// </summary>
			public readonly AutoResetEvent CompletedEvent;

            public Exception Error;
            public bool Stopped;

            public readonly EmailValidatorThreadInfo[] ThreadInfos;

            public WorkState(FetchItemHandler fetch, object source, object column, int threadCount)
            {
                Fetch = fetch;
                Source = source;
                Column = column;
                ThreadCount = threadCount;

                CompletedEvent = new AutoResetEvent(false);
                // One slot per thread, filled in completion order.
                ThreadInfos = new EmailValidatorThreadInfo[ThreadCount];
            }

            public void WaitForCompletion()
            {	
				CompletedEvent.WaitOne();
			}

			public void CloseEvent()
			{
				CompletedEvent.Close();
            }
        }

#endregion
    }
}
