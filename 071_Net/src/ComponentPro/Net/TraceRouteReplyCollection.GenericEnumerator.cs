using System.Collections.Generic;

namespace ComponentPro.Net
{
    public partial class TraceRouteReplyCollection
    {
        /// <summary>
        /// The typed enumerator of ICollection&lt;TraceRouteReply&gt;; it casts each item of the untyped list.
        /// </summary>
        IEnumerator<TraceRouteReply> IEnumerable<TraceRouteReply>.GetEnumerator()
        {
            return EnumeratorHelper.Cast<TraceRouteReply>(list.GetEnumerator());
        }
    }
}
