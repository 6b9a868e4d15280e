/*
 * Wraps one RSA, DSA or Diffie-Hellman AsymmetricAlgorithm together with its KeyAlgorithm tag and
 * a flag saying whether this object owns it. A key arrives through FromAlgorithm, an Import
 * overload or GenerateKey; Import and GenerateKey first drop the previous key through
 * ClearAlgorithm. Export, signing, verification, encryption and decryption pick their path by
 * testing the runtime type of the held algorithm. The private FromCspParameters overloads try the
 * platform CryptoServiceProvider classes first and fall back to managed classes unless FIPS-only
 * mode is set. Whether each provider works is cached in static nullable flags guarded by
 * s_SyncObject.
 */
using System;

using System.Security;
using System.Security.Cryptography;

using ComponentPro;
using ComponentPro.Security;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Asn1;
using ComponentPro.IO;
using ComponentPro.Interop;
using ComponentPro.Text;
using ComponentPro.Collections;

namespace ComponentPro.Security.Certificates
{
	/// <summary>
	/// RSA/DSA/Diffie-Hellman key.
	/// </summary>
	internal class PublicKey : IDisposable
	{
		/// <summary>
		/// Kept in step with m_algorithm by FromAlgorithm, the Import overloads and GenerateKey,
		/// and returned by the KeyAlgorithm property.
		/// </summary>
		private KeyAlgorithm algorithmIdentifier_;
		private AsymmetricAlgorithm m_algorithm;
		/// <summary>
		/// When true, ClearAlgorithm calls Clear on the instance. FromAlgorithm takes it from the
		/// caller's assignment argument, while Import and GenerateKey always set it to true.
		/// </summary>
		private bool _ownsAsymmetricAlgorithmInstance;
		private bool disposed;

		#region Properties

		public int KeySize
		{
			get 
			{
				// Reports 0 instead of throwing when no key is held, which includes the state
				// after Dispose because ClearAlgorithm nulls the field.
				if(m_algorithm == null) 
                    return 0;
				return m_algorithm.KeySize;
			}
		}

		public KeyAlgorithm KeyAlgorithm
		{
			get { return algorithmIdentifier_; }
		}

		internal AsymmetricAlgorithm algorithm
		{
			get { return m_algorithm; }
		}

		#endregion Properties


		public PublicKey()
		{
		}


		/// <summary>
		/// Only owned instances are cleared; an instance passed in with assignment false is just
		/// released and stays usable by its owner.
		/// </summary>
		private void ClearAlgorithm()
		{
			if(this.m_algorithm != null && this._ownsAsymmetricAlgorithmInstance)
				this.m_algorithm.Clear();
			this._ownsAsymmetricAlgorithmInstance = false;
			this.m_algorithm = null;
		}

		#region Cleaning up

		/// <summary>
		/// Releases any resources held by this parameter.
		/// </summary>
		public void Dispose()
		{
			// A second Dispose call returns here, so the cleanup runs once.
			if(disposed)
				return;

			ClearAlgorithm();
			disposed = true;
		}

		/// <summary>
		/// Import and GenerateKey pass false because they create the key; sign, verify, encrypt,
		/// decrypt and export pass true because they need an existing one.
		/// </summary>
		void EnsureNotDisposed(bool requireKey)
		{
			if(disposed)
				throw new ObjectDisposedException(GetType().Name);

			if(requireKey && m_algorithm == null)
				throw new CryptographicException("No key has been generated yet.");
		}

		#endregion Cleaning up

		#region Instantiation

