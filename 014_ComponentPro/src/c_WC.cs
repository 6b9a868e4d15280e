using System;
using System.Security.Cryptography;

/// <summary>
/// Misc crypto-related functions
/// </summary>
internal static class c_WC
{
	/// <summary>
	/// Fetch a big-endian 32-bit value from the given byte array
	/// </summary>
	internal static UInt32 c_LQB(byte[] buffer, int offset)
	{
		// Bytes 01 02 03 04 read as 0x01020304. The buffer must hold offset + 3, or indexing
		// throws.
		return (((UInt32)buffer[offset    ]) << 24) |
			(((UInt32)buffer[offset + 1]) << 16) |
			(((UInt32)buffer[offset + 2]) <<  8) |
			buffer[offset + 3];
	}

	/// <summary>
	/// Store a big-endian 32-bit value in the given array
	/// </summary>
	internal static void c_PQB(UInt32 value, byte[] buffer, int offset)
	{
		// Writes from the last byte backwards, so the low byte lands at offset + 3. For example,
		// 0x01020304 is stored as 01 02 03 04.
		for (int i = 3; i >= 0; i--) {
			buffer[offset + i] = (byte)(value & 0xff);
			value >>= 8;
		}
	}

    /// <summary>
    /// Fetch a little-endian 32-bit value from the given array
    /// </summary>
    internal static UInt32 c_SQB(byte[] buffer, int offset) {
        // Bytes 01 02 03 04 read as 0x04030201.
        return ((UInt32)buffer[offset]) |
            (((UInt32)buffer[offset + 1]) << 8) |
            (((UInt32)buffer[offset + 2]) << 16) |
            (((UInt32)buffer[offset + 3]) << 24);
    }

    /// <summary>
    /// Store a little-endian 32-bit value in the given array
    /// </summary>
    internal static void c_TQB(UInt32 value, byte[] buffer, int offset) {
        // 0x01020304 is stored as 04 03 02 01.
        for (int i = 0; i < 4; i++) {
            buffer[offset + i] = (byte)(value & 0xff);
            value >>= 8;
        }
    }

	private const string CryptographyNamespace = "System.Security.Cryptography.";

	static RandomNumberGenerator randomOverride = null;

	internal static void c_UQB(RandomNumberGenerator generator) {
		randomOverride = generator;
	}

	public static RandomNumberGenerator c_WQB() {

		// A set override is returned every time. Passing null to c_UQB restores a new default
		// generator per call.
		RandomNumberGenerator rng = randomOverride;

		if (null != rng) {
			return rng;
		}

		return RandomNumberGenerator.Create();

	}

	/// <summary>
	/// Determine if the given key instance holds public key data only
	/// </summary>
	internal static bool c_XQB(AsymmetricAlgorithm algorithm) {

		RSACryptoServiceProvider rsaProvider = algorithm as RSACryptoServiceProvider;

		if (rsaProvider != null) {
			return rsaProvider.PublicOnly;
		}

		// Only the RSA and DSA service providers are recognised. Any other algorithm, or null,
		// gives false.
		DSACryptoServiceProvider dsaProvider = algorithm as DSACryptoServiceProvider;

		return (dsaProvider != null) && dsaProvider.PublicOnly;

	}
}
