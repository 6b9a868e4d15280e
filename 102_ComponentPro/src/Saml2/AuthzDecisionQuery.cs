using System;
using System.Collections.Generic;
using ComponentPro.Saml;
using System.Xml;

namespace ComponentPro.Saml2 {

	/// <summary>
	/// Represents an authorization decision query.
	/// </summary>
	public class AuthzDecisionQuery : SubjectQuery {

		/// <summary>
		/// The list starts empty, so a query with no Action children writes none; the setter
		/// replaces the list without copying it.
		/// </summary>
		private IList<Action> actions = new List<Action>();
		private Evidence evidence;
		private string resource;

		/// <summary>
		/// Constructs a new AuthzDecisionQuery instance.
		/// </summary>
		public AuthzDecisionQuery()
			: base() {
		}

        /// <summary>
        /// Constructs a new AuthzDecisionQuery instance by the given XML element.
        /// </summary>
        /// <param name="xmlElement">XmlElement for SAMLv2.0 AuthzDecisionQuery element</param>
		public AuthzDecisionQuery(XmlElement xmlElement)
			: base(xmlElement) {
			if (!IsValid(xmlElement)) {
				throw new SamlException(
					SamlExceptionStatus.XmlIsNotAnAuthenticationDecisionQuery);
			}
			this.resource = xmlElement.GetString("Resource");
			// Every Action child is kept in document order, while for repeated Evidence elements
			// only the last one is kept.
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
        /// This caches the built document in x the same way AuthnRequest does, so a signature is
        /// computed over one stable document.
        /// </summary>
        protected override PrefixSignedXml CreateSignedXml()
        {
            if (OwnerDocument == null)
            {
                XmlElement xmlElement = this.GetXml();
                OwnerDocument = xmlElement.OwnerDocument;
            }
            return new Saml2SignedXml(OwnerDocument);
        }

		/// <summary>
		/// Indicates whether the given XmlElement instance is a valid element for this query instance.
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <returns>True if it is valid, false otherwise.</returns>
		public static bool IsValid(XmlElement xmlElement) {
			return xmlElement.LocalName.Equals("AuthzDecisionQuery") &&
				xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
		}

		/// <summary>
		/// Gets the XmlElement representation of the AuthzDecisionQuery object.
		/// </summary>
		/// <param name="xmlDocument">The XML document used to create the XmlElement.</param>
		/// <returns>An XmlElement representation of the AuthzDecisionQuery object.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument) {
			XmlElement xmlElement = xmlDocument.CreateElement("samlp",
				"AuthzDecisionQuery", "urn:oasis:names:tc:SAML:2.0:protocol");
			// Base request fields, including the subject handled by the base class, are written
			// before Resource, Actions and Evidence.
			base.UpdateXml(xmlElement);
			if (!String.IsNullOrEmpty(this.resource)) {
				xmlElement.SetAttribute("Resource", this.resource);
			}
			// Actions are written before Evidence in list order; an item set to null in the list
			// throws here.
			foreach (Action action in actions) {
				xmlElement.AppendChild(action.GetXml(xmlDocument));
			}
			if (evidence != null) {
				xmlElement.AppendChild(evidence.GetXml(xmlDocument));
			}
			return xmlElement;
		}

		/// <summary>
		/// Gets or sets the Action elements.
		/// </summary>
		public IList<Action> Actions {
			get {
				return this.actions;
			} set {
				this.actions = value;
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
