/*
 * Holds an algorithm negotiation message: 16 cookie bytes, ten name lists and a follows flag.
 * Parsed packets keep every list as received. Locally built packets use random cookie bytes, one
 * list per category shared by both directions, and empty language lists. Each Select method pairs
 * this packet with the peer's packet. The other packet's list sets the order of preference and
 * this packet's list only filters it, so the result is the first name from the other side that
 * this side also lists, or null.
 */
using System;



using ComponentPro;

using ComponentPro.Security.Cryptography;


internal class KexInitPacket : SshPacket
{
    private readonly string[] hostKeyAlgorithms;

    private readonly string[] encryptionClientToServer;

    private readonly string[] encryptionServerToClient;

    private readonly string[] macClientToServer;

    private readonly string[] macServerToClient;

    private readonly string[] compressionClientToServer;

    private readonly string[] compressionServerToClient;

    private readonly string[] languagesClientToServer;

    private readonly string[] languagesServerToClient;

    private readonly byte[] cookie;

    /// <summary>
    /// Set only by parsing; locally built packets leave it false.
    /// </summary>
    private readonly bool firstKexPacketFollows;

    private readonly string[] kexAlgorithms;

    public KexInitPacket(c_dq reader) : base(c_cr.g)
    {
        try {
            // The count 16 matches the cookie size produced by the local constructor.
            this.cookie = reader.c_506ccabb(16);
            this.kexAlgorithms = reader.c_c422aec8();
            this.hostKeyAlgorithms = reader.c_c422aec8();
            this.encryptionClientToServer = reader.c_c422aec8();
            this.encryptionServerToClient = reader.c_c422aec8();
            this.macClientToServer = reader.c_c422aec8();
            this.macServerToClient = reader.c_c422aec8();
            this.compressionClientToServer = reader.c_c422aec8();
            this.compressionServerToClient = reader.c_c422aec8();
            this.languagesClientToServer = reader.c_c422aec8();
            this.languagesServerToClient = reader.c_c422aec8();
            this.firstKexPacketFollows = reader.c_c30cebec();
            // The trailing number is read only to consume it; WritePayload writes 0 in its place.
            reader.c_69beebce();
        }
        catch (Exception ex) {
            throw new c_cu(false, c_cs.b, "Error while parsing packet.", ex);
        }
    }

    public KexInitPacket(string[] kexAlgorithms, string[] hostKeyAlgorithms, string[] encryptionAlgorithms, string[] macAlgorithms, string[] compressionAlgorithms) : base(c_cr.g)
    {
        this.cookie = SecuritySettings.GetRandomBytes(16);
        this.kexAlgorithms = kexAlgorithms;
        this.hostKeyAlgorithms = hostKeyAlgorithms;
        this.encryptionClientToServer = encryptionAlgorithms;
        this.encryptionServerToClient = encryptionAlgorithms;
        this.macClientToServer = macAlgorithms;
        this.macServerToClient = macAlgorithms;
        this.compressionClientToServer = compressionAlgorithms;
        this.compressionServerToClient = compressionAlgorithms;
        this.languagesClientToServer = new string[0];
        // Both directions share one empty array instance, and this class never modifies it.
        this.languagesServerToClient = this.languagesClientToServer;
    }

    /// <summary>
    /// Example: other lists {"a", "b"} and this packet lists {"b", "a"}; the result is "a", because
    /// the other side's order wins.
    /// </summary>
    public string SelectKexAlgorithm(KexInitPacket other)
    {
        return FindFirstMatch(other.kexAlgorithms, this.kexAlgorithms);
    }

    public string SelectHostKeyAlgorithm(KexInitPacket other)
    {
        return FindFirstMatch(other.hostKeyAlgorithms, this.hostKeyAlgorithms);
    }

    public string SelectEncryptionClientToServer(KexInitPacket other)
    {
        return FindFirstMatch(other.encryptionClientToServer, this.encryptionClientToServer);
    }

    public string SelectEncryptionServerToClient(KexInitPacket other)
    {
        return FindFirstMatch(other.encryptionServerToClient, this.encryptionServerToClient);
    }

    public string SelectMacClientToServer(KexInitPacket other)
    {
        return FindFirstMatch(other.macClientToServer, this.macClientToServer);
    }

    public string SelectMacServerToClient(KexInitPacket other)
    {
        return FindFirstMatch(other.macServerToClient, this.macServerToClient);
    }

    public string SelectCompressionClientToServer(KexInitPacket other)
    {
        return FindFirstMatch(other.compressionClientToServer, this.compressionClientToServer);
    }

    public string SelectCompressionServerToClient(KexInitPacket other)
    {
        return FindFirstMatch(other.compressionServerToClient, this.compressionServerToClient);
    }

    /// <summary>
    /// Scans preferred in order and checks each entry against supported with Array.IndexOf, which
    /// is an exact, case-sensitive match. Returns null when nothing matches or when preferred is
    /// empty. A null array throws.
    /// </summary>
    private static string FindFirstMatch(string[] preferred, string[] supported)
    {
        for (int index = 0; index < preferred.Length; index++)
        {
            string candidate = preferred[index];
            int position = System.Array.IndexOf(supported, candidate);
            if (position >= 0)
            {
                return candidate;
            }
        }

        return null;
    }

    protected override void WritePayload(c_dq writer)
    {
        // The cookie is written with an explicit offset and length. The list order below must
        // match the reader constructor.
        writer.c_759a07c9(this.cookie, 0, this.cookie.Length);
        writer.c_d8d233f5(this.kexAlgorithms);
        writer.c_d8d233f5(this.hostKeyAlgorithms);
        writer.c_d8d233f5(this.encryptionClientToServer);
        writer.c_d8d233f5(this.encryptionServerToClient);
        writer.c_d8d233f5(this.macClientToServer);
        writer.c_d8d233f5(this.macServerToClient);
        writer.c_d8d233f5(this.compressionClientToServer);
        writer.c_d8d233f5(this.compressionServerToClient);
        writer.c_d8d233f5(this.languagesClientToServer);
        writer.c_d8d233f5(this.languagesServerToClient);
        writer.c_759a07c9(this.firstKexPacketFollows);
        // Fills the trailing slot that the reader constructor consumes and discards.
        writer.c_759a07c9(0);
    }

    public bool FirstKexPacketFollows
    {
        get {
            return this.firstKexPacketFollows;
        }
    }

    /// <summary>
    /// Returns the first entry of this packet's own list, or null if the list is empty; unlike
    /// SelectKexAlgorithm, it does no matching against the peer.
    /// </summary>
    public string KexAlgorithm
    {
        get {
            if (this.kexAlgorithms.Length == 0)
            {
                return null;
            }

            return this.kexAlgorithms[0];
        }
    }

    public string HostKeyAlgorithm
    {
        get {
            if (this.hostKeyAlgorithms.Length == 0)
            {
                return null;
            }

            return this.hostKeyAlgorithms[0];
        }
    }
}
