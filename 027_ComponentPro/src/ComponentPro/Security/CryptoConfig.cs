using System;
using System.Globalization;
using System.Reflection;
using System.Security.Cryptography;
using ComponentPro.Security.Certificates;
using c_DO = ComponentPro.Security.Cryptography.Pkcs.c_DO;

namespace ComponentPro.Security
{
	/// <summary>
	/// <para>This static class defines available cryptography algorithms and provides some useful operations.
	/// Usually you don't need to use it directly.</para>
	/// </summary>
	/// <example>
	/// <code>SHA1 sha= (SHA1)CryptoConfig.CreateHashAlgorithm("SHA1");</code>
	/// </example>
	internal static class CryptoConfig
	{
		private const string SystemSecurityCryptography = "System.Security.Cryptography.";

		/// <summary>
		/// This is set through SetDefaultRandomNumberGenerator and shared by all callers. While it
		/// is null, each request creates a new generator.
		/// </summary>
		private static RandomNumberGenerator s_RandomNumberGenerator;

		/// <summary>
		/// Creates asymmetric algorithm by provided name.
		/// </summary>
		/// <param name="name">
		/// See <see cref="CreateAlgorithm(string)"/> for detailed information about algorithm names.
		/// </param>
		/// <returns><see cref="AsymmetricAlgorithm"/> instance.</returns>
		/// <exception cref="CryptographicException">
		/// Algorithm name unknown or not available, or specified algorithm isn't asymmetric.
		/// </exception>
		public static AsymmetricAlgorithm CreateAsymmetricAlgorithm(string name)
		{
			AsymmetricAlgorithm ret = CreateAlgorithm(name, true) as AsymmetricAlgorithm;

			// CreateAlgorithm already throws for unknown names, so null here means the name
			// resolved to a type that is not asymmetric.
			if(ret == null)
				throw new CryptographicException(string.Format("Algorithm '{0}' is not asymmetric cipher.", name));

			return ret;
		}

		/// <summary>
		/// Creates hash algorithm by provided name.
		/// </summary>
		/// <param name="name">
		/// See <see cref="CreateAlgorithm(string)"/> for detailed information about algorithm names.
		/// </param>
		/// <returns><see cref="HashAlgorithm"/> instance.</returns>
		/// <exception cref="CryptographicException">
		/// Algorithm name unknown or not available, or specified algorithm isn't hash algorithm.
		/// </exception>
		public static HashAlgorithm CreateHashAlgorithm(string name)
		{
			return CreateHashAlgorithm(name, true);
		}

		public static HashAlgorithm CreateHashAlgorithm(string name, bool throwException)
		{
			HashAlgorithm ret = CreateAlgorithm(name, throwException) as HashAlgorithm;

			if(ret == null)
				if(throwException)
					throw new CryptographicException(string.Format("Algorithm '{0}' is not hash algorithm.", name));

			return ret;
		}

		/// <summary>
		/// Creates symmetric algorithm by provided name and chainning mode.
		/// </summary>
		/// <param name="name">
		/// See <see cref="CreateAlgorithm(string)"/> for detailed information about algorithm names.
		/// </param>
		/// <param name="mode">Symmetric cipher chainning mode. Use <B>(CipherMode)0</B> to skip setting cipher mode.</param>
		/// <param name="padding">Symmetric cipher padding mode. Use <B>(PaddingMode)0</B> to skip setting padding mode.</param>
		/// <returns><see cref="SymmetricAlgorithm"/> instance.</returns>
		/// <exception cref="CryptographicException">
		/// Algorithm name unknown or not available, or specified algorithm isn't symmetric.
		/// </exception>
		/// <remarks>
		/// <para>Cipher mode and padding mode, if provided, overrides defaults.</para>
		/// </remarks>
		public static SymmetricAlgorithm CreateSymmetricAlgorithm(string name, CipherMode mode, PaddingMode padding)
		{
			return CreateSymmetricAlgorithm(name, mode, padding, true);
		}

