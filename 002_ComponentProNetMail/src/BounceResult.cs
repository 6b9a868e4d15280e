using System;
using ComponentPro.Net.Mail;

namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// Specifies the bounce result.
    /// </summary>
    public class BounceResult
    {
        #region Member variables

        /// <summary>
        /// Null until assigned; the property comment promises an empty array for other categories,
        /// so whatever fills this must supply one rather than leave it null.
        /// </summary>
        internal string[] _addresses;
        internal BounceCategory _bounceCategory;
        internal BounceType _bounceType;
        internal DeliveryStatusNotification _dsn;
        /// <summary>
        /// Starts at -1 so an unidentified bounce reports -1 without any code setting it; only
        /// internal code can change it, since the property has no setter.
        /// </summary>
        internal int _signatureId = -1;
        internal MailMessage _mailMessage;
        /// <summary>
        /// Settable from outside, so it can disagree with SignatureId; nothing here keeps the two
        /// in step.
        /// </summary>
        internal bool _identified;
        /// <summary>
        /// Read-only to callers; internal code sets it, such as when a Processing or
        /// DownloadingMessage handler asks to skip.
        /// </summary>
        internal bool _skipped;
        /// <summary>
        /// Delete and InboxDelete record requests; FileDeleted and InboxDeleted record what
        /// actually happened, so a request can be true while its outcome stays false.
        /// </summary>
        internal bool _delete;
        internal bool _inboxDelete;
        internal bool _fileDeleted;
        internal bool _inboxDeleted;
        /// <summary>
        /// Null unless processing this bounce failed; each failed result has its own error.
        /// </summary>
        internal Exception _error;
        /// <summary>
        /// Only one of the sequence number and UniqueId is expected to be loaded; the other is left
        /// as -1 or an empty string.
        /// </summary>
        internal int _sequenceNumber;
        internal string _uniqueId;
        /// <summary>
        /// Empty when the bounce came from a server and not from a file.
        /// </summary>
        internal string _filePath;
        #endregion

        #region Properties

        /// <summary>
        /// If BounceCategory is Recipient or Message or General, an array of one
        /// or more email addresses of the recipient where the bounce occurred.
        /// Otherwise it is an empty array.
        /// </summary>
        public string[] Addresses
        {
            get { return _addresses; }
            set { _addresses = value; }
        }

        /// <summary>
        /// Gets or sets the bounce category.
        /// </summary>
        public BounceCategory BounceCategory
        {
            get { return _bounceCategory; }
            set { _bounceCategory = value; }
        }
  
        /// <summary>
        /// Gets the Bounce type.
        /// </summary>
        public BounceType BounceType
        {
            get { return _bounceType; }
            set { _bounceType = value; }
        }
  
        /// <summary>
        /// Gets the delivery status notification received from the destination server.
        /// May be null if it cannot be determined.
        /// </summary>
        public DeliveryStatusNotification Dsn
        {
            get { return _dsn; }
            set { _dsn = value; }
        }
        
        /// <summary>
        /// Gets the signature ID of the rule that has matched this bounce. If the
        /// bounce email was not identified, this property will be -1.
        /// </summary>
        public int SignatureId
        {
            // No setter, so a value of -1 can only change from inside this assembly.
            get { return _signatureId; }
        }

        /// <summary>
        /// Gets a value indicating whether bounce is identified or not. 
        /// </summary>
        public bool Identified
        {
            get { return _identified; }
            set { _identified = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the email was skipped or not. 
        /// </summary>
        public bool Skipped
        {
            get { return _skipped; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the bounce file should
        /// be deleted or not.
        /// </summary>
        public bool Delete
        {
            get { return _delete; }
            set { _delete = value; }
        }
  
        /// <summary>
        /// Gets or sets a value indicating whether the bounce email should
        /// be deleted from mail server. This property applies to IMAP but not POP.
        /// </summary>
        public bool InboxDelete
        {
            get { return _inboxDelete; }
            set { _inboxDelete = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the bounce file was deleted. 
        /// </summary>
        public bool FileDeleted
        {
            get { return _fileDeleted; }
        }

        /// <summary>
        /// Gets a value indicating whether the bounce email was deleted from 
        /// the mail server.    
        /// </summary>
        public bool InboxDeleted
        {
            get { return _inboxDeleted; }
        }

        /// <summary>
        /// Gets the bounce file path on the server. May be an empty string.
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
        }

        /// <summary>
        /// Gets the parsed bounce mail message.
        /// </summary>
        public MailMessage MailMessage
        {
            get { return _mailMessage; }
        }

        /// <summary>
        /// Gets the bounce error, if any. If no error was occurred, this property
        /// will be null.
        /// </summary>
        public Exception Error
        {
            get { return _error; }
        }

        /// <summary>
        /// Gets the bounce email sequence number on POP/IMAP server. May be -1
        /// if uid is loaded.
        /// </summary>
        public int SequenceNumber
        {
            get { return _sequenceNumber; } 
        }

        /// <summary>
        /// Gets the bounce email UID on POP/IMAP server. May be an empty string
        /// if sequence number is loaded.
        /// </summary>
        public string UniqueId
        {
            get { return _uniqueId; }
        }

        #endregion
    }
}
