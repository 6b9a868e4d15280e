using System;
using System.IO;
using System.ComponentModel;
using System.Threading;

namespace ComponentPro.Net.Mail
{
    partial class ImapClient
    {
        ///<overloads>Begins an asynchronous operation to download an e-mail message.</overloads> 
        ///<summary>
        ///Begins an asynchronous operation to download an e-mail message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessage</b> method is supposed to be used with EndDownloadMessage method together.
        ///if you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>DownloadMessageCompleted</b> event if you are a Windows programmer.
        ///You should close the connection with EndDownloadMessage method if you need download further more messages
        ///or releases the resources being held.
        ///</remarks>
        ///<param name="uniqueId">The unique identifier of e-mail message.</param>
        ///<param name="output">The Stream used to store download data.</param>                
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessage(string uniqueId, Stream output)
        {
            return BeginDownloadMessage(uniqueId, output, new AsyncCallback(OnDownloadMessageCompleted), null);
        }

        ///<summary>
        ///Begins an asynchronous operation to download an e-mail message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessage</b> method is supposed to be used with EndDownloadMessage method together.
        ///You should close the connection with EndDownloadMessage method if you need download further more messages
        ///or releases the resources being held.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="sequenceNumber">The sequence number of e-mail message.</param>
        ///<param name="fileName">The file name to store the downloaded message.</param>        
        ///<param name="callback">The delegate to receive notification when the operation is complete.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>			
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessage(int sequenceNumber, string fileName, AsyncCallback callback, object state)
        {
            AsyncCallback asyncCallback = callback;
            object asyncState = state;
            object[] args = new object[2];
            args[0 /*sequenceNumber*/] = sequenceNumber;
            args[1 /*fileName*/] = fileName;
            return BeginAsyncProcess(asyncCallback, asyncState, AsyncMethods.DownloadMessageFileMethod, args);
        }


#if !PocketPC && !PPC2003 && !DOTNET11
        ///<summary>
        ///Begins an asynchronous operation to download an e-mail message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessage</b> method is supposed to be used with EndDownloadMessage method together.
        ///You should close the connection with EndDownloadMessage method if you need download further more messages
        ///or releases the resources being held.
        ///</remarks>
        ///<param name="sequenceNumber">The sequence number of e-mail message.</param>
        ///<param name="fileName">The file name to store the downloaded message.</param>        
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>			
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessage(int sequenceNumber, string fileName, object state)
        {
            return BeginDownloadMessage(sequenceNumber, fileName, new AsyncCallback(OnDownloadMessageCompleted), state);
        }


        ///<summary>
        ///Begins an asynchronous operation to download an e-mail message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessage</b> method is supposed to be used with EndDownloadMessage method together.
        ///If you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>DownloadMessageCompleted</b> event if you are a Windows programmer.
        ///You should close the connection with EndDownloadMessage method if you need download further more messages
        ///or releases the resources being held.
        ///</remarks>
        ///<param name="sequenceNumber">The sequence number of e-mail message.</param>
        ///<param name="fileName">The file name to store the downloaded message.</param>                
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessage(int sequenceNumber, string fileName)
        {
            return BeginDownloadMessage(sequenceNumber, fileName, new AsyncCallback(OnDownloadMessageCompleted), null);
        }
#endif

        ///<summary>
        ///Begins an asynchronous operation to download an e-mail message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessage</b> method is supposed to be used with EndDownloadMessage method together.
        ///You should close the connection with EndDownloadMessage method if you need download further more messages
        ///or releases the resources being held.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="uniqueId">The unique identifier of e-mail message.</param>
        ///<param name="fileName">The file name to store the downloaded message.</param>        
        ///<param name="callback">The delegate to receive notification when the operation is complete.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>			
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessage(string uniqueId, string fileName, AsyncCallback callback, object state)
        {
            AsyncCallback asyncCallback = callback;
            object asyncState = state;
            object[] args = new object[2];
            args[0 /*uniqueId*/] = uniqueId;
            args[1 /*fileName*/] = fileName;
            return BeginAsyncProcess(asyncCallback, asyncState, AsyncMethods.DownloadMessageFileByUidMethod, args);
        }

        ///<summary>
        ///Begins an asynchronous operation to download an e-mail message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessage</b> method is supposed to be used with EndDownloadMessage method together.
        ///You should close the connection with EndDownloadMessage method if you need download further more messages
        ///or releases the resources being held.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="uniqueId">The unique identifier of e-mail message.</param>
        ///<param name="fileName">The file name to store the downloaded message.</param>        
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>		
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessage(string uniqueId, string fileName, object state)
        {
            return BeginDownloadMessage(uniqueId, fileName, new AsyncCallback(OnDownloadMessageCompleted), state);
        }


        ///<summary>
        ///Begins an asynchronous operation to download an e-mail message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessage</b> method is supposed to be used with EndDownloadMessage method together.
        ///We advise you use <b>DownloadMessageCompleted</b> event if you are a Windows programmer.
        ///You should close the connection with EndDownloadMessage method if you need download further more messages
        ///or releases the resources being held.
        ///</remarks>
        ///<param name="uniqueId">The unique identifier of e-mail message.</param>
        ///<param name="fileName">The file name to store the downloaded message.</param>        
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessage(string uniqueId, string fileName)
        {
            return BeginDownloadMessage(uniqueId, fileName, new AsyncCallback(OnDownloadMessageCompleted), null);
        }


#if !PocketPC && !PPC2003 && !DOTNET11
        ///<summary>
        ///Begins an asynchronous operation to download part of an e-mail message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessage</b> method is supposed to be used with EndDownloadMessage method together.
        ///You should close the connection with EndDownloadMessage method if you need download further more messages
        ///or releases the resources being held.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="sequenceNumber">The sequence number of e-mail message.</param>
        ///<param name="output">The Stream used to store downloaded data.</param>
        ///<param name="remoteOffset">The offset of data to be download.</param>
        ///<param name="length">The length in bytes of data to be downloaded.</param>
        ///<param name="callback">The delegate to receive notification when the operation is complete.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>				
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessage(int sequenceNumber, Stream output, long remoteOffset, int length,
                AsyncCallback callback, object state)
        {
            AsyncCallback asyncCallback = callback;
            object asyncState = state;
            object[] args = new object[4];
            args[0 /*sequenceNumber*/] = sequenceNumber;
            args[1 /*output*/] = output;
            args[2 /*remoteOffset*/] = remoteOffset;
            args[3 /*length*/] = length;
            return BeginAsyncProcess(asyncCallback, asyncState, AsyncMethods.DownloadMessageRangeMethod, args);
        }

        ///<overloads>Begins an asynchronous operation to download an e-mail message.</overloads> 
        ///<summary>
        ///Begins an asynchronous operation to download an e-mail message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessage</b> method is supposed to be used with EndDownloadMessage method together.
        ///If you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>DownloadMessageCompleted</b> event if you are a Windows programmer.
        ///You should close the connection with EndDownloadMessage method if you need download further more messages
        ///or releases the resources being held.
        ///</remarks>
        ///<param name="sequenceNumber">The sequence number of e-mail message.</param>
        ///<param name="output">The Stream used to store downloaded data.</param>
        ///<param name="remoteOffset">The offset of data to be download.</param>
        ///<param name="length">The length in bytes of data to be downloaded.</param>                
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessage(int sequenceNumber, Stream output, long remoteOffset, int length)
        {
            return BeginDownloadMessage(sequenceNumber, output, remoteOffset, length,
                new AsyncCallback(OnDownloadMessageCompleted), null);
        }

