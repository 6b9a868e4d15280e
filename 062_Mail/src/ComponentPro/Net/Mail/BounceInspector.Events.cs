using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ComponentPro.Net.Mail;
using ComponentPro.Net;

namespace ComponentPro.Net.Mail
{
	public partial class BounceInspector
	{
		/// <summary>
		/// Occurs after a ProcessAsync call has been completed.
		/// </summary>
		[Description("Occurs after a ProcessAsync call has been completed.")]
		public event ExtendedAsyncCompletedEventHandler<BounceResult> ProcessCompleted;

		/// <summary>
		/// Raises the <see cref="ProcessCompleted"/> event.
		/// </summary>
		/// <param name="sender">The <see cref="object"/> the event handler is attached to.</param>
		/// <param name="e">A <see cref="ExtendedAsyncCompletedEventArgs"/> that contains the event data.</param>
		protected virtual void OnProcessCompleted(object sender, ExtendedAsyncCompletedEventArgs<BounceResult> e)
		{
			// Copied to a local so a handler unsubscribed on another thread cannot cause a null
			// call between the check and the invoke.
			ExtendedAsyncCompletedEventHandler<BounceResult> handler = ProcessCompleted;
			if (handler != null)
			{
				handler(sender, e);
			}
		}
		
	#region 'Process' Asynchronous methods
		/// <summary>
		/// Determines whether a message has hard bounced or not, and returns the message processing result.
		/// This method can process an in-memory message, if you specifying a fileName while calling the method,
		/// the message will be loaded to memory from the hard disk.
		/// </summary>
		/// <remarks>
		/// <para>To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To receive the result of the async process you should handle the <see cref="ProcessCompleted"/> event.</para>
		/// <para>For more information about processing messages please see the documentation of the
		/// <see cref="Process(MailMessage)"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determines whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="Process(MailMessage)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessCompleted" />
		/// <seealso cref="Processing" />
		public Task<BounceResult> ProcessAsync(MailMessage message, ExtendedAsyncCompletedEventHandler<BounceResult> callback, object userState = null)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}
			
