using System;
using ComponentPro;
using ComponentPro.Net.Mail;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Represents the result of a Bounce message.
	/// </summary>
	/// <seealso cref="BounceResultCollection"/>
	/// <seealso cref="BounceInspector"/>
	public class BounceResult
	{

		/// <summary>
		/// Internal fields let the component set values whose public properties are read-only, such
		/// as Skipped and FileDeleted.
		/// </summary>
		internal string[] _addresses;
		internal BounceCategory _category;
		internal BounceType _type;
		internal DeliveryStatusNotification _dsn;
		/// <summary>
		/// -1 means no signature matched; otherwise it is the 0-based index in the signature
		/// collection.
		/// </summary>
		internal int _signatureId = -1;
		internal MailMessage _mail;
		internal bool _identified = false;
		internal bool _skipped = false;
		/// <summary>
		/// Delete is the request to delete, while _fileDeleted records whether that deletion
		/// succeeded.
		/// </summary>
		internal bool _delete = false;
		/// <summary>
		/// The inbox delete request and its outcome in _inboxDeleted are kept apart from the
		/// file-based pair.
		/// </summary>
		internal bool _inboxDelete = false;
		internal bool _fileDeleted = false;
		internal bool _inboxDeleted = false;
		internal Exception _error;
		/// <summary>
		/// Stays 0 unless the message came from a mailbox.
		/// </summary>
		internal int _seqNumber;
		internal string _uid;
		internal string _filePath;
		private object _tag;

		/// <summary>
		/// Gets the addresses of all users that this bounce refers to.
		/// </summary>
		/// <remarks>This property may contain more than one address if the bounce refers to an alias or group address.</remarks>
		public string[] Addresses
		{
			// May be null when no addresses were found; the returned array is the stored
			// reference, not a copy.
			get { return _addresses; }
			set { _addresses = value; }
		} // Addresses

		/// <summary>
		/// Gets or sets the category of this bounce. For example, <c>Inactive</c>.
		/// </summary>
		public BounceCategory BounceCategory
		{
			get { return _category; }
			set { _category = value; }
		} // Category

		/// <summary>
		/// Gets or sets the type of this bounce. For example, <c>Soft Bounce</c>.
		/// </summary>
		/// <seealso cref="BounceType"/>
		public BounceType BounceType
		{
			get { return _type; }
			set { _type = value; }
		} // Type

		/// <summary>
		/// Gets or sets the Delivery Status Notification of the result.
		/// </summary>
		public DeliveryStatusNotification Dsn
		{
			get
			{
				return _dsn;
			}
			set { _dsn = value; }
		} // Dsn

		/// <summary>
		/// Gets the 0-based location of the matching signature in the signature collection.
		/// </summary>
		public int SignatureId
		{
			get { return _signatureId; }
		} // Id

		/// <summary>
		/// Gets a value indicating whether the parameters of this result are successfully identified, 
		/// such as Category, recipient addresses, etc.
		/// </summary>
		public bool Identified
		{
			get { return _identified; }
			set { _identified = value; }
		} // Matched

		/// <summary>
		/// Gets a value indicating whether the corresponding message was skipped.
		/// </summary>
		/// <seealso cref="BounceHandlingOption"/>
		public bool Skipped
		{
			get { return _skipped; }
		} // Skipped

		/// <summary>
		/// Gets or sets a boolean value indicating whether 
		/// the corresponding message will be deleted.
		/// </summary>
		/// <seealso cref="BounceInspector.Delete"/>
		public bool Delete
		{
			get { return _delete; }
			set { _delete = value; }
		} // Delete

		/// <summary>
		/// Request to delete the message from the inbox, separate from Delete, which applies to the
		/// file.
		/// </summary>
		public bool InboxDelete
		{
			get { return _inboxDelete; }
			set { _inboxDelete = value; }
		} // Delete
        /// <summary>
        /// Gets a value indicating whether the corresponding message was deleted. Returns <b>True</b>
        /// if <c>Delete</c> is <b>True</b> and the deletion attempt succeeds.
        /// </summary>
        /// <seealso cref="BounceInspector.Delete"/>
        public bool FileDeleted
		{
			get { return _fileDeleted; }
		} // Deleted

        /// <summary>
        /// Read-only outcome of the inbox deletion, set by the component.
        /// </summary>
        public bool InboxDeleted
        {
            get { return _inboxDeleted; }
        } // Deleted

        /// <summary>
        /// Gets the path of the file of this result.
        /// </summary>
        /// <value>If <see cref="BounceInspector.ProcessReports"/> method was called to process each individual
        /// file, then this property returns full path of that file. Otherwise returns <c>null</c>.</value>
        public string FilePath
		{
			get
			{
				return _filePath;
			}
		} // FilePath

		/// <summary>
		/// Gets the <c>MailMessage</c> of the bounce; for example, originating email message or enclosed 
		/// feedback report, if any.
		/// </summary>
		public MailMessage MailMessage
		{
			get { return _mail; }
		} // MailMessage

		/// <summary>
		/// If bounce results in error (for example, <b>DsnMismatch</b>), this property returns exception information. 
		/// Otherwise it returns a null reference/Nothing.
		/// </summary>
		public Exception Error
		{
			get { return _error; }
		} // Error

		/// <summary>
		/// Gets a value representing message sequence number (<b>ImapMessage.SequenceNumber</b>) if 
		/// <see cref="BounceInspector.ProcessMailbox"/> method is called to process messages residing in an inbox.
		/// Otherwise returns 0.
		/// </summary>
		public int SequenceNumber
		{
			get { return _seqNumber; }
		} // SequenceNumber

		/// <summary>
		/// Returns the unique identifier of the message (<b>ImapMessage.Message.Headers.Get("Message-ID")</b>) 
		/// if <see cref="BounceInspector.ProcessMailbox"/> method is called to process messages residing in an inbox.
		/// Otherwise returns null/Nothing.
		/// </summary>
		public string UniqueId
		{
			get { return _uid; }
		} // UniqueId

		/// <summary>
		/// Gets or sets an arbitrary object associated with the result. Each result object has one tag
		/// associated with it.
		/// </summary>
		public object Tag
		{
			get { return _tag; }
			set { _tag = value; }
		} // Tag
	} // class BounceResult

} // namespace ComponentPro.Net.Mail
