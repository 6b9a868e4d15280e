using System;
using System.IO;
using System.Net;
using System.Data;
using System.Text;
using System.Threading;
using System.Collections;
using System.ComponentModel;
using System.Text.RegularExpressions;

using ComponentPro.Net.Mail;
using ComponentPro.Licensing.EmailValidator;
using ComponentPro.Collections.EmailValidator;

namespace ComponentPro.Net
{
    /// <summary>
    /// Multi-threaded Bulk Email Validation Component
    /// </summary>
	public class EmailValidator : IAsyncComponent
	{

        #region Fields

        internal bool mCanceled;
        private EmailValidatorLocalizationSettings localizationSettings;
        private UltimateStringCollection blackList;
        private UltimateStringCollection whiteList;
        private TextWriter logger;
        private UltimateStringCollection dnsServers;
        private bool useRandomDnsServer;
        private bool deepMailboxCheck;
        private int dnsTimeout;
        private string emailSyntaxPattern;
        private TimeSpan mailExchangeRecordCacheTimeout;
        private int smtpPort;
        private int smtpTimeout;
        private StringBuilder smtpTranscript;
        private bool useMailExchangeRecordCache;
        private ValidationLevel validationLevel;
        private ProxyType proxyType;
        private ProxyHttpConnectAuthMethod proxyHttpConnectAuthMethodMethod;
        private string proxyHost;
        private string proxyUserName;
        private string proxyPassword;
        private string proxyDomain;
        private AsyncOperation asyncOperation;
        /// <summary>
        /// Default characters trimmed from each address before checking. The array is exposed
        /// through RemoveChars, so changes apply to every later Trim.
        /// </summary>
        private char[] valuesToRemove = new char[] { ' ', '\r', '\n', '\t' };
        private string smtpHeloDomain = "microsoft.com";
        private string smtpFromEmail = "someone@microsoft.com";
        private int proxyPort = 1080;

        /// <summary>
        /// Static, so every EmailValidator in the process shares the same MX cache and clear timer.
        /// </summary>
        private static readonly MailExchangeObjectCollection mailExchangeRecordsCache = new MailExchangeObjectCollection();
        /// <summary>
        /// Starts when the type is first used, not when an instance is created.
        /// </summary>
        private static DateTime lastMailExchangeRecordCacheChecking = DateTime.Now;

        #endregion

		#region Init

