/*
 * Carries the hop number, counted from 1, which the trace client raises before sending that hop's
 * probes, together with its async operation.
 */
using System.ComponentModel;

namespace ComponentPro.Net
{
    public class TraceRouteHopStartingEventArgs : AsyncEventArgs
    {
        private readonly int hop;
        internal TraceRouteHopStartingEventArgs(
                int hop,
                AsyncOperation asyncOp)
            : base(asyncOp)
        {
            this.hop = hop;
        }

        public int Hop
        {
            get
            {
                return hop;
            }
        }
    }
}
