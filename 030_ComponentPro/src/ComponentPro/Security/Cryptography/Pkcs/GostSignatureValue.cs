/*
 * Converts signature bytes between their stored form and their raw form according to the
 * certificate's signature type, and defines ASN.1 sequence types for password-based key
 * parameters. RSA and GOST signatures pass through unchanged, while DSA signatures are unwrapped
 * from or wrapped in a SignatureValue structure. The BER decoder fills each sequence by calling
 * GetValueAt once per element index and then calling VerifyValue. Encode writes the same fields
 * back in index order.
 */
using System.Security.Cryptography;
using ComponentPro.Security.Certificates;

namespace ComponentPro.Security.Cryptography.Pkcs
{
	internal class GostSignatureValue
	{
		#region Constructing

		public static byte[] DecodeSignature( byte[] pbEncodedSignature, CertSign certSignType)
		{
			switch ( certSignType)
			{
				case CertSign.Rsa:
				case CertSign.Gost:
					return pbEncodedSignature;
				// A DSA signature is held as a BER-encoded SignatureValue, so decoding parses that
				// structure and returns its raw signature bytes.
				case CertSign.Dsa:
					SignatureValue dsigValue = new SignatureValue();
					BerDecoder.Decode( dsigValue, pbEncodedSignature);

					return dsigValue.GetRawSignature();
				default:
					throw new CryptographicException( "Unsupported signature algorithm.");
			}
		}

		public static byte[] EncodeSignature( byte[] pbBlobSignature, CertSign certSignType)
		{
			switch ( certSignType)
			{
				case CertSign.Rsa:
				case CertSign.Gost:
					return pbBlobSignature;
				case CertSign.Dsa:
					// This is the inverse of the DSA branch in DecodeSignature: the raw blob is
					// wrapped in a SignatureValue and BER-encoded.
					SignatureValue dsigValue = new SignatureValue( pbBlobSignature);
					return BerEncoder.GetEncoded( dsigValue);
				default:
					throw new CryptographicException( "Unsupported signature algorithm.");
			}
		}

		#endregion
	}

	#region Encoding/decoding

	internal class Pbes2RecipientInfoValue : Asn1
	{
		#region Encoding/decoding

		private AlgorithmIdentifier m_KeyDerivationAlgorithm;
		private AlgorithmIdentifier m_KeyEncryptionAlgorithm;

		public Pbes2RecipientInfoValue()
		{
		}

		public Pbes2RecipientInfoValue( AlgorithmIdentifier keyDerivationAlgorithm, AlgorithmIdentifier keyEncryptionAlgorithm)
		{
			m_KeyDerivationAlgorithm = keyDerivationAlgorithm;
			m_KeyEncryptionAlgorithm = keyEncryptionAlgorithm;
		}

		public AlgorithmIdentifier KeyDerivationAlgorithm
		{
			get { return m_KeyDerivationAlgorithm; }
		}

		public AlgorithmIdentifier KeyEncryptionAlgorithm
		{
			get { return m_KeyEncryptionAlgorithm; }
		}

		void Asn1.CheckTag( Asn1Tag tag, bool isConstructed, int index)
		{
			BerDecoder.CheckTag( Asn1Tag.Sequence, tag, isConstructed);
		}

		/// <summary>
		/// Each index gets a fresh AlgorithmIdentifier that the decoder fills, so a field stays
		/// null only when the sequence lacks that element, which VerifyValue then rejects.
		/// </summary>
		Asn1 Asn1.GetValueAt( Asn1Tag tag, bool isConstructed, int index)
		{
			switch ( index)
			{
				case 0:
					m_KeyDerivationAlgorithm = new AlgorithmIdentifier();
					return m_KeyDerivationAlgorithm;
				case 1:
					m_KeyEncryptionAlgorithm = new AlgorithmIdentifier();
					return m_KeyEncryptionAlgorithm;
			}

			return null;
		}

		void Asn1.SetValueAt( byte[] input, int start, int length)
		{
		}

		void Asn1.VerifyValue()
		{
			if ( m_KeyDerivationAlgorithm == null)
				throw new CryptographicException( "Key derivation algorithm not found in PBES2Parameters.");
			if ( m_KeyEncryptionAlgorithm == null)
				throw new CryptographicException( "Key encryption algorithm not found in PBES2Parameters.");
		}

		void Asn1.Encode( BerEncoder encoder)
		{
			Asn1[] values = new Asn1[] { m_KeyDerivationAlgorithm, m_KeyEncryptionAlgorithm};
			encoder.EncodeSequence( values);
		}

		#endregion
	}

	internal class PbeParameter : Asn1
	{
		/// <summary>
		/// This flag is set only when decoding reaches element 1, so VerifyValue rejects a sequence
		/// that holds a salt but no iteration count.
		/// </summary>
		private bool m_IterationCountFound;
		private readonly OctetString m_Salt = new OctetString();
		private readonly Integer m_IterationCount = new Integer();

		public PbeParameter()
		{
		}

		/// <summary>
		/// The readonly fields may still be replaced here, which overrides their empty
		/// initializers.
		/// </summary>
		public PbeParameter( byte[] salt, int iterationCount)
		{
			m_Salt = new OctetString( salt);
			m_IterationCount = new Integer( iterationCount);
		}

		public byte[] GetSalt()
		{
			// A copy is returned so that callers cannot change the stored salt through the array.
			return (byte[])m_Salt.Value.Clone();
		}

		public int IterationCount
		{
			get { return m_IterationCount.ToInt32(); }
		}

		#region Encoding/decoding

		void Asn1.CheckTag( Asn1Tag tag, bool isConstructed, int index)
		{
			BerDecoder.CheckTag( Asn1Tag.Sequence, tag, isConstructed);
		}

		/// <summary>
		/// Unlike Pbes2RecipientInfoValue, the existing salt and count objects are handed out and
		/// filled in place.
		/// </summary>
		Asn1 Asn1.GetValueAt( Asn1Tag tag, bool isConstructed, int index)
		{
			switch ( index)
			{
				case 0: return m_Salt;
				case 1:
					m_IterationCountFound = true;
					return m_IterationCount;
			}

			return null;
		}

		void Asn1.SetValueAt( byte[] input, int start, int length)
		{
		}

		void Asn1.VerifyValue()
		{
			if ( !m_IterationCountFound)
				throw new CryptographicException( "Invalid PBEParameter.");
		}

		void Asn1.Encode( BerEncoder encoder)
		{
			Asn1[] values = new Asn1[] { m_Salt, m_IterationCount};
			encoder.EncodeSequence( values);
		}

		#endregion
	}

	#endregion
}
