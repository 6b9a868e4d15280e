/*
 * Decrypts one received record in place and checks its MAC. The record starts with a five-byte
 * header whose bytes 3 and 4 hold the length. Process decrypts everything after the header and
 * strips block padding and, from TLS11 on, the leading explicit IV. It then rewrites the header
 * length to the plaintext size, recomputes the MAC through MacRecordCipher and returns the offset
 * where the MAC begins, which is header plus plaintext.
 */
using System;
using System.Security.Cryptography;

using ComponentPro.Net;

internal class DecryptingRecordCipher : MacRecordCipher
{
    private readonly ICryptoTransform cipher;
    private readonly Int32 macSize;
    private readonly Boolean isBlockCipher;
    private readonly Int32 blockSize;

    public DecryptingRecordCipher(KeyedHashAlgorithm mac, ICryptoTransform transform, Boolean blockMode, TlsSslProtocol protocolVersion)
        : base(mac, protocolVersion)
    {
        cipher = transform;
        macSize = mac.HashSize / 8;
        blockSize = cipher.InputBlockSize;
        isBlockCipher = blockMode;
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
        try
        {
            // Decryption runs in place over everything after the header, and any failure from the
            // transform becomes a DecryptionFailed alert.
            cipher.TransformBlock(record, 5, length - 5, record, 5);
        }
        catch (Exception exp)
        {
            throw new TlsException(AlertDescription.DecryptionFailed, exp);
        }

        Int32 dataLength = length - macSize;
        Boolean invalid = false;

        if (isBlockCipher)
        {
            // The last byte gives the padding count. Example with a 20-byte MAC: length 53 and
            // padding byte 2 give dataLength 53 - 20 - 3 = 30, that is 25 plaintext bytes after
            // the header.
            Byte padding = record[length - 1];
            dataLength -= padding + 1;

            if (dataLength < 5)
            {
                throw new TlsException(AlertDescription.BadRecordMac);
            }
            else if (Version >= TlsSslProtocol.TLS10)
            {
                // Every padding byte, including the count byte itself, must equal the count. A
                // mismatch only sets invalid, so the MAC is still computed and both failures end
                // in the same BadRecordMac alert.
                for (Int32 j = dataLength + macSize; j < length; ++j)
                {
                    if (record[j] != padding)
                    {
                        invalid = true;
                    }
                }
            }

            // From TLS11 on, the first block after the header is an explicit IV, and the plaintext
            // and MAC are shifted left over it. With 16-byte blocks, length 69 and padding 2 give
            // 46 - 16 = 30.
            if (Version >= TlsSslProtocol.TLS11)
            {
                dataLength -= blockSize;

                if (dataLength < 5)
                {
                    throw new TlsException(AlertDescription.BadRecordMac);
                }

                Array.Copy(record, 5 + blockSize, record, 5, dataLength - 5 + macSize);
            }
        }

        // The header must carry the plaintext length before ComputeMac runs, because the MAC
        // covers the header.
        record[3] = (byte)((dataLength - 5) / 256);
        record[4] = (byte)((dataLength - 5) % 256);

        Byte[] expectedMac = ComputeMac(record, 0, dataLength);

        for (Int32 i = 0; i < macSize; ++i)
        {
            if (record[dataLength + i] != expectedMac[i])
            {
                invalid = true;
            }
        }

        if (invalid)
        {
            throw new TlsException(AlertDescription.BadRecordMac);
        }

        // The sequence number advances only for a record that passed both checks.
        IncrementSequence();

        return dataLength;
    }

    public override void Clear()
    {
        cipher.Dispose();

        base.Clear();
    }
}
