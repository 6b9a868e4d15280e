/*
 * Builds and parses the TLS/SSL ClientKeyExchange handshake message, which carries an
 * RSA-encrypted 48-byte premaster secret. A client uses the version constructor, which generates
 * the secret, then calls Encrypt to wrap it and store the framed result in ces_cipherExchange. A
 * server builds the message from received bytes, then calls a Decrypt overload, which unframes the
 * payload through GetContent(int) and stores the recovered secret. The wire form depends on the
 * protocol: SSL 3.0 (0x0300) carries the encrypted bytes bare, and later versions prefix them with
 * a two-byte big-endian length.
 */
namespace ComponentPro.Net
{
using System;

internal class ClientKeyExchangeMessage : HandshakeMessage
{

    /// <summary>
    /// Encrypted key-exchange payload exactly as it travels on the wire, including the two-byte
    /// length prefix for every version other than 0x0300.
    /// </summary>
    private byte[] ces_cipherExchange;
    /// <summary>
    /// Premaster secret: 48 bytes whose first two hold the client version when generated here, or
    /// whatever Decrypt or the three-argument constructor stored.
    /// </summary>
    private byte[] clientVersionRandom;

    private int clientVersion;

    public override int ContentSize
    {
        get
        {
            // The four-byte handshake header comes before the payload.
            return ces_cipherExchange.Length + 4;
        }
    }

    public override void GetContent(byte[] buf, int offset)
    {
        base.GetContent(buf, offset);
        ces_cipherExchange.CopyTo(buf, offset + 4);
    }

    public int ClientVersion
    {
        get
        {
            // Reads the big-endian version from the first two secret bytes; for example, bytes
            // 0x03, 0x01 give (3 << 8) + 1 = 0x0301.
            return (clientVersionRandom[0] << 8) + clientVersionRandom[1];
        }
    }

    public byte[] GetKeyExchangeData()
    {
        // Always unframes with the non-0x0300 rules, so the length prefix must be present, and it
        // is stripped.
        return GetContent(0x0301);
    }

    public byte[] PreMasterSecret
    {
        get
        {
            return clientVersionRandom;
        }
    }

    public ClientKeyExchangeMessage(byte[] buf, int offset, int length) : base(HandshakeMessageType.ClientKeyExchange)
    {
        // The first four received bytes are the handshake header and are skipped; the rest is kept
        // with any length prefix intact.
        ces_cipherExchange = new byte[length - 4];
        Array.Copy(buf, offset + 4, ces_cipherExchange, 0, length - 4);
    }

    private void SetContent(int protocolVersion, byte[] pubKey)
    {
        if (protocolVersion == 0x0300)
        {
            ces_cipherExchange = pubKey;
            return;
        }

        // For example, a 256-byte encrypted key gives prefix bytes 0x01, 0x00 and a 258-byte
        // array.
        ces_cipherExchange = new byte[pubKey.Length + 2];
        ces_cipherExchange[0] = (byte)(pubKey.Length >> 8);
        ces_cipherExchange[1] = (byte)(pubKey.Length & 0xFF);

        pubKey.CopyTo(ces_cipherExchange, 2);
    }

    public void Encrypt(int protocolVersion, OpenSslPrivateKey key)
    {
        byte[] epms = key.Encrypt(clientVersionRandom);
        SetContent(protocolVersion, epms);
    }

    public byte[] GetContent(int protocolVersion)
    {
        if (protocolVersion == 0x0300)
            return ces_cipherExchange;

        // At least one byte must follow the prefix, and the prefix plus 2 must equal the array
        // length; for example, 0x01 * 256 + 0x00 + 2 = 258 passes for a 258-byte array.
        if (ces_cipherExchange.Length < 3 ||
            ces_cipherExchange[0] * 0x0100 + ces_cipherExchange[1] + 2 != ces_cipherExchange.Length)
            throw new SslException(AlertDescription.DecodeError, "Invalid {0} message.");

        byte[] ret = new byte[ces_cipherExchange.Length - 2];
        Array.Copy(ces_cipherExchange, 2, ret, 0, ret.Length);
        return ret;
    }

    public void Decrypt(int protocolVersion, OpenSslPrivateKey key)
    {
        byte[] epms = GetContent(protocolVersion);

        clientVersionRandom = key.Decrypt(epms);
    }

    public void Decrypt(int protocolVersion, X509Certificate cert)
    {
        byte[] epms = GetContent(protocolVersion);
        clientVersionRandom = cert.Decrypt(epms, true);
    }

    public ClientKeyExchangeMessage(int protocolVersion)
        : base(HandshakeMessageType.ClientKeyExchange)
    {
        clientVersion = protocolVersion;

        clientVersionRandom = new byte[48];
        // Bytes 2 to 47 are random; bytes 0 and 1 are then overwritten with the version.
        SslUtil.FillRandomBytes(clientVersionRandom, 2, 46);
        // Put the client version
        clientVersionRandom[0] = (byte)((protocolVersion >> 8) & 0xFF);
        clientVersionRandom[1] = (byte)(protocolVersion & 0xFF);
    }

    public ClientKeyExchangeMessage(int protocolVersion, byte[] pubKey, byte[] priKey)
        : base(HandshakeMessageType.ClientKeyExchange)
    {
        SetContent(protocolVersion, pubKey);
        // Both arrays are stored by reference; priKey becomes the value that PreMasterSecret
        // returns.
        clientVersionRandom = priKey;
    }
}
}
