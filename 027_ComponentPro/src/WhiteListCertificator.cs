/*
 * Finds the certificate named by a CMS SubjectIdentifier, either in caller-supplied certificate
 * collections or in certificate stores. The whitelist locator returns the whole collection that
 * holds a match and otherwise defers to DefaultLocator. The internal locator checks the given
 * store first, then the CurrentUser, LocalMachine and CurrentService stores unless told to stay
 * off disk, and builds a chain from the first hit. DefaultLocatorNoDisk differs from
 * DefaultLocator only in skipping those system stores.
 */
using ComponentPro.Security.Cryptography.Pkcs;
using ComponentPro.Security.Certificates;

internal abstract class WhiteListCertificator
{
    /// <summary>
    /// With a private constructor, the class is used only through its static members.
    /// </summary>
    private WhiteListCertificator()
    {
    }

    /// <summary>
    /// Each argument is one collection. A match returns the collection it belongs to, which may
    /// hold more than the matched certificate.
    /// </summary>
    public static CertificateLocator CreateLocator(params X509Certificate2Collection[] whiteList)
    {
        return new WhiteListCertificator.WhiteListCertificateLocator(whiteList);
    }

    public static readonly CertificateLocator DefaultLocator = new WhiteListCertificator.InternalCertificateLocator(false);
    internal static readonly CertificateLocator DefaultLocatorNoDisk = new WhiteListCertificator.InternalCertificateLocator(true);

    private class WhiteListCertificateLocator : CertificateLocator
    {
        private readonly X509Certificate2Collection[] _WhiteLists;

        public WhiteListCertificateLocator(X509Certificate2Collection[] whiteList)
        {
            _WhiteLists = whiteList;
        }

        public X509Certificate2Collection LocateCertificate(SubjectIdentifier sid, Store store)
        {
            if (_WhiteLists != null)
            {
                for (int i = 0; i < _WhiteLists.Length; i++)
                {
                    for (int j = 0; j < _WhiteLists[i].Count; j++)
                    {
                        // Only the two identifier types below are compared; any other type finds
                        // no match in the lists.
                        switch (sid.Type)
                        {
                            case SubjectIdentifierType.IssuerAndSerialNumber:
                                // Issuers are compared by their string form and serial numbers as
                                // byte arrays.
                                if (sid.Issuer.ToString() == _WhiteLists[i][j].GetIssuerName().ToString() &&
                                    AsnInt32.IsEquals(sid.SerialNumber, _WhiteLists[i][j].GetSerialNumber()))
                                {
                                    return _WhiteLists[i];
                                }
                                break;
                            case SubjectIdentifierType.SubjectKeyIdentifier:
                                byte[] ski = _WhiteLists[i][j].GetSubjectKeyIdentifier();
                                byte[] sid_ski = sid.SubjectKeyIdentifier;
                                if (AsnInt32.IsEquals(sid_ski, ski))
                                {
                                    return _WhiteLists[i];
                                }
                                // When the certificate yields no subject key identifier, two SHA-1
                                // candidates are tried: first the hash of the whole encoded
                                // certificate, then the hash of its RSA public key data.
                                if (ski == null)
                                {
                                    IncrementalHash IncrementalHash = new IncrementalHash(HashAlgorithmName.SHA1);
                                    ski = IncrementalHash.HashAlgorithm(_WhiteLists[i][j].EncodeRawData());
                                    if (AsnInt32.IsEquals(sid_ski, ski))
                                    {
                                        return _WhiteLists[i];
                                    }
                                    System.Security.Cryptography.RSAParameters capi = _WhiteLists[i][j].GetPublicParameters(false, true);
                                    RsaPublicKey publicKey = new RsaPublicKey(capi);
                                    ski = IncrementalHash.HashAlgorithm(publicKey.GetRawData());
                                    if (AsnInt32.IsEquals(sid_ski, ski))
                                    {
                                        return _WhiteLists[i];
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            // With no match in the lists, or no lists at all, the search falls back to
            // DefaultLocator, which includes the system stores.
            return WhiteListCertificator.DefaultLocator.LocateCertificate(sid, store);
        }
    }
    private class InternalCertificateLocator : CertificateLocator
    {
        private readonly bool _NoDisc;

        public InternalCertificateLocator(bool noDisk)
        {
            _NoDisc = noDisk;
        }
        public X509Certificate2Collection LocateCertificate(SubjectIdentifier sid, Store store)
        {
            X509Certificate2Collection cert;
            // A caller-supplied store is searched before any system store, and a result from it
            // wins.
            if (store != null)
            {
                cert = LocateCertificate(store, sid, store);
                if (cert != null)
                {
                    return cert;
                }
            }
            if (_NoDisc)
            {
                return null;
            }
            // Locations are tried in this fixed order, and any the platform reports as unsupported
            // is skipped. Each opened store is disposed before its result is checked.
            StoreLocation[] locations = new StoreLocation[] { StoreLocation.CurrentUser, StoreLocation.LocalMachine, StoreLocation.CurrentService };
            for (int i = 0; i < locations.Length; i++)
            {
                if (Store.IsStoreLocationSupported(locations[i]))
                {
                    Store _store = new Store(locations[i]);
                    X509Certificate2Collection cert1 = LocateCertificate(_store, sid, store);
                    _store.Dispose();
                    if (cert1 != null)
                    {
                        return cert1;
                    }
                }
            }

            return null;
        }
        private static X509Certificate2Collection LocateCertificate(Store localStore, SubjectIdentifier sid, Store store)
        {
            DistinguishedName issuer = sid.Issuer;
            byte[] serialNumber = sid.SerialNumber;
            byte[] subjectKeyIdentifier = sid.SubjectKeyIdentifier;
            X509Certificate2[] certs;
            // Any type other than issuer and serial number is looked up by subject key identifier.
            if (sid.Type == SubjectIdentifierType.IssuerAndSerialNumber)
            {
                certs = localStore.GetCertificates(issuer, serialNumber, CertificateContent.Certificate);
            }
            else
            {
                certs = localStore.GetCertificates(X509SubjectKeyIdentifier.Empty, subjectKeyIdentifier, CertificateContent.Certificate);
            }
            if (certs.Length == 0)
            {
                return null;
            }
            // Only the first matching certificate is used. The chain is built with the caller's
            // store, which may be null, not with the store the certificate was found in.
            X509Certificate2Collection cert = X509Certificate2Collection.CreateChain(certs[0], store);
            return cert;
        }
    }
}
