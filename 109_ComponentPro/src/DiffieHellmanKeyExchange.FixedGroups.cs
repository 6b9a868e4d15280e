using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Security;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

/// <summary>
/// The fixed-group constructor and the Diffie-Hellman step of DiffieHellmanKeyExchange (RFC 4253 section 8, RFC 4419, RFC 3526 groups).
/// </summary>
internal partial class DiffieHellmanKeyExchange
{
  public DiffieHellmanKeyExchange(ServerTransport session, IAlgorithmProvider provider, HostKey hostKey, int group)
  : base()
  {
    isGroupExchange = false;
    this.session = session;
    algorithmProvider = provider;
    this.hostKey = hostKey;
    Org.BouncyCastle.Crypto.Parameters.DHParameters parameters;
    switch (group) {
    case 2: parameters = DHStandardGroups.rfc2409_1024; break;
    case 14: parameters = DHStandardGroups.rfc3526_2048; break;
    case 15: parameters = DHStandardGroups.rfc3526_3072; break;
    case 16: parameters = DHStandardGroups.rfc3526_4096; break;
    case 17: parameters = DHStandardGroups.rfc3526_6144; break;
    default: parameters = DHStandardGroups.rfc3526_8192; break;
    }
    groupParameters.P = parameters.P.ToByteArrayUnsigned();
    groupParameters.G = parameters.G.ToByteArrayUnsigned();
  }

  /// <summary>Takes the client's e, makes the server's f = g^y mod p and the shared secret K = e^y mod p.</summary>
  private void ComputeSharedSecret(KexValuePacket request, out byte[] clientValue, out byte[] serverValue)
  {
    BigInteger p = new BigInteger(1, groupParameters.P);
    BigInteger g = new BigInteger(1, groupParameters.G);
    BigInteger e = new BigInteger(1, request.Value);
    if (e.CompareTo(BigInteger.One) <= 0 || e.CompareTo(p.Subtract(BigInteger.One)) >= 0) {
      throw new SshServerKeyExchangeException(true, DisconnectReason.KeyExchangeFailed, "Invalid Diffie-Hellman value.");
    }
    BigInteger y = new BigInteger(512, new SecureRandom()).Add(BigInteger.Two);
    clientValue = e.ToByteArrayUnsigned();
    serverValue = g.ModPow(y, p).ToByteArrayUnsigned();
    sharedSecret = e.ModPow(y, p).ToByteArrayUnsigned();
  }
}
