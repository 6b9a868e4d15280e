/*
 * Carries a TLS ServerKeyExchange body as length-prefixed vectors: a modulus or DH prime, an
 * exponent or DH generator, a third value, and an optional signature. With DH parameters the third
 * value is the DH public value, optionally followed by a separate signature; with RSA parameters
 * the third value is itself the MD5SHA1 signature. The constructors that take a certificate sign a
 * hash of both randoms plus the parameters, built by HashParameters. VerifySignature rebuilds the
 * same hash from a parsed message, using MD5SHA1 for RSA keys and SHA-1 with DER decoding for
 * other keys.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using ComponentPro.Net;
using ComponentPro.Security;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;
using ComponentPro.Security.Protocols;
using ComponentPro.Security.Protocols.Tls;
using ComponentPro.IO.Compression;


internal class ServerKeyExchangeMessage : HandshakeMessage
{
    #region fields

    /// The modulus or the DH prime.
    private byte[] _modulus;

    /// The exponent or the DH generator.
    private byte[] _exponent;

    /// The DH public value or the MD5SHA1 signature of the RSA parameters.
    private readonly byte[] _publicValue;

    /// The signature of the DH parameters.
    private readonly byte[] _signature;

    #endregion

    #region properties

    /// Gets the message length.
    public override int Length
    {
        get
        {
            // The 10 is the 4 bytes before the body plus three 2-byte prefixes; a signature adds
            // its own prefix, giving 12. For example, a 128-byte modulus, a 1-byte exponent and a
            // 128-byte third value give 10 + 128 + 1 + 128 = 267.
            if (_signature == null)
                return 10 + _modulus.Length + _exponent.Length + _publicValue.Length;
            else
                return 12 + _modulus.Length + _exponent.Length + _publicValue.Length + _signature.Length;
        }
    }

    #endregion

    #region methods

    /// Serializes the message.
    public override void Serialize(byte[] buffer, int offset)
    {
        base.Serialize(buffer, offset);
        // After the first four bytes, the fields are written as consecutive vectors with
        // big-endian 2-byte lengths, in the order modulus, exponent, public value, signature.
        offset += 4;
        buffer[offset] = (byte)(_modulus.Length >> 8 & 255);
        buffer[offset + 1] = (byte)(_modulus.Length & 255);
        _modulus.CopyTo(buffer, offset + 2);
        offset += _modulus.Length + 2;
        buffer[offset] = (byte)(_exponent.Length >> 8 & 255);
        buffer[offset + 1] = (byte)(_exponent.Length & 255);
        _exponent.CopyTo(buffer, offset + 2);
        offset += _exponent.Length + 2;
        buffer[offset] = (byte)(_publicValue.Length >> 8 & 255);
        buffer[offset + 1] = (byte)(_publicValue.Length & 255);
        _publicValue.CopyTo(buffer, offset + 2);
        offset += _publicValue.Length + 2;
        // Without a signature nothing follows the public value. The buffer constructor recognises
        // this case by having fewer than two bytes left.
        if (_signature != null)
        {
            buffer[offset] = (byte)(_signature.Length >> 8 & 255);
            buffer[offset + 1] = (byte)(_signature.Length & 255);
            _signature.CopyTo(buffer, offset + 2);
            offset += _signature.Length + 2;
        }
    }

    void HashParameters(HashContext hash, byte[] clientRandom, byte[] serverRandom)
    {
        // This overload includes the public value whenever one is set.
        HashParameters(hash, clientRandom, serverRandom, true);
    }

    void HashParameters(HashContext hash, byte[] clientRandom, byte[] serverRandom, bool includePublicValue)
    {
        // The hashed bytes are the client random, the server random, then the modulus and
        // exponent, each with a 2-byte length prefix in the same form as on the wire.
        MemoryStream constParamsHashBase = new MemoryStream();
        constParamsHashBase.Write(clientRandom, 0, clientRandom.Length);
        constParamsHashBase.Write(serverRandom, 0, serverRandom.Length);
        constParamsHashBase.WriteByte((byte)(_modulus.Length >> 8));
        constParamsHashBase.WriteByte((byte)(_modulus.Length & 0x00FF));
        constParamsHashBase.Write(_modulus, 0, _modulus.Length);
        constParamsHashBase.WriteByte((byte)(_exponent.Length >> 8));
        constParamsHashBase.WriteByte((byte)(_exponent.Length & 0x00FF));
        constParamsHashBase.Write(_exponent, 0, _exponent.Length);
        // A null or excluded public value is left out of the hash entirely, prefix included.
        if (_publicValue != null && includePublicValue)
        {
            constParamsHashBase.WriteByte((byte)(_publicValue.Length >> 8));
            constParamsHashBase.WriteByte((byte)(_publicValue.Length & 0x00FF));
            constParamsHashBase.Write(_publicValue, 0, _publicValue.Length);
        }
        // GetBuffer returns the stream's backing array, which can be longer than the data written,
        // so the count is limited to the stream's Length.
        hash.Update(constParamsHashBase.GetBuffer(), 0, (int)constParamsHashBase.Length);
        constParamsHashBase.Close();
    }

    /// Verifies the ServerKeyExchange.
    public bool VerifySignature(Certificate certificate, byte[] clientRandom, byte[] serverRandom)
    {
        if (certificate.KeyAlgorithm == PublicKeyAlgorithm.Rsa)
        {
            byte[] signature;
            // In the RSA-parameters form the signature sits in the public-value slot and
            // _signature is null. In the DH form signed with an RSA key, the signature is stored
            // separately.
            if (_signature != null)
                signature = _signature;
            else
                signature = _publicValue;

            HashContext hash = new Md5Sha1HashContext();
            // Passing _signature != null reproduces exactly what the signer hashed. The
            // RSA-parameters constructor hashes before _publicValue is set, so the public value is
            // absent there. The DH constructor hashes with the public value present.
            HashParameters(hash, clientRandom, serverRandom, _signature != null);
            return certificate.VerifyHash(hash.Final(), HashAlgorithmType.MD5SHA1, signature);
        }
        else
        {
            // For a non-RSA key a separate signature is required; a message without one is
            // rejected as malformed.
            if (_signature == null)
                throw new TlsException(AlertDescription.DecodeError,
                    string.Format("Invalid {0} message.", "ServerKeyExchange"));
            byte[] signature;
            try
            {
                // The stored signature is decoded from DER before verification. A decoding failure
                // becomes a fatal DecodeError that keeps the original exception as its inner
                // exception.
                signature = DsaSignatureFormatter.DecodeSignature(_signature, SignatureEncoding.Der);
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new TlsException(AlertLevel.Fatal, AlertDescription.DecodeError,
                    string.Format("Invalid {0} message.", "ServerKeyExchange"), ex);
            }
            // SHA-1 runs over the full parameters including the public value, the same bytes the
            // DH signing constructor hashes for non-RSA keys.
            HashContext hash = new HashAlgorithmInfo(HashAlgorithmId.Sha1).CreateContext();
            HashParameters(hash, clientRandom, serverRandom);
            return certificate.VerifyHash(hash.Final(), HashAlgorithmType.SHA1, signature);
        }
    }

    /// Gets the key.
    public DHParameters GetDHParameters()
    {
        // The returned fields reference the stored arrays directly; no copies are made.
        DHParameters result = new DHParameters();
        result.P = _modulus;
        result.G = _exponent;
        result.Y = _publicValue;
        return result;
    }

    /// Gets the key RSAParameters structure for Microsoft CAPI Crypto Provider.
    public RSAParameters GetRsaParameters()
    {
        // Only the modulus and exponent are set, which is the public part of an RSA key.
        RSAParameters result = new RSAParameters();
        result.Modulus = _modulus;
        result.Exponent = _exponent;
        return result;
    }
    #endregion

    #region construction

    /// Initializes a new instance of the ServerKeyExchangeMessage class.
    public ServerKeyExchangeMessage(DHParameters parameters)
            : base(HandshakeType.ServerKeyExchange)
    {
        // No signature is made here, so _signature stays null, and Length and Serialize leave out
        // its prefix.
        _modulus = parameters.P;
        _exponent = parameters.G;
        _publicValue = parameters.Y;
    }

    /// Initializes a new instance of the ServerKeyExchangeMessage class.
    public ServerKeyExchangeMessage(Certificate certificate, DHParameters parameters, byte[] clientRandom, byte[] serverRandom)
            : this(parameters)
    {
        HashContext hash;
        // RSA keys sign an MD5SHA1 hash and the signature is stored as returned. Other keys sign a
        // SHA-1 hash, and the result is DER-encoded before storage; VerifySignature undoes this
        // encoding.
        if (certificate.KeyAlgorithm == PublicKeyAlgorithm.Rsa)
        {
            hash = new Md5Sha1HashContext();
            HashParameters(hash, clientRandom, serverRandom);
            _signature = certificate.SignHash(hash.Final(), HashAlgorithmType.MD5SHA1, true);
            return;
        }
        else
        {
            hash = new HashAlgorithmInfo(HashAlgorithmId.Sha1).CreateContext();
            HashParameters(hash, clientRandom, serverRandom);
            byte[] signature = certificate.SignHash(hash.Final(), HashAlgorithmType.SHA1, true);
            _signature = DsaSignatureFormatter.EncodeSignature(signature, SignatureEncoding.Der);
        }
    }

    /// Initializes a new instance of the ServerKeyExchangeMessage class.
    public ServerKeyExchangeMessage(Certificate certificate, RSAParameters parameters, byte[] clientRandom, byte[] serverRandom)
            : base(HandshakeType.ServerKeyExchange)
    {
        _modulus = parameters.Modulus;
        _exponent = parameters.Exponent;
        HashContext hash = new Md5Sha1HashContext();
        // _publicValue is still null at this point, so HashParameters leaves it out.
        // VerifySignature rebuilds the same hash by passing includePublicValue as false when
        // _signature is null.
        HashParameters(hash, clientRandom, serverRandom);
        // The signature is stored in the public-value slot, so this form serializes as three
        // vectors with no fourth.
        _publicValue = certificate.SignHash(hash.Final(), HashAlgorithmType.MD5SHA1, true);
    }

    /// Initializes a new instance of the ServerKeyExchangeMessage class.
    public ServerKeyExchangeMessage(byte[] data, int offset, int count)
            : base(HandshakeType.ServerKeyExchange)
    {
        int position = offset + 4;

        // Check if we have enough data:
        if (offset + count >= position + 2)
        {
            // Each vector is a 2-byte big-endian length followed by that many bytes. Every check
            // compares against offset + count, and any failed check falls through to the
            // DecodeError at the end.
            int length = data[position] * 0x100 + data[position + 1];
            if (offset + count >= position + 2 + length)
            {
                _modulus = new byte[length];
                Array.Copy(data, position + 2, _modulus, 0, length);
                position += 2 + length;

                // Check if we have enough data:
                if (offset + count >= position + 2)
                {
                    length = data[position] * 0x100 + data[position + 1];
                    if (offset + count >= position + 2 + length)
                    {
                        _exponent = new byte[length];
                        Array.Copy(data, position + 2, _exponent, 0, length);
                        position += 2 + length;
                        // Check if we have enough data:
                        if (offset + count >= position + 2)
                        {
                            length = data[position] * 0x100 + data[position + 1];
                            if (offset + count >= position + 2 + length)
                            {
                                _publicValue = new byte[length];
                                Array.Copy(data, position + 2, _publicValue, 0, length);
                                position += 2 + length;
                                // If fewer than two bytes remain after the public value, there is
                                // no signature, as in the RSA-parameters form, and _signature
                                // stays null.
                                if (offset + count < position + 2)
                                    return;
                                length = data[position] * 0x100 + data[position + 1];
                                // A signature prefix whose body would run past count also ends in
                                // DecodeError.
                                if (offset + count >= position + 2 + length)
                                {
                                    _signature = new byte[length];
                                    Array.Copy(data, position + 2, _signature, 0, length);
                                    position += 2 + length;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }
        // This is reached only when a prefix or vector would run past the input.
        throw new TlsException(AlertDescription.DecodeError,
                string.Format("Invalid {0} message.", "ServerKeyExchange"));
    }

    #endregion
}
