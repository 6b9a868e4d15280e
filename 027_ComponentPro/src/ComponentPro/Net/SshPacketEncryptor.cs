/*
 * Builds outgoing SSH binary packets. EncodePacket optionally compresses the payload, then writes
 * the length, padding length, payload and padding. It appends the MAC from the base class and
 * encrypts the packet in place. The compressing flag and the sequence number come from the
 * previous cipher given to the constructor, and both decode methods throw NotSupportedException.
 */
using System;
using System.Security.Cryptography;

namespace ComponentPro.Net
{
	internal class SshPacketEncryptor : SshMacPacketCipher
	{
		public SshPacketEncryptor(SshPacketCipher previous, c_KP mac, ICryptoTransform transform, bool useCompression) : base(previous, mac, transform)
		{
			this._encryptor = transform;
			this._macSize = mac.c_KJB / 8;
			this._paddingBlockSize = Math.Max(this._encryptor.InputBlockSize, 8);
			if (useCompression)
			{
				this._compressor = new c_WF();
				SshPacketEncryptor previousEncryptor = previous as SshPacketEncryptor;
				if (previousEncryptor != null)
				{
					// Only the compressing flag carries over; the compressor and _headerWritten
					// start fresh, so this cipher's first compressed packet writes the two fixed
					// bytes again.
					this._compressing = previousEncryptor._compressing;
				}
			}
		}

		public override void EnableCompression()
		{
			// Without a compressor, created only when useCompression was true, this call has no
			// effect.
			if (this._compressor != null)
			{
				this._compressing = true;
			}
		}

		public override int DecodeHeader(byte[] data)
		{
			throw new NotSupportedException();
		}

		public override int DecodePacket(byte[] data, out byte[] packet)
		{
			throw new NotSupportedException();
		}

		public override int EncodePacket(byte[] data, int count, byte[] packet)
		{
			if (this._compressing)
			{
				try
				{
					this._compressor.c_B3B(data, 0, count, c_CG.B);
					if (!this._headerWritten)
					{
						packet[5] = 120;
						packet[6] = 156;
						count = this._compressor.c_CZA(packet, 7, packet.Length - 7);
						count += 2;
						this._headerWritten = true;
					}
					else
					{
						count = this._compressor.c_CZA(packet, 5, packet.Length - 5);
					}
					if (this._compressor.c_EM != c_DG.A)
					{
						throw new SecureShellException(c_GF.B, "Error while compressing data.", new InvalidOperationException("Compressed block size too long."));
					}
				}
				catch (Exception ex)
				{
					throw new SecureShellException(c_GF.B, "Error while compressing data.", ex);
				}
			}
			else
			{
				Array.Copy(data, 0, packet, 5, count);
			}
			// The total length before the MAC is a multiple of the block size that covers the 5
			// header bytes and the payload. With count 10 and block size 8 this gives 16 with
			// padding 1. That is below 4, so it becomes 24 with padding 9 and a length field of
			// 20.
			int num = ((count + 5 - 1) / this._paddingBlockSize + 1) * this._paddingBlockSize;
			int num2 = num - count - 5;
			if (num2 < 4)
			{
				num += this._paddingBlockSize;
				num2 += this._paddingBlockSize;
			}
			int num3 = count + num2 + 1;
			// The two upper length bytes are always written as zero, so 65535 is the largest
			// length that fits.
			if (num3 > 65535)
			{
				throw new SecureShellException(c_GF.D, string.Format("Attempt to send a packet that is too long - {0} bytes.", num3));
			}
			packet[0] = 0;
			packet[1] = 0;
			packet[2] = (byte)(num3 >> 8);
			packet[3] = (byte)(num3 & 255);
			packet[4] = (byte)num2;
			c_EJ.c_HJB(packet, count + 5, num2);
			// The MAC covers the plaintext num bytes and is stored right after them. Only those
			// num bytes are encrypted, so packet must hold num plus the MAC size.
			byte[] array = base.ComputeMac(packet, 0, num);
			array.CopyTo(packet, num);
			this._encryptor.TransformBlock(packet, 0, num, packet, 0);
			return num + this._macSize;
		}

		public override void Close()
		{
			this._encryptor.Dispose();
			base.Close();
		}

		private ICryptoTransform _encryptor;

		private int _paddingBlockSize;

		private int _macSize;

		private bool _compressing;

		private readonly c_WF _compressor;

		private bool _headerWritten;
	}
}
