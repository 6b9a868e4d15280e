/*
 * Gives handshake subclasses shared cipher-suite data: bit masks that each OR together single-bit
 * flags, and a table that links each flag to a number.
 */
using System.Net.Sockets;

using ComponentPro.Net;

abstract class CipherSuiteHandshakeMessage : HandshakeMessage
{
	protected const long DssCipherSuites = 0x7F800;
	protected const long RsaCipherSuites = 0xF807FF;
	protected const long EphemeralDhCipherSuites = 0x7C00000000FFF800L;
	protected const long AnonymousCipherSuites = 0x7C00000000000000L;
	protected const long Export40CipherSuites = 0x0C00000000080819L;
	protected const long Export1024CipherSuites = 0x30180;

	/// <summary>
	/// Entries alternate, a one-bit flag followed by the number it maps to, so flags sit at even
	/// indexes and their numbers at the next odd index. Every bit used in the masks above appears
	/// here as a flag.
	/// </summary>
	protected static readonly long[] CipherSuiteCodes =
	{
		0x400000, 51, 0x800000, 57, 0x200, 47, 0x400, 53, 0x4000, 50,
		0x8000, 56, 0x200000, 22, 0x40, 10, 0x2000, 19, 0x4, 5,
		0x2, 4, 0x40000, 102, 0x100000, 21, 0x20, 9, 0x1000, 18,
		0x80, 98, 0x100, 100, 0x10000, 99, 0x20000, 101, 0x80000, 20,
		0x1, 1, 0x8, 6, 0x10, 8, 0x800, 17, 0x4000000000000000L, 24,
		0x2000000000000000L, 27, 0x1000000000000000L, 26,
		0x0800000000000000L, 23, 0x0400000000000000L, 25
	};

	public CipherSuiteHandshakeMessage(c_KJ type)
		: base(type)
	{
	}
}
