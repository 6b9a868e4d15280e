/*
 * Models a SAML 2 metadata RequestedAttribute. AbstractAttribute handles the shared attribute
 * content, and this class adds the isRequired flag, read from and written to the
 * md:RequestedAttribute element.
 */
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    /// <include path='docs/Library_Doc.xml' xpath='DOC/CLASS[@ID="IC_RequestedAttribute"]/*' />
    public class RequestedAttribute : AbstractAttribute
    {
        /// <summary>
        /// Starts false, so new instances write isRequired="false" unless IsRequired is set.
        /// </summary>
        private bool requiredField;
        
        #region Constructor
        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_RequestedAttribute.RequestedAttribute"]/*' />
        public RequestedAttribute()
        {
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_RequestedAttribute.RequestedAttribute1"]/*' />
        public RequestedAttribute(string name)
        {
            // Sets the inherited Name; the other attribute data stays at its defaults.
            Name = name;
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_RequestedAttribute.RequestedAttribute2"]/*' />
        public RequestedAttribute(XmlElement xmlElement)
            : base(xmlElement)
        {
            // Checked after the base constructor has parsed the element.
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotARequestedAttribute);
            }

            // What a missing or non-boolean isRequired yields is decided by XmlValidatorUtil.
            requiredField = XmlValidatorUtil.GetBooleanAttributeValue(xmlElement, "isRequired");
        }
        #endregion

        #region IsValid

        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_RequestedAttribute.IsValid"]/*' />
        public static bool IsValid(XmlElement xmlElement)
        {
            // The namespace must be the metadata one; a RequestedAttribute in any other namespace
            // fails.
            return xmlElement.LocalName.Equals("RequestedAttribute") && xmlElement.NamespaceURI.Equals(SamlNamespaces.SAML2META);
        }
        #endregion

        #region GetXml

        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_RequestedAttribute.GetXml"]/*' />
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            // The md prefix is chosen here; readers match on the namespace URI.
            XmlElement xmlElement = xmlDocument.CreateElement("md", "RequestedAttribute", SamlNamespaces.SAML2META);
            // Always written, even when false, and before UpdateXml adds the inherited content.
            xmlElement.SetAttribute("isRequired", requiredField ? "true" : "false");

            UpdateXml(xmlElement);
            return xmlElement;
        }
        #endregion

        #region Properties

        /// <include path='docs/Library_Doc.xml' xpath='DOC/PROPERTY[@ID="IC_RequestedAttribute.IsRequired"]/*' />
        public bool IsRequired
        {
            get { return requiredField; }
            set { requiredField = value; }
        }
        #endregion
    }
}
