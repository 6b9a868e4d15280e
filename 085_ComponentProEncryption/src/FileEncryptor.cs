using System;
using System.IO;
using System.Security.Cryptography;
using ComponentPro.Security.Cryptography;
using FileAccess = System.IO.FileAccess;
using FileNotFoundException = System.IO.FileNotFoundException;

namespace ComponentPro.Encryption
{
    /// <summary>
    /// Allows to encrypt or decrypt contents of a file
    /// using specified password.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class implements 128-bit AES encryption with CBC mode (Cipher Block Chaining).
    /// The key is derived from the password using PBKDF2 function
    /// (Password-Based Key Derivation Function 2, defined in RFC 2898).
    /// It uses <b>1000</b> iterations and <b>40</b> random bytes for the salt.
    /// </para>
    /// </remarks>
    /// <seealso cref="T:ComponentPro.Security.Cryptography.SecuritySettings"/>
    public class FileEncryptor
    {
        /// <summary>
        /// Selects whether a crypto stream reads the salt and header from its input or writes them
        /// to its output.
        /// </summary>
        private enum FileEncryptionAlgorithmMode
        {
            Encrypt,
            Decrypt
        }

        private const int DefaultCopyBufferSize = 4096;
        /// <summary>
        /// Marker written as the first encrypted header field. On decryption, a mismatch is the
        /// only sign here of a wrong password or a foreign stream.
        /// </summary>
        private const long KeyConstant = 706948407395981275L;

        /// <summary>
        /// Null means the cipher's own default key size is used. Otherwise the value is in bits and
        /// is divided by 8 when the key bytes are derived.
        /// </summary>
        private int? encryptionKeySize = null;
        private bool overwriteExistingFile = false;
        private FileEncryptionAlgorithm encryptionAlgorithm =
            FileEncryptionAlgorithm.AesCbc;

        private PasswordDeriveBytes passwordDeriveBytes = null;

        /// <summary>
        /// Checked before any file is opened, so a refused overwrite leaves the target untouched.
        /// CreateWritableStream still uses CreateNew to guard against a file appearing between this
        /// check and the open.
        /// </summary>
        private void ValidateFileNames(string sourceFile, string targetFile)
        {
            if (!File.Exists(sourceFile))
                throw new FileNotFoundException("Source file not found.");

            if (File.Exists(targetFile) && !OverwriteExistingFile)
                throw new InvalidOperationException(String.Format
                                                        ("Target file '{0}' already exists.", targetFile));
        }

        private static void ValidateStreams(Stream sourceStream, Stream targetStream)
        {
            if (sourceStream == null)
                throw new ArgumentNullException("sourceStream");
            if (targetStream == null)
                throw new ArgumentNullException("targetStream");

            if (!sourceStream.CanRead)
                throw new InvalidOperationException("Cannot read from source stream.");
            if (!targetStream.CanWrite)
                throw new InvalidOperationException("Cannot write to target stream.");
        }

        /// <summary>
        /// Maps the public algorithm choice to a cipher type. AesXts is not mapped here because
        /// CreateCryptoStream returns before reaching this call.
        /// </summary>
        private static SymmetricCipher GetSymmetricAlgorithm(FileEncryptionAlgorithm algorithm)
        {
            SymmetricCipherType cipherType;

            switch (algorithm)
            {
                case FileEncryptionAlgorithm.AesCbc:
                    cipherType = SymmetricCipherType.Aes;
                    break;
                case FileEncryptionAlgorithm.TripleDesCbc:
                    cipherType = SymmetricCipherType.TripleDes;
                    break;
                case FileEncryptionAlgorithm.TwofishCbc:
                    cipherType = SymmetricCipherType.Twofish;
                    break;
                default:
                    throw new NotSupportedException(String.Format
                                                        ("Symmetric algorithm '{0}' is not supported.", algorithm));
            }

            return new SymmetricCipher(cipherType);
        }

