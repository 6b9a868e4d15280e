/*
 * Runs the client side of a Diffie-Hellman key exchange and checks the server's host key.
 * c_6de2bede receives each incoming packet. With lv set, the first call reads the server's P and
 * G, refuses primes under 1024 bits and sends the local public value. The next call reads the
 * reply and derives c from the server's public value. It then builds the exchange data, has lp
 * compute ls from it, and checks the host key algorithm and signature before passing the key to
 * lr.
 */
using System;
using System.Security.Cryptography;
using ComponentPro.Net;
using ComponentPro.Security.Cryptography;

internal class c_ek : c_ce
{

    public c_ek(c_he transport, string hostKeyAlgorithm)
        : base()
    {
        // With lv set, the first packet expected is the one carrying P and G.
        this.lv = true;
        this.lr = transport;
        this.a = hostKeyAlgorithm;
    }

    public override bool c_6de2bede(c_cr packetType, c_dq packet)
    {
        // lt counts packets handled, so only the first call with lv set takes this branch.
        if (this.lt == 0 && this.lv)
        {
            if (packetType != c_cr.j)
            {
                throw new c_cu(true, c_cs.b, "Unexpected packet received.");
            }
            c_fp groupMessage = new c_fp(packet, packetType);
            this.lw = default(DiffieHellmanParameters);
            this.lw.P = groupMessage.get_P();
            this.lw.G = groupMessage.get_G();
            // Prime size in bits: a 128-byte P gives 1024 and passes, a 96-byte P gives 768 and is
            // refused.
            int keyBits = this.lw.P.Length * 8;
            if (keyBits < 1024)
            {
                throw new c_cu(true, c_cs.k, "Weak Diffie-Hellman key received.");
            }
            this.ImportServerParameters();
            this.lt += 1;
            // true means another packet is expected; the final branch returns false.
            return true;
        }
        c_en reply;
        if (this.lv)
        {
            if (packetType != c_cr.n)
            {
                throw new c_cu(true, c_cs.b, "Unexpected packet received.");
            }
            reply = new c_gw(packet);
        }
        else
        {
            if (packetType != c_cr.j)
            {
                throw new c_cu(true, c_cs.b, "Unexpected packet received.");
            }
            reply = new c_gx(packet);
        }
        byte[] hostKey = reply.get_SeldaniaByte__();
        byte[] serverPublic = reply.get_SeldaniaByte__1();
        byte[] signature = reply.get_SeldaniaByte__2();
        this.c = this.lq.c_1469f2c8(serverPublic);
        // The field order must match what the server signed, or the signature check below fails; P
        // and G are included only when lv is set.
        var exchangeData = new c_dq();
        exchangeData.c_daf67898(this.lm);
        exchangeData.c_daf67898(this.ln);
        exchangeData.c_daf67898(this.lo);
        exchangeData.c_daf67898(this.d);
        exchangeData.c_daf67898(hostKey);
        if (this.lv)
        {
            exchangeData.c_759a07c9(this.lu);
            exchangeData.c_c5f4a398(this.lw.P);
            exchangeData.c_c5f4a398(this.lw.G);
        }
        exchangeData.c_c5f4a398(this.b);
        exchangeData.c_c5f4a398(serverPublic);
        exchangeData.c_c5f4a398(this.c);
        this.ls = this.lp.c_9231fe04(exchangeData.c_8a13c405());
        var publicKey = new SecureShellPublicKey(hostKey);
        if (publicKey.KeyAlgorithmId != this.a)
        {
            throw new c_cu(true, c_cs.c, "Unexpected server key algorithm.");
        }
        // The signature is checked against ls, the value computed from the exchange data above.
        if (!publicKey.c_a9d0fa03(signature, this.SeldaniaByte__1, this.a))
        {
            throw new c_cu(true, c_cs.c, "Server signature is not valid.");
        }
        this.lr.c_2606aac4(publicKey);
        return false;
    }
    
    private void ImportServerParameters()
    {
        try
        {
            this.lq.c_a1ef5b98(this.lw);
            this.b = this.lq.c_6905624f();
        }
        catch (Exception exception)
        {
            // Any failure to load the parameters is rewrapped as c_cu, with the original kept as
            // inner exception.
            throw new c_cu(true, c_cs.c, "Unable to import Diffie-Hellman parameters supplied by the server.", exception);
        }
        c_eo initMessage;
        if (this.lv)
        {
            initMessage = new c_gy(this.b);
        }
        else
        {
            initMessage = new c_gz(this.b);
        }
        // The init message type follows lv, matching the reply type c_6de2bede expects next.
        this.lr.c_1623a361(initMessage);
    }
    
    public override byte[] SeldaniaByte__
    {
        get
        {
            return this.c;
        }
    }
    
    public override byte[] SeldaniaByte__1
    {
        get
        {
            return this.ls;
        }
    }
}
