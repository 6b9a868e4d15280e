/*
 * Frames an outgoing SSH message into a packet. It writes a placeholder header, the payload
 * (compressed or not) and padding, then fills in the length and padding bytes. When a cipher is
 * set, it MACs the plaintext with the sequence number, encrypts in place and appends the MAC. It
 * returns the bytes added from the start index.
 */
using System;

namespace ComponentPro.Sftp.Sftp
{
	internal class OutgoingPacketCipher : PacketCipherBase
	{
		public OutgoingPacketCipher()
		{
		}

		public int Encode(SshMessage message, SshPacket packet, SshCompressor compressor)
		{
			int start = packet.Index;
			packet.Write(0);
			packet.WriteByte(0);
			if (compressor != null)
			{
				try
				{
					compressor.Compress(message, packet);
				}
				catch (Exception error)
				{
					throw new SshException(false, SshDisconnectReason.ByApplication, "Error while compressing data packet.", error);
				}
			}
			else
			{
				message.WriteTo(packet);
			}
			int length = packet.Index - start;
			if (length >= 35000)
			{
				throw new SshException(false, SshDisconnectReason.ByApplication, "Outgoing packet is too long.");
			}
			// Pads up to the next block multiple with at least 4 bytes: 21 bytes with block 8
			// gives 3, which is raised to 11, for a total of 32.
			int padding = _blockSize * ((length + _blockSize - 1) / _blockSize) - length;
			if (padding < 4)
			{
				padding += _blockSize;
			}
			if (_cipher != null)
			{
				// The random pool is refilled with _alignment * 256 bytes whenever the remaining
				// bytes cannot cover this padding.
				if (_randomPadIndex + padding > _randomPad.Length)
				{
					_randomPad = ComponentPro.Security.Cryptography.SecuritySettings.GetRandomBytes(_alignment * 256);
					_randomPadIndex = 0;
				}
				packet.Write(_randomPad, _randomPadIndex, padding);
				_randomPadIndex += padding;
			}
			else
			{
				packet.WritePadding(padding);
			}
			length += padding;
			byte[] buffer = packet.GetBuffer();
			int packetLength = length - 4;
			// Only two length bytes are set; the 35000 limit keeps the length below 65536, so
			// bytes 0 and 1 stay zero.
			buffer[start + 2] = (byte)((packetLength >> 8) & 0xff);
			buffer[start + 3] = (byte)((packetLength >> 0) & 0xff);
			buffer[start + 4] = (byte)padding;
			if (_cipher != null)
			{
				_mac.Reset();
				_mac.Update(_sequenceBytes, 0, 4);
				_mac.Update(buffer, start, length);
				_cipher.TransformBlock(buffer, start, length, buffer, start);
				packet.Write(_mac.Final());
				length += _macLength;
			}
			IncrementSequence();
			return length;
		}
	}
}