        /// <summary>
        /// Decrypts the source file using specified password and
        /// saves decrypted contents in the target file.
        /// </summary>
        /// <param name="sourceFile">The fully qualified name of the source file
        /// to decrypt.</param>
        /// <param name="targetFile">The fully qualified name of the target file,
        /// to which the decrypted contents should be saved.</param>
        /// <exception cref="FileNotFoundException">
        /// <c>sourceFile</c> was not found.</exception>
        /// <exception cref="InvalidOperationException">
        /// <c>targetFile</c> already exists and <see cref="OverwriteExistingFile"/>
        /// is set to <c>false</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">Password has not been
        /// set using either <see cref="SetPassword(byte[] )"/> or overloaded method.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Specified value for
        /// <see cref="EncryptionKeySize"/> is not valid.</exception>
        /// <exception cref="CryptographicException">Specified stream is not
        /// encrypted with this file encryptor, or invalid password has been
        /// used for this instance of <see cref="FileEncryptor"/>.</exception>
        /// <exception cref="Exception">The method failed to decrypt the source
        /// file.</exception>
        public void Decrypt(string sourceFile, string targetFile)
        {
            ValidateFileNames(sourceFile, targetFile);
            DecryptHelper(sourceFile, targetFile);
        }

        /// <summary>
        /// Decrypts the contents of the source stream and saves decrypted
        /// data in target stream.
        /// </summary>
        /// <param name="sourceStream">The source <see cref="Stream"/> from
        /// which encrypted data should be read.</param>
        /// <param name="targetStream">The target <see cref="Stream"/> to which
        /// the decrypted data should be written.</param>
        /// <exception cref="InvalidOperationException">
        /// Password has not been set using either
        /// <see cref="SetPassword(byte[] )">SetPassword</see>
        /// method or overloaded alternative methods.
        /// <para>
        /// <paramref name="sourceStream"/> is already closed or is
        /// write-only stream.
        /// </para>
        /// <para>
        /// <paramref name="targetStream"/> is already closed or is read-only
        /// stream.
        /// </para>
        /// </exception>
        /// <exception cref="CryptographicException">Specified stream is not
        /// encrypted with this file encryptor, or invalid password has been
        /// used for this instance of <c>FileEncryptor</c>.</exception>
        /// <exception cref="ArgumentNullException">Parameter
        /// <paramref name="sourceStream"/> or <paramref name="targetStream"/>
        /// is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Specified value for
        /// <see cref="EncryptionKeySize"/> is not valid.</exception>
        public void Decrypt(Stream sourceStream, Stream targetStream)
        {
            ValidateStreams(sourceStream, targetStream);
            DecryptHelper(sourceStream, targetStream);
        }

        /// <summary>
        /// Disposal runs in reverse order. The target is closed first, then the decrypting stream
        /// is disposed, which checks the final padding.
        /// </summary>
        private void DecryptHelper(string sourceFile, string targetFile)
        {
            using (Stream sourceStream = FileHelper.OpenRead(sourceFile))
            {
                using (Stream decryptedStream = CreateCryptoStream(sourceStream, FileEncryptionAlgorithmMode.Decrypt))
                {
                    using (Stream targetStream = CreateWritableStream(targetFile))
                    {
                        CopyStream(decryptedStream, targetStream);
                    }
                }
            }
        }

        private void DecryptHelper(Stream sourceStream, Stream targetStream)
        {
            // Disposing the crypto stream closes only the NonClosableStream wrapper, so the
            // caller's source stream stays open.
            using (Stream decryptedStream = CreateCryptoStream(sourceStream, FileEncryptionAlgorithmMode.Decrypt))
                CopyStream(decryptedStream, targetStream);
        }

        /// <summary>
        /// Encrypts the source file using specified password and saves encrypted
        /// contents in the target file.
        /// </summary>
        /// <param name="sourceFile">The fully qualified name of the source file
        /// to encrypt.</param>
        /// <param name="targetFile">The fully qualified name of the target file,
        /// to which the encrypted contents should be saved.</param>
        /// <exception cref="FileNotFoundException">
        /// <c>sourceFile</c> was not found.</exception>
        /// <exception cref="InvalidOperationException">
        /// <c>targetFile</c> already exists and <see cref="OverwriteExistingFile"/>
        /// is set to <c>false</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">Password has not been
        /// set using either <see cref="SetPassword(byte[] )"/> or overloaded method.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Specified value for
        /// <see cref="EncryptionKeySize"/> is not valid.</exception>
        /// <exception cref="Exception">The method failed to encrypt the source
        /// file.</exception>
        public void Encrypt(string sourceFile, string targetFile)
        {
            ValidateFileNames(sourceFile, targetFile);
            EncryptHelper(sourceFile, targetFile);
        }

