namespace ComponentPro.Net.Mail {
	/// <summary>
	/// Values for content encryption algorithms.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Return type of the <see cref="EncryptionAlgorithm">EncryptionAlgorithm Property</see>.
	/// </para>
	/// </remarks>
	public enum MessageEncryptionAlgorithm {
		/// <summary>
		/// Message is not encrypted.
		/// </summary>
		None = -2,
		/// <summary>
		/// Encryption algorithm is not supported.
		/// </summary>
		Unsupported = -1,
		/// <summary>
		/// TripleDES algorithm is used.
		/// </summary>
		TripleDES = 0,
		/// <summary>
		/// DES algorithm is used.
		/// </summary>
		DES = 1,
		/// <summary>
		/// RC2 algorithm is used.
		/// </summary>
		RC2 = 2,
		/// <summary>
		/// AES-128 algorithm is used.
		/// </summary>
		AES128 = 4,
		/// <summary>
		/// AES-192 algorithm is used.
		/// </summary>
		AES192 = 5,
		/// <summary>
		/// AES-256 algorithm is used.
		/// </summary>
		AES256 = 6,
		GOST_28147_89 = 7,
	}
}
