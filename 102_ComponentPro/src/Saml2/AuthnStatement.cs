using System;
using ComponentPro.Saml;
using System.Xml;

namespace ComponentPro.Saml2 {

	/// <summary>
	/// This element represents authentication statements.
	/// </summary>
	public class AuthnStatement : Statement {

		/// <summary>
		/// MaxValue means no session end was set and MinValue means no instant was set; GetXml
		/// leaves out attributes that still hold these values.
		/// </summary>
		private System.DateTime sessionNotOnOrAfter = System.DateTime.MaxValue;
		private System.DateTime authnInstant = System.DateTime.MinValue;
		private AuthnContext authnContext;
		private string sessionIndex;
		private SubjectLocality subjectLocality;

		/// <summary>
		/// Constructs a new AuthnStatement instance.
		/// </summary>
		public AuthnStatement()
			: base(null) {
			this.authnInstant = System.DateTime.MinValue;
			this.sessionNotOnOrAfter = System.DateTime.MaxValue;
			// The new-statement constructor overwrites the MinValue default with the current UTC
			// time, so new statements carry an AuthnInstant.
			this.authnInstant = System.DateTime.UtcNow;
		}

		/// <summary>
		/// Creates an AuthnStatement instance with the given XmlElement.
		/// </summary>
		/// <param name="xmlElement">XML representation of the AuthnStatement object</param>
		public AuthnStatement(XmlElement xmlElement)
			: base(xmlElement) {
			if (!IsValid(xmlElement)) {
				throw new SamlException(
					SamlExceptionStatus.XmlIsNotAnAuthnStatement);
			}
			authnInstant = xmlElement.GetDateTime("AuthnInstant");
			sessionIndex = xmlElement.GetString("SessionIndex");
			// When SessionNotOnOrAfter is missing, parsing falls back to MaxValue, so the
			// attribute stays absent when written back.
			sessionNotOnOrAfter = xmlElement.GetDateTime("SessionNotOnOrAfter",
				System.DateTime.MaxValue);
			foreach (XmlNode xn in xmlElement.ChildNodes) {
				if (xn is XmlElement) {
					XmlElement child = (XmlElement)xn;
					if (SubjectLocality.IsValid(child)) {
						subjectLocality = new SubjectLocality(child);
					} else if (AuthnContext.IsValid(child)) {
						authnContext = new AuthnContext(child);
					}
				}
			}
		}

		/// <summary>
		/// Indicates whether the given XmlElement is a valid XmlElement for this statement.
		/// </summary>
		/// <param name="xmlElement">The XmlElement to be check.</param>
		/// <returns>True if it is valid, false otherwise.</returns>
		public static bool IsValid(XmlElement xmlElement) {
			return xmlElement.LocalName.Equals("AuthnStatement") &&
				xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
		}

		/// <summary>
		/// Gets an XML element representation of this SAML object.
		/// </summary>
		/// <param name="xmlDocument">The XML document used to create the XmlElement.</param>
		/// <returns>An XmlElement representation of this object.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument) {
			XmlElement xmlElement = xmlDocument.CreateElement("saml", "AuthnStatement",
				"urn:oasis:names:tc:SAML:2.0:assertion");
			// AuthnInstant is written only when set here, but it is written again unconditionally
			// further down.
			if (this.authnInstant != System.DateTime.MinValue) {
				xmlElement.SetAttribute("AuthnInstant", SamlUtil.ToDateTimeString(
					this.authnInstant));
			}
			if (!String.IsNullOrEmpty(this.sessionIndex)) {
				xmlElement.SetAttribute("SessionIndex", this.sessionIndex);
			}
			if (sessionNotOnOrAfter != System.DateTime.MaxValue) {
				xmlElement.SetAttribute("SessionNotOnOrAfter", SamlUtil.ToDateTimeString(
					this.sessionNotOnOrAfter));
			}
			// SetAttribute replaces the value from above, so AuthnInstant always appears, even
			// when it holds MinValue.
			xmlElement.SetAttribute("AuthnInstant", SamlUtil.ToDateTimeString(
				this.authnInstant));
			// SubjectLocality is appended before AuthnContext to follow the schema sequence.
			if (subjectLocality != null) {
				xmlElement.AppendChild(
					this.subjectLocality.GetXml(xmlDocument));
			}
			if (authnContext != null) {
				xmlElement.AppendChild(
					this.authnContext.GetXml(xmlDocument));
			}
			return xmlElement;
		}

		/// <summary>
		/// Gets or sets the AuthnContext element.
		/// </summary>
		public AuthnContext AuthnContext {
			get {
				return this.authnContext;
			} set {
				this.authnContext = value;
			}
		}

		/// <summary>
		/// Gets or sets the AuthnInstant attribute.
		/// </summary>
		public System.DateTime AuthnInstant {
			get {
				return this.authnInstant;
			} set {
				this.authnInstant = value;
			}
		}

		/// <summary>
		/// Gets or sets the SessionIndex attribute.
		/// </summary>
		public string SessionIndex {
			get {
				return this.sessionIndex;
			} set {
				this.sessionIndex = value;
			}
		}

		/// <summary>
		/// Gets or sets the SessionNotOnOrAfter attribute.
		/// </summary>
		public System.DateTime SessionNotOnOrAfter {
			get {
				return this.sessionNotOnOrAfter;
			} set {
				this.sessionNotOnOrAfter = value;
			}
		}

		/// <summary>
		/// Gets or sets the SubjectLocality element.
		/// </summary>
		public SubjectLocality SubjectLocality {
			get {
				return this.subjectLocality;
			} set {
				this.subjectLocality = value;
			}
		}
	}
}