		public static SymmetricAlgorithm CreateSymmetricAlgorithm(string name, CipherMode mode, PaddingMode padding,
			bool throwException)
		{
			SymmetricAlgorithm ret = CreateAlgorithm(name, throwException) as SymmetricAlgorithm;

			if(ret == null)
				if(throwException)
					throw new CryptographicException(string.Format("Algorithm '{0}' is not symmetric cipher.", name));
				else return null;

			// CipherMode and PaddingMode have no member with value 0, so 0 serves as "keep the
			// algorithm's default".
			if(mode != 0)
				ret.Mode = mode;

			if(padding != 0)
				ret.Padding = padding;

			return ret;
		}

		/// <summary>
		/// Creates arbitrary cryptographic algorithm by provided name.
		/// </summary>
		/// <param name="name">
		/// See <see cref="CreateAlgorithm(string)"/> for detailed information about algorithm names.
		/// </param>
		/// <param name="throwException">
		/// If <B>true</B>, indicates that this method should throw exception if the specified algorithm
		/// isn't available. Otherwise this method returns <B>null</B>.
		/// </param>
		/// <returns>Algorithm instance.</returns>
		/// <exception cref="CryptographicException">
		/// Parameter <B>throwException</B> is <B>true</B> and specified algorithm name unknown or not available.
		/// </exception>
		public static object CreateAlgorithm(string name, bool throwException)
		{
			object ret = CreateAlgorithm(name);

			if(ret == null)
				if(throwException)
					throw new CryptographicException(string.Format("Algorithm '{0}' is not available.", name));

			return ret;
		}

		/// <summary>
		/// Creates arbitrary cryptographic algorithm by provided name.
		/// </summary>
		/// <param name="name">
		/// <para>Algorithm name, such as "SHA1", "RSA", "DH", etc.</para>
		/// <para>The name may be given with or without the "System.Security.Cryptography." prefix. For example,
		/// instead of "System.Security.Cryptography.SHA1", you can specify simply "SHA1".</para>
		/// <para>A trailing "!" allows the component's own implementation even if FIPS mode is enabled.
		/// A trailing "#" prevents the native RSA and DSA implementations from being preferred.</para>
		/// </param>
		/// <returns>Algorithm instance, or <B>null</B> if the algorithm is unknown or not available.</returns>
		public static object CreateAlgorithm(string name)
		{
			if(name.StartsWith(SystemSecurityCryptography, StringComparison.Ordinal))
				name = name.Substring(SystemSecurityCryptography.Length);

			// Check algorithm suffixes.
			bool ignoreFips = name.EndsWith("!", StringComparison.OrdinalIgnoreCase);
			// TrimEnd removes every trailing "!", and "!" is stripped before "#" is checked. So
			// "RSA#!" resolves to RSA, but "RSA!#" becomes "RSA!" and yields null.
			if(ignoreFips)
				name = name.TrimEnd('!');

			bool managedOnly = name.EndsWith("#", StringComparison.OrdinalIgnoreCase);
			if(managedOnly)
				name = name.TrimEnd('#');

			bool fips = SecuritySettings.FipsAlgorithmsOnly;

