using System;
using ComponentPro.Saml;
using System.Xml;

namespace ComponentPro.Saml2 {

	/// <summary>
	/// Represents the base ID type.
	/// </summary>
	public class BaseId : SamlObject {

		/// <summary>
		/// Both qualifiers are optional; null or empty values are left out of the XML.
		/// </summary>
		private string nameQualifier;
		private string spNameQualifier;

		/// <summary>
		/// Constructs a new BaseId instance.
		/// </summary>
		public BaseId()
			: base(null) {
		}

		/// <summary>
		/// Constructs a new BaseId instance.
		/// </summary>
		/// <param name="xmlElement">XML element for SAMLv2.0 BaseID element</param>
		public BaseId(XmlElement xmlElement)
			: base(xmlElement) {
			if (!IsValid(xmlElement)) {
				throw new SamlException(
					SamlExceptionStatus.XmlIsNotABaseId);
			}
			this.nameQualifier = xmlElement.GetString("NameQualifier");
			this.spNameQualifier = xmlElement.GetString("SPNameQualifier");
		}

		/// <summary>
		/// Constructs a new BaseId instance.
		/// </summary>
		/// <param name="nameQualifier">Name qualifier</param>
		/// <param name="spNameQualifier">Service provider name qualifier</param>
		public BaseId(string nameQualifier, string spNameQualifier)
			: base(null) {
			this.nameQualifier = nameQualifier;
			this.spNameQualifier = spNameQualifier;
		}

        /// <summary>
        /// Indicates whether the given element is valid for this id type.
        /// </summary>
        /// <param name="xmlElement">XML element</param>
        /// <returns>True if the element is valid, false otherwise.</returns> 
        public static bool IsValid(XmlElement xmlElement) 
        {
			// A match needs the exact local name BaseID in the assertion namespace; derived ID
			// elements with other names fail this check.
			return xmlElement.LocalName.Equals("BaseID") &&
				xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
		}

		/// <summary>
		/// Returns the XmlElement representation of this id.
		/// </summary>
		/// <param name="xmlDocument">Specifies the Xml document holding all the staff. </param>
		/// <returns>XML element representation of this object</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument) {
			XmlElement xmlElement = xmlDocument.CreateElement("saml",
				"BaseID", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (!String.IsNullOrEmpty(this.nameQualifier)) {
				xmlElement.SetAttribute("NameQualifier", this.nameQualifier);
			}
			if (!String.IsNullOrEmpty(this.spNameQualifier)) {
				xmlElement.SetAttribute("SPNameQualifier", this.spNameQualifier);
			}
			return xmlElement;
		}

		/// <summary>
		/// Gets or sets the name qualifier.
		/// </summary>
		public string NameQualifier {
			get {
				return this.nameQualifier;
			} set {
				this.nameQualifier = value;
			}
		}

		/// <summary>
		/// Gets or sets the service provider name qualifier.
		/// </summary>
		public string SpNameQualifier {
			get {
				return this.spNameQualifier;
			} set {
				this.spNameQualifier = value;
			}
		}
	}
}
