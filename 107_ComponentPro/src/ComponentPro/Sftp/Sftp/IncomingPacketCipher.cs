/*
 * Checks and decrypts incoming SSH binary packets in two steps. DecryptHeader decrypts and
 * validates the first block and returns how many bytes the whole packet occupies. DecryptBody
 * takes that count, decrypts the rest, checks the MAC and returns the payload length. The MAC runs
 * across both calls, so they must be paired in that order for each packet.
 */
using System;

namespace ComponentPro.Sftp.Sftp
{
	internal class IncomingPacketCipher : PacketCipherBase
	{
		public IncomingPacketCipher()
		{
		}

		/// <summary>
		/// The result counts the length field and the MAC. For example, a length field of 28 gives
		/// 32, which passes the multiple-of-8 check, and the MAC length is then added.
		/// </summary>
		public int DecryptHeader(SshPacket packet)
		{
			if (_cipher != null)
			{
				_mac.Reset();
				_mac.Update(_sequenceBytes, 0, 4);
				byte[] buffer = packet.GetBuffer();
				int index = packet.Index;
				_cipher.TransformBlock(buffer, index, _blockSize, buffer, index);
				_mac.Update(buffer, index, _blockSize);
			}
			// Byte 0 must be zero, so only the low three bytes carry the length.
			if (packet[0] != 0)
			{
				throw new SshException(true, SshDisconnectReason.ProtocolError, "Broken packet - bad length.");
			}
			int length = packet[1] * (1 << 16) + packet[2] * (1 << 8) + packet[3];
			if (length == 0)
			{
				throw new SshException(false, SshDisconnectReason.ProtocolError, "Broken packet - zero length.");
			}
			length += 4;
			if (length % _alignment != 0)
			{
				throw new SshException(false, SshDisconnectReason.ProtocolError, "Broken packet - not a multiple of block length");
			}
			int padding = packet[4];
			if (padding < 4)
			{
				throw new SshException(false, SshDisconnectReason.ProtocolError, "Broken packet - insufficient padding.");
			}
			if (length - 5 < padding)
			{
				throw new SshException(false, SshDisconnectReason.ProtocolError, "Broken packet - padding too long.");
			}
			// The sequence advances here, after the MAC has already taken the old number.
			IncrementSequence();
			return length + _macLength;
		}

		public int DecryptBody(SshPacket packet, int length)
		{
			if (_cipher != null)
			{
				byte[] buffer = packet.GetBuffer();
				int index = packet.Index + _blockSize;
				int count = length - _blockSize - _macLength;
				if (count > 0)
				{
					_cipher.TransformBlock(buffer, index, count, buffer, index);
				}
				_mac.Update(buffer, index, count);
				byte[] mac = _mac.Final();
				for (int i = 0; i < _macLength; ++i)
				{
					if (mac[i] != packet[length - _macLength + i])
					{
						throw new SshException(false, SshDisconnectReason.MacError, "Message authentication code does not match.");
					}
				}
			}
			int padding = packet[4];
			// With 52 bytes, a 20-byte MAC and padding 6, the payload is 52 - 5 - 6 - 20 = 21
			// bytes.
			return length - 5 - padding - _macLength;
		}
	}
}
