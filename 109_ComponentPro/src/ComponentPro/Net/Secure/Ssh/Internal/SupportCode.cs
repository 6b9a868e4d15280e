using System;
using System.Security.Cryptography;
using ComponentPro.Net;

namespace ComponentPro.Net.Secure.Ssh.Internal
{
  internal class SshException : Exception
  {
    public SshException(string message) : base(message) { }
  }

	/// <summary>
	/// Implements ssh-2 key derivation functions.
	/// </summary>
  internal partial class KeyDeriver
  {
    private readonly byte[] sessionId;
    private readonly byte[] kBlock;

		/// <summary>
		/// Derives a key/iv from shared key K, hash H, series number and
		/// current sessionId as if it is specified in the ssh-2 document.
		/// </summary>
    public byte[] DeriveBytes(char series, int length)
    {
      // Series letters are single uppercase characters, such as 'A' for the first derived value.
      if (series < 'A' || series > 'Z') {
        throw new ArgumentOutOfRangeException("X");
      }
      if (length < 0) {
        throw new ArgumentOutOfRangeException("length");
      }
      byte[] keyData = new byte[length];
      int index = 0;
      // The first byte of the session buffer is overwritten with the series letter before hashing.
      sessionId[0] = (byte) series;
      byte[] input = sessionId;
      // Each round hashes K and the previous output, extending the key until length bytes are
      // filled; e.g. 40 bytes from a 20-byte hash takes two rounds.
      while (length > 0) {
        hash.TransformBlock(kBlock, 0, kBlock.Length);
        hash.TransformBlock(input, 0, input.Length);
        byte[] output = hash.GetFinalHashCode();
        int delta = Math.Min(output.Length, length);
        Array.Copy(output, 0, keyData, index, delta);
        index += delta;
        length -= delta;
        input = output;
        hash.Initialize();
      }
      return keyData;
    }
  }

	/// <summary>
	/// Decrypts incoming packets and checks their length, padding and message authentication code.
	/// </summary>
  internal class ClCompressor : PacketHelper
  {
    public ClCompressor()
    { }

    /// <summary>
    /// Decrypts and hashes only the first block so the length field can be read before the rest of
    /// the packet arrives.
    /// </summary>
    public int Unprotect(Packet buffer)
    {
      if (encryptor != null) {
        mac.Initialize();
        mac.TransformBlock(sequenceNumberBytes, 0, 4);
        byte[] rawData = buffer.GetBuffer();
        int position = buffer.Index;
        encryptor.TransformBlock(rawData, position, blockLength, rawData, position);
        mac.TransformBlock(rawData, position, blockLength);
      }
      if (buffer[0] != 0) {
        throw new SecureSessionException(true, SecureSessionExceptionState.Error, "Broken packet - bad length.");
      }
      // The top length byte must be zero, limiting packet length to 24 bits.
      int length = buffer[1] * 65536 + buffer[2] * 256 + buffer[3];
      if (length == 0) {
        throw new SecureSessionException(false, SecureSessionExceptionState.Error, "Broken packet - zero length.");
      }
      // Length plus its four bytes must fill whole cipher blocks, e.g. 28 + 4 = 32 for 8-byte
      // blocks.
      length += 4; // include length in length count
      if ((length % blockSize) != 0) {
        throw new SecureSessionException(false, SecureSessionExceptionState.Error, "Broken packet - not a multiple of block length");
      }
      int padBytes = buffer[4];
      // At least four bytes of padding are required, and padding must fit in the packet after the
      // length and padding-length bytes, so the payload length is never negative.
      if (padBytes < 4) {
        throw new SecureSessionException(false, SecureSessionExceptionState.Error, "Broken packet - insufficient padding.");
      }
      if (length - 5 < padBytes) {
        throw new SecureSessionException(false, SecureSessionExceptionState.Error, "Broken packet - padding too long.");
      }
      IncrementSequenceNumber();
      // Returns the total bytes to receive, including the authentication code that follows the
      // packet.
      return length + macLength;
    }

    /// <summary>
    /// Decrypts the rest after the first block, then compares the authentication code byte by byte
    /// before the payload is used.
    /// </summary>
    public int Decompress(Packet buffer, int length)
    {
      if (encryptor != null) {
        // Decrypt remainder of packet
        byte[] rawData = buffer.GetBuffer();
        int count = buffer.Index + blockLength;
        int bytesToCrypt = length - blockLength - macLength;
        if (bytesToCrypt > 0) {
          encryptor.TransformBlock(rawData, count, bytesToCrypt, rawData, count);
        }
        // Check mac
        mac.TransformBlock(rawData, count, bytesToCrypt);
        byte[] macCode = mac.GetFinalHashCode();
        for (int i = 0; i < macLength; i++) {
          if (macCode[i] != buffer[length - macLength + i]) {
            throw new SecureSessionException(false, SecureSessionExceptionState.IntegrityError, "Message authentication code does not match.");
          }
        }
      }
      int padBytes = buffer[4];
      // Payload length is the packet minus the five header bytes, the padding and the code, e.g.
      // 32 - 5 - 6 - 0 = 21.
      length = length - 5 - padBytes - macLength;
      return length;
    }
  }

