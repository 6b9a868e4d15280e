using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
	/// <summary>
	/// Represents a SAML Audience element.
	/// </summary>
	public class Audience : SamlObject
	{
		private string audience;

        /// <summary>
        /// Creates an empty Audience object.
        /// </summary>
		public Audience() : base(null)
		{
		}

		/// <summary>
		/// Creates an Audience object with the given string.
		/// </summary>
		/// <param name="audienceValue"></param>
		public Audience(string audienceValue) : base(null)
		{
			this.audience = audienceValue;
		}
        
        /// <summary>
        /// Creates an Audience object from the xmlElement.
        /// </summary>
        /// <param name="xmlElement"></param>
		public Audience(XmlElement xmlElement) : base(xmlElement)
		{
			// Element name and SAML 1.0 assertion namespace must both match exactly, or
			// construction fails.
			if(!Audience.IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnAudience);
			}

			// Surrounding whitespace is trimmed, so an indented value in the XML reads back as the
			// bare audience string.
			this.audience = xmlElement.InnerText.Trim();
		}
        
        /// <summary>
        /// Finds out whether the given XMl element is a valid Audience element.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			if(xmlElement == null) throw new ArgumentNullException("xmlElement");
			return xmlElement.LocalName.Equals("Audience") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
		}

        /// <summary>
        /// Returns Xml representation of this object.
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns>Returns Xml representation of this object.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			if(xmlDocument == null) throw new ArgumentNullException("xmlDocument");

			XmlElement xmlElement = xmlDocument.CreateElement("saml", "Audience", "urn:oasis:names:tc:SAML:1.0:assertion");
			// The text is written untrimmed, so a value set with spaces keeps them in the output.
			xmlElement.AppendChild(xmlDocument.CreateTextNode(this.audience));
			return xmlElement;
		}

		///<summary>
        /// Gets or sets the Value of this Audience object.
        /// </summary>
        public string Value
        {
            get { return this.audience; } 
            set { this.audience = value; }
        }
    }
}