		/// <param name="algorithm">
		/// <para>
		/// Instance of an RSA, DSA or Diffie-Hellman algorithm.
		/// </para>
		/// </param>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="algorithm"/> is a null reference (Nothing in Visual Basic). 
		/// </exception>
		public static PublicKey FromAlgorithm(AsymmetricAlgorithm algorithm, bool assignment)
		{
			if(algorithm == null)
				throw new ArgumentNullException("algorithm");

			KeyAlgorithm keyAlgorithmIdentifier;
			// The type tests run in order RSA, DSA, DiffieHellman, and anything else is rejected
			// before a PublicKey is built.
			if(algorithm is RSA)
			{
				keyAlgorithmIdentifier = KeyAlgorithm.RSA;
			}
			else if(algorithm is DSA)
			{
				keyAlgorithmIdentifier = KeyAlgorithm.DSA;
			}
			else if(algorithm is DiffieHellman)
			{
				keyAlgorithmIdentifier = KeyAlgorithm.DiffieHellmanPublicNumber;
			}
			else
			{
				throw new CryptographicException("Unsupported key algorithm.");
			}

			// Builds a fresh object, so no earlier key is cleared; assignment true hands the
			// instance's lifetime to this object.
			PublicKey key = new PublicKey();
			key.algorithmIdentifier_ = keyAlgorithmIdentifier;
			key.m_algorithm = algorithm;
			key._ownsAsymmetricAlgorithmInstance = assignment;

			return key;
		}

		#endregion Instantiation

		#region Export

		public AsymmetricPublicKey exportPublicKey()
		{
			EnsureNotDisposed(true);

			RSA rsaAlgorithm = this.m_algorithm as RSA;
			if(rsaAlgorithm != null)
			{
				// ExportParameters(false) exports only the public part; a Diffie-Hellman key falls
				// through to the exception below.
				return new AsymmetricPublicKey(rsaAlgorithm.ExportParameters(false));
			}

			DSA dsaAlgorithm = this.m_algorithm as DSA;
			if(dsaAlgorithm != null)
			{
				return new AsymmetricPublicKey(dsaAlgorithm.ExportParameters(false));
			}

			throw new CryptographicException("Not supported for this key algorithm.");
		}

		public AsymmetricKey exportKey()
		{
			EnsureNotDisposed(true);

			RSA rsaAlgorithm = this.m_algorithm as RSA;
			if(rsaAlgorithm != null)
			{
				// ExportParameters(true) asks for the private part as well, so this path needs a
				// key that holds one.
				return new AsymmetricKey(rsaAlgorithm.ExportParameters(true));
			}

			DSA dsaAlgorithm = this.m_algorithm as DSA;
			if(dsaAlgorithm != null)
			{
				return new AsymmetricKey(dsaAlgorithm.ExportParameters(true));
			}

			throw new CryptographicException("Not supported for this key algorithm.");
		}

		#endregion Export

		#region Import

		public void Import(AsymmetricPublicKey keyParameters)
		{
			EnsureNotDisposed(false);

			// Dispatches on the algorithm recorded in the parameter object to the typed overload;
			// Diffie-Hellman parameters are rejected here.
			switch(keyParameters.algorithmIdentifier__.GetKeyAlgorithm())
			{
				case EKeyAlgorithm.RSA :
					Import(keyParameters.GetRSAParameters());
					break;
				case EKeyAlgorithm.DSA :
					Import(keyParameters.GetDSAParameters());
					break;
				default :
					throw new CryptographicException("Unsupported key algorithm.");
			}
		}

		public void Import(AsymmetricKey keyParameters)
		{
			EnsureNotDisposed(false);
			switch(keyParameters.algorithmIdentifier__.GetKeyAlgorithm())
			{
				case EKeyAlgorithm.RSA :
					this.Import(keyParameters.GetRSAParameters());
					break;
				case EKeyAlgorithm.DSA :
					this.Import(keyParameters.GetDSAParameters());
					break;
				default :
					throw new CryptographicException("Unsupported key algorithm.");
			}
		}

		public void Import(RSAParameters keyParameters)
		{
			EnsureNotDisposed(false);

			// The old key is cleared and nulled before the new one is built, so if
			// FromCspParameters throws, the object is left holding no key.
			ClearAlgorithm();
			m_algorithm = FromCspParameters(keyParameters);
			_ownsAsymmetricAlgorithmInstance = true;
			algorithmIdentifier_ = KeyAlgorithm.RSA;
		}

