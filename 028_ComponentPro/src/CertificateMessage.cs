/*
 * Builds and reads a TLS Certificate handshake body: a 3-byte total chain length, then each
 * certificate's raw bytes behind its own 3-byte big-endian length. One constructor parses a
 * received buffer into a CertificateChain. The other takes a chain to send and works out
 * _chainLength in advance, so Length can size the output buffer before Serialize writes into it.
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


internal class CertificateMessage : HandshakeMessage
{
    #region fields

    /// The Certificate chain 
    private CertificateChain _certificates;

    /// The length of the certificate chain;
    private int _chainLength;

    #endregion

    /// Gets the message length.
    public override int Length
    { get { return _chainLength + 7; } }

    /// Serializes the message.
    public override void Serialize(byte[] buffer, int offset)
    {
        base.Serialize(buffer, offset);
        // The body starts four bytes past offset because base.Serialize fills those first four
        // bytes. Together with the 3-byte chain length, this is why Length adds 7.
        offset += 4;
        // Writes a big-endian 24-bit length, so 1806 becomes 0x00 0x07 0x0E.
        buffer[offset] = (byte)(_chainLength >> 16 & 255);
        buffer[offset + 1] = (byte)(_chainLength >> 8 & 255);
        buffer[offset + 2] = (byte)(_chainLength & 255);
        offset += 3;
        for (int index = 0; index < _certificates.Count; ++index)
        {
            // GetRawData is called again here. Each entry's prefix and bytes must therefore match
            // what the constructor summed into _chainLength, or the written size will differ from
            // Length.
            byte[] rawData = _certificates[index].GetRawData();
            buffer[offset] = (byte)(rawData.Length >> 16 & 255);
            buffer[offset + 1] = (byte)(rawData.Length >> 8 & 255);
            buffer[offset + 2] = (byte)(rawData.Length & 255);
            offset += 3;
            rawData.CopyTo(buffer, offset);
            offset += rawData.Length;
        }
    }

    /// Gets the server Certificate.
    public CertificateChain Certificates
    { get { return _certificates; } }

    /// Initializes this instance.
    public CertificateMessage(byte[] data, int offset, int count)
            : base(HandshakeType.Certificate)
    {
        int position = offset + 4;

        // Check if we have enough data:
        if (offset + count < position + 3)
        {
            throw new TlsException(AlertDescription.DecodeError,
                    string.Format("Invalid {0} message.", "Certificate"));
        }

        // Three bytes combine big-endian: 0x00 0x01 0x02 gives 1*256 + 2 = 258. A chain length of
        // zero skips the loop and leaves an empty chain.
        int length = data[position] * 0x10000 + data[position + 1] * 0x00100 + data[position + 2];
        _chainLength = length;
        position += 3;
        int end = position + length;
        _certificates = new CertificateChain();
        // Each pass reads one 3-byte length and that many certificate bytes. Each read is checked
        // against offset + count, not against end.
        while (position < end)
        {
            // Check if we have enough data:
            if (offset + count < position + 3)
            {
                throw new TlsException(AlertDescription.DecodeError,
                        string.Format("Invalid {0} message.", "Certificate"));
            }
            length = data[position] * 0x10000 + data[position + 1] * 0x00100
                    + data[position + 2];

            // Check if we have enough data:
            if (offset + count < position + 3 + length)
            {
                throw new TlsException(AlertDescription.DecodeError,
                        string.Format("Invalid {0} message.", "Certificate"));
            }
            byte[] certData = new byte[length];
            Array.Copy(data, position + 3, certData, 0, length);
            Certificate cert = new Certificate(certData);
            _certificates.Add(cert);
            position += 3 + length;
        }
    }

    /// Initializes a new instance of the CertificateMessage class.
    public CertificateMessage(CertificateChain certificates)
            : base(HandshakeType.Certificate)
    {
        _certificates = certificates;
        _chainLength = 0;
        for (int index = 0; index < _certificates.Count; ++index)
        {
            // Each entry counts its 3-byte prefix plus its raw bytes. Two certificates of 1000 and
            // 800 bytes give 1806, so Length returns 1813.
            this._chainLength += 3 + _certificates[index].GetRawData().Length;
        }
    }
}