			// The id 1 maps to AsyncMethod.ProcessMessage in InvokeAsyncMethod.
			return AsyncHelper.RunAsync(
				this,
				callback,
				userState,
				InvokeAsyncMethod,
				1, // async method id
				message // async method parameters
			);
		}
	
		/// <summary>
		/// Determines whether a message has hard bounced or not, and returns the message processing result.
		/// This method can process an in-memory message, if you specifying a fileName while calling the method,
		/// the message will be loaded to memory from the hard disk.
		/// </summary>
		/// <remarks>
		/// <para>To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To receive the result of the async process you should handle the <see cref="ProcessCompleted"/> event.</para>
		/// <para>For more information about processing messages please see the documentation of the
		/// <see cref="Process(MailMessage)"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determines whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="Process(MailMessage)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessCompleted" />
		/// <seealso cref="Processing" />
		public Task<BounceResult> ProcessAsync(MailMessage message, object userState = null)
		{
			return ProcessAsync(message, OnProcessCompleted, userState);
		}
			
		/// <summary>
		/// Determines whether a message has hard bounced or not, and returns the message processing result.
		/// This method can load a message file (*.eml) from the hard disk and process it.
		/// </summary>
		/// <param name="fileName">File name of the message to process.</param>
		/// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{TResult}"/> to use for invoking operation completed callback.</param>
		/// <param name="userState">The state object that will be passed to operation completed callback.</param>
		/// <remarks>
		/// <para>To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To receive the result of the async process you should handle the <see cref="ProcessCompleted"/> event.</para>
		/// <para>For more information about processing messages please see the documentation of the
		/// <see cref="Process(string)"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determines whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="Process(string)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessCompleted" />
		/// <seealso cref="Processing" />
		public Task<BounceResult> ProcessAsync(string fileName, ExtendedAsyncCompletedEventHandler<BounceResult> callback, object userState = null)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			}
			
			if (fileName.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "fileName");
			}
			
			// The id 0 maps to AsyncMethod.ProcessFile.
			return AsyncHelper.RunAsync(
				this,
				callback,
				userState,
				InvokeAsyncMethod,
				0, // async method id
				fileName // async method parameters
			);
		}
	
		/// <summary>
		/// Determines whether a message has hard bounced or not, and returns the message processing result.
		/// This method can load a message file (*.eml) from the hard disk and process it.
		/// </summary>
		/// <remarks>
		/// <para>To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To receive the result of the async process you should handle the <see cref="ProcessCompleted"/> event.</para>
		/// <para>For more information about processing messages please see the documentation of the
		/// <see cref="Process(string)"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determines whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="Process(string)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessCompleted" />
		/// <seealso cref="Processing" />
		public Task<BounceResult> ProcessAsync(string fileName, object userState = null)
		{
			return ProcessAsync(fileName, OnProcessCompleted, userState);
		}
	#endregion

		/// <summary>
		/// Occurs after a ProcessMessagesAsync call has been completed.
		/// </summary>
		[Description("Occurs after a ProcessMessagesAsync call has been completed.")]
		public event ExtendedAsyncCompletedEventHandler<BounceResultCollection> ProcessMessagesCompleted;

		/// <summary>
		/// Raises the <see cref="ProcessMessagesCompleted"/> event.
		/// </summary>
		/// <param name="sender">The <see cref="object"/> the event handler is attached to.</param>
		/// <param name="e">A <see cref="ExtendedAsyncCompletedEventArgs"/> that contains the event data.</param>
		protected virtual void OnProcessMessagesCompleted(object sender, ExtendedAsyncCompletedEventArgs<BounceResultCollection> e)
		{
			// Raise the ProcessMessagesCompleted event
			if (ProcessMessagesCompleted != null)
				ProcessMessagesCompleted(sender, e);
		}
		
	#region 'ProcessMessages' Asynchronous methods
		/// <summary>
		/// Processes the messages that are in the specified directory containing in memory message(s).
		/// </summary>
		/// <param name="messages">An array containing instances of the <see cref="MailMessage"/> class that contains
		/// in memory message(s) to process.</param>
		/// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{TResult}"/> to use for invoking operation completed callback.</param>
		/// <param name="userState">The state object that will be passed to operation completed callback.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily delete hard bounce emails from the in memory inbox on the fly.
		/// To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To receive the result of the async process you should handle the <see cref="ProcessMessagesCompleted"/> event.</para>
		/// <para>For more information about processing and deleting messages please see the documentation of the
		/// <see cref="ProcessMessages(MailMessage[])"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(MailMessage[])" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesCompleted" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public Task<BounceResultCollection> ProcessMessagesAsync(MailMessage[] messages, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState = null)
		{
			if (messages == null)
			{
				throw new ArgumentNullException("messages");
			}
			
			// The id 4 maps to AsyncMethod.ProcessMessages.
			return AsyncHelper.RunAsync(
				this,
				callback,
				userState,
				InvokeAsyncMethod,
				4, // async method id
				(object)messages // async method parameters
			);
		}
		
		/// <summary>
		/// Processes the messages that are in the specified directory containing in memory message(s).
		/// </summary>
		/// <param name="messages">An array containing instances of the <see cref="MailMessage"/> class that contains
		/// in memory message(s) to process.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily delete hard bounce emails from the in memory inbox on the fly.
		/// To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To receive the result of the async process you should handle the <see cref="ProcessMessagesCompleted"/> event.</para>
		/// <para>For more information about processing and deleting messages please see the documentation of the
		/// <see cref="ProcessMessages(MailMessage[])"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(MailMessage[])" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesCompleted" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public Task<BounceResultCollection> ProcessMessagesAsync(MailMessage[] messages, object userState = null)
		{
			return ProcessMessagesAsync(messages, OnProcessMessagesCompleted, userState);
		}

		/// <summary>
		/// Processes files specified in the files array.
		/// </summary>
		/// <param name="files">An array of file name(s). You can specify a single message file or an 
		/// array of files.</param>
		/// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{TResult}"/> to use for invoking operation completed callback.</param>
		/// <param name="userState">The state object that will be passed to operation completed callback.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily delete hard bounce emails from the path you specify
		/// to the Path property on the fly. To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To receive the result of the async process you should handle the <see cref="ProcessMessagesCompleted"/> event.</para>
		/// <para>For more information about processing and deleting messages please see the documentation of the
		/// <see cref="ProcessMessages(string[])"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(string[])" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesCompleted" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public Task<BounceResultCollection> ProcessMessagesAsync(string[] files, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState = null)
		{
			// The id 2 maps to AsyncMethod.ProcessFiles. files is not null-checked here, so a null
			// array fails only inside the operation.
			return AsyncHelper.RunAsync(
				this,
				callback,
				userState,
				InvokeAsyncMethod,
				2, // async method id
				(object)files // async method parameters
			);
		}

		/// <summary>
		/// Processes files specified in the files array.
		/// </summary>
		/// <param name="files">An array of file name(s). You can specify a single message file or an 
		/// array of files.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily delete hard bounce emails from the path you specify
		/// to the Path property on the fly. To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To receive the result of the async process you should handle the <see cref="ProcessMessagesCompleted"/> event.</para>
		/// <para>For more information about processing and deleting messages please see the documentation of the
		/// <see cref="ProcessMessages(string[])"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(string[])" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesCompleted" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public Task<BounceResultCollection> ProcessMessagesAsync(string[] files, object userState = null)
		{
			return ProcessMessagesAsync(files, OnProcessMessagesCompleted, userState);
		}
		
		/// <summary>
		/// Process the messages that are in the specified path.
		/// </summary>
		/// <param name="path">Path to search for message files.</param>
		/// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{TResult}"/> to use for invoking operation completed callback.</param>
		/// <param name="userState">The state object that will be passed to operation completed callback.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily delete hard bounce emails from the path you specify
		/// to the Path property on the fly. To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To receive the result of the async process you should handle the <see cref="ProcessMessagesCompleted"/> event.</para>
		/// <para>For more information about processing and deleting messages please see the documentation of the
		/// <see cref="ProcessMessages(string)"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(string)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesCompleted" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public Task<BounceResultCollection> ProcessMessagesAsync(string path, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState = null)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}
			
			if (path.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "path");
			}
			
			// The id 3 maps to AsyncMethod.ProcessPath.
			return AsyncHelper.RunAsync(
				this,
				callback,
				userState,
				InvokeAsyncMethod,
				3, // async method id
				path // async method parameters
			);
		}
		
		/// <summary>
		/// Process the messages that are in the specified path.
		/// </summary>
		/// <param name="path">Path to search for message files.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily delete hard bounce emails from the path you specify
		/// to the Path property on the fly. To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To receive the result of the async process you should handle the <see cref="ProcessMessagesCompleted"/> event.</para>
		/// <para>For more information about processing and deleting messages please see the documentation of the
		/// <see cref="ProcessMessages(string)"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(string)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesCompleted" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public Task<BounceResultCollection> ProcessMessagesAsync(string path, object userState = null)
		{
			return ProcessMessagesAsync(path, OnProcessMessagesCompleted, userState);
		}
	#region POP3
		/// <summary>
		/// Process the messages that are in the specified directory.
		/// </summary>
		/// <param name="client">The <see cref="Pop3"/> client that is used to download the messages.</param>
		/// <param name="destinationDirectory">The directory in which all the downloaded messages should be placed.</param>
		/// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{TResult}"/> to use for invoking operation completed callback.</param>
		/// <param name="userState">The state object that will be passed to operation completed callback.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily download messages from a POP3 server and
		/// delete hard bounce emails from the POP3 server on the fly. To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To specify a range of messages to download and process, you can use the <see cref="ProcessMessagesAsync(Pop3,Pop3MessageCollection,string)"/>
		/// method and specify the range of messages to download.</para>
		/// <para>To receive the result of the async process you should handle the <see cref="ProcessMessagesCompleted"/> event.</para>
		/// <para>For more information about processing and deleting messages please see the documentation of the
		/// <see cref="ProcessMessages(Pop3,string)"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Pop3,string)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesCompleted" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public Task<BounceResultCollection> ProcessMessagesAsync(Pop3 client, string destinationDirectory, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState = null)
		{
			return ProcessMessagesAsync(client, null, destinationDirectory, callback, userState);
		}
		
		/// <summary>
		/// Process the messages that are in the specified directory.
		/// </summary>
		/// <param name="client">The <see cref="Pop3"/> client that is used to download the messages.</param>
		/// <param name="destinationDirectory">The directory in which all the downloaded messages should be placed.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily download messages from a POP3 server and
		/// delete hard bounce emails from the POP3 server on the fly. To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To specify a range of messages to download and process, you can use the <see cref="ProcessMessagesAsync(Pop3,Pop3MessageCollection,string)"/>
		/// method and specify the range of messages to download.</para>
		/// <para>To receive the result of the async process you should handle the <see cref="ProcessMessagesCompleted"/> event.</para>
		/// <para>For more information about processing and deleting messages please see the documentation of the
		/// <see cref="ProcessMessages(Pop3,string)"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Pop3,string)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesCompleted" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public Task<BounceResultCollection> ProcessMessagesAsync(Pop3 client, string destinationDirectory, object userState = null)
		{
			return ProcessMessagesAsync(client, null, destinationDirectory, OnProcessMessagesCompleted, userState);
		}
	
		/// <summary>
		/// Process messages from a Pop3 account.
		/// </summary>
		/// <param name="client">A <see cref="Pop3"/> object representing the Pop3 account to process messages from.</param>
		/// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{TResult}"/> to use for invoking operation completed callback.</param>
		/// <param name="userState">The state object that will be passed to operation completed callback.</param>
		/// <remarks>
		/// <para>You can use this method to easily remove hard bounced messages from the POP3 server.</para>
		/// <para>For more information about processing messages please see the documentation of the
		/// <see cref="ProcessMessages(Pop3,string)"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Pop3)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesCompleted" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public Task<BounceResultCollection> ProcessMessagesAsync(Pop3 client, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState = null)
		{
			return ProcessMessagesAsync(client, null, null, callback, userState);
		}
	
		/// <summary>
		/// Process messages from a Pop3 account.
		/// </summary>
		/// <param name="client">A <see cref="Pop3"/> object representing the Pop3 account to process messages from.</param>
		/// <remarks>
		/// <para>You can use this method to easily remove hard bounced messages from the POP3 server.</para>
		/// <para>For more information about processing messages please see the documentation of the
		/// <see cref="ProcessMessages(Pop3,string)"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Pop3)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesCompleted" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public Task<BounceResultCollection> ProcessMessagesAsync(Pop3 client, object userState = null)
		{
			return ProcessMessagesAsync(client, null, null, OnProcessMessagesCompleted, userState);
		}
		
		/// <summary>
		/// Process the messages that are in the specified directory.
		/// </summary>
		/// <param name="client">The <see cref="Pop3"/> client that is used to download the messages.</param>
		/// <param name="messageList">The <see cref="Pop3MessageCollection"/> that specifies the range of the message to process.</param>
		/// <param name="destinationDirectory">The directory in which all the downloaded messages should be placed.</param>
		/// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{TResult}"/> to use for invoking operation completed callback.</param>
		/// <param name="userState">The state object that will be passed to operation completed callback.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily download messages from a POP3 server and
		/// delete hard bounce emails from the POP3 server on the fly. To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To receive the result of the async process you should handle the <see cref="ProcessMessagesCompleted"/> event.</para>
		/// <para>For more information about processing and deleting messages please see the documentation of the
		/// <see cref="ProcessMessages(Pop3,string)"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Pop3,string)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesCompleted" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public Task<BounceResultCollection> ProcessMessagesAsync(Pop3 client, Pop3MessageCollection messageList, string destinationDirectory, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState = null)
		{
			if (client == null)
			{
				throw new ArgumentNullException("client");
			}
			
			// The id 5 maps to AsyncMethod.ProcessPop3. The argument order (client, messageList,
			// destinationDirectory) must match the casts in InvokeAsyncMethod.
			return AsyncHelper.RunAsync(
				this,
				callback,
				userState,
				InvokeAsyncMethod,
				5, // async method id
				client,
				messageList,
				destinationDirectory // async method parameters
			);
		}
		
		/// <summary>
		/// Process the messages that are in the specified directory.
		/// </summary>
		/// <param name="client">The <see cref="Pop3"/> client that is used to download the messages.</param>
		/// <param name="messageList">The <see cref="Pop3MessageCollection"/> that specifies the range of the message to process.</param>
		/// <param name="destinationDirectory">The directory in which all the downloaded messages should be placed.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily download messages from a POP3 server and
		/// delete hard bounce emails from the POP3 server on the fly. To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To receive the result of the async process you should handle the <see cref="ProcessMessagesCompleted"/> event.</para>
		/// <para>For more information about processing and deleting messages please see the documentation of the
		/// <see cref="ProcessMessages(Pop3,string)"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Pop3,string)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesCompleted" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public Task<BounceResultCollection> ProcessMessagesAsync(Pop3 client, Pop3MessageCollection messageList, string destinationDirectory, object userState = null)
		{
			return ProcessMessagesAsync(client, messageList, destinationDirectory, OnProcessMessagesCompleted, userState);
		}
	
		/// <summary>
		/// Process the messages from the specified Pop3 account and download a range of messages.
		/// </summary>
		/// <param name="client">A <see cref="Pop3"/> object representing the Pop3 account to download and process the messages from.</param>
		/// <param name="messageList">The <see cref="Pop3MessageCollection"/> that specifies the range of messages to download.</param>
		/// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{TResult}"/> to use for invoking operation completed callback.</param>
		/// <param name="userState">The state object that will be passed to operation completed callback.</param>
		/// <remarks>
		/// <para>You can use this method to easily remove hard bounced messages from the POP3 server.</para>
		/// <para>For more information about processing messages please see the documentation of the
		/// <see cref="ProcessMessages(Pop3,string)"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Pop3,Pop3MessageCollection)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesCompleted" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public Task<BounceResultCollection> ProcessMessagesAsync(Pop3 client, Pop3MessageCollection messageList, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState = null)
		{
			return ProcessMessagesAsync(client, messageList, null, callback, userState);
		}
	
		/// <summary>
		/// Process the messages from the specified Pop3 account and download a range of messages.
		/// </summary>
		/// <param name="client">A <see cref="Pop3"/> object representing the Pop3 account to download and process the messages from.</param>
		/// <param name="messageList">The <see cref="Pop3MessageCollection"/> that specifies the range of messages to download.</param>
		/// <remarks>
		/// <para>You can use this method to easily remove hard bounced messages from the POP3 server.</para>
		/// <para>For more information about processing messages please see the documentation of the
		/// <see cref="ProcessMessages(Pop3,string)"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Pop3,Pop3MessageCollection)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesCompleted" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public Task<BounceResultCollection> ProcessMessagesAsync(Pop3 client, Pop3MessageCollection messageList, object userState = null)
		{
			return ProcessMessagesAsync(client, messageList, null, OnProcessMessagesCompleted, userState);
		}
		#endregion
	
		#region IMAP
		/// <summary>
		/// Process the messages that are in the specified directory.
		/// </summary>
		/// <param name="client">The <see cref="Imap"/> client that is used to download the messages.</param>
		/// <param name="imapFolder">The folder to process messages from.</param>
		/// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{TResult}"/> to use for invoking operation completed callback.</param>
		/// <param name="userState">The state object that will be passed to operation completed callback.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily download messages from a IMAP server and
		/// delete hard bounce emails from the IMAP server on the fly. To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To specify a range of messages to download and process, you can use the <see cref="ProcessMessagesAsync(Imap,string,ImapMessageCollection,string)"/>
		/// method and specify the range of messages to download.</para>
		/// <para>To receive the result of the async process you should handle the <see cref="ProcessMessagesCompleted"/> event.</para>
		/// <para>For more information about processing and deleting messages please see the documentation of the
		/// <see cref="ProcessMessages(Imap,string)"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Imap,string)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesCompleted" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public Task<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState = null)
		{
			return ProcessMessagesAsync(client, imapFolder, null, null, callback, userState);
		}
	
		/// <summary>
		/// Process the messages that are in the specified directory.
		/// </summary>
		/// <param name="client">The <see cref="Imap"/> client that is used to download the messages.</param>
		/// <param name="imapFolder">The folder to process messages from.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily download messages from a IMAP server and
		/// delete hard bounce emails from the IMAP server on the fly. To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To specify a range of messages to download and process, you can use the <see cref="ProcessMessagesAsync(Imap,string,ImapMessageCollection,string)"/>
		/// method and specify the range of messages to download.</para>
		/// <para>To receive the result of the async process you should handle the <see cref="ProcessMessagesCompleted"/> event.</para>
		/// <para>For more information about processing and deleting messages please see the documentation of the
		/// <see cref="ProcessMessages(Imap,string)"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Imap,string)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesCompleted" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public Task<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, object userState = null)
		{
			return ProcessMessagesAsync(client, imapFolder, null, null, OnProcessMessagesCompleted, userState);
		}
		
		/// <summary>
		/// Process the messages that are in the specified directory.
		/// </summary>
		/// <param name="client">The <see cref="Imap"/> client that is used to download the messages.</param>
		/// <param name="imapFolder">The folder to process messages from.</param>
		/// <param name="destinationDirectory">The directory in which all the downloaded messages should be placed.</param>
		/// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{TResult}"/> to use for invoking operation completed callback.</param>
		/// <param name="userState">The state object that will be passed to operation completed callback.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily download messages from a IMAP server and
		/// delete hard bounce emails from the IMAP server on the fly. To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To specify a range of messages to download and process, you can use the <see cref="ProcessMessagesAsync(Imap,string,ImapMessageCollection,string)"/>
		/// method and specify the range of messages to download.</para>
		/// <para>To receive the result of the async process you should handle the <see cref="ProcessMessagesCompleted"/> event.</para>
		/// <para>For more information about processing and deleting messages please see the documentation of the
		/// <see cref="ProcessMessages(Imap,string)"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Imap,string)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesCompleted" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public Task<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, string destinationDirectory, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState = null)
		{
			return ProcessMessagesAsync(client, imapFolder, null, destinationDirectory, callback, userState);
		}
		
		/// <summary>
		/// Process the messages that are in the specified directory.
		/// </summary>
		/// <param name="client">The <see cref="Imap"/> client that is used to download the messages.</param>
		/// <param name="imapFolder">The folder to process messages from.</param>
		/// <param name="destinationDirectory">The directory in which all the downloaded messages should be placed.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily download messages from a IMAP server and
		/// delete hard bounce emails from the IMAP server on the fly. To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To specify a range of messages to download and process, you can use the <see cref="ProcessMessagesAsync(Imap,string,ImapMessageCollection,string)"/>
		/// method and specify the range of messages to download.</para>
		/// <para>To receive the result of the async process you should handle the <see cref="ProcessMessagesCompleted"/> event.</para>
		/// <para>For more information about processing and deleting messages please see the documentation of the
		/// <see cref="ProcessMessages(Imap,string)"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Imap,string)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesCompleted" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public Task<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, string destinationDirectory, object userState = null)
		{
			return ProcessMessagesAsync(client, imapFolder, null, destinationDirectory, OnProcessMessagesCompleted, userState);
		}
	
		/// <summary>
		/// Process messages from a Imap account.
		/// </summary>
		/// <param name="client">A <see cref="Imap"/> object representing the Imap account to process messages from.</param>
		/// <param name="imapFolder">The folder to process messages from.</param>
		/// <param name="destinationDirectory">The directory in which all the downloaded messages should be placed.</param>
		/// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{TResult}"/> to use for invoking operation completed callback.</param>
		/// <param name="userState">The state object that will be passed to operation completed callback.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily download messages from a IMAP server and
		/// delete hard bounce emails from the IMAP server on the fly. To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To specify a range of messages to download and process, you can use the <see cref="ProcessMessagesAsync(Imap,string,ImapMessageCollection,string)"/>
		/// method and specify the range of messages to download.</para>
		/// <para>To receive the result of the async process you should handle the <see cref="ProcessMessagesCompleted"/> event.</para>
		/// <para>For more information about processing and deleting messages please see the documentation of the
		/// <see cref="ProcessMessages(Imap,string)"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Imap,string)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesCompleted" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public Task<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, ImapMessageCollection messageList, string destinationDirectory, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState = null)
		{
			if (client == null)
			{
				throw new ArgumentNullException("client");
			}
			
			// The id 6 maps to AsyncMethod.ProcessImap. The argument order (client, folder,
			// messageList, destinationDirectory) must match the casts in InvokeAsyncMethod.
			return AsyncHelper.RunAsync(
				this,
				callback,
				userState,
				InvokeAsyncMethod,
				6, // async method id
				client,
				imapFolder,
				messageList,
				destinationDirectory // async method parameters
			);
		}
		
		/// <summary>
		/// Process the messages that are in the specified directory.
		/// </summary>
		/// <param name="client">The <see cref="Imap"/> client that is used to download the messages.</param>
		/// <param name="imapFolder">The folder to process messages from.</param>
		/// <param name="destinationDirectory">The directory in which all the downloaded messages should be placed.</param>
		/// <remarks>
		/// <para>Using this method allows you to easily download messages from a IMAP server and
		/// delete hard bounce emails from the IMAP server on the fly. To cancel an async process operation you can call the <see cref="Cancel"/> method.</para>
		/// <para>To specify a range of messages to download and process, you can use the <see cref="ProcessMessagesAsync(Imap,string,ImapMessageCollection,string)"/>
		/// method and specify the range of messages to download.</para>
		/// <para>To receive the result of the async process you should handle the <see cref="ProcessMessagesCompleted"/> event.</para>
		/// <para>For more information about processing and deleting messages please see the documentation of the
		/// <see cref="ProcessMessages(Imap,string)"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Imap,string)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesCompleted" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public Task<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, ImapMessageCollection messageList, string destinationDirectory, object userState = null)
		{
			return ProcessMessagesAsync(client, imapFolder, messageList, destinationDirectory, OnProcessMessagesCompleted, userState);
		}
	
		/// <summary>
		/// Process the messages from the specified Imap account and download a range of messages.
		/// </summary>
		/// <param name="client">A <see cref="Imap"/> object representing the Imap account to download and process the messages from.</param>
		/// <param name="imapFolder">The folder to process messages from.</param>
		/// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{TResult}"/> to use for invoking operation completed callback.</param>
		/// <param name="userState">The state object that will be passed to operation completed callback.</param>
		/// <remarks>
		/// <para>You can use this method to easily remove hard bounced messages from the IMAP server.</para>
		/// <para>For more information about processing messages please see the documentation of the
		/// <see cref="ProcessMessages(Imap,string,ImapMessageCollection)"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Imap,string,ImapMessageCollection)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesCompleted" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public Task<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, ImapMessageCollection messageList, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState = null)
		{
			return ProcessMessagesAsync(client, imapFolder, messageList, null, callback, userState);
		}
	
		/// <summary>
		/// Process the messages from the specified Imap account and download a range of messages.
		/// </summary>
		/// <param name="client">A <see cref="Imap"/> object representing the Imap account to download and process the messages from.</param>
		/// <param name="imapFolder">The folder to process messages from.</param>
		/// <remarks>
		/// <para>You can use this method to easily remove hard bounced messages from the IMAP server.</para>
		/// <para>For more information about processing messages please see the documentation of the
		/// <see cref="ProcessMessages(Imap,string)"/> method.</para>
		/// </remarks>
		/// <overloads>
		/// 	<summary>Determine whether a message has hard bounced or not Asynchronously.</summary>
		/// </overloads>
		/// <seealso cref="ProcessMessages(Imap,string,ImapMessageCollection)" />
		/// <seealso cref="Cancel" />
		/// <seealso cref="ProcessMessagesCompleted" />
		/// <seealso cref="Processed" />
		/// <seealso cref="Progress" />
		public Task<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, ImapMessageCollection messageList, object userState = null)
		{
			return ProcessMessagesAsync(client, imapFolder, messageList, null, OnProcessMessagesCompleted, userState);
		}
		#endregion
	#endregion
	
		/// <summary>
		/// Strips &lt;, &gt;, quotes and apostrophes from both ends. It then drops the first six
		/// characters of a value that starts with "[s" or "[S", cuts everything up to and including
		/// "&lt;mailto:", and removes a leading "0A".
		/// </summary>
		private static string TrimAngleBrackets(string s)
		{
			s = s.Trim('<', '>', '\'', '"');
			if (s.Length > 2 && s[0] == '[')
			{
				if (s[1] == 's' || s[1] == 'S')
				{
					// Assumes a prefix at least six characters long. A shorter value starting with
					// "[s" makes Substring throw.
					s = s.Substring(6).Trim();
				}
			}
	
			int position = s.IndexOf("<mailto:");
			if (position >= 0)
			{
				s = s.Substring(position + 8);
			}
			if (s.Length > 2 && s[0] == '0' && s[1] == 'A')
			{
				s = s.Substring(2);
			}
	
			return s;
		}
		
		/// <summary>
		/// Harvests from the original, unnormalised body, falling back to the HTML body when the
		/// text body is empty.
		/// </summary>
		private static void AddHarvestedEmailAddresses(BounceResult bounceResult, string recipientAddress)
		{
			MailMessage message = bounceResult.MailMessage;
			
			string bodyText = message.BodyText;
			
			if (bodyText.Length == 0)
			{
				bodyText = message.BodyHtml;
			}
			
			AddHarvestedEmailAddresses(bounceResult, recipientAddress, bodyText);
		}
	
		/// <summary>
		/// Returns int.MaxValue when the address matches the From, To or Sender header of the
		/// bounce itself (case-insensitive), so it sorts last. Any other address gets
		/// defaultResult.
		/// </summary>
		private static int GetSimilarityIndex(MailMessage message, string emailAddress, int defaultResult)
		{
			// Check the From field
			for (int i = 0; i < message.From.Count; i++)
			{
				if (string.Compare(message.From[i].Address, emailAddress, true) == 0)
				{
					return int.MaxValue;
				}
			}
			
			// Check the To field
			for (int i = 0; i < message.To.Count; i++)
			{
				if (string.Compare(message.To[i].Address, emailAddress, true) == 0)
				{
					return int.MaxValue;
				}
			}
	
			// Check the sender field
			if (message.Sender != null && string.Compare(message.Sender.Address, emailAddress, true) == 0)
			{
				return int.MaxValue;
			}
			
			return defaultResult;      
		}
	
		/// <summary>
		/// This method parses all the email content and add them in the order as the following:
		/// All email addresses, recipentAddress parameter, messageBody
		/// </summary>
		/// <param name="bounceResult"></param>
		/// <param name="recipientAddress"></param>
		private static void AddHarvestedEmailAddresses(BounceResult bounceResult, string recipientAddress, string bodyText)
		{
			// Keys are lowercased addresses, which keeps each address once regardless of case.
			Dictionary<string, long> dictionary = new Dictionary<string, long>();
			
			MatchCollection mc = emailRegex.Matches(bodyText);
			int index = 1;
			
			List<KeyValuePair<string, long>> addresses = new List<KeyValuePair<string, long>>();
	
			// Add the recipient address, the highest priority
			if (!string.IsNullOrEmpty(recipientAddress))
			{
				int similarity = GetSimilarityIndex(bounceResult.MailMessage, recipientAddress, 0);
				string recipientAddressKey = recipientAddress.ToLower();
				// The recipient gets rank 0, or int.MaxValue if it is one of the bounce's own
				// header addresses. Body addresses start at rank 1, so the recipient sorts first.
				dictionary.Add(recipientAddressKey, similarity);
				addresses.Add(new KeyValuePair<string, long>(recipientAddress, similarity));
			}
	
			for (int i = 0; i < mc.Count; i++)
			{
				Match m = mc[i];
				recipientAddress = TrimAngleBrackets(m.Groups[1].Value);
				// The first ContainsKey check uses the un-lowercased address. The lowercased check
				// below is what actually removes case-insensitive duplicates.
				if (m.Groups.Count > 1 && !dictionary.ContainsKey(recipientAddress) && recipientAddress.Length > 0)
				{
					int similarity = GetSimilarityIndex(bounceResult.MailMessage, recipientAddress, index++);
					string recipientAddressKey = recipientAddress.ToLower();
					if (!dictionary.ContainsKey(recipientAddressKey))
					{
						dictionary.Add(recipientAddressKey, similarity);
						addresses.Add(new KeyValuePair<string, long>(recipientAddress, similarity));
					}
				}
			}
	
			// Ascending by rank: recipient, then body addresses in order of appearance, then the
			// bounce's own header addresses last. List.Sort is not stable, but the ranks are
			// unique except for ties at int.MaxValue.
			addresses.Sort(new ByIndex());
			
			// When nothing was found, the bounce's first From address is used, so the array is
			// non-empty whenever the message has a sender.
			if (addresses.Count == 0 && bounceResult.MailMessage.From.Count > 0)
			{
				addresses.Add(new KeyValuePair<string, long>(bounceResult.MailMessage.From[0].Address, 0));
			}
				
			bounceResult._addresses = new string[addresses.Count];
			for (int i = 0; i < addresses.Count; i++)
			{
				bounceResult._addresses[i] = addresses[i].Key;
			}
		}
	
		/// <summary>
		/// Compares by rank only. Equal ranks compare as 0.
		/// </summary>
		private class ByIndex : IComparer<KeyValuePair<string, long>>
		{
			int IComparer<KeyValuePair<string, long>>.Compare(KeyValuePair<string, long> x, KeyValuePair<string, long> y)
			{
				if (x.Value == y.Value)
				{
					return 0;
				}
				else if (x.Value <= y.Value)
				{
					return -1;
				}
				else
				{
					return 1;
				}
			}
		}
	}
	
	public partial class BounceInspector
	{
		/// <summary>
		/// Occurs when a message has been processed.
		/// </summary>
		[Description("Occurs when a message has been processed.")]
		public event EventHandler<ProcessedEventArgs> Processed;
	
		/// <summary>
		/// Raises the Processed event.
		/// </summary>
		/// <param name="sender">The sender of the message</param>
		/// <param name="e">The event arguments.</param>
		protected virtual void OnProcessed(object sender, ProcessedEventArgs e)
		{
			// Raise the Processed event
			AsyncOperations.RaiseEvent(Processed, sender, e);
		}
	
		/// <summary>
		/// Occurs when a message is being processed.
		/// </summary>
		[Description("Occurs when a message is being processed.")]
		public event EventHandler<ProcessingEventArgs> Processing;
	
		/// <summary>
		/// Raises the Processing event.
		/// </summary>
		/// <param name="sender">The sender of the message</param>
		/// <param name="e">The event arguments.</param>
		protected virtual void OnProcessing(object sender, ProcessingEventArgs e)
		{
			// Raise the Processing event
			AsyncOperations.RaiseEvent(Processing, sender, e);
		}
	
		/// <summary>
		/// Occurs when messages are being scanned.
		/// </summary>
		[Description("Occurs when messages are being scanned.")]
		public event EventHandler<ProgressEventArgs> Progress;
	
		/// <summary>
		/// Raises the Progress event.
		/// </summary>
		/// <param name="sender">The sender of the message</param>
		/// <param name="e">The event arguments.</param>
		protected virtual void OnProgress(object sender, ProgressEventArgs e)
		{
			// Raise the Progress event
			AsyncOperations.RaiseEvent(Progress, sender, e);
		}
	
		/// <summary>
		/// Occurs when the message is being downloaded to the destination folder.
		/// </summary>
		[Description("Occurs when the message is being downloaded to the destination folder.")]
		public event EventHandler<DownloadingMessageEventArgs> DownloadingMessage;
	
		/// <summary>
		/// Raises the DownloadingMessage event.
		/// </summary>
		/// <param name="sender">The sender of the message</param>
		/// <param name="e">The event arguments.</param>
		protected virtual void OnDownloadingMessage(object sender, DownloadingMessageEventArgs e)
		{
			// Raise the DownloadingMessage event
			AsyncOperations.RaiseEvent(DownloadingMessage, sender, e);
		}
		
		/// <summary>
		/// Occurs when an attachment of the message is being processed.
		/// </summary>
		[Description("Occurs when an attachment of the message is being processed.")]
		public event EventHandler<ProcessingAttachmentEventArgs> ProcessingAttachment;
	
		/// <summary>
		/// Raises the ProcessingAttachment event.
		/// </summary>
		/// <param name="sender">The sender of the message</param>
		/// <param name="e">The event arguments.</param>
		protected virtual void OnProcessingAttachment(object sender, ProcessingAttachmentEventArgs e)
		{
			// Raise the ProcessingAttachment event
			AsyncOperations.RaiseEvent(ProcessingAttachment, sender, e);
		}
		
	}
}
