/*
 * Chooses the CMS recipient that matches a recipient identifier. ContentRecipientAuto wraps a
 * caller's recipients in PackAuto, which checks each certificate of each recipient by issuer name
 * plus serial number or by subject key identifier, and falls back to the shared
 * DummyContentRecipient. The two shared PackAutoEx instances search a given store first and then,
 * unless set to ignore missing certificates, the system stores My, AddressBook and
 * CertificationAuthority in that order. A lookup returns the recipient built from the first
 * matching certificate, or null.
 */
using System.Security.Cryptography;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography.Pkcs;

namespace ComponentPro.Net.Asn1.Cms {

	internal abstract class CmsTypePack {
		/// <summary>
		/// The private constructor keeps this abstract class from being derived outside, so it only
		/// offers its static members.
		/// </summary>
		private CmsTypePack() { }

		public static ContentRecipientPackAuto ContentRecipientAuto(params CmsContentRecipient[] recips) {
			return new PackAuto(recips);
		}

		/// <summary>
		/// Does not ignore missing certificates, so a failed store lookup goes on to the system
		/// stores.
		/// </summary>
		public static readonly ContentRecipientPackAuto DummyContentRecipient = new PackAutoEx(false);

		/// <summary>
		/// Ignores missing certificates: when the given store has no match it returns null without
		/// searching system stores.
		/// </summary>
		internal static readonly ContentRecipientPackAuto DummyContentRecipientIgnoreMissing = new PackAutoEx(true);

		//implementations

		class PackAuto : ContentRecipientPackAuto {

			readonly CmsContentRecipient[] recips;
			public PackAuto(CmsContentRecipient[] recips) : base() { this.recips = recips; }

			#region RecipientPackAuto

			/// <summary>
			/// A recipient holds several certificates; a match on any certificate j returns the
			/// whole recipient i.
			/// </summary>
			public CmsContentRecipient GetContentRecipient(SubjectIdentifier recipientId, SecurityStore store) {
				if (recips != null)
					for (int i = 0; i < recips.Length; i++)
						for (int j = 0; j < recips[i].Count; j++) {
							switch (recipientId.Type) {
								case SubjectIdentifierType.IssuerAndSerialNumber:
									// Issuer names are compared by their string form and serial
									// numbers byte by byte.
									if (recipientId.DistinguishedName.ToString() == recips[i][j].GetIssuerName().ToString() &&
										IntegerEx.CompareByteArray(recipientId.SerialNumber, recips[i][j].GetSerialNumber()))
										return recips[i];
									break;
								case SubjectIdentifierType.SubjectKeyIdentifier:
									byte[] skid1 = recips[i][j].GetSubjectKeyIdentifier();
									byte[] id = recipientId.SubjectKeyIdentifier;
									if (IntegerEx.CompareByteArray(id, skid1))
										return recips[i];
									// When the certificate yields no key identifier, two computed
									// candidates are tried before moving on.
									if (skid1 == null) {
										//Compute SubjectKeyIdentifier by referencing from
										//	RFC3280 Sec 4.2.1.2: the keyIdentifier is composed of the 160-bit SHA-1 hash of the value of the BIT STRING subjectPublicKey.
										Hasher hasher = new Hasher(HashAlgorithmId.Sha1);
										// First candidate: SHA-1 over the certificate's public key
										// data.
										skid1 = hasher.ComputeHash(recips[i][j].GetPublicKeyData());
										if (IntegerEx.CompareByteArray(id, skid1))
											return recips[i];
										// Second candidate: SHA-1 over the encoding of an
										// RSAPublicKey built from the certificate's RSA
										// parameters.
										RSAParameters pa = recips[i][j].GetRSAParameters(false, true);
										RSAPublicKey rsaKey = new RSAPublicKey(pa);
										skid1 = hasher.ComputeHash(rsaKey.GetEncoded());
										if (IntegerEx.CompareByteArray(id, skid1))
											return recips[i];
									}
									break;
							}
						}
				//no match; do default:
				return DummyContentRecipient.GetContentRecipient(recipientId, store);
			}

			#endregion
		}

		class PackAutoEx : ContentRecipientPackAuto {

			readonly bool flag_ignoreCertMissing;

			public PackAutoEx(bool ignore) : base() { flag_ignoreCertMissing = ignore; }

			#region RecipientPackAuto

			public CmsContentRecipient GetContentRecipient(SubjectIdentifier recipientId, SecurityStore store) {
				CmsContentRecipient rv;
				// A null store skips straight to the ignore check and, if allowed, the system
				// stores.
				if (store != null) {
					rv = FindRecipient(store, recipientId, store);
					if (rv != null)
						return rv;
				}
				if (flag_ignoreCertMissing)
					return null;

				SecurityStoreName[] storeNames = new SecurityStoreName[3];
				storeNames[0] = SecurityStoreName.My;
				storeNames[1] = SecurityStoreName.AddressBook;
				storeNames[2] = SecurityStoreName.CertificationAuthority;
				for (int i = 0; i < storeNames.Length; i++) {
					// Stores for which Exists returns false are skipped.
					if (SecurityStore.Exists(storeNames[i])) {
						SecurityStore systemStore = new SecurityStore(storeNames[i]);
						// The caller's store, not the system store searched, is what goes to
						// CmsContentRecipient.Create.
						CmsContentRecipient found = FindRecipient(systemStore, recipientId, store);
						systemStore.Dispose();
						if (found != null)
							return found;
					}
				}
				return null;
			}

			#endregion

			private static CmsContentRecipient FindRecipient(SecurityStore searchStore, SubjectIdentifier recipientId, SecurityStore store) {
				DistinguishedName issuer = recipientId.DistinguishedName;
				byte[] serialNumber = recipientId.SerialNumber;
				byte[] keyId = recipientId.SubjectKeyIdentifier;
				X509CertificateEx[] certs;
				// Only IssuerAndSerialNumber searches by issuer and serial; every other identifier
				// type searches by key identifier.
				if (recipientId.Type == SubjectIdentifierType.IssuerAndSerialNumber)
					certs = searchStore.GetCertificates(issuer, serialNumber, CertificateFindOptions.Default);
				else
					certs = searchStore.GetCertificates(CertificateFindType.SubjectKeyIdentifier, keyId, CertificateFindOptions.Default);
				if (certs.Length == 0)
					return null;
				// When several certificates match, only the first is used.
				CmsContentRecipient rv = CmsContentRecipient.Create(certs[0], store);
				return rv;
			}
		}
	}
}