			// Matching is ordinal and case-sensitive, so "sha1" is not found and returns null.
			switch(name)
			{
				#region Hash algorithms

				// SHA1, the triple DES names, DES and DH are returned whatever the FIPS setting
				// is.
				case "SHA":
				case "SHA1":
				case "HashAlgorithm":
					return System.Security.Cryptography.SHA1.Create();

				case "MD4":
					if(SecuritySettings.FipsAlgorithmsOnly && !ignoreFips) return null;
					return new c_OP(true);

				case "MD5":
					// Without FIPS mode the platform MD5 is used even when "!" is given. The
					// component's c_NP is reached only in FIPS mode with "!".
					if(!SecuritySettings.FipsAlgorithmsOnly) return System.Security.Cryptography.MD5.Create();
					if(ignoreFips) return new c_NP(true);
					return null;
				#endregion

				case "3DES":
				case "TripleDES":
				case "Triple DES":
				case "SymmetricAlgorithm":
					return TripleDES.Create();

				case "DES":
					return System.Security.Cryptography.DES.Create();

				case "RC2":
					if(!SecuritySettings.FipsAlgorithmsOnly) return System.Security.Cryptography.RC2.Create();
					if(ignoreFips) return new c_PO(true);
					return null;

				case "RC4":
				case "ArcFour":
					if(SecuritySettings.FipsAlgorithmsOnly && !ignoreFips) return null;
					return new c_NO(true);

				case "Blowfish":
					if(SecuritySettings.FipsAlgorithmsOnly && !ignoreFips) return null;
					return new c_XO(true);

				case "Twofish":
					if(SecuritySettings.FipsAlgorithmsOnly && !ignoreFips) return null;
					return new c_ZP(true);

				case "AsymmetricAlgorithm":
				case "RSA":
					// Precedence groups this as (!managedOnly && c_NYD) || FipsAlgorithmsOnly, so
					// FIPS mode returns the native provider even when the "#" suffix is given.
					if(!managedOnly && SecuritySettings.c_NYD || SecuritySettings.FipsAlgorithmsOnly)
						return new RSACryptoServiceProvider();
					return new c_VP();

				case "DSA":
					if(!managedOnly && SecuritySettings.c_NYD || SecuritySettings.FipsAlgorithmsOnly)
						return new DSACryptoServiceProvider();
					return new c_EP();

				case "DH":
					return new c_CP();
			}

			// Outside FIPS mode, ForceManagedAes returns RijndaelManaged here. In FIPS mode the
			// same flag makes the next switch return null for AES.
			if(!fips)
				switch(name)
				{
					case "AES":
					case "Rijndael":
						if(SecuritySettings.ForceManagedAes)
							return new RijndaelManaged();
						break;
				}

			switch(name)
			{
				case "SHA-256":
				case "SHA-384":
				case "SHA-512":
					// "SHA-256" becomes "SHA256", so both spellings share the lookup and the
					// managed fallback below.
					name = name.Replace("-", "");
					break;

				case "Rijndael":
				case "AES":
					if(SecuritySettings.ForceManagedAes)
						return null;
					name = "Aes";
					break;

				case "SHA256":
				case "SHA384":
				case "SHA512":
					break;

				default:
					return null;
			}

			object alg= CreateAlgorithmRI(name);
			if(alg != null)
				return alg;

			// In FIPS mode there is no managed fallback for SHA-2 or AES.
			if(fips)
				return null;

			switch(name)
			{
				case "SHA256": return new SHA256Managed();
				case "SHA384": return new SHA384Managed();
				case "SHA512": return new SHA512Managed();

				// RijndaelManaged keeps its default 128-bit block here, which matches the AES
				// block size.
				case "Aes": return new RijndaelManaged();

				default: return null;
			}
		}

		internal static object CreateAlgorithmRI(string name)
		{
			return null;
		}

		#region DH

		/// <summary>
		/// <para>This method has been deprecated. Please use DiffieHellmanManaged or
		/// DiffieHellmanCryptoServiceProvider instead.</para>
		/// </summary>
		[Obsolete(
			"This method has been deprecated. Please use DiffieHellmanManaged or DiffieHellmanCryptoServiceProvider instead.")]
		public static byte[] CalculateDiffieHellmanSecret(byte[] p, byte[] g, byte[] y)
		{
			c_DP dp= new c_DP();
			dp.c_VLB= p;
			dp.c_TGC= g;

			using(c_RO dh = new c_RO())
			{
				dh.c_JZB(dp);

				#region Determine implementation and call algorithm

				// The cast throws InvalidCastException if c_MJD is not a c_BP.
				c_BP dhmgd= (c_BP)dh.c_MJD;

				return dhmgd.c_EGE(y, true);

				#endregion
			}
		}

