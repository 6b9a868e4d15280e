using System.ComponentModel;

namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// Provides data with the Processing event.
    /// </summary>
    public class ProcessingEventArgs : AsyncEventArgs
    {
        /// <summary>
        /// Internal fields let the inspector read _skip back after handlers run.
        /// </summary>
        internal MailMessage _mailMessage;
        internal string _fileName;
        /// <summary>
        /// Defaults to false, so a message is processed unless a handler sets Skip.
        /// </summary>
        internal bool _skip;

        internal ProcessingEventArgs(AsyncOperation asyncOperation, string fileName, MailMessage mailMessage) :
            base(asyncOperation)
        {
            _fileName = fileName;
            _mailMessage = mailMessage;
        }

        /// <summary>
        /// Gets an instance of ComponentPro.Net.Mail.MailMessage with the
        /// information of the message that was downloaded and parsed.
        /// </summary>
        public MailMessage MailMessage
        {
            get
            {
                return _mailMessage;
            }
        }

        /// <summary>
        /// Gets the name of the downloaded message file. 
        /// </summary>
        public string Filename
        {
            get
            {
                return _fileName;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if the downloaded bounce message
        /// should be skipped and not be processed.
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
    }
}
