/*
 * Computes the per-packet MAC for an SSH cipher. Each ComputeMac call increments a sequence number
 * carried over from the previous cipher. It feeds that number, big-endian, to the MAC ahead of the
 * packet bytes. Subclasses encode the packets, while this class supplies the block size and MAC
 * length and disposes the MAC and transform on Close.
 */
using System;
using System.Security.Cryptography;

namespace ComponentPro.Net
{
	internal abstract class SshMacPacketCipher : SshPacketCipher
	{
		public SshMacPacketCipher(SshPacketCipher previous, c_KP mac, ICryptoTransform transform)
		{
			this._sequenceNumber = previous.SequenceNumber;
			this._mac = mac;
			// This is _mac.c_KJB divided by 8, so a c_KJB of 256 gives a MAC length of 32.
			this._macLength = this._mac.c_KJB / 8;
			// The block size is never below 8: an InputBlockSize of 1 gives 8, while 16 stays 16.
			this._blockSize = Math.Max(8, transform.InputBlockSize);
			this._transform = transform;
		}

		public override int BlockSize
		{
			get
			{
				return this._blockSize;
			}
		}

		public override int MacLength
		{
			get
			{
				return this._macLength;
			}
		}

		public override uint SequenceNumber
		{
			get
			{
				return this._sequenceNumber;
			}
		}

		public byte[] ComputeMac(byte[] data, int offset, int count)
		{
			// The number is incremented before use, so the first MAC after construction uses
			// previous.SequenceNumber + 1. A value of 0x01020304 is written as the bytes 01 02 03
			// 04.
			this._sequenceNumber += 1u;
			this._sequenceBytes[0] = (byte)(this._sequenceNumber >> 24 & 255u);
			this._sequenceBytes[1] = (byte)(this._sequenceNumber >> 16 & 255u);
			this._sequenceBytes[2] = (byte)(this._sequenceNumber >> 8 & 255u);
			this._sequenceBytes[3] = (byte)(this._sequenceNumber & 255u);
			this._mac.c_AZA();
			// The four sequence bytes must reach the MAC before the data range, after the c_AZA
			// call.
			this._mac.c_CZA(this._sequenceBytes, 0, 4);
			this._mac.c_CZA(data, offset, count);
			return this._mac.c_BJB();
		}

		public override void Close()
		{
			this._mac.Dispose();
			this._transform.Dispose();
			base.Close();
		}

		private uint _sequenceNumber;

		private readonly c_KP _mac;

		private readonly int _macLength;

		private readonly byte[] _sequenceBytes = new byte[4];

		private readonly ICryptoTransform _transform;

		private readonly int _blockSize;
	}
}
