using System;
using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
	/// <summary>
	/// Represents a SAML AuthenticationStatement element.
	/// </summary>
	public class AuthenticationStatement : SubjectStatement
	{
		/// <summary>
		/// The parameterless constructor stamps the current UTC time, so an unset statement still
		/// has an instant.
		/// </summary>
		private DateTime authenticationInstant;
		private string authenticationMethod;
		private SubjectLocality subjectLocality;
		private IList<AuthorityBinding> authorityBindings = new List<AuthorityBinding>();

        /// <summary>
        /// Creates an empty AuthenticationStatement
        /// </summary>
		public AuthenticationStatement()
		{
			this.authenticationInstant = DateTime.UtcNow;
		}

		/// <summary>
		/// Creates an AuthenticationStatement object with the given authenticationMethod.
		/// </summary>
		/// <param name="authenticationMethod"></param>
		public AuthenticationStatement(string authenticationMethod) : this(authenticationMethod, DateTime.UtcNow)
		{}

		/// <summary>
		/// Creates an AuthenticationStatement object from the given xml element.
		/// </summary>
		/// <param name="xmlElement"></param>
		public AuthenticationStatement(XmlElement xmlElement) : base(xmlElement)
		{
			if(!AuthenticationStatement.IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.AuthenticationStatement);
			}
			this.authenticationMethod = XmlUtil.GetAttribute(xmlElement, "AuthenticationMethod");
			// The XML constructor takes the instant from the AuthenticationInstant attribute
			// through XmlUtil, not from the clock.
			this.authenticationInstant = XmlUtil.GetDateTimeAttribute(xmlElement, "AuthenticationInstant");
			// The last SubjectLocality child wins if several appear. AuthorityBinding children
			// accumulate in document order, and other elements are ignored.
			foreach(XmlNode node in xmlElement.ChildNodes)
			{
				if(node is XmlElement)
				{
					XmlElement childElement = (XmlElement)node;
					if(SubjectLocality.IsValid(childElement))
					{
                        this.subjectLocality = new SubjectLocality(childElement);
					}
					else if(AuthorityBinding.IsValid(childElement))
					{
						this.authorityBindings.Add(new AuthorityBinding(childElement));
					}
				}
			}
		}

		/// <summary>
		/// Creates an AuthenticationStatement object with the given authenticationMethod and authenticationInstant.
		/// </summary>
		/// <param name="authenticationMethod"></param>
		/// <param name="authenticationInstant"></param>
		public AuthenticationStatement(string authenticationMethod, DateTime authenticationInstant)
		{
			this.authenticationMethod = authenticationMethod;
			this.authenticationInstant = authenticationInstant;
		}
        
        /// <summary>
        /// Finds out whether the given XMl element is a valid AuthenticationStatement element.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null) throw new ArgumentNullException("xmlElement");
            return xmlElement.LocalName.Equals("AuthenticationStatement") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
        }

        /// <summary>
        /// Returns Xml representation of this object.
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns>Returns Xml representation of this object.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			if(xmlDocument == null) throw new ArgumentNullException("xmlDocument");

			XmlElement xmlElement = xmlDocument.CreateElement("saml", "AuthenticationStatement", "urn:oasis:names:tc:SAML:1.0:assertion");
			
			XmlElement subjectElement = base.GetXml(xmlDocument);
			// The base may return null when no subject is set; in that case the statement is
			// written without a subject child.
			if(subjectElement != null) xmlElement.AppendChild(subjectElement);
			xmlElement.SetAttribute("AuthenticationMethod", this.authenticationMethod);
			// The instant is written through SamlUtil.ToDateTimeString, so reading it back goes
			// through the matching XmlUtil date parser.
			xmlElement.SetAttribute("AuthenticationInstant", SamlUtil.ToDateTimeString(this.authenticationInstant));

			// SubjectLocality is appended before the AuthorityBindings, matching the child order
			// the parser accepts.
			if(subjectLocality != null)
			{
				xmlElement.AppendChild(subjectLocality.GetXml(xmlDocument));
			}

			foreach(AuthorityBinding authorityBinding in authorityBindings)
			{
				xmlElement.AppendChild(authorityBinding.GetXml(xmlDocument));
			}

			return xmlElement;
		}

		/// <summary>
		/// Gets or sets the AuthenticationInstant of this object.
		/// </summary>
		public DateTime AuthenticationInstant
		{
			get { return this.authenticationInstant; }
			set { this.authenticationInstant = value; }
		}

		/// <summary>
		/// Gets or sets the AuthenticationMethod property of this object.
		/// </summary>
		public string AuthenticationMethod
		{
			get { return this.authenticationMethod; }
			set { this.authenticationMethod = value; }
		}

		/// <summary>
		/// Gets or sets the collection of AuthorityBindings.
		/// </summary>
		public IList<AuthorityBinding> AuthorityBindings
		{
			get { return this.authorityBindings; }
			set { this.authorityBindings = value; }
		}

		/// <summary>
		/// Gets or sets the subjectLocality property of this object.
		/// </summary>
		public SubjectLocality SubjectLocality
		{
			get { return this.subjectLocality; }
			set { this.subjectLocality = value; }
		}
	}
}
