/*
 * Three handshake states numbered 0, 1 and 2.
 */
using System.Net.Sockets;

namespace ComponentPro.Net
{
	internal enum HandshakeState
	{
		State0,
		State1,
		State2
	}
}
