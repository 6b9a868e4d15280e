/*
 * Encrypts and decrypts files or streams with a password-derived key. For a chosen CBC cipher,
 * encryption first writes the salt as plain bytes. It then writes, through a PKCS7 crypto stream,
 * a 16-byte header (a fixed marker and a zero) followed by the data. Decryption reads the salt
 * back, derives the same key and IV, and checks the marker before copying. With algorithm None, a
 * XOR stream over the raw password is used instead, with no salt or header; SetPassword must be
 * called before either operation.
 */
using System;
using System.IO;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Encryption
{
    public partial class FileEncryptor
    {
        /// <summary>
        /// Chunk size that CopyStream reads and writes per pass.
        /// </summary>
        private const int _copyBufferSize = 4096;
        /// <summary>
        /// Marker written first inside the encrypted header; a mismatch on decryption is reported
        /// as a wrong password or corrupt stream.
        /// </summary>
        private const long _magicIdentifier = 706948407395981275L;
        /// <summary>
        /// Key size in bits; null means the algorithm's own default is used.
        /// </summary>
        private int? _keySize;
        private FileEncryptionAlgorithm _encryptionAlgorithm;
        private PasswordDeriver _password;
        private bool _overwriteExistingFile;

        /// <summary>
        /// Direction flag that TransformStream, InitializeHeader, InitializeSymmetricAlgorithm and
        /// InitializeCryptoStream each branch on.
        /// </summary>
        private enum FileEncryptionMode
        {
            Encrypt = 0,
            Decrypt = 1
        }

        public void Decrypt(string sourceFile, string targetFile)
        {
            VerifyFilePaths(sourceFile, targetFile);
            DecryptFile(sourceFile, targetFile);
        }

        public void Decrypt(Stream sourceStream, Stream targetStream)
        {
            VerifyStreams(sourceStream, targetStream);
            DecryptFile(sourceStream, targetStream);
        }

        /// <summary>
        /// Decryption wraps the source, so plaintext is read out of the transform stream and copied
        /// to the target.
        /// </summary>
        private void DecryptFile(Stream source, Stream target)
        {
            using (var srcStream = TransformStream(source, FileEncryptionMode.Decrypt))
                CopyStream(srcStream, target);
        }

        public void Encrypt(string sourceFile, string targetFile)
        {
            VerifyFilePaths(sourceFile, targetFile);
            EncryptFile(sourceFile, targetFile);
        }

        public void Encrypt(Stream sourceStream, Stream targetStream)
        {
            VerifyStreams(sourceStream, targetStream);
            EncryptFile(sourceStream, targetStream);
        }

        private void EncryptFile(string sourceFile, string targetFile)
        {
            using (var source = OpenStream(sourceFile, FileMode.Open, FileAccess.Read))
            using (var target = OpenEncryptTargetFileStream(targetFile))
                EncryptFile(source, target);
        }

        /// <summary>
        /// Encryption wraps the target instead: plaintext from the source is written into the
        /// transform stream, which is disposed once copying ends.
        /// </summary>
        private void EncryptFile(Stream source, Stream target)
        {
            using (var encryptedSrcStream = TransformStream(target, FileEncryptionMode.Encrypt))
                CopyStream(source, encryptedSrcStream);
        }

        private static object CallTransformMethod(IAsyncResult asyncResult, FileEncryptor transformer, string actionName, out Exception error, params Enum[] methods)
        {
            var afr = AsyncFileResult.Cast(asyncResult, transformer, actionName, methods);
            error = afr.Error;
            return afr.Result;
        }

        /// <summary>
        /// Builds the stream for one operation. The salt step must run before the key step, because
        /// on decryption the stream's salt replaces the configured one and the key and IV are
        /// derived from it.
        /// </summary>
        private Stream TransformStream(Stream encryptedStream, FileEncryptionMode mode)
        {
            encryptedStream = new DoNotDisposeBaseStream(encryptedStream);

            if (_password == null)
                throw new InvalidOperationException("Password must be set prior to cryptographic operation.");
            // Reset before any bytes are derived, so every call starts derivation anew and both
            // directions draw the key and IV from the same sequence.
            _password.ResetDeriveAlgorithm();

            if (_encryptionAlgorithm == FileEncryptionAlgorithm.None)
            {
                // With no algorithm, the password bytes drive XorCryptStream directly: no salt, no
                // header and no marker check.
                return new XorCryptStream(encryptedStream, _password.Password);
            }

            // Checked before the header step, so on decryption the configured salt must also have
            // the standard length, even though it is then replaced.
            if (_password.Salt.Length != PasswordDeriver.Rfc2898SaltSize)
                throw new InvalidOperationException("Salt length is not valid.");

            // write or read salt
            InitializeHeader(encryptedStream, mode);

            // derive key and init CryptoTransform
            var transform = InitializeSymmetricAlgorithm(mode);

            // create cyptography stream           
            var cryptoStream = CreateCryptoStream(encryptedStream, transform, mode);

            // write or verify header
            InitializeCryptoStream(cryptoStream, mode);

            return cryptoStream;
        }

        /// <summary>
        /// Key and IV come from consecutive derived bytes. With a 256-bit key and a 128-bit block,
        /// the first 32 bytes become the key and the next 16 the IV. Changing this order would stop
        /// existing files from decrypting.
        /// </summary>
        private ICryptoTransform InitializeSymmetricAlgorithm(FileEncryptionMode mode)
        {
            // The algorithm object is disposed when this method returns; only the created
            // transform is handed back.
            using (var algorithm = GetFileProtectionSymmetricAlgorithm(_encryptionAlgorithm))
            {
                algorithm.Mode = CipherMode.CBC;
                algorithm.Padding = PaddingMode.PKCS7;

                // Bits are divided by 8, so a size that is not a multiple of 8 is rounded down;
                // for example, 100 gives 12 bytes.
                var keySize = _keySize ?? algorithm.KeySize;
                var keyValue = _password.GetDeriveBytes(keySize / 8);
                var ivValue = _password.GetDeriveBytes(algorithm.BlockSize / 8);
                algorithm.SetKey(keyValue);
                algorithm.SetVector(ivValue);

                switch (mode)
                {
                    case FileEncryptionMode.Encrypt:
                        return algorithm.CreateEncryptor();
                    case FileEncryptionMode.Decrypt:
                        return algorithm.CreateDecryptor();
                    default:
                        throw new NotSupportedException(string.Format("Encryption mode '{0}' is not supported.", mode));
                }
            }
        }

        private void InitializeHeader(Stream stream, FileEncryptionMode mode)
        {
            switch (mode)
            {
                case FileEncryptionMode.Encrypt:
                    // The salt goes out in the clear at the start of the output, ahead of anything
                    // written through the crypto stream.
                    stream.Write(_password.Salt, 0, _password.Salt.Length);
                    break;
                case FileEncryptionMode.Decrypt:
                    // Exactly that many bytes must be read; they become the salt so that later
                    // derivation matches the encrypting side.
                    var salt = new byte[PasswordDeriver.Rfc2898SaltSize];

                    // read salt
                    if (StreamUtilities.ReadAll(stream, salt, 0, PasswordDeriver.Rfc2898SaltSize) != PasswordDeriver.Rfc2898SaltSize)
                        throw new CryptographicException("Header of provided stream is not in correct format. It is possible it was not encrypted by this utility.");

                    // copy salt
                    _password.Salt = salt;

                    break;
                default:
                    throw new NotSupportedException(string.Format("Encryption mode '{0}' is not supported.", mode));
            }
        }

        private Stream OpenEncryptTargetFileStream(string targetFile)
        {
            // Create replaces an existing file; CreateNew makes the open fail if the file exists.
            var mode = OverwriteExistingFile ? FileMode.Create : FileMode.CreateNew;
            var access = FileAccess.Write;

            return OpenStream(targetFile, mode, access);
        }

        private void CopyStream(Stream source, Stream target)
        {
            var buffer = new byte[_copyBufferSize];
            // A return of 0 ends the loop; each nonzero count is written as-is, so a short final
            // chunk is copied exactly.
            var read = StreamUtilities.ReadAll(source, buffer, 0, _copyBufferSize);
            while (read != 0)
            {
                target.Write(buffer, 0, read);
                read = StreamUtilities.ReadAll(source, buffer, 0, _copyBufferSize);
            }
        }

        /// <summary>
        /// The header passes through the crypto stream, so it is stored encrypted: the marker, then
        /// a zero, each 8 bytes.
        /// </summary>
        private void InitializeCryptoStream(Stream stream, FileEncryptionMode mode)
        {
            var header = new DecryptionOperation();
            if (mode == FileEncryptionMode.Encrypt)
            {
                header.EncryptNumberLong(stream, _magicIdentifier);
                header.EncryptNumberLong(stream, 0L);
                return;
            }

            // A wrong password yields a different key and IV, so the decrypted marker will not
            // match and this throws before any data is copied.
            if (header.DecryptNumberLong(stream) != _magicIdentifier)
                throw new CryptographicException("Invalid password or corrupt stream.");

            // The second value is read only to move past it; its content is not checked.
            header.DecryptNumberLong(stream);
        }

        /// <summary>
        /// Runs before any file is opened, so a missing source or a refused overwrite fails without
        /// touching either file.
        /// </summary>
        private void VerifyFilePaths(string sourceFile, string targetFile)
        {
            if (!File.Exists(sourceFile))
                throw new FileNotFoundException("Source file not found.");

            if (File.Exists(targetFile) && !OverwriteExistingFile)
                throw new InvalidOperationException(string.Format("Target file '{0}' already exists.", targetFile));
        }

        /// <summary>
        /// Nulls are checked first, then capability: the source must be readable and the target
        /// writable.
        /// </summary>
        private static void VerifyStreams(Stream sourceStream, Stream targetStream)
        {
            if (sourceStream == null)
                throw new ArgumentNullException(nameof(sourceStream));

            if (targetStream == null)
                throw new ArgumentNullException(nameof(targetStream));

            if (!sourceStream.CanRead)
                throw new InvalidOperationException("Cannot read from source stream.");

            if (!targetStream.CanWrite)
                throw new InvalidOperationException("Cannot write to target stream.");
        }

        /// <summary>
        /// Maps the three CBC choices to transform modes. None never arrives here because
        /// TransformStream returns earlier for it, and any other value throws.
        /// </summary>
        private static FileProtectionSymmetricAlgorithm GetFileProtectionSymmetricAlgorithm(FileEncryptionAlgorithm encryptionAlgorithm)
        {
            CryptoTransformMode transformMode;
            switch (encryptionAlgorithm)
            {
                case FileEncryptionAlgorithm.AesCbc:
                    transformMode = CryptoTransformMode.AesCBC;
                    break;
                case FileEncryptionAlgorithm.TripleDesCbc:
                    transformMode = CryptoTransformMode.TripleDesCBC;
                    break;
                case FileEncryptionAlgorithm.TwofishCbc:
                    transformMode = CryptoTransformMode.TwofishCBC;
                    break;
                default:
                    throw new NotSupportedException(string.Format("Symmetric algorithm '{0}' is not supported.", encryptionAlgorithm));
            }

            return new FileProtectionSymmetricAlgorithm(transformMode);
        }

        #region Members

        /// <summary>
        /// Gets or sets the name of the symmetric algorithm to use for encryption.
        /// </summary>
        public FileEncryptionAlgorithm EncryptionAlgorithm { get => _encryptionAlgorithm; set => _encryptionAlgorithm = value; }

        /// <summary>
        /// Gets or sets the key size, in bits, of the secret key used for encryption.
        /// </summary>
        public int? EncryptionKeySize
        {
            get => _keySize;
            set
            {
                // Null is allowed and selects the algorithm default; zero or negative sizes are
                // rejected.
                if (value.HasValue && value <= 0)
                    throw new ArgumentOutOfRangeException(nameof(value), value, "Invalid key size.");

                _keySize = value;
            }
        }

        public bool OverwriteExistingFile { get => _overwriteExistingFile; set => _overwriteExistingFile = value; }

        /// <summary>
        /// Both public overloads use the Derived type and replace any earlier deriver; one of them
        /// must be called before Encrypt or Decrypt.
        /// </summary>
        public void SetPassword(byte[] password)
        {
            SetPassword(password, PasswordDeriveType.Derived);
        }

        public void SetPassword(string password)
        {
            SetPassword(password, PasswordDeriveType.Derived);
        }

        private void SetPassword(byte[] password, PasswordDeriveType passwordDeriveType)
        {
            _password = new PasswordDeriver(password, passwordDeriveType);
        }

        private void SetPassword(string password, PasswordDeriveType passwordDeriveType)
        {
            _password = new PasswordDeriver(password, passwordDeriveType);
        }

        #endregion
    }
}
