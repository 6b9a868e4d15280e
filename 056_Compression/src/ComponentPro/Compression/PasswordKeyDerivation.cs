/*
 * Holds the state for producing key bytes from a password, salt and iteration count in 20-byte
 * blocks: a buffer, a block counter that starts at 1, and start and end indexes into that buffer.
 * Setting IterationCount or Salt, or calling Reset, returns this state to its start through
 * Initialize. Bytes drawn afterwards therefore begin again from the first block.
 */
using System;
namespace ComponentPro.Compression
{
    internal class PasswordKeyDerivation
    {
        private const int BlockSize = 20;

        private int iterationCount;

        private byte[] salt;

        private uint blockIndex;

        private byte[] buffer;

        private int startIndex;

        private int endIndex;

        public PasswordKeyDerivation(string password, int saltSize, int iterations)
        {
            if (saltSize < 0)
            {
                throw new ArgumentOutOfRangeException("saltSize");
            }

            throw new NotSupportedException("Not yet supported");
        }

        public PasswordKeyDerivation(string password, byte[] salt, int iterations)
        {
            throw new NotSupportedException("Not yet supported");
        }

        /// <summary>
        /// Returns the four bytes of value most significant first; e.g. 1 gives 00 00 00 01. On a
        /// little-endian machine that is the reversed array, and on a big-endian machine it is the
        /// BitConverter output unchanged.
        /// </summary>
        private byte[] ToBigEndianBytes(uint value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            byte[] reversed = new byte[] { bytes[3], bytes[2], bytes[1], bytes[0] };
            if (!BitConverter.IsLittleEndian)
            {
                return bytes;
            }

            return reversed;
        }

        public byte[] GetBytes(int count)
        {
            throw new NotSupportedException("Not yet supported");
        }

        private void Initialize()
        {
            // The old buffer is zeroed before it is replaced, so previously produced bytes do not
            // stay in that array.
            if (buffer != null)
            {
                Array.Clear(buffer, 0, buffer.Length);
            }

            buffer = new byte[20];
            blockIndex = (uint)1;
            endIndex = startIndex = 0;
        }

        public void Reset()
        {
            Initialize();
        }

        public int IterationCount
        {
            get
            {
                return iterationCount;
            }

            set
            {
                // Zero or negative counts are rejected; a valid value also restarts the output
                // through Initialize.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                iterationCount = value;
                Initialize();
            }
        }

        public byte[] Salt
        {
            get
            {
                return (byte[])salt.Clone();
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                salt = (byte[])value.Clone();
                Initialize();
            }
        }
    }
}