		public void Import(DSAParameters keyParameters)
		{
			EnsureNotDisposed(false);

			ClearAlgorithm();
			m_algorithm = FromCspParameters(keyParameters);
			_ownsAsymmetricAlgorithmInstance = true;
			algorithmIdentifier_ = KeyAlgorithm.DSA;
		}

		public void Import(OtherParameters keyParameters)
		{
			EnsureNotDisposed(false);

			ClearAlgorithm();
			this.m_algorithm = FromCspParameters(keyParameters);
			this._ownsAsymmetricAlgorithmInstance = true;
			this.algorithmIdentifier_ = KeyAlgorithm.DiffieHellmanPublicNumber;
		}

		public void GenerateKey(KeyAlgorithm keyAlgorithmIdentifier, int keySize)
		{
			EnsureNotDisposed(false);

			// The old key is gone before the algorithm and size are checked, so an unsupported
			// choice also leaves the object without a key.
			ClearAlgorithm();

			switch(keyAlgorithmIdentifier)
			{
				case KeyAlgorithm.RSA :
					RSACryptoServiceProvider rsaAlgorithm = new RSACryptoServiceProvider(keySize);
					rsaAlgorithm.ExportParameters(true);
					m_algorithm = rsaAlgorithm;
					_ownsAsymmetricAlgorithmInstance = true;
					algorithmIdentifier_ = keyAlgorithmIdentifier;
					break;
				case KeyAlgorithm.DSA :
					DSACryptoServiceProvider dsaAlgorithm = new DSACryptoServiceProvider(keySize);
					dsaAlgorithm.ExportParameters(true);
					m_algorithm = dsaAlgorithm;
					_ownsAsymmetricAlgorithmInstance = true;
					algorithmIdentifier_ = keyAlgorithmIdentifier;
					break;

				case KeyAlgorithm.DiffieHellmanPublicNumber :
					OtherParameters dhKeyParameters = new OtherParameters();
					// Diffie-Hellman generation accepts only 1024 or 2048 bits, each with a fixed
					// prime and generator 2; any other size throws.
					switch(keySize)
					{
						case 1024 :
							dhKeyParameters.PrimeModulus = DiffieHellman.GetPrime1024();
							dhKeyParameters.BaseGenerator = new byte[] { 2 };
							break;
						case 2048 :
							dhKeyParameters.PrimeModulus = DiffieHellman.GetPrime2048();
							dhKeyParameters.BaseGenerator = new byte[] { 2 };
							break;

						default :
							throw new CryptographicException("Unsupported key size.");
					}
					Import(dhKeyParameters);
					algorithmIdentifier_ = keyAlgorithmIdentifier;
					break;

				default :
					throw new CryptographicException("Key generation for this algorithm is not supported.");
			}
		}

		#endregion Import

		public byte[] SignHash(byte[] hash, HashAlgorithmType hashAlgorithmIdentifier)
		{
			// The null check comes before the disposed check, so a null hash gives
			// ArgumentNullException even on a disposed object.
			if(hash == null)
				throw new ArgumentNullException("hash");

			EnsureNotDisposed(true);

			var rsaAlgorithm = this.m_algorithm as RSA;
			if(rsaAlgorithm != null)
			{
				// RSA signing passes the hash algorithm by its enum name; DSA accepts only SHA1
				// and signs the hash directly.
				return CryptoHelper.SignHash(rsaAlgorithm, hash, hashAlgorithmIdentifier.ToString(), true);
			}

			var dsaAlgorithm = this.m_algorithm as DSA;
			if(dsaAlgorithm != null)
			{
				if(hashAlgorithmIdentifier != ComponentPro.Security.Certificates.HashAlgorithmType.SHA1)
					throw new CryptographicException("Only SHA-1 hash algorithm is supported by DSA certificates.");
				return dsaAlgorithm.CreateSignature(hash);
			}

			throw new CryptographicException("Signature creation is not supported for this algorithm.");
		}

