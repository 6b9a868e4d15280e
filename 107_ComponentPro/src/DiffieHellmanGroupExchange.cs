/*
 * Runs a Diffie-Hellman group exchange over two incoming packets, with state counting the steps.
 * The first call parses a group request, chooses a key size from groupSource's list, sends the
 * matching prime and generator, and advances state. The next call parses the peer's value and has
 * c_711f72f5 produce both exchanged values. It then hashes the transcript in ComputeExchangeHash,
 * signs that hash through hostKey, and sends the reply. The first step sets request and parameters
 * and the hash reads them, so the steps must run in this order.
 */
using ComponentPro.Net;

using ComponentPro;

using ComponentPro.Security.Cryptography;


internal partial class DiffieHellmanGroupExchange : KeyExchange
{
    protected readonly c_bi hostKey;

    /// <summary>
    /// Starts at 0 and is incremented once, after the group has been sent.
    /// </summary>
    private int state;

    private GroupExchangeRequestPacket request;

    private byte[] sharedSecret;

    private byte[] exchangeHash;

    private readonly c_cn groupSource;

    protected readonly c_hg session;

    private readonly bool groupExchange;

    private ComponentPro.Security.Cryptography.DiffieHellmanParameters parameters;

    public DiffieHellmanGroupExchange(c_hg session, c_cn groupSource, c_bi hostKey) : base()
    {
        this.groupExchange = true;
        this.session = session;
        this.groupSource = groupSource;
        this.hostKey = hostKey;
    }

    public override bool ProcessPacket(c_cr packetType, c_dq reader)
    {
        // This is the second step: the group has already been answered, or the exchange runs
        // without a group request.
        if (this.state != 0 || !this.groupExchange)
        {
            KexValuePacket init;
            if (this.groupExchange)
            {
                if (packetType != c_cr.m)
                {
                    throw new c_cu(true, c_cs.b, "Unexpected packet received.");
                }

                init = new GroupExchangeInitPacket(reader);
            }
            else
            {
                if (packetType != c_cr.i)
                {
                    throw new c_cu(true, c_cs.b, "Unexpected packet received.");
                }

                init = new KexDhInitPacket(reader);
            }

            byte[] clientValue;
            byte[] serverValue;
            this.c_711f72f5(init, out clientValue, out serverValue);
            // The result of this overload is hashed and sent as the host key blob. The overload
            // below takes the finished exchange hash, and its result is sent as the signature.
            byte[] hostKeyBlob = this.hostKey.c_253bf99f();
            this.ComputeExchangeHash(hostKeyBlob, clientValue, serverValue);
            byte[] signature = this.hostKey.c_253bf99f(this.ExchangeHash);
            KexReplyPacket reply;
            if (this.groupExchange)
            {
                reply = new GroupExchangeReplyPacket(hostKeyBlob, serverValue, signature);
            }
            else
            {
                reply = new KexDhReplyPacket(hostKeyBlob, serverValue, signature);
            }

            this.session.c_1623a361(reply);
            // Returns false after the final reply, unlike the true returned after the group step.
            return false;
        }

        c_cr replyType;
        switch (packetType)
        {
            // The reply type follows the request type; for example, an old-style request of type i
            // is answered with type j.
            case c_cr.w:
                replyType = c_cr.x;
                break;
            case c_cr.i:
            case c_cr.o:
                replyType = c_cr.j;
                break;
            default:
                throw new c_cu(true, c_cs.b, "Unexpected packet received.");
        }

        this.request = new GroupExchangeRequestPacket(reader, packetType);
        int[] keySizes = this.groupSource.c_51f2aa72();
        int preferred = this.request.Preferred;
        int keySize = 0;
        // keySize ends up as the first in-range size at or above preferred, or otherwise as the
        // last in-range size. Example: sizes {1024, 2048, 4096}, minimum 1024, preferred 2048,
        // maximum 8192. The loop takes 1024, then takes 2048 and stops because 2048 reaches
        // preferred. If no size fits the range, keySize stays 0 and the request is rejected.
        for (int index = 0; index < keySizes.Length; index++)
        {
            int size = keySizes[index];
            if (this.request.Minimum <= size && size <= this.request.Maximum)
            {
                keySize = size;
                if (keySize >= preferred)
                {
                    break;
                }
            }
        }

        // The request also fails when groupSource supplies no parameters for the chosen size.
        if (keySize != 0 && this.groupSource.c_5fafbec2(keySize, out this.parameters))
        {
            c_fp group = new c_fp(this.parameters.P, this.parameters.G, replyType);
            this.session.c_1623a361(group);
            this.state++;
            return true;
        }

        throw new c_cu(true, c_cs.b, "Requested key size is not supported.");
    }

    protected void ComputeExchangeHash(byte[] hostKeyBlob, byte[] clientValue, byte[] serverValue)
    {
        c_dq data = new c_dq();
        // The hash input order is fixed: both versions, both KEXINIT payloads, the host key, then
        // the requested sizes, prime and generator, then both values and the shared secret.
        data.c_daf67898(this.clientVersion);
        data.c_daf67898(this.serverVersion);
        data.c_daf67898(this.clientKexInit);
        data.c_daf67898(this.serverKexInit);
        data.c_daf67898(hostKeyBlob);
        if (this.groupExchange)
        {
            // An old-style request carried only preferred, so the derived minimum and maximum are
            // left out here to match what was received.
            if (!this.request.IsOldRequest)
            {
                data.c_759a07c9(this.request.Minimum);
            }

            data.c_759a07c9(this.request.Preferred);
            if (!this.request.IsOldRequest)
            {
                data.c_759a07c9(this.request.Maximum);
            }

            data.c_c5f4a398(this.parameters.P);
            data.c_c5f4a398(this.parameters.G);
        }

        data.c_c5f4a398(clientValue);
        data.c_c5f4a398(serverValue);
        data.c_c5f4a398(this.sharedSecret);
        this.exchangeHash = this.lp.c_9231fe04(data.c_8a13c405());
    }

    public override byte[] SharedSecret
    {
        get {
            return this.sharedSecret;
        }
    }

    public override byte[] ExchangeHash
    {
        get {
            return this.exchangeHash;
        }
    }
}