        /// <summary>
        /// Initializes a new instance of the EmailValidator class.
        /// </summary>
        public EmailValidator()
        {
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the EmailValidator class.
        /// </summary>
        public EmailValidator(ProxyType proxyType, ProxyHttpConnectAuthMethod proxyAuthenticationMethod, string proxyHost, int proxyPort, string proxyUserName, string proxyPassword, string domain)
        {
            // Init runs first, so the proxy values given here override its defaults.
            Init();
            this.ProxyType = proxyType;
            this.ProxyHttpConnectAuthMethodMethod = proxyAuthenticationMethod;
            this.ProxyHost = proxyHost;
            this.ProxyPort = proxyPort;
            this.ProxyUserName = proxyUserName;
            this.ProxyPassword = proxyPassword;
            this.ProxyDomain = domain;
        }

        /// <summary>
        /// Cancel the current validation
        /// </summary>
        public void Cancel()
        {
            this.mCanceled = true;
        }

        /// <summary>
        /// Initializes the component
        /// </summary>
        private void Init()
        {
            // License validation runs before any setting is applied, so a failure there stops
            // construction.
            UltimateLicenseManager.ValidateLicense();
            // Timeouts are in milliseconds: 15000 is 15 seconds for both DNS and SMTP.
            dnsTimeout = 15000;
            dnsServers = null;
            useRandomDnsServer = true;
            emailSyntaxPattern = @"^[\w-\.]{1,}\@([\da-zA-Z-]{1,}\.){1,}[\da-zA-Z-]{2,3}$";
            smtpPort = 25;
            smtpTimeout = 15000;
            smtpTranscript = new StringBuilder();
            useMailExchangeRecordCache = true;
            mailExchangeRecordCacheTimeout =  TimeSpan.FromMinutes(30);
            validationLevel = ValidationLevel.Mailbox;
            blackList = null;
            EmailValidated = null;
            localizationSettings = new EmailValidatorLocalizationSettings();
        }

		#endregion

		#region Private methods

        /// <summary>
        /// Is email syntax correct?
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        private bool IsEmailSyntaxCorrect(string email)
        {
            bool correct;

            try
            {
                // Null or empty is a syntax failure, not an exception.
                if (string.IsNullOrEmpty(email)) return false;

                // The pattern is parsed on every call. A pattern that cannot be parsed surfaces as
                // InvalidEmailSyntaxPattern with the pattern text, rather than as the regex error.
                correct = new Regex(emailSyntaxPattern).IsMatch(email);
            }
            catch (Exception)
            {
                throw new EmailValidatorException(EmailValidatorExceptionStatus.InvalidEmailSyntaxPattern, emailSyntaxPattern);
            }

            return correct;
        }

        /// <summary>
        /// Logs one step. It raises MessageLogging, appends to the transcript and writes to the
        /// Logger if one is set, all with the same text.
        /// </summary>
        private void OnMessageLoggingOfValidating(int threadId, string messageFormat, bool noPrefix, AsyncOperation asyncOp)
        {
            string message;

            if (!noPrefix)
            {
                // Prefixed messages get a time stamp such as "[14:05:09:37] " and a CRLF.
                // Unprefixed ones are passed through as given.
                message = "[" + DateTime.Now.ToString("HH:mm:ss:ff") + "] " + messageFormat + "\r\n";
            }
            else
            {
                message = messageFormat;
            }

            EmailValidatorLogEventArgs logEventArgs = new EmailValidatorLogEventArgs(asyncOp, threadId, messageFormat, message);
            OnMessageLogging(logEventArgs);
            // The transcript keeps growing across addresses and runs. Only the SmtpTranscript
            // setter replaces it.
            lock (this.smtpTranscript) this.smtpTranscript.Append(message);

            if (logger != null) logger.Write(message);
        }

        /// <summary>
        /// Clears the whole static cache, for all validator instances, once the configured period
        /// has passed since the last clear.
        /// </summary>
        private void CheckMailExchangeRecordCacheTimeout()
        {
            // With the cache off, the timer is never reset, so the first check after the cache is
            // re-enabled may clear it at once.
            if (!useMailExchangeRecordCache) return;

            lock (mailExchangeRecordsCache)
            {
                if (DateTime.Now.Subtract(lastMailExchangeRecordCacheChecking) >= mailExchangeRecordCacheTimeout)
                {
                    mailExchangeRecordsCache.Clear();    
                    lastMailExchangeRecordCacheChecking = DateTime.Now;
                }
            }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Clear mail exchange record and DNS sever cache
        /// </summary>
        public static void ClearDnsCache()
        {
            lock (mailExchangeRecordsCache) mailExchangeRecordsCache.Clear();
        }

        #endregion

        #region EmailValidator

        /// <summary>
        /// Add or remove event handler that is called when a validation completes
        /// </summary>
        public event EmailValidatedEventHandler EmailValidated;

        /// <summary>
        /// Raises the EmailValidated event when a validation completes.
        /// </summary>
        protected virtual void OnEmailValidated(EmailValidatedEventArgs e)
        {
            // The handler is copied first so that a concurrent unsubscribe cannot null it between
            // the check and the call.
            EmailValidatedEventHandler handler = EmailValidated;

            if (handler != null)
            {
                // Simple case: object client of the component doesn't use Async pattern.
                if (e.AsyncOp == null)
                {
                    handler(this, e);
                    return;
                }

                // Advanced case: object client of the component access the component asynchronously.
                handler(this, e);
            }
        }

        /// <summary>
        /// Add or remove event handler that is called before a validation starts
        /// </summary>
        public event EmailValidatingEventHandler EmailValidating;

        /// <summary>
        /// Raises the EmailValidating event before start to validate.
        /// </summary>
        protected virtual void OnEmailValidating(EmailValidatingEventArgs e)
        {
            EmailValidatingEventHandler handler = EmailValidating;

            if (handler != null)
            {
                // Simple case: object client of the component doesn't use Async pattern.
                if (e.AsyncOp == null)
                {
                    handler(this, e);
                    return;
                }

                // Advanced case: object client of the component access the component asynchronously.
                handler(this, e);
            }
        }

        /// <summary>
        /// Add or remove event handler that is called when a log message is written
        /// </summary>
        public event EmailValidatorLogEventHandler MessageLogging;

        /// <summary>
        /// Raises the MessageLogging event.
        /// </summary>
        protected virtual void OnMessageLogging(EmailValidatorLogEventArgs e)
        {
            EmailValidatorLogEventHandler handler = MessageLogging;

            if (handler != null)
            {
                // Simple case: object client of the component doesn't use Async pattern.
                if (e.AsyncOp == null)
                {
                    handler(this, e);
                    return;
                }

                // Advanced case: object client of the component access the component asynchronously.
                handler(this, e);
            }
        }

        /// <summary>
        /// Add or remove event handler that is called when the validation progresses
        /// </summary>
        public event EmailValidatorProgressEventHandler Progress;

        /// <summary>
        /// Raises the Progress event.
        /// </summary>
        protected virtual void OnProgress(EmailValidatorProgressEventArgs e)
        {
            EmailValidatorProgressEventHandler handler = Progress;

            if (handler != null)
            {
                // Simple case: object client of the component doesn't use Async pattern.
                if (e.AsyncOp == null)
                {
                    handler(this, e);
                    return;
                }

                // Advanced case: object client of the component access the component asynchronously.
                handler(this, e);
            }
        }

        /// <summary>
        /// Add or remove event handler that is called when a validation thread completed
        /// </summary>
        public event EmailValidatorThreadCompletedEventHandler ThreadCompleted;

        /// <summary>
        /// Raises the ThreadCompleted event.
        /// </summary>
        protected virtual void OnThreadCompleted(EmailValidatorThreadCompletedEventArgs e)
        {
            EmailValidatorThreadCompletedEventHandler threadCompletedEventHandler = ThreadCompleted;

            // Raised on the worker thread while the shared lock is held. A handler that blocks
            // here delays every other thread's completion report.
            if (threadCompletedEventHandler != null) threadCompletedEventHandler(this, e);
        }

        /// <summary>
        /// Add or remove event handler that is called when all threads completed
        /// </summary>
        public event EmailValidatorThreadsCompletedEventHandler ThreadsCompleted;

        /// <summary>
        /// Raises the ThreadsCompleted event.
        /// </summary>
        protected virtual void OnThreadsCompleted(EmailValidatorThreadsCompletedEventArgs e)
        {
            EmailValidatorThreadsCompletedEventHandler threadsCompletedEventHandler = ThreadsCompleted;

            if (threadsCompletedEventHandler != null) threadsCompletedEventHandler(this, e);
        }

        /// <summary>
        /// Worker body run once per thread. It keeps pulling the next address from the shared
        /// source until the source runs dry, the run is cancelled, or some thread sets
        /// threadStopped. It then reports its own totals under the shared lock.
        /// </summary>
        private void EmailValidationThreadMethod(int threadId, EmailValidatedObject parameters)
        {
            int totalValidated = 0;
            int totalLiveEmail = 0;
            
            try
            {
                EmailData emailData;
                string email;
                ValidationLevel result;

                while (!parameters.threadStopped)
                {
                    if (mCanceled) throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);

                    emailData = parameters.GetEmailDataFunc(parameters);

                    // A null Email is the end-of-source signal from the getter. A blank string is
                    // not the end: it is trimmed and skipped below.
                    if (emailData.Email == null) break;

                    email = emailData.Email.Trim(valuesToRemove);

                    if (0 < email.Length) 
                    {
                        // The shared parameters.totalValidated is passed by ref, so events see the
                        // running position across all threads rather than this thread's own count.
                        // Other threads may change it while this call runs.
                        result = ValidateEmail(emailData.TotalRows, ref parameters.totalValidated, emailData.Rows, email, emailData.DataReader, emailData.DataRow, threadId, null);

                        // A handler that cancels stops the whole pool, because threadStopped is
                        // shared and every worker checks it before taking the next item.
                        if (result == ValidationLevel.Cancelled)
                            parameters.threadStopped = true;
                        else if (result == ValidationLevel.Success) 
                        {
                            Interlocked.Increment(ref parameters.totalLiveEmail);
                            totalLiveEmail++;
                        }

                        totalValidated++;
                        Interlocked.Increment(ref parameters.lastTotalValidated);
                    }

                    // Advanced for every item taken, including blank ones. lastTotalValidated and
                    // the local counter count only non-blank addresses that were actually
                    // validated.
                    Interlocked.Increment(ref parameters.totalValidated);
                }
            }
            catch (Exception ex)
            {
                // A thread abort is not recorded as a run error, so the completion report still
                // follows with exception left as it was.
                if (!(ex is System.Threading.ThreadAbortException))
                {
                    // Only the most recent failing thread's exception is kept, because all threads
                    // write the same field.
                    parameters.exception = ex;
                    parameters.threadStopped = true;
                }
            }

            // Report finished
            EmailValidatorThreadInfo ti;
            // Completion is reported under the same lock the data getters use. This keeps
            // totalCompletedThreads and the threadsInfo slots consistent, and it means exactly one
            // thread, the last to finish, raises ThreadsCompleted and signals the waiter.
            lock(parameters)
            {
                ti = new EmailValidatorThreadInfo(threadId, parameters.exception, parameters.threadStopped);
                // Slots are filled in the order threads finish, not by threadId. With 3 threads,
                // the thread that finishes first lands in slot 0 whatever its id.
                parameters.threadsInfo[parameters.totalCompletedThreads++] = ti;

                OnThreadCompleted(new EmailValidatorThreadCompletedEventArgs(threadId, parameters.exception, parameters.threadStopped, totalValidated, totalLiveEmail));

                // If all threads finished then call event ThreadsCompleted
                if (parameters.totalCompletedThreads == parameters.totalThreads)
                {
                    OnThreadsCompleted(new EmailValidatorThreadsCompletedEventArgs(parameters.threadsInfo, parameters.lastTotalValidated, parameters.totalLiveEmail));
                    parameters.threadFinished.Set();
                }
            }
        }

        private delegate EmailData EmailValidatedMethod(EmailValidatedObject parameters);

        private delegate void EmailValidatedMethodDelegate(int threadId, EmailValidatedObject parameters);

        private static void MultiThreadsValidateEmailThreadCallback(IAsyncResult ar) 
        {
            EmailValidatedMethodDelegate asyncMehod = (EmailValidatedMethodDelegate)ar.AsyncState;
            // EndInvoke pairs each BeginInvoke. Worker exceptions are caught inside the worker, so
            // this does not normally rethrow.
            asyncMehod.EndInvoke(ar);
        }

        /// <summary>
        /// Shared launcher for all multi-thread overloads. It starts the given number of workers on
        /// pooled threads through delegate BeginInvoke, all sharing one EmailValidatedObject that
        /// holds the cursor, the counters and the completion event.
        /// </summary>
        private void MultiThreadsValidateEmailsWithMethod(int threads, EmailValidatedMethod method, object dataSource, object userState, bool asynchronous)
        {
            // Clearing the flag here means a Cancel issued before this call has no effect on the
            // new run.
            this.mCanceled = false;

            // Reports the name "list" whatever the source type is.
            if (dataSource == null) throw new ArgumentNullException("list");
            if (threads <= 0) throw new ArgumentOutOfRangeException("threads");

            int i;
            EmailValidatedObject parameters = new EmailValidatedObject(method, dataSource, userState, threads);

            for (i = 0; i < threads; i++)
            {
                EmailValidatedMethodDelegate asyncMethod = new EmailValidatedMethodDelegate(EmailValidationThreadMethod);
                // The delegate itself is passed as the state object so that the callback can call
                // EndInvoke on the same instance.
                asyncMethod.BeginInvoke(i, parameters, new AsyncCallback(MultiThreadsValidateEmailThreadCallback), asyncMethod);
            }

            // Wait for finish?
            if (!asynchronous)
            {
                // In synchronous mode the caller blocks until the last worker sets threadFinished,
                // and the event is closed only after that. In asynchronous mode the call returns
                // at once and the event is left open.
                parameters.WaitFinish();
                parameters.Dispose();
            }
        }

        private static EmailValidator.EmailData GetEmailDataFromList(EmailValidatedObject parameters)
        {
            IList list = (IList)parameters.dataSource;

            int total = list.Count;
            string email;
            int emailIndex;

            // Critical section 
            lock (parameters)
            {
                emailIndex = parameters.emailIndex;
                // The index is read and advanced inside the lock so that no two threads get the
                // same item. Once the index reaches Count, every later call returns null, and that
                // ends each worker.
                email = emailIndex >= total ? null : (string)list[parameters.emailIndex++];
            }

            // The index returned is the one claimed, not the advanced value. For a list of 5 items
            // the last claim reports index 4.
            return new EmailValidator.EmailData(total, emailIndex, email);
        }

        /// <summary>
        /// Validate emails using multi-threads
        /// </summary>
        /// <param name="emailAddresses"></param>
        /// <param name="delimiters"></param>
        /// <param name="threads"></param>
        /// <param name="asynchronous"></param>
        public void MultiThreadsValidateEmails(string emailAddresses, char[] delimiters, int threads, bool asynchronous)
        {
            if (emailAddresses == null) throw new ArgumentNullException("emailAddresses");

            // Adjacent delimiters produce empty entries. Workers skip them after trimming, but
            // they still count toward the list size.
            string[] values = emailAddresses.Split(delimiters);
            MultiThreadsValidateEmails((IList)values, threads, asynchronous);
        }

        /// <summary>
        /// Validate emails using multi-threads
        /// </summary>
        /// <param name="emails"></param>
        /// <param name="threads"></param>
        /// <param name="asynchronous"></param>
        public void MultiThreadsValidateEmails(string emails, int threads, bool asynchronous)
        {
            MultiThreadsValidateEmails(emails, new char[]{',', ';', '\r', '\n'}, threads, asynchronous);
        }

        /// <summary>
        /// Validate emails using multi-threads
        /// </summary>
        /// <param name="list"></param>
        /// <param name="threads"></param>
        /// <param name="asynchronous"></param>
        public void MultiThreadsValidateEmails(IList list, int threads, bool asynchronous)
        {
            MultiThreadsValidateEmailsWithMethod( threads, GetEmailDataFromList, list, null, asynchronous);
        }

        private static EmailValidator.EmailData GetEmailDataFromDataTable(EmailValidatedObject parameters)
        {
            DataRowCollection rows = ((DataTable)parameters.dataSource).Rows;
            int total = rows.Count;
            int emailIndex;
            DataRow dataRow;

            // Critical section 
            lock (parameters)
            {
                emailIndex = parameters.emailIndex;
                // Same claim-under-lock rule as the list getter, applied to data table rows.
                dataRow = emailIndex >= rows.Count ? null : rows[parameters.emailIndex++];
            }

            // For data tables, userState carries the boxed column index chosen by the caller. The
            // cell is converted to text, so an empty cell gives a blank entry that is skipped.
            return new EmailValidator.EmailData(total, emailIndex, dataRow != null ? dataRow[(int)parameters.userState].ToString() : null, dataRow);
        }

        /// <summary>
        /// Validate data in a DataTable using multi-threads
        /// </summary>
        /// <param name="validateDataTable">DataTable containing emails for validation</param>
        /// <param name="emailColumnName">the name of the email column</param>
        /// <param name="threads"></param>
        /// <param name="asynchronous"></param>
        public void MultiThreadsValidateEmails(DataTable validateDataTable, string emailColumnName, int threads, bool asynchronous)
        {
            if (validateDataTable == null) throw new ArgumentNullException("validateDataTable");

            int emailColumnIndex;
            if (!string.IsNullOrEmpty(emailColumnName))
            {
                emailColumnIndex = validateDataTable.Columns.IndexOf(emailColumnName);
                if (emailColumnIndex == -1) throw new EmailValidatorException(EmailValidatorExceptionStatus.ColumnNameIsNotFoundInDataTable, emailColumnName);
            }
            else
            {
                // With no column name, the first column is used. A table with no columns is
                // rejected before any thread starts.
                emailColumnIndex = validateDataTable.Columns.Count > 0 ? 0 : -1;
                if (emailColumnIndex == -1) throw new EmailValidatorException(EmailValidatorExceptionStatus.DataTableNoDataColumn);
            }

            // The column index travels as userState and is read back by GetEmailDataFromDataTable.
            MultiThreadsValidateEmailsWithMethod(threads, GetEmailDataFromDataTable, validateDataTable, emailColumnIndex, asynchronous);
        }

        /// <summary>
        /// Validate data in a DataTable using multi-threads
        /// </summary>
        /// <param name="validateDataTable">DataTable containing emails for validation</param>
        /// <param name="threads"></param>
        /// <param name="asynchronous"></param>
        public void MultiThreadsValidateEmails(DataTable validateDataTable, int threads, bool asynchronous)
        {
            MultiThreadsValidateEmails(validateDataTable, default(string), threads, asynchronous);
        }

        /// <summary>
        /// Validate data in a DataSet using multi-threads
        /// </summary>
        /// <param name="validateDataSet">DataSet containing emails for validation</param>
        /// <param name="emailListTableName">the name of the data table in a DataSet which contains email values for validation</param>
        /// <param name="emailColumnName">the name of the email column</param>
        /// <param name="threads"></param>
        /// <param name="asynchronous"></param>
        public void MultiThreadsValidateEmails(DataSet validateDataSet, string emailListTableName, string emailColumnName, int threads, bool asynchronous)
        {
            if (validateDataSet == null) throw new ArgumentNullException("validateDataSet");

            DataTable validateDataTable;
            if (!string.IsNullOrEmpty(emailListTableName))
            {
                validateDataTable = validateDataSet.Tables[emailListTableName];
                if (validateDataTable == null) throw new EmailValidatorException(EmailValidatorExceptionStatus.TableNameIsNotFoundInDataSet, emailListTableName);
            }
            else
            {
                // With no table name, the first table in the set is used.
                validateDataTable = validateDataSet.Tables.Count > 0 ? validateDataSet.Tables[0] : null;
                if (validateDataTable == null) throw new EmailValidatorException(EmailValidatorExceptionStatus.DataSetNoDataTable);
            }

            MultiThreadsValidateEmails(validateDataTable, emailColumnName, threads, asynchronous);
        }

        /// <summary>
        /// Validate data in a DataSet using multi-threads
        /// </summary>
        /// <param name="validateDataSet">DataSet containing emails for validation</param>
        /// <param name="threads"></param>
        /// <param name="asynchronous"></param>
        public void MultiThreadsValidateEmails(DataSet validateDataSet, int threads, bool asynchronous)
        {
            MultiThreadsValidateEmails(validateDataSet, default(string), default(string), threads, asynchronous);
        }

        /// <summary>
        /// Validate emails from a text file using multiple-threads
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="delimiters"></param>
        /// <param name="threads"></param>
        /// <param name="asynchronous"></param>
        public void MultiThreadsValidateTextFile(string filePath, char[] delimiters, int threads, bool asynchronous)
        {
            // The whole file is read into memory before splitting, and the reader is closed before
            // validation starts.
            StreamReader reader =  File.OpenText(filePath);
            string emailList = reader.ReadToEnd();
            reader.Close();

            if (emailList != null) MultiThreadsValidateEmails(emailList, delimiters, threads, asynchronous);
        }

        /// <summary>
        /// Validate emails from a text file using multiple-threads
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="threads"></param>
        /// <param name="asynchronous"></param>
        public void MultiThreadsValidateTextFile(string filePath, int threads, bool asynchronous)
        {
            // CR is not among these separators. On Windows line endings each address keeps a
            // trailing '\r', which the default RemoveChars trims before validation.
            MultiThreadsValidateTextFile(filePath, new char[]{',', ';', '\n'}, threads, asynchronous);
        }

        #region EmailValidator Properties

        /// <summary>
        /// Gets a reference to an instance of EmailValidatorLocalizationSettings class. 
        /// This class contains string settings required by the EmailValidator component for localization.
        /// </summary>
        public EmailValidatorLocalizationSettings LocalizationSettings
        {
            get 
            {
                // Created on first read, so callers never see null.
                if (localizationSettings == null) localizationSettings = new EmailValidatorLocalizationSettings();
                return localizationSettings;
            }
        }

        /// <summary>
        /// Gets a reference to an instance of BlackList class. This class represents a collection of blacklisted words. 
        /// </summary>
        public UltimateStringCollection BlackList
        {
            get
            {
                if (blackList == null) blackList = new UltimateStringCollection();
                return blackList;
            }
        }

        /// <summary>
        /// Gets a reference to an instance of WhiteList class. This class represents a collection of white-listed words. 
        /// </summary>
        public UltimateStringCollection WhiteList
        {
            get
            {
                if (whiteList == null) whiteList = new UltimateStringCollection();
                return whiteList;
            }
        }

        /// <summary>
        /// Gets or sets the TextWriter used for writing email validation logs.
        /// </summary>
        public TextWriter Logger
        {
            get
            {
                return logger;
            }
            set
            {
                logger = value;
            }
        }

        /// <summary>
        /// Gets a reference to an instance of UltimateStringCollection class. 
        /// This class represents a collection of DNS servers. Each element of the array represents a DNS server. 
        /// If this property is not set, the DNS servers of the operating system are used.
        /// Here is a list of some DNS servers which you can use:
        /// Google	["8.8.8.8, 8.8.4.4"]
        /// OpenDNS	["208.67.222.222, 208.67.222.220, 208.67.220.220, 208.67.220.222"}
        /// Level 3	["209.244.0.3, 209.244.0.4"]
        /// </summary>
        public UltimateStringCollection DnsServers 
        {
            get
            {
                // Filled from the operating system on first read. If that lookup throws, the
                // collection stays empty and the error is swallowed, and later reads do not retry.
                if(dnsServers == null) 
                {
                    dnsServers = new UltimateStringCollection();
                    try
                    {
                        foreach (string dns in DnsResolver.GetOSDnsServers())
                        {
                            dnsServers.Add(dns);
                        }
                    }
                    catch
                    {
                    }
                }
                    
                return dnsServers;
            }
        }

        /// <summary>
        /// Gets or sets a value specifying whether the component chooses the DNS server randomly
        /// </summary>
        public bool UseRandomDnsServer
        {
            get
            {
                return useRandomDnsServer;
            }
            set
            {
                useRandomDnsServer = value;
            }
        }

        /// <summary>
        /// Gets or sets a value specifying whether the component performs deep mailbox checking.
        /// </summary>
        public bool DeepMailboxCheck
        {
            get
            {
                return deepMailboxCheck;
            }
            set
            {
                deepMailboxCheck = value;
            }
        }

        /// <summary>
        /// Gets or sets the characters which will be removed before validating email
        /// </summary>
        public char[] RemoveChars
        {
            get
            {
                return this.valuesToRemove;
            }
            set
            {
                this.valuesToRemove = value;
            }
        }

        /// <summary>
        /// Gets or sets the DNS timeout, in milliseconds.
        /// </summary>
        public int DnsTimeout
        {
            get
            {
                return dnsTimeout;
            }
            set
            {
                dnsTimeout = value;
            }
        }

        /// <summary>
        /// Gets or sets a regular expression that is used to verify email syntax
        /// </summary>
        public string EmailSyntaxPattern
        {
            get 
            {
                return emailSyntaxPattern; 
            }
            set 
            {
                emailSyntaxPattern = value; 
            }
        }

        /// <summary>
        /// Gets or sets mail exchange record cache timeout (in minutes)
        /// </summary>
        public int MailExchangeRecordCacheTimeout
        {
            get 
            {
                // Returns the Minutes component of the stored TimeSpan, so a value set as 90 reads
                // back as 30.
                return mailExchangeRecordCacheTimeout.Minutes; 
            }
            set 
            {
                mailExchangeRecordCacheTimeout = TimeSpan.FromMinutes(value); 
            }
        }

        /// <summary>
        /// This is the host name sent in the helo SMTP command
        /// </summary>
        public string SmtpHeloDomain
        {
            get { return smtpHeloDomain; }
            set { smtpHeloDomain = value; }
        }

        /// <summary>
        /// This is the email address sent in the MAIL FROM SMTP command
        /// </summary>
        public string SmtpFromEmail
        {
            get { return smtpFromEmail; }
            set { smtpFromEmail = value; }
        }

        /// <summary>
        /// Gets or sets the SMTP port.
        /// </summary>
        public int SmtpPort
        {
            get
            {
                return this.smtpPort;
            }
            set
            {
                this.smtpPort = value;
            }
        }

        /// <summary>
        /// Gets or sets the SMTP timeout.
        /// </summary>
        public int SmtpTimeout
        {
            get
            {
                return this.smtpTimeout;
            }
            set
            {
                this.smtpTimeout = value;
            }
        }

        /// <summary>
        /// Gets or sets the SMTP transcript of last email validation process.
        /// </summary>
        public string SmtpTranscript
        {
            get
            {
                lock (this.smtpTranscript) return this.smtpTranscript.ToString();
            }
            set
            {
                // Setting replaces the buffer, so assigning an empty string starts a fresh
                // transcript.
                this.smtpTranscript = new StringBuilder(value);
            }
        }

        /// <summary>
        /// Gets or sets a boolean value that controls whether the cache for mail exchange records is used.
        /// If the UseMailExchangeRecordCache is set to False, the cache for mail exchange records is not created or used.
        /// The cache is cleared when the timeout set by the MailExchangeRecordCacheTimeout property has passed.
        /// </summary>
        public bool UseMailExchangeRecordCache
        {
            get
            {
                return useMailExchangeRecordCache;
            }
            set
            {
                useMailExchangeRecordCache = value;
            }
        }

        /// <summary>
        /// Gets or sets the validation level
        /// </summary>
        public ValidationLevel ValidationLevel
        {
            get
            {
                return validationLevel;
            }
            set
            {
                validationLevel = value;
            }
        }

        /// <summary>
        /// Gets or sets the proxy type
        /// </summary>
        public ProxyType ProxyType
        {
            get
            {
                return proxyType;
            }
            set
            {
                proxyType = value;
            }
        }

        /// <summary>
        /// Gets or sets the proxy connection authentication method.
        /// </summary>
        public ProxyHttpConnectAuthMethod ProxyHttpConnectAuthMethodMethod
        {
            get
            {
                return proxyHttpConnectAuthMethodMethod;
            }
            set
            {
                proxyHttpConnectAuthMethodMethod = value;
            }
        }

        /// <summary>
        /// Gets or sets the proxy host.
        /// </summary>
        public string ProxyHost
        {
            get
            {
                return proxyHost;
            }
            set
            {
                proxyHost = value;
            }
        }

        /// <summary>
        /// Gets or sets the proxy port.
        /// </summary>
        public int ProxyPort
        {
            get
            {
                return proxyPort;
            }
            set
            {
                proxyPort = value;
            }
        }

        /// <summary>
        /// Gets or sets the proxy user name.
        /// </summary>
        public string ProxyUserName
        {
            get
            {
                return proxyUserName;
            }
            set
            {
                proxyUserName = value;
            }
        }

        /// <summary>
        /// Gets or sets the proxy password.
        /// </summary>
        public string ProxyPassword
        {
            get
            {
                return proxyPassword;
            }
            set
            {
                proxyPassword = value;
            }
        }

        /// <summary>
        /// Gets or sets the proxy domain.
        /// </summary>
        public string ProxyDomain
        {
            get
            {
                return proxyDomain;
            }
            set
            {
                proxyDomain = value;
            }
        }

        #endregion

        /// <summary>
        /// Validate one email
        /// </summary>
        /// <param name="emailAddress">email address for validation</param>
        /// <returns>the validation level of the email address
        /// </returns>
        public ValidationLevel Validate(string emailAddress)
        {
            if (emailAddress == null) throw new ArgumentNullException("emailAddress");

            // -1 marks a standalone call with no batch position. The event then reports 1 as the
            // count.
            mCanceled = false;
            int totalValidated = -1;
            emailAddress = emailAddress.Trim(valuesToRemove);
            return ValidateEmail(-1, ref totalValidated, -1, emailAddress, null, null, 0, null);
        }

        /// <summary>
        /// Core check for one address, run in stages: syntax, black and white lists, MX lookup,
        /// SMTP connection, then mailbox. It stops at the first failing stage or at the configured
        /// ValidationLevel. It returns the last stage reached, Success when every stage requested
        /// passed, or Cancelled and Skipped from the handlers.
        /// </summary>
        private ValidationLevel ValidateEmail(int totalRows, ref int totalValidated, int rows, string email, IDataReader dataReader, DataRow dataRow, int threadId, AsyncOperation asyncOp)
        {
            // The shared cancel flag is cleared when a run starts, not per address, so a Cancel
            // reaches every thread of the run.
            
            EmailValidatingEventArgs e = new EmailValidatingEventArgs(asyncOp, threadId, totalRows, totalValidated, rows, email, dataReader, dataRow);
            OnEmailValidating(e);
            // The validating handler can stop the whole batch or skip this one address before any
            // network work is done. Neither case raises EmailValidated.
            if (e.Cancel) return ValidationLevel.Cancelled;
            if (e.Skipped) return ValidationLevel.Skipped;
            // With the level set to Success, no checks run and every address is reported as
            // Success without an EmailValidated event.
            if (ValidationLevel == ValidationLevel.Success) return ValidationLevel.Success;

            Exception exception = null;
            bool result = false;
            // This local shadows the property of the same name. Unqualified ValidationLevel below
            // refers to the configured target level, while validationLevel records how far this
            // address got.
            ValidationLevel validationLevel = ValidationLevel.Syntax;
            // Start time for the EmailValidated event. The end time is taken after all stages have
            // finished.
            DateTime dateTimeValidated = DateTime.Now;
            SmtpConnection conn = null;
            SmtpMailboxChecker helperConn = null;
            EmailValidatedEventArgs eva;

            try
            {
                // fill from address of SMTP 
                if (string.IsNullOrEmpty(smtpFromEmail)) smtpFromEmail = email;

                // fill HELO host name of SMTP
                if (string.IsNullOrEmpty(smtpHeloDomain)) smtpHeloDomain = Dns.GetHostName();

                MessageLoggingDelegate msgLogging = OnMessageLoggingOfValidating;
                Regex regEx;
                string domain;
                MailExchangeRecord[] mers;

                #region Syntax

                email = email.Trim();

                // Clear the mail exchange record cache if it has timed out
                CheckMailExchangeRecordCacheTimeout();

                msgLogging(threadId, string.Format(LocalizationSettings.ValidatingEmailStartedString, email), false, asyncOp);

                msgLogging(threadId, string.Format(LocalizationSettings.CheckingEmailSyntaxString), false, asyncOp);

                if (!(result = IsEmailSyntaxCorrect(email)))
                {
                    msgLogging(threadId, string.Format(LocalizationSettings.EmailSyntaxIsNotCorrectString, email), false, asyncOp);
                }

                OnProgress(new EmailValidatorProgressEventArgs(asyncOp, threadId, totalRows, totalValidated, rows, email, dataReader, dataRow, ValidationLevel.Syntax, result));

                msgLogging(threadId, string.Format(LocalizationSettings.CheckingEmailSyntaxCompletedString), false, asyncOp);
                #endregion

                // Later stages run only if the earlier one passed and the target level asks for
                // more.
                if (result && ValidationLevel != ValidationLevel.Syntax)
                {
                    #region Black and white list
                    msgLogging(threadId, string.Format(LocalizationSettings.CheckingInEmailListsString), false, asyncOp);

                    validationLevel = ValidationLevel.Lists;

                    // check whether the email's account is in the black list
                    if(result = BlackList.CheckWildcards(email) >= 0) 
                    {
                        msgLogging(threadId, string.Format(LocalizationSettings.FoundInBlackListString, email), false, asyncOp);
                    }

                    if (result) 
                    {
                        // check whether the email's account is is not in the white list
                        if(!(result = WhiteList.CheckWildcards(email) >= 0)) 
                        {
                            msgLogging(threadId, string.Format(LocalizationSettings.NotFoundInWhiteListString, email), false, asyncOp);
                        }
                    }
                    else
                        result = true;

                    OnProgress(new EmailValidatorProgressEventArgs(asyncOp, threadId, totalRows, totalValidated, rows, email, dataReader, dataRow, ValidationLevel.Lists, result));

                    msgLogging(threadId, string.Format(LocalizationSettings.CheckingInEmailListsCompletedString), false, asyncOp);
                    #endregion

                    if (result && ValidationLevel != ValidationLevel.Lists)
                    {
                        #region Cancelled?
                        if (mCanceled) throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                        #endregion

                        #region MX records

                        msgLogging(threadId, string.Format(LocalizationSettings.MailExchangeRecordValidationStartedString), false, asyncOp);

                        validationLevel = ValidationLevel.MailExchangeRecords;

                        regEx = new Regex("(?<user>[^@]+)@(?<host>.+)");
                        domain = regEx.Match(email).Groups["host"].Value;
                        mers = GetMailExchangeRecords(domain);

                        msgLogging(threadId, string.Format(LocalizationSettings.MailExchangeRecordValidationCompletedString, email), false, asyncOp);

                        // The MX stage is always reported as passed, even when the lookup returns
                        // nothing. An empty answer leads to a direct connection instead of a
                        // failure.
                        OnProgress(new EmailValidatorProgressEventArgs(asyncOp, threadId, totalRows, totalValidated, rows, email, dataReader, dataRow, ValidationLevel.MailExchangeRecords, true));
                        #endregion

                        #region If there is no MX record

                        // With no MX record, the domain itself is tried as the mail host, and the
                        // connection stage runs regardless of the target level.
                        if (mers == null || mers.Length == 0)
                        {
                            #region Cancelled?
                            if (mCanceled) throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                            #endregion

                            result = false;

                            msgLogging(threadId, string.Format(LocalizationSettings.ConnectingToString, domain), false, asyncOp);

                            validationLevel = ValidationLevel.SmtpConnection;

                            helperConn = new SmtpMailboxChecker(this, smtpHeloDomain, smtpFromEmail, smtpPort, smtpTimeout, deepMailboxCheck);
                            conn = helperConn.CreateSmtpConnection(threadId, domain, msgLogging, asyncOp);

                            #region Cancelled?
                            if (mCanceled) throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                            #endregion

                            if (conn != null)
                            {
                                result = true;

                                OnProgress(new EmailValidatorProgressEventArgs(asyncOp, threadId, totalRows, totalValidated, rows, email, dataReader, dataRow, ValidationLevel.SmtpConnection, true));

                                // These comparisons depend on the enum values being ordered by
                                // stage, with Mailbox above SmtpConnection and SmtpConnection
                                // above MailExchangeRecords.
                                if (ValidationLevel > ValidationLevel.SmtpConnection)
                                {
                                    msgLogging(threadId, string.Format(LocalizationSettings.MailboxValidationStartedString), false, asyncOp);
                                    validationLevel = ValidationLevel.Mailbox;

                                    // check whether the mailbox exists
                                    result = helperConn.CheckRecipient(asyncOp, conn, email, msgLogging, threadId);

                                    if (result)
                                        msgLogging(threadId, string.Format(LocalizationSettings.MailboxValidString, email), false, asyncOp);
                                    else
                                        msgLogging(threadId, string.Format(LocalizationSettings.MailboxInvalidString, email), false, asyncOp);

                                    msgLogging(threadId, string.Format(LocalizationSettings.MailboxValidationCompletedString), false, asyncOp);

                                    OnProgress(new EmailValidatorProgressEventArgs(asyncOp, threadId, totalRows, totalValidated, rows, email, dataReader, dataRow, ValidationLevel.Mailbox, result));
                                }

                                conn.Close();
                                // Cleared after closing so the finally block does not close the
                                // connection a second time.
                                conn = null;
                            }
                            else
                                msgLogging(threadId, string.Format(LocalizationSettings.ConnectionToFailedString, domain), false, asyncOp);
                        }

                        #endregion

                        #region If there are MX records

                        else
                        {
                            #region Cancelled?
                            if (mCanceled) throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                            #endregion

                            if (ValidationLevel > ValidationLevel.MailExchangeRecords)
                            {
                                msgLogging(threadId, string.Format(LocalizationSettings.SmtpValidationStartedString), false, asyncOp);

                                validationLevel = ValidationLevel.SmtpConnection;
                                // MX hosts are tried in the order returned. The first host that
                                // accepts a connection decides the result, and the loop breaks
                                // after it whether the mailbox check passed or failed.
                                foreach (MailExchangeRecord mer in mers)
                                {
                                    #region Cancelled?
                                    if (mCanceled) throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                                    #endregion

                                    msgLogging(threadId, string.Format(LocalizationSettings.ConnectingToString, mer.ExchangeName), false, asyncOp);

                                    helperConn = new SmtpMailboxChecker(this, smtpHeloDomain, smtpFromEmail, SmtpPort, smtpTimeout, deepMailboxCheck);
                                    conn = helperConn.CreateSmtpConnection(threadId, mer.ExchangeName, msgLogging, asyncOp);

                                    #region Cancelled?
                                    if (mCanceled) throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                                    #endregion

                                    if (conn != null)
                                    {
                                        result = true;
                                        OnProgress(new EmailValidatorProgressEventArgs(asyncOp, threadId, totalRows, totalValidated, rows, email, dataReader, dataRow, ValidationLevel.SmtpConnection, true));

                                        if (ValidationLevel > ValidationLevel.SmtpConnection)
                                        {
                                            msgLogging(threadId, string.Format(LocalizationSettings.MailboxValidationStartedString), false, asyncOp);
                                            validationLevel = ValidationLevel.Mailbox;

                                            // check whether the mailbox exists
                                            if (helperConn.CheckRecipient(asyncOp, conn, email, msgLogging, threadId))
                                            {
                                                // Reaching the connection without a mailbox check
                                                // leaves result true, as set on connecting.
                                                result = true;
                                                msgLogging(threadId, string.Format(LocalizationSettings.MailboxValidString, email), false, asyncOp);
                                            }
                                            else
                                            {
                                                result = false;
                                                msgLogging(threadId, string.Format(LocalizationSettings.MailboxInvalidString, email), false, asyncOp);
                                            }

                                            msgLogging(threadId, string.Format(LocalizationSettings.MailboxValidationCompletedString), false, asyncOp);

                                            OnProgress(new EmailValidatorProgressEventArgs(asyncOp, threadId, totalRows, totalValidated, rows, email, dataReader, dataRow, ValidationLevel.Mailbox, result));
                                        }

                                        conn.Close();
                                        conn = null;
                                        break;
                                    }
                                    else
                                    {
                                        OnProgress(new EmailValidatorProgressEventArgs(asyncOp, threadId, totalRows, totalValidated, rows, email, dataReader, dataRow, ValidationLevel.SmtpConnection, false));
                                        msgLogging(threadId, string.Format(LocalizationSettings.ConnectionToFailedString, domain), false, asyncOp);
                                    }

                                    // Reached only when a host could not be connected. If every
                                    // host fails, the address ends with result false at the
                                    // SmtpConnection stage.
                                    result = false;
                                }

                                msgLogging(threadId, string.Format(LocalizationSettings.SmtpValidationCompletedString), false, asyncOp);
                            }
                        }
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                exception = ex;
                OnProgress(new EmailValidatorProgressEventArgs(asyncOp, threadId, totalRows, totalValidated, rows, email, dataReader, dataRow, validationLevel, false));
            }
            finally
            {
                // Closes a connection left open when an exception stopped the stages part-way
                // through.
                if (conn != null) conn.Close();
            }

            OnMessageLoggingOfValidating(threadId, string.Format(LocalizationSettings.ValidatingEmailCompletedString, email), false, asyncOp);

            // Success replaces the stage only when the last check passed and nothing threw.
            // Otherwise the reported level names the stage where checking stopped.
            if (result && exception == null) 
                validationLevel = ValidationLevel.Success;

            // A final summary progress event is raised only for the last row of a batch with a
            // known size. For 10 rows that is when totalValidated is 9.
            if (totalRows != -1 && totalValidated == totalRows - 1) 
                OnProgress(new EmailValidatorProgressEventArgs(asyncOp, threadId, totalValidated, result));
            
            // The count in the event is one-based. A single address, passed in with -1, reports 1.
            eva = new EmailValidatedEventArgs(asyncOp, threadId, totalRows,  totalValidated >= 0 ? totalValidated + 1 : 1, rows, email, dataReader, dataRow, validationLevel, exception, dateTimeValidated, DateTime.Now);
            // The transcript carries everything logged since it was last reset, not just this
            // address.
            eva.mSmtpTranscript = this.SmtpTranscript;
            OnEmailValidated(eva);

            // A validated handler can still cancel after the fact. Batch loops treat Cancelled as
            // the signal to stop.
            return eva.Cancel ? ValidationLevel.Cancelled : validationLevel;
        }

        /// <summary>
        /// Validate emails from a file
        /// </summary>
        /// <param name="filePath">filepath containing emails</param>
        /// <param name="delimiters">delimiters that separate emails</param>
        public void ValidateTextFile(string filePath, char[] delimiters)
        {
            ValidateTextFile(filePath, delimiters, null);
        }

        private void ValidateTextFile(string filePath, char[] delimiters, AsyncOperation asyncOp)
        {
            StreamReader reader =  File.OpenText(filePath);
            string emailList = reader.ReadToEnd();
            reader.Close();

            // Blank entries produced by the split are skipped by the list loop after trimming.
            if (emailList != null) ValidateEmails(emailList.Split(delimiters), asyncOp);
        }

        /// <summary>
        /// Validate emails from a file
        /// </summary>
        /// <param name="filePath">filepath containing emails</param>
        public void ValidateTextFile(string filePath)
        {
            ValidateTextFile(filePath, new char[]{',', ';', '\r', '\n'});
        }

        /// <summary>
        /// Validate a list of emails
        /// </summary>
        /// <param name="list">a list of emails</param>
        public void ValidateEmails(IList list)
        {
            ValidateEmails(list, null);
        }

        private void ValidateEmails(IList list, AsyncOperation asyncOp)
        {
            mCanceled = false;
            if (list == null) throw new ArgumentNullException("list");

            int i = 0;
            foreach (object email in list)
            {
                #region Cancelled?
                if (mCanceled) throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                #endregion

                // A null list element throws here. That ends the loop and propagates to the
                // caller.
                string emailValue = email.ToString();
                emailValue = emailValue.Trim(valuesToRemove);
                // The row counter goes in by ref and as the row index. It is advanced for blank
                // entries too, so positions match the list indexes.
                if (!string.IsNullOrEmpty(emailValue) && ValidateEmail(list.Count, ref i, i, emailValue, null, null, 0, asyncOp) == ValidationLevel.Cancelled)
                {
                    return;
                }

                i++;
            }
        }

        /// <summary>
        /// Validate emails
        /// </summary>
        /// <param name="emailAddresses">emails to validate</param>
        /// <param name="delimiters">delimiters for emails</param>
        public void ValidateEmails(string emailAddresses, char[] delimiters)
        {
            if (emailAddresses == null) throw new ArgumentNullException("emailAddresses");
            if (delimiters == null) throw new ArgumentNullException("delimiters");

            string[] values = emailAddresses.Split(delimiters);
            ValidateEmails(values, null);
        }

        /// <summary>
        /// Validate emails
        /// </summary>
        /// <param name="emails">emails to validate</param>
        public void ValidateEmails(string emails)
        {
            ValidateEmails(emails, new char[]{',', ';', '\r', '\n'});
        }

        /// <summary>
        /// Validate emails that are contained in a data set
        /// </summary>
        /// <param name="validateDataSet">A DataSet should be validated. The validateDataTable.Columns collection must contain column with data for validation.</param>
        /// <param name="emailListTableName">name of the table containing emails</param>
        /// <param name="emailColumnName">name of the column containing emails</param>
        public void ValidateEmails(DataSet validateDataSet, string emailListTableName, string emailColumnName)
        {
            if (validateDataSet == null) throw new ArgumentNullException("validateDataSet");
            ValidateEmails(validateDataSet, emailListTableName, emailColumnName, null);
        }

        private void ValidateEmails(DataSet validateDataSet, string emailListTableName, string emailColumnName, AsyncOperation asyncOp)
        {
            DataTable validateDataTable;
            if (!string.IsNullOrEmpty(emailListTableName))
            {
                validateDataTable = validateDataSet.Tables[emailListTableName];
                if (validateDataTable == null) throw new EmailValidatorException(EmailValidatorExceptionStatus.TableNameIsNotFoundInDataSet, emailListTableName);
            }
            else
            {
                validateDataTable = validateDataSet.Tables.Count > 0 ? validateDataSet.Tables[0] : null;
                if (validateDataTable == null) throw new EmailValidatorException(EmailValidatorExceptionStatus.DataSetNoDataTable);
            }

            ValidateEmails(validateDataTable, emailColumnName, asyncOp);
        }

        /// <summary>
        /// Validate emails that are contained in a data set
        /// </summary>
        /// <param name="validateDataSet">data for validation. The validateDataTable.Columns collection must contain column with data for validation.</param>
        public void ValidateEmails(DataSet validateDataSet)
        {
            ValidateEmails(validateDataSet, null,  null);
        }

        /// <summary>
        /// Validate emails that are contained in a data table
        /// </summary>
        /// <param name="validateDataTable">data for validation. The Columns collection must contain column with data for validation.</param>
        /// <param name="emailColumnName">name of the column containing emails</param>
        public void ValidateEmails(DataTable validateDataTable, string emailColumnName)
        {
            if (validateDataTable == null) throw new ArgumentNullException("validateDataTable");
            ValidateEmails(validateDataTable, emailColumnName, null);
        }

        private void ValidateEmails(DataTable validateDataTable, string emailColumnName, AsyncOperation asyncOp)
        {
            int columnIndex;
            if (!string.IsNullOrEmpty(emailColumnName))
            {
                columnIndex = validateDataTable.Columns.IndexOf(emailColumnName);
                if (columnIndex == - 1) throw new EmailValidatorException(EmailValidatorExceptionStatus.ColumnNameIsNotFoundInDataTable, emailColumnName);
            }
            else
            {	
                columnIndex = validateDataTable.Columns.Count > 0 ? 0: -1;	
                if (columnIndex == - 1) throw new EmailValidatorException(EmailValidatorExceptionStatus.DataTableNoDataColumn);
            }

            mCanceled = false;
            int j = 0;
            int total = validateDataTable.Rows.Count;

            string email;
            foreach (DataRow emailRow in validateDataTable.Rows)
            {
                #region Cancelled?
                if (mCanceled) throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                #endregion

                email = emailRow[columnIndex].ToString();
                email = email.Trim(valuesToRemove);
                // Cancelled from a handler returns quietly, while the shared cancel flag throws
                // OperationAborted instead.
                if (!string.IsNullOrEmpty(email) && ValidateEmail(total, ref j, j, email, null, emailRow, 0, asyncOp) == ValidationLevel.Cancelled)
                {
                    return;
                }

                j++;
            }
        }

        /// <summary>
        /// Validate emails that are contained in a data table
        /// </summary>
        /// <param name="validateDataTable">data for validation. The Columns collection must contain column with data for validation.</param>
        public void ValidateEmails(DataTable validateDataTable)
        {
            ValidateEmails(validateDataTable, null);
        }

        /// <summary>
        /// Validate emails that are contained in a data reader
        /// </summary>
        /// <param name="validateDataReader">data for validation.</param>
        /// <param name="emailFieldName">name of the field containing emails</param>
        public void ValidateEmails(IDataReader validateDataReader, string emailFieldName)
        {
            if (validateDataReader == null) throw new ArgumentNullException("validateDataReader");
            ValidateEmails(validateDataReader, emailFieldName, null);
        }

        private void ValidateEmails(IDataReader validateDataReader, string emailFieldName, AsyncOperation asyncOp)
        {
            // Every batch path clears the flag at entry, so a Cancel from an earlier run does not
            // stop this one.
            mCanceled = false;

            int index;
            if (!string.IsNullOrEmpty(emailFieldName))
            {
                // GetOrdinal normally throws for an unknown name rather than returning -1, so the
                // check below may never fire.
                index = validateDataReader.GetOrdinal(emailFieldName);
                if (index == -1) throw new EmailValidatorException(EmailValidatorExceptionStatus.FieldNameIsNotFoundInDataReader, emailFieldName);
            }
            else
            {	
                if (validateDataReader.FieldCount == 0) throw new EmailValidatorException(EmailValidatorExceptionStatus.DataReaderNoFields);
                index = 0;
            }

            while (validateDataReader.Read())
            {
                #region Cancelled?
                if (mCanceled) throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                #endregion

                string email = validateDataReader.GetValue(index).ToString();
                email = email.Trim(valuesToRemove);
                if (!string.IsNullOrEmpty(email))
                {
                    // Reader rows have no known total or position, so each address is reported
                    // with -1 counts, and therefore as 1 of unknown.
                    int i = -1;
                    if (ValidateEmail(-1, ref i, -1, email, null, null, 0, asyncOp) == ValidationLevel.Cancelled)
                        return;
                }
            }
        }

        /// <summary>
        /// Validate emails that are contained in a data reader
        /// </summary>
        /// <param name="validateDataReader">data for validation.</param>
        public void ValidateEmails(IDataReader validateDataReader)
        {
            ValidateEmails(validateDataReader, null);
        }

        /// <summary>
        /// Get MX records for a domain name.
        /// </summary>
        /// <param name="domainName"></param>
        /// <returns></returns>
        public MailExchangeRecord[] GetMailExchangeRecords(string domainName)
        {
            if (domainName == null) 
                throw new ArgumentNullException("domainName");

            return GetMailExchangeRecordsFromCacheOrDns(domainName);
        }

        /// <summary>
        /// Returns MX records for the domain, taking them from the process-wide cache when enabled.
        /// A new resolver is built on each call from the current DNS settings.
        /// </summary>
        private MailExchangeRecord[] GetMailExchangeRecordsFromCacheOrDns(string domain)
        {
            MailExchangeRecord[] mers;

            var resolver = new DnsResolver();
            resolver.UseRandomDnsServer = useRandomDnsServer;
            // Reading DnsServers fills it from the operating system on first use, so the resolver
            // always gets a non-null collection.
            resolver.SetDnsServers(DnsServers);
            resolver.Timeout = dnsTimeout;

            if (useMailExchangeRecordCache)
            {
                // A placeholder entry with null records marks the domain as known but not yet
                // resolved. Only a non-null answer is served from the cache, so a null result is
                // looked up again next time.
                lock (mailExchangeRecordsCache)
                {
                    if (mailExchangeRecordsCache[domain] == null)
                    {
                        // Check and add are under the lock, but the lookup is not, so concurrent
                        // threads may both resolve the same domain.
                        var mer = new clsMailExchangeObjectClass();
                        mer.Name = domain;
                        mer.MailExchangeRecords = null;
                        mailExchangeRecordsCache.Add(mer);
                    }

                    mers = mailExchangeRecordsCache[domain].MailExchangeRecords;
                }

                if (mers == null)
                {
                    mers = resolver.DnsResolveMailExchangeRecords(domain);
                    lock (mailExchangeRecordsCache)
                    {
                        var entry = mailExchangeRecordsCache[domain];
                        if (entry != null) entry.MailExchangeRecords = mers;
                    }
                }

                return mers;
                
            }
            else
            {
                // With the cache off, every call goes to DNS and the cache is neither read nor
                // written.
                return resolver.DnsResolveMailExchangeRecords(domain);
            }
        }
        #endregion

        #region Asynchronous methods

        /// <summary>
        /// Single dispatcher for every async start. The args must be packed in the order each case
        /// reads them, and methodId must be one of the AsyncMethod values.
        /// </summary>
        private static object ExecuteAsyncMethod(object instance, AsyncOperation asyncOp, int methodId, params object[] args)
        {
            EmailValidator validator = (EmailValidator)instance;

            switch ((AsyncMethod)methodId)
            {
                case AsyncMethod.Validate:
                    validator.mCanceled = false;
                    int totalValidated = -1;
                    // Only the single-address path trims here. The batch paths trim each entry
                    // inside their loops.
                    string emailAddress = ((string)args[0]).Trim(validator.valuesToRemove);
                    return validator.ValidateEmail(-1, ref totalValidated, -1, emailAddress, null, null, 0, asyncOp);

                case AsyncMethod.ValidateTextFile:
                    validator.ValidateTextFile((string)args[0], (char[])args[1], asyncOp);
                    return null;

                case AsyncMethod.ValidateList:
                    validator.ValidateEmails((IList)args[0], asyncOp);
                    return null;

                case AsyncMethod.ValidateDataSet:
                    validator.ValidateEmails((DataSet)args[0], (string)args[1], (string)args[2], asyncOp);
                    return null;

                case AsyncMethod.ValidateDataTable:
                    validator.ValidateEmails((DataTable)args[0], (string)args[1], asyncOp);
                    return null;

                case AsyncMethod.ValidateDataReader:
                    validator.ValidateEmails((IDataReader)args[0], (string)args[1], asyncOp);
                    return null;

                case AsyncMethod.GetMailExchangeRecords:
                    return validator.GetMailExchangeRecordsFromCacheOrDns((string)args[0]);

                default:
                    throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, "EmailValidator"));
            }
        }

        AsyncOperation IAsyncComponent.CurrentAsyncOperation
        {
            get
            {
                return asyncOperation;
            }
            set
            {
                asyncOperation = value;
            }
        }

        /// <summary>
        /// Add or remove event handler that is called when an asynchronous validation of one email completes
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<ValidationLevel> ValidateCompleted;

        /// <summary>
        /// Raises the ValidateCompleted event.
        /// </summary>
        protected virtual void OnValidateCompleted(object sender, ExtendedAsyncCompletedEventArgs<ValidationLevel> e)
        {
            ExtendedAsyncCompletedEventHandler<ValidationLevel> handler = ValidateCompleted;

            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Validate one email asynchronously
        /// </summary>
        /// <param name="emailAddress">email address for validation</param>
        /// <param name="callback">method called when the validation completes</param>
        /// <param name="userState">user defined object</param>
        public ExtendedAsyncResult<ValidationLevel> ValidateAsync(string emailAddress, ExtendedAsyncCompletedEventHandler<ValidationLevel> callback, object userState)
        {
            if (emailAddress == null) throw new ArgumentNullException("emailAddress");

            return AsyncHelper.StartAsync<ValidationLevel>(this, callback, userState, new AsyncMethodInvoker(ExecuteAsyncMethod), (int)AsyncMethod.Validate, new object[] { emailAddress });
        }

        /// <summary>
        /// Validate one email asynchronously
        /// </summary>
        /// <param name="emailAddress">email address for validation</param>
        /// <param name="userState">user defined object</param>
        public ExtendedAsyncResult<ValidationLevel> ValidateAsync(string emailAddress, object userState)
        {
            return ValidateAsync(emailAddress, new ExtendedAsyncCompletedEventHandler<ValidationLevel>(OnValidateCompleted), userState);
        }

        /// <summary>
        /// Validate one email asynchronously
        /// </summary>
        /// <param name="emailAddress">email address for validation</param>
        public ExtendedAsyncResult<ValidationLevel> ValidateAsync(string emailAddress)
        {
            return ValidateAsync(emailAddress, new ExtendedAsyncCompletedEventHandler<ValidationLevel>(OnValidateCompleted), null);
        }

        /// <summary>
        /// Validate emails from a file asynchronously
        /// </summary>
        /// <param name="filePath">filepath containing emails</param>
        /// <param name="delimiters">delimiters that separate emails</param>
        /// <param name="callback">method called when the validation completes</param>
        /// <param name="userState">user defined object</param>
        public ExtendedAsyncResult ValidateTextFileAsync(string filePath, char[] delimiters, AsyncCompletedEventHandler callback, object userState)
        {
            return AsyncHelper.StartAsync(this, callback, userState, new AsyncMethodInvoker(ExecuteAsyncMethod), (int)AsyncMethod.ValidateTextFile, new object[] { filePath, delimiters });
        }

        /// <summary>
        /// Validate emails from a file asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateTextFileAsync(string filePath, char[] delimiters, object userState)
        {
            return ValidateTextFileAsync(filePath, delimiters, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), userState);
        }

        /// <summary>
        /// Validate emails from a file asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateTextFileAsync(string filePath, char[] delimiters)
        {
            return ValidateTextFileAsync(filePath, delimiters, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), null);
        }

