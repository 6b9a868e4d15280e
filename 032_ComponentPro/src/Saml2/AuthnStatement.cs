using ComponentPro.Saml;
using System;
using System.Xml;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// <para>
    /// Asserts that the assertion subject was authenticated by a particular
    /// means at a particular time.
    /// </para>
    /// </summary>
    public class AuthnStatement : Statement
    {
        private AuthnContext authnContext;
        private DateTime authnInstant;
        private string sessionIndex;
        private DateTime sessionNotOnOrAfter;
        private SubjectLocality subjectLocality;
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthnStatement"/> class.
        /// </summary>
        public AuthnStatement() : base(null)
        {
            // This MinValue assignment is immediately replaced by the current UTC time, so new
            // statements carry a timestamp.
            this.authnInstant = DateTime.MinValue;
            // MaxValue means there is no session end, and GetXml omits the attribute in that case.
            this.sessionNotOnOrAfter = DateTime.MaxValue;
            this.authnInstant = DateTime.UtcNow;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthnStatement"/> class.
        /// </summary>
        /// <param name="xmlElement">The XML element.</param>
        public AuthnStatement(XmlElement xmlElement) : base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAuthnStatement);
            }
            this.authnInstant = XmlUtil.GetAttributeAsDateTime(xmlElement, "AuthnInstant");
            this.sessionIndex = XmlUtil.GetAttributeValue(xmlElement, "SessionIndex");
            // A missing SessionNotOnOrAfter defaults to MaxValue, so it round-trips as absent.
            this.sessionNotOnOrAfter = XmlUtil.GetAttributeAsDateTime(xmlElement, "SessionNotOnOrAfter", DateTime.MaxValue);
            foreach (XmlNode n in xmlElement.ChildNodes)
            {
                if (n is XmlElement)
                {
                    XmlElement x = (XmlElement)n;
                    // If SubjectLocality or AuthnContext repeats, the last occurrence wins; other
                    // children are ignored.
                    if (SubjectLocality.IsValid(x))
                    {
                        this.subjectLocality = new SubjectLocality(x);
                    }
                    else
                    if (AuthnContext.IsValid(x))
                    {
                        this.authnContext = new AuthnContext(x);
                    }
                }
            }
        }
        /// <summary>
        /// Checks whether the specified XmlElement is an AuthnStatement.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            return xmlElement.LocalName.Equals("AuthnStatement") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
        }
        /// <summary>
        /// <inheritdoc cref="SamlObject.GetXml(XmlDocument)"/>
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns></returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("saml", "AuthnStatement", "urn:oasis:names:tc:SAML:2.0:assertion");
            // MinValue marks AuthnInstant as unset here. The unconditional write further down
            // still emits it, so the attribute is always present.
            if (this.authnInstant != DateTime.MinValue)
            {
                xmlElement.SetAttribute("AuthnInstant", SamlUtil.ToDateTimeString(this.authnInstant));
            }
            if (!string.IsNullOrEmpty(this.sessionIndex))
            {
                xmlElement.SetAttribute("SessionIndex", this.sessionIndex);
            }
            if (this.sessionNotOnOrAfter != DateTime.MaxValue)
            {
                xmlElement.SetAttribute("SessionNotOnOrAfter", SamlUtil.ToDateTimeString(this.sessionNotOnOrAfter));
            }
            xmlElement.SetAttribute("AuthnInstant", SamlUtil.ToDateTimeString(this.authnInstant));
            // SubjectLocality is written before AuthnContext, whatever order the children were
            // read in.
            if (this.subjectLocality != null)
            {
                xmlElement.AppendChild(this.subjectLocality.GetXml(xmlDocument));
            }
            if (this.authnContext != null)
            {
                xmlElement.AppendChild(this.authnContext.GetXml(xmlDocument));
            }
            return xmlElement;
        }
        /// <summary>
        /// Gets or sets the authn context.
        /// </summary>
        /// <value>
        /// The authn context.
        /// </value>
        public AuthnContext AuthnContext
        {
            get { return this.authnContext; }
            set { this.authnContext = value; }
        }
        /// <summary>
        /// This element specifies the time at which the authentication took place.
        /// </summary>
        /// <value>
        /// The authn instant.
        /// </value>
        public DateTime AuthnInstant
        {
            get { return this.authnInstant; }
            set { this.authnInstant = value; }
        }
        /// <summary>
        /// Gets or sets the session index.
        /// </summary>
        /// <value>
        /// The session index.
        /// </value>
        public string SessionIndex
        {
            get { return this.sessionIndex; }
            set { this.sessionIndex = value; }
        }
        /// <summary>
        /// Specifies the time instant at which the session between the principal 
        /// and the identity provider must be considered ended by the service provider.
        /// </summary>
        /// <value>
        /// The session not on or after.
        /// </value>
        public DateTime SessionNotOnOrAfter
        {
            get { return this.sessionNotOnOrAfter; }
            set { this.sessionNotOnOrAfter = value; }
        }
        /// <summary>
        /// This element MAY be used to specify the DNS domain name and IP address for the system from which the assertion subject was
        /// authenticated.
        /// </summary>
        /// <value>
        /// The subject locality.
        /// </value>
        public SubjectLocality SubjectLocality
        {
            get { return this.subjectLocality; }
            set { this.subjectLocality = value; }
        }
    }
}
