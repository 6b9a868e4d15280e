/*
 * Byte-sized handshake message types using TLS handshake numbers; values 3 to 10 and several
 * others have no member.
 */
using System.Net.Sockets;

namespace ComponentPro.Net
{
	internal enum HandshakeType : byte
	{
		HelloRequest,
		ClientHello,
		ServerHello,
		Certificate = 11,
		ServerKeyExchange = 12,
		CertificateRequest,
		ServerHelloDone = 14,
		CertificateVerify = 15,
		ClientKeyExchange = 16,
		Finished = 20
	}
}
