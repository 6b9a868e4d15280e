using ComponentPro.Saml;
using System.Collections.Generic;
using System.Xml;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// <para>
    /// Specifies the context of an authentication assertion. This abstractions chapter defines two types of authentication context declarations:
    /// </para>
    /// <para>
    /// - An authentication context class, which is a named category of related AuthnContext declarations
    /// identified by a URI reference. They are specified in [SAMLAuthnCxt]. It is anticipated that
    /// deployments will frequently classify AuthnContext declarations.
    /// </para>
    /// <para>
    /// - An authentication context declaration, which is an XML document that specifies the information outlined above.
    /// Generally this declaration may be a pre-defined document identified by a URI reference or may be created by the authenticating authority.
    /// The syntax of these declarations is specified in [SAMLAuthnCxt].
    /// </para>
    /// </summary>
    public class AuthnContext : SamlObject
    {
        private IList<AuthenticatingAuthority> authenticatingAuthorities = new List<AuthenticatingAuthority>();
        private AuthnContextClassRef classRef;
        private AuthnContextDecl decl;
        private AuthnContextDeclRef declRef;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthnContext"/> class.
        /// </summary>
        public AuthnContext() : base(null)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthnContext"/> class.
        /// </summary>
        /// <param name="xmlElement">The XML element.</param>
        public AuthnContext(XmlElement xmlElement) : base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAuthenticationContext);
            }
            // Each child is tested against the known element types in turn; unknown children are
            // ignored.
            foreach (XmlNode n in xmlElement.ChildNodes)
            {
                if (n is XmlElement)
                {
                    XmlElement x = (XmlElement)n;
                    if (AuthnContextClassRef.IsValid(x))
                    {
                        // If a ClassRef, Decl or DeclRef appears more than once, the last
                        // occurrence wins. Authorities accumulate in document order.
                        this.classRef = new AuthnContextClassRef(x);
                    }
                    else
                    if (AuthnContextDecl.IsValid(x))
                    {
                        this.decl = new AuthnContextDecl(x);
                    }
                    else
                    if (AuthnContextDeclRef.IsValid(x))
                    {
                        this.declRef = new AuthnContextDeclRef(x);
                    }
                    else
                    if (AuthenticatingAuthority.IsValid(x))
                    {
                        this.authenticatingAuthorities.Add(new AuthenticatingAuthority(x));
                    }
                }
            }
        }
        /// <summary>
        /// Checks whether the specified XmlElement is an AuthnContext.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            return xmlElement.LocalName.Equals("AuthnContext") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
        }
        /// <summary>
        /// <inheritdoc cref="SamlObject.GetXml(XmlDocument)"/>
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns></returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xe = xmlDocument.CreateElement("saml", "AuthnContext", "urn:oasis:names:tc:SAML:2.0:assertion");
            // Writes ClassRef, Decl, DeclRef and then authorities, in that fixed order whatever
            // order they were read in. Any combination of the three single elements that are set
            // is emitted, without checking that only one is present.
            if (classRef != null)
            {
                xe.AppendChild(classRef.GetXml(xmlDocument));
            }
            if (decl != null)
            {
                xe.AppendChild(decl.GetXml(xmlDocument));
            }
            if (declRef != null)
            {
                xe.AppendChild(declRef.GetXml(xmlDocument));
            }
            // A null list assigned through the property throws here.
            foreach (AuthenticatingAuthority n in authenticatingAuthorities)
            {
                xe.AppendChild(n.GetXml(xmlDocument));
            }
            return xe;
        }
        /// <summary>
        /// Gets or sets the authenticating authorities.
        /// </summary>
        public IList<AuthenticatingAuthority> AuthenticatingAuthorities
        {
            get { return this.authenticatingAuthorities; }
            set { this.authenticatingAuthorities = value; }
        }
        /// <summary>
        /// Gets or sets the authn context class reference.
        /// </summary>
        public AuthnContextClassRef AuthnContextClassRef
        {
            get { return this.classRef; }
            set { this.classRef = value; }
        }
        /// <summary>
        /// Gets or sets the authn context declaration.
        /// </summary>
        /// <value>
        /// The authn context declaration.
        /// </value>
        public AuthnContextDecl AuthnContextDecl
        {
            get { return this.decl; }
            set { this.decl = value; }
        }
        /// <summary>
        /// Gets or sets the authn context declaration ref.
        /// </summary>
        /// <value>
        /// The authn context declaration ref.
        /// </value>
        public AuthnContextDeclRef AuthnContextDeclRef
        {
            get { return this.declRef; }
            set { this.declRef = value; }
        }
    }
}