        /// <summary>
        /// Encrypts the contents of the source stream and saves encrypted
        /// data in target stream.
        /// </summary>
        /// <param name="sourceStream">The source <see cref="Stream"/> from
        /// which decrypted data should be read.</param>
        /// <param name="targetStream">The target <see cref="Stream"/> to which
        /// the encrypted data should be written.</param>
        /// <exception cref="InvalidOperationException">
        /// Password has not been set using either
        /// <see cref="SetPassword(byte[] )">SetPassword</see>
        /// method or overloaded alternative methods.
        /// <para>
        /// <paramref name="sourceStream"/> is already closed or is
        /// write-only stream.
        /// </para>
        /// <para>
        /// <paramref name="targetStream"/> is already closed or is read-only
        /// stream.
        /// </para>
        /// </exception>
        /// <exception cref="CryptographicException">Specified stream is not encrypted with
        /// a valid password for this instance of <see cref="FileEncryptor"/>.</exception>
        /// <exception cref="ArgumentNullException">Parameter
        /// <paramref name="sourceStream"/> or <paramref name="targetStream"/>
        /// is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Specified value for
        /// <see cref="EncryptionKeySize"/> is not valid.</exception>
        public void Encrypt(Stream sourceStream, Stream targetStream)
        {
            ValidateStreams(sourceStream, targetStream);
            EncryptHelper(sourceStream, targetStream);
        }

        private void EncryptHelper(string sourceFile, string targetFile)
        {
            using (Stream sourceStream = CreateStream(sourceFile, FileMode.Open, FileAccess.Read))
            {
                using (Stream targetStream = CreateWritableStream(targetFile))
                {
                    EncryptHelper(sourceStream, targetStream);
                }
            }
        }

        private void EncryptHelper(Stream sourceStream, Stream targetStream)
        {
            // The crypto stream must be disposed so the final padded block is written. The
            // caller's target stream stays open because of the wrapper.
            using (Stream encryptedStream = CreateCryptoStream(targetStream, FileEncryptionAlgorithmMode.Encrypt))
                CopyStream(sourceStream, encryptedStream);
        }

        private static object ReadEndAsyncResult(IAsyncResult ar, FileEncryptor parentObj,
            string parentMethodName, out Exception error, params Enum[] methods)
        {
            AsyncResult asyncResult = AsyncResult.ReadEnd(ar, parentObj, parentMethodName, methods);

            error = asyncResult.Error;
            return asyncResult.Result;
        }

        /// <summary>
        /// On the raw stream, the layout is the salt (40 bytes) followed by the ciphertext. The
        /// ciphertext begins with two encrypted 64-bit header values and then the payload.
        /// </summary>
        private Stream CreateCryptoStream(Stream stream, FileEncryptionAlgorithmMode mode)
        {
            // Wrapped so that disposing the returned crypto stream flushes the caller's stream but
            // does not close it.
            stream = new NonClosableStream(stream);

            if (passwordDeriveBytes == null)
                throw new InvalidOperationException("Password must be set prior to cryptographic operation.");

            // Drops the previous salt and derivation state so each operation gets a fresh salt. On
            // decryption, the salt is then replaced by the one read from the header.
            passwordDeriveBytes.SetNewSalt();

            if (encryptionAlgorithm == FileEncryptionAlgorithm.AesXts)
                return new EncryptionStream(stream, passwordDeriveBytes.Password);

            // Reading Salt here also generates the random salt when none is set.
            if (passwordDeriveBytes.Salt.Length != PasswordDeriveBytes.SaltLength)
                throw new InvalidOperationException("Salt length is not valid.");

            // The salt must be written or read before CreateCryptoTransform, because the key and
            // IV are derived from it.
            ProcessHeaderString(stream, mode);
            ICryptoTransform transform = CreateCryptoTransform(mode);
            Stream cryptoStream = CreateTransformStream(stream, transform, mode);
            // The header goes through the crypto stream, so it is encrypted. On decryption, it is
            // checked before any payload is copied.
            ProcessHeader(cryptoStream, mode);

            return cryptoStream;
        }

