/*
 * Extends SignedXml with a settable signature prefix string. Its constructors pass the document or
 * element straight to the matching SignedXml constructor.
 */
using System.Xml;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography;

namespace ComponentPro.Saml
{
    public class PrefixSignedXml : SignedXml
    {
        /// <summary>
        /// Stays null until SignaturePrefix is assigned.
        /// </summary>
        private string m_signaturePrefix;

        public string SignaturePrefix
        {
            get { return m_signaturePrefix; }
            set { m_signaturePrefix = value; }
        }

        public PrefixSignedXml()
        {
        }

        public PrefixSignedXml(XmlDocument xml) : base(xml)
        {
        }

        public PrefixSignedXml(XmlElement xmlElement) : base(xmlElement)
        {
        }
    }
}
