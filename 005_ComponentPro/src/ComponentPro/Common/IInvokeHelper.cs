namespace ComponentPro.Common
{
    /// <summary>Defines the interface for invocation helper.</summary>
    /// <remarks>
    /// <para>
    /// <b>IInvokeHelper</b> defines properties and methods that
    /// used to invoke methods according to the real invoker properties.
    /// </para>
    /// </remarks>
    /// <threadsafety instance="true"/>
    internal interface IInvokeHelper
    {
        /// <summary>
        /// Reports whether calls through this helper come from the current thread.
        /// </summary>
        bool InvokeFromCurrentThreads { get; }
    }
}
