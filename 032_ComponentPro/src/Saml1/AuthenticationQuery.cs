using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
	/// <summary>
	/// Represents the SAML AuthenticationQuery element.
	/// </summary>
	public class AuthenticationQuery: SubjectQuery
	{
		private string authenticationMethod;

        /// <summary>
        /// Creates an empty AuthenticationQuery object.
        /// </summary>
		public AuthenticationQuery()
		{
		}

		/// <summary>
		/// Creates an AuthenticationQuery object with the given authentication method.
		/// </summary>
		/// <param name="authenticationMethod"></param>
		public AuthenticationQuery(string authenticationMethod)
		{
			this.authenticationMethod = authenticationMethod;
		}

        /// <summary>
        /// Creates an AuthenticationQuery object from the given XML element.
        /// </summary>
        /// <param name="xmlElement"></param>
		public AuthenticationQuery(XmlElement xmlElement): base(xmlElement)
		{
            if (!AuthenticationQuery.IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAuthenticationQuery);
            }
            // Reads the AuthenticationMethod attribute through XmlUtil. The subject content is
            // handled by the base constructor, which runs before this name check.
            this.authenticationMethod = XmlUtil.GetAttribute(xmlElement, "AuthenticationMethod");
		}

        /// <summary>
        /// Finds out whether the given XMl element is a valid AuthenticationQuery element.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null) throw new ArgumentNullException("xmlElement");
            return xmlElement.LocalName.Equals("AuthenticationQuery") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:protocol");
        }

        /// <summary>
        /// Returns Xml representation of this object.
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns>Returns Xml representation of this object.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			if(xmlDocument == null) throw new ArgumentNullException("xmlDocument");
			XmlElement xmlElement = xmlDocument.CreateElement("samlp", "AuthenticationQuery", "urn:oasis:names:tc:SAML:1.0:protocol");
			// The subject content from the base class is appended before the attribute is set.
			// Attributes do not affect child order, so the Subject stays the first child.
			xmlElement.AppendChild(base.GetXml(xmlDocument));
			xmlElement.SetAttribute("AuthenticationMethod", this.authenticationMethod);
			return xmlElement;
		}

		/// <summary>
		/// Gets or sets the AuthenticationMethod of this object.
		/// </summary>
		public string AuthenticationMethod
		{
			get { return this.authenticationMethod; }
			set { this.authenticationMethod = value; }
		}
	}
}