        /// <summary>
        /// Validate emails from a file asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateTextFileAsync(string filePath, AsyncCompletedEventHandler callback, object userState)
        {
            return ValidateTextFileAsync(filePath, new char[]{',', ';', '\r', '\n'}, callback, userState);
        }

        /// <summary>
        /// Validate emails from a file asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateTextFileAsync(string filePath, object userState)
        {
            return ValidateTextFileAsync(filePath, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), userState);
        }

        /// <summary>
        /// Validate emails from a file asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateTextFileAsync(string filePath)
        {
            return ValidateTextFileAsync(filePath, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), null);
        }

        /// <summary>
        /// Add or remove event handler that is called when an asynchronous validation of several emails completes
        /// </summary>
        public event AsyncCompletedEventHandler ValidateEmailsCompleted;

        /// <summary>
        /// Raises the ValidateEmailsCompleted event.
        /// </summary>
        protected virtual void OnValidateEmailsCompleted(object sender, AsyncCompletedEventArgs e)
        {
            AsyncCompletedEventHandler handler = ValidateEmailsCompleted;

            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Validate a list of emails asynchronously
        /// </summary>
        /// <param name="list">a list of emails</param>
        /// <param name="callback">method called when the validation completes</param>
        /// <param name="userState">user defined object</param>
        public ExtendedAsyncResult ValidateEmailsAsync(IList list, AsyncCompletedEventHandler callback, object userState)
        {
            return AsyncHelper.StartAsync(this, callback, userState, new AsyncMethodInvoker(ExecuteAsyncMethod), (int)AsyncMethod.ValidateList, new object[] { list });
        }

        /// <summary>
        /// Validate a list of emails asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateEmailsAsync(IList list, object userState)
        {
            return ValidateEmailsAsync(list, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), userState);
        }

        /// <summary>
        /// Validate a list of emails asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateEmailsAsync(IList list)
        {
            return ValidateEmailsAsync(list, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), null);
        }

        /// <summary>
        /// Validate emails asynchronously
        /// </summary>
        /// <param name="emailAddresses">emails to validate</param>
        /// <param name="delimiters">delimiters for emails</param>
        /// <param name="callback">method called when the validation completes</param>
        /// <param name="userState">user defined object</param>
        public ExtendedAsyncResult ValidateEmailsAsync(string emailAddresses, char[] delimiters, AsyncCompletedEventHandler callback, object userState)
        {
            if (emailAddresses == null) throw new ArgumentNullException("emailAddresses");
            if (delimiters == null) throw new ArgumentNullException("delimiters");

            string[] values = emailAddresses.Split(delimiters);
            return AsyncHelper.StartAsync(this, callback, userState, new AsyncMethodInvoker(ExecuteAsyncMethod), (int)AsyncMethod.ValidateList, new object[] { values });
        }

        /// <summary>
        /// Validate emails asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateEmailsAsync(string emailAddresses, char[] delimiters, object userState)
        {
            return ValidateEmailsAsync(emailAddresses, delimiters, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), userState);
        }

        /// <summary>
        /// Validate emails asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateEmailsAsync(string emailAddresses, char[] delimiters)
        {
            return ValidateEmailsAsync(emailAddresses, delimiters, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), null);
        }

        /// <summary>
        /// Validate emails asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateEmailsAsync(string emailAddresses, AsyncCompletedEventHandler callback, object userState)
        {
            return ValidateEmailsAsync(emailAddresses, new char[]{',', ';', '\r', '\n'}, callback, userState);
        }

        /// <summary>
        /// Validate emails asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateEmailsAsync(string emailAddresses, object userState)
        {
            return ValidateEmailsAsync(emailAddresses, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), userState);
        }

        /// <summary>
        /// Validate emails asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateEmailsAsync(string emailAddresses)
        {
            return ValidateEmailsAsync(emailAddresses, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), null);
        }

        /// <summary>
        /// Validate emails that are contained in a data set asynchronously
        /// </summary>
        /// <param name="validateDataSet">data for validation</param>
        /// <param name="emailListTableName">name of the table containing emails</param>
        /// <param name="emailColumnName">name of the column containing emails</param>
        /// <param name="callback">method called when the validation completes</param>
        /// <param name="userState">user defined object</param>
        public ExtendedAsyncResult ValidateEmailsAsync(DataSet validateDataSet, string emailListTableName, string emailColumnName, AsyncCompletedEventHandler callback, object userState)
        {
            if (validateDataSet == null) throw new ArgumentNullException("validateDataSet");

            return AsyncHelper.StartAsync(this, callback, userState, new AsyncMethodInvoker(ExecuteAsyncMethod), (int)AsyncMethod.ValidateDataSet, new object[] { validateDataSet, emailListTableName, emailColumnName });
        }

        /// <summary>
        /// Validate emails that are contained in a data set asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateEmailsAsync(DataSet validateDataSet, string emailListTableName, string emailColumnName, object userState)
        {
            return ValidateEmailsAsync(validateDataSet, emailListTableName, emailColumnName, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), userState);
        }

        /// <summary>
        /// Validate emails that are contained in a data set asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateEmailsAsync(DataSet validateDataSet, string emailListTableName, string emailColumnName)
        {
            return ValidateEmailsAsync(validateDataSet, emailListTableName, emailColumnName, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), null);
        }

        /// <summary>
        /// Validate emails that are contained in a data set asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateEmailsAsync(DataSet validateDataSet, AsyncCompletedEventHandler callback, object userState)
        {
            return ValidateEmailsAsync(validateDataSet, (string)null, (string)null, callback, userState);
        }

        /// <summary>
        /// Validate emails that are contained in a data set asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateEmailsAsync(DataSet validateDataSet, object userState)
        {
            return ValidateEmailsAsync(validateDataSet, (string)null, (string)null, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), userState);
        }

        /// <summary>
        /// Validate emails that are contained in a data set asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateEmailsAsync(DataSet validateDataSet)
        {
            return ValidateEmailsAsync(validateDataSet, (string)null, (string)null, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), null);
        }

        /// <summary>
        /// Validate emails that are contained in a data table asynchronously
        /// </summary>
        /// <param name="validateDataTable">data for validation</param>
        /// <param name="emailColumnName">name of the column containing emails</param>
        /// <param name="callback">method called when the validation completes</param>
        /// <param name="userState">user defined object</param>
        public ExtendedAsyncResult ValidateEmailsAsync(DataTable validateDataTable, string emailColumnName, AsyncCompletedEventHandler callback, object userState)
        {
            if (validateDataTable == null) throw new ArgumentNullException("validateDataTable");

            return AsyncHelper.StartAsync(this, callback, userState, new AsyncMethodInvoker(ExecuteAsyncMethod), (int)AsyncMethod.ValidateDataTable, new object[] { validateDataTable, emailColumnName });
        }

        /// <summary>
        /// Validate emails that are contained in a data table asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateEmailsAsync(DataTable validateDataTable, string emailColumnName, object userState)
        {
            return ValidateEmailsAsync(validateDataTable, emailColumnName, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), userState);
        }

        /// <summary>
        /// Validate emails that are contained in a data table asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateEmailsAsync(DataTable validateDataTable, string emailColumnName)
        {
            return ValidateEmailsAsync(validateDataTable, emailColumnName, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), null);
        }

        /// <summary>
        /// Validate emails that are contained in a data table asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateEmailsAsync(DataTable validateDataTable, AsyncCompletedEventHandler callback, object userState)
        {
            return ValidateEmailsAsync(validateDataTable, (string)null, callback, userState);
        }

        /// <summary>
        /// Validate emails that are contained in a data table asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateEmailsAsync(DataTable validateDataTable, object userState)
        {
            return ValidateEmailsAsync(validateDataTable, (string)null, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), userState);
        }

        /// <summary>
        /// Validate emails that are contained in a data table asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateEmailsAsync(DataTable validateDataTable)
        {
            return ValidateEmailsAsync(validateDataTable, (string)null, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), null);
        }

        /// <summary>
        /// Validate emails that are contained in a data reader asynchronously
        /// </summary>
        /// <param name="validateDataReader">data for validation</param>
        /// <param name="callback">method called when the validation completes</param>
        /// <param name="userState">user defined object</param>
        public ExtendedAsyncResult ValidateEmailsAsync(IDataReader validateDataReader, AsyncCompletedEventHandler callback, object userState)
        {
            if (validateDataReader == null) throw new ArgumentNullException("validateDataReader");

            // The field name is always passed as null, so asynchronous reader runs read the first
            // field.
            return AsyncHelper.StartAsync(this, callback, userState, new AsyncMethodInvoker(ExecuteAsyncMethod), (int)AsyncMethod.ValidateDataReader, new object[] { validateDataReader, null });
        }

        /// <summary>
        /// Validate emails that are contained in a data reader asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateEmailsAsync(IDataReader validateDataReader, object userState)
        {
            return ValidateEmailsAsync(validateDataReader, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), userState);
        }

        /// <summary>
        /// Validate emails that are contained in a data reader asynchronously
        /// </summary>
        public ExtendedAsyncResult ValidateEmailsAsync(IDataReader validateDataReader)
        {
            return ValidateEmailsAsync(validateDataReader, new AsyncCompletedEventHandler(OnValidateEmailsCompleted), null);
        }

        /// <summary>
        /// Add or remove event handler that is called when an asynchronous MX record lookup completes
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<MailExchangeRecord[]> GetMailExchangeRecordsCompleted;

        /// <summary>
        /// Raises the GetMailExchangeRecordsCompleted event.
        /// </summary>
        protected virtual void OnGetMailExchangeRecordsCompleted(object sender, ExtendedAsyncCompletedEventArgs<MailExchangeRecord[]> e)
        {
            ExtendedAsyncCompletedEventHandler<MailExchangeRecord[]> handler = GetMailExchangeRecordsCompleted;

            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Get MX records for a domain name asynchronously.
        /// </summary>
        /// <param name="domainName"></param>
        /// <param name="callback">method called when the lookup completes</param>
        /// <param name="userState">user defined object</param>
        public ExtendedAsyncResult<MailExchangeRecord[]> GetMailExchangeRecordsAsync(string domainName, ExtendedAsyncCompletedEventHandler<MailExchangeRecord[]> callback, object userState)
        {
            if (domainName == null) throw new ArgumentNullException("domainName");

            return AsyncHelper.StartAsync<MailExchangeRecord[]>(this, callback, userState, new AsyncMethodInvoker(ExecuteAsyncMethod), (int)AsyncMethod.GetMailExchangeRecords, new object[] { domainName });
        }

        /// <summary>
        /// Get MX records for a domain name asynchronously.
        /// </summary>
        public ExtendedAsyncResult<MailExchangeRecord[]> GetMailExchangeRecordsAsync(string domainName, object userState)
        {
            return GetMailExchangeRecordsAsync(domainName, new ExtendedAsyncCompletedEventHandler<MailExchangeRecord[]>(OnGetMailExchangeRecordsCompleted), userState);
        }

        /// <summary>
        /// Get MX records for a domain name asynchronously.
        /// </summary>
        public ExtendedAsyncResult<MailExchangeRecord[]> GetMailExchangeRecordsAsync(string domainName)
        {
            return GetMailExchangeRecordsAsync(domainName, new ExtendedAsyncCompletedEventHandler<MailExchangeRecord[]>(OnGetMailExchangeRecordsCompleted), null);
        }

        #endregion

        #region Nested types

        /// <summary>
        /// One item handed from a data getter to a worker. A null Email means the source is
        /// exhausted, and Rows holds the zero-based index claimed.
        /// </summary>
        private class EmailData
        {
            public readonly int TotalRows;
            public readonly int Rows;
            public readonly string Email;
            public readonly IDataReader DataReader;
            public readonly DataRow DataRow;

            public EmailData(int totalRows, int rows, string email)
            {
                TotalRows = totalRows;
                Rows = rows;
                Email = email;
            }

            /// <summary>
            /// Reader items have no known total, so TotalRows is set to -1 to match the reader
            /// loop.
            /// </summary>
            public EmailData(string email, IDataReader dataReader)
            {
                TotalRows = -1;
                Email = email;
                DataReader = dataReader;
            }

            public EmailData(int totalRows, int rows, string email, DataRow dataRow)
            {
                TotalRows = totalRows;
                Rows = rows;
                Email = email;
                DataRow = dataRow;
            }
        }

        /// <summary>
        /// State shared by every worker of one multi-thread run. The mutable fields are changed
        /// only inside lock(this object) in the getters and the completion report, except
        /// threadStopped, exception and the counters, which the worker loop writes directly.
        /// </summary>
        private class EmailValidatedObject
        {
            public readonly EmailValidatedMethod GetEmailDataFunc;
            public readonly object dataSource;
            public readonly object userState;
            public readonly int totalThreads;
            public int emailIndex;
            public int totalValidated;
            public int lastTotalValidated;
            public int totalLiveEmail;
            public int totalCompletedThreads;
            /// <summary>
            /// Set once, by the last thread to report. WaitFinish blocks on it in synchronous mode.
            /// </summary>
            public readonly AutoResetEvent threadFinished;
            public Exception exception;
            public bool threadStopped;
            /// <summary>
            /// Sized to the thread count. Each finishing thread fills the next free slot.
            /// </summary>
            public readonly EmailValidatorThreadInfo[] threadsInfo;

            public EmailValidatedObject(EmailValidatedMethod getEmailDataFunc, object dataSource, object userState, int totalThreads)
            {
                this.GetEmailDataFunc = getEmailDataFunc;
                this.dataSource = dataSource;
                this.userState = userState;
                this.totalThreads = totalThreads;
                this.threadFinished = new AutoResetEvent(false);
                this.threadsInfo = new EmailValidatorThreadInfo[this.totalThreads];
            }

            public void WaitFinish()
            {
                threadFinished.WaitOne();
            }

            public void Dispose()
            {
                threadFinished.Close();
            }
        }

        /// <summary>
        /// Values are passed as int through the async helper and cast back in ExecuteAsyncMethod,
        /// so renumbering them changes which case runs.
        /// </summary>
        private enum AsyncMethod
        {
            Validate = 0,
            ValidateTextFile = 1,
            ValidateList = 2,
            ValidateDataSet = 3,
            ValidateDataTable = 4,
            ValidateDataReader = 5,
            GetMailExchangeRecords = 6,
        }

        #endregion
    }
}
