using System;
using System.Security.Cryptography.X509Certificates;

namespace ComponentPro.Saml2.EasySaml.Configuration 
{
    /// <summary>
    /// Certificate configuration. 
    /// <example>
    ///     <para>Certificate can be set by:</para>
    ///     <para>▪ a string value including the base64 representation of the X509 certificate.</para>
    ///     <para>▪ the serial number, a thumbprint value, or a subject string that identify a certificate in a keystore applicable to the configured OS or standard management tools (such as IIS or the MMC). 
    /// </para>
    ///     <para>▪ a path to a PKCS12 store containing the certificate. This certificate file must also be found by the component when the application is deployed in a production environment, ensure that the certificate file is accessible to the .NET and that the certificate file is located in a secure (non-public) directory.</para>
    /// </example>
    /// </summary>
    public class CertificateInfo
    {
        /// <summary>
        /// The certificate can be identified in several ways: inline base64, a file plus password,
        /// or a store lookup by serial number, thumbprint or subject. All of these members are
        /// plain storage, and this class does not pick one over the others.
        /// </summary>
        private string mCertificateString;
        private string mCertificateFile;
        private string mCertificatePassword;
        private string mCertificateSerialNumber;
        private string mCertificateThumbprint;
        private string mCertificateSubject;
        /// <summary>
        /// Until set, this holds the enum's zero value, which is neither CurrentUser nor
        /// LocalMachine.
        /// </summary>
        private StoreLocation mStoreLocation;
        /// <summary>
        /// Until set, this holds the enum's zero value, which is not one of the named StoreName
        /// members.
        /// </summary>
        private StoreName mStoreName;

        /// <summary>
        /// Gets or sets the certificate string which is a base64 represantation of a certificate.
        /// </summary>
        /// <value>The certificate string.</value>
        public string CertificateString
        {
            // Expected to hold base64 text of the certificate, with no file or store lookup
            // needed.
            get { return mCertificateString; }
            set { mCertificateString = value; }
        }

        /// <summary>
        /// Gets or sets the certificate file path.
        /// </summary>
        /// <value>The certificate file.</value>
        public string CertificateFile
        {
            // Path to a PKCS12 file. It is paired with CertificatePassword below.
            get { return mCertificateFile; }
            set { mCertificateFile = value; }
        }

        /// <summary>
        /// Gets or sets the certificate password.
        /// </summary>
        /// <value>The certificate password.</value>
        public string CertificatePassword
        {
            // Kept in memory as a plain string for as long as this object lives.
            get { return mCertificatePassword; }
            set { mCertificatePassword = value; }
        }

        /// <summary>
        /// Gets or sets the key of the application setting that holds the certificate password.
        /// </summary>
        public string CertificatePasswordKey { get; set; }

        /// <summary>
        /// Gets or sets the serial number of the certificate in the certificate store.
        /// </summary>
        /// <value>The certificate serial number.</value>
        public string CertificateSerialNumber
        {
            // The serial number, thumbprint and subject are alternatives for finding the
            // certificate in the store given by the location and name below.
            get { return mCertificateSerialNumber; }
            set { mCertificateSerialNumber = value; }
        }

        /// <summary>
        /// Gets or sets the thumbprint of the certificate in the certificate store.
        /// </summary>
        /// <value>The certificate thumbprint.</value>
        public string CertificateThumbprint
        {
            get { return mCertificateThumbprint; }
            set { mCertificateThumbprint = value; }
        }
        
        /// <summary>
        /// Gets or sets the subject name of the certificate in the certificate store.
        /// </summary>
        /// <value>The certificate subject.</value>
        public string CertificateSubject
        {
            get { return mCertificateSubject; }
            set { mCertificateSubject = value; }
        }
        
        /// <summary>
        /// Gets or sets the Store Location of the certificate store.
        /// </summary>
        /// <value>The Store Location of the certificate store.</value>
        public StoreLocation CertificateStoreLocation
        {
            get { return mStoreLocation; }
            set { mStoreLocation = value; }
        }

