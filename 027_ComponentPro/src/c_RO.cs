/*
 * Wraps one asymmetric key pair (RSA, DSA or c_BP) behind a single object that can import,
 * generate and export keys, sign and verify hashes, and encrypt or decrypt data. The held key is
 * either adopted through c_XNC or built by the c_JZB and c_SLC methods. Every public operation
 * first calls EnsureKeyPairGenerated, so use after Dispose fails, as does any key operation before
 * a key exists. Keys flagged temporary are cleared whenever they are replaced or the object is
 * disposed. Static fields shared across instances, guarded by sLock, remember whether the RSA and
 * DSA CSPs can be used.
 */
using System;
using System.Security.Cryptography;

using ComponentPro.Security;
using ComponentPro.Security.Certificates;



#pragma warning disable 1591
// ReSharper disable PossibleNullReferenceException
// ReSharper disable PossibleInvalidCastException
// ReSharper disable InvertIf




internal class c_RO : IDisposable
{


#region Constructor

	public c_RO()
	{
	}

#endregion


#region Public Methods

	/// <summary>
	/// Only a key marked temporary is cleared; a key adopted through c_XNC with temporary false
	/// stays with its caller. Repeat calls do nothing.
	/// </summary>
	public void Dispose()
	{
		if (!mDisposed)
		{
			DisposeTempKeyPair();

			mDisposed = true;
		}
	}

	/// <summary>
	/// The key type is chosen from the runtime type of the algorithm, tested in order RSA, DSA,
	/// c_BP; any other type throws. The instance is then held as is, not copied.
	/// </summary>
	public static c_RO c_XNC(AsymmetricAlgorithm algorithm, bool temporary)
	{
		if (algorithm == null)
			throw new ArgumentNullException("algorithm");

		c_SO keyType;
		if (algorithm is RSA)
			keyType = c_SO.A;
		else if (algorithm is DSA)
			keyType = c_SO.B;
		else if (algorithm is c_BP)
			keyType = c_SO.C;
		else
			throw new CryptographicException("Unsupported key algorithm.");

		return new c_RO {mKeyType = keyType, mKeyPair = algorithm, mTmpKeyPair = temporary};
	}

	/// <summary>
	/// Exports without private parts; a c_BP key reaches the final throw.
	/// </summary>
	public c_GN c_KZB()
	{
		EnsureKeyPairGenerated(true);

		RSA rsa = mKeyPair as RSA;
		if (rsa != null)
			return new c_GN(rsa.ExportParameters(false));

		DSA dsa = mKeyPair as DSA;
		if (dsa != null)
			return new c_GN(dsa.ExportParameters(false));

		throw new CryptographicException("Not supported for this key algorithm.");
	}

	/// <summary>
	/// Same as c_KZB but includes private parameters, so the key must hold them.
	/// </summary>
	public c_EN c_COC()
	{
		EnsureKeyPairGenerated(true);

		RSA rsa = mKeyPair as RSA;
		if (rsa != null)
			return new c_EN(rsa.ExportParameters(true));

		DSA dsa = mKeyPair as DSA;
		if (dsa != null)
			return new c_EN(dsa.ExportParameters(true));

		throw new CryptographicException("Not supported for this key algorithm.");
	}

	/// <summary>
	/// Dispatches on the parameter set's c_LJ value to one of the typed overloads below, which
	/// replaces the current key.
	/// </summary>
	public void c_JZB(c_GN parameters)
	{
		EnsureKeyPairGenerated(false);

		switch (parameters.c_LJ.c_FPD())
		{
			case c_LJ.B:
				c_JZB(parameters.c_WOB());
				break;
			case c_LJ.C:
				c_JZB(parameters.c_JNC());
				break;
			default:
				throw new CryptographicException("Unsupported key algorithm.");
		}
	}

	public void c_JZB(c_EN parameters)
	{
		EnsureKeyPairGenerated(false);

		switch (parameters.c_LJ.c_FPD())
		{
			case c_LJ.B:
				c_JZB(parameters.c_WOB());
				break;
			case c_LJ.C:
				c_JZB(parameters.c_JNC());
				break;
			default:
				throw new CryptographicException("Unsupported key algorithm.");
		}
	}

