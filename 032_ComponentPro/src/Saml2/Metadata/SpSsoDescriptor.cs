/*
 * Models a SAML 2 metadata SPSSODescriptor. Parsing runs through three constructor layers over the
 * same children: RoleDescriptor takes the shared ones, SsoDescriptor the SSO services and name ID
 * formats, and this class the AuthnRequestsSigned and WantAssertionsSigned flags plus the
 * AssertionConsumerService and AttributeConsumingService children. GetXml mirrors that order: it
 * calls UpdateXml for the inherited content, then sets both flags and appends its own two lists.
 */
using System.Collections.Generic;
using System.Xml;

using ComponentPro.Saml;


namespace ComponentPro.Saml2.Metadata
{
    /// <include path='docs/Library_Doc.xml' xpath='DOC/CLASS[@ID="IC_SpSsoDescriptor"]/*' />
    public class SpSsoDescriptor : SsoDescriptor
    {
        /// <summary>
        /// Both lists start empty, and their setters replace them wholesale.
        /// </summary>
        private IList<AssertionConsumerService> assertionConsumerServices = new List<AssertionConsumerService>();
        private IList<AttributeConsumingService> attributeConsumingServices = new List<AttributeConsumingService>();
        /// <summary>
        /// Both flags default to false and are always written, so a new descriptor serializes
        /// AuthnRequestsSigned="false".
        /// </summary>
        private bool authnRequestsSigned;
        private bool wantAssertionsSigned;

        #region Constructor
        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_SpSsoDescriptor.SpSsoDescriptor"]/*' />
        public SpSsoDescriptor()
        {
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_SpSsoDescriptor.SpSsoDescriptor1"]/*' />
        public SpSsoDescriptor(XmlElement xmlElement)
            : base(xmlElement)
        {
            // Checked only after both base constructors have parsed the element.
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnSpSsoDescriptor);
            }

            // What an absent attribute yields is decided by XmlValidatorUtil.
            authnRequestsSigned = XmlValidatorUtil.GetBooleanAttributeValue(xmlElement, "AuthnRequestsSigned");
            wantAssertionsSigned = XmlValidatorUtil.GetBooleanAttributeValue(xmlElement, "WantAssertionsSigned");

            foreach (XmlNode node in xmlElement.ChildNodes)
            {
                if (node is XmlElement)
                {
                    XmlElement childElement = (XmlElement)node;
                    // Only metadata-namespace children are considered; others, and the names
                    // handled by the base classes, fall through unmatched.
                    if (childElement.NamespaceURI.Equals(SamlNamespaces.SAML2META))
                    {
                        if (childElement.LocalName.Equals("AssertionConsumerService"))
                        {
                            assertionConsumerServices.Add(new AssertionConsumerService(childElement));
                        }
                        else if (AttributeConsumingService.IsValid(childElement))
                        {
                            // Recognition here is left to AttributeConsumingService.IsValid rather
                            // than a local name test.
                            attributeConsumingServices.Add(new AttributeConsumingService(childElement));
                        }
                    }
                }
            }
        }
        #endregion

        #region IsValid
        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_SpSsoDescriptor.IsValid"]/*' />
        public static bool IsValid(XmlElement xmlElement)
        {
            // Requires the exact local name SPSSODescriptor in the metadata namespace.
            return xmlElement.LocalName.Equals("SPSSODescriptor") && xmlElement.NamespaceURI.Equals(SamlNamespaces.SAML2META);
        }
        #endregion

        #region GetXml

        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_SpSsoDescriptor.GetXml"]/*' />
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement XmlElement = xmlDocument.CreateElement("md", "SPSSODescriptor", SamlNamespaces.SAML2META);
            // UpdateXml comes first, so the output order is Signature, Extensions, KeyDescriptors,
            // Organization, ContactPeople, ArtifactResolutionServices, SingleLogoutServices,
            // ManageNameIdServices, NameIdFormats, then AssertionConsumerServices and
            // AttributeConsumingServices.
            UpdateXml(XmlElement);
            // The flags are added after the inherited attributes, as the literals "true" or
            // "false".
            XmlElement.SetAttribute("AuthnRequestsSigned", authnRequestsSigned ? "true" : "false");
            XmlElement.SetAttribute("WantAssertionsSigned", wantAssertionsSigned ? "true" : "false");

            // Each list keeps its own order; a list set to null makes this loop throw.
            foreach (AssertionConsumerService assertionConsumerService in assertionConsumerServices)
            {
                XmlElement.AppendChild(assertionConsumerService.GetXml(xmlDocument));
            }
            foreach (AttributeConsumingService attributeConsumingService in attributeConsumingServices)
            {
                XmlElement.AppendChild(attributeConsumingService.GetXml(xmlDocument));
            }
            return XmlElement;
        }
        #endregion

        #region Properties
        /// <include path='docs/Library_Doc.xml' xpath='DOC/PROPERTY[@ID="IC_SpSsoDescriptor.AssertionConsumerServices"]/*' />
        public IList<AssertionConsumerService> AssertionConsumerServices
        {
            get { return assertionConsumerServices; }
            set { assertionConsumerServices = value; }
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/PROPERTY[@ID="IC_SpSsoDescriptor.AttributeConsumingServices"]/*' />
        public IList<AttributeConsumingService> AttributeConsumingServices
        {
            get { return attributeConsumingServices; }
            set { attributeConsumingServices = value; }
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/PROPERTY[@ID="IC_SpSsoDescriptor.AuthnRequestsSigned"]/*' />
        public bool AuthnRequestsSigned
        {
            get { return authnRequestsSigned; }
            set { authnRequestsSigned = value; }
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/PROPERTY[@ID="IC_SpSsoDescriptor.WantAssertionsSigned"]/*' />
        public bool WantAssertionsSigned
        {
            get { return wantAssertionsSigned; }
            set { wantAssertionsSigned = value; }
        }
        #endregion
    }
}