        /// <summary>
        /// Gets or sets the Store Name of the certificate store.
        /// </summary>
        /// <value>The Store Name of the certificate store.</value>
        public StoreName CertificateStoreName
        {
            get { return mStoreName; }
            set { mStoreName = value; }
        }
    }
    /// <summary>
    /// Settings shared by partner providers: logout endpoints and checks, signing and encryption
    /// algorithms, certificates and clock tolerance. Derived classes add their own sign-on
    /// settings.
    /// </summary>
    public class PartnerProviderConfig : ProviderConfig
    {
        private string mSingleLogoutServiceUrl;
        private string mSingleLogoutServiceResponseUrl;
        /// <summary>
        /// Logout binding. A derived class may hold its own, separate sign-on binding with the same
        /// field name.
        /// </summary>
        private string mBinding;
        /// <summary>
        /// How long an issued logout request is treated as valid. The default is 3 minutes.
        /// </summary>
        private TimeSpan mLogoutRequestLifeTime;
        /// <summary>
        /// The Disable flags below start false, so every check they name stays on unless a flag is
        /// set to true.
        /// </summary>
        private bool mDisableDestinationCheck;
        private bool mDisableInboundLogout;
        private bool mDisableOutboundLogout;
        private bool mDisableInResponseToCheck;
        private bool mDisablePendingLogoutCheck;
        /// <summary>
        /// Signing outgoing logout messages, and expecting signed incoming ones, are all off until
        /// enabled.
        /// </summary>
        private bool mSignLogoutRequest;
        private bool mSignLogoutResponse;
        private bool mExpectLogoutRequestSigned;
        private bool mExpectLogoutResponseSigned;
        private bool mUseEmbeddedCertificate;
        private string mIssuerFormat;
        private string mNameIDFormat;
        /// <summary>
        /// The digest, signature and expected-algorithm fields have no defaults and stay null until
        /// set.
        /// </summary>
        private string mDigestMethod;
        private string mSignature;
        private string mExpectedDigestMethod;
        private string mExpectedSignatureMethod;
        private string mKeyEncryptionMethod;
        private string mDataEncryptionMethod;
        /// <summary>
        /// Tolerance for clock differences in incoming messages. The default is 3 minutes.
        /// </summary>
        private TimeSpan mClockSkew;
        private string mAuthnContext;
        /// <summary>
        /// These arrays are stored by reference. Null means none were configured, and changing the
        /// array after assigning it also changes what this object holds.
        /// </summary>
        private CertificateInfo[] mPartnerEncryptionCertificates;
        private CertificateInfo[] mPartnerSignatureCertificates;
        private CertificateInfo[] mLocalEncryptionCertificates;

        /// <summary>
        /// A TimeSpan of 0 hours, 3 minutes and 0 seconds, which is 180 seconds.
        /// </summary>
        private static readonly TimeSpan DefaultLogoutRequestLifeTime = new TimeSpan(0, 3, 0);
        /// <summary>
        /// Also 3 minutes. For example, a message stamped 2 minutes in the future is within this
        /// default tolerance.
        /// </summary>
        private static readonly TimeSpan DefaultClockSkew = new TimeSpan(0, 3, 0);

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public PartnerProviderConfig()
        {
            // Logout defaults to the HTTP-Redirect binding.
            mBinding = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect";
            mLogoutRequestLifeTime = DefaultLogoutRequestLifeTime;
            // Unspecified NameID format, taken from the SAML 1.1 namespace as SAML 2.0 defines it.
            mNameIDFormat = "urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified";
            // The key transport default is RSA-OAEP with MGF1, one of the key encryption choices
            // listed on KeyEncryptionMethod.
            mKeyEncryptionMethod = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
            // Content encryption defaults to AES-256 in CBC mode, the strongest of the
            // DataEncryptionMethod choices listed.
            mDataEncryptionMethod = "http://www.w3.org/2001/04/xmlenc#aes256-cbc";
            // IssuerFormat, the digest and signature methods, AuthnContext and the certificate
            // arrays are not set here and start null.
            mClockSkew = DefaultClockSkew;
        }

        /// <summary>
        /// Gets or sets the encryption certificates of the principal provider.
        /// </summary>
        /// <value>The encryption certificate.</value>
        public CertificateInfo[] PartnerEncryptionCertificates
        {
            // Returns the same array instance that was assigned, not a copy.
            get { return this.mPartnerEncryptionCertificates; }
            set { this.mPartnerEncryptionCertificates = value; }
        }

        /// <summary>
        /// Gets or sets the signature certificates of the principal provider.
        /// </summary>
        /// <value>The signature certificate.</value>
        public CertificateInfo[] PartnerSignatureCertificates
        {
            // May hold several certificates, so a partner's signature can be checked against more
            // than one.
            get { return this.mPartnerSignatureCertificates; }
            set { this.mPartnerSignatureCertificates = value; }
        }

        /// <summary>
        /// Gets or sets the local encryption certificates.
        /// </summary>
        /// <value>The encryption certificates.</value>
        public CertificateInfo[] LocalEncryptionCertificates
        {
            // Certificates this side uses for encryption. Kept separate from the partner's
            // certificates.
            get { return this.mLocalEncryptionCertificates; }
            set { this.mLocalEncryptionCertificates = value; }
        }
        
        /// <summary>
        /// Gets or sets the URL of the SLO service of the provider.
        /// </summary>
        /// <value>The service URL.</value>
        public string SingleLogoutServiceUrl
        {
            get { return mSingleLogoutServiceUrl; }
            set { mSingleLogoutServiceUrl = value; }
        }
        