	/// <summary>
	/// Importing always yields a new object owned here, so it is marked temporary, and the old
	/// temporary key is cleared first.
	/// </summary>
	public void c_JZB(RSAParameters parameters)
	{
		EnsureKeyPairGenerated(false);
		DisposeTempKeyPair();

		mKeyPair = CreateAlgorithm(parameters);
		mTmpKeyPair = true;
		mKeyType = c_SO.A;
	}

	public void c_JZB(DSAParameters parameters)
	{
		EnsureKeyPairGenerated(false);
		DisposeTempKeyPair();

		mKeyPair = CreateAlgorithm(parameters);
		mTmpKeyPair = true;
		mKeyType = c_SO.B;
	}

	public void c_JZB(c_DP parameters)
	{
		EnsureKeyPairGenerated(false);
		DisposeTempKeyPair();

		mKeyPair = CreateAlgorithm(parameters);
		mTmpKeyPair = true;
		mKeyType = c_SO.C;
	}

	/// <summary>
	/// Replaces the current key with a freshly generated one of the given type and size.
	/// </summary>
	public void c_SLC(c_SO keyType, int keySize)
	{
		EnsureKeyPairGenerated(false);
		DisposeTempKeyPair();

		switch (keyType)
		{
			case c_SO.A:
				{
					RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(keySize);
					// The export result is discarded; the call is there to make the provider
					// create its key pair now rather than on first use.
					rsa.ExportParameters(true);

					mKeyPair = rsa;
					mTmpKeyPair = true;
					mKeyType = keyType;
				}
				break;
			case c_SO.B:
				{
					DSACryptoServiceProvider dsa = new DSACryptoServiceProvider(keySize);
					dsa.ExportParameters(true);

					mKeyPair = dsa;
					mTmpKeyPair = true;
					mKeyType = keyType;
				}
				break;
			case c_SO.C:
				{
					// Only two sizes are accepted: 1024 uses c_BP.c_CGE() and 2048 uses
					// c_BP.c_DGE(), each with c_ULB set to a one-byte array; any other size throws
					// before the current key is touched again.
					c_DP gost = new c_DP();
					switch (keySize)
					{
						case 1024:
							gost.c_ULB = new byte[] {0x02};
							gost.c_VLB = c_BP.c_CGE();
							break;
						case 2048:
							gost.c_ULB = new byte[] {0x02};
							gost.c_VLB = c_BP.c_DGE();
							break;
						default:
							throw new CryptographicException("Unsupported key size.");
					}

					// c_JZB sets mKeyType itself, so the assignment after it only repeats the
					// value.
					c_JZB(gost);
					mKeyType = keyType;
				}
				break;
			default:
				throw new CryptographicException("Key generation for this algorithm is not supported.");
		}
	}

	/// <summary>
	/// RSA signing goes through c_ZO with the hash algorithm's name; DSA signs the raw hash and
	/// accepts only SHA1.
	/// </summary>
	public byte[] c_OOB(byte[] hash, HashAlgorithmType hashAlgorithm)
	{
		if (hash == null)
			throw new ArgumentNullException("hash");

		EnsureKeyPairGenerated(true);

		RSA rsa = mKeyPair as RSA;
		if (rsa != null)
			return c_ZO.c_OOB(rsa, hash, hashAlgorithm.ToString(), true);

		DSA dsa = mKeyPair as DSA;
		if (dsa != null)
		{
			// DSA only supports the SHA-1 hash algorithm
			if (hashAlgorithm != HashAlgorithmType.SHA1)
				throw new CryptographicException("Only SHA-1 hash algorithm is supported by DSA certificates.");

			return dsa.CreateSignature(hash);
		}

		throw new CryptographicException("Signature creation is not supported for this algorithm.");
	}

	/// <summary>
	/// Mirrors c_OOB: same per-algorithm rules, returning the verification result instead of a
	/// signature.
	/// </summary>
	public bool c_TOB(byte[] hash, HashAlgorithmType hashAlgorithm, byte[] signature)
	{
		if (hash == null)
			throw new ArgumentNullException("hash");
		if (signature == null)
			throw new ArgumentNullException("signature");

		EnsureKeyPairGenerated(true);

		RSA rsa = mKeyPair as RSA;
		if (rsa != null)
			return c_ZO.c_TOB(rsa, hash, hashAlgorithm.ToString(), signature);

		DSA dsa = mKeyPair as DSA;
		if (dsa != null)
		{
			// DSA only supports the SHA-1 hash algorithm
			if (hashAlgorithm != HashAlgorithmType.SHA1)
				throw new CryptographicException("Only SHA-1 hash algorithm is supported by DSA certificates.");

			return dsa.VerifySignature(hash, signature);
		}

		throw new CryptographicException("Signature verification is not supported for this algorithm.");
	}

