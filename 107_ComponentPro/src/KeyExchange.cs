/*
 * Base for key exchange algorithms: ProcessPacket consumes incoming packets, and the two
 * properties expose the results. Both version strings and both KEXINIT payloads are stored here
 * for subclasses to hash.
 */
using ComponentPro.Net;


using ComponentPro;

using System.Security.Cryptography;

internal abstract class KeyExchange
{
    protected byte[] clientVersion;

    protected byte[] serverVersion;

    protected byte[] clientKexInit;

    protected byte[] serverKexInit;

    public abstract bool ProcessPacket(c_cr packetType, c_dq reader);

    public abstract byte[] SharedSecret { get; }

    public abstract byte[] ExchangeHash { get; }
}
