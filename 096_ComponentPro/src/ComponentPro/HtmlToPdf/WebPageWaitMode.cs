/*
 * Flag enum of page wait modes: Immediately is zero, and the others are combinable bits.
 */
using System;

namespace ComponentPro.HtmlToPdf {
	[Flags]
	public enum WebPageWaitMode
	{
		Immediately = 0,
		Delay = 1,
		DocumentReady = 2,
		Manual = 4
	}
}
