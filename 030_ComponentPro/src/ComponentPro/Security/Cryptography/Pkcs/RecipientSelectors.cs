/*
 * Provides the strategies that find the certificate list for an enveloped-message recipient, given
 * its issuer and serial or its subject key identifier. The static selector searches a supplied
 * store and, unless limited to it, the system stores. The union selector checks caller-supplied
 * lists first and then defers to Default.
 */
using System.Security.Cryptography;

using ComponentPro.Security.Certificates;

namespace ComponentPro.Security.Cryptography.Pkcs
{
	/// <summary>
	/// Provides the selectors that locate the certificates of the recipients of an enveloped message.
	/// </summary>
	internal abstract class RecipientSelectors
	{
		/// <summary>
		/// With a private constructor and the abstract modifier, the class can never be
		/// instantiated and serves only as a holder for its static members.
		/// </summary>
		private RecipientSelectors()
		{
		}

		#region Static properties

		/// <summary>
		/// Gets the recipient selector that searches the supplied certificates and then the system certificate stores.
		/// </summary>
		public static readonly IRecipientSelector Default = new StaticRecipientSelector( false);

		/// <summary>
		/// Searches only the store passed to Select and never falls back to the system stores.
		/// </summary>
		internal static readonly IRecipientSelector SuppliedOnly = new StaticRecipientSelector( true);

		#endregion

		#region Factory

		/// <summary>
		/// Creates a recipient selector that searches the specified certificate lists
		/// and then falls back to the <see cref="Default"/> selector.
		/// </summary>
		/// <param name="certs">Certificate lists.</param>
		/// <returns>
		/// A recipient selector that returns the list containing the recipient's certificate.
		/// </returns>
		public static IRecipientSelector Union( params CertificateList[] certs)
		{
			return new UnionRecipientSelector( certs);
		}

		#endregion

		#region Collection

		private class UnionRecipientSelector : IRecipientSelector
		{
			private readonly CertificateList[] m_Certs;

			public UnionRecipientSelector( CertificateList[] certs)
			{
				m_Certs = certs;
			}

			/// <summary>
			/// Lists are scanned in order, and the whole list containing the first matching
			/// certificate is returned, not only that certificate.
			/// </summary>
			public CertificateList Select( MessageRecipientID id, CertificateStore store)
			{
				if ( m_Certs != null)
				{
					for ( int i = 0; i < m_Certs.Length; i++)
					{
						for ( int j = 0; j < m_Certs[ i].Count; j++)
						{
							switch ( id.Kind)
							{
								case MessageRecipientKind.IssuerAndSerial:
									// Issuer names are compared through their string forms and
									// serials byte by byte.
									if ( id.Issuer.ToString() == m_Certs[ i][ j].GetIssuer().ToString()
										&& Integer.AreEqual( id.Serial, m_Certs[ i][ j].GetSerialNumber()))
										return m_Certs[ i];

									break;

								case MessageRecipientKind.SubjectKey:
									byte[] keyId1 = m_Certs[ i][ j].GetSubjectKeyIdentifier();
									byte[] keyId2 = id.KeyIdentifier;
									if ( Integer.AreEqual( keyId2, keyId1))
										return m_Certs[ i];

									// When a certificate has no subject key identifier, two
									// computed forms are tried: the SHA-1 of its public key bytes,
									// then the SHA-1 of its RSA public key re-encoded from its
									// parameters.
									if ( keyId1 == null)
									{
										SHA1 sha1 = SHA1.Create();
										keyId1 = sha1.ComputeHash( m_Certs[ i][ j].GetPublicKey());
										if ( Integer.AreEqual( keyId2, keyId1))
											return m_Certs[ i];

										RSAParameters keyValue = m_Certs[ i][ j].GetRsaParameters( false, true);
										RsaPublicKey key = new RsaPublicKey( keyValue);
										keyId1 = sha1.ComputeHash( key.GetEncoded());
										if ( Integer.AreEqual( keyId2, keyId1))
											return m_Certs[ i];
									}

									break;
							}
						}
					}
				}

				// If no list matches, or no lists were supplied, the Default selector searches the
				// store and then the system stores.
				return Default.Select( id, store);
			}
		}

		private class StaticRecipientSelector : IRecipientSelector
		{
			private readonly bool m_SuppliedOnly;

			public StaticRecipientSelector( bool suppliedOnly)
			{
				m_SuppliedOnly = suppliedOnly;
			}

			public CertificateList Select( MessageRecipientID id, CertificateStore store)
			{
				CertificateList list;
				// The supplied store is searched first. A null store skips straight to the system
				// stores, or to null for the supplied-only selector.
				if ( store != null)
				{
					list = Select( store, CertificateFindOptions.None, id, store);
					if ( list != null)
						return list;
				}

				if ( m_SuppliedOnly)
					return null;

				// System stores are tried in this fixed order and only when they exist. Each
				// opened store is disposed after its search, and the first hit wins.
				CertificateStoreName[] storeNames = new CertificateStoreName[] { CertificateStoreName.My, CertificateStoreName.AddressBook, CertificateStoreName.CertificateAuthority };
				for ( int i = 0; i < storeNames.Length; i++)
				{
					if ( CertificateStore.Exists( storeNames[ i]))
					{
						CertificateStore systemStore = new CertificateStore( storeNames[ i]);
						CertificateList found = Select( systemStore, CertificateFindOptions.None, id, store);
						systemStore.Dispose();
						if ( found != null)
							return found;
					}
				}

				return null;
			}

			private static CertificateList Select( CertificateStore store, CertificateFindOptions options, MessageRecipientID id, CertificateStore extraStore)
			{
				IssuerName issuer = id.Issuer;
				byte[] serial = id.Serial;
				byte[] keyIdentifier = id.KeyIdentifier;

				Certificate[] certs;
				if ( id.Kind == MessageRecipientKind.IssuerAndSerial)
					certs = store.Find( issuer, serial, options);
				else
					certs = store.Find( CertificateFindType.SubjectKeyIdentifier, keyIdentifier, options);

				if ( certs.Length == 0)
					return null;

				// Only the first matching certificate is used. The supplied store is passed as the
				// extra store for building the returned list, even when the match came from a
				// system store.
				return CertificateList.Create( certs[ 0], extraStore);
			}
		}

		#endregion
	}
}
