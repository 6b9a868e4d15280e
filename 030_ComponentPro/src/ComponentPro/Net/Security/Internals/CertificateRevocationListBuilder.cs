/*
 * Holds the to-be-signed body of a certificate revocation list (version, signature algorithm,
 * issuer, this and next update times, revoked entries and extensions). It is either built from an
 * issuer certificate and two times or filled during DER parsing. Parsing calls ReadFrom, which
 * resets a position offset, then CreateSequence once per child; the optional version and
 * next-update elements raise the offset, so later children still land on fixed cases.
 * CheckIntegrity then requires the signature, issuer and this-update time, and WriteTo writes the
 * fields back in the same order, leaving out absent or empty optional ones.
 */
using System;
using System.Collections;
using ComponentPro.ASN;
using ComponentPro.Security;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.CryptoServices;
using IO = ComponentPro.IO;
#pragma warning disable 0618
#pragma warning disable 0168
#pragma warning disable 0219

namespace ComponentPro.Net.Security.Internals
{
	/// <summary>
	/// Defines certificate revocation list.
	/// </summary>
	internal class CertificateRevocationListBuilder : ASNSequence
	{
		private ASNInteger m_Version;
		private CertificateRevocationListSignatureAlgorithmIdentifier m_Signature;
		private CertificateRevocationListIssuer m_Issuer;
		private ASNUTCTime m_ThisUpdate;
		private ASNUTCTime m_NextUpdate;
		/// <summary>
		/// Both collections start empty rather than null, so WriteTo can test Count after the
		/// parameterless constructor even when the input has no such children.
		/// </summary>
		private CertificateRevokeds m_RevokedCertificates = new CertificateRevokeds();
		private CertificateExts m_Extensions = new CertificateExts();
		/// <summary>
		/// Number of optional elements seen so far (version, next update); CreateSequence subtracts
		/// it from the child position to find the field.
		/// </summary>
		private int m_SequenceCountToReadVersion = 0;

		internal CertificateRevocationListBuilder(ComponentPro.Security.Certificates.ICertificate issuer, CertificateRevocationListSignatureAlgorithmIdentifier signature, DateTime thisUpdate, DateTime nextUpdate)
		{
			m_Version = new ASNInteger(1); // This is v2 CRL.
			m_Signature = signature;
			// Only the issuer certificate's subject name is kept; the certificate itself is not
			// stored.
			m_Issuer = new CertificateRevocationListIssuer(issuer.GetSubjectName());
			m_ThisUpdate = new ASNUTCTime(thisUpdate);
			m_NextUpdate = new ASNUTCTime(nextUpdate);
		}

		internal CertificateRevocationListBuilder() : base()
		{
		}

		/// <summary>
		/// Gets the signature algorithm identifier object of this object.
		/// </summary>
		public CertificateRevocationListSignatureAlgorithmIdentifier SignatureAlgorithmIdentifier
		{
			get{ return this.m_Signature; }
		}

		/// <summary>
		/// Gets the signature algorithm of certificate.
		/// </summary>
		public CertificateAlgorithmIdentifier SignatureAlgorithm
		{
			get{ return this.m_Signature.OidObject; }
		}

		/// <summary>
		/// Gets the CRL issuing time.
		/// </summary>
		public DateTime ThisUpdate
		{
			get{ return this.m_ThisUpdate.GetUTCTime(); }
		}

		/// <summary>
		/// Gets the next CRL issuing time.
		/// </summary>
		public DateTime NextUpdate
		{
			get
			{
				// When the list carries no next-update time, the value is this update plus one
				// day, e.g. 10:00 on one day gives 10:00 the next day.
				if (this.m_NextUpdate == null)
					return this.m_ThisUpdate.GetUTCTime().AddDays(1);
				return this.m_NextUpdate.GetUTCTime();
			}
		}

		/// <summary>
		/// Gets reference to revoked certificates.
		/// </summary>
		public CertificateRevokeds RevokedCertificates
		{
			get { return this.m_RevokedCertificates; }
		}

		/// <summary>
		/// Gets reference to certificate extensions.
		/// </summary>
		public CertificateExts Extensions
		{
			get { return this.m_Extensions; }
		}