		public bool VerifyHash(byte[] hash, HashAlgorithmType hashAlgorithmIdentifier, byte[] signature)
		{
			if(hash == null)
				throw new ArgumentNullException("hash");
			if(signature == null)
				throw new ArgumentNullException("signature");

			EnsureNotDisposed(true);

			var rsaAlgorithm = this.m_algorithm as RSA;
			if(rsaAlgorithm != null)
			{
				// Mirrors SignHash: RSA verification goes through CryptoHelper with the enum name,
				// DSA through VerifySignature after the SHA1 check.
				return CryptoHelper.VerifyHash(rsaAlgorithm, hash, hashAlgorithmIdentifier.ToString(), signature);
			}

			var dsaAlgorithm = this.m_algorithm as DSA;
			if(dsaAlgorithm != null)
			{
				if(hashAlgorithmIdentifier != ComponentPro.Security.Certificates.HashAlgorithmType.SHA1)
					throw new CryptographicException("Only SHA-1 hash algorithm is supported by DSA certificates.");
				return dsaAlgorithm.VerifySignature(hash, signature);
			}

			throw new CryptographicException("Signature verification is not supported for this algorithm.");
		}

		public byte[] Encrypt(byte[] rgb)
		{
			if(rgb == null)
				throw new ArgumentNullException("rgb");

			EnsureNotDisposed(true);

			var rsaAlgorithm = this.m_algorithm as RSA;
			if(rsaAlgorithm != null)
			{
				var cryptoServiceProvider = rsaAlgorithm as RSACryptoServiceProvider;
				if(cryptoServiceProvider != null)
				{
					// The false argument selects PKCS#1 v1.5 padding instead of OAEP; other RSA
					// implementations go through the TRSACryptoServiceProvider helper.
					return cryptoServiceProvider.Encrypt(rgb, false);
				}
				else
				{
					return TRSACryptoServiceProvider.Encrypt(rsaAlgorithm, rgb);
				}
			}

			var dhAlgorithm = this.m_algorithm as DiffieHellman;
			if(dhAlgorithm != null)
			{
				// For Diffie-Hellman "encryption" only produces this side's public value, so any
				// non-empty input is refused.
				if(rgb.Length != 0)
					throw new CryptographicException("This algorithm only accepts empty data.");
				return dhAlgorithm.GetPublicKey();
			}

			throw new CryptographicException("Encryption is not supported for this algorithm.");
		}

		public byte[] Decrypt(byte[] rgb)
		{
			if(rgb == null)
				throw new ArgumentNullException("rgb");

			EnsureNotDisposed(true);

			RSA rsaAlgorithm = this.m_algorithm as RSA;
			if(rsaAlgorithm != null)
			{
				var cryptoServiceProvider = rsaAlgorithm as RSACryptoServiceProvider;
				if(cryptoServiceProvider != null)
				{
					return cryptoServiceProvider.Decrypt(rgb, false);
				}
				else
				{
					return TRSACryptoServiceProvider.Decrypt(rsaAlgorithm, rgb);
				}
			}

			var dhAlgorith = this.m_algorithm as DiffieHellman;
			if(dhAlgorith != null)
			{
				// For Diffie-Hellman, rgb is taken as the other side's public value and the result
				// is the shared secret.
				return dhAlgorith.GetSharedSecret(rgb, false);
			}

			throw new CryptographicException("Decryption is not supported for this algorithm.");
		}


