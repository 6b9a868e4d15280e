using System;

/// <summary>
/// Share info between server and client.
/// </summary>
internal class KexInitPacket : Packet
{
    private readonly string[] serverHostKeyAlgorithms;
    private readonly string[] encryptionAlgorithmsClientToServer;
    private readonly string[] encryptionAlgorithmsServerToClient;
    private readonly string[] macAlgorithmsClientToServer;
    private readonly string[] macAlgorithmsServerToClient;
    private readonly string[] compressionAlgorithmsClientToServer;
    private readonly string[] compressionAlgorithmsServerToClient;
    private readonly string[] languagesClientToServer;
    private readonly string[] languagesServerToClient;
    private readonly string[] keyExchangeAlgorithms;
    private readonly byte[] cookie;
    private readonly bool firstKexPacketFollows;
    
    public KexInitPacket(SshDataBuffer data) : base(SshMessageType.KexInit)
    {
        try
        {
            // Reads the 16-byte random cookie first; the field order here must match WritePayload
            // and the SSH key exchange init layout, or the negotiated lists shift by one.
            cookie = data.ReadBytes(16);
            keyExchangeAlgorithms = data.ReadNameList();
            serverHostKeyAlgorithms = data.ReadNameList();
            encryptionAlgorithmsClientToServer = data.ReadNameList();
            encryptionAlgorithmsServerToClient = data.ReadNameList();
            macAlgorithmsClientToServer = data.ReadNameList();
            macAlgorithmsServerToClient = data.ReadNameList();
            compressionAlgorithmsClientToServer = data.ReadNameList();
            compressionAlgorithmsServerToClient = data.ReadNameList();
            languagesClientToServer = data.ReadNameList();
            languagesServerToClient = data.ReadNameList();
            // After the ten name lists comes the flag saying a guessed key exchange packet
            // follows, then a reserved 32-bit field that is read and discarded.
            firstKexPacketFollows = data.ReadBoolean();
            data.ReadUInt32();
        }
        catch (Exception exception)
        {
            // Any read failure, including truncated data, is rethrown as a single parse error with
            // the original as inner exception.
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    /// <summary>
    /// Constructs a new Info object.
    /// <param name="serverKeyExchangeAlgorithms">Servers key exchange algorithms, in order of preference.</param>
    /// <param name="serverPublicKeyAlgorithms">Servers host key algorithms, in order of preference.</param>
    /// <param name="serverEncryptionAlgorithms">Servers encryption algorithms, in order of preference.</param>
    /// <param name="serverMACAlgorithms">Servers MAC algorithms, in order of preference.</param>
    /// <param name="serverCompressionAlgorithms">Servers compression algorithms, in order of preference.</param>
    /// </summary>
    public KexInitPacket(string[] serverKeyExchangeAlgorithms, string[] serverPublicKeyAlgorithms, string[] serverEncryptionAlgorithms, string[] serverMACAlgorithms, string[] serverCompressionAlgorithms) : base(SshMessageType.KexInit)
    {
        // A fresh random cookie for every outgoing packet, so two key exchanges never hash
        // identical init messages.
        cookie = ComponentPro.Security.Cryptography.SecuritySettings.GetRandomBytes(16);
        keyExchangeAlgorithms = serverKeyExchangeAlgorithms;
        serverHostKeyAlgorithms = serverPublicKeyAlgorithms;
        // The server offers the same list in both directions, so the client-to-server and
        // server-to-client fields share one array.
        encryptionAlgorithmsClientToServer = serverEncryptionAlgorithms;
        encryptionAlgorithmsServerToClient = serverEncryptionAlgorithms;
        macAlgorithmsClientToServer = serverMACAlgorithms;
        macAlgorithmsServerToClient = serverMACAlgorithms;
        compressionAlgorithmsClientToServer = serverCompressionAlgorithms;
        compressionAlgorithmsServerToClient = serverCompressionAlgorithms;
        // No languages are offered; both directions share one empty array, which is written as an
        // empty name list.
        languagesClientToServer = new string[0];
        languagesServerToClient = languagesClientToServer;
    }


    /// <summary>
    /// Finds the first match in info.KeyExchangeAlgorithms that's also present in this instance.
    /// </summary>
    public string FindKeyExchangeAlgorithm(KexInitPacket info)
    {
        // The argument's list decides the order, so the caller must pass the client's packet to
        // give the client's preference priority as the SSH rules require.
        return FindFirstLeft(info.keyExchangeAlgorithms, keyExchangeAlgorithms);
    }


    /// <summary>
    /// Finds the first match in info.ServerHostKeyAlgorithms that's also present in this instance.
    /// </summary>
    public string FindServerHostKeyAlgorithm(KexInitPacket info)
    {
        return FindFirstLeft(info.serverHostKeyAlgorithms, serverHostKeyAlgorithms);
    }


    /// <summary>
    /// Finds the first match in info.EncryptionAlgorithmsClientToServer that's also present in this instance.
    /// </summary>
    public string FindEncryptionAlgorithmClientToServer(KexInitPacket info)
    {
        return FindFirstLeft(info.encryptionAlgorithmsClientToServer, encryptionAlgorithmsClientToServer);
    }


    /// <summary>
    /// Finds the first match in info.EncryptionAlgorithmsServerToClient that's also present in this instance.
    /// </summary>
    public string FindEncryptionAlgorithmServerToClient(KexInitPacket info)
    {
        return FindFirstLeft(info.encryptionAlgorithmsServerToClient, encryptionAlgorithmsServerToClient);
    }


    /// <summary>
    /// Finds the first match in info.MacAlgorithmsClientToServer that's also present in this instance.
    /// </summary>
    public string FindMacAlgorithmClientToServer(KexInitPacket info)
    {
        return FindFirstLeft(info.macAlgorithmsClientToServer, macAlgorithmsClientToServer);
    }


    /// <summary>
    /// Finds the first match in info.MacAlgorithmsServerToClient that's also present in this instance.
    /// </summary>
    public string FindMacAlgorithmServerToClient(KexInitPacket info)
    {
        return FindFirstLeft(info.macAlgorithmsServerToClient, macAlgorithmsServerToClient);
    }


    /// <summary>
    /// Finds the first match in info.CompressionAlgorithmsClientToServer that's also present in this instance.
    /// </summary>
    public string FindCompressionAlgorithmClientToServer(KexInitPacket info)
    {
        return FindFirstLeft(info.compressionAlgorithmsClientToServer, compressionAlgorithmsClientToServer);
    }


    /// <summary>
    /// Finds the first match in info.CompressionAlgorithmsServerToClient that's also present in this instance.
    /// </summary>
    public string FindCompressionAlgorithmServerToClient(KexInitPacket info)
    {
        return FindFirstLeft(info.compressionAlgorithmsServerToClient, compressionAlgorithmsServerToClient);
    }

    /// <summary>
    /// Returns the first entry of left that right also holds, or null when they share nothing.
    /// Example: left {"b","a"} and right {"a","b"} give "b". Comparison is exact and
    /// case-sensitive.
    /// </summary>
    static string FindFirstLeft(string[] left, string[] right)
    {
        for (int i = 0; i < left.Length; i++)
        {
            string candidate = left[i];
            int index = Array.IndexOf(right, candidate);
            if (index >= 0)
                return candidate;
        }
        return null;
    }

    protected override void WritePayload(SshDataBuffer s)
    {
        s.Write(cookie, 0, cookie.Length);
        s.WriteNameList(keyExchangeAlgorithms);
        s.WriteNameList(serverHostKeyAlgorithms);
        s.WriteNameList(encryptionAlgorithmsClientToServer);
        s.WriteNameList(encryptionAlgorithmsServerToClient);
        s.WriteNameList(macAlgorithmsClientToServer);
        s.WriteNameList(macAlgorithmsServerToClient);
        s.WriteNameList(compressionAlgorithmsClientToServer);
        s.WriteNameList(compressionAlgorithmsServerToClient);
        s.WriteNameList(languagesClientToServer);
        s.WriteNameList(languagesServerToClient);
        // For packets built locally this flag is always false, since only the parsing constructor
        // sets it.
        s.Write(firstKexPacketFollows);
        // Reserved field, always zero.
        s.Write(0);
    }

    public bool FirstKexPacketFollows { get { return firstKexPacketFollows; } }
    /// <summary>
    /// Null when the list is empty, so callers must handle a missing preference.
    /// </summary>
    public string PreferredKeyExchange { get { return keyExchangeAlgorithms.Length == 0 ? null : keyExchangeAlgorithms[0]; } }
    public string PreferredHostKeyAlgorithm { get { return serverHostKeyAlgorithms.Length == 0 ? null : serverHostKeyAlgorithms[0]; } }
}
