/*
 * Builds an outgoing protected record in place. The caller passes a record whose five-byte header
 * already holds the plaintext length. Process appends the MAC and, for block ciphers, adds padding
 * and an explicit IV for TLS11. It then encrypts everything after the header, writes the new
 * length into header bytes 3 and 4, and returns the total record size. The buffer must have room
 * after the plaintext for the MAC, the padding and the IV.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography;

using ComponentPro.Net;

internal class EncryptingRecordCipher : MacRecordCipher
{
    private readonly ICryptoTransform cipher;
    private readonly Boolean isBlockCipher;
    private readonly Int32 blockSize;

    public EncryptingRecordCipher(KeyedHashAlgorithm mac, ICryptoTransform transform, Boolean blockMode, TlsSslProtocol protocolVersion)
        : base(mac, protocolVersion)
    {
        cipher = transform;
        isBlockCipher = blockMode;
        blockSize = cipher.InputBlockSize;
    }

    public override bool IsStream
    {
        get { return !isBlockCipher; }
    }

    public override ICryptoTransform Transform
    {
        get { return cipher; }
    }

    public override Int32 Process(byte[] record, Int32 length)
    {
        // The MAC is taken first, over the header and plaintext exactly as the caller wrote them.
        byte[] mac = ComputeMac(record, 0, length);

        Int32 total;

        if (isBlockCipher)
        {
            // Padding makes the plaintext, the MAC and the count byte fill whole blocks. Example:
            // 16-byte blocks, 25 plaintext bytes and a 20-byte MAC give 46 % 16 = 14, so padding
            // is 2 and the total is 53, with 48 bytes encrypted.
            Int32 padding = (blockSize - (length - 5 + mac.Length + 1) % blockSize) % blockSize;

            total = length + mac.Length + 1 + padding;

            Array.Copy(mac, 0, record, length, mac.Length);

            switch (Version)
            {
                case TlsSslProtocol.SSL30:
                    // SSL30 padding bytes are random; only the final count byte is fixed.
                    CryptoUtil.FillRandom(record, length + mac.Length, padding);
                    record[length + mac.Length + padding] = (byte)padding;

                    break;

                case TlsSslProtocol.TLS11:
                    // Plaintext and MAC move one block right to make room for a random explicit IV
                    // after the header. The code then falls into the TLS10 padding step using the
                    // moved positions.
                    Array.Copy(record, 0x05, record, 0x05 + blockSize, length + mac.Length);

                    length += blockSize;
                    total += blockSize;

                    CryptoUtil.FillRandom(record, 0x05, blockSize);
                    goto case TlsSslProtocol.TLS10;

                case TlsSslProtocol.TLS10:
                    // Writes padding + 1 bytes, all equal to the padding count, the last one being
                    // the count byte.
                    for (Int32 i = 0; i <= padding; ++i)
                    {
                        record[length + mac.Length + i] = (byte)padding;
                    }

                    break;
            }

            cipher.TransformBlock(record, 5, total - 5, record, 5);
        }
        else
        {
            total = length + mac.Length;
            // With a stream cipher, the plaintext and then the separate MAC array go through the
            // transform in two calls, so the encrypted MAC lands right behind the encrypted
            // plaintext.
            cipher.TransformBlock(record, 5, length - 5, record, 5);
            cipher.TransformBlock(mac, 0, mac.Length, record, length);
        }

        record[0x03] = (byte)((total - 5) / 0x100);
        record[0x04] = (byte)((total - 5) % 0x100);

        IncrementSequence();

        return total;
    }

    public override void Clear()
    {
        cipher.Dispose();

        base.Clear();
    }
}
