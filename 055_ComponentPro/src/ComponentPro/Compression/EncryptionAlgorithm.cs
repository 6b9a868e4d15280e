namespace ComponentPro.Compression
{
	/// <summary>
	/// Specifies the encryption algorithm.
	/// </summary>
	public enum EncryptionAlgorithm
	{
		/// <summary>
		/// Stores clear text files within the archive.
		/// </summary>
		None = 0,

		/// <summary>
		/// PKWare Zip encryption algorithm adds about 12 bytes Encryption header at
		/// the beginning of encypted files. This is the most common algorithm
		/// used to encrypt Zip archives. Specifications of encrytion algorithm
		/// can be found at PKWare's APPNOTE.TXT
		/// </summary>
		PkzipClassic = 0x1,

		/// <summary>
		/// PKWare Zip encryption using Advanced Encryption Standard (AES) with
		/// 128 bits key length. AES encryption is has much stronger encryption
		/// mechanism than PKWare Zip encryption algorithm and widely accepted by
		/// the industry. For more information about AES please refer to:
		/// http://csrc.nist.gov/CryptoToolkit/aes.
		/// </summary>
		Aes128 = 0x660E,

		/// <summary>
		/// PKWare Zip encryption using Advanced Encryption Standard (AES) with
		/// 192 bits key length.
		/// <seealso cref="Aes128"/>
		/// </summary>
		Aes192 = 0x660F,

		/// <summary>
		/// PKWare Zip encryption using Advanced Encryption Standard (AES) with
		/// 256 bits key length.
		/// <seealso cref="Aes128"/>
		/// </summary>
		Aes256 = 0x6610,

		/// <summary>
		/// Indicates error, totally unexpected value that we cannot handle.
		/// Returned in special cases if we failed to figure out encryption algorithm used.
		/// </summary>
		Unknown = 0xFFFF,
	}
}