		/// <summary>
		/// The cached flag has three states: null means not yet probed, true means the CSP is
		/// usable, false means skip it. The flag is reset whenever
		/// RSACryptoServiceProvider.UseMachineKeyStore changes, because the result may then differ.
		/// </summary>
		private static RSA FromCspParameters(RSAParameters parameters)
		{
			RSA result = null;
			bool? isAvailable;
			lock (s_SyncObject)
			{
				bool useMachineKeyStore = RSACryptoServiceProvider.UseMachineKeyStore;
				if (rsaUseMachineKeyStore_ != useMachineKeyStore)
				{
					isRSACryptoServiceProviderAvailable_ = null;
				}
				// Remembering this flag to check whether the machine key store value changed or not next time
				rsaUseMachineKeyStore_ = useMachineKeyStore;
				isAvailable = isRSACryptoServiceProviderAvailable_;
			}
			
			// The probe runs outside the lock, so two threads may probe at once; the flag they
			// write back is the same.
			if(isAvailable == null || isAvailable.Value)
			{
				bool success = false;
				try
				{
					result = new RSACryptoServiceProvider();
					result.ImportParameters(parameters);
					isAvailable = true;
					success = true;
				}
				catch (CryptographicException)
				{
					isAvailable = true;
				}
				catch (SecurityException)
				{
					isAvailable = false;
				}

				if (isAvailable.HasValue)
				{
					lock (s_SyncObject)
					{
						isRSACryptoServiceProviderAvailable_ = isAvailable;
					}
				}

				if(success)
					return result;
			}

			// Reached when the CSP was skipped or failed; FIPS-only mode forbids the managed
			// TRSACryptoServiceProvider and throws instead.
			if (SecuritySettings.FipsAlgorithmsOnly)
				throw new CryptographicException("RSA CSP not available or doesn't support this key size, and managed RSA forbidden in FIPS-only mode.");
			else
			{
				result = new TRSACryptoServiceProvider(); 
			}

			result.ImportParameters(parameters);
			return result;
		}

		private static DSA FromCspParameters(DSAParameters parameters)
		{
			DSA result = null;
			bool? isAvailable;
			lock (s_SyncObject)
			{
				bool useMachineKeyStore = DSACryptoServiceProvider.UseMachineKeyStore;
				if (dsaUseMachineKeyStore_ != useMachineKeyStore)
				{
					isDSACryptoServiceProviderAvailable_ = null;
				}
				// Remembering this flag to check whether the machine key store value changed or not next time
				dsaUseMachineKeyStore_ = useMachineKeyStore;
				isAvailable = isDSACryptoServiceProviderAvailable_;
				// On a platform without CryptoAPI the first call marks the DSA CSP unavailable for
				// good, with no attempt to construct it.
				if (!isAvailable.HasValue && !PlatformInfo.HasCryptoApi())
				{
					isAvailable = false;
					isDSACryptoServiceProviderAvailable_ = false;
				}
			}
			
			if(isAvailable == null || isAvailable.Value)
			{
				// Parameters are normalized only on this branch; the fallback below uses the
				// normalized copy only when this branch ran.
				parameters = TDSACryptoServiceProvider.NormalizeParameters(parameters);

				int keySize = UnsignedInteger.GetByteLength(parameters.P) * 8;

				result = new DSACryptoServiceProvider();
				bool shouldImportParameters = true;

				// A size outside LegalKeySizes is still tried when it is above 1024, at most 2048
				// and a multiple of 64. For example a 256-byte P gives 2048 bits and is tried,
				// while 1056 bits (1056 % 64 = 32) goes to the managed class. Skipping the import
				// leaves the cache as it was.
				if(!CryptoHelper.VerifyKeySize(result.LegalKeySizes, keySize))
				{
					shouldImportParameters = false;
					if(keySize > 1024 && keySize <= 2048 && keySize % 64 == 0)
						shouldImportParameters = true;
				}

				if(shouldImportParameters)
				{
					bool success = false;
					try
					{
						result.ImportParameters(parameters);
						isAvailable = true;
						success = true;
					}
					catch(CryptographicException)
					{
						isAvailable = true;
					}
					catch(SecurityException)
					{
						isAvailable = false;
					}

					if(isAvailable.HasValue)
					{
						lock(s_SyncObject)
						{
							isDSACryptoServiceProviderAvailable_ = isAvailable;
						}
					}

					if(success)
						return result;
				}
			}

			if (SecuritySettings.FipsAlgorithmsOnly)
				throw new CryptographicException("DSA CSP not available or doesn't support this key size, and managed DSA forbidden in FIPS-only mode.");
			else
            {
                result = new TDSACryptoServiceProvider();
            }

            result.ImportParameters(parameters);
			return result;
		}