        ///<summary>
        ///Begins an asynchronous operation to download part of an e-mail message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessage</b> method is supposed to be used with EndDownloadMessage method together.
        ///You should close the connection with EndDownloadMessage method if you need download further more messages
        ///or releases the resources being held.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="sequenceNumber">The sequence number of e-mail message.</param>
        ///<param name="output">The Stream used to store downloaded data.</param>
        ///<param name="remoteOffset">The offset of data to be download.</param>
        ///<param name="length">The length in bytes of data to be downloaded.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>				
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessage(int sequenceNumber, Stream output, long remoteOffset, int length,
                object state)
        {
            return BeginDownloadMessage(sequenceNumber, output, remoteOffset, length,
                new AsyncCallback(OnDownloadMessageCompleted), state);
        }
#endif

#if !PocketPC && !PPC2003 && !DOTNET11
        ///<summary>
        ///Begins an asynchronous operation to download part of an e-mail message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessage</b> method is supposed to be used with EndDownloadMessage method together.
        ///You should close the connection with EndDownloadMessage method if you need download further more messages
        ///or releases the resources being held.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="uniqueId">The unique identifier of e-mail message.</param>
        ///<param name="output">The Stream used to store downloaded data.</param>
        ///<param name="remoteOffset">The offset of data to be download.</param>
        ///<param name="length">The length in bytes of data to be downloaded.</param>
        ///<param name="callback">The delegate to receive notification when the operation is complete.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>				
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessage(string uniqueId, Stream output, long remoteOffset, int length,
                AsyncCallback callback, object state)
        {
            AsyncCallback asyncCallback = callback;
            object asyncState = state;
            object[] args = new object[4];
            args[0 /*uniqueId*/] = uniqueId;
            args[1 /*output*/] = output;
            args[2 /*remoteOffset*/] = remoteOffset;
            args[3 /*length*/] = length;
            return BeginAsyncProcess(asyncCallback, asyncState, AsyncMethods.DownloadMessageRangeByUidMethod, args);
        }

        ///<summary>
        ///Begins an asynchronous operation to download an e-mail message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessage</b> method is supposed to be used with EndDownloadMessage method together.
        ///If you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>DownloadMessageCompleted</b> event if you are a Windows programmer.
        ///You should close the connection with EndDownloadMessage method if you need download further more messages
        ///or releases the resources being held.
        ///</remarks>
        ///<param name="uniqueId">The unique identifier of e-mail message.</param>
        ///<param name="output">The Stream used to store downloaded data.</param>
        ///<param name="remoteOffset">The offset of data to be download.</param>
        ///<param name="length">The length in bytes of data to be downloaded.</param>                
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessage(string uniqueId, Stream output, long remoteOffset, int length)
        {
            return BeginDownloadMessage(uniqueId, output, remoteOffset, length,
                new AsyncCallback(OnDownloadMessageCompleted), null);
        }

        ///<summary>
        ///Begins an asynchronous operation to download an e-mail message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessage</b> method is supposed to be used with EndDownloadMessage method together.
        ///You should close the connection with EndDownloadMessage method if you need download further more messages
        ///or releases the resources being held.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="uniqueId">The unique identifier of e-mail message.</param>
        ///<param name="output">The Stream used to store downloaded data.</param>
        ///<param name="remoteOffset">The offset of data to be download.</param>
        ///<param name="length">The length in bytes of data to be downloaded.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>				
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessage(string uniqueId, Stream output, long remoteOffset, int length,
                object state)
        {
            return BeginDownloadMessage(uniqueId, output, remoteOffset, length,
                new AsyncCallback(OnDownloadMessageCompleted), state);
        }
#endif

#if !PocketPC && !PPC2003 && !DOTNET11
        ///<summary>
        ///Begins an asynchronous operation to download part of an e-mail message to a file.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessage</b> method is supposed to be used with EndDownloadMessage method together.
        ///You should close the connection with EndDownloadMessage method if you need download further more messages
        ///or releases the resources being held.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="sequenceNumber">The sequence number of e-mail message.</param>
        ///<param name="fileName">The file name to store the downloaded message.</param>
        ///<param name="remoteOffset">The offset of data to be download.</param>
        ///<param name="length">The length in bytes of data to be downloaded.</param>
        ///<param name="callback">The delegate to receive notification when the operation is complete.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>				
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessage(int sequenceNumber, string fileName, long remoteOffset, int length,
                AsyncCallback callback, object state)
        {
            AsyncCallback asyncCallback = callback;
            object asyncState = state;
            object[] args = new object[4];
            args[0 /*sequenceNumber*/] = sequenceNumber;
            args[1 /*fileName*/] = fileName;
            args[2 /*remoteOffset*/] = remoteOffset;
            args[3 /*length*/] = length;
            return BeginAsyncProcess(asyncCallback, asyncState, AsyncMethods.DownloadMessageFileRangeMethod, args);
        }

        ///<summary>
        ///Begins an asynchronous operation to download an e-mail message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessage</b> method is supposed to be used with EndDownloadMessage method together.
        ///If you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>DownloadMessageCompleted</b> event if you are a Windows programmer.
        ///You should close the connection with EndDownloadMessage method if you need download further more messages
        ///or releases the resources being held.
        ///</remarks>
        ///<param name="sequenceNumber">The sequence number of e-mail message.</param>
        ///<param name="fileName">The file name to store the downloaded message.</param>
        ///<param name="remoteOffset">The offset of data to be download.</param>
        ///<param name="length">The length in bytes of data to be downloaded.</param>                
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessage(int sequenceNumber, string fileName, long remoteOffset, int length)
        {
            return BeginDownloadMessage(sequenceNumber, fileName, remoteOffset, length,
                new AsyncCallback(OnDownloadMessageCompleted), null);
        }

