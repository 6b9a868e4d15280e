/*
 * Carries the round-trip time of one probe in milliseconds, or -1 when it timed out. The trace
 * client raises it once for each probe sent.
 */
using System.ComponentModel;

namespace ComponentPro.Net
{
    public class TraceRouteReplyPacketReceivedEventArgs : AsyncEventArgs
    {
        private readonly long replyTime;
        internal TraceRouteReplyPacketReceivedEventArgs(
                long replyTime, AsyncOperation asyncOp)
            : base(asyncOp)
        {
            this.replyTime = replyTime;
        }

        public long ReplyTime
        {
            get
            {
                return replyTime;
            }
        }
    }
}
