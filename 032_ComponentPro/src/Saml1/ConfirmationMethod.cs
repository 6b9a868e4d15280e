using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
	/// <summary>
	/// Represents a SAML ConfirmationMethod element.
	/// </summary>
	public class ConfirmationMethod : SamlObject
	{
		private string method;

        /// <summary>
        /// Creates an empty ConfirmationMethod object.
        /// </summary>
        public ConfirmationMethod() : base(null)
		{
		}

		/// <summary>
		/// Creates a ConfirmationMethod object from the given string.
		/// </summary>
		/// <param name="method"></param>
		public ConfirmationMethod(string method) : base(null)
		{
			this.method = method;
		}
		
        /// <summary>
        /// Creates a ConfirmationMethod object from the given XML element.
        /// </summary>
        /// <param name="xmlElement"></param>
		public ConfirmationMethod(XmlElement xmlElement) : base(xmlElement)
		{
			if(!ConfirmationMethod.IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAConfirmationMethod);
			}
			// Trimmed on read like Audience. The value is written back untrimmed.
			this.method = xmlElement.InnerText.Trim();
		}

		 /// <summary>
        /// Finds out whether the given XML element is a valid ConfirmationMethod element.
		/// </summary>
		/// <param name="xmlElement"></param>
		/// <returns></returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			if(xmlElement == null) throw new ArgumentNullException("xmlElement");
			return xmlElement.LocalName.Equals("ConfirmationMethod") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
		}

        /// <summary>
        /// Returns Xml representation of this object.
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns>Returns Xml representation of this object.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			if(xmlDocument == null) throw new ArgumentNullException("xmlDocument");
			XmlElement xmlElement = xmlDocument.CreateElement("saml", "ConfirmationMethod", "urn:oasis:names:tc:SAML:1.0:assertion");
			xmlElement.AppendChild(xmlDocument.CreateTextNode(this.method));
			return xmlElement;
		}

		/// <summary>
		/// Gets or sets the Method of this object.
		/// </summary>
		public string Method
		{ 
			get{return this.method;} 
			set{this.method = value;}
		}
	}
}
