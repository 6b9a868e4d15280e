/*
 * Shared MAC and sequence-number state for the record ciphers. Each record's MAC covers the 8-byte
 * sequence number followed by the record header and data. Subclasses call IncrementSequence once
 * per processed record.
 */
using System;
using System.Security.Cryptography;

using ComponentPro.Net;

internal abstract class MacRecordCipher : RecordCipher
{
    private readonly KeyedHashAlgorithm hmac;
    private readonly TlsSslProtocol version;
    /// <summary>
    /// Big-endian 64-bit counter. The getter hands out this live array, not a copy.
    /// </summary>
    private readonly byte[] sequenceNumber = new byte[8];

    protected MacRecordCipher(KeyedHashAlgorithm mac, TlsSslProtocol protocolVersion)
    {
        hmac = mac;
        version = protocolVersion;
    }

    public TlsSslProtocol Version
    {
        get { return version; }
    }

    public byte[] SequenceNumber
    {
        get { return sequenceNumber; }
    }

    public void IncrementSequence()
    {
		// Adds one with a carry from the last byte, so ...00 FF becomes ...01 00, and all 0xFF
		// wraps to zero.
		for (int i = 7; i >= 0; --i)
		{
			if (sequenceNumber[i] == 0xFF)
			{
				sequenceNumber[i] = 0;
			}
			else
			{
				++(sequenceNumber[i]);
				return;
			}
		}

        Array.Clear(sequenceNumber, 0, 8);
    }

    public byte[] ComputeMac(byte[] record, Int32 offset, Int32 length)
    {
// Resets the HMAC so that state from the previous record does not carry over.
hmac.Initialize();

        hmac.TransformBlock(sequenceNumber, 0, 8, sequenceNumber, 0);

        if (version >= TlsSslProtocol.TLS10)
        {
            hmac.TransformFinalBlock(record, offset, length);
        }
        else
        {
            // Before TLS10, the MAC takes the header's first byte, skips the next two, and resumes
            // at offset + 3 with the length field.
            hmac.TransformBlock(record, offset, 1, record, offset);
            hmac.TransformFinalBlock(record, offset + 3, length - 3);
        }

        return hmac.Hash;
    }

    public override void Clear()
    {
        hmac.Clear();

        base.Clear();
    }
}
