/*
 * Base for Diffie-Hellman key exchanges. Each subclass runs its exchange over the connection in
 * c_YNC and returns the shared secret, exchange hash and server host key. The base supplies c_V9J
 * to feed length-prefixed fields into a hash, and c_LPD to keep big integers positive. It also
 * provides c_E2A to check the host key, which subclasses call last.
 */
using System;
using ComponentPro.Security.Certificates;

namespace ComponentPro.Net
{
    /// <summary>
    /// Base class of the Diffie-Hellman key exchange methods.
    /// </summary>
    internal abstract class c_FVK
    {
        /// <summary>
        /// Algorithm id the server host key must report; checked in c_E2A.
        /// </summary>
        private readonly string _hostKeyAlgorithm;

        public abstract void c_YNC(SecureShellConnection connection, byte[] clientVersion, byte[] serverVersion, byte[] clientKexInit, byte[] serverKexInit, out byte[] sharedSecret, out byte[] exchangeHash, out SecureShellPublicKey hostKey);

        public c_FVK(string hostKeyAlgorithm)
        {
            _hostKeyAlgorithm = hostKeyAlgorithm;
        }

        /// <summary>
        /// Writes the big-endian length followed by the data.
        /// </summary>
        protected static void c_V9J(c_U0 hash, byte[] data)
        {
            // GetBytes yields four bytes in machine order; reversing on little-endian hosts gives
            // big-endian, so a length of 5 is written as 00 00 00 05.
            byte[] length = BitConverter.GetBytes(data.Length);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(length, 0, length.Length);
            }

            hash.c_J1(length, 0, length.Length);
            hash.c_J1(data, 0, data.Length);
        }

        protected void c_E2A(byte[] hostKeyData, byte[] exchangeHash, byte[] signature, out SecureShellPublicKey hostKey)
        {
            hostKey = new SecureShellPublicKey(hostKeyData);
            // The algorithm is checked before the signature; either failure throws, so a normal
            // return means both passed.
            if (hostKey.KeyAlgorithmId != _hostKeyAlgorithm)
            {
                throw new SecureShellException(c_OTK.c_T2K, "Host key algorithm mismatch.");
            }

            bool valid = hostKey.VerifySignature(exchangeHash, signature, HashAlgorithmType.SHA1);
            if (!valid)
            {
                throw new SecureShellException(c_OTK.c_T2K, "Server signature is not valid.");
            }
        }

        /// <summary>
        /// Prepends a zero byte when the high bit is set so the value stays positive.
        /// </summary>
        protected static byte[] c_LPD(byte[] value)
        {
            // High bit clear: the value already reads as positive and is returned unchanged.
            if (value[0] < 128)
            {
                return value;
            }

            // The new array is zero-filled, so copying from index 1 leaves a zero lead byte;
            // {0x80, 0x01} becomes {0x00, 0x80, 0x01}.
            byte[] result = new byte[value.Length + 1];
            value.CopyTo(result, 1);
            return result;
        }
    }
}
