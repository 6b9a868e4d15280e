/*
 * Names an Endpoint as an md:SingleSignOnService. Endpoint takes the binding, location and
 * response location and handles the element content, while this class checks the element name when
 * reading and supplies it when writing.
 */
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    /// <include path='docs/Library_Doc.xml' xpath='DOC/CLASS[@ID="IC_SingleSignOnService"]/*' />
    public class SingleSignOnService : Endpoint
    {
        #region Constructor
        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_SingleSignOnService.SingleSignOnService"]/*' />
        public SingleSignOnService()
        {
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_SingleSignOnService.SingleSignOnService1"]/*' />
        public SingleSignOnService(XmlElement xmlElement)
            : base(xmlElement)
        {
            // Endpoint's constructor has already processed the element by the time this check
            // rejects a wrong name.
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnSingleSignOnService);
            }
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_SingleSignOnService.SingleSignOnService2"]/*' />
        public SingleSignOnService(string binding, string location, string responseLocation)
            : base(binding, location, responseLocation)
        {
        }
        #endregion

        #region IsValid
        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_SingleSignOnService.IsValid"]/*' />
        public static bool IsValid(XmlElement xmlElement)
        {
            // Both the local name and the metadata namespace must match exactly.
            return xmlElement.LocalName.Equals("SingleSignOnService") && xmlElement.NamespaceURI.Equals(SamlNamespaces.SAML2META);
        }
        #endregion

        #region GetXml

        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_SingleSignOnService.GetXml"]/*' />
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            // The md prefix is fixed here; readers match on the namespace URI.
            XmlElement xmlElement = xmlDocument.CreateElement("md", "SingleSignOnService", SamlNamespaces.SAML2META);
            // UpdateXml from Endpoint writes the endpoint content into this element.
            UpdateXml(xmlElement);
            return xmlElement;
        }
        #endregion
    }
}
