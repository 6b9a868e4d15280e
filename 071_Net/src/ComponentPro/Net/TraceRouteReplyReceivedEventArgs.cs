/*
 * Hands over a hop's TraceRouteReply after all its probes finish. It is the same object that was
 * added to the returned collection, not a copy.
 */
using System.ComponentModel;

namespace ComponentPro.Net
{
    public class TraceRouteReplyReceivedEventArgs : AsyncEventArgs
    {
        private readonly TraceRouteReply reply;
        internal TraceRouteReplyReceivedEventArgs(
                TraceRouteReply reply, AsyncOperation asyncOp)
            : base(asyncOp)
        {
            this.reply = reply;
        }

        public TraceRouteReply Reply
        {
            get
            {
                return reply;
            }
        }
    }
}