        ///<summary>
        ///Begins an asynchronous operation to download part of an e-mail message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessage</b> method is supposed to be used with EndDownloadMessage method together.
        ///You should close the connection with EndDownloadMessage method if you need download further more messages
        ///or releases the resources being held.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="sequenceNumber">The sequence number of e-mail message.</param>
        ///<param name="fileName">The file name to store the downloaded message.</param>
        ///<param name="remoteOffset">The offset of data to be download.</param>
        ///<param name="length">The length in bytes of data to be downloaded.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>				
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessage(int sequenceNumber, string fileName, long remoteOffset, int length,
                object state)
        {
            return BeginDownloadMessage(sequenceNumber, fileName, remoteOffset, length,
                new AsyncCallback(OnDownloadMessageCompleted), state);
        }
#endif

#if !PocketPC && !PPC2003 && !DOTNET11
        ///<summary>
        ///Begins an asynchronous operation to download part of an e-mail message to a file.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessage</b> method is supposed to be used with EndDownloadMessage method together.
        ///You should close the connection with EndDownloadMessage method if you need download further more messages
        ///or releases the resources being held.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="uniqueId">The unique identifier of e-mail message.</param>
        ///<param name="fileName">The file name to store the downloaded message.</param>
        ///<param name="remoteOffset">The offset of data to be download.</param>
        ///<param name="length">The length in bytes of data to be downloaded.</param>
        ///<param name="callback">The delegate to receive notification when the operation is complete.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>				
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessage(string uniqueId, string fileName, long remoteOffset, int length,
                AsyncCallback callback, object state)
        {
            AsyncCallback asyncCallback = callback;
            object asyncState = state;
            object[] args = new object[4];
            args[0 /*uniqueId*/] = uniqueId;
            args[1 /*fileName*/] = fileName;
            args[2 /*remoteOffset*/] = remoteOffset;
            args[3 /*length*/] = length;
            return BeginAsyncProcess(asyncCallback, asyncState, AsyncMethods.DownloadMessageFileRangeByUidMethod, args);
        }

        ///<summary>
        ///Begins an asynchronous operation to download an e-mail message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessage</b> method is supposed to be used with EndDownloadMessage method together.
        ///If you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>DownloadMessageCompleted</b> event if you are a Windows programmer.
        ///You should close the connection with EndDownloadMessage method if you need download further more messages
        ///or releases the resources being held.
        ///</remarks>
        ///<param name="uniqueId">The unique identifier of e-mail message.</param>
        ///<param name="fileName">The file name to store the downloaded message.</param>
        ///<param name="remoteOffset">The offset of data to be download.</param>
        ///<param name="length">The length in bytes of data to be downloaded.</param>                
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessage(string uniqueId, string fileName, long remoteOffset, int length)
        {
            return BeginDownloadMessage(uniqueId, fileName, remoteOffset, length,
                new AsyncCallback(OnDownloadMessageCompleted), null);
        }

        ///<summary>
        ///Begins an asynchronous operation to download an e-mail message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessage</b> method is supposed to be used with EndDownloadMessage method together.
        ///You should close the connection with EndDownloadMessage method if you need download further more messages
        ///or releases the resources being held.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="uniqueId">The unique identifier of e-mail message.</param>
        ///<param name="fileName">The file name to store the downloaded message.</param>
        ///<param name="remoteOffset">The offset of data to be download.</param>
        ///<param name="length">The length in bytes of data to be downloaded.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>				
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessage(string uniqueId, string fileName, long remoteOffset, int length,
                object state)
        {
            return BeginDownloadMessage(uniqueId, fileName, remoteOffset, length,
                new AsyncCallback(OnDownloadMessageCompleted), state);
        }
#endif

        /// <overloads>Ends an asynchronous operation begun by BeginDownloadMessage.</overloads>
        /// <summary>
        /// Ends an asynchronous operation begun by BeginDownloadMessage.
        /// </summary>
        /// <param name="asyncResult">An IAsyncResult that represents a pending request for a resource.</param>
        /// <returns>The value returned by the download operation.</returns>
        public long EndDownloadMessage(IAsyncResult asyncResult)
        {
            return (long)EndAsyncProcess(asyncResult, AsyncMethods.DownloadMessageMethod);
        }


        [Description("Occurs after a BeginDownloadMessageHeaders call has been completed.")]
        public event EventHandler<AsyncMethodCompletedEventArgs> DownloadMessageHeadersCompleted
        {
            add
            {
                EventHandler<AsyncMethodCompletedEventArgs> current;
                do
                {
                    current = ac;
                } while (Interlocked.CompareExchange(ref ac,
                    (EventHandler<AsyncMethodCompletedEventArgs>)Delegate.Combine(current, value), current) != current);
            }
            remove
            {
                EventHandler<AsyncMethodCompletedEventArgs> current;
                do
                {
                    current = ac;
                } while (Interlocked.CompareExchange(ref ac,
                    (EventHandler<AsyncMethodCompletedEventArgs>)Delegate.Remove(current, value), current) != current);
            }
        }

        protected virtual void OnDownloadMessageHeadersCompleted(IAsyncResult asyncResult)
        {
            if (ac != null)
            {
                if (c_FPC != null)
                    c_FPC.BeginInvoke(ac, 
                        new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult)});
                else
                    ac(this, 
                        new AsyncMethodCompletedEventArgs(asyncResult));
            }
        }

        /// <overloads>Begins an asynchronous operation to download headers of an e-mail message.</overloads> 
        ///<summary>
        ///Begins an asynchronous operation to download headers of an e-mail message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessageHeaders</b> method is supposed to be used with EndDownloadMessageHeaders method together.
        ///if you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>DownloadMessageHeadersCompleted</b> event if you are a Windows programmer.
        ///You should close the connection with EndDownloadMessageHeaders method if you need download further more messages
        ///or releases the resources being held.
        ///</remarks>
        ///<param name="sequenceNumber">The sequence number of e-mail message.</param>
        ///<param name="output">The Stream used to store download data.</param>                
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessageHeaders(int sequenceNumber, Stream output)
        {
            return BeginDownloadMessageHeaders(sequenceNumber, output,
                new AsyncCallback(OnDownloadMessageHeadersCompleted), null);
        }

#if !PocketPC && !PPC2003 && !DOTNET11
        ///<summary>
        ///Begins an asynchronous operation to download headers of an e-mail message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessageHeaders</b> method is supposed to be used with EndDownloadMessageHeaders method together.
        ///if you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>DownloadMessageHeadersCompleted</b> event if you are a Windows programmer.
        ///You should close the connection with EndDownloadMessageHeaders method if you need download further more messages
        ///or releases the resources being held.
        ///</remarks>
        ///<param name="sequenceNumber">The sequence number of e-mail message.</param>
        ///<param name="output">The Stream used to store download data.</param>        
        ///<param name="callback">The delegate to receive notification when the operation is complete.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>			
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessageHeaders(int sequenceNumber, Stream output,
            AsyncCallback callback, object state)
        {
            ImapMessageIdSet.CheckMessageSequenceNumber(sequenceNumber);
            
            if (output == null) 
                throw new ArgumentNullException("output");
            if (!output.CanWrite) 
                throw new IOException("Stream is not writable.");
            
            AsyncCallback asyncCallback = callback; 
            object asyncState = state;
            object[] args = new object[2];
            args[0 /*sequenceNumber*/] = sequenceNumber;
            args[1 /*output*/] = output;
            return BeginAsyncProcess(asyncCallback, asyncState, AsyncMethods.DownloadMessageHeadersMethod, args);
        }
