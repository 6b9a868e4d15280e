/*
 * Wraps a LocalizedString as an md:ServiceName element. The XmlElement constructor checks the name
 * and namespace and builds the LocalizedString from the same element, and GetXml creates a fresh
 * element and lets the LocalizedString fill it.
 */
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    /// <include path='docs/Library_Doc.xml' xpath='DOC/CLASS[@ID="IC_ServiceName"]/*' />
    public class ServiceName : SamlObject
    {
        /// <summary>
        /// Null after the parameterless constructor until Name is set.
        /// </summary>
        private LocalizedString name;

        #region Constructor
        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_ServiceName.ServiceName"]/*' />
        public ServiceName()
            : base(null)
        {
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_ServiceName.ServiceName1"]/*' />
        public ServiceName(XmlElement xmlElement)
            : base(xmlElement)
        {
            // Runs after the base constructor has already received the element.
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAServiceName);
            }

            // Reads from this element itself, not from a child.
            name = new LocalizedString(xmlElement);
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_ServiceName.ServiceName2"]/*' />
        public ServiceName(string name, string language)
            : base(null)
        {
            // this.name is needed because the parameter hides the field.
            this.name = new LocalizedString(name, language);
        }
        #endregion

        #region IsValid
        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_ServiceName.IsValid"]/*' />
        public static bool IsValid(XmlElement xmlElement)
        {
            // The local name and the namespace must both match exactly.
            return xmlElement.LocalName.Equals("ServiceName") && xmlElement.NamespaceURI.Equals(SamlNamespaces.SAML2META);
        }
        #endregion

        #region GetXml

        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_ServiceName.GetXml"]/*' />
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("md", "ServiceName", SamlNamespaces.SAML2META);
            // If name is still null this throws NullReferenceException, so Name must be set before
            // GetXml.
            name.GetXml(xmlElement);
            return xmlElement;
        }
        #endregion

        #region Properties

        /// <include path='docs/Library_Doc.xml' xpath='DOC/PROPERTY[@ID="IC_ServiceName.Name"]/*' />
        public LocalizedString Name
        {
            get { return name; }
            set { name = value; }
        }
        #endregion
    }
}
