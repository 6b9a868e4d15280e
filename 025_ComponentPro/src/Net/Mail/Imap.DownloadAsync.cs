using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Net.Security;
#if (PocketPC || Smartphone || WindowsCE)
using System.Windows.Forms;
#endif
using ComponentPro.Diagnostics;
namespace ComponentPro.Net.Mail
{ 
    /// <summary>
    /// The Imap component implements the client-side functionality of the IMAP4.1 protocol.
    /// </summary>
    public partial class Imap : Component, ITraceSource, INetClient, IAsyncProvider
    {
        /// <summary>
        /// The delegate that will handle the DownloadMailMessageCompleted event.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<MailMessage> DownloadMailMessageCompleted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                ak = (ExtendedAsyncCompletedEventHandler<MailMessage>)Delegate.Combine(ak, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                ak = (ExtendedAsyncCompletedEventHandler<MailMessage>)Delegate.Remove(ak, value);
            }
        }
        /// <summary>
        /// Raises the DownloadMailMessageCompleted event.
        /// </summary>
        protected virtual void OnDownloadMailMessageCompleted(object sender, ExtendedAsyncCompletedEventArgs<MailMessage> e)
        {
            ExtendedAsyncCompletedEventHandler<MailMessage> eh = ak;
            if (eh != null)
            {
                eh(sender, e);
            }
        }
        /// <summary>
        /// Asynchronously downloads the mail message from the Inbox folder.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the message to be read from the inbox.</param>
        /// <param name="callback">The callback that is executed when the operation finishes.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        /// <remarks><p>You can retrieve the results that the operation completed. You can use the corresponding events to obtain operation completion and progress information.</p>
        /// </remarks> 
        public ExtendedAsyncResult<MailMessage> DownloadMailMessageAsync(int messageInboxIndex, ExtendedAsyncCompletedEventHandler<MailMessage> callback, object userState)
        {
            Imap thisObject = this;
            ExtendedAsyncCompletedEventHandler<MailMessage> asyncCallback = callback;
            object asyncUserState = userState;
            RunSyncDelegate longRunningMethod = new RunSyncDelegate(this.RunSync);
            int methodType = 31;
            return AsyncMethod.StartAsync<MailMessage>(thisObject, asyncCallback, asyncUserState, longRunningMethod, methodType, messageInboxIndex);
        }
        public ExtendedAsyncResult<MailMessage> DownloadMailMessageAsync(int messageInboxIndex, object userState)
        {
            return DownloadMailMessageAsync(messageInboxIndex, new ExtendedAsyncCompletedEventHandler<MailMessage>(this.OnDownloadMailMessageCompleted), userState);
        }
        public ExtendedAsyncResult<MailMessage> DownloadMailMessageAsync(int messageInboxIndex)
        {
            return DownloadMailMessageAsync(messageInboxIndex, new ExtendedAsyncCompletedEventHandler<MailMessage>(this.OnDownloadMailMessageCompleted), null);
        }
        /// <summary>
        /// Asynchronously downloads the mail message from the Inbox folder.
        /// </summary>
        /// <param name="uniqueId">A unique ID or a sequence number defining the message to be read.</param>
        /// <param name="callback">The callback that is executed when the operation finishes.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        /// <remarks><p>You can retrieve the results that the operation completed. You can use the corresponding events to obtain operation completion and progress information.</p>
        /// </remarks> 
        public ExtendedAsyncResult<MailMessage> DownloadMailMessageAsync(string uniqueId, ExtendedAsyncCompletedEventHandler<MailMessage> callback, object userState)
        {
            Imap thisObject = this;
            ExtendedAsyncCompletedEventHandler<MailMessage> asyncCallback = callback;
            object asyncUserState = userState;
            RunSyncDelegate longRunningMethod = new RunSyncDelegate(this.RunSync);
            int methodType = 32;
            return AsyncMethod.StartAsync<MailMessage>(thisObject, asyncCallback, asyncUserState, longRunningMethod, methodType, uniqueId);
        }
        public ExtendedAsyncResult<MailMessage> DownloadMailMessageAsync(string uniqueId, object userState)
        {
            return DownloadMailMessageAsync(uniqueId, new ExtendedAsyncCompletedEventHandler<MailMessage>(this.OnDownloadMailMessageCompleted), userState);
        }
        public ExtendedAsyncResult<MailMessage> DownloadMailMessageAsync(string uniqueId)
        {
            return DownloadMailMessageAsync(uniqueId, new ExtendedAsyncCompletedEventHandler<MailMessage>(this.OnDownloadMailMessageCompleted), null);
        }
        /// <summary>
        /// The delegate that will handle the DownloadMimeMessageCompleted event.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<MimeMessage> DownloadMimeMessageCompleted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                al = (ExtendedAsyncCompletedEventHandler<MimeMessage>)Delegate.Combine(al, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                al = (ExtendedAsyncCompletedEventHandler<MimeMessage>)Delegate.Remove(al, value);
            }
        }
        /// <summary>
        /// Raises the DownloadMimeMessageCompleted event.
        /// </summary>
        protected virtual void OnDownloadMimeMessageCompleted(object sender, ExtendedAsyncCompletedEventArgs<MimeMessage> e)
        {
            ExtendedAsyncCompletedEventHandler<MimeMessage> eh = al;
            if (eh != null)
            {
                eh(sender, e);
            }
        }
        /// <summary>
        /// Asynchronously downloads the MIME message from the Inbox folder.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the message to be read from the inbox.</param>
        /// <param name="callback">The callback that is executed when the operation finishes.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        public ExtendedAsyncResult<MimeMessage> DownloadMimeMessageAsync(int messageInboxIndex, ExtendedAsyncCompletedEventHandler<MimeMessage> callback, object userState)
        {
            Imap thisObject = this;
            ExtendedAsyncCompletedEventHandler<MimeMessage> asyncCallback = callback;
            object asyncUserState = userState;
            RunSyncDelegate longRunningMethod = new RunSyncDelegate(this.RunSync);
            int methodType = 33;
            return AsyncMethod.StartAsync<MimeMessage>(thisObject, asyncCallback, asyncUserState, longRunningMethod, methodType, messageInboxIndex);
        }
        ///<summary>
        ///Asynchronously downloads the MIME message from the Inbox folder.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the message to be read from the inbox.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        public ExtendedAsyncResult<MimeMessage> DownloadMimeMessageAsync(int messageInboxIndex, object userState)
        {
            return DownloadMimeMessageAsync(messageInboxIndex, new ExtendedAsyncCompletedEventHandler<MimeMessage>(this.OnDownloadMimeMessageCompleted), userState);
        }
        ///<summary>
        ///Asynchronously downloads the MIME message from the Inbox folder.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the message to be read from the inbox.</param>
        public ExtendedAsyncResult<MimeMessage> DownloadMimeMessageAsync(int messageInboxIndex)
        {
            return DownloadMimeMessageAsync(messageInboxIndex, new ExtendedAsyncCompletedEventHandler<MimeMessage>(this.OnDownloadMimeMessageCompleted), null);
        }
        /// <summary>
        /// Asynchronously downloads the MIME message from the Inbox folder.
        /// </summary>
        /// <param name="uniqueId">A unique ID or a sequence number defining the message to be read.</param>
        /// <param name="callback">The callback that is executed when the operation finishes.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        public ExtendedAsyncResult<MimeMessage> DownloadMimeMessageAsync(string uniqueId, ExtendedAsyncCompletedEventHandler<MimeMessage> callback, object userState)
        {
            Imap thisObject = this;
            ExtendedAsyncCompletedEventHandler<MimeMessage> asyncCallback = callback;
            object asyncUserState = userState;
            RunSyncDelegate longRunningMethod = new RunSyncDelegate(this.RunSync);
            int methodType = 34;
            return AsyncMethod.StartAsync<MimeMessage>(thisObject, asyncCallback, asyncUserState, longRunningMethod, methodType, uniqueId);
        }
        ///<summary>
        ///Asynchronously downloads the MIME message from the Inbox folder.
        /// </summary>
        /// <param name="uniqueId">A unique ID or a sequence number defining the message to be read.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        public ExtendedAsyncResult<MimeMessage> DownloadMimeMessageAsync(string uniqueId, object userState)
        {
            return DownloadMimeMessageAsync(uniqueId, new ExtendedAsyncCompletedEventHandler<MimeMessage>(this.OnDownloadMimeMessageCompleted), userState);
        }
        ///<summary>
        ///Asynchronously downloads the MIME message from the Inbox folder.
        /// </summary>
        /// <param name="uniqueId">A unique ID or a sequence number defining the message to be read.</param>
        public ExtendedAsyncResult<MimeMessage> DownloadMimeMessageAsync(string uniqueId)
        {
            return DownloadMimeMessageAsync(uniqueId, new ExtendedAsyncCompletedEventHandler<MimeMessage>(this.OnDownloadMimeMessageCompleted), null);
        }
        /// <summary>
        /// The delegate that will handle the DownloadMessageHeadersCompleted event.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<long> DownloadMessageHeadersCompleted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                am = (ExtendedAsyncCompletedEventHandler<long>)Delegate.Combine(am, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                am = (ExtendedAsyncCompletedEventHandler<long>)Delegate.Remove(am, value);
            }
        }
        /// <summary>
        /// Raises the DownloadMessageHeadersCompleted event.
        /// </summary>
        protected virtual void OnDownloadMessageHeadersCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            ExtendedAsyncCompletedEventHandler<long> eh = am;
            if (eh != null)
            {
                eh(sender, e);
            }
        }
        /// <summary>
        /// Asynchronously downloads the message headers from the Inbox folder.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the message to be read from the inbox.</param>
        /// <param name="output">The stream to save the the headers.</param>
        /// <param name="callback">The callback that is executed when the operation finishes.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        public ExtendedAsyncResult<long> DownloadMessageHeadersAsync(int messageInboxIndex, Stream output, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            if (output == null)
            {
                throw new ArgumentNullException("output");
            }
            else if (output.CanWrite == false)
            {
                throw new IOException("Stream is not writable.");
            }
            Imap thisObject = this;
            ExtendedAsyncCompletedEventHandler<long> asyncCallback = callback;
            object asyncUserState = userState;
            RunSyncDelegate longRunningMethod = new RunSyncDelegate(this.RunSync);
            int methodType = 35;
            return AsyncMethod.StartAsync<long>(thisObject, asyncCallback, asyncUserState, longRunningMethod, methodType,
                messageInboxIndex, output);
        }
        ///<summary>
        ///Asynchronously downloads the message headers from the Inbox folder.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the message to be read from the inbox.</param>
        /// <param name="output">The stream to save the the headers.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        public ExtendedAsyncResult<long> DownloadMessageHeadersAsync(int messageInboxIndex, Stream output, object userState)
        {
            return DownloadMessageHeadersAsync(messageInboxIndex, output, new ExtendedAsyncCompletedEventHandler<long>(this.OnDownloadMessageHeadersCompleted), userState);
        }
        ///<summary>
        ///Asynchronously downloads the message headers from the Inbox folder.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the message to be read from the inbox.</param>
        /// <param name="output">The stream to save the the headers.</param>
        public ExtendedAsyncResult<long> DownloadMessageHeadersAsync(int messageInboxIndex, Stream output)
        {
            return DownloadMessageHeadersAsync(messageInboxIndex, output, new ExtendedAsyncCompletedEventHandler<long>(this.OnDownloadMessageHeadersCompleted), null);
        }
        /// <summary>
        /// Asynchronously downloads the message headers from the Inbox folder.
        /// </summary>
        /// <param name="uniqueId">A unique ID or a sequence number defining the message to be read.</param>
        /// <param name="output">The stream to save the the headers.</param>
        /// <param name="callback">The callback that is executed when the operation finishes.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        public ExtendedAsyncResult<long> DownloadMessageHeadersAsync(string uniqueId, Stream output, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            if (output == null)
            {
                throw new ArgumentNullException("output");
            }
            else if (output.CanWrite == false)
            {
                throw new IOException("Stream is not writable.");
            }
            Imap thisObject = this;
            ExtendedAsyncCompletedEventHandler<long> asyncCallback = callback;
            object asyncUserState = userState;
            RunSyncDelegate longRunningMethod = new RunSyncDelegate(this.RunSync);
            int methodType = 36;
            return AsyncMethod.StartAsync<long>(thisObject, asyncCallback, asyncUserState, longRunningMethod, methodType,
                uniqueId, output);
        }
        ///<summary>
        ///Asynchronously downloads the message headers from the Inbox folder.
        /// </summary>
        /// <param name="uniqueId">A unique ID or a sequence number defining the message to be read.</param>
        /// <param name="output">The stream to save the the headers.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        public ExtendedAsyncResult<long> DownloadMessageHeadersAsync(string uniqueId, Stream output, object userState)
        {
            return DownloadMessageHeadersAsync(uniqueId, output, new ExtendedAsyncCompletedEventHandler<long>(this.OnDownloadMessageHeadersCompleted), userState);
        }
        ///<summary> 
        /// Asynchronously downloads the message headers from the Inbox folder.
        ///</summary>
        /// <param name="uniqueId">A unique ID or a sequence number defining the message to be read.</param>
        /// <param name="output">The stream to save the the headers.</param>
        public ExtendedAsyncResult<long> DownloadMessageHeadersAsync(string uniqueId, Stream output)
        {
            return DownloadMessageHeadersAsync(uniqueId, output, new ExtendedAsyncCompletedEventHandler<long>(this.OnDownloadMessageHeadersCompleted), null);
        }
        /// <summary>
        /// Asynchronously downloads the message from the Inbox folder.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the message to be read from the inbox.</param>
        /// <param name="fileName">The name of file to save the message.</param>
        /// <param name="callback">The callback that is executed when the operation finishes.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        public ExtendedAsyncResult<long> DownloadMessageAsync(int messageInboxIndex, string fileName, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            else if (fileName.Length == 0)
            {
                throw new ArgumentException("Argument cannot be empty.", "fileName");
            }
            ImapMessageIdCollection.Validate(messageInboxIndex);
            Imap thisObject = this;
            ExtendedAsyncCompletedEventHandler<long> asyncCallback = callback;
            object asyncUserState = userState;
            RunSyncDelegate longRunningMethod = new RunSyncDelegate(this.RunSync);
            int methodType = 29;
            return AsyncMethod.StartAsync<long>(thisObject, asyncCallback, asyncUserState, longRunningMethod, methodType,
                messageInboxIndex, fileName, -1L, -1);
        }
        /// <summary>
        /// Asynchronously downloads the message from the Inbox folder.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the message to be read from the inbox.</param>
        /// <param name="fileName">The name of file to save the message.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        public ExtendedAsyncResult<long> DownloadMessageAsync(int messageInboxIndex, string fileName, object userState)
        {
            return DownloadMessageAsync(messageInboxIndex, fileName, new ExtendedAsyncCompletedEventHandler<long>(this.OnDownloadMessageCompleted), userState);
        }
        public ExtendedAsyncResult<long> DownloadMessageAsync(int messageInboxIndex, string fileName)
        {
            return DownloadMessageAsync(messageInboxIndex, fileName, new ExtendedAsyncCompletedEventHandler<long>(this.OnDownloadMessageCompleted), null);
        }
        /// <summary>
        /// Asynchronously downloads the message from the Inbox folder.
        /// </summary>
        /// <param name="uniqueId">A unique ID or a sequence number defining the message to be read.</param>
        /// <param name="fileName">The name of file to save the message.</param>
        /// <param name="callback">The callback that is executed when the operation finishes.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        public ExtendedAsyncResult<long> DownloadMessageAsync(string uniqueId, string fileName, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            else if (fileName.Length == 0)
            {
                throw new ArgumentException("Argument cannot be empty.", "fileName");
            }
            ImapMessageIdCollection.Validate(uniqueId);
            Imap thisObject = this;
            ExtendedAsyncCompletedEventHandler<long> asyncCallback = callback;
            object asyncUserState = userState;
            RunSyncDelegate longRunningMethod = new RunSyncDelegate(this.RunSync);
            int methodType = 30;
            return AsyncMethod.StartAsync<long>(thisObject, asyncCallback, asyncUserState, longRunningMethod, methodType,
                uniqueId, fileName, -1L, -1);
        }
        /// <summary>
        /// Asynchronously downloads the message from the Inbox folder.
        /// </summary>
        /// <param name="uniqueId">A unique ID or a sequence number defining the message to be read.</param>
        /// <param name="fileName">The name of file to save the message.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        public ExtendedAsyncResult<long> DownloadMessageAsync(string uniqueId, string fileName, object userState)
        {
            return DownloadMessageAsync(uniqueId, fileName, new ExtendedAsyncCompletedEventHandler<long>(this.OnDownloadMessageCompleted), userState);
        }
        public ExtendedAsyncResult<long> DownloadMessageAsync(string uniqueId, string fileName)
        {
            return DownloadMessageAsync(uniqueId, fileName, new ExtendedAsyncCompletedEventHandler<long>(this.OnDownloadMessageCompleted), null);
        }
        /// <summary>
        /// Asynchronously downloads the message from the Inbox folder.
        /// </summary>
        /// <param name="uniqueId">A unique ID or a sequence number defining the message to be read.</param>
        /// <param name="fileName">The name of file to save the message.</param>
        /// <param name="remoteOffset">The file offset to request for retrieval.</param>
        /// <param name="length">The number of bytes that is retrieved.</param>
        /// <param name="callback">The callback that is executed when the operation finishes.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        public ExtendedAsyncResult<long> DownloadMessageAsync(string uniqueId, string fileName, long remoteOffset, int length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            else if (fileName.Length == 0)
            {
                throw new ArgumentException("Argument cannot be empty.", "fileName");
            }
            else if (remoteOffset < 0)
            {
                throw new ArgumentOutOfRangeException("remoteOffset", "Argument is out of range of valid values.");
            }
            ImapMessageIdCollection.Validate(uniqueId);
            Imap thisObject = this;
            ExtendedAsyncCompletedEventHandler<long> asyncCallback = callback;
            object asyncUserState = userState;
            RunSyncDelegate longRunningMethod = new RunSyncDelegate(this.RunSync);
            int methodType = 30;
            return AsyncMethod.StartAsync<long>(thisObject, asyncCallback, asyncUserState, longRunningMethod, methodType,
                uniqueId, fileName, remoteOffset, length);
        }
        /// <summary>
        /// Asynchronously downloads the message from the Inbox folder.
        /// </summary>
        /// <param name="uniqueId">A unique ID or a sequence number defining the message to be read.</param>
        /// <param name="fileName">The name of file to save the message.</param>
        /// <param name="remoteOffset">The file offset to request for retrieval.</param>
        /// <param name="length">The number of bytes that is retrieved.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        public ExtendedAsyncResult<long> DownloadMessageAsync(string uniqueId, string fileName, long remoteOffset, int length, object userState)
        {
            return DownloadMessageAsync(uniqueId, fileName, remoteOffset, length, new ExtendedAsyncCompletedEventHandler<long>(this.OnDownloadMessageCompleted), userState);
        }
        /// <summary>
        /// Asynchronously downloads the message from the Inbox folder.
        /// </summary>
        /// <param name="uniqueId">A unique ID or a sequence number defining the message to be read.</param>
        /// <param name="fileName">The name of file to save the message.</param>
        /// <param name="remoteOffset">The file offset to request for retrieval.</param>
        /// <param name="length">The number of bytes that is retrieved.</param>
        public ExtendedAsyncResult<long> DownloadMessageAsync(string uniqueId, string fileName, long remoteOffset, int length)
        {
            return DownloadMessageAsync(uniqueId, fileName, remoteOffset, length, new ExtendedAsyncCompletedEventHandler<long>(this.OnDownloadMessageCompleted), null);
        }
        /// <summary>
        /// Controls whether component's events should be invoked within asynchronous tasks execution thread or on
        /// thread where an asynchronous task has been started.
        /// </summary>
        public bool InvokeFromCurrentThreads
        {
            get
            {
                return _invokeFromCurrentThreads;
            }
            set
            {
                _invokeFromCurrentThreads = value;
            }
        }
        /// <summary>
        /// The delegate that will handle the DownloadMessagePartCompleted event.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<object> DownloadMessagePartCompleted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                an = (ExtendedAsyncCompletedEventHandler<object>)Delegate.Combine(an, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                an = (ExtendedAsyncCompletedEventHandler<object>)Delegate.Remove(an, value);
            }
        }
        /// <summary>
        /// Raises the DownloadMessagePartCompleted event.
        /// </summary>
        protected virtual void OnDownloadMessagePartCompleted(object sender, ExtendedAsyncCompletedEventArgs<object> e)
        {
            ExtendedAsyncCompletedEventHandler<object> eh = an;
            if (eh != null)
            {
                eh(sender, e);
            }
        }
        /// <summary>
        /// Asynchronously downloads the message part from the Inbox folder.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the message to be read from the inbox.</param>
        /// <param name="partId">The message part id.</param>
        /// <param name="output">The output for saving the downloaded data.</param>
        /// <param name="callback">The callback that is executed when the operation finishes.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        public ExtendedAsyncResult DownloadMessagePartAsync(int messageInboxIndex, string partId, Stream output, ExtendedAsyncCompletedEventHandler<object> callback, object userState)
        {
            if (output == null)
            {
                throw new ArgumentNullException("output");
            }
            else if (output.CanWrite == false)
            {
                throw new IOException("Stream is not writable.");
            }
            Imap thisObject = this;
            ExtendedAsyncCompletedEventHandler<object> asyncCallback = callback;
            object asyncUserState = userState;
            RunSyncDelegate longRunningMethod = new RunSyncDelegate(this.RunSync);
            int methodType = 37;
            return AsyncMethod.StartAsync<object>(thisObject, asyncCallback, asyncUserState, longRunningMethod, methodType,
                ImapMessageIdCollection.Build(messageInboxIndex), partId, output, true);
        }
        /// <summary>
        /// Asynchronously downloads the message part from the Inbox folder.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the message to be read from the inbox.</param>
        /// <param name="partId">The message part id.</param>
        /// <param name="output">The output for saving the downloaded data.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        public ExtendedAsyncResult DownloadMessagePartAsync(int messageInboxIndex, string partId, Stream output, object userState)
        {ExtendedAsyncCompletedEventHandler<object> asyncCallback = new ExtendedAsyncCompletedEventHandler<object>(this.OnDownloadMessagePartCompleted);
            return DownloadMessagePartAsync(messageInboxIndex, partId, output, asyncCallback, userState);
        }
        /// <summary>
        /// Asynchronously downloads the message part from the Inbox folder.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the message to be read from the inbox.</param>
        /// <param name="partId">The message part id.</param>
        /// <param name="output">The output for saving the downloaded data.</param>
        public ExtendedAsyncResult DownloadMessagePartAsync(int messageInboxIndex, string partId, Stream output)
        {
            return DownloadMessagePartAsync(messageInboxIndex, partId, output, new ExtendedAsyncCompletedEventHandler<object>(this.OnDownloadMessagePartCompleted), null);
        }
        /// <summary>
        /// Asynchronously downloads the message part from the Inbox folder.
        /// </summary>
        /// <param name="uniqueId">A unique ID or a sequence number defining the message to be read.</param>
        /// <param name="partId">The message part id.</param>
        /// <param name="output">The output for saving the downloaded data.</param>
        /// <param name="callback">The callback that is executed when the operation finishes.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        public ExtendedAsyncResult DownloadMessagePartAsync(string uniqueId, string partId, Stream output, ExtendedAsyncCompletedEventHandler<object> callback, object userState)
        {
            if (output == null)
            {
                throw new ArgumentNullException("output");
            }
            else if (output.CanWrite == false)
            {
                throw new IOException("Stream is not writable.");
            }
            Imap thisObject = this;
            ExtendedAsyncCompletedEventHandler<object> asyncCallback = callback;
            object asyncUserState = userState;
            RunSyncDelegate longRunningMethod = new RunSyncDelegate(this.RunSync);
            int methodType = 37;
            return AsyncMethod.StartAsync<object>(thisObject, asyncCallback, asyncUserState, longRunningMethod, methodType,
                ImapMessageIdCollection.Build(uniqueId), partId, output, true);
        }
        /// <summary>
        /// Asynchronously downloads the message part from the Inbox folder.
        /// </summary>
        /// <param name="uniqueId">A unique ID or a sequence number defining the message to be read.</param>
        /// <param name="partId">The message part id.</param>
        /// <param name="output">The output for saving the downloaded data.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        public ExtendedAsyncResult DownloadMessagePartAsync(string uniqueId, string partId, Stream output, object userState)
        {
            return DownloadMessagePartAsync(uniqueId, partId, output, new ExtendedAsyncCompletedEventHandler<object>(this.OnDownloadMessagePartCompleted), userState);
        }
        /// <summary>
        /// Asynchronously downloads the message part from the Inbox folder.
        /// </summary>
        /// <param name="uniqueId">A unique ID or a sequence number defining the message to be read.</param>
        /// <param name="partId">The message part id.</param>
        /// <param name="output">The output for saving the downloaded data.</param>
        public ExtendedAsyncResult DownloadMessagePartAsync(string uniqueId, string partId, Stream output)
        {
            return DownloadMessagePartAsync(uniqueId, partId, output, new ExtendedAsyncCompletedEventHandler<object>(this.OnDownloadMessagePartCompleted), null);
        }
        /// <summary>
        /// Asynchronously downloads the message part from the Inbox folder.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the message to be read from the inbox.</param>
        /// <param name="partId">The message part id.</param>
        /// <param name="callback">The callback that is executed when the operation finishes.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        public ExtendedAsyncResult<object> DownloadMessagePartAsync(int messageInboxIndex, string partId, ExtendedAsyncCompletedEventHandler<object> callback, object userState)
        {
            Imap thisObject = this;
            ExtendedAsyncCompletedEventHandler<object> asyncCallback = callback;
            object asyncUserState = userState;
            RunSyncDelegate longRunningMethod = new RunSyncDelegate(this.RunSync);
            int methodType = 37;
            return AsyncMethod.StartAsync<object>(thisObject, asyncCallback, asyncUserState, longRunningMethod, methodType,
                ImapMessageIdCollection.Build(messageInboxIndex), partId, null, false);
        }
        /// <summary>
        /// Asynchronously downloads the message part from the Inbox folder.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the message to be read from the inbox.</param>
        /// <param name="partId">The message part id.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        public ExtendedAsyncResult<object> DownloadMessagePartAsync(int messageInboxIndex, string partId, object userState)
        {
            return DownloadMessagePartAsync(messageInboxIndex, partId, new ExtendedAsyncCompletedEventHandler<object>(this.OnDownloadMessagePartCompleted), userState);
        }
        /// <summary>
        /// Asynchronously downloads the message part from the Inbox folder.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the message to be read from the inbox.</param>
        /// <param name="partId">The message part id.</param>
        public ExtendedAsyncResult<object> DownloadMessagePartAsync(int messageInboxIndex, string partId)
        {
            return DownloadMessagePartAsync(messageInboxIndex, partId, new ExtendedAsyncCompletedEventHandler<object>(this.OnDownloadMessagePartCompleted), null);
        }
        /// <summary>
        /// Asynchronously downloads the message part from the Inbox folder.
        /// </summary>
        /// <param name="uniqueId">A unique ID or a sequence number defining the message to be read.</param>
        /// <param name="partId">The message part id.</param>
        /// <param name="callback">The callback that is executed when the operation finishes.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        public ExtendedAsyncResult<object> DownloadMessagePartAsync(string uniqueId, string partId, ExtendedAsyncCompletedEventHandler<object> callback, object userState)
        {
            Imap thisObject = this;
            ExtendedAsyncCompletedEventHandler<object> asyncCallback = callback;
            object asyncUserState = userState;
            RunSyncDelegate longRunningMethod = new RunSyncDelegate(this.RunSync);
            int methodType = 37;
            return AsyncMethod.StartAsync<object>(thisObject, asyncCallback, asyncUserState, longRunningMethod, methodType,
                ImapMessageIdCollection.Build(uniqueId), partId, null, false);
        }
        /// <summary>
        /// Asynchronously downloads the message part from the Inbox folder.
        /// </summary>
        /// <param name="uniqueId">A unique ID or a sequence number defining the message to be read.</param>
        /// <param name="partId">The message part id.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        public ExtendedAsyncResult<object> DownloadMessagePartAsync(string uniqueId, string partId, object userState)
        {
            return DownloadMessagePartAsync(uniqueId, partId, new ExtendedAsyncCompletedEventHandler<object>(this.OnDownloadMessagePartCompleted), userState);
        }
        /// <summary>
        /// Asynchronously downloads the message part from the Inbox folder.
        /// </summary>
        /// <param name="uniqueId">A unique ID or a sequence number defining the message to be read.</param>
        /// <param name="partId">The message part id.</param>
        public ExtendedAsyncResult<object> DownloadMessagePartAsync(string uniqueId, string partId)
        {
            return DownloadMessagePartAsync(uniqueId, partId, new ExtendedAsyncCompletedEventHandler<object>(this.OnDownloadMessagePartCompleted), null);
        }

        /// <summary>
        /// The delegate that will handle the DownloadImapMessageCompleted event.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<ImapMessage> DownloadImapMessageCompleted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                ao = (ExtendedAsyncCompletedEventHandler<ImapMessage>)Delegate.Combine(ao, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                ao = (ExtendedAsyncCompletedEventHandler<ImapMessage>)Delegate.Remove(ao, value);
            }
        }
        /// <summary>
        /// Raises the DownloadImapMessageCompleted event.
        /// </summary>
        protected virtual void OnDownloadImapMessageCompleted(object sender, ExtendedAsyncCompletedEventArgs<ImapMessage> e)
        {
            ExtendedAsyncCompletedEventHandler<ImapMessage> eh = ao;
            if (eh != null)
            {
                eh(sender, e);
            }
        }
        /// <summary>
        /// Asynchronously downloads the message from Inbox folder and raises a DownloadImapMessageCompleted event.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the message to be read from the inbox.</param>
        /// <param name="parts">The parts of the message to be downloaded.</param>
        /// <param name="callback">
        /// Name of the method that will be executed when the operation completes.
        /// </param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        /// <remarks>
        /// You can use the properties of ExtendedAsyncResult class to get results or to check whether the operation has completed.
        /// You can use the corresponding events to obtain operation completion and progress information.
        /// </remarks>
        public ExtendedAsyncResult<ImapMessage> DownloadImapMessageAsync(int messageInboxIndex, ImapEnvelopeParts parts, ExtendedAsyncCompletedEventHandler<ImapMessage> callback, object userState)
        {
            Imap thisObject = this;
            ExtendedAsyncCompletedEventHandler<ImapMessage> asyncCallback = callback;
            object asyncUserState = userState;
            RunSyncDelegate longRunningMethod = new RunSyncDelegate(this.RunSync);
            int methodType = 38;
            return AsyncMethod.StartAsync<ImapMessage>(thisObject, asyncCallback, asyncUserState, longRunningMethod, methodType,
                messageInboxIndex, parts);
        }
        /// <summary>
        /// Asynchronously downloads the message from Inbox folder and raises a DownloadImapMessageCompleted event.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the message to be read from the inbox.</param>
        /// <param name="parts">The parts of the message to be downloaded.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        /// <remarks>
        /// You can use the properties of ExtendedAsyncResult class to get results or to check whether the operation has completed.
        /// You can use the corresponding events to obtain operation completion and progress information.
        /// </remarks>
        public ExtendedAsyncResult<ImapMessage> DownloadImapMessageAsync(int messageInboxIndex, ImapEnvelopeParts parts, object userState)
        {
            return DownloadImapMessageAsync(messageInboxIndex, parts, new ExtendedAsyncCompletedEventHandler<ImapMessage>(this.OnDownloadImapMessageCompleted), userState);
        }
        /// <summary>
        /// Asynchronously downloads the message from Inbox folder and raises a DownloadImapMessageCompleted event.
        /// </summary>
        /// <param name="messageInboxIndex">The index of the message to be read from the inbox.</param>
        /// <param name="parts">The parts of the message to be downloaded.</param>
        /// <remarks>
        /// You can use the properties of ExtendedAsyncResult class to get results or to check whether the operation has completed.
        /// You can use the corresponding events to obtain operation completion and progress information.
        /// </remarks>
        public ExtendedAsyncResult<ImapMessage> DownloadImapMessageAsync(int messageInboxIndex, ImapEnvelopeParts parts)
        {
            return DownloadImapMessageAsync(messageInboxIndex, parts, new ExtendedAsyncCompletedEventHandler<ImapMessage>(this.OnDownloadImapMessageCompleted), null);
        }
        /// <summary>
        /// Asynchronously downloads the message from Inbox folder and raises a DownloadImapMessageCompleted event.
        /// </summary>
        /// <param name="uniqueId">A unique ID or a sequence number defining the message to be read.</param>
        /// <param name="parts">The parts of the message to be downloaded.</param>
        /// <param name="callback">
        /// Name of the method that will be executed when the operation completes.
        /// </param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        /// <remarks>
        /// You can use the properties of ExtendedAsyncResult class to get results or to check whether the operation has completed.
        /// You can use the corresponding events to obtain operation completion and progress information.
        /// </remarks>
        public ExtendedAsyncResult<ImapMessage> DownloadImapMessageAsync(string uniqueId, ImapEnvelopeParts parts, ExtendedAsyncCompletedEventHandler<ImapMessage> callback, object userState)
        {
            Imap thisObject = this;
            ExtendedAsyncCompletedEventHandler<ImapMessage> asyncCallback = callback;
            object asyncUserState = userState;
            RunSyncDelegate longRunningMethod = new RunSyncDelegate(this.RunSync);
            int methodType = 39;
            return AsyncMethod.StartAsync<ImapMessage>(thisObject, asyncCallback, asyncUserState, longRunningMethod, methodType,
                uniqueId, parts);
        }
        /// <summary>
        /// Asynchronously downloads the message from Inbox folder and raises a DownloadImapMessageCompleted event.
        /// </summary>
        /// <param name="uniqueId">A unique ID or a sequence number defining the message to be read.</param>
        /// <param name="parts">The parts of the message to be downloaded.</param>
        /// <param name="userState">A user-defined object that is passed as an argument to a callback object.</param>
        /// <remarks>
        /// You can use the properties of ExtendedAsyncResult class to get results or to check whether the operation has completed.
        /// You can use the corresponding events to obtain operation completion and progress information.
        /// </remarks>
        public ExtendedAsyncResult<ImapMessage> DownloadImapMessageAsync(string uniqueId, ImapEnvelopeParts parts, object userState)
        {
            return DownloadImapMessageAsync(uniqueId, parts, new ExtendedAsyncCompletedEventHandler<ImapMessage>(this.OnDownloadImapMessageCompleted), userState);
        }
        /// <summary>
        /// Asynchronously downloads the message from Inbox folder and raises a DownloadImapMessageCompleted event.
        /// </summary>
        /// <param name="uniqueId">A unique ID or a sequence number defining the message to be read.</param>
        /// <param name="parts">The parts of the message to be downloaded.</param>
        /// <remarks>
        /// You can use the properties of ExtendedAsyncResult class to get results or to check whether the operation has completed.
        /// You can use the corresponding events to obtain operation completion and progress information.
        /// </remarks>
        public ExtendedAsyncResult<ImapMessage> DownloadImapMessageAsync(string uniqueId, ImapEnvelopeParts parts)
        {
            return DownloadImapMessageAsync(uniqueId, parts, new ExtendedAsyncCompletedEventHandler<ImapMessage>(this.OnDownloadImapMessageCompleted), null);
        }
    }
}
