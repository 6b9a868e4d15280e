using System;
using System.ComponentModel;

namespace ComponentPro.HtmlToPdf
{
    /// <summary>
    /// Provides data for the <see cref="ExtendedAsyncCompletedEventHandler{TResult}"/> event.
    /// </summary>
    /// <remarks>An instance of this class is passed to the <see cref="ExtendedAsyncCompletedEventHandler{TResult}"/> 
    /// event that is raised when an asynchronous method completes. The instance exposes properties that return the result
    /// of the asynchronous method and additional state information.
    /// <para>Handle the <see cref="ExtendedAsyncCompletedEventHandler{TResult}"/> to handle the results of the asynchronous 
    /// call and state information, if  it was supplied when the method was called.</para>
    /// <para>For more information about how to use asynchronous methods, see the <see cref="ExtendedAsyncCompletedEventHandler{TResult}"/> class overview.</para>
    /// </remarks>
    public class ExtendedAsyncCompletedEventArgs<TResult> : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Read-only, so every handler of one completion sees the same result.
        /// </summary>
        private readonly TResult result;

        /// <summary>
        /// Internal so that only the library raises completion events; the base class keeps the
        /// error, cancel flag and user state.
        /// </summary>
        internal ExtendedAsyncCompletedEventArgs(TResult result, Exception error, bool cancelled,
            object userState) : base(error, cancelled, userState)
        {
            this.result = result;
        }

        /// <summary>
        /// Gets a value that represents the result of an asynchronous operation.
        /// </summary>
        public TResult Result
        {
            // Returns the stored value even after a failure or cancel; check Error and Cancelled
            // before using it.
            get { return this.result; }
        }
    }
}
