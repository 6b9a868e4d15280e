/*
 * Central cryptography helper: it maps algorithm names to instances under the FIPS-only and
 * managed-AES settings, runs Diffie-Hellman over BigInt, fills in or checks symmetric keys and
 * IVs, and packs 32-bit values in either byte order. GenerateDiffieHellmanParameters yields priv
 * and pub, and GetDiffieHellmanSharedSecret later combines the same p and priv with the other
 * side's pub. EnsureKeyAndIV builds on IsLegalSize and GetRandom.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using ComponentPro.Security;

internal abstract class SecurityUtil {
	private SecurityUtil() {
	}

	private static readonly Object _lock = new Object();

	/// <summary>
	/// Same lookup as the one-argument overload, but throws instead of returning null when
	/// throwException is true.
	/// </summary>
	public static Object CreateCryptoAlgorithm(String algorithm, Boolean throwException) {
		Object alg = CreateCryptoAlgorithm(algorithm);

		if (alg == null) {
			if (throwException) {
				throw new CryptographicException(String.Format("Algorithm '{0}' is not available.", algorithm));
			}
		}
		return alg;
	}

	/// <summary>
	/// Names are case-sensitive, may carry the System.Security.Cryptography. prefix, and any
	/// unmatched name yields null; e.g. "System.Security.Cryptography.SHA-256" becomes "SHA-256",
	/// then "SHA256", giving SHA256Managed unless FIPS-only is on.
	/// </summary>
	public static Object CreateCryptoAlgorithm(String algorithm) {
		Int32 platform = (Int32)Environment.OSVersion.Platform;
		Int32 majorVersion = Environment.Version.Major;

		String standardPrefix = "System.Security.Cryptography.";
		if (algorithm.StartsWith(standardPrefix, StringComparison.Ordinal)) {
			algorithm = algorithm.Substring(standardPrefix.Length);
		}

		Boolean fipsOnly = SecuritySettings.FipsAlgorithmsOnly;

		// Names matched here are returned whatever the FIPS setting.
		switch (algorithm) {
			case "SHA":
			case "SHA1":
			case "HashAlgorithm":
				return SHA1.Create();
			case "MD5":
				return MD5.Create();
			case "DES":
				return DES.Create();
			case "3DES":
			case "TripleDES":
			case "Triple DES":
			case "SymmetricAlgorithm":
				return TripleDES.Create();
			case "RC2":
				return RC2.Create();
			case "AsymmetricAlgorithm":
			case "RSA":
				return new RSACryptoServiceProvider();
			case "DSA":
				return new DSACryptoServiceProvider();
		}

		if (!fipsOnly) {
			switch (algorithm) {
				case "RC4":
				case "ArcFour":
					return RC4Managed.Create();
				case "Blowfish":
					return BlowfishManaged.Create();
				case "Twofish":
					return TwofishManaged.Create();
				case "AES":
				case "Rijndael":
					// Without ForceManagedAes, AES falls through to the last switch, which also
					// ends in RijndaelManaged when FIPS-only is off.
					if (SecuritySettings.ForceManagedAes) {
						return new RijndaelManaged();
					}
					break;
			}
		}

		switch (algorithm) {
			case "SHA-256":
			case "SHA-384":
			case "SHA-512":
				algorithm = algorithm.Replace("-", "");
				goto case "SHA256";
			case "SHA256":
			case "SHA384":
			case "SHA512":
				if (fipsOnly) {
					break;
				}
				
				switch (algorithm) {
					case "SHA256":
						return new SHA256Managed();
					case "SHA384":
						return new SHA384Managed();
					case "SHA512":
						return new SHA512Managed();
					case "Aes":
						return new RijndaelManaged();
				}
				break;
			// "Aes" reaches the inner switch only through this goto, so with FIPS-only on, AES and
			// Rijndael yield null.
			case "Rijndael":
			case "AES":
				algorithm = "Aes";
				if (!SecuritySettings.ForceManagedAes) {
					goto case "SHA256";
				}

				break;
		}

		return null;
	}

	/// <summary>
	/// Rejects p whose GetSize lies outside 128..16384, then draws priv as size/8 nonzero random
	/// bytes (size 1024 gives 128 bytes) and sets pub to random1 raised to priv modulo p.
	/// </summary>
	public static void GenerateDiffieHellmanParameters(byte[] random1, byte[] p, out byte[] priv, out byte[] pub) {
		BigInt P = new BigInt(p, false);
		BigInt R = new BigInt(random1, false);

		Int32 size = P.GetSize();
		if (size < 128 || size > 16384) {
			throw new CryptographicException("Unsupported key size ({0}).", size.ToString());
		}

		Int32 bytes = size / 8;
		priv = new Byte[bytes];

		RandomNumberGenerator rng = RandomNumberGenerator.Create();
		rng.GetNonZeroBytes(priv);
		BigInt X = new BigInt(priv, false);

		BigInt Y;
		// && binds before ||, so plain ModPow runs when FIPS-only is off and the platform is not
		// WinCE, or when FipsValidationRequired is false; otherwise FipsController.ModPow is used.
		if (!SecuritySettings.FipsAlgorithmsOnly
			&& Environment.OSVersion.Platform != PlatformID.WinCE
			|| !FipsController.FipsValidationRequired()
		){
			Y = R.ModPow(X, P);
		} else {
			Y = FipsController.ModPow(R, X, P, "Diffie-Hellman");
		}

		pub = Y.GetBytes(true);
	}

	/// <summary>
	/// Computes pub raised to priv modulo p, with the same choice between plain and FIPS ModPow.
	/// </summary>
	public static Byte[] GetDiffieHellmanSharedSecret(byte[] p, byte[] priv, byte[] pub) {
		BigInt P = new BigInt(p, false);
		BigInt X = new BigInt(priv, false);
		BigInt R = new BigInt(pub, false);

		BigInt Z;
		if (!SecuritySettings.FipsAlgorithmsOnly
			&& Environment.OSVersion.Platform != PlatformID.WinCE
			|| !FipsController.FipsValidationRequired()
		){
			Z = R.ModPow(X, P);
		} else {
			Z = FipsController.ModPow(R, X, P, "Diffie-Hellman");
		}

		return Z.GetBytes(true);
	}


	/// <summary>
	/// Steps from MinSize to MaxSize by SkipSize; with 128, 256, 64, a value of 192 passes and 160
	/// fails. A SkipSize of 0 accepts only MinSize.
	/// </summary>
	static Boolean IsLegalSize(KeySizes range, Int32 bits) {
		if (bits < range.MinSize) {
			return false;
		}

		for (Int32 size = range.MinSize; size <= range.MaxSize; size += range.SkipSize) {
			if (size == bits) {
				return true;
			}
			if (range.SkipSize == 0) {
				break;
			}
		}

		return false;
	}

	/// <summary>
	/// True when any range accepts bits; an empty array accepts nothing.
	/// </summary>
	static Boolean IsLegalSize(KeySizes[] ranges, Int32 bits) {
		for (Int32 i = 0; i < ranges.Length; i++) {
			if (IsLegalSize(ranges[i], bits)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Zero yields an empty array.
	/// </summary>
	internal static byte[] GetRandom(Int32 bytes) {
		RandomNumberGenerator rng = RandomNumberGenerator.Create();
		byte[] random = new byte[bytes];
		rng.GetBytes(random);
		return random;
	}

	/// <summary>
	/// A null key becomes defaultKeyBits/8 random bytes, else its bit length must be legal. ECB
	/// discards any IV; other modes get a random IV when null or need exactly defaultIvBits.
	/// </summary>
	internal static void EnsureKeyAndIV(ref byte[] key, ref byte[] iv, Int32 defaultKeyBits,
		Int32 defaultIvBits, CipherMode mode, KeySizes[] legalKeySizes)
	{
		// Key
		if (key == null) {
			key = GetRandom(defaultKeyBits / 8);
		} else if (!IsLegalSize(legalKeySizes, key.Length * 8)) {
			throw new CryptographicException("Invalid key size.");
		}

		// IV
		if (mode == CipherMode.ECB) {
			iv = null;
		} else if (iv == null) {
			iv = GetRandom(defaultIvBits / 8);
		} else if (iv.Length * 8 != defaultIvBits) {
			throw new CryptographicException("Invalid IV size.");
		}
	}

	/// <summary>
	/// Big-endian: bytes 01 02 03 04 read as 0x01020304; offset+3 must lie inside buffer.
	/// </summary>
	internal static UInt32 ReadBigInt32(Byte[] buffer, Int32 offset) {
		return
			((UInt32)buffer[offset] << 24) |
			((UInt32)buffer[offset + 1] << 16) |
			((UInt32)buffer[offset + 2] << 8) |
			(UInt32)buffer[offset + 3];
	}

	/// <summary>
	/// Fills from offset+3 backwards, so the lowest byte lands last, mirroring ReadBigInt32.
	/// </summary>
	internal static void WriteBigInt32(UInt32 value, Byte[] buffer, Int32 offset) {
		for (Int32 i = 3; i >= 0; i--) {
			buffer[offset + i] = (Byte)(value & 0x000000FF);
			value >>= 8;
		}
	}

	/// <summary>
	/// Little-endian: bytes 01 02 03 04 read as 0x04030201.
	/// </summary>
	internal static UInt32 ReadLittleInt32(Byte[] buffer, Int32 offset) {
		return 
			(UInt32)buffer[offset] |
			((UInt32)buffer[offset + 1] << 8) |
			((UInt32)buffer[offset + 2] << 16) |
			((UInt32)buffer[offset + 3] << 24);
	}

	/// <summary>
	/// Writes the lowest byte first at offset, mirroring ReadLittleInt32.
	/// </summary>
	internal static void WriteLittleInt32(UInt32 value, Byte[] buffer, Int32 offset) {
		for (Int32 i = 0; i < 4; i++) {
			buffer[offset + i] = (Byte)(value & 0x000000FF);
			value >>= 8;
		}
	}
}
