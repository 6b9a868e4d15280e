using System;
using System.ComponentModel;

namespace ComponentPro.Compression
{
    /// <summary>
    /// RealTimeZipErrorEventArgs class that encapsulates information regarding exceptions inside RealTimeZip events.
    /// </summary>
    public class RealTimeZipErrorEventArgs : AsyncEventArgs
    {        
        private readonly string _archiveItemName;
        private readonly Exception _exception;
        /// <summary>
        /// Starts as false, so the operation goes on after the error unless a handler sets Cancel
        /// to true.
        /// </summary>
        private bool _cancel;

        /// <summary>
        /// Constructs a RealTimeZipErrorEventArgs object with specified
        /// archive item name and exception.
        /// </summary>
        /// <param name="asyncOperation">The time and place that the asynchronous operation executed.</param>
        /// <param name="archiveItemName">Name of the archive item the error occurred for.</param>
        /// <param name="exception">The exception being reported.</param>
        internal RealTimeZipErrorEventArgs(AsyncOperation asyncOperation, string archiveItemName, Exception exception)
            : base(asyncOperation)
        {            
            // Both values are stored as given and neither is checked for null, so handlers should
            // test them before use.
            _archiveItemName = archiveItemName;
            _exception = exception;
        }

        /// <summary>
        /// Gets name of the archive item the RealTimeZipError event is currently occurring for. This property is read-only.
        /// </summary>        
        public string ArchiveItemName
        {
            get
            {
                return _archiveItemName;
            }
        }

        /// <summary>
        /// Gets exception the event is reporting. This property is read-only.
        /// </summary>
        public Exception Exception
        {
            // Returns the same instance passed in, so handlers see its original type.
            get { return _exception; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the RealTimeZip operation should be canceled.
        /// </summary>        
        public bool Cancel
        {
            get
            {
                return _cancel;
            }
            // Only the flag is stored; setting it does not stop anything by itself.
            set
            {
                _cancel = value;
            }
        }
    }
}
