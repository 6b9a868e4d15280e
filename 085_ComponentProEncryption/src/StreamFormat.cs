namespace ComponentPro.Encryption
{
	/// <summary>
	/// Only one value is defined.
	/// </summary>
	internal enum StreamFormat
	{
		Default = 0,
	}

	/// <summary>
	/// Specifies the encryption algorithm which will be used for encrypting or
	/// decrypting data streams.
	/// </summary>
	public enum FileEncryptionAlgorithm
	{
		/// <summary>
		/// Advanced Encryption Standard (AES) XTS mode is used for encryption and
		/// decryption.
		/// </summary>
		AesXts,

		/// <summary>
		/// Advanced Encryption Standard (AES) CBC mode is used for encryption and
		/// decryption.
		/// </summary>
		AesCbc,

		/// <summary>
		/// Triple DES (TDES) CBC mode is used for encryption and decryption.
		/// </summary>
		TripleDesCbc,

		/// <summary>
		/// Twofish CBC mode is used for encryption and decryption.
		/// </summary>
		TwofishCbc,
	}
}