		#endregion

		#region Internal methods

		private static bool KeyInRange(KeySizes range, int keySizeInBits)
		{
			if(keySizeInBits < range.MinSize || keySizeInBits > range.MaxSize)
				return false;

			int delta= keySizeInBits-range.MinSize;

			// SkipSize 0 means only MinSize is legal. For example, with Min 128, Max 256 and Skip
			// 64, a size of 192 is accepted and 160 is rejected, because 160-128=32 is not a
			// multiple of 64.
			if(range.SkipSize == 0)
				return delta == 0;
			else
			{
				int mod= delta % range.SkipSize;

				return mod == 0;
			}
		}

		internal static bool KeyInRange(KeySizes[] ranges, int keySizeInBits)
		{
			for(int i= 0; i < ranges.Length; i++)
			{
				if(KeyInRange(ranges[i], keySizeInBits))
					return true;
			}

			return false;
		}

		internal static byte[] GetRandomBytes(int bytes)
		{
			RandomNumberGenerator rnd= GetRandomNumberGenerator();
			byte[] ret= new byte[bytes];
			
			rnd.GetBytes(ret);
			return ret;
		}

		internal static void ValidateKeyAndIV(ref byte[] key, ref byte[] iv, int blockSize, int feedbackSize,
			CipherMode mode, KeySizes[] keySizes)
		{
			#region Validate key length

			// A null key is replaced by blockSize/8 random bytes, for example 8 bytes for a 64-bit
			// block. The ref parameters hand generated values back to the caller.
			if(key == null)
				key= GetRandomBytes(blockSize/8);
			else
			{
				if(!KeyInRange(keySizes, key.Length*8))
					throw new CryptographicException("Invalid key size.");
			}

			#endregion

			#region Validate IV length

			// ECB uses no IV, so any supplied IV is replaced by null on return.
			if(mode != CipherMode.ECB)
			{
				if(iv == null)
					iv= GetRandomBytes(feedbackSize/8);
				else
				{
					// A supplied IV must be exactly feedbackSize bits, for example 8 bytes for a
					// feedback size of 64.
					if(iv.Length*8 != feedbackSize)
						throw new CryptographicException("Invalid IV size.");
				}
			}
			else
				iv= null;

			#endregion
		}

		internal static uint ReadBigEndianUInt32(byte[] bytes, int offset)
		{
			// There is no bounds check, so offset+3 must lie inside the array. For example, bytes
			// 12 34 56 78 read as 0x12345678.
			return (((uint)bytes[offset]) << 24) | (((uint)bytes[offset + 1]) << 16) |
				(((uint)bytes[offset + 2]) << 8) | ((uint)bytes[offset + 3]);
		}

		internal static void WriteBigEndianUInt32(uint val, byte[] bytes, int offset)
		{
			// The low byte is written last, so 0x12345678 becomes 12 34 56 78 at offset through
			// offset+3.
			for(int i= 3; i >= 0; i--)
			{
				bytes[offset + i]= (byte)(val & 0xFF);
				val>>= 8;
			}
		}

		internal static uint ReadLittleEndianUInt32(byte[] bytes, int offset)
		{
			// The same bytes 12 34 56 78 read little-endian give 0x78563412.
			return bytes[offset] + (((uint)bytes[offset + 1]) << 8) | (((uint)bytes[offset + 2]) << 16) |
				(((uint)bytes[offset + 3]) << 24);
		}

		internal static void WriteLittleEndianUInt32(uint val, byte[] bytes, int offset)
		{
			// The low byte is written first, so 0x12345678 becomes 78 56 34 12.
			for(int i= 0; i < 4; i++)
			{
				bytes[offset + i]= (byte)(val & 0xFF);
				val >>= 8;
			}
		}

		internal static void SetDefaultRandomNumberGenerator(RandomNumberGenerator generator)
		{
			s_RandomNumberGenerator= generator;
		}