#endif
        
        ///<summary>
        ///Begins an asynchronous operation to download headers of an e-mail message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessageHeaders</b> method is supposed to be used with EndDownloadMessageHeaders method together.
        ///You should close the connection with EndDownloadMessageHeaders method if you need download further more messages
        ///or releases the resources being held.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="sequenceNumber">The sequence number of e-mail message.</param>
        ///<param name="output">The Stream used to store downloaded data.</param>        
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>				
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessageHeaders(int sequenceNumber, Stream output, object state)
        {
            return BeginDownloadMessageHeaders(sequenceNumber, output, new AsyncCallback(OnDownloadMessageHeadersCompleted), state);
        }

        ///<summary>
        ///Begins an asynchronous operation to download headers of an e-mail message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessageHeaders</b> method is supposed to be used with EndDownloadMessageHeaders method together.
        ///If you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>DownloadMessageHeadersCompleted</b> event if you are a Windows programmer.
        ///You should close the connection with EndDownloadMessageHeaders method if you need download further more messages
        ///or releases the resources being held.
        ///</remarks>
        ///<param name="uniqueId">The unique identifier of e-mail message.</param>
        ///<param name="output">The Stream used to store download data.</param>                
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessageHeaders(string uniqueId, Stream output)
        {
            return BeginDownloadMessageHeaders(uniqueId, output,
                new AsyncCallback(OnDownloadMessageHeadersCompleted), null);
        }

#if !PocketPC && !PPC2003 && !DOTNET11
        ///<summary>
        ///Begins an asynchronous operation to download headers of an e-mail message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessageHeaders</b> method is supposed to be used with EndDownloadMessageHeaders method together.
        ///if you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>DownloadMessageHeadersCompleted</b> event if you are a Windows programmer.
        ///You should close the connection with EndDownloadMessageHeaders method if you need download further more messages
        ///or releases the resources being held.
        ///</remarks>
        ///<param name="uniqueId">The unique identifier of e-mail message.</param>
        ///<param name="output">The Stream used to store download data.</param>        
        ///<param name="callback">The delegate to receive notification when the operation is complete.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>			
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessageHeaders(string uniqueId, Stream output, AsyncCallback callback, object state)
        {
            ImapMessageIdSet.CheckMessageUniqueId(uniqueId);
            
            if (output == null) 
                throw new ArgumentNullException("output");
            if (!output.CanWrite) 
                throw new IOException("Stream is not writable.");
            
            AsyncCallback asyncCallback = callback; 
            object asyncState = state;
            object[] args = new object[2];
            args[0 /*uniqueId*/] = uniqueId;
            args[1 /*output*/] = output;
            return BeginAsyncProcess(asyncCallback, asyncState, AsyncMethods.DownloadMessageHeadersByUidMethod, args);
        }
#endif
        
        ///<summary>
        ///Begins an asynchronous operation to download headers of an e-mail message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessageHeaders</b> method is supposed to be used with EndDownloadMessageHeaders method together.
        ///You should close the connection with EndDownloadMessageHeaders method if you need download further more messages
        ///or releases the resources being held.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="uniqueId">The unique identifier of e-mail message.</param>
        ///<param name="output">The Stream used to store downloaded data.</param>        
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>				
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessageHeaders(string uniqueId, Stream output, object state)
        {
            return BeginDownloadMessageHeaders(uniqueId, output, new AsyncCallback(OnDownloadMessageHeadersCompleted), state);
        }

        ///<summary>
        ///Ends an asynchronous operation begun by BeginDownloadMessageHeaders.
        ///</summary>
        /// <param name="asyncResult">An IAsyncResult that represents a pending request for a resource.</param>		
        /// <returns>The value returned by the download operation.</returns>
        public long EndDownloadMessageHeaders(IAsyncResult asyncResult)
        {
            return (long)EndAsyncProcess(asyncResult, AsyncMethods.DownloadMessageHeadersMethod);
        }



        [Description("Occurs after a BeginDownloadMailMessage call has been completed.")]
        public event EventHandler<AsyncMethodCompletedEventArgs> DownloadMailMessageCompleted
        {
            add
            {
                EventHandler<AsyncMethodCompletedEventArgs> current;
                do
                {
                    current = ad;
                } while (Interlocked.CompareExchange(ref ad,
                    (EventHandler<AsyncMethodCompletedEventArgs>)Delegate.Combine(current, value), current) != current);
            }
            remove
            {
                EventHandler<AsyncMethodCompletedEventArgs> current;
                do
                {
                    current = ad;
                } while (Interlocked.CompareExchange(ref ad,
                    (EventHandler<AsyncMethodCompletedEventArgs>)Delegate.Remove(current, value), current) != current);
            }
        }

        protected virtual void OnDownloadMailMessageCompleted(IAsyncResult asyncResult)
        {
            if (ad != null)
            {
                if (c_FPC != null)
                    c_FPC.BeginInvoke(ad, 
                        new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult)});
                else
                    ad(this, 
                        new AsyncMethodCompletedEventArgs(asyncResult));
            }
        }

        /// <overloads>Begins an asynchronous operation to download as MailMessage.</overloads> 
        ///<summary>
        ///Begins an asynchronous operation to download as MailMessage.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMailMessage</b> method is supposed to be used with EndDownloadMailMessage method together.
        ///if you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>DownloadMailMessageCompleted</b> event if you are a Windows programmer.
        ///</remarks>
        ///<param name="sequenceNumber">The sequence number of e-mail message.</param>
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMailMessage(int sequenceNumber)
        {
            return BeginDownloadMailMessage(sequenceNumber, new AsyncCallback(OnDownloadMailMessageCompleted), null);
        }

        ///<summary>
        ///Begins an asynchronous operation to download as MailMessage.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMailMessage</b> method is supposed to be used with EndDownloadMailMessage method together.
        ///if you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///</remarks>
        ///<param name="sequenceNumber">The sequence number of e-mail message.</param>                
        ///<param name="callback">The delegate to receive notification when the operation is complete.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>			
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMailMessage(int sequenceNumber, AsyncCallback callback, object state)
        {
            ImapMessageIdSet.CheckMessageSequenceNumber(sequenceNumber);

            AsyncCallback asyncCallback = callback;
            object asyncState = state;
            object[] args = new object[1];
            args[0 /*sequenceNumber*/] = sequenceNumber;
            return BeginAsyncProcess(asyncCallback, asyncState, AsyncMethods.DownloadMailMessageMethod, args);
        }

#if !PocketPC && !PPC2003 && !DOTNET11
        ///<summary>
        ///Begins an asynchronous operation to download as MailMessage.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMailMessage</b> method is supposed to be used with EndDownloadMailMessage method together.
        ///if you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>DownloadMailMessageCompleted</b> event if you are a Windows programmer.
        ///</remarks>
        ///<param name="uniqueId">The unique identifier of e-mail message.</param>                
        ///<param name="callback">The delegate to receive notification when the operation is complete.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>			
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMailMessage(string uniqueId, AsyncCallback callback, object state)
        {
            ImapMessageIdSet.CheckMessageUniqueId(uniqueId);
            
            AsyncCallback asyncCallback = callback; 
            object asyncState = state;
            object[] args = new object[1];
            args[0 /*uniqueId*/] = uniqueId;
            return BeginAsyncProcess(asyncCallback, asyncState, AsyncMethods.DownloadMailMessageByUidMethod, args);
        }
