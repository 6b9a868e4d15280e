/*
 * Holds the state shared by the packet ciphers. Block size and alignment are both 8. The sequence
 * counter is kept both as a number and as four big-endian bytes for MAC input, and the random
 * padding pool starts empty.
 */
using System.Security.Cryptography;

namespace ComponentPro.Sftp.Sftp
{
	internal abstract partial class PacketCipherBase
	{
		protected readonly int _blockSize;
		protected int _randomPadIndex;
		protected readonly byte[] _sequenceBytes;
		protected byte[] _randomPad;
		protected uint _sequenceNumber;
		protected readonly ICryptoTransform _cipher;
		protected readonly int _macLength;
		protected readonly int _alignment;

		public PacketCipherBase()
		{
			_sequenceBytes = new byte[4];
			_randomPad = new byte[0];
			_blockSize = 8;
			_alignment = 8;
		}

		protected void IncrementSequence()
		{
			++_sequenceNumber;
			// Ripple carry: 00 00 00 FF becomes 00 00 01 00.
			if (++_sequenceBytes[3] == 0 && ++_sequenceBytes[2] == 0 && ++_sequenceBytes[1] == 0 && ++_sequenceBytes[0] == 0)
			{
				// do nothing
			}
		}

		public bool IsStreamMode
		{
			get
			{
				return (_cipher == null || _cipher.InputBlockSize == 1);
			}
		}

		public int BlockSize
		{
			get
			{
				return _blockSize;
			}
		}

		public uint SequenceNumber
		{
			get
			{
				return _sequenceNumber;
			}
		}
	}
}