		public static RandomNumberGenerator GetRandomNumberGenerator()
		{
			RandomNumberGenerator generator= s_RandomNumberGenerator;

			if(generator != null)
				return generator;

			// The created generator is not stored, so each call made without a default gets a
			// fresh instance.
			return RandomNumberGenerator.Create();
		}

		#endregion

		#region Public operations not specific to this class

		/// <summary>
		/// Generates random byte array of the specified size.
		/// </summary>
		/// <param name="bites">Random number length in bytes.</param>
		/// <returns>Generated random number.</returns>
		public static byte[] GenerateRandom(int bites)
		{
			// A length of 0 gives an empty array, and a negative length makes the array creation
			// throw OverflowException.
			byte[] ret= new byte[bites];

			GetRandomNumberGenerator().GetBytes(ret);
			return ret;
		}

		/// <summary>
		/// Prepares bytes using the specified signature format.
		/// </summary>
		/// <param name="signature">Signature bytes to prepare for transmitting or storing.</param>
		/// <param name="signatureFormat">Target signature format.</param>
		public static byte[] PrepareSignature(byte[] signature, c_LJ signatureFormat)
		{
			switch(signatureFormat)
			{
				// Format B returns the caller's array itself, not a copy.
				case c_LJ.B: return signature;

				case c_LJ.C:
					c_DO sig= new c_DO();
					c_CM.c_QWC((c_ZK) sig, signature);
					return sig.c_KPD();

				default: throw new CryptographicException("Unsupported signature algorithm.");
			}
		}

		/// <summary>
		/// Decodes signature.
		/// </summary>
		/// <param name="signature">Encoded signature.</param>
		/// <param name="signatureFormat">Encoded signature format.</param>
		/// <returns>Decoded signature.</returns>
		public static byte[] DecodeSignature(byte[] signature, c_LJ signatureFormat)
		{
			switch(signatureFormat)
			{
				case c_LJ.B: return signature;

				case c_LJ.C:
					c_DO sig= new c_DO(signature);
					return c_FM.c_VOD(sig);

				default: throw new CryptographicException("Unsupported signature algorithm.");
			}
		}

		/// <summary>
		/// Gets a Boolean value that indicates whether the asymmetric algorithm contains a public key and a private key.
		/// </summary>
		/// <param name="key">Asymmetric algorithm instance.</param>
		/// <returns>Returns true if the asymmetric algorithm contains only a public key.
		/// Returns false if it may also contain a private key.</returns>
		internal static bool IsPublicOnly(AsymmetricAlgorithm key)
		{
			RSACryptoServiceProvider k1= key as RSACryptoServiceProvider;

			if(k1 != null)
				return k1.PublicOnly;

			DSACryptoServiceProvider k2= key as DSACryptoServiceProvider;

			// Keys of any other type report false, which means they are treated as possibly
			// holding a private key.
			return k2 != null && k2.PublicOnly;
		}

