/*
 * Diffie-Hellman exchange over a fixed group chosen by number. It sends the client public value,
 * reads the server reply and derives the shared secret. It then hashes the exchange transcript and
 * has the base class verify the server's signature over that hash.
 */
namespace ComponentPro.Net
{
    /// <summary>
    /// Diffie-Hellman key exchange with a fixed group.
    /// </summary>
    internal class c_HVK : c_FVK
    {
        private readonly int _group;

        public c_HVK(int group, string hostKeyAlgorithm) : base(hostKeyAlgorithm)
        {
            _group = group;
        }

        public override void c_YNC(SecureShellConnection connection, byte[] clientVersion, byte[] serverVersion, byte[] clientKexInit, byte[] serverKexInit, out byte[] sharedSecret, out byte[] exchangeHash, out SecureShellPublicKey hostKey)
        {
            int keySize;
            // Group 2 uses 1024 bits; 14 and any other number use 2048.
            switch (_group)
            {
                case 2:
                    keySize = 1024;
                    break;
                case 14:
                default:
                    keySize = 2048;
                    break;
            }

            byte[] signature, hostKeyData, clientPublic, serverPublic;
            using (c_OXH dh = new c_OXH())
            {
                dh.c_LQJ(c_KPJ.c_NPJ, keySize);
                clientPublic = c_LPD(dh.c_WFE(new byte[0]));
                c_OVK init = new c_OVK(clientPublic);
                // The reply is read only after the init message is sent; c_M3K waits for a packet
                // of type c_K3K.
                connection.c_X2K(init, true);
                byte[] packet = connection.c_M3K(c_D3K.c_K3K);
                c_QVK reply = new c_QVK(packet, 0, packet.Length, c_HZ.c_UZ);
                signature = reply.c_YZK();
                hostKeyData = reply.c_V1();
                serverPublic = reply.c_XZK();
                // The secret is derived from the server's public value and made positive the same
                // way as the client value.
                sharedSecret = c_LPD(dh.c_TFE(serverPublic));
            }

            // Fields are hashed in a fixed order, and the signature is verified over this hash, so
            // changing the order makes the check fail.
            c_U0 hash = new c_S0(c_V0.c_Y0).c_H1();
            c_V9J(hash, clientVersion);
            c_V9J(hash, serverVersion);
            c_V9J(hash, clientKexInit);
            c_V9J(hash, serverKexInit);
            c_V9J(hash, hostKeyData);
            c_V9J(hash, clientPublic);
            c_V9J(hash, serverPublic);
            c_V9J(hash, sharedSecret);
            exchangeHash = hash.c_K1();
            hash.c_N1();

            // Runs after hashing because the signature covers the exchange hash.
            c_E2A(hostKeyData, exchangeHash, signature, out hostKey);
        }
    }
}
