/*
 * Holds the NameQualifier and SPNameQualifier attributes of a SAML 2.0 saml:BaseID element. The
 * XML constructor reads them after IsValid confirms the element, and GetXml writes them back.
 * Objects built without XML pass null to the base.
 */
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
    public class BaseId : SamlObject
    {
        private string nameQualifier;
        private string spNameQualifier;

        public BaseId()
            : base(null)
        {
        }

        public BaseId(XmlElement xmlElement)
            : base(xmlElement)
        {
            if (!IsValid(xmlElement))
                throw new SamlException(SamlExceptionStatus.XmlIsNotABaseId);

            nameQualifier = xmlElement.GetAttributeAsString("NameQualifier");
            spNameQualifier = xmlElement.GetAttributeAsString("SPNameQualifier");
        }

        public BaseId(string nameQualifier, string spNameQualifier)
            : base(null)
        {
            this.nameQualifier = nameQualifier;
            this.spNameQualifier = spNameQualifier;
        }

        public static bool IsValid(XmlElement xmlElement)
        {
            // The match is on local name "BaseID" and the assertion namespace only; the prefix is
            // not checked.
            return xmlElement.LocalName.Equals("BaseID") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
        }

        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            var element = xmlDocument.CreateElement("saml", "BaseID", "urn:oasis:names:tc:SAML:2.0:assertion");
            // Null and empty qualifiers are both omitted, so an attribute present but empty in
            // parsed XML is not written again.
            if (!string.IsNullOrEmpty(nameQualifier))
                element.SetAttribute("NameQualifier", nameQualifier);

            if (!string.IsNullOrEmpty(spNameQualifier))
                element.SetAttribute("SPNameQualifier", spNameQualifier);

            return element;
        }

        public string NameQualifier { get => nameQualifier; set => nameQualifier = value; }
        
        public string SpNameQualifier { get => spNameQualifier; set => spNameQualifier = value; }
    }

}
