/*
 * EncryptionFormat holds a block size, checked by EncryptionStream.ValidateBlockSize, and a key
 * size limited to 128, 192 or 256 bits, with defaults of 65536 and 128.
 */
using System;

namespace ComponentPro.Encryption
{
    sealed class EncryptionFormat
    {
        private int blockSize;
        private int keySize;

        public EncryptionFormat()
        {
            BlockSize = 65536;
            KeySize = 128;
        }

        /// <summary>
        /// this() runs first, so KeySize starts at 128 and the default block size is validated,
        /// then replaced by blockSize.
        /// </summary>
        internal EncryptionFormat(int blockSize) : this()
        {
            BlockSize = blockSize;
        }

        public int BlockSize
        {
            get { return blockSize; }
            set
            {
                EncryptionStream.ValidateBlockSize(value, "value");
                blockSize = value;
            }
        }

        public int KeySize
        {
            get { return keySize; }
            set
            {
                switch (value)
                {
                    case 128:
                    case 192:
                    case 256:
                        keySize = value;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value", "The key size must be 128, 192, or 256."
                        );
                }
            }
        }
    }
}
