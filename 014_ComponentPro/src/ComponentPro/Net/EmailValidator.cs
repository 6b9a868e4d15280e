using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ComponentPro.Collections.EmailValidator;
using ComponentPro.Licensing.EmailValidator;
using ComponentPro.Net.Mail;

namespace ComponentPro.Net {
    /// <summary>
    /// Use <see cref="EmailValidator"/> to validate email addresses in a list or email addresses stored in files or databases.
    /// </summary>
    public class EmailValidator : AsyncSupportBase {
        #region Declares

        /// <summary>
        /// SortedList object used for MailExchangeRecordCache.
        /// </summary>
        private static readonly DnsCache _mxRecordCache = new DnsCache();
        
        /// <summary>
        /// Used as flag to clear the MailExchangeRecordCache
        /// </summary>
        private static DateTime _lastCacheCheck = DateTime.Now;

        /// <summary>
        /// Set when the current operation has to be cancelled.
        /// </summary>
        internal bool AbortRequested;

        /// <summary>
        /// Occurs after an email is validated.
        /// </summary>
        [Description("Occurs after an email is validated.")]
        public event EmailValidatedEventHandler EmailValidated;
        
        /// <summary>
        /// Occurs when an email is being validated.
        /// </summary>
        [Description("Occurs when an email is being validated.")]
        public event EmailValidatingEventHandler EmailValidating;
        
        /// <summary>
        /// Occurs when a log message is being logged.
        /// </summary>
        [Description("Occurs when a log message is being logged.")]
        public event EmailValidatorLogEventHandler MessageLogging;

        /// <summary>
        /// Occurs during the validation process.
        /// </summary>
        [Description("Occurs during the validation process.")]
        public event EmailValidatorProgressEventHandler Progress;

        /// <summary>
        /// Occurs after a thread using this EmailValidator instance has been completed.
        /// </summary>
        [Description("Occurs after a thread using this EmailValidator instance has been completed.")]
        public event EmailValidatorThreadCompletedEventHandler ThreadCompleted;

        /// <summary>
        /// Occurs after all threads have been completed.
        /// </summary>
        [Description("Occurs after all threads have been completed.")]
        public event EmailValidatorThreadsCompletedEventHandler ThreadsCompleted;

        /// <summary>
        /// String used to split string
        /// </summary>
        private char[] _removeChars = new[] {' ', '\r', '\n', '\t'};

        /// <summary>
        /// Proxy server port.
        /// </summary>
        private int _proxyPort = 1080;

        private EmailValidatorLocalizationSettings _localizationSettings;
        private UltimateStringCollection _blackList;
        private UltimateStringCollection _whiteList;
        private TextWriter _logger;
        private UltimateStringCollection _dnsServers;
        private bool _useRandomDnsServer;
        private bool _deepMailboxCheck;
        private int _dnsTimeout;
        private string _emailSyntaxPattern;
        private TimeSpan _mxCacheTimeout;
        private int _smtpPort;
        private int _smtpTimeout;
        private StringBuilder _smtpTranscript;
        private bool _useMxCache;
        private ValidationLevel _validationLevel;
        private ProxyType _proxyType;
        private ProxyHttpConnectAuthMethod _proxyAuthMethod;
        private string _proxyHost;
        private string _proxyUserName;
        private string _proxyPassword;
        private string _proxyDomain;
        private string _smtpHeloDomain = "microsoft.com";
        private string _smtpFromEmail = "someone@microsoft.com";
        private AsyncOperation asyncOp;

        /// <summary>
        /// Cancel the current operation.
        /// </summary>
        public void Cancel() {
            // This only sets the flag. Loops and stages check it between steps, and a running
            // network call finishes first.
            AbortRequested = true;
        }