        private static Stream CreateTransformStream(Stream stream, ICryptoTransform transform,
                                                    FileEncryptionAlgorithmMode mode)
        {
            switch (mode)
            {
                case FileEncryptionAlgorithmMode.Encrypt:
                    return new CryptoStream(stream, transform, CryptoStreamMode.Write);
                case FileEncryptionAlgorithmMode.Decrypt:
                    return new CryptoStream(stream, transform, CryptoStreamMode.Read);
                default:
                    throw new NotSupportedException(String.Format
                                                        ("Encryption mode '{0}' is not supported.", mode));
            }
        }

        private ICryptoTransform CreateCryptoTransform(FileEncryptionAlgorithmMode mode)
        {
            using (SymmetricCipher obj = GetSymmetricAlgorithm(encryptionAlgorithm))
            {
                obj.Mode = CipherMode.CBC;
                obj.Padding = PaddingMode.PKCS7;

                // Example: a 256-bit key takes 32 derived bytes. The AES IV then takes the next 16
                // bytes from the same derivation sequence.
                int keySize = encryptionKeySize == null ? obj.KeySize : (int)encryptionKeySize;
                // The key must be derived before the IV. Swapping the two calls changes both
                // values and breaks decryption of existing data.
                byte[] key = passwordDeriveBytes.GetBytes(keySize / 8), iv = passwordDeriveBytes.GetBytes(obj.BlockSize / 8);
                obj.SetKey(key);
                obj.SetIV(iv);

                switch (mode)
                {
                    case FileEncryptionAlgorithmMode.Encrypt:
                        return obj.CreateEncryptor();
                    case FileEncryptionAlgorithmMode.Decrypt:
                        return obj.CreateDecryptor();
                    default:
                        throw new NotSupportedException(String.Format
                                                            ("Encryption mode '{0}' is not supported.", mode));
                }
            }
        }

        private void ProcessHeaderString(Stream stream, FileEncryptionAlgorithmMode mode)
        {
            if (mode == FileEncryptionAlgorithmMode.Encrypt)
                stream.Write(passwordDeriveBytes.Salt, 0, passwordDeriveBytes.Salt.Length);
            else if (mode == FileEncryptionAlgorithmMode.Decrypt)
            {
                // Reads until the whole salt is in; only a stream that ends first is a bad header.
                byte[] buffer = new byte[PasswordDeriveBytes.SaltLength];
                int bytesRead = StreamHelper.ReadStream(stream, buffer, 0, PasswordDeriveBytes.SaltLength);

                if (bytesRead != PasswordDeriveBytes.SaltLength)
                {
                    throw new CryptographicException(
                        "Header of provided stream is not in correct format. It is possible it was not encrypted by this utility.");
                }

                passwordDeriveBytes.Salt = buffer;
            }
            else
                throw new NotSupportedException(String.Format
                                                    ("Encryption mode '{0}' is not supported.", mode));
        }

        private Stream CreateStream(string file, FileMode mode, FileAccess access)
        {
            return FileHelper.OpenStream(file, mode, access, FileShare.Read,
                delegate(string message, Exception e)
                {
                    // A missing directory keeps its own exception type. All other failures are
                    // wrapped as IOException with the original exception as the inner cause.
                    if (!Directory.Exists(file) &&
                        e is DirectoryNotFoundException)
                        return new DirectoryNotFoundException(message);
                    return new IOException(message, e);
                });
        }

        private Stream CreateWritableStream(string file)
        {
            return CreateStream(
                file,
                (OverwriteExistingFile) ? FileMode.Create : FileMode.CreateNew,
                FileAccess.Write);
        }