        /// <summary>
        /// Gets or sets the URL of the SLO service responses at the provider.
        /// </summary>
        /// <value>The service URL.</value>
        public string SingleLogoutServiceResponseUrl
        {
            // Can differ from SingleLogoutServiceUrl, so responses may go to a separate address.
            get { return mSingleLogoutServiceResponseUrl; }
            set { mSingleLogoutServiceResponseUrl = value; }
        }

        /// <summary>
        /// Gets or sets the SLO binding.
        /// </summary>
        /// <value>The SLO binding.</value>
        public string SingleLogoutServiceBinding
        {
            // Defaults to HTTP-Redirect from the constructor. Any string is accepted.
            get { return mBinding; }
            set { mBinding = value; }
        }

        /// <summary>
        /// Gets or sets the logout request lifetime period.
        /// </summary>
        /// <value>The duration.</value>
        public TimeSpan LogoutRequestLifeTime
        {
            // Any TimeSpan is accepted here, including zero or a negative value.
            get { return mLogoutRequestLifeTime; }
            set { mLogoutRequestLifeTime = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Destination attribute in received requests or response is checked against the expected value.
        /// </summary>
        /// <value><c>true</c> if disable destination check; otherwise, <c>false</c>.</value>
        public bool DisableDestinationCheck
        {
            // True turns the Destination check off. The names of all the Disable flags are
            // inverted in the same way.
            get { return mDisableDestinationCheck; }
            set { mDisableDestinationCheck = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether received logout requests are processed.
        /// </summary>
        /// <value><c>true</c> if disable inbound logout; otherwise, <c>false</c>.</value>
        public bool DisableInboundLogout
        {
            get { return mDisableInboundLogout; }
            set { mDisableInboundLogout = value; }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether service performs SLO processes initiated by the SP.
        /// </summary>
        /// <value><c>true</c> if disable outbound logout; otherwise, <c>false</c>.</value>
        public bool DisableOutboundLogout
        {
            get { return mDisableOutboundLogout; }
            set { mDisableOutboundLogout = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the InResponseTo attribute of received responses is required to be set.
        /// </summary>
        /// <value><c>true</c> if InResponseTo can be empty; otherwise, <c>false</c>.</value>
        /// <remarks>This check should be disabled only in exceptional conditions.</remarks>
        public bool DisableInResponseToCheck
        {
            // True allows received responses to carry an empty InResponseTo.
            get { return mDisableInResponseToCheck; }
            set { mDisableInResponseToCheck = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the InResponseTo attribute of received responses is expected to match to the ID attribute of the logout request.
        /// </summary>
        /// <value><c>true</c> when InResponseTo does not match to the expected value; otherwise, <c>false</c>.</value>
        public bool DisablePendingLogoutCheck
        {
            // True allows InResponseTo to differ from the ID of the logout request that was sent.
            get { return mDisablePendingLogoutCheck; }
            set { mDisablePendingLogoutCheck = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether logout requests are sent signed to the provider.
        /// </summary>
        /// <value><c>true</c> if sign logout requests; otherwise, <c>false</c>.</value>
        public bool SignLogoutRequest
        {
            get { return mSignLogoutRequest; }
            set { mSignLogoutRequest = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether logout responses are sent signed to the provider.
        /// </summary>
        /// <value><c>true</c> if sign logout responses; otherwise, <c>false</c>.</value>
        public bool SignLogoutResponse
        {
            get { return mSignLogoutResponse; }
            set { mSignLogoutResponse = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether received logout requests are expected to be signed.
        /// </summary>
        /// <value><c>true</c> if logout requests are expected to be signed; otherwise, <c>false</c>.</value>
        public bool ExpectLogoutRequestSigned
        {
            get { return mExpectLogoutRequestSigned; }
            set { mExpectLogoutRequestSigned = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a logout response message is expected to be signed.
        /// </summary>
        /// <value><c>true</c> if logout responses are expected to be signed; otherwise, <c>false</c>.</value>
        public bool ExpectLogoutResponseSigned
        {
            get { return mExpectLogoutResponseSigned; }
            set { mExpectLogoutResponseSigned = value; }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether outgoing requests contain a copy of signature certificate or the subject string of the certificate when such a certificate installed in the local certificate store.
        /// </summary>
        /// <value><c>true</c> if embedded certificate in messages; otherwise, <c>false</c>.</value>
        public bool UseEmbeddedCertificate
        {
            // When true, outgoing messages carry the signature certificate, or its subject if the
            // certificate is installed in the local store.
            get { return mUseEmbeddedCertificate; }
            set { mUseEmbeddedCertificate = value; }
        }

        /// <summary>
        /// Gets or sets the issuer/entity ID format.
        /// </summary>
        /// <value>The issuer format.</value>
        public string IssuerFormat
        {
            get { return mIssuerFormat; }
            set { mIssuerFormat = value; }
        }

        /// <summary>
        /// Gets or sets the NameId format.
        /// </summary>
        /// <value>The NameID format.</value>
        public string NameIDFormat
        {
            get { return mNameIDFormat; }
            set { mNameIDFormat = value; }
        }

        /// <summary>
        /// Gets or sets the hash algorithm used while digitally signing a SAML message.
        /// </summary>
        /// <value>The hash algorithm.</value>
        public string DigestMethod
        {
            // Null until set. No default digest is chosen here.
            get { return mDigestMethod; }
            set { mDigestMethod = value; }
        }
        
        /// <summary>
        /// Gets or sets the constant defining the digital signature method in the XMLDsig .NET implementation.
        /// </summary>
        /// <value>The signature method.</value>
        public string SignatureMethod
        {
            // Stored under the backing field mSignature. The name differs from the property's, but
            // the value is the same.
            get { return mSignature; }
            set { mSignature = value; }
        }

        /// <summary>
        /// Gets or sets the expected hash algorithm of the incoming SAML messages.
        /// </summary>
        /// <value>The expected hash method.</value>
        public string ExpectedDigestMethod
        {
            // The expected digest and signature methods apply to incoming messages. DigestMethod
            // and SignatureMethod apply to messages this side signs.
            get { return mExpectedDigestMethod; }
            set { mExpectedDigestMethod = value; }
        }

        /// <summary>
        /// Gets or sets the expected digital signature method of the incoming SAML messages.
        /// </summary>
        /// <value>The expected signature method.</value>
        public string ExpectedSignatureMethod
        {
            get { return mExpectedSignatureMethod; }
            set { mExpectedSignatureMethod = value; }
        }

        /// <summary>
        /// Gets or sets the EncryptionMethod algorithm attribute in XMLEnc.
        /// <example>
        ///     <para>The following strings can be used:</para>
        ///     <para>▪ 3DES: http://www.w3.org/2001/04/xmlenc#tripledes-cbc</para>
        ///     <para>▪ AES128:  http://www.w3.org/2001/04/xmlenc#aes128-cbc</para>
        ///     <para>▪ AES192: http://www.w3.org/2001/04/xmlenc#aes192-cbc</para>
        ///     <para>▪ AES256: http://www.w3.org/2001/04/xmlenc#aes256-cbc</para>
        ///     <para>▪ RSAOAEP: http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p</para>
        ///     <para>▪ RSA1.5: http://www.w3.org/2001/04/xmlenc#rsa-1_5</para>
        ///     <para>▪ OAEP:   http://www.w3.org/2009/xmlenc11#rsa-oaep</para>
        /// </example>
        /// </summary>
        /// <value>The encryption method.</value>
        public string KeyEncryptionMethod
        {
            // Expects one of the algorithm URIs listed above. The string is not checked against
            // that list.
            get { return mKeyEncryptionMethod; }
            set { mKeyEncryptionMethod = value; }
        }

        /// <summary>
        /// Gets or sets the EncryptionMethod algorithm attribute in XMLEnc.
        /// <example>
        ///     <para>The following strings can be used:</para>
        ///     <para>▪ 3DESCBC:  http://www.w3.org/2001/04/xmlenc#tripledes-cbc</para>
        ///     <para>▪ AES128CBC: http://www.w3.org/2001/04/xmlenc#aes128-cbc</para>
        ///     <para>▪ AES192CBC: http://www.w3.org/2001/04/xmlenc#aes192-cbc</para>
        ///     <para>▪ AES256CBC: http://www.w3.org/2001/04/xmlenc#aes256-cbc</para>
        /// </example>
        /// </summary>
        /// <value>The encryption method.</value>
        public string DataEncryptionMethod
        {
            // Only the symmetric CBC URIs are listed for data encryption. The RSA URIs belong to
            // KeyEncryptionMethod.
            get { return mDataEncryptionMethod; }
            set { mDataEncryptionMethod = value; }
        }

        /// <summary>
        /// Gets or sets the allowed clock skew between the two parties in incoming messages.
        /// </summary>
        /// <value>The clock skew.</value>
        /// <remarks>The value must be positive; otherwise this prperty is ignored.</remarks>
        public TimeSpan ClockSkew
        {
            // Any TimeSpan is stored as given. The documented rule is that a value that is not
            // positive is ignored.
            get { return mClockSkew; }
            set { mClockSkew = value; }
        }
            
        /// <summary>
        /// Gets or sets the requested AuthnContextClassRef of the SSO request.
        /// </summary>
        /// <value>AuthnContextClassRef value of the SSO request.</value>
        public string AuthnContext
        {
            // Stays null until set, so no AuthnContextClassRef is configured by default.
            get { return mAuthnContext; }
            set { mAuthnContext = value; }
        }
    }
}
