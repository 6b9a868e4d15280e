/*
 * Holds the nine integers of an RSA private key (version, modulus, public and private exponents,
 * two primes, two CRT exponents, coefficient). It can be built empty to be filled by the decoder,
 * from RSAParameters, or from a pair of length-prefixed public and private key blobs. While
 * decoding, the c_GB callbacks hand back the field that matches each element's position, and
 * position 8 marks the key complete for c_SBB to check. c_OGC converts the fields back to
 * RSAParameters, and c_LAC writes them in the same order, adding otherPrimeInfos only when one was
 * decoded.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

internal class c_LG : c_GB
{
	private readonly c_NB version;

	private readonly c_NB modulus;

	private readonly c_NB publicExponent;

	private readonly c_NB privateExponent;

	private readonly c_NB prime1;

	private readonly c_NB prime2;

	private readonly c_NB exponent1;

	private readonly c_NB exponent2;

	private readonly c_NB coefficient;

	private c_DB otherPrimeInfos;

	private bool isComplete;

	public c_LG()
	{
		this.version = new c_NB();
		this.modulus = new c_NB();
		this.publicExponent = new c_NB();
		this.privateExponent = new c_NB();
		this.prime1 = new c_NB();
		this.prime2 = new c_NB();
		this.exponent1 = new c_NB();
		this.exponent2 = new c_NB();
		this.coefficient = new c_NB();
	}

	public c_LG(RSAParameters parameters)
	{
		this.version = new c_NB(0);
		this.modulus = new c_NB(parameters.Modulus, false);
		this.publicExponent = new c_NB(parameters.Exponent, false);
		this.privateExponent = new c_NB(parameters.D, false);
		this.prime1 = new c_NB(parameters.P, false);
		this.prime2 = new c_NB(parameters.Q, false);
		this.exponent1 = new c_NB(parameters.DP, false);
		this.exponent2 = new c_NB(parameters.DQ, false);
		this.coefficient = new c_NB(parameters.InverseQ, false);
	}

	/// <summary>
	/// Reads one length-prefixed field: a 4-byte big-endian length, then that many bytes. For
	/// example, 00 00 00 07 followed by the bytes of "ssh-rsa" returns those 7 bytes.
	/// </summary>
	private static byte[] c_GMD(BinaryReader reader)
	{
		byte[] array = reader.ReadBytes(4);
		// BitConverter follows host byte order, so on little-endian hosts the length is reversed
		// first; otherwise 00 00 00 07 would read as 117440512.
		if (BitConverter.IsLittleEndian)
		{
			Array.Reverse(array, 0, array.Length);
		}
		int value = BitConverter.ToInt32(array, 0);
		return reader.ReadBytes(value);
	}

	/// <summary>
	/// The public blob must begin with the 7-byte type name "ssh-rsa", followed by the exponent and
	/// then the modulus. The private blob holds d, p, q and the coefficient, in that order.
	/// </summary>
	internal c_LG(BinaryReader publicReader, BinaryReader privateReader)
	{
		byte[] array = c_LG.c_GMD(publicReader);
		if (array.Length != 7 || Encoding.ASCII.GetString(array, 0, array.Length) != "ssh-rsa")
		{
			throw new CryptographicException("Invalid RSA private key.");
		}
		
        byte[] exponent = c_LG.c_GMD(publicReader);
		byte[] modulus = c_LG.c_GMD(publicReader);
		byte[] privateExponent = c_LG.c_GMD(privateReader);
		byte[] prime = c_LG.c_GMD(privateReader);
		byte[] prime2 = c_LG.c_GMD(privateReader);
		byte[] coefficient = c_LG.c_GMD(privateReader);
		this.version = new c_NB(0);
		this.modulus = new c_NB(modulus, false);
		this.publicExponent = new c_NB(exponent, false);
		this.privateExponent = new c_NB(privateExponent, false);
		this.prime1 = new c_NB(prime, false);
		this.prime2 = new c_NB(prime2, false);
		this.coefficient = new c_NB(coefficient, false);
		// The blobs carry no CRT exponents, so they are derived here as d mod (p-1) and d mod
		// (q-1). For example, with d = 23 and p = 11, exponent1 = 23 mod 10 = 3.
		c_MD primeMinusOne = new c_MD(prime, false) - (c_MD)1;
		c_MD prime2MinusOne = new c_MD(prime2, false) - (c_MD)1;
		c_MD d = new c_MD(privateExponent, false);
		c_MD dp = d % primeMinusOne;
		c_MD dq = d % prime2MinusOne;
		this.exponent1 = new c_NB(dp.c_GCC(false), false);
		this.exponent2 = new c_NB(dq.c_GCC(false), false);
	}

	public RSAParameters c_OGC()
	{
        RSAParameters rsaParameters = default(RSAParameters);
        rsaParameters.Modulus = c_NB.c_JCC(this.modulus.c_RAC);
		// num is the modulus byte length. It is passed as the size bounds for D, which has the
		// same size as the modulus.
		int num = rsaParameters.Modulus.Length;
        rsaParameters.Exponent = c_NB.c_JCC(this.publicExponent.c_RAC);
        rsaParameters.D = c_NB.c_JCC(this.privateExponent.c_RAC, num, num + 1);
		// The primes and the CRT values are about half the modulus size. A 256-byte modulus
		// therefore gives bounds of 128 and 129 here.
		num /= 2;
        rsaParameters.P = c_NB.c_JCC(this.prime1.c_RAC, num, num + 1);
        rsaParameters.Q = c_NB.c_JCC(this.prime2.c_RAC, num, num + 1);
        rsaParameters.DP = c_NB.c_JCC(this.exponent1.c_RAC, num, num + 1);
        rsaParameters.DQ = c_NB.c_JCC(this.exponent2.c_RAC, num, num + 1);
        rsaParameters.InverseQ = c_NB.c_JCC(this.coefficient.c_RAC, num, num + 1);
		return rsaParameters;
	}

	void c_GB.c_J2B(c_FB type, bool constructed, int tag)
	{
		// Passes c_FB.M, together with the element's type and form, to c_JB.c_JAC; the tag is not
		// used.
		c_JB.c_JAC(c_FB.M, type, constructed);
	}

	c_GB c_GB.c_KAC(c_FB type, bool constructed, int tag)
	{
		// tag is the element's position in the key sequence. Unknown positions return null.
		switch (tag)
		{
		case 0:
			return this.version;
		case 1:
			return this.modulus;
		case 2:
			return this.publicExponent;
		case 3:
			return this.privateExponent;
		case 4:
			return this.prime1;
		case 5:
			return this.prime2;
		case 6:
			return this.exponent1;
		case 7:
			return this.exponent2;
		case 8:
			// The coefficient is the last required field, so reaching it is what c_SBB checks.
			this.isComplete = true;
			return this.coefficient;
		case 9:
			// otherPrimeInfos is only created when a tenth element appears, so it stays null for
			// two-prime keys.
			this.otherPrimeInfos = new c_DB();
			return this.otherPrimeInfos;
		default:
			return null;
		}
	}

	/// <summary>
	/// Content bytes are handled by the field objects returned from c_KAC, so nothing is done here.
	/// </summary>
	void c_GB.c_MAC(byte[] v, int tL, int vL)
	{
	}

	void c_GB.c_SBB()
	{
		if (!this.isComplete)
		{
			throw new CryptographicException("Invalid RsaPrivateKey.");
		}
	}

	public void c_LAC(c_LB encoder)
	{
		// otherPrimeInfos is written only if decoding created it, which keeps a two-prime key at
		// nine elements.
		if (this.otherPrimeInfos == null)
		{
            encoder.c_XBC(new c_GB[]
            {
                this.version,
                this.modulus,
                this.publicExponent,
                this.privateExponent,
                this.prime1,
                this.prime2,
                this.exponent1,
                this.exponent2,
                this.coefficient
            });
		}
		else
		{
            encoder.c_XBC(new c_GB[]
            {
                this.version,
                this.modulus,
                this.publicExponent,
                this.privateExponent,
                this.prime1,
                this.prime2,
                this.exponent1,
                this.exponent2,
                this.coefficient,
                this.otherPrimeInfos
            });
		}
	}
}
