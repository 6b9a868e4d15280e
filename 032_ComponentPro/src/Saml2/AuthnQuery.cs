using ComponentPro.Saml;
using System.Xml;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// <para>
    /// When issuing an <see cref="AuthnQuery"/> request, the set of authentication statements in the
    /// response SHOULD be restricted according to the elements below; the requester
    /// MAY also specify and ID for the response to follow, just as for the SAML
    /// assertion request protocol.
    /// </para>
    /// <para>
    /// Given that a principal may have different <see cref="NameID"/> values for different relying
    /// parties, the Subject element in the query MAY also specify the specific <see cref="NameID"/>
    /// for the request. This element MUST NOT concur with a SubjectConfirmation element.
    /// </para>
    /// <para>
    /// The RequestedAuthnContext element, if used, specifies restrictions on
    /// the authentication methods used and asserted for the principal. It also
    /// includes an optional Comparison attribute here that can be set to "exact" to
    /// require an exact match of the authentication context declaration, "minimum"
    /// to require that the conditions seen in an assertion are at least as strong as
    /// those requested, "maximum" to require that they are no more than those
    /// requested, or "better" to require that they are stronger than those
    /// requested but there's no definition of stronger.
    /// </para>
    /// <para>
    /// The choice of preferred matching outcome from this element is only a hint to the
    /// asserting party. The resulting assertions and/or errors are the sole determinant of
    /// what rules are truly observed, and a responder MAY refuse to answer any
    /// request based on the information in the request.
    /// </para>
    /// <para>
    /// The optional SessionIndex attribute indicates the session
    /// for which an authentication context is desired.
    /// </para>   
    /// </summary>
    public class AuthnQuery : SubjectQuery
    {
        private RequestedAuthnContext requestedAuthnContext;
        private string sessionIndex;
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthnQuery"/> class.
        /// </summary>
        public AuthnQuery() : base()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthnQuery"/> class.
        /// </summary>
        /// <param name="xmlElement">The XML element.</param>
        public AuthnQuery(XmlElement xmlElement) : base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAuthenticationQuery);
            }
            // SessionIndex is read as an attribute, not as a child element. The base constructor
            // has already read the common query fields.
            this.sessionIndex = XmlUtil.GetAttributeValue(xmlElement, "SessionIndex");
            foreach (XmlNode n in xmlElement.ChildNodes)
            {
                if (n is XmlElement)
                {
                    XmlElement x = (XmlElement)n;
                    // Only RequestedAuthnContext is taken from the children here; Subject and the
                    // other children are left to the base class. If the element repeats, the last
                    // one wins.
                    if (RequestedAuthnContext.IsValid(x))
                    {
                        this.requestedAuthnContext = new RequestedAuthnContext(x);
                    }
                }
            }
        }
        /// <summary>
        /// <inheritdoc cref="SamlObject.CreateSignedXml()"/>
        /// </summary>
        /// <returns></returns>
        protected override PrefixSignedXml CreateSignedXml()
        {
            // The document is built once and cached in OwnerDocument, so later signing and checking work
            // on the same DOM. Changes made after the first call are not reflected in that cached
            // document.
            if(OwnerDocument == null)
            {
                XmlElement xmlElement = this.GetXml();
                OwnerDocument = xmlElement.OwnerDocument;
            }
            return new AuthnQuerySignedXml(OwnerDocument);
        }

        /// <summary>
        /// Checks whether the specified XmlElement is an AuthnQuery.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            return xmlElement.LocalName.Equals("AuthnQuery") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
        }
        /// <summary>
        /// <inheritdoc cref="SamlObject.GetXml(XmlDocument)"/>
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns></returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xe = xmlDocument.CreateElement("samlp", "AuthnQuery", "urn:oasis:names:tc:SAML:2.0:protocol");
            // Base attributes and children, such as the subject, are written before SessionIndex
            // and RequestedAuthnContext, so the child order follows the base content.
            base.UpdateXml(xe);
            // Null or empty omits the attribute.
            if (!string.IsNullOrEmpty(this.sessionIndex))
            {
                xe.SetAttribute("SessionIndex", this.sessionIndex);
            }
            if (this.requestedAuthnContext != null)
            {
                xe.AppendChild(this.requestedAuthnContext.GetXml(xmlDocument));
            }
            return xe;
        }
        /// <summary>
        /// Gets or sets the optional <see cref="RequestedAuthnContext"/> element specifies
        /// restrictions on the authentication methods used and asserted for the principal.
        /// </summary>
        /// <value>
        /// The requested authn context.
        /// </value>
        public RequestedAuthnContext RequestedAuthnContext
        {
            get { return this.requestedAuthnContext; }
            set { this.requestedAuthnContext = value; }
        }
        /// <summary>
        /// Gets or sets the optional SessionIndex attribute indicates the session
        /// for which an authentication context is desired.
        /// </summary>
        /// <value>
        /// The session index.
        /// </value>
        public string SessionIndex
        {
            get { return this.sessionIndex; }
            set { this.sessionIndex = value; }
        }
    }
}
