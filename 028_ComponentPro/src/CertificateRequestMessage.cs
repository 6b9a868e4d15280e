/*
 * Builds and reads a TLS CertificateRequest body: a 1-byte count of certificate type codes, those
 * codes, then a 2-byte length covering a list of distinguished names, each behind its own 2-byte
 * length. The array constructor prepares an outgoing request naming the given authorities. The
 * buffer constructor decodes a received request and throws a DecodeError TlsException whenever a
 * prefix or body would run past offset + count. Length follows the same layout as Serialize, so
 * the caller can size the buffer first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using ComponentPro.Net;
using ComponentPro.Security;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;
using ComponentPro.Security.Protocols;
using ComponentPro.Security.Protocols.Tls;
using ComponentPro.IO.Compression;


internal class CertificateRequestMessage : HandshakeMessage
{
    #region fields

    /// The certificate type.
    private readonly byte[] _certificateTypes;

    /// The certificate authorities.
    private readonly DistinguishedName[] _authorities;

    #endregion

    #region properties

    /// Gets the certificate authorities.
    public DistinguishedName[] CertificateAuthorities
    { get { return _authorities; } }

    /// Gets the message length.
    public override int Length
    {
        get
        {
            // The 7 covers the 4 bytes before the body, the 1-byte type count and the 2-byte list
            // length. Each name then adds its bytes plus a 2-byte prefix, so types {1} and names
            // of 50 and 70 bytes give 8 + 52 + 72 = 132.
            int length = 7 + _certificateTypes.Length;
            for (int i = 0; i < _authorities.Length; ++i)
            {
                // ToArray is called here and again in Serialize. Both calls must return the same
                // length for Length to equal the written size.
                length += _authorities[i].ToArray().Length + 2;
            }
            return length;
        }
    }

    #endregion

    #region methods

    /// Serializes the Message.
    public override void Serialize(byte[] buffer, int offset)
    {
        base.Serialize(buffer, offset);
        offset += 4;
        // The type count is a single byte, so it can express at most 255 codes.
        buffer[offset] = (byte)_certificateTypes.Length;
        ++offset;
        _certificateTypes.CopyTo(buffer, offset);
        offset += _certificateTypes.Length;
        // Skips the two-byte list length, which is only known after the names are written and is
        // filled in at the end.
        offset += 2;
        int listStart = offset;

        for (int i = 0; i < _authorities.Length; ++i)
        {
            byte[] name = _authorities[i].ToArray();
            buffer[offset] = (byte)(name.Length >> 8 & 255);
            buffer[offset + 1] = (byte)(name.Length & 255);
            offset += 2;
            name.CopyTo(buffer, offset);
            offset += name.Length;
        }
        // After this subtraction, offset holds the list's byte count. For names of 50 and 70 bytes
        // it is 124, written as 0x00 0x7C into the two reserved bytes.
        offset -= listStart;
        buffer[listStart - 2] = (byte)(offset >> 8 & 255);
        buffer[listStart - 1] = (byte)(offset & 255);
    }

    #endregion

    #region construction

    /// Initializes a new instance of the CertificateRequestMessage class.
    public CertificateRequestMessage(DistinguishedName[] authorities)
            : base(HandshakeType.CertificateRequest)
    {
        _authorities = authorities;
        this._certificateTypes = new byte[] { 1 }; // RSA certificates
    }

    /// Initializes this instance.
    public CertificateRequestMessage(byte[] data, int offset, int count)
            : base(HandshakeType.CertificateRequest)
    {
        int position = offset + 4;

        // Check if we have enough data:
        if (offset + count < position + 1)
        {
            throw new TlsException(AlertDescription.DecodeError,
                    string.Format("Invalid {0} message.", "CertificateRequest"));
        }

        // One byte gives the number of type codes, from 0 to 255.
        int length = data[position]; ++position;
        // Check if we have enough data:
        if (offset + count < position + length)
        {
            throw new TlsException(AlertDescription.DecodeError,
                    string.Format("Invalid {0} message.", "CertificateRequest"));
        }
        _certificateTypes = new byte[length];
        Array.Copy(data, position, _certificateTypes, 0, length);
        position += length;

        // Check if we have enough data:
        if (offset + count < position + 2)
        {
            throw new TlsException(AlertDescription.DecodeError,
                    string.Format("Invalid {0} message.", "CertificateRequest"));
        }

        // Two bytes big-endian, so 0x01 0x04 means 260 bytes of names. A length of zero skips the
        // loop and yields an empty authorities array.
        length = data[position] * 0x100 + data[position + 1];
        position += 2;
        int end = position + length;
        ArrayList authorities = new ArrayList();
        while (position < end)
        {
            // Check if we have enough data:
            if (offset + count < position + 2)
            {
                throw new TlsException(AlertDescription.DecodeError,
                        string.Format("Invalid {0} message.", "CertificateRequest"));
            }
            length = data[position] * 0x100 + data[position + 1];

            // Check if we have enough data:
            if (offset + count < position + 2 + length)
            {
                throw new TlsException(AlertDescription.DecodeError,
                        string.Format("Invalid {0} message.", "CertificateRequest"));
            }
            byte[] nameData = new byte[length];
            Array.Copy(data, position + 2, nameData, 0, length);
            DistinguishedName name = new DistinguishedName(nameData);
            authorities.Add(name);
            position += 2 + length;
        }
        // Converting with the element type produces a typed DistinguishedName array for
        // CertificateAuthorities.
        _authorities = (DistinguishedName[])authorities.ToArray(typeof(DistinguishedName));
    }

    #endregion
}