#endif

        ///<summary>
        ///Begins an asynchronous operation to download as MailMessage. 
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMailMessage</b> method is supposed to be used with EndDownloadMailMessage method together.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="uniqueId">The unique identifier of e-mail message.</param>                
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>				
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMailMessage(string uniqueId, object state)
        {
            return BeginDownloadMailMessage(uniqueId, new AsyncCallback(OnDownloadMailMessageCompleted), state);
        }

        ///<summary>
        ///Begins an asynchronous operation to download as MailMessage. 
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMailMessage</b> method is supposed to be used with EndDownloadMailMessage method together.
        ///We advise you use <b>DownloadMailMessageCompleted</b> event if you are a Windows programmer.
        ///</remarks>
        ///<param name="uniqueId">The unique identifier of e-mail message.</param>                
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMailMessage(string uniqueId)
        {
            return BeginDownloadMailMessage(uniqueId, new AsyncCallback(OnDownloadMailMessageCompleted), null);
        }

#if !PocketPC && !PPC2003 && !DOTNET11
        ///<summary>
        ///Begins an asynchronous operation to download as MailMessage.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMailMessage</b> method is supposed to be used with EndDownloadMailMessage method together.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="sequenceNumber">The sequence number of e-mail message.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>				
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMailMessage(int sequenceNumber, object state)
        {
            return BeginDownloadMailMessage(sequenceNumber, new AsyncCallback(OnDownloadMailMessageCompleted), state);
        }
#endif

        /// <summary>
        /// Ends an asynchronous operation begun by BeginDownloadMailMessage. 
        /// </summary>		
        /// <param name="asyncResult">An IAsyncResult that represents a pending request for a resource.</param>				
        ///<returns>An MailMessage object that represents e-mail message.</returns>
        public MailMessage EndDownloadMailMessage(IAsyncResult asyncResult)
        {
            return (MailMessage)EndAsyncProcess(asyncResult, AsyncMethods.DownloadMailMessageMethod);
        }




        [Description("Occurs after a BeginDownloadImapMessage call has been completed.")]
        public event EventHandler<AsyncMethodCompletedEventArgs> DownloadImapMessageCompleted
        {
            add
            {
                EventHandler<AsyncMethodCompletedEventArgs> current;
                do
                {
                    current = ae;
                } while (Interlocked.CompareExchange(ref ae,
                    (EventHandler<AsyncMethodCompletedEventArgs>)Delegate.Combine(current, value), current) != current);
            }
            remove
            {
                EventHandler<AsyncMethodCompletedEventArgs> current;
                do
                {
                    current = ae;
                } while (Interlocked.CompareExchange(ref ae,
                    (EventHandler<AsyncMethodCompletedEventArgs>)Delegate.Remove(current, value), current) != current);
            }
        }

        protected virtual void OnDownloadImapMessageCompleted(IAsyncResult asyncResult)
        {
            if (ae != null)
            {
                if (c_FPC != null)
                    c_FPC.BeginInvoke(ae, 
                        new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult)});
                else
                    ae(this, 
                        new AsyncMethodCompletedEventArgs(asyncResult));
            }
        }

        /// <overloads>Begins an asynchronous operation to download as ImapMessage.</overloads> 
        ///<summary>
        ///Begins an asynchronous operation to download as ImapMessage.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadImapMessage</b> method is supposed to be used with EndDownloadImapMessage method together.
        ///if you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>DownloadImapMessageCompleted</b> event if you are a Windows programmer.
        ///</remarks>
        ///<param name="sequenceNumber">The sequence number of e-mail message.</param>
        ///<param name="parts">The parts of message to be returned.</param>
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadImapMessage(int sequenceNumber, EnvelopeParts parts)
        {
            return BeginDownloadImapMessage(sequenceNumber, parts, new AsyncCallback(OnDownloadImapMessageCompleted), null);
        }

#if !PocketPC && !PPC2003 && !DOTNET11
        ///<summary>
        ///Begins an asynchronous operation to download as ImapMessage.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadImapMessage</b> method is supposed to be used with EndDownloadImapMessage method together.
        ///if you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>DownloadImapMessageCompleted</b> event if you are a Windows programmer.
        ///</remarks>
        ///<param name="sequenceNumber">The sequence number of e-mail message.</param>
        ///<param name="parts">The parts of message to be returned.</param>
        ///<param name="callback">The delegate to receive notification when the operation is complete.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>			
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadImapMessage(int sequenceNumber, EnvelopeParts parts, AsyncCallback callback, object state)
        {
            AsyncCallback asyncCallback = callback; 
            object asyncState = state;
            object[] args = new object[2];
            args[0 /*sequenceNumber*/] = sequenceNumber;
            args[1 /*parts*/] = parts;
            return BeginAsyncProcess(asyncCallback, asyncState, AsyncMethods.DownloadImapMessageMethod, args);
        }
#endif

        ///<summary>
        ///Begins an asynchronous operation to download as ImapMessage.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadImapMessage</b> method is supposed to be used with EndDownloadImapMessage method together.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="sequenceNumber">The sequence number of e-mail message.</param>
        ///<param name="parts">The parts of message to be returned.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>				
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadImapMessage(int sequenceNumber, EnvelopeParts parts, object state)
        {
            return BeginDownloadImapMessage(sequenceNumber, parts, new AsyncCallback(OnDownloadImapMessageCompleted), state);
        }

        ///<summary>
        ///Begins an asynchronous operation to download as ImapMessage.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadImapMessage</b> method is supposed to be used with EndDownloadImapMessage method together.
        ///if you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>DownloadImapMessageCompleted</b> event if you are a Windows programmer.
        ///</remarks>
        ///<param name="uniqueId">The unique identifier of e-mail message.</param>
        ///<param name="parts">The parts of message to be returned.</param>
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadImapMessage(string uniqueId, EnvelopeParts parts)
        {
            return BeginDownloadImapMessage(uniqueId, parts, new AsyncCallback(OnDownloadImapMessageCompleted), null);
        }

#if !PocketPC && !PPC2003 && !DOTNET11
        ///<summary>
        ///Begins an asynchronous operation to download as ImapMessage.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadImapMessage</b> method is supposed to be used with EndDownloadImapMessage method together.
        ///if you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>DownloadImapMessageCompleted</b> event if you are a Windows programmer.
        ///</remarks>
        ///<param name="uniqueId">The unique identifier of e-mail message.</param>
        ///<param name="parts">The parts of message to be returned.</param>
        ///<param name="callback">The delegate to receive notification when the operation is complete.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>			
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadImapMessage(string uniqueId, EnvelopeParts parts, AsyncCallback callback, object state)
        {
            AsyncCallback asyncCallback = callback; 
            object asyncState = state;
            object[] args = new object[2];
            args[0 /*uniqueId*/] = uniqueId;
            args[1 /*parts*/] = parts;
            return BeginAsyncProcess(asyncCallback, asyncState, AsyncMethods.DownloadImapMessageByUidMethod, args);
        }
