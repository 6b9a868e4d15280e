using System;
using System.ComponentModel;
using System.IO;

namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// Provides data with the DownloadingMessage event.
    /// </summary>
    public class DownloadingMessageEventArgs : AsyncEventArgs
    {
        internal DownloadingMessageEventArgs(AsyncOperation asyncOperation, string
            destinationDirectory, string fileName, ImapMessage imapMessage, Pop3Message pop3Message) : base(asyncOperation)
        {
            _destinationDirectory = destinationDirectory;
            _fileName = fileName;
            _imapMessage = imapMessage;
            _pop3Message = pop3Message;
        }

        /// <summary>
        /// Gets or sets the name of the downloaded message file.
        /// </summary>
        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                // Null in _fileName means a file name does not apply to this download. When a name
                // exists it may be changed but not cleared.
                if (_fileName != null && value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // When no name applies, any non-null value is refused, so null stays the marker
                // that the property is unused.
                if (_fileName == null && value != null)
                {
                    throw new ArgumentException("This property is not" +
                        " available in this case.");
                }

                _fileName = value;
            }
        }

        /// <summary>
        /// Gets or sets if the dowloaded file should overwrite existing file.
        /// </summary>
        public bool Overwrite
        {
            get
            {
                return _overwrite;
            }
            set
            {
                _overwrite = value;
            }
        }

        /// <summary>
        /// Gets a value indicating if the file exists.
        /// </summary>
        public bool FileExists
        {
            get
            {
                // Checked on every read against the current _fileName, so it follows any change a
                // handler makes to FileName. A null name gives false.
                return File.Exists(_fileName);
            }
        }

        /// <summary>
        /// Gets or set the directory that is currently selected by the mail
        /// client component.
        /// </summary>
        public string DestinationDirectory
        {
            get
            {
                return _destinationDirectory;
            }
            set
            {
                // Same rule as FileName: an existing directory cannot be cleared, and one cannot
                // be set where none applies.
                if (_destinationDirectory != null && value == null)
                {
                    throw new ArgumentNullException("value");
                }

                if (_destinationDirectory == null && value != null)
                {
                    throw new ArgumentException("This property is not" +
                        " available in this case.");
                }

                _destinationDirectory = value;
            }
        }

        /// <summary>
        /// Gets an object with the information of the IMAP message being downloaded,
        /// ot null if this is not an IMAP operation.
        /// </summary>
        public ImapMessage ImapMessage
        {
            get
            {
                return _imapMessage;
            }
        }

        /// <summary>
        /// Gets an object with the information of the POP3 message being downloaded,
        /// or null if this is not a POP3 operation.
        /// </summary>
        public Pop3Message Pop3Message
        {
            get
            {
                return _pop3Message;
            }
        }

        /// <summary>
        /// Gets or set a value indicating if the email should be skipped and not
        /// downloaded.
        /// </summary>
        public bool Skip
        {
            get
            {
                return _skip;
            }
            set
            {
                _skip = value;
            }
        }

        /// <summary>
        /// Set by the handler to skip downloading the message; read back after the
        /// DownloadingMessage event returns.
        /// </summary>
        private bool _skip;
        private string _fileName;
        private string _destinationDirectory;
        /// <summary>
        /// Normally only one of the IMAP and POP3 messages is non-null, showing which protocol is
        /// in use.
        /// </summary>
        private readonly ImapMessage _imapMessage;
        private readonly Pop3Message _pop3Message;
        private bool _overwrite;
    }
}
