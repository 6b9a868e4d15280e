using System;
using System.IO;
using System.Security.Cryptography;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Encryption
{
	public partial class FileEncryptor
	{
		const int ReadWriteBufferSize = 4096;
		const long EncryptionTag = 706948407395981275L;

		int? keySize;
		FileEncryptionAlgorithm algorithm;
		CbcPasswordDerivedKey passwordKey;
		bool overwriteExistingFile;

		void ValidateFilePaths (string sourceFile, string targetFile)
		{
			// Source must exist
			if (!File.Exists (sourceFile))
				throw new FileNotFoundException ("Source file not found.");

			// Target should not exist unless allowed
			if (File.Exists (targetFile) && !OverwriteExistingFile)
				throw new InvalidOperationException (string.Format ("Target file '{0}' already exists.", targetFile));
		}

		static void ValidateStreams (Stream sourceStream, Stream targetStream)
		{
			if (sourceStream == null)
				throw new ArgumentNullException ("sourceStream");
			if (targetStream == null)
				throw new ArgumentNullException ("targetStream");
			if (!sourceStream.CanRead)
				throw new InvalidOperationException ("Cannot read from source stream.");
			if (!targetStream.CanWrite)
				throw new InvalidOperationException ("Cannot write to target stream.");
		}

		static BlockCipherAlgorithm CreateEncryptionAlgorithm (FileEncryptionAlgorithm algorithm)
		{
			AlgorithmType type;
			switch (algorithm) {
			case FileEncryptionAlgorithm.AesCbc:
				type = AlgorithmType.Aes;
				break;
			case FileEncryptionAlgorithm.TripleDesCbc:
				type = AlgorithmType.TripleDes;
				break;
			case FileEncryptionAlgorithm.TwofishCbc:
				type = AlgorithmType.Twofish;
				break;
			default:
				throw new NotSupportedException (string.Format ("Symmetric algorithm '{0}' is not supported.", algorithm));
			}

			return new BlockCipherAlgorithm (type);
		}

		#region Decryption methods

		/// <summary>
		/// Decrypts file <paramref name="sourceFile"/> and saves results in file <paramref name="targetFile"/>.
		/// </summary>
		/// <param name="sourceFile">the encrypted file</param>
		/// <param name="targetFile">the decrypted file</param>
		/// <exception cref="FileNotFoundException">The specified file for decryption is not found.</exception>
		/// <exception cref="InvalidOperationException">Specified target file already exists and <see cref="OverwriteExistingFile"/> is false.</exception>
		/// <exception cref="CryptographicException">The specified file is invalid or the specified password is not correct.</exception>
		public void Decrypt (string sourceFile, string targetFile)
		{
			ValidateFilePaths (sourceFile, targetFile);
			CipherFile (CipherType.Decrypt, sourceFile, targetFile);
		}

		/// <summary>
		/// Decrypts data from stream <paramref name="sourceStream"/>.
		/// </summary>
		/// <param name="sourceStream">Input stream to read from</param>
		/// <param name="targetStream">Output stream to write to</param>
		/// <exception cref="ArgumentNullException">The source or target stream is null.</exception>
		/// <exception cref="InvalidOperationException">
		/// <list type="bullet">
		/// <item><description><see cref="SetPassword(string)"/> has not been invoked.</description></item>
		/// <item><description>
		/// The source/target stream cannot be read from or written to respectively.
		/// </description></item>
		/// </list>
		/// </exception>
		/// <exception cref="CryptographicException">The specified stream is invalid or the specified password is not correct.</exception>
		public void Decrypt (Stream sourceStream, Stream targetStream)
		{
			ValidateStreams (sourceStream, targetStream);
			CipherFile (CipherType.Decrypt, sourceStream, targetStream);
		}

		void CipherFile (CipherType action, Stream sourceStream, Stream targetStream)
		{
			using (Stream cryptoStream = ApplyTransform (sourceStream, CipherType.Decrypt)) {
				ReadWriteStreamToEnd (cryptoStream, targetStream);
			}
		}
		#endregion Decryption methods

		#region Encryption methods

		/// <summary>
		/// Encrypts file <paramref name="sourceFile"/>.
		/// </summary>
		/// <param name="sourceFile">a file to encrypt</param>
		/// <param name="targetFile">the encrypted file</param>
		/// <exception cref="FileNotFoundException">The specified file for encryption is not found.</exception>
		/// <exception cref="InvalidOperationException">Specified target file already exists and <see cref="OverwriteExistingFile"/> is false.</exception>
		public void Encrypt (string sourceFile, string targetFile)
		{
			ValidateFilePaths (sourceFile, targetFile);
			CipherFile (sourceFile, targetFile);
		}

		/// <summary>
		/// Encrypts data from stream <paramref name="sourceStream"/>.
		/// </summary>
		/// <param name="sourceStream">Input stream to read from</param>
		/// <param name="targetStream">Output stream to write to</param>
		/// <exception cref="ArgumentNullException">The source or target stream is null.</exception>
		/// <exception cref="InvalidOperationException">
		/// <list type="bullet">
		/// <item><description><see cref="SetPassword(string)"/> has not been invoked.</description></item>
		/// <item><description>
		/// The source/target stream cannot be read from or written to respectively.
		/// </description></item>
		/// </list>
		/// </exception>
		public void Encrypt (Stream sourceStream, Stream targetStream)
		{
			ValidateStreams (sourceStream, targetStream);
			CipherFile (sourceStream, targetStream);
		}

		void CipherFile (string sourceFile, string targetFile)
		{
			using (Stream sourceStream = GetFileStream (sourceFile, FileMode.Open, FileAccess.Read))
			using (Stream targetStream = GetFileStreamWriting (targetFile))
			{
				CipherFile (sourceStream, targetStream);
			}
		}

		void CipherFile (Stream sourceStream, Stream targetStream)
		{
			using (Stream cryptoStream = ApplyTransform (targetStream, CipherType.Encrypt)) {
				ReadWriteStreamToEnd (sourceStream, cryptoStream);
			}
		}

		#endregion Encryption methods

		#region Sync-Async helpers

		static object ExecuteAsyncBehindSync (IAsyncResult ar, FileEncryptor obj, string methodName, out Exception exception, params Enum[] methods)
		{
			MethodCallState state = MethodCallState.GetCallState (ar, obj, methodName, methods);
			exception = state.Error;
			return state.Result;
		}
		#endregion Sync-Async helpers

		#region Underlying inner callbacks

		private Stream ApplyTransform (Stream stream, CipherType action)
		{
			stream = new NonClosableStream (stream);

			if (passwordKey == null)
				throw new InvalidOperationException ("Password must be set prior to cryptographic operation.");

			// For every encryption, password and algorithm obligatory necessity to provide different salt
			// in order to obtain different ciphertext from identical plaintext
			passwordKey.InvalidateSecretPassword ();

			if (passwordKey.Salt.Length != CbcPasswordDerivedKey.DefaultSaltSize) {
				throw new InvalidOperationException ("Salt length is not valid.");
			}

			HandleHeader (stream, action);
			var transform = GetEncryptTransform (action);
			var cryptoStream = CreateFileCryptoStream (stream, transform, action);
			WriteTrailer (cryptoStream, action);
			return cryptoStream;
		}

		static Stream CreateFileCryptoStream (Stream stream, ICryptoTransform transform, CipherType action)
		{
			switch (action) {
			case CipherType.Encrypt:
				return new System.Security.Cryptography.CryptoStream (stream, transform, CryptoStreamMode.Write);
			case CipherType.Decrypt:
				return new System.Security.Cryptography.CryptoStream (stream, transform, CryptoStreamMode.Read);
			default:
				throw new NotSupportedException (string.Format ("Encryption mode '{0}' is not supported.", action));
			}
		}

		#endregion Underlying inner callbacks

		#region Underlying inner methods

		/// <summary>
		/// Derives the key and IV from the password and then creates a transform using them.
		/// </summary>
		/// <param name="action">Whether to encrypt or decrypt.</param>
		ICryptoTransform GetEncryptTransform (CipherType action)
		{
			using (var symmetricAlgorithm = CreateEncryptionAlgorithm (algorithm)) {
				symmetricAlgorithm.Mode = CipherMode.CBC;
				symmetricAlgorithm.Padding = PaddingMode.PKCS7;

				int keyBitSize = keySize ?? symmetricAlgorithm.KeySize;
				var key = passwordKey.GetNextBytes (keyBitSize / 8);
				var iv = passwordKey.GetNextBytes (symmetricAlgorithm.BlockSize / 8);

				symmetricAlgorithm.SetKey (key);
				symmetricAlgorithm.SetIV (iv);

				switch (action) {
				case CipherType.Encrypt:
					return symmetricAlgorithm.CreateEncryptor ();
				case CipherType.Decrypt:
					return symmetricAlgorithm.CreateDecryptor ();
				default:
					throw new NotSupportedException (string.Format ("Encryption mode '{0}' is not supported.", action));
				}
			}
		}

		void HandleHeader (Stream stream, CipherType action)
		{
			if (action == CipherType.Encrypt) {
				stream.Write (passwordKey.Salt, 0, passwordKey.Salt.Length);
			} else if (action == CipherType.Decrypt) {
				var salt = new byte[CbcPasswordDerivedKey.DefaultSaltSize];
				if (stream.Read (salt, 0, CbcPasswordDerivedKey.DefaultSaltSize) != CbcPasswordDerivedKey.DefaultSaltSize) {
					throw new CryptographicException (
						"Header of provided stream is not in correct format. " +
						"It is possible it was not encrypted by this utility.");
				}

				// Use salt from header
				passwordKey.Salt = salt;
			} else {
				throw new NotSupportedException (string.Format ("Encryption mode '{0}' is not supported.", action));
			}
		}

		Stream GetFileStreamWriting (string filePath)
		{
			return GetFileStream (filePath, OverwriteExistingFile ? FileMode.Create : FileMode.CreateNew /* to avoid race condition */, FileAccess.Write);
		}

		void ReadWriteStreamToEnd (Stream sourceStream, Stream targetStream)
		{
			var buffer = new byte[ReadWriteBufferSize];
			int bytesRead = sourceStream.ReadAll (buffer, 0, ReadWriteBufferSize);
			while (bytesRead != 0) {
				targetStream.Write (buffer, 0, bytesRead);
				bytesRead = sourceStream.ReadAll (buffer, 0, ReadWriteBufferSize);
			}
		}

		void WriteTrailer (Stream stream, CipherType action)
		{
			IO.BigEndianBinaryReadWriter rw = new IO.BigEndianBinaryReadWriter ();
			if (action == CipherType.Encrypt) {
				rw.WriteInt64 (stream, EncryptionTag);
				rw.WriteInt64 (stream, 0); // Support for other features
			} else if (action == CipherType.Decrypt) {
				if (rw.ReadInt64 (stream) != EncryptionTag) {
					throw new CryptographicException ("Invalid password or corrupt stream.");
				}
				rw.ReadInt64 (stream); // Currently not needed
			}
		}
		#endregion Underlying inner methods

		#region Public properties

		public void SetPassword (byte[] password)
		{
			SetPasswordHelper (password, DerivationAlgorithm.Rfc2898Pbkdf2Sha1);
		}

		public void SetPassword (string password)
		{
			SetPasswordHelper (password, DerivationAlgorithm.Rfc2898Pbkdf2Sha1);
		}

		void SetPasswordHelper (byte[] secretPassword, DerivationAlgorithm pseudoRandomAlgorithm)
		{
			passwordKey = new CbcPasswordDerivedKey (secretPassword, pseudoRandomAlgorithm);
		}

		void SetPasswordHelper (string secretPassword, DerivationAlgorithm pseudoRandomAlgorithm)
		{
			passwordKey = new CbcPasswordDerivedKey (secretPassword, pseudoRandomAlgorithm);
		}

		/// <summary>
		/// Gets or sets the algorithm used for encrypting/decrypting.
		/// </summary>
		public FileEncryptionAlgorithm EncryptionAlgorithm {
			get { return algorithm; }
			set { algorithm = value; }
		}

		/// <summary>
		/// Gets or specifies the encryption key size in bits.
		/// When not set, the default key size of the selected algorithm is used.
		/// </summary>
		public int? EncryptionKeySize {
			get { return keySize; }
			set {
				if (value != null && value <= 0) {
					throw new ArgumentOutOfRangeException ("value", value, "Invalid key size.");
				}
				keySize = value;
			}
		}

		/// <summary>
		/// Determines whether existing file will be overwritten during the operation. Default value is <c>false</c>.
		/// </summary>
		public bool OverwriteExistingFile {
			get { return overwriteExistingFile; }
			set { overwriteExistingFile = value; }
		}
		#endregion Public properties
	}
}