        #endregion Declares

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailValidator" /> class.
        /// </summary>
        public EmailValidator() {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailValidator" /> class and sets the proxy information.
        /// </summary>
        /// <param name="proxyType">Type of proxy.</param>
        /// <param name="proxyAuthenticationMethod">Proxy Http Connect authentication method.</param>
        /// <param name="proxyHost">Proxy host name or IP address string.</param>
        /// <param name="proxyPort">Proxy host port number.</param>
        /// <param name="proxyUserName">Proxy authentication user name.</param>
        /// <param name="proxyPassword">Proxy authentication user password.</param>
        /// <param name="domain">Windows domain name.</param>
        public EmailValidator(ProxyType proxyType, ProxyHttpConnectAuthMethod proxyAuthenticationMethod, string proxyHost, int proxyPort, string proxyUserName, string proxyPassword, string domain) {
            Initialize();
            _proxyType = proxyType;
            _proxyAuthMethod = proxyAuthenticationMethod;
            _proxyHost = proxyHost;
            _proxyPort = proxyPort;
            _proxyUserName = proxyUserName;
            _proxyPassword = proxyPassword;
            _proxyDomain = domain;
        }

        #endregion Constructors

        /// <summary>
        /// Initializes the default settings.
        /// </summary>
        private void Initialize() {
            UltimateLicenseManager.c_MFA();
            _dnsTimeout = 15000;
            _dnsServers = null;
            _useRandomDnsServer = true;
            _emailSyntaxPattern = "^[\\w-\\.]{1,}\\@([\\da-zA-Z-]{1,}\\.){1,}[\\da-zA-Z-]{2,3}$";
            _smtpPort = 25;
            _smtpTimeout = 15000;
            _smtpTranscript = new StringBuilder();
            _useMxCache = true;
            _mxCacheTimeout = TimeSpan.FromMinutes(30);
            _validationLevel = ValidationLevel.Mailbox;
            _blackList = null;
            EmailValidated = null;
            _localizationSettings = new EmailValidatorLocalizationSettings();
        }

        /// <summary>
        /// Used to validate the email syntax validation.
        /// </summary>
        /// <param name="emailAddress">The email address.</param>
        /// <returns>If the email syntax is correct returns <b>true</b>, otherwise, returns <b>false</b>.</returns>
        private bool IsValidSyntax(string emailAddress) {
            bool functionReturnValue;
            try {
                // Null or empty input fails syntax without touching the pattern.
                if (string.IsNullOrEmpty(emailAddress)) {
                    return false;
                }

                // A pattern that does not compile surfaces as EmailValidatorException carrying the
                // pattern, not as the regex exception.
                Regex syntaxRegex = new Regex(_emailSyntaxPattern);

                functionReturnValue = syntaxRegex.IsMatch(emailAddress);
            } catch (Exception) {
                throw new EmailValidatorException(EmailValidatorExceptionStatus.InvalidEmailSyntax, _emailSyntaxPattern);
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Writes a log message.
        /// </summary>
        /// <param name="threadId">The thread identifier.</param>
        /// <param name="message">The message.</param>
        /// <param name="raw">true to write the message as it is, without time stamp and line break.</param>
        /// <param name="operation">The asynchronous operation.</param>
        private void Log(int threadId, string message, bool raw, AsyncOperation operation) {
            // Non-raw lines get a time stamp and CRLF, for example "[14:05:09:37] message\r\n".
            // The same line goes to the event, the transcript and the logger.
            string line = (raw ? message : "[" + DateTime.Now.ToString("HH:mm:ss:ff") + "] " + message + "\r\n");
            EmailValidatorLogEventArgs e = new EmailValidatorLogEventArgs(operation, threadId, message, line);
            OnMessageLogging(e);
            // Every logged line is appended to the instance transcript, which is exposed through
            // SmtpTranscript. The threads of a multi-threaded validation share it, hence the lock.
            lock (_smtpTranscript) {
                _smtpTranscript.Append(line);
            }
            if (_logger != null) {
                _logger.Write(line);
            }
        }

        /// <summary>
        /// Used to determine clear DNS cache or not.
        /// </summary>
        private void CheckMailExchangeRecordCache() {
            if (!UseMailExchangeRecordCache) {
                return;
            }

            // The comparison is in whole and fractional minutes. With the default of 30, the cache
            // is emptied on the first check 30 minutes or more after the last clear.
            if (DateTime.Now.Subtract(_lastCacheCheck).TotalMinutes >= _mxCacheTimeout.TotalMinutes) {
                // The cache is static, so clearing it affects every EmailValidator instance.
                lock (_mxRecordCache) {
                    _mxRecordCache.Clear();
                }
                _lastCacheCheck = DateTime.Now;
            }
        }


        /// <summary>
        /// This method clears DNS cache.
        /// </summary>
        public static void ClearDnsCache() {
            lock (_mxRecordCache) {
                _mxRecordCache.Clear();
            }
        }

        /// <summary>
        /// Raises the EmailValidated event to indicate that an email address has been validated.
        /// </summary>
        /// <param name="e">An EmailValidatedEventArgs that contains the event data.</param>
        protected virtual void OnEmailValidated(EmailValidatedEventArgs e) {
            EmailValidatedEventHandler handler = EmailValidated;
            if (handler != null) {
                if (e.AsyncOp == null) {
                    handler(this, e);
                } else {
                    // Send blocks the worker until the handler has run on the operation's context,
                    // so handler changes such as Cancel or Skipped are visible when this returns.
                    e.AsyncOp.SynchronizationContext.Send(param0 => handler(this, e), null);
                }
            }
        }

        /// <summary>
        /// Raises the EmailValidating event to indicate that an email address is being validated.
        /// </summary>
        /// <param name="e">An EmailValidatingEventArgs that contains the event data.</param>
        protected virtual void OnEmailValidating(EmailValidatingEventArgs e) {
            EmailValidatingEventHandler handler = EmailValidating;
            if (handler != null) {
                if (e.AsyncOp == null) {
                    handler(this, e);
                } else {
                    e.AsyncOp.SynchronizationContext.Send(param0 => handler(this, e), null);
                }
            }
        }

        /// <summary>
        /// Raises the MessageLogging event to indicate that a log message is being logging.
        /// </summary>
        /// <param name="e">An EmailValidatorLogEventArgs that contains the event data.</param>
        protected virtual void OnMessageLogging(EmailValidatorLogEventArgs e) {
            EmailValidatorLogEventHandler handler = MessageLogging;
            if (handler != null) {
                if (e.AsyncOp == null) {
                    handler(this, e);
                } else {
                    e.AsyncOp.SynchronizationContext.Send(param0 => handler(this, e), null);
                }
            }
        }

        /// <summary>
        /// Raises the Progress event to indicate that validating progress changes.
        /// </summary>
        /// <param name="e">An EmailValidatorProgressEventArgs that contains the event data.</param>
        protected virtual void OnProgress(EmailValidatorProgressEventArgs e) {
            EmailValidatorProgressEventHandler handler = Progress;
            if (handler != null) {
                if (e.AsyncOp == null) {
                    handler(this, e);
                } else {
                    e.AsyncOp.SynchronizationContext.Send(param0 => handler(this, e), null);
                }
            }
        }

        /// <summary>
        /// Raises the ThreadCompleted event to indicate that a thread has been completed.
        /// </summary>
        /// <param name="e">An EmailValidatorThreadCompletedEventArgs that contains the event data.</param>
        protected virtual void OnThreadCompleted(EmailValidatorThreadCompletedEventArgs e) {
            // Thread completion events are raised directly on the worker thread, without the
            // synchronization context used by the other events.
            if (ThreadCompleted != null) {
                ThreadCompleted(this, e);
            }
        }

        /// <summary>
        /// Raises the ThreadsCompleted event to indicate that all threas have been completed.
        /// </summary>
        /// <param name="e">An EmailValidatorThreadsCompletedEventArgs that contains the event data.</param>
        protected virtual void OnThreadsCompleted(EmailValidatorThreadsCompletedEventArgs e) {
            if (ThreadsCompleted != null) {
                ThreadsCompleted(this, e);
            }
        }

        /// <summary>
        /// An email address taken from the source being validated.
        /// </summary>
        private class EmailEntry {
            public readonly int Total;
            public readonly int Index;
            public readonly string Email;
            public readonly IDataReader Reader;
            public readonly DataRow Row;

            /// <summary>
            /// Initializes a new instance of the <see cref="EmailEntry" /> class.
            /// </summary>
            /// <param name="total">The main entity's total.</param>
            /// <param name="index">The index of the entity.</param>
            /// <param name="email">The email address.</param>
            public EmailEntry(int total, int index, string email) {
                Total = total;
                Index = index;
                Email = email;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="EmailEntry" /> class.
            /// </summary>
            /// <param name="total">The main entity's total.</param>
            /// <param name="index">The index of the entity.</param>
            /// <param name="email">The email address.</param>
            /// <param name="row">The email data row.</param>
            public EmailEntry(int total, int index, string email, DataRow row) {
                Total = total;
                Index = index;
                Email = email;
                Row = row;
            }
        }

        /// <summary>
        /// Returns the next email address to validate.
        /// </summary>
        private delegate EmailEntry EntryProvider(ThreadState state);

        /// <summary>
        /// State shared by the threads of a multi-threaded validation.
        /// </summary>
        private class ThreadState {
            public readonly EntryProvider NextEntry;
            public readonly object Source;
            public readonly object ColumnIndex;
            public readonly int ThreadCount;
            public readonly AutoResetEvent CompletedEvent;
            public readonly EmailValidatorThreadInfo[] ThreadInfos;
            public int NextIndex;
            public int Processed;
            public int ValidatedCount;
            public int SuccessCount;
            public int CompletedThreads;
            public Exception Error;
            public bool Stopped;

            /// <summary>
            /// Initializes a new instance of the <see cref="ThreadState" /> class.
            /// </summary>
            /// <param name="nextEntry">The list retriving method.</param>
            /// <param name="source">The email list.</param>
            /// <param name="columnIndex">The email column index.</param>
            /// <param name="threads">The threads.</param>
            public ThreadState(EntryProvider nextEntry, object source, object columnIndex, int threads) {
                NextEntry = nextEntry;
                Source = source;
                ColumnIndex = columnIndex;
                ThreadCount = threads;
                CompletedEvent = new AutoResetEvent(false);
                ThreadInfos = new EmailValidatorThreadInfo[ThreadCount];
            }

            public void WaitForCompletion() {
                CompletedEvent.WaitOne();
            }

            public void Close() {
                CompletedEvent.Close();
            }
        }

        /// <summary>
        /// Validation worker run by each thread.
        /// </summary>
        private delegate void ThreadWorker(int threadId, ThreadState state);

        /// <summary>
        /// Validates email addresses until the source is exhausted or the operation is stopped.
        /// </summary>
        /// <param name="threadId">The thread identifier.</param>
        /// <param name="state">The shared state.</param>
        private void ValidateThreadProc(int threadId, ThreadState state) {
            int validated = 0;
            int succeeded = 0;
            try {
                try {
                    // Stopped is shared: a cancel or error on one thread makes all the others
                    // leave after their current address.
                    while (!state.Stopped) {
                        if (AbortRequested) {
                            throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                        }
                        
                        // The provider takes the state lock itself, so entries are handed out once
                        // each across threads.
                        EmailEntry entry = state.NextEntry(state);

                        // A null email marks the end of the source, as returned by the providers
                        // once NextIndex passes the count.
                        if (entry.Email == null) {
                            break;
                        }

                        string email = entry.Email.Trim(_removeChars);

                        // Blank entries are not validated but still advance Processed, so the
                        // progress totals match the source length.
                        if (email.Length != 0) {
                            // ref state.Processed passes the shared counter, which other threads
                            // also change, so the value seen by events is approximate under
                            // several threads.
                            ValidationLevel result = ValidateEmail(entry.Total, ref state.Processed, entry.Index, email, entry.Reader, entry.Row, threadId, null);
                            if (result == ValidationLevel.Cancelled) {
                                state.Stopped = true;
                            } else if (result == ValidationLevel.Success) {
                                Interlocked.Increment(ref state.SuccessCount);
                                succeeded += 1;
                            }
                            validated += 1;
                            Interlocked.Increment(ref state.ValidatedCount);
                        }

                        // Processed, ValidatedCount and SuccessCount are changed outside the state
                        // lock, so they are incremented atomically.
                        Interlocked.Increment(ref state.Processed);
                    }
                } catch (Exception ex) {
                    // A thread abort is not recorded as an error, so aborted threads still report
                    // through the completion code below.
                    if (!(ex is ThreadAbortException)) {
                        state.Error = ex;
                        state.Stopped = true;
                    }
                }

                // The lock keeps each completion slot unique. The thread that fills the last slot
                // raises ThreadsCompleted and releases the waiting caller.
                lock (state) {
                    // CompletedThreads runs from 0 to ThreadCount - 1 here. For example, with 4
                    // threads, the fourth to finish writes slot 3 and then matches the count.
                    state.ThreadInfos[state.CompletedThreads++] = new EmailValidatorThreadInfo(threadId, state.Error, state.Stopped);
                    OnThreadCompleted(new EmailValidatorThreadCompletedEventArgs(threadId, state.Error, state.Stopped, validated, succeeded));

                    if (state.CompletedThreads == state.ThreadCount) {
                        OnThreadsCompleted(new EmailValidatorThreadsCompletedEventArgs(state.ThreadInfos, state.ValidatedCount, state.SuccessCount));
                        state.CompletedEvent.Set();
                    }
                }
            } catch (Exception ex) {
                if (!(ex is ThreadAbortException)) {
                    state.Error = ex;
                    state.Stopped = true;
                }
            }
        }

        /// <summary>
        /// Ends the asynchronous invocation of a validation thread.
        /// </summary>
        /// <param name="result">The asynchronous result.</param>
        private static void EndThread(IAsyncResult result) {
            // The worker delegate is passed as the async state so that EndInvoke is called on the
            // same delegate that started it.
            ThreadWorker worker = (ThreadWorker) result.AsyncState;
            worker.EndInvoke(result);
        }

        /// <summary>
        /// Starts the validation threads.
        /// </summary>
        /// <param name="threads">The number of threads.</param>
        /// <param name="provider">The method that returns the next email address.</param>
        /// <param name="list">The email source.</param>
        /// <param name="columnIndex">The email column index.</param>
        /// <param name="asynchronous">Indicates whether to return without waiting for the threads.</param>
        private void StartThreads(int threads, EntryProvider provider, object list, object columnIndex, bool asynchronous) {
            // The cancel flag is cleared before the arguments are checked, so a call that throws
            // here still discards an earlier Cancel.
            AbortRequested = false;

            if (list == null) {
                throw new ArgumentNullException("list");
            }

            if (threads <= 0) {
                throw new ArgumentOutOfRangeException("threads");
            }

            int i;
            ThreadState state = new ThreadState(provider, list, columnIndex, threads);
            for (i = 0; i < threads; i++) {
                ThreadWorker worker = ValidateThreadProc;
                // Each worker runs through delegate BeginInvoke. All workers share one
                // ThreadState, which is the only place where progress and completion are tracked.
                worker.BeginInvoke(i, state, EndThread, worker);
            }

            // In synchronous mode the caller blocks until the last worker signals. The event is
            // closed only here; in asynchronous mode it is never waited on.
            if (!asynchronous) {
                state.WaitForCompletion();
                state.Close();
            }
        }

        /// <summary>
        /// Returns the next email address of a list.
        /// </summary>
        /// <param name="state">The shared state.</param>
        /// <returns>The next entry.</returns>
        private static EmailEntry GetNextListEntry(ThreadState state) {
            IList list = (IList) state.Source;
            int index;
            string email;

            // Reading the index and advancing it happen under one lock, so two threads never get
            // the same entry.
            lock (state) {
                index = state.NextIndex;
                // At the end NextIndex is not advanced, so every later call also returns a null
                // email.
                email = index >= list.Count ? null : (string) list[state.NextIndex++];
                return new EmailEntry(list.Count, index, email);
            }
        }

        /// <summary>
        /// Validates a list of email addresses in a tring.<br />
        /// Specify the list seperator using <B>delimiters</B> agument.<br />
        /// For example, email addresses can be in the following forms: someone@microsoft.com, someone@microsoft.com;someone@microsoft1.com, someone@microsoft.com;someone@microsoft1.com|someone@microsoft2.com.
        /// </summary>
        /// <param name="emailAddresses">The email addresses string.</param>
        /// <param name="delimiters">Authorized delimiters in the list.</param>
        /// <param name="threads">The number of thread to be used for validation.</param>
        /// <param name="asynchronous">Indicates whether to validate email addresses asynchronously or not.</param>
        public void MultiThreadsValidateEmails(string emailAddresses, char[] delimiters, int threads, bool asynchronous) {
            if (emailAddresses == null) {
                throw new ArgumentNullException("emailAddresses");
            }

            var mails = emailAddresses.Split(delimiters);
            MultiThreadsValidateEmails(mails, threads, asynchronous);
        }

        /// <summary>
        /// Validates a list of email addresses in a tring.<br />
        /// Unlike the other <b>MultiThreadsValidateEmails</b> overloads, the list is splitted by comma, semicolon, carriage return, and line feed 
        /// within this method.<br />
        /// For example, email addresses can be in the following forms: someone@microsoft.com, someone@microsoft.com;someone@microsoft1.com, someone@microsoft.com;someone@microsoft1.com|someone@microsoft2.com.
        /// </summary>
        /// <param name="emails">Email address string.</param>
        /// <param name="threads">The threads.</param>
        /// <param name="asynchronous">Indicates whether to validate email addresses asynchronously or not.</param>
        public void MultiThreadsValidateEmails(string emails, int threads, bool asynchronous) {
            MultiThreadsValidateEmails(emails, new[] {',', ';', '\r', '\n'}, threads, asynchronous);
        }

        /// <summary>
        /// Validates emails in a Email Address list.<br />
        /// The objects in the list must be able to passed to <see cref="object.ToString" /> method in order to get valid email addresses.
        /// </summary>
        /// <param name="list">The email list.</param>
        /// <param name="threads">The number of thread to be used for validation.</param>
        /// <param name="asynchronous">Indicates whether to validate email addresses asynchronously or not.</param>
        public void MultiThreadsValidateEmails(IList list, int threads, bool asynchronous) {
            StartThreads(threads, GetNextListEntry, list, null, asynchronous);
        }

        /// <summary>
        /// Returns the next email address of a data table.
        /// </summary>
        /// <param name="state">The shared state.</param>
        /// <returns>The next entry.</returns>
        private static EmailEntry GetNextDataTableEntry(ThreadState state) {
            DataRowCollection rc;
            int index;
            DataRow row;

            lock (state) {
                rc = ((DataTable) state.Source).Rows;
                index = state.NextIndex;
                row = index >= rc.Count ? null : rc[state.NextIndex++];
                // The column value goes through ToString, so DBNull becomes an empty string and is
                // skipped.
                return new EmailEntry(rc.Count, index, row == null ? null : row[(int) state.ColumnIndex].ToString(), row);
            }
        }

        /// <summary>
        /// Validates a multi-threaded email address DataTable.
        /// </summary>
        /// <param name="validateDataTable">The validate data table.</param>
        /// <param name="emailColumnName">Name of the email column.</param>
        /// <param name="threads">The number of thread to be used for validation.</param>
        /// <param name="asynchronous">Indicates whether to validate email addresses asynchronously or not.</param>
        public void MultiThreadsValidateEmails(DataTable validateDataTable, string emailColumnName, int threads, bool asynchronous) {
            if (validateDataTable == null) {
                throw new ArgumentNullException("validateDataTable");
            }

            int columnIndex;
            if (!string.IsNullOrEmpty(emailColumnName)) {
                columnIndex = validateDataTable.Columns.IndexOf(emailColumnName);
                if (columnIndex == -1) {
                    throw new EmailValidatorException(EmailValidatorExceptionStatus.DataTableColumnNotFound, emailColumnName);
                }
            } else {
                // Without a column name the first column is used. A table with no columns is
                // rejected before any thread starts.
                columnIndex = validateDataTable.Columns.Count > 0 ? 0 : -1;
                if (columnIndex == -1) {
                    throw new EmailValidatorException(EmailValidatorExceptionStatus.DataTableNoDataColumn);
                }
            }


            // The column is resolved once here and passed to every thread as a boxed index.
            StartThreads(threads, GetNextDataTableEntry, validateDataTable, columnIndex, asynchronous);
        }

        /// <summary>
        /// Validates a multi-threaded email address DataTable.<br />
        /// The first column must contain email address information.
        /// </summary>
        /// <param name="validateDataTable">The validate data table.</param>
        /// <param name="threads">The number of thread to be used for validation.</param>
        /// <param name="asynchronous">Indicates whether to validate email addresses asynchronously or not.</param>
        public void MultiThreadsValidateEmails(DataTable validateDataTable, int threads, bool asynchronous) {
            MultiThreadsValidateEmails(validateDataTable, null, threads, asynchronous);
        }

        /// <summary>
        /// Validates emails in a DataSet.
        /// </summary>
        /// <param name="validateDataSet">The validate data set.</param>
        /// <param name="emailListTableName">The email list table name.</param>
        /// <param name="emailColumnName">The email column name.</param>
        /// <param name="threads">The number of thread to be used for validation.</param>
        /// <param name="asynchronous">Indicates whether to validate email addresses asynchronously or not.</param>
        public void MultiThreadsValidateEmails(DataSet validateDataSet, string emailListTableName, string emailColumnName, int threads, bool asynchronous) {
            if (validateDataSet == null) {
                throw new ArgumentNullException("validateDataSet");
            }

            DataTable table;
            if (!string.IsNullOrEmpty(emailListTableName)) {
                table = validateDataSet.Tables[emailListTableName];
                if (table == null) {
                    throw new EmailValidatorException(EmailValidatorExceptionStatus.DataSetDataTableNotFound, emailListTableName);
                }
            } else {
                // Without a table name the first table is used; an empty data set is rejected.
                table = validateDataSet.Tables.Count > 0 ? validateDataSet.Tables[0] : null;
                if (table == null) {
                    throw new EmailValidatorException(EmailValidatorExceptionStatus.DataSetNoDataTable);
                }
            }

            MultiThreadsValidateEmails(table, emailColumnName, threads, asynchronous);
        }

        /// <summary>
        /// Validates a multi-threaded email address DataSet.<br />
        /// The first table inside the data set must contain email data information.
        /// </summary>
        /// <param name="validateDataSet">The validate data set.</param>
        /// <param name="threads">The number of thread to be used for validation.</param>
        /// <param name="asynchronous">Indicates whether to validate email addresses asynchronously or not.</param>
        public void MultiThreadsValidateEmails(DataSet validateDataSet, int threads, bool asynchronous) {
            MultiThreadsValidateEmails(validateDataSet, null, null, threads, asynchronous);
        }

        /// <summary>
        /// Use this method to validate a text file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="delimiters">The separators.</param>
        /// <param name="threads">The number of thread to be used for validation.</param>
        /// <param name="asynchronous">Indicates whether to validate email addresses asynchronously or not.</param>
        public void MultiThreadsValidateTextFile(string filePath, char[] delimiters, int threads, bool asynchronous) {
            // The whole file is read into memory before splitting.
            StreamReader stm = File.OpenText(filePath);
            var cont = stm.ReadToEnd();
            stm.Close();

            if (cont != null) {
                MultiThreadsValidateEmails(cont, delimiters, threads, asynchronous);
            }
        }

        /// <summary>
        /// Use this method to validate a text file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="threads">The number of thread to be used for validation.</param>
        /// <param name="asynchronous">Indicates whether to validate email addresses asynchronously or not.</param>
        public void MultiThreadsValidateTextFile(string filePath, int threads, bool asynchronous) {
            // This default list has no '\r'. Carriage returns left on entries are removed later by
            // the RemoveChars trim.
            MultiThreadsValidateTextFile(filePath, new[] {',', ';', '\n'}, threads, asynchronous);
        }

        /// <summary>
        /// Use this method to get or set all of the localized strings used in Email Validator.
        /// </summary>
        public EmailValidatorLocalizationSettings LocalizationSettings {
            get {
                if (_localizationSettings == null) {
                    _localizationSettings = new EmailValidatorLocalizationSettings();
                }
                return _localizationSettings;
            }
        }

        /// <summary>
        /// Use this method to get access to the black-list collection. 
        /// </summary>
        /// <remarks>You can specify email patterns in a blacklist. For example, \/akuma|visa|master\/ will 'punish' emails that contain 'akuma', 'visa', or 'master' since there will be no SMTP request issued. 
        /// The validation result will be false.</remarks>
        public UltimateStringCollection BlackList {
            get {
                if (_blackList == null) {
                    _blackList = new UltimateStringCollection();
                }
                return _blackList;
            }
        }

        /// <summary>
        /// Use this method to get access to the white-list collection.
        /// </summary>
        /// <remarks>You can specify email patterns in a whitelist. For example, \/yourboss|john\/i will always give a positive result for an e-mail with substring 'yourboss' or 'john'.</remarks>
        public UltimateStringCollection WhiteList {
            get {
                if (_whiteList == null) {
                    _whiteList = new UltimateStringCollection();
                }
                return _whiteList;
            }
        }

        /// <summary>
        /// Use this property to get or set the <see cref="TextWriter" /> instance used by <see cref="EmailValidator" /> to write the validation records. 
        /// The default value is null, which disables logging.
        /// </summary>
        public TextWriter Logger {
            get { return _logger; }
            set { _logger = value; }
        }

        /// <summary>
        /// Use this method to get access to the DNS server address collection.
        /// </summary>
        public UltimateStringCollection DnsServers {
            get {
                if (_dnsServers == null) {
                    _dnsServers = new UltimateStringCollection();
                    try {
                        // The collection is filled once from the resolver's list; a failure leaves
                        // it empty. Servers added later by callers are kept.
                        foreach (string server in Dns.DnsQueryPacket.GetDnsServers()) {
                            _dnsServers.Add(server);
                        }
                    } catch {}
                }
                return _dnsServers;
            }
        }

        /// <summary>
        /// Use this property to indicates whether to use random DNS server to resolver on the DNS server address collection. <br />
        /// Default value is true.<br />
        /// This property decides whether to use random DNS server to resolver.
        /// </summary>
        public bool UseRandomDnsServer {
            get { return _useRandomDnsServer; }
            set { _useRandomDnsServer = value; }
        }

        /// <summary>
        /// Use this property to indicates whether to check the email mailbox information with SMTP session or not. <br />
        /// Default value is false.
        /// </summary>
        public bool DeepMailboxCheck {
            get { return _deepMailboxCheck; }
            set { _deepMailboxCheck = value; }
        }

        /// <summary>
        /// Use this property to get or set remove chars.<br />
        /// The default used characters are: ' ', '\r', '\n', and '\t'.
        /// </summary>
        public char[] RemoveChars {
            get { return _removeChars; }
            set { _removeChars = value; }
        }

        /// <summary>
        /// Use this property to get or set the DNS lookup timeout. <br />
        /// This member sets the timeout length in milliseconds for a DNS query response. The default is 15 seconds.
        /// </summary>
        public int DnsTimeout {
            get { return _dnsTimeout; }
            set { _dnsTimeout = value; }
        }

        /// <summary>
        /// Use this property to get or set the email syntax pattern. <br />
        /// Default pattern is <b>^[\\w-\\.]{1,}\\@([\\da-zA-Z-]{1,}\\.){1,}[\\da-zA-Z-]{2,3}$</b>.
        /// </summary>
        public string EmailSyntaxPattern {
            get { return _emailSyntaxPattern; }
            set { _emailSyntaxPattern = value; }
        }

        /// <summary>
        /// Use this property to get or set the DNS cache time out period in minutes. <br />
        /// The MailExchangeRecordCache can be cleared by this property. You can also use the <see cref="ClearDnsCache" /> method to clear all cache.
        /// </summary>
        public int MailExchangeRecordCacheTimeout {
            // The getter truncates to whole minutes. For example, a 90-second timeout reads back
            // as 1.
            get { return (int) _mxCacheTimeout.TotalMinutes; }
            set { _mxCacheTimeout = TimeSpan.FromMinutes(value); }
        }

        /// <summary>
        /// Use this property to get or set SMTP helo domain.<br />
        /// The default value is microsoft.com.
        /// </summary>
        public string SmtpHeloDomain {
            get { return _smtpHeloDomain; }
            set { _smtpHeloDomain = value; }
        }

        /// <summary>
        /// Use this property to get or set SMTP from address string. <br />
        /// The default value is <br />
        /// someone@microsoft.com.
        /// </summary>
        public string SmtpFromEmail {
            get { return _smtpFromEmail; }
            set { _smtpFromEmail = value; }
        }

        /// <summary>
        /// Use this property to get or set SMTP port. <br />
        /// The default value is <br />
        /// 25.
        /// </summary>
        public int SmtpPort {
            get { return _smtpPort; }
            set { _smtpPort = value; }
        }

        /// <summary>
        /// Use this property to get or set SMTP Time-Out time with milliseconds value. <br />
        /// The default value is <br />
        /// 15 seconds.
        /// </summary>
        public int SmtpTimeout {
            get { return _smtpTimeout; }
            set { _smtpTimeout = value; }
        }

        /// <summary>
        /// Use this property to get or set SMTP transcript. <br />
        /// The value is changed after every validation operation. <br />
        /// Default value is <br />
        /// an empty string.
        /// </summary>
        public string SmtpTranscript {
            get {
                lock (_smtpTranscript) {
                    return _smtpTranscript.ToString();
                }
            }
            // Assigning a value replaces the transcript that logging appends to.
            set { _smtpTranscript = new StringBuilder(value); }
        }

        /// <summary>
        /// Use this property to indicates whether to use mail exchange record cache or not. <br />
        /// Default value is <br />
        /// true.
        /// </summary>
        public bool UseMailExchangeRecordCache {
            get { return _useMxCache; }
            set { _useMxCache = value; }
        }

        /// <summary>
        /// Use this property to get or set validation level. <br />
        /// Default value is ValidationLevel.Mailbox.
        /// </summary>
        public ValidationLevel ValidationLevel {
            get { return _validationLevel; }
            set { _validationLevel = value; }
        }

        /// <summary>
        /// Gets or sets the type of proxy server.
        /// </summary>
        public ProxyType ProxyType {
            get { return _proxyType; }
            set { _proxyType = value; }
        }

        /// <summary>
        /// Gets or sets the Http Connect proxy authentication method.
        /// </summary>
        public ProxyHttpConnectAuthMethod ProxyHttpConnectAuthMethodMethod {
            get { return _proxyAuthMethod; }
            set { _proxyAuthMethod = value; }
        }

        /// <summary>
        /// Use this property to get or set proxy address.
        /// </summary>
        public string ProxyHost {
            get { return _proxyHost; }
            set { _proxyHost = value; }
        }

        /// <summary>
        /// Use this property to get or set proxy server port.
        /// </summary>
        public int ProxyPort {
            get { return _proxyPort; }
            set { _proxyPort = value; }
        }

        /// <summary>
        /// Use this property to get or set proxy user name.
        /// </summary>
        public string ProxyUserName {
            get { return _proxyUserName; }
            set { _proxyUserName = value; }
        }

        /// <summary>
        /// Use this property to get or set proxy password.
        /// </summary>
        public string ProxyPassword {
            get { return _proxyPassword; }
            set { _proxyPassword = value; }
        }

        /// <summary>
        /// Use this property to get or set proxy domain.
        /// </summary>
        public string ProxyDomain {
            get { return _proxyDomain; }
            set { _proxyDomain = value; }
        }

        /// <summary>
        /// Validates a single email address up to the configured validation level.
        /// </summary>
        private ValidationLevel ValidateEmail(int total, ref int processed, int index, string emailAddress, IDataReader reader, DataRow row, int threadId, AsyncOperation operation) {
            // The cancel flag is cleared when a call or run starts, not per address, so a Cancel
            // reaches every thread of the run.
            EmailValidatingEventArgs validatingArgs = new EmailValidatingEventArgs(operation, threadId, total, processed, index, emailAddress, reader, row);
            OnEmailValidating(validatingArgs);

            // Cancel is checked before Skipped, so a handler that sets both stops the batch
            // instead of just skipping this address.
            if (validatingArgs.Cancel) {
                return ValidationLevel.Cancelled;
            }

            if (validatingArgs.Skipped) {
                return ValidationLevel.Skipped;
            }

            // With ValidationLevel set to Success, no check runs at all and every address that
            // reaches this point is reported as successful.
            if (ValidationLevel == ValidationLevel.Success) {
                return ValidationLevel.Success;
            }

            Exception error = null;
            bool valid = false;
            // level records the deepest stage reached. It is what the catch block reports as the
            // failing stage and what is returned when the address is not valid.
            ValidationLevel level = ValidationLevel.Syntax;

            DateTime startTime = DateTime.Now;
            ProxySocket exchangeSession = null;
            ProxySocket hostSession = null;

            try {
                // An empty sender address is replaced by the address being validated. The
                // replacement is stored in the field, so it stays for every later address and
                // call.
                if (string.IsNullOrEmpty(_smtpFromEmail)) {
                    _smtpFromEmail = emailAddress;
                }

                // An empty HELO domain is replaced by the local host name and kept for later
                // calls.
                if (string.IsNullOrEmpty(_smtpHeloDomain)) {
                    _smtpHeloDomain = System.Net.Dns.GetHostName();
                }

                ValidatorLogCallback logger = Log;
                // Only standard white space is trimmed here. The batch callers have already
                // trimmed RemoveChars before this method is called.
                emailAddress = emailAddress.Trim();
                // The cache age is checked once per address, before any lookup, so an expired
                // cache is emptied before this address's domain is resolved.
                CheckMailExchangeRecordCache();
                Log(threadId, string.Format(null, LocalizationSettings.ValidatingEmailStartedString, emailAddress), false, operation);
                Log(threadId, string.Format(null, LocalizationSettings.CheckingEmailSyntaxString), false, operation);

                if (!(valid = IsValidSyntax(emailAddress))) {
                    Log(threadId, string.Format(null, LocalizationSettings.EmailSyntaxIsNotCorrectString, emailAddress), false, operation);
                }
                OnProgress(new EmailValidatorProgressEventArgs(operation, threadId, total, processed, index, emailAddress, reader, row, ValidationLevel.Syntax, valid));

                Log(threadId, string.Format(null, LocalizationSettings.CheckingEmailSyntaxCompletedString), false, operation);

                // Each stage runs only when the previous one passed and the configured level asks
                // for more. The order is syntax, lists, mail exchange records, SMTP connection,
                // then mailbox.
                if (valid && ValidationLevel != ValidationLevel.Syntax) {
                    Log(threadId, string.Format(null, LocalizationSettings.CheckingInEmailListsString), false, operation);
                    level = ValidationLevel.Lists;

                    if ((valid = BlackList.CheckWildcards(emailAddress) >= 0)) {
                        Log(threadId, string.Format(null, LocalizationSettings.FoundInBlackListString, emailAddress), false, operation);
                    }

                    if (valid) {
                        if (!(valid = WhiteList.CheckWildcards(emailAddress) >= 0)) {
                            Log(threadId, string.Format(null, LocalizationSettings.NotFoundInWhiteListString, emailAddress), false, operation);
                        }
                    } else {
                        valid = true;
                    }

                    OnProgress(new EmailValidatorProgressEventArgs(operation, threadId, total, processed, index, emailAddress, reader, row, ValidationLevel.Lists, valid));

                    Log(threadId, string.Format(null, LocalizationSettings.CheckingInEmailListsCompletedString), false, operation);

                    if (valid && ValidationLevel != ValidationLevel.Lists) {
                        // Cancellation is checked before each network step, and an abort is
                        // reported as this address's error.
                        if (AbortRequested) {
                            throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                        }

                        Log(threadId, string.Format(null, LocalizationSettings.MailExchangeRecordValidationStartedString), false, operation);
                        level = ValidationLevel.MailExchangeRecords;

                        Regex hostRegex = new Regex("(?<user>[^@]+)@(?<host>.+)");
                        string host = hostRegex.Match(emailAddress).Groups["host"].Value;
                        // This goes through the shared cache when it is enabled, so several
                        // threads validating the same domain reuse one result.
                        MailExchangeRecord[] records = GetMailExchangeRecords(host);
                        Log(threadId, string.Format(null, LocalizationSettings.MailExchangeRecordValidationCompletedString, emailAddress), false, operation);
                        // The mail exchange stage is reported as passed even when no records come
                        // back; the branch below decides what happens next.
                        OnProgress(new EmailValidatorProgressEventArgs(operation, threadId, total, processed, index, emailAddress, reader, row, ValidationLevel.MailExchangeRecords, true));

                        // Without mail exchange records, the domain host itself is tried as the
                        // SMTP server. The address stays invalid unless that connection succeeds.
                        if (records == null || records.Length == 0) {
                            if (AbortRequested) {
                                throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                            }

                            valid = false;
                            Log(threadId, string.Format(null, LocalizationSettings.ConnectingToString, host), false, operation);
                            level = ValidationLevel.SmtpConnection;
                            SmtpMailboxChecker smtpChecker = new SmtpMailboxChecker(this, _smtpHeloDomain, _smtpFromEmail, _smtpPort, _smtpTimeout, _deepMailboxCheck);
                            // A null session means the connection attempt failed.
                            hostSession = smtpChecker.Connect(threadId, host, logger, operation);

                            if (AbortRequested) {
                                throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                            }

                            if (hostSession != null) {
                                valid = true;
                                OnProgress(new EmailValidatorProgressEventArgs(operation, threadId, total, processed, index, emailAddress, reader, row, ValidationLevel.SmtpConnection, true));

                                // The mailbox probe runs only when the configured level is deeper
                                // than SmtpConnection.
                                if (ValidationLevel > ValidationLevel.SmtpConnection) {
                                    Log(threadId, string.Format(null, LocalizationSettings.MailboxValidationStartedString), false, operation);
                                    level = ValidationLevel.Mailbox;
                                    if (smtpChecker.CheckMailbox(operation, hostSession, emailAddress, logger, threadId)) {
                                        Log(threadId, string.Format(null, LocalizationSettings.MailboxValidString, emailAddress), false, operation);
                                    } else {
                                        valid = false;
                                        Log(threadId, string.Format(null, LocalizationSettings.MailboxInvalidString, emailAddress), false, operation);
                                    }
                                    Log(threadId, string.Format(null, LocalizationSettings.MailboxValidationCompletedString), false, operation);
                                    OnProgress(new EmailValidatorProgressEventArgs(operation, threadId, total, processed, index, emailAddress, reader, row, ValidationLevel.Mailbox, valid));
                                }
                                // The host session is closed here and the reference is cleared.
                                // The finally block below only handles the exchange session.
                                hostSession.Close();
                                hostSession = null;
                            } else {
                                Log(threadId, string.Format(null, LocalizationSettings.ConnectionToFailedString, host), false, operation);
                            }
                        } else {
                            if (AbortRequested) {
                                throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                            }

                            // With records found and the level set to MailExchangeRecords, nothing
                            // more runs and the address keeps its valid result from the list
                            // stage.
                            if (ValidationLevel > ValidationLevel.MailExchangeRecords) {
                                Log(threadId, string.Format(null, LocalizationSettings.SmtpValidationStartedString), false, operation);
                                level = ValidationLevel.SmtpConnection;

                                // Records are tried in the order the lookup returned them. Only
                                // the first server that accepts a connection is used; see the
                                // break below.
                                foreach (MailExchangeRecord record in records) {
                                    if (AbortRequested) {
                                        throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                                    }

                                    Log(threadId, string.Format(null, LocalizationSettings.ConnectingToString, record.ExchangeName), false, operation);

                                    SmtpMailboxChecker smtpChecker = new SmtpMailboxChecker(this, _smtpHeloDomain, _smtpFromEmail, _smtpPort, _smtpTimeout, _deepMailboxCheck);
                                    exchangeSession = smtpChecker.Connect(threadId, record.ExchangeName, logger, operation);

                                    if (AbortRequested) {
                                        throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                                    }

                                    // Once a connection succeeds, that server's answer is final
                                    // for the address, even if later records would answer
                                    // differently.
                                    if (exchangeSession != null) {
                                        valid = true;
                                        OnProgress(new EmailValidatorProgressEventArgs(operation, threadId, total, processed, index, emailAddress, reader, row, ValidationLevel.SmtpConnection, true));
                                        if (ValidationLevel > ValidationLevel.SmtpConnection) {
                                            Log(threadId, string.Format(null, LocalizationSettings.MailboxValidationStartedString), false, operation);
                                            level = ValidationLevel.Mailbox;
                                            if (smtpChecker.CheckMailbox(operation, exchangeSession, emailAddress, logger, threadId)) {
                                                valid = true;
                                                Log(threadId, string.Format(null, LocalizationSettings.MailboxValidString, emailAddress), false, operation);
                                            } else {
                                                valid = false;
                                                Log(threadId, string.Format(null, LocalizationSettings.MailboxInvalidString, emailAddress), false, operation);
                                            }
                                            Log(threadId, string.Format(null, LocalizationSettings.MailboxValidationCompletedString), false, operation);
                                            OnProgress(new EmailValidatorProgressEventArgs(operation, threadId, total, processed, index, emailAddress, reader, row, ValidationLevel.Mailbox, valid));
                                        }
                                        // The session is closed and cleared before breaking out of
                                        // the loop, so the finally block does not close it a
                                        // second time.
                                        exchangeSession.Close();
                                        exchangeSession = null;
                                        break;
                                    }
                                    // This point is reached only when the connection to this
                                    // record failed. The next record is tried, and valid stays
                                    // false if none connects.
                                    OnProgress(new EmailValidatorProgressEventArgs(operation, threadId, total, processed, index, emailAddress, reader, row, ValidationLevel.SmtpConnection, false));
                                    Log(threadId, string.Format(null, LocalizationSettings.ConnectionToFailedString, host), false, operation);
                                    valid = false;
                                }

                                Log(threadId, string.Format(null, LocalizationSettings.SmtpValidationCompletedString), false, operation);
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                error = ex;
                OnProgress(new EmailValidatorProgressEventArgs(operation, threadId, total, processed, index, emailAddress, reader, row, level, false));
            }
            finally {
                // This closes an exchange session that was left open when an exception interrupted
                // the mailbox probe.
                if (exchangeSession != null) {
                    exchangeSession.Close();
                }
            }

            Log(threadId, string.Format(null, LocalizationSettings.ValidatingEmailCompletedString, emailAddress), false, operation);

            // An address counts as successful only when every configured stage passed and no
            // exception was caught.
            if (valid && error == null) {
                level = ValidationLevel.Success;
            }

            // The final progress event fires only for the last entry of a sized source. For
            // example, with total 10 it fires when processed is 9. Single-address and data reader
            // calls pass total -1 and never reach it.
            if (total != -1 && processed == total - 1) {
                OnProgress(new EmailValidatorProgressEventArgs(operation, threadId, processed, valid));
            }

            // The count handed to handlers is one-based. Single-address and data reader calls pass
            // processed as -1, so their count is always 1.
            EmailValidatedEventArgs validatedArgs = new EmailValidatedEventArgs(operation, threadId, total, processed >= 0 ? processed + 1 : 1, index, emailAddress, reader, row, level, error, startTime, DateTime.Now);
            // The transcript is shared by the instance and keeps growing, so handlers receive
            // everything logged so far, not just this address's lines.
            validatedArgs.smtpTranscript = SmtpTranscript;
            OnEmailValidated(validatedArgs);

            // A handler of EmailValidated can stop a batch by setting Cancel. Callers treat the
            // Cancelled result as "stop the loop", not as a validation outcome.
            return validatedArgs.Cancel ? ValidationLevel.Cancelled : level;
        }

        /// <summary>
        /// Validates an email address.
        /// </summary>
        /// <param name="emailAddress">A valid email string.</param>
        /// <returns>ValidationLevel</returns>
        public ValidationLevel Validate(string emailAddress) {
            if (emailAddress == null) {
                throw new ArgumentNullException("emailAddress");
            }

            AbortRequested = false;
            int processed = -1;
            // Single calls use -1 for total, processed and index, which the validated event turns
            // into a count of 1.
            return ValidateEmail(-1, ref processed, -1, emailAddress.Trim(_removeChars), null, null, 0, null);
        }

        /// <summary>
        /// Validates the emails in a text file.
        /// </summary>
        /// <param name="filePath">The email list text file.</param>
        /// <param name="delimiters">The separators.</param>
        /// <param name="operation">The asynchronous operation.</param>
        private void ValidateTextFileCore(string filePath, char[] delimiters, AsyncOperation operation) {
            StreamReader reader = File.OpenText(filePath);
            var content = reader.ReadToEnd();
            reader.Close();

            if (content != null) {
                ValidateEmailsCore(content.Split(delimiters), operation);
            }
        }

        /// <summary>
        /// Validates the emails in a text file.
        /// </summary>
        /// <param name="filePath">The email list text file.</param>
        /// <param name="delimiters">The separators</param>
        public void ValidateTextFile(string filePath, char[] delimiters) {
            ValidateTextFileCore(filePath, delimiters, null);
        }

        /// <summary>
        /// Validates the emails in a text file.
        /// </summary>
        /// <param name="filePath">The email list text file.</param>
        public void ValidateTextFile(string filePath) {
            ValidateTextFile(filePath, new[] {',', ';', '\r', '\n'});
        }
        
        /// <summary>
        /// Validates the emails in a list.
        /// </summary>
        /// <param name="list">The email list</param>
        public void ValidateEmails(IList list) {
            ValidateEmailsCore(list, null);
        }

        /// <summary>
        /// Validates the emails in a list.
        /// </summary>
        /// <param name="list">The email list.</param>
        /// <param name="operation">The asynchronous operation.</param>
        private void ValidateEmailsCore(IList list, AsyncOperation operation) {
            AbortRequested = false;

            if (list == null) {
                throw new ArgumentNullException("list");
            }

            // index is both the row position and the processed count. Blank entries are skipped
            // but still counted.
            int index = 0;
            foreach (object item in list) {
                if (AbortRequested) {
                    throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                }

                // Each item is converted with ToString, so a null item throws here.
                string email = item.ToString().Trim(_removeChars);
                if (!string.IsNullOrEmpty(email)) {
                    // A Cancelled result ends the loop quietly, and the method returns without an
                    // exception.
                    if (ValidateEmail(list.Count, ref index, index, email, null, null, 0, operation) == ValidationLevel.Cancelled) {
                        break;
                    }
                }

                index++;
            }
        }

        /// <summary>
        /// Validates a list of email address seperated by delimiters.<br />
        /// For example, emailAddresses can be: someone@microsoft.com;someone1@microsoft.com, someone@microsoft.com;someone1@microsoft.com|someone2@microsoft.com.
        /// </summary>
        /// <param name="emailAddresses">The email addresses list.</param>
        /// <param name="delimiters">The separators.</param>
        public void ValidateEmails(string emailAddresses, char[] delimiters) {
            if (emailAddresses == null) {
                throw new ArgumentNullException("emailAddresses");
            }

            if (delimiters == null) {
                throw new ArgumentNullException("delimiters");
            }

            string[] emails = emailAddresses.Split(delimiters);
            ValidateEmailsCore(emails, null);
        }

        /// <summary>
        /// Validates a list of email address seperated by delimiters.<br />
        /// For example, emailAddresses can be: someone@microsoft.com;someone1@microsoft.com, someone@microsoft.com;someone1@microsoft.com|someone2@microsoft.com.
        /// </summary>
        /// <param name="emails">The email string.</param>
        public void ValidateEmails(string emails) {
            ValidateEmails(emails, new[] {',', ';', '\r', '\n'});
        }

        /// <summary>
        /// Validates emails in a DataSet.
        /// </summary>
        /// <param name="validateDataSet">The validate data set.</param>
        /// <param name="emailListTableName">The email list table name.</param>
        /// <param name="emailColumnName">The email column name.</param>
        public void ValidateEmails(DataSet validateDataSet, string emailListTableName, string emailColumnName) {
            if (validateDataSet == null) {
                throw new ArgumentNullException("validateDataSet");
            }

            ValidateEmailsCore(validateDataSet, emailListTableName, emailColumnName, null);
        }

        /// <summary>
        /// Validates emails in a DataSet.
        /// </summary>
        /// <param name="dataSet">The data set.</param>
        /// <param name="tableName">The email list table name.</param>
        /// <param name="columnName">The email column name.</param>
        /// <param name="operation">The asynchronous operation.</param>
        private void ValidateEmailsCore(DataSet dataSet, string tableName, string columnName, AsyncOperation operation) {
            DataTable table;
            if (!string.IsNullOrEmpty(tableName)) {
                table = dataSet.Tables[tableName];
                if (table == null) {
                    throw new EmailValidatorException(EmailValidatorExceptionStatus.DataSetDataTableNotFound, tableName);
                }
            } else {
                table = dataSet.Tables.Count > 0 ? dataSet.Tables[0] : null;
                if (table == null) {
                    throw new EmailValidatorException(EmailValidatorExceptionStatus.DataSetNoDataTable);
                }
            }

            ValidateEmailsCore(table, columnName, operation);
        }

        /// <summary>
        /// Validates email addresses in a DataSet.
        /// </summary>
        /// <param name="validateDataSet">The validate data set.</param>
        public void ValidateEmails(DataSet validateDataSet) {
            ValidateEmails(validateDataSet, null, null);
        }

        /// <summary>
        /// Validates emails in a DataTable.
        /// </summary>
        /// <param name="validateDataTable">The validate data table.</param>
        /// <param name="emailColumnName">Name of the email column.</param>
        public void ValidateEmails(DataTable validateDataTable, string emailColumnName) {
            if (validateDataTable == null) {
                throw new ArgumentNullException("validateDataTable");
            }

            ValidateEmailsCore(validateDataTable, emailColumnName, null);
        }

        /// <summary>
        /// Validates emails in a DataTable.
        /// </summary>
        /// <param name="table">The data table.</param>
        /// <param name="columnName">The email column name.</param>
        /// <param name="operation">The asynchronous operation.</param>
        private void ValidateEmailsCore(DataTable table, string columnName, AsyncOperation operation) {
            int columnIndex;
            if (!string.IsNullOrEmpty(columnName)) {
                columnIndex = table.Columns.IndexOf(columnName);
                if (columnIndex == -1) {
                    throw new EmailValidatorException(EmailValidatorExceptionStatus.DataTableColumnNotFound, columnName);
                }
            } else {
                columnIndex = table.Columns.Count > 0 ? 0 : -1;
                if (columnIndex == -1) {
                    throw new EmailValidatorException(EmailValidatorExceptionStatus.DataTableNoDataColumn);
                }
            }

            AbortRequested = false;
            int index = 0;
            int count = table.Rows.Count;
            foreach (DataRow row in table.Rows) {
                if (AbortRequested) {
                    throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                }

                // The column value goes through ToString, so DBNull becomes an empty string and is
                // skipped.
                var email = row[columnIndex].ToString().Trim(_removeChars);
                if (!string.IsNullOrEmpty(email)) {
                    if (ValidateEmail(count, ref index, index, email, null, row, 0, operation) == ValidationLevel.Cancelled) {
                        break;
                    }
                }

                index++;
            }
        }

        /// <summary>
        /// Validates email address in a DataTable.
        /// </summary>
        /// <param name="validateDataTable">The validate data table.</param>
        public void ValidateEmails(DataTable validateDataTable) {
            ValidateEmails(validateDataTable, null);
        }

        /// <summary>
        /// Validates email addresses in a DataReader.
        /// </summary>
        /// <param name="validateDataReader">An IDataReader object contains email data.</param>
        /// <param name="emailFieldName">The email filed name.</param>
        public void ValidateEmails(IDataReader validateDataReader, string emailFieldName) {
            if (validateDataReader == null) {
                throw new ArgumentNullException("validateDataReader");
            }
            
            ValidateEmailsCore(validateDataReader, emailFieldName, null);
        }

        /// <summary>
        /// Validates email addresses in a DataReader.
        /// </summary>
        /// <param name="reader">The data reader.</param>
        /// <param name="fieldName">The email field name.</param>
        /// <param name="operation">The asynchronous operation.</param>
        private void ValidateEmailsCore(IDataReader reader, string fieldName, AsyncOperation operation) {
            AbortRequested = false;

            int fieldIndex;
            if (!string.IsNullOrEmpty(fieldName)) {
                fieldIndex = reader.GetOrdinal(fieldName);
                if (fieldIndex == -1) {
                    throw new EmailValidatorException(EmailValidatorExceptionStatus.DataReaderFieldNotFound, fieldName);
                }
            } else {
                if (reader.FieldCount == 0) {
                    throw new EmailValidatorException(EmailValidatorExceptionStatus.DataReaderNoFields);
                }

                fieldIndex = 0;
            }

            // Data reader rows have no known total, so each address is validated with -1 counters.
            while (reader.Read()) {
                if (AbortRequested) {
                    throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                }

                var email = reader.GetValue(fieldIndex).ToString().Trim(_removeChars);
                if (!string.IsNullOrEmpty(email)) {
                    int processed = -1;
                    if (ValidateEmail(-1, ref processed, -1, email, null, null, 0, operation) == ValidationLevel.Cancelled) {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Validates email addresses in a DataReader.
        /// </summary>
        /// <param name="validateDataReader">The validate data reader.</param>
        public void ValidateEmails(IDataReader validateDataReader) {
            ValidateEmails(validateDataReader, null);
        }

        /// <summary>
        /// This method returns <see cref="MailExchangeRecord" /> array of a specified domain.
        /// </summary>
        /// <param name="domainName">Domain name of the email address.</param>
        public MailExchangeRecord[] GetMailExchangeRecords(string domainName) {
            if (domainName == null) {
                throw new ArgumentNullException("domainName");
            }

             return LookupMailExchangeRecords(domainName);
         }

        /// <summary>
        /// Looks up the mail exchange records of a domain, using the cache when enabled.
        /// </summary>
        /// <param name="domainName">The domain name.</param>
        /// <returns>The mail exchange records.</returns>
        private MailExchangeRecord[] LookupMailExchangeRecords(string domainName) {
            MailExchangeRecord[] records;
            // A new resolver is built for each lookup from the current DNS settings, so changes to
            // those settings apply to the next lookup.
            Dns.DnsQueryPacket resolver = new Dns.DnsQueryPacket {UseRandomizedDNSQuery = _useRandomDnsServer};
            resolver.SetDnsServers(DnsServers);
            resolver.Timeout = _dnsTimeout;

            if (UseMailExchangeRecordCache) {
                // The threads of a multi-threaded validation share the static cache: they take it
                // in turn, and a domain one of them looked up is not asked again by the others.
                lock (_mxRecordCache) {
                // An empty cache slot is added first and filled after the lookup. A slot whose
                // records are null is looked up again on the next call.
                if (_mxRecordCache[domainName] == null) {
                    DnsCacheEntry entry = new DnsCacheEntry {Domain = domainName, Records = null};
                    _mxRecordCache.Add(entry);
                }
                if (_mxRecordCache[domainName].Records == null) {
                    records = resolver.GetMailExchangeRecords(domainName);
                    // The lookup result is stored even when it is empty, so domains without
                    // records are not queried again until the cache is cleared.
                    _mxRecordCache[domainName].Records = records;
                    return records;
                }
                return _mxRecordCache[domainName].Records;
                }
            }
            // With the cache disabled, every call queries DNS.
            return resolver.GetMailExchangeRecords(domainName);
        }

        /// <summary>
        /// Runs an asynchronous method identified by its id.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="operation">The asynchronous operation.</param>
        /// <param name="methodId">The method id.</param>
        /// <param name="args">The method arguments.</param>
        /// <returns>The method result.</returns>
        private static object ExecuteAsyncMethod(object sender, AsyncOperation operation, int methodId, params object[] args) {
            EmailValidator validator = (EmailValidator) sender;

            switch ((AsyncMethod) methodId) {
                case AsyncMethod.Validate:
                    validator.AbortRequested = false;
                    int processed = -1;
                    // The asynchronous single validation trims RemoveChars here, as the
                    // synchronous Validate does.
                    string email = ((string) args[0]).Trim(validator._removeChars);
                    return validator.ValidateEmail(-1, ref processed, -1, email, null, null, 0, operation);

                case AsyncMethod.ValidateTextFile:
                    validator.ValidateTextFileCore((string) args[0], (char[]) args[1], operation);
                    break;

                case AsyncMethod.ValidateList:
                    validator.ValidateEmailsCore((IList) args[0], operation);
                    break;

                case AsyncMethod.ValidateDataSet:
                    validator.ValidateEmailsCore((DataSet) args[0], (string) args[1], (string) args[2], operation);
                    break;

                case AsyncMethod.ValidateDataTable:
                    validator.ValidateEmailsCore((DataTable) args[0], (string) args[1], operation);
                    break;

                case AsyncMethod.ValidateDataReader:
                    validator.ValidateEmailsCore((IDataReader) args[0], (string) args[1], operation);
                    break;

                case AsyncMethod.GetMailExchangeRecords:
                    return validator.LookupMailExchangeRecords((string) args[0]);

                default:
                     // Only the values of AsyncMethod are expected. Any other id means the method
                     // table and this switch do not match.
                     throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, "EmailValidator"));
            }

            return null;
        }

        /// <summary>
        /// Identifies the methods run asynchronously.
        /// </summary>
        private enum AsyncMethod {
            /// <summary>
            /// The numeric values are passed as method ids to RunTaskAsync, so the order must match
            /// the cases in ExecuteAsyncMethod.
            /// </summary>
            Validate,
            ValidateTextFile,
            ValidateList,
            ValidateDataSet,
            ValidateDataTable,
            ValidateDataReader,
            GetMailExchangeRecords
        }

        #region Async

        #region EmailValidator.Validate(string)

        AsyncOperation AsyncSupportBase.AsyncOp {
            get {
                return asyncOp;
            }
            set { 
                asyncOp = value;
            }
        }

        /// <summary>
        /// Occurs after a ValidateAsync call has been completed.
        /// </summary>
        [Description("Occurs after a ValidateAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<ValidationLevel> ValidateCompleted;

        /// <summary>
        /// Raises the ValidateCompleted event when an asynchronous operation is completed.
        /// </summary>
        /// <param name="sender">Reference to the event sender.</param>
        /// <param name="e">An ExtendedAsyncCompletedEventArgs object that contains the event data.</param>
        protected virtual void OnValidateCompleted(object sender, ExtendedAsyncCompletedEventArgs<ValidationLevel> e) {
            ExtendedAsyncCompletedEventHandler<ValidationLevel> e2 = ValidateCompleted;
            if (e2 != null) {
                e2(sender, e);
            }
        }

        /// <summary>
        /// Asynchronously validates an email address.
        /// </summary>
        /// <param name="emailAddress">A valid email string.</param>
        /// <param name="callback">The callback to invoke when the asynchronous operation completes.</param>
        /// <param name="userState">A user-defined object passed to the callback.</param>
        /// <returns>A Task object representing the asynchronous operation. call the Task.Result() method to get the result of the operation.</returns>
        /// <exception cref="ArgumentNullException">The emailAddress is null.</exception>
        /// <exception cref="EmailValidatorException">An unknown error occured.</exception>
        public Task<ValidationLevel> ValidateAsync(string emailAddress, ExtendedAsyncCompletedEventHandler<ValidationLevel> callback, object userState) {
            if (emailAddress == null)
            throw new ArgumentNullException("emailAddress");

            return this.RunTaskAsync(callback, userState, ExecuteAsyncMethod, (int) AsyncMethod.Validate, emailAddress);
        }


        /// <summary>
        /// Asynchronously validates an email address.
        /// </summary>
        /// <param name="emailAddress">A valid email string.</param>
        /// <param name="userState">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>A Task object representing the asynchronous operation. call the Task.Result() method to get the result of the operation.</returns>
        /// <exception cref="EmailValidatorException">An unknown error occured.</exception>
        /// <remarks>By default, <see cref="EmailValidator.OnValidateCompleted"/> will be called when the the operation complete.</remarks>
        public Task<ValidationLevel> ValidateAsync(string emailAddress, object userState) {
            // Without a callback, completion is reported through the ValidateCompleted event.
            return ValidateAsync(emailAddress, OnValidateCompleted, userState);
        }

        /// <summary>
        /// Asynchronously validates an email address.
        /// </summary>
        /// <param name="emailAddress">A valid email string.</param>
        /// <returns>A Task object representing the asynchronous operation. call the Task.Result() method to get the result of the operation.</returns>
        /// <exception cref="EmailValidatorException">An unknown error occured.</exception>
        /// <remarks>By default, <see cref="EmailValidator.OnValidateCompleted"/> will be called when the the operation complete.</remarks>
        public Task<ValidationLevel> ValidateAsync(string emailAddress) {
            return ValidateAsync(emailAddress, OnValidateCompleted, null);
        }
        #endregion

        #region EmailValidator.ValidateFileAsync(string, char[])

        /// <summary>
        /// Asynchronously validates the emails in a text file.
        /// </summary>
        /// <param name="filePath">The email list text file.</param>
        /// <param name="delimiters">The separators.</param>
        /// <param name="callback">The callback to invoke when the asynchronous operation completes.</param>
        /// <param name="userState">A user-defined object passed to the callback.</param>
        /// <exception cref="EmailValidatorException">An unknown error occured.</exception>
        /// <returns>A Task object representing the asynchronous operation.</returns>
        public Task ValidateTextFileAsync(string filePath, char[] delimiters, AsyncCompletedEventHandler callback, object userState) {
            return this.RunTaskAsync(callback, userState, ExecuteAsyncMethod, (int)AsyncMethod.ValidateTextFile, filePath, delimiters);
        }

        public Task ValidateTextFileAsync(string filePath, char[] delimiters, object userState) {
            return this.ValidateTextFileAsync(filePath, delimiters, OnValidateEmailsCompleted, userState);
        }

        public Task ValidateTextFileAsync(string filePath, char[] delimiters) {
            return this.ValidateTextFileAsync(filePath, delimiters, OnValidateEmailsCompleted, null);
        }


        public Task ValidateTextFileAsync(string filePath, AsyncCompletedEventHandler callback, object userState) {
            return this.ValidateTextFileAsync(filePath, new[] { ',', ';', '\r', '\n' }, callback, userState);
        }

        public Task ValidateTextFileAsync(string filePath, object userState) {
            return this.ValidateTextFileAsync(filePath, OnValidateEmailsCompleted, userState);
        }

        public Task ValidateTextFileAsync(string filePath) {
            return this.ValidateTextFileAsync(filePath, OnValidateEmailsCompleted, null);
        }
        #endregion

        #region EmailValidator.ValidateAsync(IList)

        /// <summary>
        /// Occurs after a ValidateEmailsAsync call has been completed.
        /// </summary>
        [Description("Occurs after a ValidateEmailsAsync call has been completed.")]
        public event AsyncCompletedEventHandler ValidateEmailsCompleted;
        /// <summary>
        /// Raises the ValidateEmailsCompleted event when an asynchronous operation is completed.
        /// </summary>
        /// <param name="sender">Reference to the event sender.</param>
        /// <param name="e">An AsyncCompletedEventArgs object that contains the event data.</param>
        protected virtual void OnValidateEmailsCompleted(object sender, AsyncCompletedEventArgs e) {
            AsyncCompletedEventHandler e2 = ValidateEmailsCompleted;
            if (e2 != null) {
                e2(sender, e);
            }
        }

        /// <summary>
        /// Asynchronously validates emails in a email list.
        /// </summary>
        /// <param name="list">The email list.</param>
        /// <param name="callback">The callback to invoke when the asynchronous operation completes.</param>
        /// <param name="userState">A user-defined object passed to the callback.</param>
        /// <exception cref="EmailValidatorException">An unknown error occured.</exception>
        /// <returns>A Task object representing the asynchronous operation.</returns>
        public Task ValidateEmailsAsync(IList list, AsyncCompletedEventHandler callback, object userState) {
            return this.RunTaskAsync(callback, userState, ExecuteAsyncMethod, (int)AsyncMethod.ValidateList, list);
        }

        public Task ValidateEmailsAsync(IList list, object userState) {
            return this.ValidateEmailsAsync(list, OnValidateEmailsCompleted, userState);
        }

        public Task ValidateEmailsAsync(IList list) {
            return this.ValidateEmailsAsync(list, OnValidateEmailsCompleted, null);
        }
        #endregion

        #region EmailValidator.ValidateAsync(string, char[])
        /// <summary>
        /// Asynchronously validates a list of email address seperated by delimiters.<br />
        /// For example, emailAddresses can be: someone@microsoft.com;someone1@microsoft.com, someone@microsoft.com;someone1@microsoft.com|someone2@microsoft.com.
        /// </summary>
        /// <param name="emailAddresses">The email addresses list.</param>
        /// <param name="delimiters">The separators.</param>
        /// <param name="callback">The callback to invoke when the asynchronous operation completes.</param>
        /// <param name="userState">A user-defined object passed to the callback.</param>
        /// <exception cref="EmailValidatorException">An unknown error occured.</exception>
        /// <returns>A Task object representing the asynchronous operation.</returns>
        public Task ValidateEmailsAsync(string emailAddresses, char[] delimiters, AsyncCompletedEventHandler callback, object userState) {
            if (emailAddresses == null) {
                throw new ArgumentNullException("emailAddresses");
            }
            if (delimiters == null) {
                throw new ArgumentNullException("delimiters");
            }

            string[] emails = emailAddresses.Split(delimiters);
            // The split array is wrapped so that it arrives as the single list argument of the
            // ValidateList method.
            return this.RunTaskAsync(callback, userState, ExecuteAsyncMethod, (int)AsyncMethod.ValidateList, new object[] { emails });
        }

        public Task ValidateEmailsAsync(string emailAddresses, char[] delimiters, object userState) {
            return this.ValidateEmailsAsync(emailAddresses, delimiters, OnValidateEmailsCompleted, userState);
        }

        public Task ValidateEmailsAsync(string emailAddresses, char[] delimiters) {
            return this.ValidateEmailsAsync(emailAddresses, delimiters, OnValidateEmailsCompleted, null);
        }
        #endregion

        #region EmailValidator.ValidateAsync(string)

        public Task ValidateEmailsAsync(string emailAddresses, AsyncCompletedEventHandler callback, object userState) {
            return this.ValidateEmailsAsync(emailAddresses, new[] { ',', ';', '\r', '\n' }, callback, userState);
        }

        public Task ValidateEmailsAsync(string emailAddresses, object userState) {
            return this.ValidateEmailsAsync(emailAddresses, OnValidateEmailsCompleted, userState);        
        }

        public Task ValidateEmailsAsync(string emailAddresses) {
            return this.ValidateEmailsAsync(emailAddresses, OnValidateEmailsCompleted, null);
        }
        #endregion

        #region EmailValidator.ValidateAsync(DataSet, string, string)

        /// <summary>
        /// Asynchronously validates emails in a DataSet.
        /// </summary>
        /// <param name="validateDataSet">The validate data set.</param>
        /// <param name="emailListTableName">The email list table name.</param>
        /// <param name="emailColumnName">The email column name.</param>
        /// <param name="callback">The callback to invoke when the asynchronous operation completes.</param>
        /// <param name="userState">A user-defined object passed to the callback.</param>
        /// <returns>A Task object representing the asynchronous operation.</returns>
        /// <exception cref="EmailValidatorException">An unknown error occured.</exception>
        public Task ValidateEmailsAsync(DataSet validateDataSet, string emailListTableName, string emailColumnName, AsyncCompletedEventHandler callback, object userState) {
            if (validateDataSet == null) {
                throw new ArgumentNullException("validateDataSet");
            }

            return this.RunTaskAsync(callback, userState, ExecuteAsyncMethod, (int)AsyncMethod.ValidateDataSet, validateDataSet, emailListTableName, emailColumnName);
        }    

        public Task ValidateEmailsAsync(DataSet validateDataSet, string emailListTableName, string emailColumnName, object userState) {
            return this.ValidateEmailsAsync(validateDataSet, emailListTableName, emailColumnName, OnValidateEmailsCompleted, userState);
        }

        public Task ValidateEmailsAsync(DataSet validateDataSet, string emailListTableName, string emailColumnName) {
            return this.ValidateEmailsAsync(validateDataSet, emailListTableName, emailColumnName, OnValidateEmailsCompleted, null);
        }

        #endregion

        #region EmailValidator.ValidateAsync(DataSet)

        public Task ValidateEmailsAsync(DataSet validateDataSet, AsyncCompletedEventHandler callback, object userState) {
            return this.ValidateEmailsAsync(validateDataSet, null, null, callback, userState);
        }

        public Task ValidateEmailsAsync(DataSet validateDataSet, object userState) {
            return this.ValidateEmailsAsync(validateDataSet, null, null, OnValidateEmailsCompleted, userState);
        }

        public Task ValidateEmailsAsync(DataSet validateDataSet) {
            return this.ValidateEmailsAsync(validateDataSet, null, null, OnValidateEmailsCompleted, null);
        }
        #endregion

        #region EmailValidator.ValidateAsync(DataTable, string)

        /// <summary>
        /// Asynchronously validates emails in a DataTable.
        /// </summary>
        /// <param name="validateDataTable">The validate data table.</param>
        /// <param name="emailColumnName">Name of the email column.</param>
        /// <param name="callback">The callback to invoke when the asynchronous operation completes.</param>
        /// <param name="userState">A user-defined object passed to the callback.</param>
        /// <returns>A Task object representing the asynchronous operation.</returns>
        /// <exception cref="EmailValidatorException">An unknown error occured.</exception>
        public Task ValidateEmailsAsync(DataTable validateDataTable, string emailColumnName, AsyncCompletedEventHandler callback, object userState) {
            if (validateDataTable == null) {
                throw new ArgumentNullException("validateDataTable");
            }

            return this.RunTaskAsync(callback, userState, ExecuteAsyncMethod, (int)AsyncMethod.ValidateDataTable, validateDataTable, emailColumnName);
        }

        public Task ValidateEmailsAsync(DataTable validateDataTable, string emailColumnName, object userState) {
            return this.ValidateEmailsAsync(validateDataTable, emailColumnName, OnValidateEmailsCompleted, userState);
        }

        public Task ValidateEmailsAsync(DataTable validateDataTable, string emailColumnName) {
            return this.ValidateEmailsAsync(validateDataTable, emailColumnName, OnValidateEmailsCompleted, null);
        }
        #endregion

        #region EmailValidator.ValidateAsync(DataTable)

        public Task ValidateEmailsAsync(DataTable validateDataTable, AsyncCompletedEventHandler callback, object userState) {
            return this.ValidateEmailsAsync(validateDataTable, null, callback, userState);
        }

        public Task ValidateEmailsAsync(DataTable validateDataTable, object userState) {
            return this.ValidateEmailsAsync(validateDataTable, null, OnValidateEmailsCompleted, userState);
        }

        public Task ValidateEmailsAsync(DataTable validateDataTable) {
            return this.ValidateEmailsAsync(validateDataTable, null, OnValidateEmailsCompleted, null);
        }
        #endregion

        #region EmailValidator.ValidateAsync(IDataReader, string)

        /// <summary>
        /// Asynchronously validates email addresses in a DataReader.
        /// </summary>
        /// <param name="validateDataReader">An IDataReader object contains email data.</param>
        /// <param name="callback">The callback to invoke when the asynchronous operation completes.</param>
        /// <param name="userState">A user-defined object passed to the callback.</param>
        /// <returns>A Task object representing the asynchronous operation.</returns>
        /// <exception cref="EmailValidatorException">An unknown error occured.</exception>
        public Task ValidateEmailsAsync(IDataReader validateDataReader, AsyncCompletedEventHandler callback, object userState) {
            if (validateDataReader == null) {
                throw new ArgumentNullException("validateDataReader");
            }

            // The field name is always null here, so the first field of the reader is used.
            return this.RunTaskAsync(callback, userState, ExecuteAsyncMethod, (int)AsyncMethod.ValidateDataReader, validateDataReader, null);
        }

        public Task ValidateEmailsAsync(IDataReader validateDataReader, object userState) {
            return this.ValidateEmailsAsync(validateDataReader, OnValidateEmailsCompleted, userState);
        }

        public Task ValidateEmailsAsync(IDataReader validateDataReader) {
            return this.ValidateEmailsAsync(validateDataReader, OnValidateEmailsCompleted, null);
        }
        #endregion

        #region EmailValidator.GetMailExchangeRecords(string)

        /// <summary>
        /// Occurs after an asynchronous mail exchange records lookup operation completes.
        /// </summary>
        [Description("Occurs after an asynchronous mail exchange records lookup operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<MailExchangeRecord[]> GetMailExchangeRecordsCompleted;

        /// <summary>
        /// Raises the GetMailExchangeRecordsCompleted event when an asynchronous mail exchange records lookup operation completes.
        /// </summary>
        /// <param name="sender">Reference to the event sender.</param>
        /// <param name="e">An ExtendedAsyncCompletedEventArgs object that contains the event data.</param>
        protected virtual void OnGetMailExchangeRecordsCompleted(object sender, ExtendedAsyncCompletedEventArgs<MailExchangeRecord[]> e) {
            ExtendedAsyncCompletedEventHandler<MailExchangeRecord[]> e2 = GetMailExchangeRecordsCompleted;
            if (e2 != null) {
                e2(sender, e);
            }
        }

        /// <summary>
        /// This method returns a <see cref="MailExchangeRecord" /> list of a specified domain.
        /// </summary>
        /// <param name="domainName">Domain name of the email address.</param>
        /// <param name="callback">The callback to invoke when asynchronous operation completes.</param>
        /// <param name="userState">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>A Task object representing the asynchronous operation.</returns>
        /// <exception cref="ArgumentNullException">The email is null.</exception>
        public Task<MailExchangeRecord[]> GetMailExchangeRecordsAsync(string domainName, ExtendedAsyncCompletedEventHandler<MailExchangeRecord[]> callback, object userState) {
            if (domainName == null) {
                throw new ArgumentNullException("domainName");
            }

            return this.RunTaskAsync(callback, userState, ExecuteAsyncMethod, (int)AsyncMethod.GetMailExchangeRecords, domainName);
        }

        /// <summary>
        /// This method returns a <see cref="MailExchangeRecord" /> list of a specified domain.
        /// </summary>
        /// <param name="domainName">Domain name of the email address.</param>
        /// <param name="userState">A user-defined object that will be passed to the callback delegate.</param>
        /// <returns>A Task object representing the asynchronous operation.</returns>
        public Task<MailExchangeRecord[]> GetMailExchangeRecordsAsync(string domainName, object userState) {
            return GetMailExchangeRecordsAsync(domainName, OnGetMailExchangeRecordsCompleted, userState);
        }

        /// <summary>
        /// This method returns a <see cref="MailExchangeRecord" /> list of a specified domain.
        /// </summary>
        /// <param name="domainName">Domain name of the email address.</param>
        /// <returns>A Task object representing the asynchronous operation.</returns>
        public Task<MailExchangeRecord[]> GetMailExchangeRecordsAsync(string domainName) {
            return GetMailExchangeRecordsAsync(domainName, OnGetMailExchangeRecordsCompleted, null);
        }
        #endregion

        #endregion
    }
}
