using System;
using System.IO;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Encryption
{
	internal partial class EncryptionStream
	{
		/// <summary>
		/// The constructor all overloads end in: either a password or an RSA key is given. An empty
		/// base stream gets a new header, a non-empty one has its header read; the first block is
		/// then loaded.
		/// </summary>
		private EncryptionStream(Stream baseStream, byte[] password, EncryptionFormat format, AsymmetricKey key)
		{
			if (baseStream == null)
				throw new ArgumentNullException("baseStream");
			if (password == null && key == null)
				throw new ArgumentNullException("password");
			if (format == null)
				format = new EncryptionFormat();

			BaseStream = baseStream;
			blockSize = format.BlockSize;
			rng = SecuritySettings.CreateRandomNumberGenerator();
			converter = new EndianBitConverter();
			salt = new byte[HeaderBaseOffset];
			blockInitVector = new byte[InitVectorSize];

			Initialize(password, format.KeySize, key);

			// ReadHeader may have replaced blockSize with the one stored in the stream.
			blockBuffer = new byte[blockSize];
			tempBlockBuffer = new byte[blockSize];
			// The length the header holds now (-1 for a new stream), so an unchanged length is not
			// rewritten.
			writtenDataLength = converter.ReadLong64(new MemoryStream(header, 4, 8));
			LoadBufferAtPosition(0);
		}
	}
}