#endif

        ///<summary>
        ///Begins an asynchronous operation to download as ImapMessage.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadImapMessage</b> method is supposed to be used with EndDownloadImapMessage method together.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="uniqueId">The unique identifier of e-mail message.</param>
        ///<param name="parts">The parts of message to be returned.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>				
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadImapMessage(string uniqueId, EnvelopeParts parts, object state)
        {
            return BeginDownloadImapMessage(uniqueId, parts, new AsyncCallback(OnDownloadImapMessageCompleted), state);
        }

        /// <summary>
        /// Ends an asynchronous operation begun by BeginDownloadImapMessage. 
        /// </summary>		
        /// <param name="asyncResult">An IAsyncResult that represents a pending request for a resource.</param>				
        ///<returns>An ImapMessage object that represents e-mail message.</returns>
        public ImapMessage EndDownloadImapMessage(IAsyncResult asyncResult)
        {
            return (ImapMessage)EndAsyncProcess(asyncResult, AsyncMethods.DownloadImapMessageByUidMethod);
        }



        [Description("Occurs after a BeginDownloadMessageParts call has been completed.")]
        public event EventHandler<AsyncMethodCompletedEventArgs> DownloadMessagePartsCompleted
        {
            add
            {
                EventHandler<AsyncMethodCompletedEventArgs> current;
                do
                {
                    current = af;
                } while (Interlocked.CompareExchange(ref af,
                    (EventHandler<AsyncMethodCompletedEventArgs>)Delegate.Combine(current, value), current) != current);
            }
            remove
            {
                EventHandler<AsyncMethodCompletedEventArgs> current;
                do
                {
                    current = af;
                } while (Interlocked.CompareExchange(ref af,
                    (EventHandler<AsyncMethodCompletedEventArgs>)Delegate.Remove(current, value), current) != current);
            }
        }

        protected virtual void OnDownloadMessagePartsCompleted(IAsyncResult asyncResult)
        {
            if (af != null)
            {
                if (c_FPC != null)
                    c_FPC.BeginInvoke(af, 
                        new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult)});
                else
                    af(this, 
                        new AsyncMethodCompletedEventArgs(asyncResult));
            }
        }

        /// <overloads>Begins an asynchronous operation to download msg parts of an email message.</overloads> 
        ///<summary>
        ///Begins an asynchronous operation to download msg parts of an email message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessageParts</b> method is supposed to be used with EndDownloadMessageParts method together.
        ///if you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>DownloadMessagePartsCompleted</b> event if you are a Windows programmer.
        ///</remarks>
        ///<param name="sequenceNumber">The sequence number of e-mail message.</param>
        ///<param name="parts">The msg parts of message to be downloaded.</param>                
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessageParts(int sequenceNumber, string parts)
        {
            return BeginDownloadMessageParts(sequenceNumber, parts, new AsyncCallback(OnDownloadMessagePartsCompleted), null);
        }

#if !PocketPC && !PPC2003 && !DOTNET11
        ///<summary>
        ///Begins an asynchronous operation to download msg parts of an email message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessageParts</b> method is supposed to be used with EndDownloadMessageParts method together.
        ///if you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>DownloadMessagePartsCompleted</b> event if you are a Windows programmer.
        ///</remarks>
        ///<param name="sequenceNumber">The sequence number of e-mail message.</param>
        ///<param name="parts">The msg parts of message to be downloaded</param>        
        ///<param name="callback">The delegate to receive notification when the operation is complete.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>			
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessageParts(int sequenceNumber, string parts, AsyncCallback callback, object state)
        {
            AsyncCallback asyncCallback = callback; 
            object asyncState = state;
            object[] args = new object[2];
            args[0 /*sequenceNumber*/] = sequenceNumber;
            args[1 /*parts*/] = parts;
            return BeginAsyncProcess(asyncCallback, asyncState, AsyncMethods.DownloadMessagePartsMethod, args);
        }
#endif

        ///<summary>
        ///Begins an asynchronous operation to download msg parts of an email message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessageParts</b> method is supposed to be used with EndDownloadMessageParts method together.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="sequenceNumber">The sequence number of e-mail message.</param>
        ///<param name="parts">The msg parts of message to be downloaded</param>        
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>				
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessageParts(int sequenceNumber, string parts, object state)
        {
            return BeginDownloadMessageParts(sequenceNumber, parts, new AsyncCallback(OnDownloadMessagePartsCompleted), state);
        }

        ///<summary>
        ///Begins an asynchronous operation to download msg parts of an email message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessageParts</b> method is supposed to be used with EndDownloadMessageParts method together.
        ///if you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>DownloadMessagePartsCompleted</b> event if you are a Windows programmer.
        ///</remarks>
        ///<param name="uniqueId">The unique identifier of e-mail message.</param>
        ///<param name="parts">The msg parts of message to be downloaded.</param>                
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessageParts(string uniqueId, string parts)
        {
            return BeginDownloadMessageParts(uniqueId, parts, new AsyncCallback(OnDownloadMessagePartsCompleted), null);
        }

#if !PocketPC && !PPC2003 && !DOTNET11
        ///<summary>
        ///Begins an asynchronous operation to download msg parts of an email message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessageParts</b> method is supposed to be used with EndDownloadMessageParts method together.
        ///if you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>DownloadMessagePartsCompleted</b> event if you are a Windows programmer.
        ///</remarks>
        ///<param name="uniqueId">The unique identifier of e-mail message.</param>
        ///<param name="parts">The msg parts of message to be downloaded.</param>        
        ///<param name="callback">The delegate to receive notification when the operation is complete.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>			
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessageParts(string uniqueId, string parts, AsyncCallback callback, object state)
        {
            AsyncCallback asyncCallback = callback; 
            object asyncState = state;
            object[] args = new object[2];
            args[0 /*uniqueId*/] = uniqueId;
            args[1 /*parts*/] = parts;
            return BeginAsyncProcess(asyncCallback, asyncState, AsyncMethods.DownloadMessagePartsByUidMethod, args);
        }
#endif

        ///<summary>
        ///Begins an asynchronous operation to download msg parts of an email message.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginDownloadMessageParts</b> method is supposed to be used with EndDownloadMessageParts method together.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="uniqueId">The unique identifier of e-mail message.</param>
        ///<param name="parts">The msg parts of message to be downloaded.</param>        
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>				
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginDownloadMessageParts(string uniqueId, string parts, object state)
        {
            return BeginDownloadMessageParts(uniqueId, parts, new AsyncCallback(OnDownloadMessagePartsCompleted), state);
        }

        ///<summary>
        ///Ends an asynchronous operation begun by BeginDownloadMessageParts.
        ///</summary>
        /// <param name="asyncResult">An IAsyncResult that represents a pending request for a resource.</param>
        /// <returns>A byte array containing downloaded data.</returns>
        public byte[] EndDownloadMessageParts(IAsyncResult asyncResult)
        {
            return (byte[])EndAsyncProcess(asyncResult, AsyncMethods.DownloadMessagePartsMethod);
        }



        [Description("Occurs after a BeginUploadMessage call has been completed.")]
        public event EventHandler<AsyncMethodCompletedEventArgs> UploadMessageCompleted
        {
            add
            {
                EventHandler<AsyncMethodCompletedEventArgs> current;
                do
                {
                    current = ag;
                } while (Interlocked.CompareExchange(ref ag,
                    (EventHandler<AsyncMethodCompletedEventArgs>)Delegate.Combine(current, value), current) != current);
            }
            remove
            {
                EventHandler<AsyncMethodCompletedEventArgs> current;
                do
                {
                    current = ag;
                } while (Interlocked.CompareExchange(ref ag,
                    (EventHandler<AsyncMethodCompletedEventArgs>)Delegate.Remove(current, value), current) != current);
            }
        }

        protected virtual void OnUploadMessageCompleted(IAsyncResult asyncResult)
        {
            if (ag != null)
            {
                if (c_FPC != null)
                    c_FPC.BeginInvoke(ag, 
                        new object[] { this, new AsyncMethodCompletedEventArgs(asyncResult)});
                else
                    ag(this, 
                        new AsyncMethodCompletedEventArgs(asyncResult));
            }
        }

        /// <overloads>Begins an asynchronous operation to upload a specified e-mail message into a specified folder.</overloads> 
        ///<summary>
        ///Begins an asynchronous operation to upload a specified e-mail message into a specified folder.
        ///</summary>                         
        ///<remarks> 
        ///The <b>BeginUploadMessage</b> method is supposed to be used with EndUploadMessage method together.
        ///if you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>UploadMessageCompleted</b> event if you are a Windows programmer.
        ///</remarks>
        ///<param name="folder">The folder name to upload.</param>
        ///<param name="message">A MailMessage to be uploaded</param>
        ///<param name="flags">The flags to be uploaded with the message.</param>
        ///<param name="keywords">The keywords to be added to the message.</param>
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginUploadMessage(string folder, MailMessage message,
            ImapMessageFlags flags, string[] keywords)
        {
            return BeginUploadMessage(folder, message, flags, keywords, new AsyncCallback(OnUploadMessageCompleted), null);
        }

