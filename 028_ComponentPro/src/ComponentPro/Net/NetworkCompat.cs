/*
 * Holds the TLS/SSL settings for a connection (allowed versions, cipher suites, extension flags,
 * expected common name, trust sources, client certificate and private key callbacks) and adapts
 * user event handlers to the certificate callback interfaces. GetHandshakeSslConfig copies the
 * settings and marks the copy as handshaking, so setters that call CheckHandshaking throw on the
 * copy while the original stays editable. FIPS mode narrows versions and cipher suites only when
 * they are read through GetSupportedProtocols and GetSupportedCipherSuites. The server wrapper
 * remembers accepted host/certificate pairs in a static table shared by all its instances, and the
 * client wrapper asks an event handler for a certificate chain.
 */
using System;
using ComponentPro.Security;
using ComponentPro.Security.Certificates;

namespace ComponentPro.Net {
    public class SslConfig {
        /// <summary>
        /// Default offers TLS 1.0 and 1.1; the setter rejects an empty set, so a zero value can
        /// only arise through FIPS filtering at read time.
        /// </summary>
        TlsSslVersion supportedProtocols = TlsSslVersion.TLS10 | TlsSslVersion.TLS11;
        SslExtensionsUse extensionsFlags;
        TlsSslCipherSuite supportedCipherSuites = TlsSslCipherSuite.All;
        bool handshake = false;
        string commonName = null;
        CertificateStore trustedCertificates = null;
        string trustedCertFilePath = null;
        DistinguishedName[] peerCertIssuerList = null;
        SslProtocol protocol = SslProtocol.Auto;
        /// <summary>
        /// The initial policy is Default, but assigning null through CertValidationPolicy installs
        /// Basic instead.
        /// </summary>
        ServerCertValidationCallback serverCertPolicy = ServerCertValidators.Default;
        CertificateChain clientCertificates;
        ClientCertCallback clientCertCallback = DefaultClientCertCallback.Instance;
        SslPrivateKeyCallback prvCert;
        SslPrivateKeyPassword certPwdCallback;
        System.Security.Cryptography.RSAParameters rsaParameters;

        public SslConfig() {
        }

        /// <summary>
        /// Field-by-field copy that leaves handshake at false, so the result is freely editable.
        /// Reference fields such as the issuer array are shared with this instance, not cloned.
        /// </summary>
        public SslConfig GetSslConfig() {
            SslConfig config = new SslConfig();

            config.supportedProtocols = supportedProtocols;
            config.protocol = protocol;
            config.extensionsFlags = extensionsFlags;
            config.supportedCipherSuites = supportedCipherSuites;
            config.commonName = commonName;
            config.serverCertPolicy = serverCertPolicy;
            config.clientCertificates = clientCertificates;
            config.clientCertCallback = clientCertCallback;
            config.trustedCertificates = trustedCertificates;
            config.trustedCertFilePath = trustedCertFilePath;
            config.peerCertIssuerList = peerCertIssuerList;
            config.prvCert = prvCert;
            config.rsaParameters = rsaParameters;
            config.certPwdCallback = certPwdCallback;

            return config;
        }

        /// <summary>
        /// The returned copy is frozen against setters that call CheckHandshaking, so a socket's
        /// settings cannot change under it while the caller still edits this instance.
        /// </summary>
        internal SslConfig GetHandshakeSslConfig() {
            SslConfig config;
            config = GetSslConfig();
            config.handshake = true;
            return config;
        }

        /// <summary>
        /// Guard used by most setters; it throws only on a copy made by GetHandshakeSslConfig.
        /// </summary>
        void CheckHandshaking() {
            if (handshake)
                throw new InvalidOperationException("Cannot change parameters that are being used for a socket at the moment.");
        }

        internal bool Handshaking {
            get {
                return handshake;
            }
        }

        public TlsSslVersion AllowedTlsSslVersion {
            get {
                return supportedProtocols;
            }
            set {
                CheckHandshaking();
                if (value == (TlsSslVersion)0)
                    throw new ArgumentException("At least one of available TLS/SSL protocol versions must be specified.");
                supportedProtocols = value;
            }
        }

        internal bool EnableEccCipherSuite {
            get {
                return ((extensionsFlags & SslExtensionsUse.EnableEccCipherSuite) != 0);
            }
            // Unlike most setters, this one and ExtensionsUse skip CheckHandshaking, so extension
            // flags can still be changed on a handshaking copy.
            set {
                if (value)
                    extensionsFlags |= SslExtensionsUse.EnableEccCipherSuite;
                else
                    extensionsFlags = (SslExtensionsUse)(extensionsFlags & ~SslExtensionsUse.EnableEccCipherSuite);
            }
        }

        /// <summary>
        /// With FIPS-only algorithms, anything outside TLS 1.0 and 1.1 is masked off. For example,
        /// if only other versions were allowed, the result is zero.
        /// </summary>
        internal TlsSslVersion GetSupportedProtocols() {
            if (!SecuritySettings.FipsAlgorithmsOnly)
                return supportedProtocols;
            else
                return supportedProtocols & (TlsSslVersion.TLS10 | TlsSslVersion.TLS11);
        }

