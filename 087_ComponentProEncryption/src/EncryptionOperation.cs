/*
 * Holds a block size and a key size, which default to 65536 and 128, with setters that reject
 * values outside their allowed sets.
 */
using System;

namespace ComponentPro.Encryption
{
    internal class EncryptionOperation
    {
        public EncryptionOperation()
        {
            this.BlockSize = 65536;
            this.KeySize = 128;
        }

        /// <summary>
        /// Runs the default constructor first, so KeySize still gets 128 before BlockSize is
        /// overridden.
        /// </summary>
        internal EncryptionOperation(int blockSize)
            : this()
        {
            this.BlockSize = blockSize;
        }

        public int BlockSize
        {
            get
            {
                return _blockSize;
            }

            set
            {
                // Checking is left to XorCryptStream.ThrowIfLessThan, and the field is assigned
                // only if that call returns.
                XorCryptStream.ThrowIfLessThan(value, "value");
                this._blockSize = value;
            }
        }

        public int KeySize
        {
            get
            {
                return _keySize;
            }

            set
            {
                // Only 128, 192 and 256 are accepted. Any other value throws and leaves the
                // previous size in place.
                switch (value)
                {
                    case 128:
                    case 192:
                    case 256:
                        this._keySize = value;
                        break;
                    default:
                        throw new System.ArgumentOutOfRangeException("value", "The key size must be 128, 192, or 256.");
                }
            }
        }

        private int _blockSize;
        private int _keySize;
    }
}