		/// <summary>
		/// Verifies the digital signature using the specified signature scheme.
		/// </summary>
		/// <param name="rsa">RSA asymmetric algorithm instance.</param>
		/// <param name="hash">Hash to verify with.</param>
		/// <param name="halgName">Hash algorithm name.</param>
		/// <param name="signature">RSA signature bytes.</param>
		/// <returns>True if the signature is valid. False otherwise.</returns>
		internal static bool VerifyRSASignature(RSA rsa, byte[] hash, string halgName, byte[] signature)
		{
			if(rsa == null)
				throw new ArgumentNullException("rsa");

			if(hash == null)
				throw new ArgumentNullException("hash");

			if(signature == null)
				throw new ArgumentNullException("signature");
			
			// A name recognised by c_VP.c_BME is replaced by its c_ZNC value before the comparison
			// with "MD5SHA1", so such names reach the same branch.
			c_SP sfmt= c_VP.c_BME(halgName);

			if(sfmt != null)
				halgName= sfmt.c_ZNC;

			RSACryptoServiceProvider rsap= rsa as RSACryptoServiceProvider;

			if(rsap != null)
			{
				if(halgName == "MD5SHA1")
				{
					int major= Environment.Version.Major;

					#region Try to obtain MD5SHA1 natively

					string methodName;
					Type[] types;

					// Runtimes with a major version below 4 name the internal method with a
					// leading underscore and take one extra trailing int argument. The method
					// name, parameter types and argument list must therefore change together.
					if(major < 4)
					{
						methodName= "_VerifySign";
						types= new Type[] {null, typeof(int), typeof(int), typeof(byte[]), typeof(byte[]), typeof(int)};
					}
					else
					{
						methodName= "VerifySign";
						types= new Type[] {null, typeof(int), typeof(int), typeof(byte[]), typeof(byte[])};
					}

					object keyPairHandle;

					// MethodForFigure fills types[0] with the key handle's type and returns null
					// when the internal method or the key handle cannot be found. A null result
					// sends this call to the managed re-import below instead of throwing.
					MethodInfo verifySignMI= MethodForFigure(rsap, methodName, types, out keyPairHandle);

					if(verifySignMI != null)
					{
					    // Exceptions thrown inside the invoked method arrive as
					    // TargetInvocationException and are rethrown as CertificateException
					    // carrying the inner exception.
					    try
					    {
					        int CALG_SSL3_SHAMD5= 0x8008;

					        object[] invokeArgs;

					        if(major < 4)
					        { invokeArgs= new object[] {keyPairHandle, 0x2400, CALG_SSL3_SHAMD5, hash, signature, 0}; }
					        else
					        { invokeArgs= new object[] {keyPairHandle, 0x2400, CALG_SSL3_SHAMD5, hash, signature}; }

					        return (bool)verifySignMI.Invoke(null, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, invokeArgs, CultureInfo.InvariantCulture);
					    }
					    catch(TargetInvocationException ex)
					    { throw new CertificateException("Unable to verify MD5SHA1 hash using RSACryptoServiceProvider.", ex.InnerException); }
					}
					else
					{
						#region Import into our RSA implementation

						// Only the public parameters are exported, which is enough to verify. The
						// c_TOB call at the end of the method then runs on the re-imported key.
						RSAParameters rsaparams= rsap.ExportParameters(false);
						rsap= null; // Release it.

						rsa= new c_VP();
						rsa.ImportParameters(rsaparams);

						#endregion
					}

					#endregion
				}
				else
					return rsap.VerifyHash(hash, halgName, signature);
			}

			return c_VP.c_TOB(rsa, hash, halgName, signature);
		}

		/// <summary>
		/// Creates RSA signature using the specified asymmetric algorithm.
		/// </summary>
		/// <param name="rsa">RSA asymmetric algorithm instance.</param>
		/// <param name="hash">Hash to sign.</param>
		/// <param name="halgName">Hash algorithm name.</param>
		/// <param name="deriveNonNativeParams">
		/// <para>This parameter allows to derive specified algorithm parameters to non-native asymmetric algorithms instance,
		/// so that exception will not be thrown if private key is not available.</para>
		/// <para>Usually only <B>false</B> should be passed as the method argument.</para>
		/// </param>
		/// <returns>The created signature byte array.</returns>
		internal static byte[] CreateRSASignature(RSA rsa, byte[] hash, string halgName, bool deriveNonNativeParams)
		{
			if(rsa == null)
				throw new ArgumentNullException("rsa");

			if(hash == null)
				throw new ArgumentNullException("hash");

			return CreateRSASignature(rsa, hash, halgName, deriveNonNativeParams, null);
		}

