/*
 * Holds a CertificateVerify handshake body, which is a signature behind a 2-byte big-endian
 * length. It is built either from a signature to send or parsed from a received buffer. Length
 * counts the 4 bytes before the body plus the 2-byte prefix, matching the positions Serialize
 * writes to.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using ComponentPro.Net;
using ComponentPro.Security;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;
using ComponentPro.Security.Protocols;
using ComponentPro.Security.Protocols.Tls;
using ComponentPro.IO.Compression;


internal class CertificateVerifyMessage : HandshakeMessage
{
    #region fields

    /// The data
    private byte[] _signature;

    #endregion

    #region properties

    /// Gets the message length.
    public override int Length
    { get { return _signature.Length + 6; } }

    /// Gets the signature.
    public byte[] Signature
    { get { return _signature; } }

    #endregion

    #region methods

    /// Serializes the Message.
    public override void Serialize(byte[] buffer, int offset)
    {
        base.Serialize(buffer, offset);
        // The signature length is written big-endian in two bytes, so only the low 16 bits of the
        // length are kept.
        buffer[offset + 4] = (byte)(_signature.Length >> 8 & 255);
        buffer[offset + 5] = (byte)(_signature.Length & 255);
        _signature.CopyTo(buffer, offset + 6);
    }

    #endregion

    #region construction

    /// Initializes a new instance of the CertificateVerifyMessage class.
    public CertificateVerifyMessage(byte[] signature)
            : base(HandshakeType.CertificateVerify)
    {
        _signature = signature;
    }

    /// Initializes this instance.
    public CertificateVerifyMessage(byte[] data, int offset, int count)
            : base(HandshakeType.CertificateVerify)
    {
        int position = offset + 4;

        // Check if we have enough data:
        if (offset + count < position + 2)
        {
            throw new TlsException(AlertDescription.DecodeError,
                    string.Format("Invalid {0} message.", "CertificateVerify"));
        }

        // For example, 0x01 0x00 gives a 256-byte signature. Both checks compare against offset +
        // count, so a short buffer raises DecodeError before anything is copied.
        int length = data[position] * 0x100 + data[position + 1];
        position += 2;

        // Check if we have enough data:
        if (offset + count < position + length)
        {
            throw new TlsException(AlertDescription.DecodeError,
                    string.Format("Invalid {0} message.", "CertificateVerify"));
        }
        _signature = new byte[length];
        // Any bytes after the signature within count are ignored.
        Array.Copy(data, position, _signature, 0, length);
    }

    #endregion
}
