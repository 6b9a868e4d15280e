using ComponentPro.Saml;
using System;
using System.Web;
using System.Xml;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// <para>
    /// Specifies an authentication context declaration. The declaration MUST be
    /// in the form of an XML schema instance by including the following
    /// schema fragment.
    /// </para>
    /// <para>
    /// The AuthnContextDecl element also MAY contain an ID attribute as defined by XML Signature [XMLSig].
    /// <code>
    /// &lt;xs:element name="AuthnContextDecl" type="AuthnContextDeclType"/>
    /// 
    /// &lt;xs:complexType name="AuthnContextDeclType">
    /// &lt;xs:anyAttribute namespace="##other" processContents="lax"/>
    /// &lt;/xs:complexType>
    /// </code>
    /// </para>
    /// </summary>
    public class AuthnContextDecl : SamlObject
    {
        private string declaration;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthnContextDecl"/> class.
        /// </summary>
        public AuthnContextDecl() : base(null)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthnContextDecl"/> class.
        /// </summary>
        /// <param name="declaration">The declaration string.</param>
        public AuthnContextDecl(string declaration) : base(null)
        {
            this.declaration = declaration;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthnContextDecl"/> class.
        /// </summary>
        /// <param name="xmlElement">The XML element.</param>
        public AuthnContextDecl(XmlElement xmlElement) : base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAuthnContextDecl);
            }
            // InnerXml keeps child markup, and InnerText turns escaped text, for example
            // "&lt;x/&gt;", back into markup, so both embedded XML and escaped XML load into the
            // same string.
            this.declaration = xmlElement.SelectSingleNode("*") != null ? xmlElement.InnerXml : xmlElement.InnerText;
        }
        /// <summary>
        /// Checks whether the specified XmlElement is an AuthnContextDecl.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            return xmlElement.LocalName.Equals("AuthnContextDecl") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
        }
        /// <summary>
        /// <inheritdoc cref="SamlObject.GetXml(XmlDocument)"/>
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns></returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xe = xmlDocument.CreateElement("saml", "AuthnContextDecl", "urn:oasis:names:tc:SAML:2.0:assertion");

            // Null or empty produces an empty AuthnContextDecl element.
            if (!string.IsNullOrEmpty(this.declaration))
            {
                try
                {
                    // The declaration is first parsed as XML so it can be embedded as real
                    // elements.
                    XmlDocument inner = XmlUtil.XmlDocumentFromString(this.declaration);
                    xe.AppendChild(xmlDocument.ImportNode(inner.DocumentElement, true));
                }
                catch (SamlException)
                {
                    // A SamlException from parsing is not swallowed.
                    throw;
                }
                catch (Exception)
                {
                    // Any other parse failure falls back to plain text, which is escaped on
                    // output; a string that is not XML therefore still round-trips as text.
                    xe.AppendChild(xmlDocument.CreateTextNode(this.declaration));
                }
            }

            return xe;
        }
        /// <summary>
        /// Gets or sets the declaration.
        /// </summary>
        /// <value>
        /// The declaration.
        /// </value>
        public string Declaration
        {
            get { return this.declaration; }
            set { this.declaration = value; }
        }
    }
}
