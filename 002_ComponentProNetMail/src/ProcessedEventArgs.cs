using System.ComponentModel;

namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// Provides data with the Processed event.
    /// </summary>
    public class ProcessedEventArgs : AsyncEventArgs
    {
        /// <summary>
        /// Internal and writable, so the same args object can carry updated data after
        /// construction.
        /// </summary>
        internal MailMessage _mailMessage;
        internal string _fileName;
        internal BounceResult _result;

        /// <summary>
        /// The result is the same BounceResult the Progress event reports, so a handler may see
        /// changes to it.
        /// </summary>
        internal ProcessedEventArgs(AsyncOperation asyncOperation, string fileName, 
            MailMessage mailMessage, BounceResult result) : base(asyncOperation)
        {
            _fileName = fileName;
            _mailMessage = mailMessage;
            _result = result;
        }

        /// <summary>
        /// Gets an instance of ComponentPro.Net.Mail.MailMessage with the
        /// information of the message that was just downloaded.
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
        /// Gets an instance of ComponentPro.Net.Mail.BounceResult with the
        /// information of the bounce that was just processed.
        /// </summary>
        public BounceResult Result
        {
            get
            {
                return _result;
            }
        }
    }
}
