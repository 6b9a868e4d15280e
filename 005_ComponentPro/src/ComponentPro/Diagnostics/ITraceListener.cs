namespace ComponentPro.Diagnostics
{
    /// <summary>
    /// Represents an interface for trace listeners.
    /// An object which implements this interface will receive notifications
    /// when trace output is received.
    /// </summary>
    public interface ITraceListener
    {
        /// <summary>
        /// Receives trace data.
        /// </summary>
        void TraceData(TraceEventCache eventCache, string source,
            TraceEventType eventType, int id, params object[] data);
    }
}
