/*
 * Tests password-based file encryption, the seekable encrypted stream format, and the AES-XTS
 * primitive through round trips. Data is encrypted into a file or memory stream, then read back or
 * decrypted by a fresh object and compared byte for byte. The failure cases check which exception
 * type, and in one case which message, each bad input produces. The constructor and Dispose give
 * every FileEncryptor test its own temporary directory.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using ComponentPro.Encryption;
using Xunit;

namespace ComponentPro.Encryption.Tests
{
    /// <summary>
    /// xUnit creates one instance per test and calls Dispose after it, so each test gets a fresh
    /// directory named with a new GUID, deleted with its contents afterwards.
    /// </summary>
    public class FileEncryptorTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "enc-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// 10007 bytes is 625 whole 16-byte blocks plus 7 bytes, so the data never ends on a block
        /// boundary.
        /// </summary>
        private readonly byte[] data = new byte[10007];

        public FileEncryptorTests()
        {
            Directory.CreateDirectory(dir);
            // Seed 7 makes the data identical on every run, so a failure reproduces.
            new Random(7).NextBytes(data);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Builds a configured encryptor; a null keySize is passed through as is, so rows without a
        /// size use whatever the encryptor does with null.
        /// </summary>
        private FileEncryptor Create(FileEncryptionAlgorithm algorithm, int? keySize, string password)
        {
            FileEncryptor encryptor = new FileEncryptor();
            encryptor.EncryptionAlgorithm = algorithm;
            encryptor.EncryptionKeySize = keySize;
            encryptor.SetPassword(password);
            return encryptor;
        }

        [Theory]
        [InlineData(FileEncryptionAlgorithm.AesCbc, 128)]
        [InlineData(FileEncryptionAlgorithm.AesCbc, 192)]
        [InlineData(FileEncryptionAlgorithm.AesCbc, 256)]
        [InlineData(FileEncryptionAlgorithm.TripleDesCbc, 128)]
        [InlineData(FileEncryptionAlgorithm.TripleDesCbc, 192)]
        [InlineData(FileEncryptionAlgorithm.TwofishCbc, 128)]
        [InlineData(FileEncryptionAlgorithm.TwofishCbc, 192)]
        [InlineData(FileEncryptionAlgorithm.TwofishCbc, 256)]
        [InlineData(FileEncryptionAlgorithm.AesXts, null)]
        public void EncryptsAndDecryptsFileWithPassword(FileEncryptionAlgorithm algorithm, int? keySize)
        {
            string plain = Path.Combine(dir, "plain"), encrypted = Path.Combine(dir, "enc"), decrypted = Path.Combine(dir, "dec");
            File.WriteAllBytes(plain, data);

            // Encrypting and decrypting with two separate instances shows that the encrypted file,
            // with the password and algorithm, is enough to decrypt.
            Create(algorithm, keySize, "secret").Encrypt(plain, encrypted);
            Create(algorithm, keySize, "secret").Decrypt(encrypted, decrypted);

            Assert.Equal(data, File.ReadAllBytes(decrypted));
        }

        [Theory]
        [InlineData(FileEncryptionAlgorithm.AesCbc)]
        [InlineData(FileEncryptionAlgorithm.AesXts)]
        public void WrongPasswordFailsWithCryptographicException(FileEncryptionAlgorithm algorithm)
        {
            MemoryStream encrypted = new MemoryStream();
            Create(algorithm, null, "secret").Encrypt(new MemoryStream(data), encrypted);
            encrypted.Position = 0;

            CryptographicException e = Assert.Throws<CryptographicException>(
                () => Create(algorithm, null, "wrong").Decrypt(encrypted, new MemoryStream()));
            // Both algorithms report a wrong password with this same message, which does not say
            // whether the password or the data was at fault.
            Assert.Equal("Invalid password or corrupt stream.", e.Message);
        }

        [Fact]
        public void ExistingTargetIsRefusedUnlessOverwriteIsAllowed()
        {
            string plain = Path.Combine(dir, "plain"), target = Path.Combine(dir, "target");
            File.WriteAllBytes(plain, data);
            File.WriteAllText(target, "keep");
            FileEncryptor encryptor = Create(FileEncryptionAlgorithm.AesCbc, null, "secret");

            // The refused call must leave the existing target untouched, as the next line checks.
            Assert.Throws<InvalidOperationException>(() => encryptor.Encrypt(plain, target));
            Assert.Equal("keep", File.ReadAllText(target));

            encryptor.OverwriteExistingFile = true;
            encryptor.Encrypt(plain, target);
            // Deleting the plain file before decrypting into its path ensures that the bytes
            // compared come from Decrypt, not from the original write.
            File.Delete(plain);
            encryptor.Decrypt(target, plain);
            Assert.Equal(data, File.ReadAllBytes(plain));
        }

        [Fact]
        public void StreamsStayOpenAndEachEncryptionUsesANewSalt()
        {
            FileEncryptor encryptor = Create(FileEncryptionAlgorithm.AesCbc, null, "secret");
            MemoryStream first = new MemoryStream(), second = new MemoryStream(), back = new MemoryStream();
            encryptor.Encrypt(new MemoryStream(data), first);
            encryptor.Encrypt(new MemoryStream(data), second);

            // The same input and password give different output, so each Encrypt call brings in
            // fresh randomness.
            Assert.NotEqual(first.ToArray(), second.ToArray());
            second.Position = 0;
            encryptor.Decrypt(second, back);
            Assert.Equal(data, back.ToArray());
            // A disposed MemoryStream reports CanRead and CanWrite as false, so true here shows
            // that Encrypt and Decrypt leave the caller's streams open.
            Assert.True(second.CanRead && back.CanWrite);
        }

        [Fact]
        public void RejectsMissingPasswordShortHeaderAndBadKeySizes()
        {
            Assert.Throws<InvalidOperationException>(() => new FileEncryptor().Encrypt(new MemoryStream(data), new MemoryStream()));
            // 39 bytes is too short to be a valid encrypted stream, and Decrypt reports it as a
            // CryptographicException.
            Assert.Throws<CryptographicException>(
                () => Create(FileEncryptionAlgorithm.AesCbc, null, "secret").Decrypt(new MemoryStream(new byte[39]), new MemoryStream()));
            // Key size 0 is refused as out of range with no algorithm involved, whereas 256, a
            // size the AES and Twofish rows accept, ends in a CryptographicException for Triple
            // DES.
            Assert.Throws<ArgumentOutOfRangeException>(() => new FileEncryptor().EncryptionKeySize = 0);
            Assert.Throws<CryptographicException>(
                () => Create(FileEncryptionAlgorithm.TripleDesCbc, 256, "secret").Encrypt(new MemoryStream(data), new MemoryStream()));
        }
    }

    public class EncryptionStreamTests
    {
        private static byte[] Data(int length)
        {
            byte[] data = new byte[length];
            // Seeding with the length keeps each size's data fixed across runs while giving
            // different sizes different bytes.
            new Random(length).NextBytes(data);
            return data;
        }

        private static byte[] ReadAll(Stream stream)
        {
            MemoryStream result = new MemoryStream();
            stream.CopyTo(result);
            return result.ToArray();
        }

        [Fact]
        public void EncryptsAndDecryptsStreamWithPassword()
        {
            byte[] data = Data(5000);
            MemoryStream store = new MemoryStream();
            EncryptionFormat format = new EncryptionFormat(1024);
            format.KeySize = 256;
            // Disposing the EncryptionStream ends the write, and the NonClosableStream wrapper
            // keeps store open so it can be rewound and read again.
            using (EncryptionStream stream = new EncryptionStream(new NonClosableStream(store), "secret", format))
                stream.Write(data, 0, data.Length);

            store.Position = 0;
            // The reader is given only the password, yet gets the block size of 1024 and the plain
            // length of 5000, so both are stored with the encrypted data.
            using (EncryptionStream stream = new EncryptionStream(new NonClosableStream(store), "secret"))
            {
                Assert.Equal(1024, stream.BlockSize);
                Assert.Equal(data.Length, stream.Length);
                Assert.Equal(data, ReadAll(stream));
            }

            store.Position = 0;
            // A wrong password fails in the constructor, before any read.
            Assert.Throws<CryptographicException>(() => new EncryptionStream(new NonClosableStream(store), "wrong"));
        }

        [Fact]
        public void EncryptsAndDecryptsStreamWithRsaKey()
        {
            byte[] data = Data(3000);
            MemoryStream store = new MemoryStream();
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
            {
                // The same RSA key pair, including its private part, both writes and reads the
                // stream.
                using (EncryptionStream stream = new EncryptionStream(new NonClosableStream(store), rsa, 512))
                    stream.Write(data, 0, data.Length);

                store.Position = 0;
                using (EncryptionStream stream = new EncryptionStream(new NonClosableStream(store), rsa, 512))
                    Assert.Equal(data, ReadAll(stream));

                RSACryptoServiceProvider publicOnly = new RSACryptoServiceProvider();
                publicOnly.ImportParameters(rsa.ExportParameters(false));
                store.Position = 0;
                // A key holding only the public half cannot open an existing stream and gives
                // InvalidOperationException, unlike the wrong full key below, which gives
                // CryptographicException.
                Assert.Throws<InvalidOperationException>(() => new EncryptionStream(new NonClosableStream(store), publicOnly, 512));
            }

            using (RSACryptoServiceProvider other = new RSACryptoServiceProvider(1024))
            {
                store.Position = 0;
                Assert.Throws<CryptographicException>(() => new EncryptionStream(new NonClosableStream(store), other, 512));
            }
        }

        [Fact]
        public void RandomWritesAndTruncationSurviveReopening()
        {
            byte[] data = Data(100);
            MemoryStream store = new MemoryStream();
            // With a block size of 32, the writes below span several blocks, and 64 is exactly two
            // blocks, so the truncation ends on a block boundary.
            using (EncryptionStream stream = new EncryptionStream(new NonClosableStream(store), "secret", 32))
            {
                stream.Write(data, 0, data.Length);
                stream.Seek(40, SeekOrigin.Begin);
                stream.Write(new byte[] { 1, 2, 3 }, 0, 3);
                // Truncating to 64 drops data bytes 64 to 99; the write at 70 then extends the
                // stream past a gap.
                stream.SetLength(64);
                stream.Seek(70, SeekOrigin.Begin);
                stream.Write(new byte[] { 9 }, 0, 1);
            }
            // The expected 71 bytes are the first 64 data bytes with bytes 40 to 42 overwritten,
            // zeros in the gap from 64 to 69, and 9 at position 70.
            byte[] expected = new byte[71];
            Array.Copy(data, expected, 64);
            expected[40] = 1; expected[41] = 2; expected[42] = 3; expected[70] = 9;

            store.Position = 0;
            using (EncryptionStream stream = new EncryptionStream(new NonClosableStream(store), "secret"))
            {
                Assert.Equal(71, stream.Length);
                Assert.Equal(expected, ReadAll(stream));
                // Seeking -31 from the end of a 71-byte stream lands at position 40, the first
                // byte of the overwrite.
                stream.Seek(-31, SeekOrigin.End);
                Assert.Equal(expected[40], (byte)stream.ReadByte());
            }
        }

        [Fact]
        public void BlockSizeMustBeAPositiveMultipleOf16()
        {
            // 1000 is not a multiple of 16, and 160 is outside the key sizes that KeySize accepts.
            Assert.Throws<ArgumentException>(() => new EncryptionFormat(1000));
            Assert.Throws<ArgumentOutOfRangeException>(() => new EncryptionFormat().KeySize = 160);
        }

        [Fact]
        public void AesXtsMatchesIeee1619VectorsAndStealsCiphertext()
        {
            using (AesXts xts = new AesXts(new byte[16], new byte[16]))
            {
                byte[] output = new byte[32];
                xts.Encrypt(0L, new byte[32], 0, 32, output, 0);
                // BitConverter.ToString gives dash-separated uppercase hex, so removing the dashes
                // makes it comparable to the expected string.
                Assert.Equal("917CF69EBD68B2EC9B9FE9A3EADDA692CD43D2F59598ED858C02C2652FBF922E", BitConverter.ToString(output).Replace("-", ""));
            }

            byte[] key1 = new byte[16], key2 = new byte[16], plain = new byte[32];
            for (int i = 0; i < 16; i++) { key1[i] = 0x11; key2[i] = 0x22; }
            for (int i = 0; i < 32; i++) plain[i] = 0x44;
            using (AesXts xts = new AesXts(key1, key2))
            {
                byte[] output = new byte[32];
                // The first argument is the tweak value; Decrypt must be given the same value to
                // restore the data, as the round trip below does with 5.
                xts.Encrypt(0x3333333333L, plain, 0, 32, output, 0);
                Assert.Equal("C454185E6A16936E39334038ACEF838BFB186FFF7480ADC4289382ECD6D394F0", BitConverter.ToString(output).Replace("-", ""));

                // 37 bytes is two full 16-byte blocks plus five bytes, so the tail goes through
                // ciphertext stealing, with output the same length as the input.
                byte[] odd = Data(37), encrypted = new byte[37], decrypted = new byte[37];
                xts.Encrypt(5L, odd, 0, 37, encrypted, 0);
                xts.Decrypt(5L, encrypted, 0, 37, decrypted, 0);
                Assert.Equal(odd, decrypted);
            }
        }
    }
}
