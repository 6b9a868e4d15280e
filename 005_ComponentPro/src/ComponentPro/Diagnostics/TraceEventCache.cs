using System.Diagnostics;

namespace ComponentPro.Diagnostics
{
    /// <summary>
    /// Provides trace event data information specific to the trace invocation.
    /// </summary>
    public class TraceEventCache
    {
    }
}
