using System;
using System.ComponentModel;
namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Provides data for the DownloadingMessage event of BounceInspector.
	/// </summary>
	public class DownloadingMessageEventArgs : EventArgs
	{
		/// <summary>
		/// Creates a new instance of DownloadingMessageEventArgs class.
		/// </summary>
		/// <remarks>
		/// This class is for internal use only and never instantiated by
		/// user code.
		/// </remarks>
		internal DownloadingMessageEventArgs(AsyncOperation asyncOp, string destinationDirectory, string fileName, ImapMessage imapMessageDetail, Pop3Message pop3MessageDetail)
		{
			// The callers pass only one of the POP3 or IMAP details, and leave the other null.
			this.asyncOp=asyncOp;
			this.destinationDirectory=destinationDirectory;
			this.fileName=fileName;
			this.pop3MessageDetail=pop3MessageDetail;
			this.imapMessageDetail=imapMessageDetail;
		}
		private AsyncOperation asyncOp;
		/// <summary>
		/// A reference to the AsyncOperation object that
		/// provides an abstraction of the underlying synchronization
		/// context.
		/// </summary>
		public AsyncOperation AsyncOp
		{
			get { return asyncOp; }
		}
		/// <summary>
		/// Gets the Pop3Message object if the mail client is Pop3.
		/// </summary>
		/// <remarks>
		/// This is null in case of IMAP mail client.
		/// </remarks>
		public Pop3Message Pop3MessageDetail
		{
			get { return pop3MessageDetail; }
		}
		private ImapMessage imapMessageDetail;
		/// <summary>
		/// Gets the ImapMessage object if the mail client is IMAP.
		/// </summary>
		/// <remarks>
		/// This is null in case of POP3 mail client.
		/// </remarks>
		public ImapMessage ImapMessageDetail
		{
			get { return imapMessageDetail; }
		}
		private Pop3Message pop3MessageDetail;
		/// <summary>
		/// Gets or sets the destination directory to save the file to.
		/// </summary>
		public string DestinationDirectory
		{
			// On the directory path, a value set by a handler is kept for the later messages of
			// the same run.
			get { return destinationDirectory; }
			set { destinationDirectory=value; }
		}
		/// <summary>
		/// Gets or sets the file name to save the incoming message to.
		/// </summary>
		/// <remarks>
		/// This is preset to the UniqueId plus the .eml extension if the
		/// destination directory is specified.
		/// </remarks>
		public string FileName
		{
			// When no destination directory is given, this starts as null and is ignored.
			get { return fileName; }
			set { fileName=value; }
		}
		/// <summary>
		/// When this is set to true, the message not be saved to the disk or stream.
		/// </summary>
		public bool Skip
		{
			// A skipped message gets no result and no progress event.
			get { return skip; }
			set { skip=value; }
		}
		/// <summary>
		/// When the destination directory is specified, by default, the
		/// library checks the existence of the message before downloading it.
		/// You can overwrite a file if it exists by setting this flag to true.
		/// </summary>
		public bool Overwrite
		{
			// When this is false and the file exists, the existing file is loaded instead of being
			// downloaded again.
			get { return overwrite; }
			set { overwrite=value; }
		}
		private bool overwrite = false;
		private bool skip = false;
		private string fileName;
		private string destinationDirectory;
	}
}
