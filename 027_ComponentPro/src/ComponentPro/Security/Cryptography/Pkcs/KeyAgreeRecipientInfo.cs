/*
 * Defines the structures that name a recipient or originator: an issuer plus serial number, an
 * algorithm plus public key, and two wrappers that each hold one of several alternatives. Each
 * c_ZK implementation checks its header in c_P8C and creates a new child object for each tag in
 * c_ALD. It ignores raw content bytes in c_BLD, checks in c_ZBB that its required children were
 * filled, and writes those children back out in c_EOC. GetSubjectIdentifier turns whichever
 * alternative was set into a SubjectIdentifier.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.Security.Cryptography.X509Certificates;

namespace ComponentPro.Security.Cryptography.Pkcs
{
	/// <summary>
	/// A two-child structure. The parameterless constructor leaves both fields null until c_ALD
	/// creates them.
	/// </summary>
	internal class IssuerAndSerialNumberAsn : c_ZK
	{
		private c_QL issuer;
		private c_GM serialNumber;

		public IssuerAndSerialNumberAsn()
		{
		}

		public IssuerAndSerialNumberAsn(c_HK issuerName, byte[] serial)
		{
			issuer = new c_QL(issuerName);
			serialNumber = new c_GM(serial);
		}

		public c_HK IssuerName
		{
			// Reading this before issuer is set throws NullReferenceException.
			get { return issuer.c_ZNC; }
		}

		public byte[] SerialNumber
		{
			get { return serialNumber.c_ZNC; }
		}

		void c_ZK.c_P8C(c_YK tagClass, bool constructed, int tag)
		{
			// Only the tag class and constructed flag are passed to c_JOD, against c_YK.L. The tag
			// number is not checked.
			c_CM.c_JOD(c_YK.L, tagClass, constructed);
		}

		c_ZK c_ZK.c_ALD(c_YK tagClass, bool constructed, int tag)
		{
			// The tag selects the child: 0 is the issuer, 1 is the serial number, and any other
			// tag gets no child object.
			switch (tag)
			{
				// Each call replaces the field, so if a tag appears twice only the last child is
				// kept.
				case 0:	issuer = new c_QL();
						return issuer;
				case 1:	serialNumber = new c_GM();
						return serialNumber;
				default: return null;
			}
		}

		/// <summary>
		/// Left empty because all content arrives through the children.
		/// </summary>
		void c_ZK.c_BLD(byte[] data, int offset, int count)
		{
		}

		void c_ZK.c_ZBB()
		{
			// The issuer is checked first, so if both are missing the error names the issuer.
			if (issuer == null)
				throw new CryptographicException("Subject identifier does not contain an issuer.");
			if (serialNumber == null)
				throw new CryptographicException("Subject identifier does not contain a serial number.");
		}

		void c_ZK.c_EOC(c_FM writer)
		{
			// Children are written in the order issuer, then serial number.
			writer.c_TPD(c_YK.L, new c_ZK[] { issuer, serialNumber });
		}
	}

	/// <summary>
	/// Built the same way as IssuerAndSerialNumberAsn, but it has no constructor that takes values,
	/// so only c_ALD fills it.
	/// </summary>
	internal class OriginatorPublicKeyAsn : c_ZK
	{
		private c_RM algorithm;
		private c_WK publicKey;

		public c_RM Algorithm
		{
			get { return algorithm; }
		}

		public byte[] PublicKey
		{
			get { return publicKey.c_ZNC; }
		}

		void c_ZK.c_P8C(c_YK tagClass, bool constructed, int tag)
		{
			c_CM.c_JOD(c_YK.L, tagClass, constructed);
		}

		c_ZK c_ZK.c_ALD(c_YK tagClass, bool constructed, int tag)
		{
			switch (tag)
			{
				case 0:	algorithm = new c_RM();
						return algorithm;
				case 1:	publicKey = new c_WK();
						return publicKey;
				default: return null;
			}
		}

		void c_ZK.c_BLD(byte[] data, int offset, int count)
		{
		}

		void c_ZK.c_ZBB()
		{
			if (algorithm == null)
				throw new CryptographicException("Originator identifier does not contain an algorithm.");
			if (publicKey == null)
				throw new CryptographicException("Originator identifier does not contain a public key.");
		}

		void c_ZK.c_EOC(c_FM writer)
		{
			writer.c_TPD(c_YK.L, new c_ZK[] { algorithm, publicKey });
		}
	}

	internal class RecipientIdentifierAsn
	{
		private IssuerAndSerialNumberAsn issuerAndSerialNumber;
		private c_MM subjectKeyIdentifier;
		/// <summary>
		/// The wrapped alternative: the issuer object with index 0 and c_YK.L, or the key
		/// identifier with index 2 and c_YK.H.
		/// </summary>
		private c_ZK choice;

		public RecipientIdentifierAsn(IssuerAndSerialNumberAsn issuerAndSerial)
		{
			issuerAndSerialNumber = issuerAndSerial;
			choice = new c_UK(issuerAndSerialNumber, 0, c_YK.L);
		}

		public RecipientIdentifierAsn(c_MM keyIdentifier)
		{
			subjectKeyIdentifier = keyIdentifier;
			choice = new c_UK(subjectKeyIdentifier, 2, c_YK.H);
		}

		public SubjectIdentifier GetSubjectIdentifier()
		{
			if (issuerAndSerialNumber != null)
				return new SubjectIdentifier(issuerAndSerialNumber);
			if (subjectKeyIdentifier != null)
				return new SubjectIdentifier(subjectKeyIdentifier);
			return null;
		}

		/// <summary>
		/// 65536 selects the issuer form and 65538 the key identifier. 65537 and any other tag fall
		/// back to c_BM.c_ZNC and set no field, so GetSubjectIdentifier then returns null.
		/// </summary>
		public RecipientIdentifierAsn(int tag) // IssuerAndSerialNumber or SubjectKeyIdentifier	for decoder
		{
			switch (tag)
			{
				case 65536:
					issuerAndSerialNumber = new IssuerAndSerialNumberAsn();
					choice = new c_UK(issuerAndSerialNumber, 0, c_YK.L);
					break;
				case 65538:
					subjectKeyIdentifier = new c_MM();
					choice = new c_UK(subjectKeyIdentifier, 2, c_YK.H);
					break;
				case 65537: default:
					choice = c_BM.c_ZNC;
					break;
			}
		}

		public c_ZK GetChoice()
		{
			return choice;
		}
	}

	/// <summary>
	/// c_P8C chooses the alternative from the tag, and every later call is forwarded to that
	/// choice.
	/// </summary>
	internal class KeyAgreeRecipientIdentifierAsn : c_ZK
	{
		private IssuerAndSerialNumberAsn issuerAndSerialNumber;
		private c_MM subjectKeyIdentifier;	// rKeyID.subjectKeyIdentifier
		private OriginatorPublicKeyAsn originatorKey;
		private c_ZK choice;

		public SubjectIdentifier GetSubjectIdentifier()
		{
			if (issuerAndSerialNumber != null)
				return new SubjectIdentifier(issuerAndSerialNumber);
			if (subjectKeyIdentifier != null)
				return new SubjectIdentifier(subjectKeyIdentifier);
			if (originatorKey != null)
				return new SubjectIdentifier(originatorKey);
			return null;
		}

		void c_ZK.c_P8C(c_YK tagClass, bool constructed, int tag)
		{
			c_CM.c_JOD(c_YK.D, tagClass, constructed);
			switch (tag)
			{
				// Tag 0 uses the issuer object directly, without the c_UK wrapper the other
				// alternatives get.
				case 0:	choice = issuerAndSerialNumber = new IssuerAndSerialNumberAsn();
						break;
				case 65536:	subjectKeyIdentifier = new c_MM();
						choice = new c_UK(subjectKeyIdentifier, 0, c_YK.H);
						break;
				case 65537:	originatorKey = new OriginatorPublicKeyAsn();
						choice = new c_UK(originatorKey, 1, c_YK.L);
						break;
				default: choice = c_BM.c_ZNC; break;
			}
			// The same header is passed on so the chosen object runs its own check.
			choice.c_P8C(tagClass, constructed, tag);
		}

		c_ZK c_ZK.c_ALD(c_YK tagClass, bool constructed, int tag)
		{
			// choice is null until c_P8C runs. Until then this returns null and c_BLD and c_ZBB do
			// nothing.
			if (choice != null)
				return choice.c_ALD(tagClass, constructed, tag);
			return null;
		}

		void c_ZK.c_BLD(byte[] data, int offset, int count)
		{
			if (choice != null)
				choice.c_BLD(data, offset, count);
		}

		void c_ZK.c_ZBB()
		{
			if (choice != null)
				choice.c_ZBB();
		}

		void c_ZK.c_EOC(c_FM writer)
		{
			// c_P8C must have set choice before this is called.
			choice.c_EOC(writer);
		}
	}
}
