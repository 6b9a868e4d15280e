using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
	/// <summary>
	/// Represents a SAML NameIdentifier element.
	/// </summary>
	public class NameIdentifier : SamlObject
	{
		private string format;
		private string name;
		private string nameQualifier;

        /// <summary>
        /// Creates an empty NameIdentifier object.
        /// </summary>
		public NameIdentifier() : base(null)
		{
		}

		/// <summary>
		/// Creates a NameIdentifier object from the given XmlElement.
		/// </summary>
		/// <param name="xmlElement"></param>
		public NameIdentifier(XmlElement xmlElement) : base(xmlElement)
		{
			if(!NameIdentifier.IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotANameIdentifier);
			}
			// A missing attribute comes back from XmlUtil as whatever it returns for an absent
			// attribute. GetXml writes NameQualifier and Format only when they are non-null.
			this.nameQualifier = XmlUtil.GetAttribute(xmlElement, "NameQualifier");
			this.format = XmlUtil.GetAttribute(xmlElement, "Format");
			// The name text is trimmed on read. The value is written back untrimmed.
			this.name = xmlElement.InnerText.Trim();
		}

		/// <summary>
		/// Creates a NameIdentifier object with the given values.
		/// </summary>
		/// <param name="nameQualifier"></param>
		/// <param name="format"></param>
		/// <param name="identifierValue"></param>
		public NameIdentifier(string nameQualifier, string format, string identifierValue) : base(null)
		{
			this.nameQualifier = nameQualifier;
			this.format = format;
			this.name = identifierValue;
		}

	   /// <summary>
		/// Determines whether the given XML element is a valid SAML NameIdentifier element.
	   /// </summary>
	   /// <param name="xmlElement"></param>
	   /// <returns></returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			if(xmlElement == null) throw new ArgumentNullException("xmlElement");
			return xmlElement.LocalName.Equals("NameIdentifier") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
		}

        /// <summary>
		/// Returns Xml representation of this object.
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns>Returns Xml representation of this object.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			if(xmlDocument == null) throw new ArgumentNullException("xmlDocument");
			XmlElement xmlElement = xmlDocument.CreateElement("saml", "NameIdentifier", "urn:oasis:names:tc:SAML:1.0:assertion");
			// Unlike AuthorityBinding, null attributes here are omitted rather than written.
			if(this.nameQualifier != null)
			{
				xmlElement.SetAttribute("NameQualifier", this.nameQualifier);
			}
			if(this.format != null)
			{
				xmlElement.SetAttribute("Format", this.format);
			}
			xmlElement.AppendChild(xmlDocument.CreateTextNode(this.name));
			return xmlElement;
		}

		/// <summary>
		/// Gets or sets the format of this object.
		/// </summary>
		public string Format
		{ 
			get{return this.format;} 
			set{this.format = value;}
		}

		/// <summary>
		/// Gets or sets the name qualifier of this object.
		/// </summary>
		public string Qualifier
		{ 
			get{return this.nameQualifier;} 
			set{this.nameQualifier = value;}
		}

		/// <summary>
		/// Gets or sets the value of this object.
		/// </summary>
		public string Value
		{ 
			get{return this.name;} 
			set{this.name = value;}
		}

        /// <summary>
        /// Returns string representation of the object.
        /// </summary>
        /// <returns>The string representation of the object.</returns>
        public override string ToString()
        {
            // Null fields are formatted as empty text by string.Format.
            return string.Format("NameId, Format: {0}, Qualifier: {1}, Value: {2}", this.format, this.nameQualifier, this.name);
        }
    }
}
