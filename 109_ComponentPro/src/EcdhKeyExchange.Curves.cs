using System;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

/// <summary>
/// The elliptic-curve step of EcdhKeyExchange: ECDH on the named NIST curve (RFC 5656) or X25519 (RFC 8731).
/// </summary>
partial class EcdhKeyExchange
{
    private void ComputeSharedSecret(KexBlobPacket request, out byte[] clientValue, out byte[] serverValue)
    {
        clientValue = request.GetValue();
        if (curveName == "curve25519")
        {
            if (clientValue.Length != 32)
                throw new SshServerKeyExchangeException(true, DisconnectReason.KeyExchangeFailed, "Invalid curve25519 public value.");
            X25519PrivateKeyParameters key = new X25519PrivateKeyParameters(new SecureRandom());
            serverValue = key.GeneratePublicKey().GetEncoded();
            X25519Agreement agreement = new X25519Agreement();
            agreement.Init(key);
            byte[] secret = new byte[agreement.AgreementSize];
            agreement.CalculateAgreement(new X25519PublicKeyParameters(clientValue, 0), secret, 0);
            sharedSecret = secret;
            return;
        }
        X9ECParameters curve = ECNamedCurveTable.GetByOid(new DerObjectIdentifier(curveName));
        ECDomainParameters domain = new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H);
        BigInteger d = new BigInteger(keySize, new SecureRandom()).Mod(curve.N.Subtract(BigInteger.One)).Add(BigInteger.One);
        serverValue = curve.G.Multiply(d).Normalize().GetEncoded(false);
        ECDHBasicAgreement ecdh = new ECDHBasicAgreement();
        ecdh.Init(new ECPrivateKeyParameters(d, domain));
        sharedSecret = ecdh.CalculateAgreement(new ECPublicKeyParameters(curve.Curve.DecodePoint(clientValue), domain)).ToByteArrayUnsigned();
    }
}
