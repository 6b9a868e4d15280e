using System;
using ComponentPro;
using ComponentPro.Net.Mail;
using System.ComponentModel;
using System.IO;

namespace ComponentPro.Net.Mail
{

	/// <summary>
	/// Provides data for <see cref="BounceInspector.DownloadingMessage"/> event.
	/// </summary>
	/// <seealso cref="BounceInspector.DownloadingMessage"/>
	/// <seealso cref="BounceInspector.DownloadingMessageMethod"/>
	public class DownloadingMessageEventArgs : AsyncEventArgs
	{

		private bool _skip;
		private string _destinationDirectory;
		private string _fileName;
		private readonly ImapMessage _imapMsg;
		private readonly Pop3Message _pop3Msg;
		private bool _overwrite;

		/// <summary>
		/// A null directory or file name marks a case where that property cannot be used; the
		/// setters below refuse to switch between null and non-null.
		/// </summary>
		internal DownloadingMessageEventArgs(AsyncOperation operation, string destinationDirectory,
			string fileName, ImapMessage imapMsg, Pop3Message pop3Msg)
			: base(operation)
		{
			_destinationDirectory = destinationDirectory;
			_fileName = fileName;
			_imapMsg = imapMsg;
			_pop3Msg = pop3Msg;
		} // constructor

		/// <summary>
		/// Gets or sets destination file path to download the message to. If POP3 protocol is used for download 
		/// or value of <see cref="BounceInspector.DownloadMethod"/> property is ImapBodyOnly or ImapHeadersOnly, 
		/// this property resturns <c>null</c> and the component ignores any changes made to the property.
		/// </summary>
		public string FileName
		{
			get { return _fileName; }
			set
			{
				// Once a file name exists it cannot be cleared to null.
				if (_fileName != null && value == null)
					throw new ArgumentNullException("value");


				// When the value started as null, any non-null assignment throws, so the property
				// stays null for POP3 and body-only or headers-only downloads.
				if (_fileName == null && value != null)
					throw new ArgumentException("This property is not available in this case.");

				_fileName = value;
			}
		} // FilePath

		/// <summary>
		/// Gets or sets a value indicating whether, if the file specified by the <see cref="FileName"/> already exists,  
		/// the message should be overwritten. This works only if the destination is a file.
		/// </summary>
		public bool Overwrite
		{
			get { return _overwrite; }
			set { _overwrite = value; }
		} // Overwrite
		/// <summary>
		/// Gets a value indicating whether the destination file specified by <see cref="FileName"/> exists.
		/// </summary>
		public bool FileExists
		{
			// File.Exists returns false for a null name, so this is false whenever FileName is
			// unavailable.
			get { return File.Exists(_fileName); }
		} // FileExists

		/// <summary>
		/// Gets or sets destination directory to download the message to. Destination file name will be
		/// <code>System.IO.Path.Combine(DestinationDirectory, System.IO.Path.GetFileName(FileName))</code>.
		/// If POP3 protocol is used for download or value of <see cref="BounceInspector.DownloadMethod"/> property is 
		/// ImapBodyOnly or ImapHeadersOnly, this property resturns <c>null</c> and the component ignores any
		/// changes made to the property.
		/// </summary>
		public string DestinationDirectory
		{
			get { return _destinationDirectory; }
			set
			{
				// Follows the same null rules as FileName: an existing directory cannot be
				// cleared, and an unavailable one cannot be set.
				if (_destinationDirectory != null && value == null)
					throw new ArgumentNullException("value");


				if (_destinationDirectory == null && value != null)
					throw new ArgumentException("This property is not available in this case.");

				_destinationDirectory = value;
			}
		} // DestinationDirectory

		/// <summary>
		/// Gets an instance of <c>ImapMessage</c> if TCP_IP.Protocol is set to Imap, otherwise null.
		/// </summary>
		public ImapMessage ImapMessage
		{
			get { return _imapMsg; }
		} // ImapMessage

		/// <summary>
		/// Gets an instance of <c>Pop3Message</c> if TCP_IP.Protocol is set to Pop3, otherwise null.
		/// </summary>
		public Pop3Message Pop3Message
		{
			get { return _pop3Msg; }
		} // Pop3Message

		/// <summary>
		/// Gets or sets a value indicating whether message should be skipped.
		/// </summary>
		/// <seealso cref="BounceHandlingOption"/>
		public bool Skip
		{
			get { return _skip; }
			set { _skip = value; }
		} // Skip
	} // DownloadingMessageEventArgs

} // namespace ComponentPro.Net.Mail
