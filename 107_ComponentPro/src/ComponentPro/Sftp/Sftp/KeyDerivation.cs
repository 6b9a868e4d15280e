using System;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Sftp.Sftp
{
	internal partial class KeyDerivation
	{
		private readonly byte[] _letterAndSessionId;
		private readonly byte[] _secretAndHash;

		/// <summary>
		/// Each round hashes the secret-and-hash prefix followed first by the letter and session
		/// id, then by all key bytes produced so far, until length bytes are filled; with a 20-byte digest,
		/// 40 bytes takes two rounds.
		/// </summary>
		public byte[] DeriveKey(char letter, int length)
		{
			if (letter < 'A' || letter > 'Z')
			{
				throw new ArgumentOutOfRangeException("X");
			}
			if (length < 0)
			{
				throw new ArgumentOutOfRangeException("length");
			}
			byte[] key = new byte[length];
			int offset = 0;
			// Byte 0 of the shared buffer is overwritten per call, so calls for different letters
			// must not overlap.
			_letterAndSessionId[0] = (byte)letter;
			byte[] input = _letterAndSessionId;
			while (length > 0)
			{
				_hash.Update(_secretAndHash, 0, _secretAndHash.Length);
				_hash.Update(input, 0, input == key ? offset : input.Length);
				byte[] digest = _hash.Final();
				int count = Math.Min(digest.Length, length);
				Array.Copy(digest, 0, key, offset, count);
				offset += count;
				length -= count;
				input = key;
				_hash.Reset();
			}
			return key;
		}
	}
}
