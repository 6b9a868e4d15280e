using System.ComponentModel;

namespace ComponentPro.Net {
	/// <summary>
	/// Provides data for the ComponentPro.Net.TraceRouteClient.HopStarting event.
	/// </summary>
	public class TraceRouteHopStartingEventArgs : AsyncEventArgs {
		/// <summary>
		/// Gets the number of current hops for trace route.
		/// </summary>
		public int Hop { get; }

		/// <summary>
		/// Passes asyncOp to the base AsyncEventArgs and records the hop about to be probed.
		/// </summary>
		internal TraceRouteHopStartingEventArgs ( int hop, AsyncOperation asyncOp )
				: base(asyncOp) {
			Hop = hop;
		}
	}
}
