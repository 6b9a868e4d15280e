using System.Net;
using System.Collections;
using System.Runtime.Serialization;
using System;
using System.Collections.Generic;

namespace ComponentPro.Net {
	/// <summary>
	/// Contains the reply data gathered by the ComponentPro.Net.TraceRouteClient.
	/// </summary>
	public class TraceRouteReply {

		/// <summary>
		/// Gets the number of hops for current ReplyPacket.
		/// </summary>
		public int Hop { get; }

		/// <summary>
		/// Gets the IP of the intermediate router for current ReplyPacket.
		/// </summary>
		public IPAddress Host { get; private set; }

		/// <summary>
		/// Gets the host name of the intermediate router for current ReplyPacket.
		/// This property would be null if <see cref="TraceRouteClient.ResolveIPAddress"/> set to
		/// false.
		/// </summary>
		public string HostName { get; private set; }

		/// <summary>
		/// Gets the reply times (in milliseconds) of the router response. Default these values are -1.
		/// </summary>
		public int[] ReplyTimes { get; }

		/// <summary>
		/// Starts all three times at -1, which ToString shows as "*" until a reply fills the slot.
		/// </summary>
		internal TraceRouteReply ( int hop ) {
			Hop = hop;
			ReplyTimes = new[] { -1, -1, -1 };
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString () {
			// When a host name is set, the time-out branch cannot be reached inside it, because a
			// name is only set together with Host. Each time takes nine characters after a
			// three-character hop number.
			return ReplyTimes == null
				? "Not available"
				: HostName != null
					? string.Format ( "{0,3}{1}{2}{3}  {4}",
						Hop,
						ReplyTimeString ( ReplyTimes[0] ),
						ReplyTimeString ( ReplyTimes[1] ),
						ReplyTimeString ( ReplyTimes[2] ),
						Host == null
							? "Request timed out"
							: HostName == null
								? Host.ToString ()
								: string.Format ( "{0} [{1}]", Host, HostName ) )
					: string.Format ( "{0,3}{1}{2}{3}  {4}",
						Hop,
						ReplyTimeString ( ReplyTimes[0] ),
						ReplyTimeString ( ReplyTimes[1] ),
						ReplyTimeString ( ReplyTimes[2] ),
						Host == null ? "Request timed out" : Host.ToString () );
		}

		/// <summary>
		/// 0 means a reply under one millisecond and -1 means no reply. Any other value is
		/// right-aligned, for example 12 becomes "    12 ms".
		/// </summary>
		private static string ReplyTimeString ( int time ) {
			switch ( time ) {
				case 0:
					return "    <1 ms";
				case -1:
					return "     *   ";
				default:
					return string.Format ( "{0,6} ms", time );
			}
		}

		/// <summary>
		/// Returns true only for an echo reply, which marks the end of the route. A later reply
		/// replaces the stored host only when its code is zero or no host has been stored yet.
		/// </summary>
		internal bool SetIcmpMessage ( IcmpMessageType type, int code, IPAddress replyHost, bool resolveIPAddress ) {
			bool returnValue = type == IcmpMessageType.EchoReply;

			if ( code == 0 || Host == null ) {
				Host = replyHost;

				if ( resolveIPAddress ) {
					// Try to get host name.
					try {
						// Blocks while it resolves. Any lookup failure is swallowed and leaves
						// HostName unchanged.
						HostName = Dns.GetHostEntry ( replyHost ).HostName;
						// Check the host name and IP address whether same or not.
						if ( HostName == replyHost.ToString () )
							HostName = null;
					} catch { }
				}
			}

			return returnValue;
		}
	}

	/// <summary>
	/// Represents a collection of reply packets of the trace route.
	/// </summary>
	public class TraceRouteReplyCollection : ICollection<TraceRouteReply>, ICollection {

		private ArrayList arrayList = new ArrayList();

		#region Implementation

		/// <summary>
		/// The only way to add items. The public ICollection Add and Remove throw, so the
		/// collection is filled only from inside the assembly.
		/// </summary>
		internal void AddItem ( TraceRouteReply item ) => arrayList.Add(item);

		#endregion Implementation

		void ICollection<TraceRouteReply>.Add ( TraceRouteReply item ) {
			throw new NotSupportedException ( "TraceRouteReplyCollection does not support this method." );
		}

		public void CopyTo ( TraceRouteReply[] array, int index ) => arrayList.CopyTo(array, index);

		public System.Collections.IEnumerator GetEnumerator () => arrayList.GetEnumerator();

		IEnumerator<TraceRouteReply> IEnumerable<TraceRouteReply>.GetEnumerator () {
			// Wraps the untyped enumerator, and each item is cast to TraceRouteReply.
			return GetEnumerator ().CastEnumerator<TraceRouteReply> ();
		}

		public int IndexOf ( TraceRouteReply value ) => arrayList.IndexOf(value);

		void ICollection.CopyTo ( Array array, int index ) => arrayList.CopyTo(array, index);

		#region ICollection Members
		/// <summary>
		/// Public despite IsReadOnly being true, and it empties the list.
		/// </summary>
		public void Clear () => arrayList.Clear();

		bool ICollection<TraceRouteReply>.Remove ( TraceRouteReply item ) {
			throw new NotSupportedException ( "ReadonlyCollection does not support this method." );
		}

		public bool Contains ( TraceRouteReply item ) => arrayList.Contains(item);
		#endregion

		IEnumerator IEnumerable.GetEnumerator () => arrayList.GetEnumerator();

		/// <summary>
		/// Gets the number of elements actually contained in the ComponentPro.Net.TraceRouteReplyCollection.
		/// </summary>
		public int Count => arrayList.Count;

		/// <summary>
		/// Gets a value indicating whether the ComponentPro.Net.TraceRouteReplyCollection is
		/// read-only or not.
		/// </summary>
		public bool IsReadOnly => true;


		/// <summary>
		/// Gets a value indicating whether access to the ComponentPro.Net.TraceRouteReplyCollection is
		/// synchronized (thread safe) or not.
		/// </summary>
		public bool IsSynchronized => false;

		/// <summary>
		/// Throws ArgumentOutOfRangeException for an index outside 0 to Count-1.
		/// </summary>
		public TraceRouteReply this[int index] => (TraceRouteReply) arrayList[index];

		public object SyncRoot => arrayList.SyncRoot;

		/// <summary>
		/// Gets a value indicating whether the ComponentPro.Net.TraceRouteReplyCollection has a fixed
		/// size or not.
		/// </summary>
		public bool IsFixedSize => false;

		/// <summary>
		/// Writes the backing list under the key "list".
		/// </summary>
		public void GetObjectData ( SerializationInfo info, StreamingContext context ) {
			if ( info == null )
				throw new ArgumentNullException ( "info" );

			info.AddValue ( "list", arrayList );
		}
	}
}
