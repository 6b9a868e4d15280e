/*
 * Base for key exchange algorithms. Subclasses implement c_CWB to produce the shared secret, the
 * exchange hash and the host key, and they use the shared helpers for hashing, host key checks and
 * integer padding.
 */
using System;
using System.Text;
using ComponentPro.Security.Certificates;
using System.Security.Cryptography;
using System.Collections.Generic;
using ComponentPro.Security;

abstract class c_KF
{
    private readonly string keyAlgorithm;
    public c_KF(string keyAlgorithm) { this.keyAlgorithm = keyAlgorithm; }
    public abstract void c_CWB(ComponentPro.Net.SecureShellConnection connection, byte[] clientVersion, byte[] serverVersion, byte[] clientKexInit, byte[] serverKexInit, out byte[] sharedSecret, out byte[] exchangeHash, out ComponentPro.Net.SecureShellPublicKey hostKey);

    /// <summary>
    /// Feeds a length-prefixed field into the hash: the array length as four big-endian bytes, then
    /// the data. For example, 5 bytes of data are preceded by 00 00 00 05.
    /// </summary>
    protected static void c_ELC(c_KP hash, byte[] data)
    {
        byte[] lengthBytes = System.BitConverter.GetBytes(data.Length);
        if (System.BitConverter.IsLittleEndian) System.Array.Reverse(lengthBytes, 0, lengthBytes.Length);
        hash.c_CZA(lengthBytes, 0, lengthBytes.Length);
        hash.c_CZA(data, 0, data.Length);
    }

    /// <summary>
    /// Checks the algorithm of the key blob first and only then verifies the signature over the
    /// exchange hash with SHA1. Either failure throws SecureShellException.
    /// </summary>
    protected void c_SJB(byte[] hostKeyBlob, byte[] exchangeHash, byte[] signature, out ComponentPro.Net.SecureShellPublicKey hostKey)
    {
        hostKey = new ComponentPro.Net.SecureShellPublicKey(hostKeyBlob);
        if (hostKey.KeyAlgorithmId != keyAlgorithm) throw new ComponentPro.Net.SecureShellException(ComponentPro.Net.c_GF.E, "Host key algorithm mismatch.");

        bool valid = hostKey.VerifySignature(exchangeHash, signature, HashAlgorithmType.SHA1);
        if (!valid) throw new ComponentPro.Net.SecureShellException(ComponentPro.Net.c_GF.E, "Server signature is not valid.");
    }

    /// <summary>
    /// Prepends a zero byte when the top bit is set so that the value reads as non-negative; for
    /// example, {0x80, 0x01} becomes {0x00, 0x80, 0x01}. Otherwise the same array is returned, and
    /// an empty array throws IndexOutOfRangeException at value[0].
    /// </summary>
    protected static byte[] c_KLC(byte[] value)
    {
        if (value[0] < 0x80) return value;
        byte[] padded = new byte[value.Length + 1];
        value.CopyTo(padded, 1);
        return padded;
    }
}
