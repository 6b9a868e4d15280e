/*
 * Stateless event cache type, passed through unchanged to trace listeners.
 */
namespace ComponentPro.Diagnostics {
    public class TraceEventCache {
        public TraceEventCache() {
        }
    }
}
