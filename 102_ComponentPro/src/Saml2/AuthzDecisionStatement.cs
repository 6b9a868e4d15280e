using System;
using System.Collections.Generic;
using ComponentPro.Saml;
using System.Xml;

namespace ComponentPro.Saml2 {

	/// <summary>
	/// Represents the authorization decision statements
	/// </summary>
	public class AuthzDecisionStatement : Statement {

		/// <summary>
		/// An empty list writes no Action children, and the setter stores the caller's list as is.
		/// </summary>
		private IList<Action> actions = new List<Action>();
		private string decision;
		private Evidence evidence;
		private string resource;

		/// <summary>
		/// Constructs a new AuthzDecisionStatement instance.
		/// </summary>
		public AuthzDecisionStatement()
			: base(null) {
		}

		/// <summary>
		/// Constructs a new AuthzDecisionStatement instance by the given XML element.
		/// </summary>
        /// <param name="xmlElement">XmlElement for SAMLv2.0 AuthzDecisionStatement element</param>
		public AuthzDecisionStatement(XmlElement xmlElement)
			: base(xmlElement) {
			if (!IsValid(xmlElement)) {
				throw new SamlException(
					SamlExceptionStatus.XmlIsNotAnAuthzDecisionStatement);
			}
			this.resource = xmlElement.GetString("Resource");
			// Decision is kept as plain text and checked against no set of allowed values, either
			// when read or when written.
			this.decision = xmlElement.GetString("Decision");
			foreach (XmlNode xn in xmlElement.ChildNodes) {
				if (xn is XmlElement) {
					XmlElement child = (XmlElement)xn;
					if (Action.IsValid(child)) {
						this.actions.Add(new Action(child));
					} else if (Evidence.IsValid(child)) {
						this.evidence = new Evidence(child);
					}
				}
			}
		}

        /// <summary>
        /// Indicates whether the given XML element is valid for this statement instance.
        /// </summary>
        /// <param name="xmlElement">XML element</param>
        /// <returns>True if it is valid, false otherwise.</returns>
        public static bool IsValid(XmlElement xmlElement) {
			return xmlElement.LocalName.Equals("AuthzDecisionStatement") &&
				xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
		}

		/// <summary>
		/// Gets the XmlElement representation of this object.
		/// </summary>
		/// <param name="xmlDocument">Specifies the Xml document holding all the staff. </param>
		/// <returns>XML element representation of this object</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument) {
			XmlElement xmlElement = xmlDocument.CreateElement("saml",
				"AuthzDecisionStatement", "urn:oasis:names:tc:SAML:2.0:assertion");
			// Unlike the query, a statement has no base request fields, so only its own attributes
			// and children are written.
			if (!String.IsNullOrEmpty(this.resource)) {
				xmlElement.SetAttribute("Resource", this.resource);
			}
			if (!String.IsNullOrEmpty(this.decision)) {
				xmlElement.SetAttribute("Decision", this.decision);
			}
			// Actions come before Evidence to follow the schema sequence.
			foreach (Action action in actions) {
				xmlElement.AppendChild(action.GetXml(xmlDocument));
			}
			if (evidence != null) {
				xmlElement.AppendChild(evidence.GetXml(xmlDocument));
			}
			return xmlElement;
		}

		/// <summary>
		/// Gets or sets the list of Action elements.
		/// </summary>
		public IList<Action> Actions {
			get {
				return this.actions;
			} set {
				this.actions = value;
			}
		}

		/// <summary>
		/// Gets or sets the decision attribute.
		/// </summary>
		public string Decision {
			get {
				return this.decision;
			} set {
				this.decision = value;
			}
		}

		/// <summary>
		/// Gets or sets the Evidence element.
		/// </summary>
		public Evidence Evidence {
			get {
				return this.evidence;
			} set {
				this.evidence = value;
			}
		}

		/// <summary>
		/// Gets or sets the resource attribute.
		/// </summary>
		public string Resource {
			get {
				return this.resource;
			} set {
				this.resource = value;
			}
		}
	}
}
