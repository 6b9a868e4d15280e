namespace ComponentPro.Saml2
{
    using ComponentPro.Saml;
    using System.Security.Cryptography;
    using System;
    using System.Text;
    using System.Security.Cryptography.X509Certificates;
    using System.Xml;
    using System.Security.Cryptography.Xml;
    using ComponentPro.Saml.Diagnostics;

    /// <summary>
    /// A PrefixSignedXml whose ID lookup searches only for elements in the SAML assertion
    /// namespace.
    /// </summary>
    class AssertionSignedXml : PrefixSignedXml
    {
        #region Constructors
        /// <summary>
        /// Creates an empty AssertionSignedXml object.
        /// </summary>
        public AssertionSignedXml()
            : base()
        {
        }

        /// <summary>
        /// Creates an AssertionSignedXml object from an XmlDocument.
        /// </summary>
        /// <param name="xmlDocument">XmlDocument containing the details of the signature to be created.</param>
        public AssertionSignedXml(System.Xml.XmlDocument xmlDocument)
            : base(xmlDocument)
        {
        }

        /// <summary>
        /// Creates an AssertionSignedXml object from an XmlElement.
        /// </summary>
        /// <param name="xmlElement">XmlElement containing the details of the signature to be created.</param>
        public AssertionSignedXml(System.Xml.XmlElement xmlElement)
            : base(xmlElement)
        {
        }
        #endregion

        /// <summary>
        /// Gets the XmlElement of a signature by id.
        /// </summary>
        /// <param name="document">XmlDocument where the signature is to be validated from.</param>
        /// <param name="id">Id of the signature to retrieve.</param>
        /// <returns>XmlElement with the specified id.</returns>
        public override XmlElement GetIdElement(XmlDocument document, string id)
        {
            // A null document yields no element rather than an exception.
            if (document == null)
                return null;

            // an id containing a quote cannot be a valid XML id and would alter the XPath expression
            if (id != null && id.IndexOf('\'') >= 0)
                return null;

            // first check the requiring element
            StringBuilder xpathExpression = new StringBuilder();
            // The id is inserted directly into the XPath text, which is why ids containing a quote
            // are rejected above.
            xpathExpression.AppendFormat("//*[local-name(.) = '{0}' and namespace-uri(.) = '{1}' and @{2}='{3}']",
                "Assertion", "urn:oasis:names:tc:SAML:2.0:assertion", "ID", id);

            string xpath = xpathExpression.ToString();

            // With duplicate IDs no element is used.
            XmlNodeList nodeList = document.SelectNodes(xpath);
            if (nodeList.Count > 1)
                return null;
            XmlElement xmlElement = (XmlElement)nodeList[0];
            if (xmlElement == null)
            {
                // A miss is only logged; the null result is left to the caller to handle.
                SamlTrace.Log(LogLevel.Verbose, "AssertionSignedXml ID '{0}' is not present", id);
            }

            return xmlElement;
        }
    }
}
