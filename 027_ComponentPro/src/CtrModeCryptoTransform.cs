/*
 * Turns a block cipher's encryptor into a counter-mode stream transform: successive counter values
 * are encrypted into a keystream that is XORed with the input, so the same call both encrypts and
 * decrypts. The counter array is held by reference and incremented in place, so its state carries
 * over between TransformBlock calls and shows in the caller's array.
 */
using System;
using System.Security.Cryptography;
internal class CtrModeCryptoTransform : ICryptoTransform, IDisposable {
    private readonly int blockSize;
    private readonly ICryptoTransform transform;
    private readonly byte[] counter;
    private readonly byte[] keystream;
    public CtrModeCryptoTransform(ICryptoTransform transform, byte[] counter) {
        blockSize = counter.Length;
        this.counter = counter;
        this.transform = transform;
        // Keystream holds as many whole blocks as fit in 4096 bytes, which is 4096 for 8- or
        // 16-byte blocks; longer input is handled in chunks of this size.
        keystream = new byte[4096 / blockSize * blockSize];
    }
    public bool CanReuseTransform {
        get {
            return transform.CanReuseTransform;
        }
    }
    public bool CanTransformMultipleBlocks {
        get {
            return transform.CanTransformMultipleBlocks;
        }
    }
    public int InputBlockSize {
        get {
            return transform.InputBlockSize;
        }
    }
    public int OutputBlockSize {
        get {
            return transform.OutputBlockSize;
        }
    }
    public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
        var total = inputCount;
        while (inputCount > 0) {
            var chunk = Math.Min(keystream.Length, inputCount);
            var position = 0;
            var remaining = chunk;
            while (remaining > 0) {
                Array.Copy(counter, 0, keystream, position, blockSize);
                position += blockSize;
                remaining -= blockSize;
                // Big-endian increment with carry: a counter ending 00 FF becomes 01 00. A
                // trailing partial block still consumes a whole counter value, and its unused
                // keystream bytes are dropped.
                var index = blockSize;
                while (index
                != 0) {
                    unchecked {
                        if (++counter[--index]
                        != 0) {
                            break;
                        }
                    }
                }
            }
            // The keystream buffer is encrypted in place, then only its first chunk bytes are
            // XORed into the output.
            transform.TransformBlock(keystream, 0, chunk, keystream, 0);
            int i ;
            for (i = 0; i < chunk; i++) {
                outputBuffer[outputOffset++] = (byte)(inputBuffer[inputOffset++] ^ keystream[i]);
            }
            inputCount -= chunk;
        }
        return total;
    }
    public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount) {
        throw new NotSupportedException();
    }
    public void Dispose() {
        if((object)transform != null)
        {
            transform.Dispose();
        }
    }
}
