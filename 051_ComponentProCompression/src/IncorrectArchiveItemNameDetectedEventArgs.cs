using System.ComponentModel;

namespace ComponentPro.Compression
{
    /// <summary>
    /// IncorrectArchiveItemNameDetectedEventArgs class that encapsulates important information inside archive event.
    /// </summary>
    public class IncorrectArchiveItemNameDetectedEventArgs : AsyncEventArgs
    {
        private string _fullName;
        /// <summary>
        /// Starts as false, so the item is kept unless a handler sets Skip to true.
        /// </summary>
        private bool _skip;

        /// <summary>
        /// Constructs an IncorrectArchiveItemNameDetectedEventArgs object with specified archive item name.
        /// </summary>
        /// <param name="fullName">Fully qualified name of the archive item name.</param>
        /// <param name="asyncOperation">The time and place that the asynchronous operation executed.</param>
        internal IncorrectArchiveItemNameDetectedEventArgs(string fullName, AsyncOperation asyncOperation)
            : base(asyncOperation)
        {
            // Stored as given, with no null or format check, since this is the name being reported
            // as incorrect.
            _fullName = fullName;
        }

        /// <summary>
        /// Gets or sets the archive item name. A handler sets it to the name the item is to be stored under.
        /// </summary>        
        public string FullName
        {
            get
            {
                return _fullName;
            }
            set
            {
                _fullName = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to skip this archive item
        /// and behavior of both adding and extracting event.
        /// </summary>        
        public bool Skip
        {
            get
            {
                return _skip;
            }
            // The setter only records the handler's choice; it raises nothing and changes no other
            // state.
            set
            {
                _skip = value;
            }
        }
    }
}
