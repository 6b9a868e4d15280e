/*
 * Names an Endpoint as an md:SingleLogoutService. Endpoint takes the binding, location and
 * response location and handles the element content, while this class only checks the element name
 * when reading and supplies it when writing.
 */
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    /// <include path='docs/Library_Doc.xml' xpath='DOC/CLASS[@ID="IC_SingleLogoutService"]/*' />
    public class SingleLogoutService : Endpoint
    {
        #region Constructor
        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_SingleLogoutService.SingleLogoutService"]/*' />
        public SingleLogoutService()
        {
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_SingleLogoutService.SingleLogoutService1"]/*' />
        public SingleLogoutService(XmlElement xmlElement)
            : base(xmlElement)
        {
            // Checked after Endpoint has already parsed the element, so a wrongly named element is
            // parsed before it is rejected.
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotASingleLogoutService);
            }
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_SingleLogoutService.SingleLogoutService2"]/*' />
        public SingleLogoutService(string binding, string location, string responseLocation)
            : base(binding, location, responseLocation)
        {
        }
        #endregion

        #region IsValid
        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_SingleLogoutService.IsValid"]/*' />
        public static bool IsValid(XmlElement xmlElement)
        {
            // This is the same local name that SsoDescriptor uses to pick these children, and it
            // must be in the metadata namespace.
            return xmlElement.LocalName.Equals("SingleLogoutService") && xmlElement.NamespaceURI.Equals(SamlNamespaces.SAML2META);
        }
        #endregion

        #region GetXml

        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_SingleLogoutService.GetXml"]/*' />
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("md", "SingleLogoutService", SamlNamespaces.SAML2META);
            // Endpoint's UpdateXml adds the endpoint content to the new element.
            UpdateXml(xmlElement);
            return xmlElement;
        }
        #endregion
    }
}
