/*
 * Models one entry of a certificate revocation list: a serial number, a revocation time and its
 * extensions. It is either built from values or filled while an ASN reader walks DER input. When
 * reading, ReadFrom checks that the outer element is a sequence, then CreateSequence hands out a
 * fresh field object for each child by position, and CheckIntegrity afterwards requires the serial
 * number and the time. WriteTo emits the fields in that same order.
 */
using System;
using ComponentPro.ASN;

namespace ComponentPro.Net.Security.Internals
{
	/// <summary>
	/// Defines revoked certificate.
	/// </summary>
	internal class CertificateRevoked : ASNSequence
	{
		private ASNInteger m_CertificateSerialNumber;
		private ASNUTCTime m_RevocationTime;
		/// <summary>
		/// Initialized here so that WriteTo's Count test works when the internal constructor is
		/// used and no extensions child is read.
		/// </summary>
		private CertificateExts m_Extensions = new CertificateExts();

		internal CertificateRevoked()
		{ 
		}

		/// <summary>
		/// Instantiates a new instance of <see cref="CertificateRevoked"/> class.
		/// </summary>
		/// <param name="serialNumber">Serial number of revoked certificate.</param>
		/// <param name="revocationTime">Revocation date.</param>
		/// <param name="reason">Revocation reason.</param>
		public CertificateRevoked(byte[] serialNumber, DateTime revocationTime, CRLRevokedReason reason)
		{
			this.m_CertificateSerialNumber = new ASNInteger(serialNumber);
			this.m_RevocationTime = new ASNUTCTime(revocationTime);
			// Adds the non-critical X.509 reason code extension; its value is DER ENUMERATED (tag
			// 0x0A, length 1) holding the reason cast to a single byte.
			this.m_Extensions.Add(new CertificateExt(new ASNObjectIdentifier("2.5.29.21"), false,
				new byte[] { 0x0A, 0x01, (byte)reason }));
		}
		
		/// <summary>
		/// The int is DER-encoded by ASNInteger first and only its content bytes are passed on, so
		/// both constructors store the serial number in the same form.
		/// </summary>
		public CertificateRevoked(int serialNumber, DateTime revocationTime, CRLRevokedReason reason) : 
			this(new ASNInteger(serialNumber).PrimitiveData, revocationTime, reason)
		{ 
		}

		/// <summary>
		/// Gets the revoked certificate serial number.
		/// </summary>
		public byte[] GetCertificateSerialNumberData()
		{
			return this.m_CertificateSerialNumber.PrimitiveData;
		}
		
		/// <summary>
		/// Revocation date.
		/// </summary>
		public DateTime RevocationTime
		{
			get{ return this.m_RevocationTime.GetUTCTime(); }
		}

		/// <summary>
		/// Revoked certificate extensions.
		/// </summary>
		public CertificateExts Extensions
		{
			get { return this.m_Extensions; }
		}

		void ASNSequence.ReadFrom(IO.Primitives.IPrimitive primitive, bool isChoice, int tagID)
		{
			ASNHelper.CheckDerSequence(IO.Primitives.IPrimitive.Sequence, primitive, isChoice);
		}

		ASNSequence ASNSequence.CreateSequence(IO.Primitives.IPrimitive primitive, bool isChoice, int tagID)
		{
			// tagID is the child's position: 0 serial, 1 time, 2 extensions; any further child
			// yields null. Each case replaces the field, discarding values set by a constructor.
			switch (tagID)
			{
				case 0: // Serial number
					this.m_CertificateSerialNumber = new ASNInteger();
					return this.m_CertificateSerialNumber;
				case 1: // Revocation date
					this.m_RevocationTime = new ASNUTCTime();
					return this.m_RevocationTime;
				case 2: // Extensions
					this.m_Extensions = new CertificateExts();
					return this.m_Extensions;
				default:
					return null;
			}
		}

		void ASNSequence.ReadData(byte[] data, int offset, int count)
		{
		}

		void ASNSequence.WriteTo(ASNWriter writer)
		{
			// With no extensions the optional field is left out entirely rather than written as an
			// empty sequence.
			if (this.m_Extensions.Count == 0)
				writer.WriteSequence(this.m_CertificateSerialNumber, this.m_RevocationTime);
			else
				writer.WriteSequence(this.m_CertificateSerialNumber, this.m_RevocationTime, this.m_Extensions);
		}

		void ASNSequence.CheckIntegrity()
		{
			// Extensions are not checked, since they are optional and default to an empty
			// collection.
			if (this.m_CertificateSerialNumber == null)
				throw new System.Security.Cryptography.CryptographicException("Serial number not found in revoked certificate.");

			if (this.m_RevocationTime == null)
				throw new System.Security.Cryptography.CryptographicException("Revocation date not found in revoked certificate.");
		}
	}
}
