using System;

namespace ComponentPro.Net.Terminal
{
    /// <summary>
    /// Terminal contract used internally by the component.
    /// </summary>
    internal interface IInternalTerminal : ITerminal, IDisposable
    {
        /// <summary>
        /// Starts the terminal; it is one of the two members this contract adds to ITerminal and
        /// IDisposable.
        /// </summary>
        void Start();

        /// <summary>
        /// Gives the terminal a place to receive an exception instead of letting it escape to the
        /// caller.
        /// </summary>
        void HandleError(Exception exception);
    }
}
