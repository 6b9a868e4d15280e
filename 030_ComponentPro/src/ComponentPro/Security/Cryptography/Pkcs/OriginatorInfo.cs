/*
 * Holds the optional originator certificates and revocation lists of an enveloped message and
 * reads or writes them as a BER sequence. During decoding the two collections are filled in place
 * through implicitly tagged wrappers.
 */
using System.Collections;

namespace ComponentPro.Security.Cryptography.Pkcs
{
	internal class OriginatorInfo : Asn1
	{
		#region Public properties

		public ExtendedPublicKeyCertificateCollection Certificates
		{
			get { return m_Certificates; }
		}

		public RevocationInfoChoiceCollection Crls
		{
			get { return m_Crls; }
		}

		/// <summary>
		/// A message counts as having no originator info when both collections are empty, and the
		/// enveloped message then leaves the element out.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				if ( m_Certificates.Count > 0)
					return false;
				return m_Crls == null || m_Crls.Count == 0;
			}
		}

		#endregion

		#region Encoding/decoding

		void Asn1.CheckTag( Asn1Tag tag, bool isConstructed, int index)
		{
			BerDecoder.CheckTag( Asn1Tag.Sequence, tag, isConstructed);
		}

		/// <summary>
		/// Cases 65536 and 65537 return the certificate and CRL collections wrapped as implicitly
		/// tagged sets 0 and 1, so decoded items go straight into the existing collections.
		/// </summary>
		Asn1 Asn1.GetValueAt( Asn1Tag tag, bool isConstructed, int index)
		{
			switch ( index)
			{
				case 65536: return new ImplicitTag( m_Certificates, 0, Asn1Tag.Set);
				case 65537:	return new ImplicitTag( m_Crls, 1, Asn1Tag.Set);
			}

			return null;
		}

		void Asn1.SetValueAt( byte[] input, int start, int length)
		{
		}

		void Asn1.VerifyValue()
		{
		}

		/// <summary>
		/// Empty collections are left out, so an empty originator encodes as an empty sequence.
		/// </summary>
		void Asn1.Encode( BerEncoder encoder)
		{
			ArrayList items = new ArrayList();
			if ( m_Certificates != null && m_Certificates.Count > 0)
				items.Add( new ImplicitTag( m_Certificates, 0, Asn1Tag.Set));
			if ( m_Crls != null && m_Crls.Count > 0)
				items.Add( new ImplicitTag( m_Crls, 1, Asn1Tag.Set));

			encoder.Encode( Asn1Tag.Sequence, items);
		}

		#endregion

		#region Data

		private ExtendedPublicKeyCertificateCollection m_Certificates = new ExtendedPublicKeyCertificateCollection();
		private RevocationInfoChoiceCollection m_Crls = new RevocationInfoChoiceCollection();

		#endregion
	}
}