		/// <summary>
		/// This overload does not check rsa or hash for null; the public overload above does that
		/// before delegating here.
		/// </summary>
		internal static byte[] CreateRSASignature(RSA rsa, byte[] hash, string halgName, bool deriveNonNativeParams, RSAParametersLoader loader)
		{
			c_SP sfmt= c_VP.c_BME(halgName);

			if(sfmt != null)
				halgName= sfmt.c_ZNC;

			RSACryptoServiceProvider rsap= rsa as RSACryptoServiceProvider;

			if(rsap != null)
			{
				if(halgName == "MD5SHA1")
				{
					int major= Environment.Version.Major;

					#region Try to obtain MD5SHA1 natively

					string methodName;
					Type[] types;

					if(major < 4)
					{
						methodName= "_SignValue";
						types= new Type[] {null, typeof(int), typeof(int), typeof(int), typeof(byte[]), typeof(int)};
					}
					else
					{
						methodName= "SignValue";
						types= new Type[] {null, typeof(int), typeof(int), typeof(int), typeof(byte[])};
					}

					object keyPairHandle;

					MethodInfo signValueMI= MethodForFigure(rsap, methodName, types, out keyPairHandle);

					if(signValueMI != null)
					{
						try
						{
						    int CALG_SSL3_SHAMD5= 0x8008;

						    object[] invokeArgs;

						    if(major < 4)
						    { invokeArgs= new object[] {keyPairHandle, (int)rsap.CspKeyContainerInfo.KeyNumber, 0x2400, CALG_SSL3_SHAMD5, hash, 0}; }
						    else
						    { invokeArgs= new object[] {keyPairHandle, (int)rsap.CspKeyContainerInfo.KeyNumber, 0x2400, CALG_SSL3_SHAMD5, hash}; }

						    return (byte[])signValueMI.Invoke(null, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, invokeArgs, CultureInfo.InvariantCulture);
						}
						catch(TargetInvocationException ex)
						{ throw new CertificateException("Unable to sign MD5SHA1 hash using an associated RSACryptoServiceProvider using reflection.", ex.InnerException); }
					}
					else
					{
						#region Import into our RSA implementation

						RSAParameters rsaparams;

						// When a loader is supplied it replaces ExportParameters(true), and it is
						// always asked for private parameters with derivePk1 set.
						if(loader != null)
							rsaparams= loader(true, true);
						else
							rsaparams= rsap.ExportParameters(true);

						rsap= null; // Release it.

						rsa= new c_VP();
						rsa.ImportParameters(rsaparams);

						#endregion
					}

					#endregion
				}
				else
					return rsap.SignHash(hash, halgName);
			}
			
			return c_VP.c_OOB(rsa, hash, halgName);
		}

		private static MethodInfo MethodForFigure(RSACryptoServiceProvider provider, string figure, Type[] types,
			out object keyPairHandle)
		{
			Type rsacsptype= provider.GetType();

			MethodInfo gkpmi= rsacsptype.GetMethod("GetKeyPair", BindingFlags.Instance | BindingFlags.NonPublic |
				BindingFlags.InvokeMethod);

			if(gkpmi == null)
			{
				keyPairHandle= null;
				return null;
			}

			// GetKeyPair is invoked before _safeKeyHandle is read, so the field is read only after
			// the provider has obtained its key pair.
			gkpmi.Invoke(provider, new object[0]);

			keyPairHandle= rsacsptype.InvokeMember("_safeKeyHandle", BindingFlags.Instance | BindingFlags.NonPublic |
				BindingFlags.GetField, null, provider, null);

			if(keyPairHandle == null)
				return null;

			types[0]= keyPairHandle.GetType();

			Assembly SystemDLL= rsacsptype.Assembly;
			// Passing true makes a missing Utils type throw TypeLoadException instead of returning
			// null, so that case does not fall back to the managed implementation.
			Type utilsType= SystemDLL.GetType("System.Security.Cryptography.Utils", true);

			// The parameter types must match exactly. Any difference yields null, and the caller
			// then falls back to the managed implementation.
			MethodInfo methodFigure= utilsType.GetMethod(figure, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod,
				null, types, null);

			return methodFigure;
		}
		#endregion

		internal delegate RSAParameters RSAParametersLoader(bool includePrivateParameters, bool derivePk1);
	}
}
