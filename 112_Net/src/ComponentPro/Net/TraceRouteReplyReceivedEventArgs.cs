using System.ComponentModel;

namespace ComponentPro.Net {

	/// <summary>
	/// Provides data for the ComponentPro.Net.TraceRouteClient.ReplyReceived event.
	/// </summary>
	public class TraceRouteReplyReceivedEventArgs : AsyncEventArgs {

		/// <summary>
		/// The reply for one hop, including its host and its three reply times.
		/// </summary>
		public TraceRouteReply Reply { get; }

		/// <summary>
		/// Passes asyncOp to the base AsyncEventArgs, and Reply keeps the given instance.
		/// </summary>
		internal TraceRouteReplyReceivedEventArgs ( TraceRouteReply reply, AsyncOperation asyncOp ) : base(asyncOp) {
			Reply = reply;
		}
	}
}