	/// <summary>
	/// Builds outgoing packets: compression, padding, message authentication and encryption.
	/// </summary>
  internal class SrvCompressor : PacketHelper
  {
    public SrvCompressor()
    { }

		/// <summary>
		/// Pads and applies compression to the packet specified by buffer, which is length bytes long and starts at sender's specified position.
		/// </summary>
		/// <returns>New length of packet.</returns>
    public int Compress(SshMessage messageBuffer, Packet buffer, Compressor compressor)
    {
      int position = buffer.Index;
      // Add a placeholder packet length and full padding length
      buffer.Add(0);
      buffer.Add((byte) 0);
      // Pack
      if (compressor != null) {
        try {
          compressor.Compress(messageBuffer, buffer);
        } catch(Exception x) {
          throw new SecureSessionException(false, SecureSessionExceptionState.OperationFailure, "Error while compressing data packet.", x);
        }
      } else {
        messageBuffer.SerializeTo(buffer);
      }
      // Calculate length without padding
      int length = buffer.Index - position;
      // Outgoing packets of 35000 bytes or more are refused before padding.
      const int maxLength = 35000;
      if (length >= maxLength) {
        throw new SecureSessionException(false, SecureSessionExceptionState.OperationFailure, "Outgoing packet is too long.");
      }
      // Pad packet
      int padLength = blockLength * ((length + blockLength - 1) / blockLength) - length;
      if (padLength < 4) {
        padLength += blockLength;
      }
      if (encryptor != null) {
				// precalculated packet of random bytes
				if (randomBytePos + padLength > randomBytes.Length) {
					randomBytes = ComponentPro.Security.Cryptography.SecuritySettings.GetRandomBytes(blockSize * 256);
					randomBytePos = 0;
				}
				// Add precalculated random bytes
        buffer.Add(randomBytes, randomBytePos, padLength);
				randomBytePos += padLength;
      } else {
        buffer.AddPadding(padLength);
      }
      // Recalculate length with padding
      length += padLength;
      byte[] rawData = buffer.GetBuffer();
      // Add packet length information
      int packetLength = length - 4;
      // Only the low two length bytes are written, valid because length stays below 35000.
      rawData[position + 2] = (byte) (packetLength >> 8);
      rawData[position + 3] = (byte) (packetLength & 0xff);
      rawData[position + 4] = (byte) (padLength);
      if (encryptor != null) {
        // Calculate packet hash for message authentication
        mac.Initialize();
        mac.TransformBlock(sequenceNumberBytes, 0, 4);
        mac.TransformBlock(rawData, position, length);
        // Encrypt packet
        encryptor.TransformBlock(rawData, position, length, rawData, position);
        buffer.Add(mac.GetFinalHashCode());
        length += macLength;
      }
      IncrementSequenceNumber();
      return length;
    }
  }

	/// <summary>
	/// Holds the shared state of packet readers and writers.
	/// </summary>
  internal abstract partial class PacketHelper
  {
    protected readonly int blockLength;
    protected int randomBytePos;
    protected readonly byte[] sequenceNumberBytes;
    protected byte[] randomBytes;
    protected uint sequenceNumber;
    protected readonly ICryptoTransform encryptor;
    protected readonly int macLength;
    protected readonly int blockSize;

    public PacketHelper()
		{ 
			sequenceNumberBytes = new byte[4];
			randomBytes = new byte[0];
			blockLength = 8;
			blockSize = 8;
		}

    protected void IncrementSequenceNumber()
    {
      sequenceNumber++;
      // Keeps the big-endian byte copy equal to the counter, carrying into higher bytes on wrap.
      if (++sequenceNumberBytes[3] == 0) {
        if (++sequenceNumberBytes[2] == 0) {
          if (++sequenceNumberBytes[1] == 0) {
            sequenceNumberBytes[0]++;
          }
        }
      }
    }

    public bool IsPlain
    {
      get {
        return encryptor == null || encryptor.InputBlockSize == 1;
      }
    }

    public int HeaderSize
    {
      get {
        return blockLength;
      }
    }

    public uint IncomingPacket
    {
      get {
        return sequenceNumber;
      }
    }
  }

  internal abstract class HostKeyVerifier
  {
    public abstract bool Verify(SecureShellPublicKey key);
  }

  internal abstract class SshService
  {
    public abstract SshChannel[] GetChannels();

    protected internal abstract void Attach(SshTransport transport);

    protected internal abstract void HandleMessage(PacketType messageType, Packet buffer);

    protected internal abstract void Close();

    public abstract string Name
    {
      get;
    }
  }
}
