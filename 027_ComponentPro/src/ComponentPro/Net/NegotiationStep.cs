/*
 * Four negotiation steps numbered 0 through 3.
 */
using System.Net.Sockets;

namespace ComponentPro.Net
{
	internal enum NegotiationStep
	{
		Step0,
		Step1,
		Step2,
		Step3
	}
}
