using System;
using System.ComponentModel;
using System.Security.Permissions;

namespace ComponentPro.HtmlToPdf
{
    /// <summary>
    /// Async operation event arguments.
    /// </summary>
    /// <remarks>
    /// Event data passed to an event handler when important events occur in async methods.
    /// </remarks>
    /// <seealso cref="System.ComponentModel.AsyncOperation">AsyncOperation in .NET 2.0 Framework</seealso>
    public class AsyncEventArgs : EventArgs
    {
        /// <summary>
        /// Null when the event is raised outside an async call; both public properties below depend
        /// on that.
        /// </summary>
        private AsyncOperation asyncOp;

        internal AsyncEventArgs(AsyncOperation asyncOp)
        {
            this.asyncOp = asyncOp;
        }

        internal AsyncOperation AsyncOp
        {
            get { return this.asyncOp; }
        }

        /// <summary>
        /// Gets whether the async operation has been started (in a background thread) and not finished.
        /// </summary>
        public bool AsyncCall
        {
            // True only while event data is tied to an AsyncOperation, which the internal
            // constructor supplies.
            get { return this.asyncOp != null; }
        }

        /// <summary>
        /// Gets a user-defined object that is associated with the asynchronous operation.
        /// </summary>
        public object UserState
        {
            // Falls back to null rather than throwing when there is no operation, so handlers can
            // read it in synchronous calls too.
            get { return this.asyncOp != null ? this.asyncOp.UserSuppliedState : null; }
        }
    }
}
