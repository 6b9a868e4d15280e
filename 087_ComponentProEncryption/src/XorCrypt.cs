/*
 * Encrypts and decrypts a run of bytes with AES in a tweaked mode like XTS: each 16-byte block is
 * XORed with a tweak, transformed with the seed key, and XORed with the tweak again. The first
 * tweak is the caller's 16-byte value, or a position turned into one, encrypted under the password
 * key. Each later block's tweak is the previous one doubled in GF(2^128). Tweaks are generated up
 * to 4096 bytes at a time into a shared copy buffer. A trailing partial block is handled by
 * ciphertext stealing, so the output is as long as the input.
 */
using System;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Encryption
{
    internal sealed class XorCrypt : IDisposable
    {
        /// <summary>
        /// AES block size in bytes. It is also the required length of the tweak input and the
        /// smallest data length accepted.
        /// </summary>
        internal const int inputBufferLength = 16;
        /// <summary>
        /// Low byte of the GF(2^128) reduction polynomial, applied when doubling a tweak overflows
        /// bit 127.
        /// </summary>
        private const int reductionPolynomial = 135;
        /// <summary>
        /// Size of _copyBuffer, so at most 256 tweaks are generated per pass.
        /// </summary>
        private const int bufferLength = 4096;

        /// <summary>
        /// Keyed with seed. Its encryptor and decryptor transform the data blocks.
        /// </summary>
        private readonly FileProtectionSymmetricAlgorithm _symmetricAlgorithmForward;
        /// <summary>
        /// Keyed with password. Only its encryptor, _vector, is used, to encrypt the first tweak.
        /// </summary>
        private readonly FileProtectionSymmetricAlgorithm _symmetricAlgorithmReverse;
        private ICryptoTransform _symmetricAlgorithmForwardTransform;
        private ICryptoTransform _symmetricAlgorithmReverseTransform;
        /// <summary>
        /// Holds the tweaks for the current chunk and is reused across calls, so one instance must
        /// not run two operations at once.
        /// </summary>
        private readonly byte[] _copyBuffer;
        private readonly ICryptoTransform _vector;

        #region Constructors

        /// <include file='Doc/XorCrypt.xml' path='//Constructors/New[@key="byte[] byte[] "]/*'/>
        public XorCrypt(byte[] seed, byte[] password)
        {
            this._copyBuffer = new byte[XorCrypt.bufferLength];
            // ECB with no padding lets TransformBlock handle many independent 16-byte blocks in
            // one call. The tweak XORs make equal blocks at different positions come out
            // different.
            this._symmetricAlgorithmForward = new FileProtectionSymmetricAlgorithm(CryptoTransformMode.AesCBC)
            {
                Mode = CipherMode.ECB,
                Padding = PaddingMode.None
            };
            FileProtectionSymmetricAlgorithm symmetricAlgorithmForward = this._symmetricAlgorithmForward;
            symmetricAlgorithmForward.SetKey(seed);
            this._symmetricAlgorithmReverse = new FileProtectionSymmetricAlgorithm(CryptoTransformMode.AesCBC)
            {
                Mode = CipherMode.ECB,
                Padding = PaddingMode.None
            };
            FileProtectionSymmetricAlgorithm symmetricAlgorithmReverse = this._symmetricAlgorithmReverse;
            symmetricAlgorithmReverse.SetKey(password);
            this._vector = this._symmetricAlgorithmReverse.CreateEncryptor();
        }

        #endregion
        #region Methods
        internal void Decrypt(byte[] valueXor, byte[] source, int filePosition, int length, byte[] buffer, int bufferPosition)
        {
            // The tweak input must be exactly 16 bytes, and the data must be at least one block
            // long, because stealing needs a full block to borrow from.
            if (valueXor.Length != XorCrypt.inputBufferLength)
                throw new InvalidOperationException();

            if (length < XorCrypt.inputBufferLength)
                throw new InvalidOperationException();

            // encrypt x with the key
            byte[] x = new byte[XorCrypt.inputBufferLength];
            // x becomes the first block's tweak, and GetXORBUffer advances it in place as blocks
            // are consumed.
            this._vector.TransformBlock(valueXor, 0, XorCrypt.inputBufferLength, x, 0);

            var symmetricDecryption = this.GetDecryptor();

            bool lenghtAlteration = false;

            // With a partial tail, the last full block and the tail are held out of the main loop.
            // For example, length 40 becomes 24, the loop decrypts one 16-byte block, and it stops
            // with 8 bytes left.
            if (length % XorCrypt.inputBufferLength != 0)
            {
                lenghtAlteration = true;
                length -= XorCrypt.inputBufferLength;
            }

            // Each pass decrypts min(length, 4096) bytes, rounded down to whole blocks, computing
            // D(C xor T) xor T for each block.
            while (length >= XorCrypt.inputBufferLength)
            {
                // fill the copy buffer with the tweaks for this chunk
                int xorLength = this.GetXORBUffer(x, length);

                // xor source bytes into buffer
                XorBuffer(this._copyBuffer, source, filePosition, xorLength, buffer, bufferPosition);

                // transform, write to buffer
                symmetricDecryption.TransformBlock(buffer, bufferPosition, xorLength, buffer, bufferPosition);

                // xor the result again
                XorBuffer(this._copyBuffer, buffer, bufferPosition, xorLength, buffer, bufferPosition);

                filePosition += xorLength;
                bufferPosition += xorLength;
                length -= xorLength;
            }

            if (lenghtAlteration)
            {
                // Length becomes the tail plus the last full block, 8 + 16 = 24. That stored block
                // was encrypted with the later tweak, so it is decrypted first with T(m+1) while
                // _copyBuffer keeps T(m). The first length-16 bytes of the result are the
                // plaintext tail, and the rest is the stolen ciphertext.
                length += XorCrypt.inputBufferLength;

                // keep the current tweak in the copy buffer and advance x to the next one
                this.GetXORBUffer(x, XorCrypt.inputBufferLength);

                // xor 16 source bytes into buffer with the next tweak
                XorBuffer(x, source, filePosition, XorCrypt.inputBufferLength, buffer, bufferPosition);

                // decrypt them and assign back to buffer
                symmetricDecryption.TransformBlock(buffer, bufferPosition, XorCrypt.inputBufferLength, buffer, bufferPosition);

                // xor first 16 bytes and assign back to buffer
                XorBuffer(x, buffer, bufferPosition, XorCrypt.inputBufferLength, buffer, bufferPosition);

                // move the leading bytes behind the first 16
                Buffer.BlockCopy(buffer, bufferPosition, buffer, bufferPosition + XorCrypt.inputBufferLength, length - XorCrypt.inputBufferLength);

                // copy remaining source bytes to buffer
                Buffer.BlockCopy(source, filePosition + XorCrypt.inputBufferLength, buffer, bufferPosition, length - XorCrypt.inputBufferLength);

                // decrypt the rebuilt block with the current tweak
                XorBuffer(this._copyBuffer, buffer, bufferPosition, XorCrypt.inputBufferLength, buffer, bufferPosition);

                // The block rebuilt from the ciphertext tail and the stolen bytes is decrypted
                // with T(m), giving the last full plaintext block ahead of the tail.
                symmetricDecryption.TransformBlock(buffer, bufferPosition, XorCrypt.inputBufferLength, buffer, bufferPosition);

                XorBuffer(this._copyBuffer, buffer, bufferPosition, XorCrypt.inputBufferLength, buffer, bufferPosition);
            }
        }

        /// <summary>
        /// Turns position into a 16-byte little-endian tweak input, so the same position always
        /// gives the same tweak sequence.
        /// </summary>
        public void Decrypt(long position, byte[] source, int filePosition, int length, byte[] buffer, int bufferPosition)
        {
            this.Decrypt(GetBytes(position), source, filePosition, length, buffer, bufferPosition);
        }

        internal void Encrypt(byte[] valueXor, byte[] source, int filePosition, int length, byte[] buffer, int bufferPosition)
        {
            if (valueXor.Length != XorCrypt.inputBufferLength)
                throw new InvalidOperationException();

            if (length < XorCrypt.inputBufferLength)
                throw new InvalidOperationException();

            // encrypt x with the key
            var x = new byte[XorCrypt.inputBufferLength];
            // GetXORBUffer advances x in place, so after the loop x already holds the tweak after
            // the last full block.
            this._vector.TransformBlock(valueXor, 0, XorCrypt.inputBufferLength, x, 0);

            var symmetricEncryption = this.GetEncryptor();

            // Unlike in Decrypt, every full block is processed here, including the one that will
            // be partly stolen.
            while (length >= XorCrypt.inputBufferLength)
            {
                // fill the copy buffer with the tweaks for this chunk
                int xorLength = this.GetXORBUffer(x, length);

                // xor source bytes into buffer
                XorBuffer(this._copyBuffer, source, filePosition, xorLength, buffer, bufferPosition);

                // transform, write to buffer
                symmetricEncryption.TransformBlock(buffer, bufferPosition, xorLength, buffer, bufferPosition);

                // xor the result again
                XorBuffer(this._copyBuffer, buffer, bufferPosition, xorLength, buffer, bufferPosition);

                filePosition += xorLength;
                bufferPosition += xorLength;
                length -= xorLength;
            }

            // Ciphertext stealing for the tail. With 40 input bytes, 8 remain, and the first 8
            // bytes of the last ciphertext block move to the tail position as the short final
            // output.
            if (length > 0)
            {
                Buffer.BlockCopy(buffer, bufferPosition - XorCrypt.inputBufferLength, buffer, bufferPosition, length);

                bufferPosition -= XorCrypt.inputBufferLength;

                // The tail plaintext overwrites the start of that block, whose other 8 bytes keep
                // the stolen ciphertext, and the rebuilt block is then encrypted with the next
                // tweak.
                Buffer.BlockCopy(source, filePosition, buffer, bufferPosition, length);

                XorBuffer(x, buffer, bufferPosition, XorCrypt.inputBufferLength, buffer, bufferPosition);

                // encrypt the rebuilt last full block with the next tweak
                symmetricEncryption.TransformBlock(buffer, bufferPosition, XorCrypt.inputBufferLength, buffer, bufferPosition);

                XorBuffer(x, buffer, bufferPosition, XorCrypt.inputBufferLength, buffer, bufferPosition);
            }
        }

        /// <summary>
        /// Passing the same position to Decrypt reverses this call.
        /// </summary>
        public void Encrypt(long position, byte[] source, int filePosition, int length, byte[] buffer, int bufferPosition)
        {
            this.Encrypt(GetBytes(position), source, filePosition, length, buffer, bufferPosition);
        }

        #endregion
        #region Properties

        /// <include file='Doc/XorCrypt.xml' path='//Methods/New[@name="Dispose"]/*'/>
        public void Dispose()
        {
            // The transforms exist only if GetEncryptor or GetDecryptor has run, hence the null
            // checks. Each transform is disposed before the algorithm it came from.
            if (!object.ReferenceEquals(this._symmetricAlgorithmForwardTransform, null))
                ((IDisposable)this._symmetricAlgorithmForwardTransform).Dispose();

            if (!object.ReferenceEquals(this._symmetricAlgorithmReverseTransform, null))
                ((IDisposable)this._symmetricAlgorithmReverseTransform).Dispose();

            if (!object.ReferenceEquals(this._symmetricAlgorithmForward, null))
                this._symmetricAlgorithmForward.Dispose();

            if (!object.ReferenceEquals(this._vector, null))
                ((IDisposable)this._vector).Dispose();

            if (!object.ReferenceEquals(this._symmetricAlgorithmReverse, null))
                this._symmetricAlgorithmReverse.Dispose();
        }

        #endregion
        #region Helper Methods

        /// <summary>
        /// Created on first use from the seed-keyed algorithm and cached in
        /// _symmetricAlgorithmForwardTransform.
        /// </summary>
        private ICryptoTransform GetDecryptor()
        {
            if (object.ReferenceEquals(this._symmetricAlgorithmForwardTransform, null))
                this._symmetricAlgorithmForwardTransform = this._symmetricAlgorithmForward.CreateDecryptor();

            return this._symmetricAlgorithmForwardTransform;
        }

        /// <summary>
        /// Also built from _symmetricAlgorithmForward, the seed-keyed algorithm, and cached in
        /// _symmetricAlgorithmReverseTransform.
        /// </summary>
        private ICryptoTransform GetEncryptor()
        {
            if (object.ReferenceEquals(this._symmetricAlgorithmReverseTransform, null))
                this._symmetricAlgorithmReverseTransform = this._symmetricAlgorithmForward.CreateEncryptor();

            return this._symmetricAlgorithmReverseTransform;
        }

        /// <summary>
        /// Mask bytes are read from index 0, while source and destination use their own offsets.
        /// Source and destination may be the same span, because each byte is read before it is
        /// written.
        /// </summary>
        private static void XorBuffer(byte[] bufferToTmps, byte[] sourceTmps, int position, int length, byte[] destinationTmps, int resultPosition)
        {
            int i;
            for (i = 0; i < length; i++)
            {
                destinationTmps[resultPosition + i] = (byte)(sourceTmps[position + i] ^ bufferToTmps[i]);
            }
        }

        private int GetXORBUffer(byte[] bufferToXor, int length)
        {
            var position = 0;

            // Caps a pass at 4096 bytes and drops any partial block. Length 5000 gives 256 tweaks
            // (4096 bytes), and length 40 gives 2 (32 bytes).
            length = Math.Min(length, bufferLength);

            // process up to 4K at a time
            var loops = length / inputBufferLength;
            for (var i = 0; i < loops; i++)
            {
                // copy to copy buffer
                Buffer.BlockCopy(bufferToXor, 0, this._copyBuffer, position, XorCrypt.inputBufferLength);

                // Each tweak is stored before it is doubled, so _copyBuffer holds T, 2T, 4T and so
                // on, and bufferToXor ends at the next unused tweak.
                Shift128BufferBit(bufferToXor);

                position += XorCrypt.inputBufferLength;
            }

            return position;
        }

        private static void Shift128BufferBit(byte[] buffer)
        {
            // Shifts the 16-byte value left by one bit (least significant byte first).
            // If a bit is carried out of the last byte, the first byte is xor'ed with 135 (10000111b).

            var shifted1 = 0;
            var shifted2 = 0;
            // Byte 0 is the least significant. A top bit leaving byte i becomes the low bit of
            // byte i+1, so 0x80 in byte 0 becomes 0x01 in byte 1.
            for (var i = 0; i < 16; i++)
            {
                shifted1 = (buffer[i] >> 7) & 0x1;
                buffer[i] = (byte)(((buffer[i] << 1) + shifted2) & 0xff);
                shifted2 = shifted1;
            }

            // shifted1 now holds the old bit 127. If buffer[15] was 0x80 and all other bytes were
            // zero, every byte becomes zero and then byte 0 becomes 135.
            if (shifted1 != 0)
            {
                var xorByte = 0;
                buffer[xorByte] ^= reductionPolynomial;
            }
        }

        private static byte[] GetBytes(long value)
        {
            // Casting to ulong keeps the two's-complement bits of negative values. Bytes 8 to 15
            // are always zero because the value is used up after 8 shifts, so 1 gives 01 followed
            // by fifteen zero bytes.
            var tempValue = (ulong)value;
            var bytes = new byte[XorCrypt.inputBufferLength];
            int i;
            for (i = 0; i < bytes.Length; i++)
            {
                bytes[i] = (byte)(tempValue & 0xffL);
                tempValue >>= 8;
            }

            return bytes;
        }
        #endregion
    }
}