		private static DiffieHellman FromCspParameters(OtherParameters parameters)
		{
			DiffieHellman result = null;
			bool? isAvailable;
			lock (s_SyncObject)
			{
				// The Diffie-Hellman cache does not depend on the machine key store; medium trust
				// or a platform without CryptoAPI marks it false permanently.
				isAvailable = isDiffieHellmanCryptoServiceProviderAvailable_;
				if (!isAvailable.HasValue)
				{
					if(SecuritySettings.MediumTrust || !PlatformInfo.HasCryptoApi())
					{
						isAvailable = false;
						isDiffieHellmanCryptoServiceProviderAvailable_ = false;
					}
				}
			}
			// This check runs on every path, so a missing modulus fails before any provider is
			// chosen.
			if(parameters.PrimeModulus == null)
				throw new CryptographicException("Missing prime modulus.");

			if(isAvailable == null || isAvailable.Value)
			{
				// Leading zero bytes are trimmed only to measure the size. For example a 129-byte
				// modulus with a leading 0x00 counts as 1024 bits, while the untrimmed parameters
				// are what gets imported.
				byte[] primeModulus = UnsignedInteger.TrimLeadingZeros(parameters.PrimeModulus);
				int keyBitSize = primeModulus.Length * 8;
				int generatorLength = 0;
				if(parameters.BaseGenerator != null)
					generatorLength = UnsignedInteger.GetByteLength(parameters.BaseGenerator);
				bool shouldImportParameters = false;
				// The CSP is used only when the modulus is at most 4096 bits (1024 without the
				// enhanced provider) and a multiple of 64. Its first trimmed byte must have the
				// top bit set, and the generator may be no longer than the modulus; otherwise the
				// managed class is used.
				int maxKeyBitSize = PlatformInfo.HasEnhancedCryptoProvider() ? 4096 : 1024;
				if(keyBitSize > maxKeyBitSize)
					shouldImportParameters = false;
				else if(keyBitSize % 64 != 0)
					shouldImportParameters = false;
				else if((primeModulus[0] & 0x80) == 0)
					shouldImportParameters = false;
				else if(generatorLength > primeModulus.Length)
					shouldImportParameters = false;
				else shouldImportParameters = true;

				if(shouldImportParameters)
				{
					bool success = false;
					try
					{
						result = new DiffieHellmanCryptoServiceProvider();
						result.ImportParameters(parameters);
						isAvailable = true;
						success = true;
					}
					catch(CryptographicException)
					{
						isAvailable = true;
					}
					catch(SecurityException)
					{
						isAvailable = false;
					}

					if(isAvailable.HasValue)
					{
						lock(s_SyncObject)
						{
							isDiffieHellmanCryptoServiceProviderAvailable_ = isAvailable;
						}
					}

					if(success)
						return result;
				}
			}

			if (SecuritySettings.FipsAlgorithmsOnly)
				throw new CryptographicException("Diffie-Hellman CSP not available or doesn't support this key size, and managed Diffie-Hellman forbidden in FIPS-only mode.");
			else
            {
				result = new DiffieHellmanManaged(); 
            }
            
            result.ImportParameters(parameters);
			return result;
		}


		#region Auxilliary fields

		/// <summary>
		/// Guards every read and write of the static fields below; provider construction and import
		/// happen outside it.
		/// </summary>
		private static readonly object s_SyncObject = new object();
		/// <summary>
		/// The UseMachineKeyStore value seen on the last call, compared on the next call to decide
		/// whether the cached availability still applies.
		/// </summary>
		private static bool rsaUseMachineKeyStore_;
		private static bool dsaUseMachineKeyStore_;
		/// <summary>
		/// Tri-state availability caches shared across all instances, one per algorithm.
		/// </summary>
		private static bool? isRSACryptoServiceProviderAvailable_;
		private static bool? isDSACryptoServiceProviderAvailable_;
		private static bool? isDiffieHellmanCryptoServiceProviderAvailable_;

		#endregion Auxilliary fields
	}
}
