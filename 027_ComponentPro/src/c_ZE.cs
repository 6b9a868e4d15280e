/*
 * Derives key material from a shared secret, an exchange hash and a session id. The constructor
 * builds, once, the prefix that starts every hash round, and c_DEC then chains digests until
 * enough bytes exist and cuts the result to the requested length.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using ComponentPro.Net;
using System.Collections.Generic;
class c_ZE
{
    private readonly c_KP hash;
    private readonly byte[] secretAndHash;
    private readonly byte[] sessionId;

    public c_ZE(c_KP hash, byte[] sharedSecret, byte[] exchangeHash, byte[] sessionId)
    {
        this.hash = hash;

        // K & H
        secretAndHash = new byte[4 + sharedSecret.Length + exchangeHash.Length];
        // The prefix is the secret's length as four big-endian bytes, then the secret, then the
        // exchange hash; only the secret carries a length.
        byte[] lengthBytes = System.BitConverter.GetBytes(sharedSecret.Length);
        if (System.BitConverter.IsLittleEndian) System.Array.Reverse(lengthBytes, 0, lengthBytes.Length);
        lengthBytes.CopyTo(secretAndHash, 0);
        sharedSecret.CopyTo(secretAndHash, 4);
        exchangeHash.CopyTo(secretAndHash, 4 + sharedSecret.Length);

        // session id
        this.sessionId = sessionId;
    }

    public byte[] c_DEC(char letter, int length)
    {
        byte[] block = new byte[1 + sessionId.Length];
        block[0] = (byte)letter;
        sessionId.CopyTo(block, 1);

        int hashSize = hash.c_KJB / 8;
        // Rounds up to whole digests. With 20-byte digests, a length of 24 gives a total of 40
        // (two rounds) and a length of 20 gives 20. A length of 0 still runs one round, because (0
        // - 1) / 20 is 0 in C#, and is then cut to an empty array.
        int total = ((length - 1) / hashSize + 1) * hashSize;
        byte[] result = new byte[total];
        for (int position = 0; position < total; position += hashSize)
        {
            hash.c_AZA();
            hash.c_CZA(secretAndHash, 0, secretAndHash.Length);
            // The first round hashes the letter and the session id. Each later round hashes all
            // prior digests after K and H.
            if (position == 0) hash.c_CZA(block, 0, block.Length);
            else hash.c_CZA(result, 0, position);
            block = (byte[])hash.c_BJB().Clone();
            block.CopyTo(result, position);
        }

        // Drops the surplus bytes of the last round; for example, 24 of the 40 bytes are kept.
        if (length == result.Length) return result;
        byte[] truncated = new byte[length];
        System.Array.Copy(result, 0, truncated, 0, length);
        return truncated;
    }
}
