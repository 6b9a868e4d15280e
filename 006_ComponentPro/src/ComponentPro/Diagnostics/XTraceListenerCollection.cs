/*
 * A list of trace listeners that adds nothing to List<TraceListener>.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace ComponentPro.Diagnostics
{
	public class XTraceListenerCollection : List<TraceListener>
	{
	}
}
