/*
 * Adds the SAML 2.0 layer over SignableSamlObject: a default inclusive-namespace prefix list for
 * canonicalization, signature checking against the first signing key published in IdP metadata,
 * and the shared attribute and child handling for protocol requests. RequestAbstractType either
 * creates a new request with a generated ID, version "2.0" and the current UTC time, or reads
 * those values and its Issuer, Signature and Extensions children from existing XML. Subclasses
 * call UpdateXml to write them back.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using ComponentPro.Saml;
using ComponentPro.Saml2.Metadata;

namespace ComponentPro.Saml2
{
    public abstract class SignableSaml2Object : SignableSamlObject
    {
        protected SignableSaml2Object(XmlElement element) : base(element) {
        }

        /// <summary>
        /// Assertion-level objects leave out the samlp prefix; RequestAbstractType overrides this
        /// list to add it for protocol messages.
        /// </summary>
        protected override string DefaultInclusiveNamespacesPrefixList {
            get {
                return "#default saml ds xs xsi";
            }
        }


        /// <summary>
        /// Validates the signed SAML 2.0 object using the provided metadata
        /// </summary>
        /// <param name="metaData">the meta data</param>
        /// <returns>True if the signature checks out</returns>
        public bool ValidateUsingMetadata(XmlElement metaData) {
            if (metaData == null)
                throw new ArgumentNullException("metaData");

            // The raw metadata is parsed here and must contain at least one IdP SSO descriptor,
            // otherwise a SamlException is raised before any signature work.
            var entityDescriptor = new EntityDescriptor(metaData);
            if (entityDescriptor.IdpSsoDescriptors.Count == 0) 
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnEntityDescriptor);

            return ValidateUsingMetadata(entityDescriptor);
        }

        /// <summary>
        /// Validates the signed SAML 2.0 object using the provided metadata
        /// </summary>
        /// <param name="metaDataDescriptor">the parsed meta data descriptor</param>
        /// <returns>True if the signature checks out</returns>
        public bool ValidateUsingMetadata(EntityDescriptor metaDataDescriptor) {
            if (metaDataDescriptor == null)
                throw new ArgumentNullException("metaDataDescriptor");

            // Only the first IdP SSO descriptor and its first key descriptor are consulted; any
            // further descriptors or keys are ignored.
            var sso = metaDataDescriptor.IdpSsoDescriptors[0];
            if (sso.KeyDescriptors.Count == 0)
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnEntityDescriptor);

            var keyDescriptor = sso.KeyDescriptors[0];
            var keyInfo = keyDescriptor.KeyInfoObject;
            // A key descriptor without a KeyInfo cannot supply a verification key, so it is
            // reported as malformed metadata rather than as a failed signature.
            if (keyInfo == null)
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnEntityDescriptor);

            return Validate(keyInfo);
        }

    }


    /// <summary>
    /// Base type for SAML 2.0 protocol requests.
    /// </summary>
    public abstract class RequestAbstractType : SignableSaml2Object, IHasIssuer
    {
        private string m_consent;
        private string m_destination;
        private Extensions m_extensions;
        private string m_id;
        /// <summary>
        /// DateTime.MinValue marks an unset instant; UpdateXml leaves the IssueInstant attribute
        /// out while the field holds that value.
        /// </summary>
        private DateTime   m_issueInstant = DateTime.MinValue;
        private Issuer m_issuer;
        private string m_version;

        protected override string DefaultInclusiveNamespacesPrefixList {
            get {
                return "#default samlp saml ds xs xsi";
            }
        }

        #region constructors
        protected RequestAbstractType()
			: base(null)
		{
            // A newly built request already has an ID, version "2.0" and an issue instant, so all
            // three attributes are written when it is serialized.
            m_id = SamlSettings.IdentifierGenerator.Generate();
            m_version = "2.0";
            m_issueInstant = DateTime.UtcNow;
		}

		protected RequestAbstractType(XmlElement xmlElement)
			: base(xmlElement)
		{
            // GetAttribute returns an empty string for a missing attribute, so an absent
            // Destination or Consent becomes "" rather than null and is again omitted by
            // UpdateXml.
            m_id = xmlElement.GetAttribute("ID");
            m_version = xmlElement.GetAttribute("Version");
            // A missing or malformed IssueInstant makes DateTime.Parse throw here, before any
            // children are read.
            m_issueInstant = DateTime.Parse(xmlElement.GetAttribute("IssueInstant"));
            m_destination = xmlElement.GetAttribute("Destination");
            m_consent = xmlElement.GetAttribute("Consent");

            foreach (XmlNode node in xmlElement.ChildNodes)                
            {
                if (!(node is XmlElement)) continue;

                var element = (XmlElement) node;

                // Unrecognised children are skipped, and a repeated Issuer or Extensions replaces
                // the earlier one, so the last occurrence wins.
                if (IsSignatureElement(element))  SignatureXmlElement = element;
                else if (Issuer.IsValid(element)) m_issuer = new Issuer(element);
                else if (Extensions.IsValid(element))  m_extensions = new Extensions(element);
            }
		}
		#endregion constructors

		#region methods

        /// <summary>
        /// Writes the shared request attributes and children onto an element the subclass has
        /// already created; null or empty values are left out instead of being written as empty
        /// attributes.
        /// </summary>
        protected virtual void UpdateXml(XmlElement xmlElement) {

            if (!string.IsNullOrEmpty(m_id))
                xmlElement.SetAttribute("ID", m_id);

            if (!string.IsNullOrEmpty(m_version))
                xmlElement.SetAttribute("Version", m_version);

            if (IssueInstant != DateTime.MinValue) 
                xmlElement.SetAttribute("IssueInstant", SamlUtil.ToDateTimeString(m_issueInstant));

            if (!string.IsNullOrEmpty(m_destination)) 
                xmlElement.SetAttribute("Destination", m_destination);

            if (!string.IsNullOrEmpty(m_consent)) 
                xmlElement.SetAttribute("Consent", m_consent);

            // Children are appended in the order Issuer, Signature, Extensions, which is the
            // sequence the SAML 2.0 RequestAbstractType schema requires.
            if (m_issuer != null)
                xmlElement.AppendChild(m_issuer.GetXml(xmlElement.OwnerDocument));

            // The stored signature is imported because it may belong to the document it was parsed
            // from rather than the target document.
            if (SignatureXmlElement != null)
                xmlElement.AppendChild(xmlElement.OwnerDocument.ImportNode(SignatureXmlElement, true));

            if (m_extensions != null)
                xmlElement.AppendChild(m_extensions.GetXml(xmlElement.OwnerDocument));
        }

        #endregion // methods

        #region properties
        /// <summary>
        /// Returns a parsed value of the Consent XmlAttribute
        /// </summary>
        public string Consent
        {
            get { return m_consent; }
            set { m_consent = value; }
        }

        /// <summary>
        /// Returns a parsed value of the Destination XmlAttribute
        /// </summary>
        public string Destination
        {
            get { return m_destination; }
            set { m_destination = value; }
        }

        /// <summary>
        /// Returns a parsed value of the Extensions XmlElement
        /// </summary>
        public Extensions Extensions
        {
            get { return m_extensions; }
            set { m_extensions = value; }
        }

        /// <summary>
        /// Returns a parsed value of the ID XmlAttribute
        /// </summary>
        public override string Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        /// <summary>
        /// Returns a parsed value of the IssueInstant XmlAttribute
        /// </summary>
        public DateTime IssueInstant
        {
            get { return m_issueInstant; }
            set { m_issueInstant = value; }
        }

        /// <summary>
        /// Returns a parsed value of the Issuer XmlElement
        /// </summary>
        public Issuer Issuer
        {
            get { return m_issuer; }
            set { m_issuer = value; }
        }

        /// <summary>
        /// Returns a parsed value of the Version XmlAttribute
        /// </summary>
        public string Version
        {
            get { return m_version; }
            set { m_version = value; }
        }

        #endregion properties
    }
}
