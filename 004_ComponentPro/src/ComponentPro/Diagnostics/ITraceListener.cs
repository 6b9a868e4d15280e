/*
 * Declares the single method TraceHelper casts each listener to when writing structured trace
 * events.
 */
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using ComponentPro.Diagnostics;

namespace ComponentPro.Diagnostics {
	public interface ITraceListener {
		void TraceData(TraceEventCache eventCache, string source,TraceEventType eventType, int id, params object[] data);
	}
}
