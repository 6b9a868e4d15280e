using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
    /// <summary>
    /// Represents the Subject Locality element in SAML
    /// </summary>
    public class SubjectLocality : SamlObject
    {
        /// <summary>
        /// Both addresses are optional strings, and null means the attribute is absent. Neither is
        /// checked as a host name or IP address.
        /// </summary>
        private string dnsAddress;

        private string ipAddress;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SubjectLocality() : base(null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="xmlElement">The xml element</param>
        /// <exception cref="SamlException"><c>SamlException</c>.</exception>
        public SubjectLocality(XmlElement xmlElement) : base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotASubjectLocality);
            }
            // Both attributes are read without a namespace, and child elements are ignored.
            ipAddress = xmlElement.GetAttributeValue("IPAddress");
            dnsAddress = xmlElement.GetAttributeValue("DNSAddress");
        }

        /// <summary>
        /// Tests a XML element to see if it's a Subject Locality Element
        /// </summary>
        /// <param name="xmlElement">The xml element</param>
        /// <returns>If its a subject locality element</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null)
            {
                throw new System.ArgumentNullException("xmlElement");
            }
            return xmlElement.LocalName.Equals("SubjectLocality") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
        }

        /// <summary>
        /// Gets a XML element based on this Status Locality Object
        /// </summary>
        /// <param name="xmlDocument">The xml document</param>
        /// <returns>A SAML SubjectLocality XML Element</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            if (xmlDocument == null)
            {
                throw new System.ArgumentNullException("xmlDocument");
            }
            XmlElement subjectLocalityElement = xmlDocument.CreateElement("saml", "SubjectLocality", "urn:oasis:names:tc:SAML:1.0:assertion");
            // Each attribute is written only when its value is non-null. An empty string is still
            // written as an empty attribute.
            if (ipAddress != null)
            {
                subjectLocalityElement.SetAttribute("IPAddress", ipAddress);
            }
            if (dnsAddress != null)
            {
                subjectLocalityElement.SetAttribute("DNSAddress", dnsAddress);
            }
            return subjectLocalityElement;
        }

        /// <summary>
        /// Gets or sets the DNS address.
        /// </summary>
        /// <value>The DNS address.</value>
        public string DnsAddress
        {
            get
            {
                return dnsAddress;
            }
            set
            {
                dnsAddress = value;
            }
        }

        /// <summary>
        /// Gets or sets the ip address.
        /// </summary>
        /// <value>The ip address.</value>
        public string Address
        {
            // Address maps to the IPAddress attribute.
            get
            {
                return ipAddress;
            }
            set
            {
                ipAddress = value;
            }
        }
    }
}
