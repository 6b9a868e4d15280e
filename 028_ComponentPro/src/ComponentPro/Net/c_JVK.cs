/*
 * Diffie-Hellman group exchange: it asks the server for a group of a requested size, receives a
 * prime and generator, and runs the exchange with them. The transcript it hashes also covers the
 * requested size, prime and generator. The hash object comes from the constructor, so the creator
 * picks its algorithm, and the same object is fed on every call.
 */
using System;
using ComponentPro.Diagnostics;

namespace ComponentPro.Net
{
    /// <summary>
    /// Diffie-Hellman group exchange.
    /// </summary>
    internal class c_JVK : c_FVK
    {
        /// <summary>
        /// Supplied by the creator; c_YNC writes the transcript into it and reads the result with
        /// c_K1.
        /// </summary>
        private readonly c_U0 _hash;

        public c_JVK(string hostKeyAlgorithm, c_U0 hash) : base(hostKeyAlgorithm)
        {
            _hash = hash;
        }

        public override void c_YNC(SecureShellConnection connection, byte[] clientVersion, byte[] serverVersion, byte[] clientKexInit, byte[] serverKexInit, out byte[] sharedSecret, out byte[] exchangeHash, out SecureShellPublicKey hostKey)
        {
            byte[] packet;
            // The requested group size is fixed at 2048 bits. The same 4 bytes are hashed later,
            // so both uses must change together.
            int groupSize = 2048;
            // Big-endian four-byte form of the requested size; 2048 becomes 00 00 08 00.
            byte[] groupSizeBytes = BitConverter.GetBytes(groupSize);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(groupSizeBytes, 0, groupSizeBytes.Length);
            }

            connection.c_NL(TraceEventType.Verbose, c_FS.Info, "Group exchange.");
            // The request goes first, then the server's group reply is read, before any key is
            // generated.
            c_XVK request = new c_XVK(groupSize);
            connection.c_X2K(request, true);
            packet = connection.c_M3K(c_D3K.c_K3K);
            c_ZVK group = new c_ZVK(packet, 0, packet.Length, c_HZ.c_UZ);
            byte[] prime = group.c_A0K();
            byte[] generator = group.c_B0K();

            byte[] signature, hostKeyData, clientPublic, serverPublic;
            using (c_OXH dh = new c_OXH())
            {
                // Parameters come from the server's prime and generator instead of a locally fixed
                // group.
                c_QPJ parameters = default(c_QPJ);
                parameters.c_OQJ = generator;
                parameters.c_V4C = prime;
                dh.c_XXH(parameters);
                clientPublic = c_LPD(dh.c_WFE(new byte[0]));

                c_SVK init = new c_SVK(clientPublic);
                connection.c_X2K(init, true);
                packet = connection.c_M3K(c_D3K.c_K3K);
                c_BWK reply = new c_BWK(packet, 0, packet.Length, c_HZ.c_UZ);
                signature = reply.c_YZK();
                hostKeyData = reply.c_V1();
                serverPublic = reply.c_XZK();
                // Same handling as the client value: a leading zero is added when the high bit is
                // set.
                sharedSecret = c_LPD(dh.c_TFE(serverPublic));
            }

            c_V9J(_hash, clientVersion);
            c_V9J(_hash, serverVersion);
            c_V9J(_hash, clientKexInit);
            c_V9J(_hash, serverKexInit);
            c_V9J(_hash, hostKeyData);
            // Written raw, without a length prefix, since the field is itself a four-byte integer;
            // the 00 00 08 00 bytes sit between host key and prime.
            _hash.c_J1(groupSizeBytes, 0, groupSizeBytes.Length);
            c_V9J(_hash, prime);
            c_V9J(_hash, generator);
            c_V9J(_hash, clientPublic);
            c_V9J(_hash, serverPublic);
            c_V9J(_hash, sharedSecret);
            exchangeHash = _hash.c_K1();
            _hash.c_N1();

            // The signature is checked against the finished exchange hash.
            c_E2A(hostKeyData, exchangeHash, signature, out hostKey);
        }
    }
}
