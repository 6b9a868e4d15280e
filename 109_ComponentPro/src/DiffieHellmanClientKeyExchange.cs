/*
 * Client side of a Diffie-Hellman exchange, driven by incoming packets. With ov set, the first
 * server packet supplies the group, which is size-checked and imported before the client value is
 * sent. The next reply supplies the host key, server value and signature, which are hashed,
 * checked and handed to the transport.
 */
using System;
using ComponentPro.Net;
using ComponentPro.Security.Cryptography;
internal class DiffieHellmanClientKeyExchange : c_ci
{
    /// <summary>
    /// Sets ov so the first reply is read as a group, and keeps the host key algorithm that the
    /// server's key must match.
    /// </summary>
    public DiffieHellmanClientKeyExchange(c_hj transport, string hostKeyAlgorithm)
    {
        ov = true;
        oq = transport;
        a = hostKeyAlgorithm;
    }
    /// <summary>
    /// Returns true while another packet is expected and false once the final reply has passed its
    /// checks; an unexpected packet type throws c_ck with ProtocolError.
    /// </summary>
    public override bool c_6de2bede(SshMessageType packet_type, c_if readBuffer)
    {
        if (ot == 0 && ov)
        {
            // KexDhReply is 31, the same value as KexDhGexGroup, so this check accepts the group
            // message.
            if (packet_type != SshMessageType.KexDhReply)
            {
                throw new c_ck(true, DisconnectReason.ProtocolError, "Unexpected packet received.");
            }
            c_fv group = new c_fv(readBuffer, packet_type);
            this.ow = default(DiffieHellmanParameters);
            this.ow.P = group.P;
            this.ow.G = group.G;
            // Bits come from the byte length of P: a 128-byte P gives 1024 and passes, while a
            // 96-byte P gives 768 and is rejected.
            int keyBits = this.ow.P.Length * 8;
            if (keyBits < 1024)
            {
                throw new c_ck(true, DisconnectReason.ByApplication, "Weak Diffie-Hellman key received.");
            }
            this.SendPublicValue();
            // Raising ot sends the next packet to the reply branch.
            this.ot += 1;
            return true;
        }
        else
        {
            c_fn reply;
            if (this.ov)
            {
                if (packet_type != SshMessageType.KexDhGexReply)
                {
                    throw new c_ck(true, DisconnectReason.ProtocolError, "Unexpected packet received.");
                }
                reply = new c_hr(readBuffer);
            }
            else
            {
                if (packet_type != SshMessageType.KexDhReply)
                {
                    throw new c_ck(true, DisconnectReason.ProtocolError, "Unexpected packet received.");
                }
                reply = new c_hs(readBuffer);
            }
            byte[] hostKey = reply.CproByte__;
            byte[] serverValue = reply.CproByte__1;
            byte[] signature = reply.CproByte__2;
            // c is derived from the server value through op, which SendPublicValue loaded with the
            // group.
            this.c = this.op.c_1469f2c8(serverValue);
            // The write order fixes the hash input; ou, P and G are written only when ov is set.
            c_if hashData = new c_if();
            hashData.c_daf67898(this.pf);
            hashData.c_daf67898(this.pg);
            hashData.c_daf67898(this.ph);
            hashData.c_daf67898(this.d);
            hashData.c_daf67898(hostKey);
            if (this.ov)
            {
                hashData.c_759a07c9(this.ou);
                hashData.c_c5f4a398(this.ow.P);
                hashData.c_c5f4a398(this.ow.G);
            }
            hashData.c_c5f4a398(this.b);
            hashData.c_c5f4a398(serverValue);
            hashData.c_c5f4a398(this.c);
            // os holds the hash and is exposed as CproByte__1, the data that the signature check
            // below verifies.
            this.os = this.pi.c_9231fe04(hashData.c_8a13c405());
            SecureShellPublicKey secureShellPublicKey = new SecureShellPublicKey(hostKey);
            if (secureShellPublicKey.KeyAlgorithmId != this.a)
            {
                throw new c_ck(true, DisconnectReason.KeyExchangeFailed, "Unexpected server key algorithm.");
            }
            if (!secureShellPublicKey.c_a9d0fa03(signature, this.CproByte__1, this.a))
            {
                throw new c_ck(true, DisconnectReason.KeyExchangeFailed, "Server signature is not valid.");
            }
            // Only a key that passed both checks reaches the transport; returning false ends the
            // exchange.
            this.oq.c_2606aac4(secureShellPublicKey);
            return false;
        }
    }
    /// <summary>
    /// Import failures are rethrown as KeyExchangeFailed, with the original exception kept as the
    /// inner exception.
    /// </summary>
    private void SendPublicValue()
    {
        try
        {
            this.op.c_a1ef5b98(this.ow);
            this.b = this.op.c_6905624f();
        }
        catch (Exception ex)
        {
            throw new c_ck(true, DisconnectReason.KeyExchangeFailed, "Unable to import Diffie-Hellman parameters supplied by the server.", ex);
        }
        c_fc message;
        if (this.ov)
        {
            message = new c_ht(this.b);
        }
        else
        {
            message = new c_hu(this.b);
        }
        this.oq.c_1623a361(message);
    }

    public override byte[] CproByte__
    {
        get
        {
            return this.c;
        }
    }
    public override byte[] CproByte__1
    {
        get
        {
            return this.os;
        }
    }
}
