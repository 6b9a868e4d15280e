using System;
using System.ComponentModel;

namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// Provides data with the Progress event.
    /// </summary>
    public class ProgressEventArgs : AsyncEventArgs
    {
        private readonly BounceResult _result;
        private readonly int _current;
        private readonly int _total;

        /// <summary>
        /// Current or total may be -1 when not applicable; Percentage allows for a total that is
        /// not positive.
        /// </summary>
        internal ProgressEventArgs(AsyncOperation asyncOperation, int current, int total, 
            BounceResult result) : base(asyncOperation)
        {
            _current = current;
            _total = total;
            _result = result;
        }

        /// <summary>
        /// Gets number of messages that have been already downloaded and processed,
        /// or -1 if this is not applicable at this moment.
        /// </summary>
        public int Current
        {
            get
            {
                return _current;
            }
        }

        /// <summary>
        /// Gets total number of messages that will be downloaded and processed,
        /// or -1 if this is not applicable at this moment.
        /// </summary>
        public int Total
        {
            get
            {
                return _total;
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

        /// <summary>
        /// Gets percentage (0% - 100%) of downloaded and processed messages to
        /// the total messages to download and process, or 0 if this is not applicable
        /// at this moment.
        /// </summary>
        public float Percentage
        {
            get
            {
                // Guards against dividing by zero and against a total of -1, giving 0 instead of a
                // negative or infinite percentage.
                if (_total <= 0)
                {
                    return 0;
                }
                // Casting to float first keeps the fraction; for example 3 of 8 gives 37.5, where
                // integer arithmetic would give 37. A Current of -1 with a positive total gives a
                // negative result.
                return ((float)_current) * 100 / _total;
            }
        }
    }
}
