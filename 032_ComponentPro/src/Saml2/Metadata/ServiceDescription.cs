/*
 * Wraps a LocalizedString as an md:ServiceDescription element. The XmlElement constructor checks
 * the name and namespace, then builds the LocalizedString from the same element, and GetXml has it
 * write into a fresh element.
 */
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    /// <include path='docs/Library_Doc.xml' xpath='DOC/CLASS[@ID="IC_ServiceDescription"]/*' />
    public class ServiceDescription : SamlObject
    {
        /// <summary>
        /// Null after the parameterless constructor until Description is set.
        /// </summary>
        private LocalizedString description;

        #region Constructor
        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_ServiceDescription.ServiceDescription"]/*' />
        public ServiceDescription()
            : base(null)
        {
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_ServiceDescription.ServiceDescription1"]/*' />
        public ServiceDescription(XmlElement xmlElement)
            : base(xmlElement)
        {
            // Runs after the base constructor has already received the element.
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAServiceDescription);
            }

            // The LocalizedString reads its content from this element itself, not from a child.
            description = new LocalizedString(xmlElement);
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_ServiceDescription.ServiceDescription2"]/*' />
        public ServiceDescription(string name, string language)
            : base(null)
        {
            // Both arguments go straight to LocalizedString.
            description = new LocalizedString(name, language);
        }
        #endregion

        #region IsValid
        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_ServiceDescription.IsValid"]/*' />
        public static bool IsValid(XmlElement xmlElement)
        {
            // Case-sensitive: the local name must be exactly ServiceDescription, in the metadata
            // namespace.
            return xmlElement.LocalName.Equals("ServiceDescription") && xmlElement.NamespaceURI.Equals(SamlNamespaces.SAML2META);
        }
        #endregion

        #region GetXml

        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_ServiceDescription.GetXml"]/*' />
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("md", "ServiceDescription", SamlNamespaces.SAML2META);
            // LocalizedString fills the element passed in. If description is still null this
            // throws NullReferenceException, so Description must be set first.
            description.GetXml(xmlElement);
            return xmlElement;
        }
        #endregion

        #region Properties
        /// <include path='docs/Library_Doc.xml' xpath='DOC/PROPERTY[@ID="IC_ServiceDescription.Description"]/*' />
        public LocalizedString Description
        {
            get { return description; }
            set { description = value; }
        }
        #endregion
    }
}
