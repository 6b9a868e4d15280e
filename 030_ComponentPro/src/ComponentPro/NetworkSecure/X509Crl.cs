/*
 * Builds, decodes and re-encodes a certificate revocation list held as three parts: raw body
 * bytes, signature algorithm and signature value. The signing constructor assembles a c_JC body
 * from the issuer, the dates and the revoked entries, encodes it, signs those exact bytes and
 * keeps them. The byte[] and serialization constructors instead let c_JB.c_IBC fill the parts
 * through c_KAC, and c_SBB then decodes the body into tbsCertList. Properties read tbsCertList,
 * while GetHash, GetSignature and c_LAC use the stored raw parts.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Security;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.IO;
using System.Runtime.Serialization;
using System.Security.Permissions;
using ComponentPro.Security.Cryptography;
using ComponentPro.NetworkSecure;

namespace ComponentPro.NetworkSecure
{
	/// <summary>
	/// Implements the CertificateRevocationList message structure described in RFC-3280.
	/// </summary>
	[Serializable]
	internal class X509Crl : c_GB, ISerializable
	{
		/// <summary>
		/// GetHash and c_LAC use these bytes, not tbsCertList, so later edits through Extensions or
		/// RevokedCertificates reach neither.
		/// </summary>
		private c_DB rawTbsCertList;
		private c_SE signatureAlgorithm;
		private c_UB signatureValue;
		private c_JC tbsCertList;

		/// <summary>
		/// One signatureAlgorithm object goes into both the body and the outer part, so the check
		/// in c_SBB holds. Its OID is the one GetHash maps to SHA-1.
		/// </summary>
		internal X509Crl(c_YE signer, ComponentPro.Security.Certificates.c_XB issuerCertificate, DateTime thisUpdate, DateTime nextUpdate, System.Collections.IEnumerable revokedCertificates)
		{
			// signature
			signatureAlgorithm = new c_SE(new c_GE("1.2.840.113549.1.1.5"), new c_QB().c_ECC());

			// wrapper
			tbsCertList = new c_JC(issuerCertificate, signatureAlgorithm, thisUpdate, nextUpdate);

			// Find authority key identifier extension, if present.
			byte[] akie = issuerCertificate.c_FFC();
				
			if (akie != null && akie.Length > 0)
			{
				tbsCertList.c_JDC.Add(new X509Extension(new c_GE("2.5.29.35"), false, c_LB.c_CCC(new c_DF(akie))));
			}

			DateTime now = DateTime.Now;
			// Certificate-based entries share one local time cut to the minute, e.g. 14:07:53.9
			// becomes 14:07:00.
			now = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);

			// Any item that is neither a c_MC nor a certificate throws, including a null item.
			foreach (object o in revokedCertificates)
			{
				// revoked certificate entry
				c_MC entry = o as c_MC;
				if (entry != null)
				{
					tbsCertList.c_ZKC.c_UEC(entry);
				}
				else
				{
					// a certificate can be revoked also
					ComponentPro.Security.Certificates.c_XB cert = o as ComponentPro.Security.Certificates.c_XB;
					if (cert != null)
					{	
						entry = new c_MC(cert.c_UFC(), now, c_NC.A);
						tbsCertList.c_ZKC.c_UEC(entry);
					}
					else
					{
						throw new CryptographicException("Invalid object in revoked certificates collection.");
					}
				}
			}

			tbsCertList.c_ZKC.c_VEC();

			// The signature covers exactly these encoded bytes, and the same array is kept as
			// rawTbsCertList.
			MemoryStream rawCrl = new MemoryStream();
			c_LB encoder = new c_LB(rawCrl);
			
			encoder.c_VBC();
			encoder.c_GUB(tbsCertList);
			encoder.c_WBC();
			encoder.c_AUB();
			byte[] rawTbsCrl = rawCrl.ToArray();
				
			byte[] signature = signer.c_AMC(rawTbsCrl);
			signature = c_BG.c_BMC(signature, signer.c_ZB);

			rawTbsCertList = new c_DB(rawTbsCrl);
			signatureValue = new c_UB(signature, 0);
		}

		// construct from asn1/der
		internal X509Crl()
		{
		}

		// This will auto-vivify an uninitialized CRL
		public X509Crl(byte[] data)
		{
			// tbsCertList is set only by c_SBB or the signing constructor, so until then Issuer
			// and the other body properties throw NullReferenceException.
			c_JB.c_IBC((c_GB)this, data);
		}

		public byte[] GetEncoded()
		{
			return c_LB.c_CCC(this);
		}

		public c_OE Issuer
		{
			get
			{
				return tbsCertList.c_DMC;
			}
		}

		public DateTime ThisUpdate
		{
			get
			{
				return tbsCertList.c_EMC;
			}
		}

		public DateTime NextUpdate
		{
			get
			{
				return tbsCertList.c_FMC;
			}
		}

		public X509ExtensionCollection Extensions
		{
			get
			{
				return tbsCertList.c_JDC;
			}
		}

		public c_KC RevokedCertificates
		{
			get
			{
				return tbsCertList.c_ZKC;
			}
		}

		public ComponentPro.Security.Certificates.c_ZB KeyAlgorithm
		{
			get
			{
				return this.signatureAlgorithm.c_GMC();
			}
		}

		public ComponentPro.Security.Certificates.HashAlgorithmType SignatureHashAlgorithm
		{
			get
			{
				return signatureAlgorithm.c_IMC();
			}
		}

		public byte[] GetHash()
		{
			System.Security.Cryptography.HashAlgorithm hash;

			// Any OID outside these five throws. The hash covers only the body bytes.
			switch (signatureAlgorithm.c_CEC.c_RAC)
			{
				case "1.2.840.113549.1.1.4":
				hash = MD5.Create();
				break;

				case "1.2.840.113549.1.1.5":
				hash = SHA1.Create();
				break;

				case "1.2.840.113549.1.1.11":
				hash = (System.Security.Cryptography.HashAlgorithm)c_SD.c_KMC("SHA256", true);
				break;

				case "1.2.840.113549.1.1.12":
				hash = (System.Security.Cryptography.HashAlgorithm)c_SD.c_KMC("SHA384", true);
				break;

				case "1.2.840.113549.1.1.13":
				hash = (System.Security.Cryptography.HashAlgorithm)c_SD.c_KMC("SHA512", true);
				break;

				default:
				throw new CryptographicException("Unsupported hash algorithm.");
			}

			return hash.ComputeHash(rawTbsCertList.c_RAC);
		}

		public byte[] GetSignature()
		{
			return (byte[])signatureValue.c_RAC.Clone();
		}

		void c_GB.c_J2B(c_FB tag, bool isConstructed, int index)
		{
			c_JB.c_JAC(c_FB.M, tag, isConstructed);
		}

		c_GB c_GB.c_KAC(c_FB tag, bool isConstructed, int index)
		{
			// The first three child elements become body, algorithm and signature; any further
			// element gets null.
			switch (index)
			{
				case 0: // body
				{
					rawTbsCertList = new c_DB();
						
					return rawTbsCertList;
				}
				case 1: // algorithm
				{
					signatureAlgorithm = new c_SE();
						
					return signatureAlgorithm;
				}
				case 2: // signature
				{
					signatureValue = new c_UB();
						
					return signatureValue;
				}
			}
				
			return null;
		}

		void c_GB.c_MAC(byte[] data, int offset, int count)
		{
		}

		void c_GB.c_SBB()
		{
			if (rawTbsCertList == null)
			{
				throw new CryptographicException("TBSCertList not found in certificate.");
			}

			if (signatureAlgorithm == null)
			{
				throw new CryptographicException("Signature algorithm not found in certificate.");
			}

			if (signatureValue == null)
			{
				throw new CryptographicException("Signature not found in certificate.");
			}

			// decode inner sequence
			tbsCertList = new c_JC();
			// The body is decoded from the kept raw bytes, so both views hold the same content.
			c_JB.c_IBC((c_GB)tbsCertList, rawTbsCertList.c_RAC);

			tbsCertList.c_JDC.c_VEC();
			tbsCertList.c_ZKC.c_VEC();

			byte[] sigAlg1 = c_LB.c_CCC(signatureAlgorithm);
			byte[] sigAlg2 = c_LB.c_CCC(tbsCertList.c_OMC);
			// Both identifiers are re-encoded and compared byte for byte, and a mismatch rejects
			// the CRL.
			if (!c_NB.c_LCC(sigAlg1, sigAlg2))
			{
				throw new CryptographicException("Signature algorithms do not match.");
			}
		}

		void c_GB.c_LAC(c_LB encoder)
		{
			encoder.c_XBC(rawTbsCertList, signatureAlgorithm, signatureValue);
		}

		/// <summary>
		/// Repeats on a built CRL the two c_VEC calls that c_SBB makes after decoding.
		/// </summary>
		internal void Seal()
		{
			tbsCertList.c_JDC.c_VEC();
			tbsCertList.c_ZKC.c_VEC();
		}

		#region ISerializable

		private X509Crl(SerializationInfo info, StreamingContext context)
			: this()
		{
			// Reads the encoding that GetObjectData stored and decodes it as the byte[]
			// constructor does.
			byte[] data = (byte[])info.GetValue("data", typeof(byte[]));
			c_JB.c_IBC((c_GB)this, data);
		}

		[SecurityCritical]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			byte[] data = c_LB.c_CCC(this);
			info.AddValue("data", data);
		}

		#endregion
	}
}
