using System;
using System.Xml;

namespace ComponentPro.Saml1 {
	/// <summary>
	/// Represents the saml:AttributeDesignator element.
	/// </summary>
	public class AttributeDesignator : ComponentPro.Saml.SamlObject
	{
		/// <summary>
		/// Names an attribute without carrying any values. AttributeQuery uses it to say which
		/// attributes are wanted.
		/// </summary>
		private string attributeName;
		private string attributeNamespace;

		/// <summary>
		/// Initializes a new instance of the <see cref="AttributeDesignator"/> class.
		/// </summary>
		public AttributeDesignator()
			:base(null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AttributeDesignator"/> class.
		/// </summary>
		public AttributeDesignator(XmlElement xmlElement)
			:base(xmlElement)
		{
			if(!IsValid(xmlElement))
                throw new ComponentPro.Saml.SamlException(ComponentPro.Saml.SamlExceptionStatus.XmlIsNotAnAttributeDesignator);
			// Only these two attributes are read. Any child content is ignored.
			attributeName = XmlHelper.GetStringAttribute(xmlElement, "AttributeName");
			attributeNamespace = XmlHelper.GetStringAttribute(xmlElement, "AttributeNamespace");
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AttributeDesignator"/> class to the specified element.
		/// </summary>
		/// <param name="attributeName">Name of the attribute.</param>
		/// <param name="attributeNamespace">The attribute namespace.</param>
		public AttributeDesignator(string attributeName, string attributeNamespace)
			:base(null)
		{
			this.attributeName = attributeName;
			this.attributeNamespace = attributeNamespace;
		}

		/// <summary>
		/// Determines whether the specified XML element represents an attribute designator.
		/// </summary>
		/// <param name="xmlElement">The XML element.</param>
		/// <returns>
		/// 	<c>true</c> if the specified XML element is an attribute designator; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			if(xmlElement==null)
				throw new ArgumentNullException("xmlElement");
			// Same namespace as Attribute, with ordinal, case-sensitive comparison.
			return xmlElement.LocalName.Equals( "AttributeDesignator" )
				&& xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
		}

		/// <summary>
		/// Gets the XML representation of this object.
		/// </summary>
		/// <param name="xmlDocument">The XML document instance to be used to create the XML representation.</param>
		/// <returns>The XML representation of this object.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			if(xmlDocument == null)
				throw new ArgumentNullException("xmlDocument");
			XmlElement element = xmlDocument.CreateElement( "saml", "AttributeDesignator", "urn:oasis:names:tc:SAML:1.0:assertion");
			// Both attributes are always set, unlike AttributeQuery, which leaves out a null
			// Resource.
			element.SetAttribute("AttributeName", attributeName);
			element.SetAttribute("AttributeNamespace", attributeNamespace);
			return element;
		}

		/// <summary>
		/// Gets or sets the name of the attribute.
		/// </summary>
		/// <value>The name of the attribute.</value>
		public string AttributeName
		{
			get { return attributeName; }
			set { attributeName = value; }
		}

		/// <summary>
		/// Gets or sets the attribute namespace.
		/// </summary>
		/// <value>The attribute namespace.</value>
		public string AttributeNamespace
		{
			get { return attributeNamespace; }
			set { attributeNamespace = value; }
		}
	}
}
