/*
 * Holds a processing block size and a key size with validation; the block size defaults to 64 *
 * 1024 and is checked by Validations, and the key size accepts only 128, 192 or 256.
 */
using System;
using System.Security.Cryptography;

namespace ComponentPro.Security.Cryptography {
	class BlockCipherParameters {
		private int blockSize;
		private int keySize;

		public BlockCipherParameters () {
			BlockSize = 64 * 1024;
			KeySize = 128;
		}

		/// <summary>
		/// The default constructor runs first, so KeySize starts at 128 and the given block size
		/// replaces the default.
		/// </summary>
		internal BlockCipherParameters ( int blockSize )
			: this () {
			BlockSize = blockSize;
		}

		public int BlockSize {
			get { return blockSize; }
			set {
				Validations.CheckProcessingBlockSize ( value, "value" );
				blockSize = value;
			}
		}

		public int KeySize {
			get { return keySize; }
			set {
				switch ( value ) {
					case 128:
					case 192:
					case 256:
						keySize = value;
						break;
					default:
						throw new ArgumentOutOfRangeException ( "value", "The key size must be 128, 192, or 256." );
				}
			}
		}
	}
}