        internal SslProtocol Protocol {
            get {
                return protocol;
            }
            set {
                CheckHandshaking();
                protocol = value;
            }
        }

        internal SslExtensionsUse ExtensionsUse {
            get {
                return extensionsFlags;
            }
            set {
                extensionsFlags = value;
            }
        }

        /// <summary>
        /// Outside FIPS mode the configured set is returned unchanged. In FIPS mode it is
        /// intersected with the four 3DES suites, plus the six AES suites when AES is available. A
        /// configuration holding only other suites therefore yields an empty set here.
        /// </summary>
        internal TlsSslCipherSuite GetSupportedCipherSuites() {
            if (!SecuritySettings.FipsAlgorithmsOnly)
                return supportedCipherSuites;
            TlsSslCipherSuite availableCSuites = supportedCipherSuites;
            TlsSslCipherSuite fipsCSuites =  TlsSslCipherSuite.RSA_WITH_AES_128_CBC_SHA |
                TlsSslCipherSuite.RSA_WITH_AES_256_CBC_SHA |
                TlsSslCipherSuite.DHE_DSS_WITH_AES_128_CBC_SHA |
                TlsSslCipherSuite.DHE_DSS_WITH_AES_256_CBC_SHA |
                TlsSslCipherSuite.DHE_RSA_WITH_AES_128_CBC_SHA |
                TlsSslCipherSuite.DHE_RSA_WITH_AES_256_CBC_SHA;

            TlsSslCipherSuite tripleDesCSuites = TlsSslCipherSuite.RSA_WITH_3DES_EDE_CBC_SHA |
                TlsSslCipherSuite.DHE_DSS_WITH_3DES_EDE_CBC_SHA |
                TlsSslCipherSuite.DHE_RSA_WITH_3DES_EDE_CBC_SHA |
                TlsSslCipherSuite.DH_anon_WITH_3DES_EDE_CBC_SHA;

            // Without AES support, only the 3DES suites survive the intersection.
            if (!AlgorithmSupport.IsSupported(SymmetricAlgorithmType.Aes))
                return (availableCSuites & tripleDesCSuites);
            return (availableCSuites & (tripleDesCSuites | fipsCSuites));
        }

        public TlsSslCipherSuite AllowedTlsSslCipherSuites {
            get {
                return supportedCipherSuites;
            }
            set {
                CheckHandshaking();
                // None is rejected, but a non-empty set can still filter to empty in
                // GetSupportedCipherSuites.
                if (value == TlsSslCipherSuite.None)
                    throw new ArgumentException("At least one of available TLS/SSL cipher suites must be specified.");
                supportedCipherSuites = value;
            }
        }

        public string CommonName {
            get {
                return commonName;
            }
            set {
                CheckHandshaking();
                commonName = value;
            }
        }

        internal ServerCertValidationCallback CertValidationPolicy {
            get {
                return serverCertPolicy;
            }
            set {
                CheckHandshaking();
                // Null never stays stored; it falls back to the Basic validator, so callers can
                // always invoke the policy.
                if (value == null) value = ServerCertValidators.Basic;
                serverCertPolicy = value;
            }
        }

        internal SslPrivateKeyPassword CertPwdCallback {
            get {
                return certPwdCallback;
            }
            set {
                CheckHandshaking();
                certPwdCallback = value;
            }
        }

        internal CertificateChain ClientCertificates {
            get {
                return clientCertificates;
            }
            set {
                CheckHandshaking();
                clientCertificates = value;
            }
        }

        internal ClientCertCallback ClientCertificateCallback {
            get {
                return clientCertCallback;
            }
            set {
                CheckHandshaking();
                // Null is replaced by the default callback, so the field is never null after
                // assignment.
                if (value == null) value = DefaultClientCertCallback.Instance;
                clientCertCallback = value;
            }
        }

        internal CertificateStore TrustedCertificates {
            get {
                // An explicitly set store wins. Otherwise, each read of the property loads a new
                // store from the file path through CertificateStore.GetFile.
                if (trustedCertificates != null) return trustedCertificates;
                else if (trustedCertFilePath != null) return CertificateStore.GetFile(trustedCertFilePath);
                return null;
            }
            set {
                CheckHandshaking();
                // Clearing only resets the explicit store; a stored file path remains, so the
                // getter may still return a file-based store.
                if (value == null) {
                    trustedCertificates = null;
                    return;
                }
                trustedCertificates = value;
            }
        }

        internal DistinguishedName[] PeerCertIssuerList {
            get {
                return peerCertIssuerList;
            }
            set {
                CheckHandshaking();
                peerCertIssuerList = value;
            }
        }

        internal SslPrivateKeyCallback PrvCert {
            get {
                return prvCert;
            }
            set {
                CheckHandshaking();
                prvCert = value;
            }
        }