#if !PocketPC && !PPC2003 && !DOTNET11

        ///<summary>
        ///Begins an asynchronous operation to upload a specified e-mail message into a specified folder.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginUploadMessage</b> method is supposed to be used with EndUploadMessage method together.
        ///if you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>UploadMessageCompleted</b> event if you are a Windows programmer.
        ///</remarks>
        ///<param name="folder">The folder name to upload.</param>
        ///<param name="message">A MailMessage to be uploaded</param>
        ///<param name="flags">The flags to be uploaded with the message.</param>
        ///<param name="keywords">The keywords to be added to the message.</param>
        ///<param name="callback">The delegate to receive notification when the operation is complete.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>			
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginUploadMessage(string folder, MailMessage message,
            ImapMessageFlags flags, string[] keywords, AsyncCallback callback, object state)
        {
            AsyncCallback asyncCallback = callback; 
            object asyncState = state;
            object[] args = new object[4];
            args[0 /*folder*/] = folder;
            args[1 /*message*/] = message;
            args[2 /*flags*/] = flags;
            args[3 /*keywords*/] = keywords;
            return BeginAsyncProcess(asyncCallback, asyncState, AsyncMethods.UploadMessageMethod, args);
        }
#endif

        ///<summary>
        ///Begins an asynchronous operation to upload a specified e-mail message into a specified folder.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginUploadMessage</b> method is supposed to be used with EndUploadMessage method together.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="folder">The folder name to upload.</param>
        ///<param name="message">A MailMessage to be uploaded</param>
        ///<param name="flags">The flags to be uploaded with the message.</param>
        ///<param name="keywords">The keywords to be added to the message.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>				
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginUploadMessage(string folder, MailMessage message,
            ImapMessageFlags flags, string[] keywords, object state)
        {
            return BeginUploadMessage(folder, message, flags, keywords,
                new AsyncCallback(OnUploadMessageCompleted), state);
        }

        ///<summary>
        ///Begins an asynchronous operation to upload a specified e-mail message into a specified folder.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginUploadMessage</b> method is supposed to be used with EndUploadMessage method together.
        ///if you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>UploadMessageCompleted</b> event if you are a Windows programmer.
        ///</remarks>
        ///<param name="folder">The folder name to upload.</param>
        ///<param name="input">The Stream object containing e-mail message.</param>        
        ///<param name="flags">The flags to be uploaded with the message.</param>
        ///<param name="keywords">The keywords to be added to the message.</param>
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginUploadMessage(string folder, Stream input,
            ImapMessageFlags flags, string[] keywords)
        {
            return BeginUploadMessage(folder, input, flags, keywords,
                new AsyncCallback(OnUploadMessageCompleted), null);
        }

#if !PocketPC && !PPC2003 && !DOTNET11
        ///<summary>
        ///Begins an asynchronous operation to upload a specified e-mail message into a specified folder.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginUploadMessage</b> method is supposed to be used with EndUploadMessage method together.
        ///if you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>UploadMessageCompleted</b> event if you are a Windows programmer.
        ///</remarks>
        ///<param name="folder">The folder name to upload.</param>
        ///<param name="input">The Stream object containing e-mail message.</param>        
        ///<param name="flags">The flags to be uploaded with the message.</param>
        ///<param name="keywords">The keywords to be added to the message.</param>
        ///<param name="callback">The delegate to receive notification when the operation is complete.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>			
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginUploadMessage(string folder, Stream input,
            ImapMessageFlags flags, string[] keywords, AsyncCallback callback, object state)
        {
            AsyncCallback asyncCallback = callback; 
            object asyncState = state;
            object[] args = new object[4];
            args[0 /*folder*/] = folder;
            args[1 /*input*/] = input;
            args[2 /*flags*/] = flags;
            args[3 /*keywords*/] = keywords;
            return BeginAsyncProcess(asyncCallback, asyncState, AsyncMethods.UploadMessageStreamMethod, args);
        }
#endif

        ///<summary>
        ///Begins an asynchronous operation to upload a specified e-mail message into a specified folder.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginUploadMessage</b> method is supposed to be used with EndUploadMessage method together.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="folder">The folder name to upload.</param>
        ///<param name="input">The Stream object containing e-mail message.</param>        
        ///<param name="flags">The flags to be uploaded with the message.</param>
        ///<param name="keywords">The keywords to be added to the message.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>				
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginUploadMessage(string folder, Stream input,
            ImapMessageFlags flags, string[] keywords, object state)
        {
            return BeginUploadMessage(folder, input, flags, keywords,
                new AsyncCallback(OnUploadMessageCompleted), state);
        }

        ///<summary>
        ///Begins an asynchronous operation to upload a specified e-mail message into a specified folder.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginUploadMessage</b> method is supposed to be used with EndUploadMessage method together.
        ///if you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>UploadMessageCompleted</b> event if you are a Windows programmer.
        ///</remarks>
        ///<param name="folder">The folder name to upload.</param>
        ///<param name="path">The location of message to be uploaded.</param>
        ///<param name="flags">The flags to be uploaded with the message.</param>
        ///<param name="keywords">The keywords to be added to the message.</param>
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginUploadMessage(string folder, string path,
            ImapMessageFlags flags, string[] keywords)
        {
            return BeginUploadMessage(folder, path, flags, keywords,
                new AsyncCallback(OnUploadMessageCompleted), null);
        }

