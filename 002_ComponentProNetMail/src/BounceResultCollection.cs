#if !VS2008
#endif
using System;
using ComponentPro.Collections.BounceInspector;

namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// Provides a collection to hold bounce results.
    /// </summary>
    public class BounceResultCollection : ReadonlyCollection<BounceResult>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="BounceResultCollection"/>.
        /// </summary>
        public BounceResultCollection()
        {
        }
        #endregion

        #region Member variables

        internal int _bounceCount;
        internal bool _hasErrors;
        internal int _cancelledIndex = -1;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the index of the last bounce result that was processed if the operation failed or was
        /// cancelled. This index is zero-based.
        /// </summary>
        public int CancelledIndex
        {
            get { return _cancelledIndex; }
        }

        /// <summary>
        /// Gets the number of bounces in this collection.
        /// </summary>
        public int BounceCount
        {
            get { return _bounceCount; }
        }

        /// <summary>
        /// Gets a Boolean value indicating if there are any errors in this collection.
        /// </summary>
        public bool HasErrors
        {
            get { return _hasErrors; }
        }
        #endregion
    }
}
