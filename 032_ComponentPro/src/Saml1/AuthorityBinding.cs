using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
	/// <summary>
	/// Represents a SAML AuthorityBinding element.
	/// </summary>
	public class AuthorityBinding : SamlObject
	{
		private string binding;
		private string kind;
		private string location;

        /// <summary>
        /// Creates an empty AuthorityBinding object.
        /// </summary>
		public AuthorityBinding() : base(null)
		{
		}

		/// <summary>
		/// Creates an AuthorityBinding object from the given XML element.
		/// </summary>
		/// <param name="xmlElement"></param>
		public AuthorityBinding(XmlElement xmlElement) : base(xmlElement)
		{
			if(!AuthorityBinding.IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnAuthorityBinding);
			}
			// Each attribute is read by name through XmlUtil. The XML attribute is AuthorityKind,
			// while the property is Kind.
			this.kind = XmlUtil.GetAttribute(xmlElement, "AuthorityKind");
			this.location = XmlUtil.GetAttribute(xmlElement, "Location");
			this.binding = XmlUtil.GetAttribute(xmlElement, "Binding");
		}

		/// <summary>
		/// Creates an AuthorityBinding object with the given kind, location, and binding.
		/// </summary>
		/// <param name="kind"></param>
		/// <param name="location"></param>
		/// <param name="binding"></param>
		public AuthorityBinding(string kind, string location, string binding) : base(null)
		{
			this.kind = kind;
			this.location = location;
			this.binding = binding;
		}

		/// <summary>
        /// Finds out whether the given XMl element is a valid AuthorityBinding element.
		/// </summary>
		/// <param name="xmlElement"></param>
		/// <returns></returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			if(xmlElement == null) throw new ArgumentNullException("xmlElement");
			return xmlElement.LocalName.Equals("AuthorityBinding") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
		}

        /// <summary>
        /// Returns Xml representation of this object.
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns>Returns Xml representation of this object.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			if(xmlDocument == null) throw new ArgumentNullException("xmlDocument");
			XmlElement xmlElement = xmlDocument.CreateElement("saml", "AuthorityBinding", "urn:oasis:names:tc:SAML:1.0:assertion");
			// All three attributes are set even when null; what SetAttribute writes for a null
			// value is left to System.Xml.
			xmlElement.SetAttribute("AuthorityKind", this.kind);
			xmlElement.SetAttribute("Location", this.location);
			xmlElement.SetAttribute("Binding", this.binding);
			return xmlElement;
		}

		/// <summary>
		/// Gets or sets the Binding of this object.
		/// </summary>
		public string Binding
		{ 
			get{return this.binding;} 
			set{this.binding = value;}
		}

		/// <summary>
		/// Gets or sets the Kind of this object.
		/// </summary>
		public string Kind
		{ 
			get{return this.kind;} 
			set{this.kind = value;}
		}

		/// <summary>
		/// Gets or sets the Location of this object.
		/// </summary>
		public string Location
		{ 
			get{return this.location;} 
			set{this.location = value;}
		}
	}
}