#if !PocketPC && !PPC2003 && !DOTNET11
        ///<summary>
        ///Begins an asynchronous operation to upload a specified e-mail message into a specified folder.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginUploadMessage</b> method is supposed to be used with EndUploadMessage method together.
        ///if you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>UploadMessageCompleted</b> event if you are a Windows programmer.
        ///</remarks>
        ///<param name="folder">The folder name to upload.</param>
        ///<param name="path">The location of message to be uploaded.</param>
        ///<param name="flags">The flags to be uploaded with the message.</param>
        ///<param name="keywords">The keywords to be added to the message.</param>
        ///<param name="callback">The delegate to receive notification when the operation is complete.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>			
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginUploadMessage(string folder, string path,
            ImapMessageFlags flags, string[] keywords, AsyncCallback callback, object state)
        {
            AsyncCallback asyncCallback = callback; 
            object asyncState = state;
            object[] args = new object[4];
            args[0 /*folder*/] = folder;
            args[1 /*path*/] = path;
            args[2 /*flags*/] = flags;
            args[3 /*keywords*/] = keywords;
            return BeginAsyncProcess(asyncCallback, asyncState, AsyncMethods.UploadMessageFileMethod, args);
        }
#endif

        ///<summary>
        ///Begins an asynchronous operation to upload a specified e-mail message into a specified folder.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginUploadMessage</b> method is supposed to be used with EndUploadMessage method together.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="folder">The folder name to upload.</param>
        ///<param name="path">The location of message to be uploaded.</param>
        ///<param name="flags">The flags to be uploaded with the message.</param>
        ///<param name="keywords">The keywords to be added to the message.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>				
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginUploadMessage(string folder, string path,
            ImapMessageFlags flags, string[] keywords, object state)
        {
            return BeginUploadMessage(folder, path, flags, keywords,
                new AsyncCallback(OnUploadMessageCompleted), state);
        }

        ///<summary>
        ///Begins an asynchronous operation to upload a specified e-mail message into a specified folder.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginUploadMessage</b> method is supposed to be used with EndUploadMessage method together.
        ///if you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>UploadMessageCompleted</b> event if you are a Windows programmer.
        ///</remarks>
        ///<param name="folder">The folder name to upload.</param>
        ///<param name="from">The sender of message.</param>
        ///<param name="to">The recipients separated by comma.</param>
        ///<param name="subject">The subject of message.</param>
        ///<param name="body">The body of message.</param>
        ///<param name="flags">The flags to be uploaded with the message.</param>
        ///<param name="keywords">The keywords to be added to the message.</param>
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginUploadMessage(string folder, 
            string from, string to, string subject, string body,
            ImapMessageFlags flags, string[] keywords)
        {
            return BeginUploadMessage(folder, from, to, subject, body,
                flags, keywords, new AsyncCallback(OnUploadMessageCompleted), null);
        }

#if !PocketPC && !PPC2003 && !DOTNET11
        ///<summary>
        ///Begins an asynchronous operation to upload a specified e-mail message into a specified folder.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginUploadMessage</b> method is supposed to be used with EndUploadMessage method together.
        ///if you want be notified after the operation is complete, pass a AsyncCallback delegate to this method.
        ///We advise you use <b>UploadMessageCompleted</b> event if you are a Windows programmer.
        ///</remarks>
        ///<param name="folder">The folder name to upload.</param>
        ///<param name="from">The sender of message.</param>
        ///<param name="to">The recipients separated by comma.</param>
        ///<param name="subject">The subject of message.</param>
        ///<param name="body">The body of message.</param>
        ///<param name="flags">The flags to be uploaded with the message.</param>
        ///<param name="keywords">The keywords to be added to the message.</param>
        ///<param name="callback">The delegate to receive notification when the operation is complete.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>			
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginUploadMessage(string folder, 
            string from, string to, string subject, string body,
            ImapMessageFlags flags, string[] keywords, AsyncCallback callback, object state)
        {
            AsyncCallback asyncCallback = callback; 
            object asyncState = state;
            object[] args = new object[7];
            args[0 /*folder*/] = folder;
            args[1 /*from*/] = from;
            args[2 /*to*/] = to;
            args[3 /*subject*/] = subject;
            args[4 /*body*/] = body;
            args[5 /*flags*/] = flags;
            args[6 /*keywords*/] = keywords;
            return BeginAsyncProcess(asyncCallback, asyncState, AsyncMethods.UploadMessageMethod2, args);
        }

#endif

        ///<summary>
        ///Begins an asynchronous operation to upload a specified e-mail message into a specified folder.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginUploadMessage</b> method is supposed to be used with EndUploadMessage method together.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="folder">The folder name to upload.</param>
        ///<param name="from">The sender of message.</param>
        ///<param name="to">The recipients separated by comma.</param>
        ///<param name="subject">The subject of message.</param>
        ///<param name="body">The body of message.</param>
        ///<param name="flags">The flags to be uploaded with the message.</param>
        ///<param name="keywords">The keywords to be added to the message.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>				
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginUploadMessage(string folder, 
            string from, string to, string subject, string body,
            ImapMessageFlags flags, string[] keywords, object state)
        {
            return BeginUploadMessage(folder, from, to, subject, body, flags, keywords,
                new AsyncCallback(OnUploadMessageCompleted), state);
        }

        ///<summary>
        ///Ends an asynchronous operation begun by BeginUploadMessage.
        ///</summary>
        /// <param name="asyncResult">An IAsyncResult that represents a pending request for a resource.</param>		
        /// <returns>The string returned by the upload operation.</returns>
        public string EndUploadMessage(IAsyncResult asyncResult)
        {
            return (string)EndAsyncProcess(asyncResult, AsyncMethods.UploadMessageMethod);
        }

#if !LITE //EditionFeature
        ///<summary>
        ///Begins an asynchronous operation to upload a raw(unmodified) e-mail message into a specified folder.
        ///</summary>                         
        ///<remarks>
        ///The <b>BeginUploadRawMessage</b> method is supposed to be used with EndUploadMessage method together.
        ///You must pass a AsyncCallBack delegate to this method if you want notified after the operation is complete.
        ///</remarks>
        ///<param name="input">The Stream object containing e-mail message.</param>
        ///<param name="flags">The flags to be uploaded with the message.</param>
        ///<param name="folder">The folder name to upload.</param>
        ///<param name="internalDate">The internalDate to be uploaded with the message.</param>
        ///<param name="keywords">The keywords to be added to the message.</param>
        ///<param name="callback">An AsyncCallback delegate that references the method to invoke when the operation is complete.</param>
        ///<param name="state">An object containing state information for this particular asynchronous operation.</param>				
        ///<returns>An IAsyncResult that represents an asynchronous task.</returns>
        public IAsyncResult BeginUploadRawMessage(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, string[] keywords, AsyncCallback callback, object state)
        {
            AsyncCallback asyncCallback = callback;
            object asyncState = state;
            object[] args = new object[5];
            args[0 /*folder*/] = folder;
            args[1 /*input*/] = input;
            args[2 /*flags*/] = flags;
            args[3 /*internalDate*/] = internalDate;
            args[4 /*keywords*/] = keywords;
            return this.BeginAsyncProcess(asyncCallback, asyncState, AsyncMethods.UploadRawMessageMethod, args);
        }
#endif
    }
}