        /// <summary>
        /// Copies until a read returns zero bytes. ReadStream fills the whole buffer except at end
        /// of stream.
        /// </summary>
        private void CopyStream(Stream sourceStream, Stream targetStream)
        {
            byte[] buffer = new byte[DefaultCopyBufferSize];
            int bytesRead = StreamHelper.ReadStream(sourceStream, buffer, 0, DefaultCopyBufferSize);

            while (bytesRead != 0)
            {
                targetStream.Write(buffer, 0, bytesRead);
                bytesRead = StreamHelper.ReadStream(sourceStream, buffer, 0, DefaultCopyBufferSize);
            }
        }

        private void ProcessHeader(Stream stream, FileEncryptionAlgorithmMode mode)
        {
            EndianBitConverter ebc = new EndianBitConverter();

            if (mode == FileEncryptionAlgorithmMode.Encrypt)
            {
                // The second 64-bit field is always written as zero, and on decryption it is read
                // and ignored.
                ebc.Write(stream, KeyConstant);
                ebc.Write(stream, (long)0);
            }
            else
            {
                // Reading here pulls and decrypts the first block. A wrong key usually fails at
                // this comparison, or with a padding error later.
                long keyConstant = ebc.ReadLong64(stream);

                if (keyConstant != KeyConstant)
                    throw new CryptographicException("Invalid password or corrupt stream.");

                ebc.ReadLong64(stream);
            }
        }

        /// <summary>
        /// Sets the password used for encrypting or decrypting files.
        /// </summary>
        /// <param name="password">The password to use for encryption or
        /// decryption of files.</param>
        public void SetPassword(byte[] password)
        {
            SetPassword(password, HashType.Sha1);
        }

        /// <summary>
        /// Sets the password used for encrypting or decrypting files.
        /// </summary>
        /// <param name="password">The password to use for encryption or
        /// decryption of files.</param>
        public void SetPassword(string password)
        {
            SetPassword(password, HashType.Sha1);
        }

        /// <summary>
        /// Sets the password used for encrypting or decrypting files.
        /// </summary>
        /// <param name="password">The password to use for encryption or
        /// decryption of files.</param>
        /// <param name="hashType">The hash used when deriving the key
        /// from the password.</param>
        private void SetPassword(byte[] password, HashType hashType)
        {
            passwordDeriveBytes = new PasswordDeriveBytes(password, hashType);
        }

        /// <summary>
        /// Sets the password used for encrypting or decrypting files.
        /// </summary>
        /// <param name="password">The password to use for encryption or
        /// decryption of files.</param>
        /// <param name="hashType">The hash used when deriving the key
        /// from the password.</param>
        private void SetPassword(string password, HashType hashType)
        {
            passwordDeriveBytes = new PasswordDeriveBytes(password, hashType);
        }

        /// <summary>
        /// Gets or sets a value that specifies the encryption algorithm
        /// used for encryption.
        /// </summary>
        /// <value>The desired encryption algorithm. The default is
        /// <see cref="FileEncryptionAlgorithm.AesCbc">AesCbc</see>
        /// algorithm.</value>
        public FileEncryptionAlgorithm EncryptionAlgorithm
        {
            get { return encryptionAlgorithm; }
            set { encryptionAlgorithm = value; }
        }

        /// <summary>
        /// Gets or sets the size of the secret key used for encryption.
        /// </summary>
        /// <value>The size of the encryption key in bits.</value>
        /// <exception cref="ArgumentOutOfRangeException">Value is less than or
        /// equal to <b>0</b>.</exception>
        public int? EncryptionKeySize
        {
            get { return encryptionKeySize; }
            set
            {
                // Only non-positive values are rejected. A size the chosen cipher does not support
                // is reported when the key is set, not here.
                if (value != null && value <= 0)
                    throw new ArgumentOutOfRangeException("value", "Invalid key size.");

                encryptionKeySize = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to overwrite existing file
        /// if it already exists.
        /// </summary>
        /// <value>If <c>true</c> existing file will be overwritten.
        /// The default is <c>false</c>.</value>
        public bool OverwriteExistingFile
        {
            get { return overwriteExistingFile; }
            set { overwriteExistingFile = value; }
        }
    }
}