	public byte[] c_DPB(byte[] rgb)
	{
		if (rgb == null)
			throw new ArgumentNullException("rgb");

		EnsureKeyPairGenerated(true);

		RSA rsa = mKeyPair as RSA;
		if (rsa != null)
		{
			// RSACryptoServiceProvider gets its own Encrypt with false for the padding flag; any
			// other RSA goes through c_VP.
			RSACryptoServiceProvider rsaCSP = rsa as RSACryptoServiceProvider;
			if (rsaCSP != null)
				return rsaCSP.Encrypt(rgb, false);

			// must be a managed RSA provider
			return c_VP.c_DPB(rsa, rgb);
		}

		c_BP gost = mKeyPair as c_BP;
		if (gost != null)
		{
			// For a c_BP key the input must be empty, for example a zero-length array; the result
			// comes from the key itself via c_KZB.
			if (rgb.Length > 0)
				throw new CryptographicException("This algorithm only accepts empty data.");

			return gost.c_KZB();
		}

		throw new CryptographicException("Encryption is not supported for this algorithm.");
	}

	public byte[] c_FPB(byte[] rgb)
	{
		if (rgb == null)
			throw new ArgumentNullException("rgb");

		EnsureKeyPairGenerated(true);

		RSA rsa = mKeyPair as RSA;
		if (rsa != null)
		{
			RSACryptoServiceProvider rsaCSP = rsa as RSACryptoServiceProvider;
			if (rsaCSP != null)
				return rsaCSP.Decrypt(rgb, false);

			// must be a managed RSA provider
			return c_VP.c_FPB(rsa, rgb);
		}

		c_BP gost = mKeyPair as c_BP;
		if (gost != null)
			return gost.c_EGE(rgb, false);

		throw new CryptographicException("Decryption is not supported for this algorithm.");
	}

#endregion


#region Public Properties

	/// <summary>
	/// Zero when no key is held.
	/// </summary>
	public int c_ERB
	{
		get { return mKeyPair == null ? 0 : mKeyPair.KeySize; }
	}

	public c_SO c_MNC
	{
		get { return mKeyType; }
	}

	internal AsymmetricAlgorithm c_MJD
	{
		get { return mKeyPair; }
	}

#endregion


#region Private Methods

	/// <summary>
	/// Leaves the object with no key; the temporary flag is reset even when nothing was cleared.
	/// </summary>
	private void DisposeTempKeyPair()
	{
		if (mKeyPair != null && mTmpKeyPair)
			mKeyPair.Clear();

		mTmpKeyPair = false;
		mKeyPair = null;
	}

	private void EnsureKeyPairGenerated(bool keyRequired)
	{
		if (mDisposed)
			throw new ObjectDisposedException(GetType().Name);

		if (keyRequired && mKeyPair == null)
			throw new CryptographicException("No key has been generated yet.");
	}

	/// <summary>
	/// Prefers RSACryptoServiceProvider and falls back to managed c_VP. The cached flag is reset
	/// when UseMachineKeyStore has changed since the last call, because the answer may differ per
	/// key store.
	/// </summary>
	private static RSA CreateAlgorithm(RSAParameters parameters)
	{
		RSA rsa = null;

		// first we need to compute if the CSP uses machine or user keystore

		bool uses;
		bool? allowed;

		lock (sLock)
		{
			uses = RSACryptoServiceProvider.UseMachineKeyStore;
			if (sRsaCspUsesMachineKeyStore != uses)
				sRsaCspAllowed = null;
			sRsaCspUsesMachineKeyStore = uses;
			allowed = sRsaCspAllowed;
		}

		// try the CSP unless it is known to be unusable

		if (allowed != false)
		{
			bool fromCSP = false;

			try
			{
				// create RSA CSP in question
				rsa = new RSACryptoServiceProvider();

				rsa.ImportParameters(parameters);

				// RSA CSP is available and we can use the key size we need

				allowed = true;
				fromCSP = true;
			}
			catch (CryptographicException)
			{
				// A CryptographicException means the CSP exists but rejected this key, so the CSP
				// stays allowed and only this import falls back.
				allowed = true;
			}
			catch (System.Security.SecurityException)
			{
				// A SecurityException means the CSP cannot be used at all, so later calls skip it
				// until the key store setting changes.
				allowed = false;
			}

			// only save if we learned something for sure

			if (allowed.HasValue)
			{
				lock (sLock)
					sRsaCspAllowed = allowed;
			}

			if (fromCSP)
				return rsa;
		}

		// if we got here, fallback to managed implementation is required

		if (SecuritySettings.FipsAlgorithmsOnly)
			throw new CryptographicException("RSA CSP not available or doesn't support this key size, and managed RSA forbidden in FIPS-only mode.");

		rsa = new c_VP();
		rsa.ImportParameters(parameters);

		return rsa;
	}

