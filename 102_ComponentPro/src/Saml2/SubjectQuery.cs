using System;
using ComponentPro.Saml;
using System.Xml;

namespace ComponentPro.Saml2 {

	/// <summary>
	/// Represents the SAMLv2.0 subject query type.
	/// </summary>
	public abstract class SubjectQuery : RequestAbstractType {

		/// <summary>
		/// Neither constructor reads this field from XML here, and no GetXml is shown here that
		/// would write it; derived or base types must handle it.
		/// </summary>
		private Subject subject;

		/// <summary>
		/// Constructs a new SubjectQuery instance.
		/// </summary>
		protected SubjectQuery()
			: base() {
		}

		/// <summary>
		/// Constructs a new SubjectQuery instance with the given XML element.
		/// </summary>
        /// <param name="xmlElement">XmlElement for SAMLv2.0 SubjectQuery element</param>
		protected SubjectQuery(XmlElement xmlElement)
			: base(xmlElement) {
		}

		/// <summary>
		/// Indicates whether the given XML element is valid for this query instance.
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <returns>True if it is valid, false otherwise.</returns>
		public static bool IsValid(XmlElement xmlElement) {
			// This matches only an element named SubjectQuery itself, not concrete queries such as
			// AuthzDecisionQuery, which check with their own IsValid.
			return xmlElement.LocalName.Equals("SubjectQuery") &&
				xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
		}

		/// <summary>
		/// Gets or sets the Subject element.
		/// </summary>
		public Subject Subject {
			get {
				return this.subject;
			} set {
				this.subject = value;
			}
		}
	}
}