        internal System.Security.Cryptography.RSAParameters RsaParameters {
            get {
                return rsaParameters;
            }
            set {
                CheckHandshaking();
                rsaParameters = value;
            }
        }
    }
}

namespace ComponentPro.Net
{
internal class ServerCertCallbackWrapper : ServerCertValidationCallback
{
    private AsyncOperation asyncOp;
    private readonly object owner;
    private readonly EventHandler<CertificateReceivedEventArgs> handler;
    /// <summary>
    /// Static, so a pair accepted by one connection is accepted by every later connection in the
    /// process. Entries are only added, never removed.
    /// </summary>
    private static readonly System.Collections.Hashtable trustedCerts = new System.Collections.Hashtable();

    internal ServerCertCallbackWrapper(AsyncOperation asyncOp, object owner, EventHandler<CertificateReceivedEventArgs> handler)
    {
        this.asyncOp = asyncOp;
        this.owner = owner;
        this.handler = handler;
    }

    ServerCertValidationStatus ServerCertValidationCallback.Validate(SslInfo sslInfo, string hostName, CertificateChain server)
    {

        // The first chain element is the certificate identified in the cache. The key pairs the
        // host name with that certificate's Base64 encoding, so the same certificate presented for
        // another host is evaluated again.
        X509Certificate cert = server[0];
        string certStr = hostName + ":" + Convert.ToBase64String(cert.GetEncoded());

        // A cached pair is accepted without verification or raising the event.
        if (trustedCerts.Contains(certStr))
        {
            return ServerCertValidationStatus.Accept;
        }

        CertificateVerificationResult verificationResult
            = server.GetVerificationResult(hostName, CertificateValidationOptions.Default);

        // create certificate validation event args
        CertificateReceivedEventArgs e = new CertificateReceivedEventArgs(asyncOp, server,
                verificationResult.Status, verificationResult.StatusInformation);

        // Chains whose only problems are ignorable are accepted without consulting the handler and
        // without being cached.
        if (verificationResult.AllIgnorableErrors)
        {
            return ServerCertValidationStatus.Accept;
        }

        // raise an event so user can decide whether the certificates is valid or not
        if (handler != null)
        {
            handler(owner, e);

            // Adds the last chain element to the registry trust store whether or not the handler
            // also accepts the chain.
            if (e.AddToTrustedRoot)
            {
                DefaultTrustStore store = new DefaultTrustStore(TrustStoreLocation.Registry);
                X509Certificate root = server[server.Length - 1];
                store.AddTrustedRoot(root);
            }

            if (e.Accept)
            {
                // Caching happens only on explicit acceptance by the handler. The Contains check
                // above keeps the key from already being present in sequential use.
                trustedCerts.Add(certStr, true);
                return ServerCertValidationStatus.Accept;
            }
        }

        // Without acceptance, flags map to a status in fixed precedence: time validity, then
        // revocation, then untrusted root or incomplete chain. A chain both expired and revoked
        // reports Expired.
        if ((verificationResult.Status & CertificateVerificationStatus.TimeNotValid)
                    != 0)
        {
            return ServerCertValidationStatus.Expired;
        }
        else if ((verificationResult.Status & CertificateVerificationStatus.Revoked)
                    != 0)
        {
            return ServerCertValidationStatus.Revoked;
        }
        else if ((verificationResult.Status & (CertificateVerificationStatus.RootNotTrusted | CertificateVerificationStatus.IncompleteChain))
            != 0)
        {
            return ServerCertValidationStatus.UnknownAuthority;
        }
        else if ((verificationResult.Status & CertificateVerificationStatus.UnknownError)
                    == 0)
        {
            return ServerCertValidationStatus.UnknownAuthority;
        }
        else
        {
            return ServerCertValidationStatus.Other;
        }
    }

}
}

namespace ComponentPro.Net
{
using System;
using ComponentPro.Security.Certificates;


internal class ClientCertCallbackWrapper : ClientCertCallback
{
    private AsyncOperation asyncOp;
    private readonly EventHandler<CertificateRequiredEventArgs> Handler;
    private readonly object owner;

    public ClientCertCallbackWrapper(AsyncOperation asyncOp, object owner, EventHandler<CertificateRequiredEventArgs> handler)
    {
        this.asyncOp = asyncOp;
        this.owner = owner;
        Handler = handler;
    }

    /// <summary>
    /// Raises the event with no preset certificates and returns the chain the handler supplied.
    /// With no handler, or a null or empty chain, it returns null.
    /// </summary>
    CertificateChain ClientCertCallback.QueryClientCertificate(SslInfo sslInfo, DistinguishedName[] peerCertIssuerList)
    {
        if (Handler != null)
        {
            CertificateRequiredEventArgs e = new CertificateRequiredEventArgs(asyncOp, null);
            Handler(owner, e);
            CertificateChain certs = e.GetTrustedCertificates();
            if (certs != null && certs.Length != 0)
            {

                return certs;
            }
        }
        return null;
    }
}
}