		void ASNSequence.ReadFrom(IO.Primitives.IPrimitive primitive, bool isChoice, int tagID)
		{
			ASNHelper.CheckDerSequence(IO.Primitives.IPrimitive.Sequence, primitive, isChoice);
			// Resetting here keeps a reused instance from mapping positions with a count left over
			// from an earlier parse.
			this.m_SequenceCountToReadVersion = 0;
		}

		ASNSequence ASNSequence.CreateSequence(IO.Primitives.IPrimitive primitive, bool isChoice, int tagID)
		{
			// The range admits only the single value 0x10000, which is routed to the extensions
			// wrapped in context tag 0 before the positional switch runs.
			if (tagID >= 0x10000 && tagID <= 0x10000)
			{
				return new ASNContext(this.m_Extensions, 0); // Extensions for certificate
			}

			// Trace with version and next update: tag 0 is an Integer, so the version is read and
			// the offset becomes 1; tags 1, 2 and 3 map to cases 0, 1 and 2 (signature, issuer,
			// this update); tag 4 is a time, so it becomes next update and the offset becomes 2;
			// tag 5 maps to case 3 again and, being a Sequence, becomes the revoked table.
			switch (tagID - m_SequenceCountToReadVersion)
			{
				case 0: // Version
					if (m_SequenceCountToReadVersion == 0 && primitive == IO.Primitives.IPrimitive.Integer)
					{
						this.m_Version = new ASNInteger();
						m_SequenceCountToReadVersion = 1;
						return this.m_Version;
					}
					else
					{
						this.m_Signature = new CertificateRevocationListSignatureAlgorithmIdentifier();
						return this.m_Signature;
					}
				case 1: // Issuer
					this.m_Issuer = new CertificateRevocationListIssuer();
					return this.m_Issuer;
				case 2: // This time...
					this.m_ThisUpdate = new ASNUTCTime();
					return this.m_ThisUpdate;
				case 3: //...and next time when CRL issued
					// A second time value at this position is not accepted: once m_NextUpdate is
					// set, it falls through and, not being a Sequence, yields null.
					if (primitive == IO.Primitives.IPrimitive.UTCTime || primitive == IO.Primitives.IPrimitive.GeneralizedTime)
					{
						if (this.m_NextUpdate == null) // Next time CRL is issued
						{
							this.m_NextUpdate = new ASNUTCTime();
							this.m_SequenceCountToReadVersion++;
							return this.m_NextUpdate;
						}
					}

					if (primitive == IO.Primitives.IPrimitive.Sequence)
					{
						this.m_RevokedCertificates = new CertificateRevokeds();
						return this.m_RevokedCertificates; // CRL Revoked Certificates Table
					}

					return null;
				default:
					return null;
			}
		}

		void ASNSequence.ReadData(byte[] data, int offset, int count)
		{
		}

		void ASNSequence.CheckIntegrity()
		{
			// Version, next update, revoked entries and extensions are optional, so only these
			// three fields are required.
			if (this.m_Signature == null)
				throw new System.Security.Cryptography.CryptographicException("Signature not found in certificate.");

			if (this.m_Issuer == null)
				throw new System.Security.Cryptography.CryptographicException("Issuer algorithm not found in certificate.");

			if (this.m_ThisUpdate == null)
				throw new System.Security.Cryptography.CryptographicException("Update time not found in certificate.");			
		}

		void ASNSequence.WriteTo(ASNWriter writer)
		{
			ArrayList objs = new ArrayList();

			// A null version, as left by parsing input without one, is omitted from the output.
			if (this.m_Version != null) 
			{ 
				objs.Add(this.m_Version); 
			}

			objs.Add(this.m_Signature);
			objs.Add(this.m_Issuer);
			objs.Add(this.m_ThisUpdate);

			if (this.m_NextUpdate != null) 
			{
				objs.Add(this.m_NextUpdate);
			}
			
			if (this.m_RevokedCertificates.Count > 0)
			{
				objs.Add(this.m_RevokedCertificates);
			}

			if (this.m_Extensions.Count > 0)
			{
				// Extensions are wrapped in context tag 0, the same wrapper CreateSequence returns
				// when reading them.
				objs.Add(new ASNContext(this.m_Extensions, 0));
			}

			writer.WriteSequence(IO.Primitives.IPrimitive.Sequence, objs);
		}
	}
}