	/// <summary>
	/// Same pattern as the RSA overload, with two additions: when nothing is cached yet and
	/// c_UU.c_O2A or MediumTrust is set, the CSP is assumed allowed; and the key size is checked
	/// before import.
	/// </summary>
	private static DSA CreateAlgorithm(DSAParameters parameters)
	{
		DSA dsa = null;

		// first we need to compute if the CSP uses machine or user keystore

		bool uses;
		bool? allowed;

		lock (sLock)
		{
			uses = DSACryptoServiceProvider.UseMachineKeyStore;
			if (sDsaCspUsesMachineKeyStore != uses)
				sDsaCspAllowed = null;
			sDsaCspUsesMachineKeyStore = uses;
			allowed = sDsaCspAllowed;

			if (!allowed.HasValue)
			{
				if (c_UU.c_O2A || SecuritySettings.MediumTrust)
				{
					allowed = true;
					sDsaCspAllowed = true;
				}
			}
		}

		// try the CSP unless it is known to be unusable

		if (allowed != false)
		{
			// first compute actual key size of the key to be imported

			parameters = c_EP.c_HGE(parameters);
			// The size in bits is c_GM.c_MZD of P times 8, so a value of 128 gives 1024 bits,
			// after the parameters pass through c_EP.c_HGE.
			int bitSize = c_GM.c_MZD(parameters.P)*8;

			dsa = new DSACryptoServiceProvider();

			// make sure the key size is legal for the CSP

			bool ok = true;

			// A size outside LegalKeySizes skips the import and leaves the cache unchanged, going
			// straight to the c_EP fallback.
			if (!c_ZO.c_KGE(dsa.LegalKeySizes, bitSize))
				ok = false;

			if (ok)
			{
				bool fromCSP = false;

				try
				{
					dsa.ImportParameters(parameters);

					// DSA CSP is available and we can use the key size we need

					allowed = true;
					fromCSP = true;
				}
				catch (CryptographicException)
				{
					allowed = true;
				}
				catch (System.Security.SecurityException)
				{
					allowed = false;
				}

				// only save if we learned something for sure

				if (allowed.HasValue)
				{
					lock (sLock)
						sDsaCspAllowed = allowed;
				}

				if (fromCSP)
					return dsa;
			}
		}

		// if we got here, fallback to managed implementation is required

		if (SecuritySettings.FipsAlgorithmsOnly)
			throw new CryptographicException("DSA CSP not available or doesn't support this key size, and managed DSA forbidden in FIPS-only mode.");

		dsa = new c_EP();
		dsa.ImportParameters(parameters);

		return dsa;
	}

	/// <summary>
	/// Always builds a c_CP and loads the parameters through c_MGE; no CSP check or FIPS check
	/// applies.
	/// </summary>
	private static c_BP CreateAlgorithm(c_DP parameters)
	{
		c_BP gost = null;
		gost = new c_CP();
		gost.c_MGE(parameters);

		return gost;
	}

#endregion


#region Fields

	private c_SO mKeyType;
	private AsymmetricAlgorithm mKeyPair;
	/// <summary>
	/// True when this object owns mKeyPair and must clear it on replacement or Dispose.
	/// </summary>
	private bool mTmpKeyPair;

	private bool mDisposed;

	private static readonly object sLock = new object();

	/// <summary>
	/// Null until a CSP import attempt has given an answer; reset to null when the key store
	/// setting changes.
	/// </summary>
	private static bool? sRsaCspAllowed;
	private static bool sRsaCspUsesMachineKeyStore;

	private static bool? sDsaCspAllowed;
	private static bool sDsaCspUsesMachineKeyStore;

#endregion

}
