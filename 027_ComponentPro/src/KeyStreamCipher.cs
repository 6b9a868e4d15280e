using System.Security.Cryptography;
using ComponentPro.Security.Cryptography.X509Certificates;
using ComponentPro.Security.Cryptography.Pkcs;

/// <summary>
/// Encryption and decryption use the same transform, and the IV is never used.
/// </summary>
internal class KeyStreamCipher : c_LO
{
	/// <summary>
	/// Initializes a new instance of the <see cref="KeyStreamCipher"/> class.
	/// </summary>
	public KeyStreamCipher()
		: this(false)
	{
	}

	/// <summary>
	/// The public constructor always applies the FIPS-only check. Only internal callers can pass
	/// true to skip it.
	/// </summary>
	internal KeyStreamCipher(bool bypassFipsCheck)
	{
		// Verify library is not in FIPS-compliant mode.
		if (!bypassFipsCheck && ComponentPro.Security.SecuritySettings.FipsAlgorithmsOnly)
			throw new CryptographicException("Algorithm not supported in FIPS-compliant mode.");
	}

	/// <summary>
	/// Creates a symmetric decryptor object with the specified <paramref name="key"/> and initialization vector (IV).
	/// </summary>
	/// <param name="key">The secret key for the symmetric algorithm.</param>
	/// <param name="iv">The initialization vector for the symmetric algorithm.</param>
	/// <returns>A symmetric decryptor object.</returns>
	public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
	{
		return new c_OO(key);
	}

	/// <summary>
	/// Creates a symmetric encryptor object with the specified <paramref name="key"/> and initialization vector (IV).
	/// </summary>
	/// <param name="key">The secret key for the symmetric algorithm.</param>
	/// <param name="iv">The initialization vector for the symmetric algorithm.</param>
	/// <returns>A symmetric encryptor object.</returns>
	public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
	{
		// Both directions share one transform, built from the key alone.
		return CreateDecryptor(key, iv);
	}
}
