using System.ComponentModel;

namespace ComponentPro.Net {

	/// <summary>
	/// Provides data for the ComponentPro.Net.TraceRouteClient.ReplyPacketReceived event.
	/// </summary>
	public class TraceRouteReplyPacketReceivedEventArgs : AsyncEventArgs {

		/// <summary>
		/// Gets the time (in milliseconds) of the router response.
		/// </summary>
		public long ReplyTime { get; }

		/// <summary>
		/// Passes asyncOp to the base AsyncEventArgs and carries the response time, in
		/// milliseconds, of one reply packet.
		/// </summary>
		internal TraceRouteReplyPacketReceivedEventArgs ( long replyTime, AsyncOperation asyncOp )
				: base(asyncOp) {
			ReplyTime = replyTime;
		}
	}
}
