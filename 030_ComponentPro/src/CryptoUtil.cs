/*
 * Byte-array helpers for the record and handshake code: a shared, buffered random-byte source and
 * routines to measure, compare and strip leading zero bytes.
 */
using System;
using System.Text;
using System.Security.Cryptography;

internal abstract class CryptoUtil
{
    // Random caching, it improves performance

    static RandomNumberGenerator rng;
    /// <summary>
    /// Random bytes are fetched 1024 at a time and handed out from this buffer; cachedCount is the
    /// number of still unused bytes at its end.
    /// </summary>
    static byte[] randomCache;
    static int cachedCount;
    const int CacheSize = 1024;

    private CryptoUtil()
    {
    }

    public static void FillRandom(byte[] buffer, int offset, int count)
    {
        // The type lock makes the lazy creation happen once. After that, calls serialize on rng
        // itself, which also guards randomCache and cachedCount.
        lock (typeof(CryptoUtil))
        {
            if (rng == null)
            {
                rng = RandomNumberGenerator.Create();

                randomCache = new byte[CacheSize];
            }
        }

        lock (rng)
        {
            while (count > 0)
            {
                if (cachedCount == 0)
                {
                    rng.GetBytes(randomCache);

                    cachedCount = CacheSize;
                }

                int chunk = count;

                if (chunk > cachedCount)
                {
                    chunk = cachedCount;
                }

                // Unused bytes start at CacheSize - cachedCount. Example: a request for 1500 bytes
                // with 300 cached takes 300 from index 724, refills and takes all 1024, then
                // refills again and takes 176 from index 0. A count of zero copies nothing.
                Array.Copy(randomCache, CacheSize - cachedCount, buffer, offset, chunk);

                count -= chunk;
                offset += chunk;
                cachedCount -= chunk;
            }
        }
    }

    /// <summary>
    /// Returns the length without leading zero bytes: {0,0,5,0} gives 2, and null or all-zero
    /// arrays give 0.
    /// </summary>
    public static int GetSignificantLength(byte[] buffer)
    {
        if (buffer == null)
        {
            return 0;
        }

        int length = buffer.Length;

        for (int i = 0; i < buffer.Length; i++)
        {
            if (buffer[i] != 0)
            {
                break;
            }

            length--;
        }

        return length;
    }

    public static bool ArrayEquals(byte[] first, byte[] second)
    {
        // Two null arrays also compare as unequal. Otherwise the lengths must match, and then each
        // byte must match.
        if (first == null || second == null)
        {
            return false;
        }

        if (first.Length != second.Length)
        {
            return false;
        }

        for (int i = 0; i < first.Length; i++)
        {
            if (first[i] != second[i])
            {
                return false;
            }
        }

        return true;
    }

    // Truncate leading zeros

    public static void TrimLeadingZeros(ref byte[] data)
    {
        // Example: {0,0,7,9} becomes {7,9}. Null or all-zero input becomes a single zero byte.
        int length = GetSignificantLength(data);

        if (length == 0)
        {
            data = new byte[1] {
                0x00
            };
            return;
        }

        byte[] trimmed = new byte[length];
        Array.Copy(data, data.Length - length, trimmed, 0, length);

        // The caller's original array is zeroed before the reference is replaced, so any other
        // holder of it sees only zeros. The all-zero path returns before this step and leaves the
        // original untouched.
        Array.Clear(data, 0, data.Length);

        data = trimmed;
    }
}
