using System;
using System.Collections.Generic;
using Saml = ComponentPro.Saml;
using System.Xml;

namespace ComponentPro.Saml1 {
	/// <summary>
	/// Represents the saml:Attribute element
	/// </summary>
	public class Attribute : Saml.SamlObject
	{
		private string attributeName;
		private string attributeNamespace;
		/// <summary>
		/// Starts empty rather than null, so values can be added right away. The setter may replace
		/// the list or set it to null.
		/// </summary>
		private IList<AttributeValue> attributeValues = new List<AttributeValue>();

		/// <summary>
		/// Initializes a new instance of the <see cref="Attribute"/> class.
		/// </summary>
		public Attribute()
			:base(null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Attribute"/> class by the specified XML element.
		/// </summary>
		/// <param name="xmlElement">The XML element.</param>
		public Attribute(XmlElement xmlElement)
			:base(xmlElement)
		{
			if(!IsValid(xmlElement))
				throw new ComponentPro.Saml.SamlException(ComponentPro.Saml.SamlExceptionStatus.XmlIsNotAnAttribute);
			attributeName = XmlHelper.GetStringAttribute(xmlElement, "AttributeName");
			attributeNamespace = XmlHelper.GetStringAttribute(xmlElement, "AttributeNamespace");
			// The parser is chosen from the name and namespace read just above, so those must be
			// read first. The same parser is applied to every value in this element.
			Saml.IAttributeValueParser parser = ComponentPro.Saml.AttributeValueParserFactory.GetAttributeValueParser(attributeName, attributeNamespace);
			foreach(XmlNode node in xmlElement.ChildNodes)
			{
				XmlElement valueElement = node as XmlElement;
				// Non-element nodes and child elements other than AttributeValue are ignored.
				// Values keep document order.
				if(valueElement != null && AttributeValue.IsValid(valueElement))
                    attributeValues.Add(new AttributeValue(valueElement, parser));
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Attribute"/> class.
		/// </summary>
		/// <param name="attributeName">Name of the attribute.</param>
		/// <param name="attributeNamespace">The attribute namespace.</param>
		public Attribute(string attributeName, string attributeNamespace)
			:base(null)
		{
			this.attributeName = attributeName;
			this.attributeNamespace = attributeNamespace;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Attribute"/> class.
		/// </summary>
		/// <param name="attributeName">Name of the attribute.</param>
		/// <param name="attributeNamespace">The attribute namespace.</param>
		/// <param name="attributeValue">The attribute value.</param>
		public Attribute(string attributeName, string attributeNamespace, string attributeValue)
			: base(null)
		{
			this.attributeName = attributeName;
			this.attributeNamespace = attributeNamespace;
			// A null value adds nothing, giving an attribute with no values rather than one empty
			// value.
			if (attributeValue != null)
				attributeValues.Add(new AttributeValue(attributeValue));
		}

		/// <summary>
		/// Determines whether the specified XML element represents a SAML 1.x attribute.
		/// </summary>
		/// <param name="xmlElement">The XML element.</param>
		/// <returns>
		/// 	<c>true</c> if the specified XML element is valid; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			if(xmlElement==null)
				throw new ArgumentNullException("xmlElement");
			return xmlElement.LocalName.Equals( "Attribute" )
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
			XmlElement element = xmlDocument.CreateElement( "saml", "Attribute", "urn:oasis:names:tc:SAML:1.0:assertion");
			element.SetAttribute("AttributeName", attributeName);
			element.SetAttribute("AttributeNamespace", attributeNamespace);
			// The parser is looked up again from the current name and namespace, so renaming after
			// parsing changes how the values are written.
			Saml.IAttributeValueParser parser = ComponentPro.Saml.AttributeValueParserFactory.GetAttributeValueParser(attributeName, attributeNamespace);
			for(int i = 0; i < attributeValues.Count; i++)
			{
				AttributeValue attributeValue = attributeValues[i];
                // This overwrites the parser on each stored value object, so the change outlasts
                // this call.
                attributeValue.AttributeValueParser = parser;
                element.AppendChild(attributeValue.GetXml(xmlDocument));
			}
			return element;
		}

		/// <summary>
		/// Gets or sets the name of the attribute.
		/// </summary>
		/// <value>The name of the attribute.</value>
		public string Name
		{
			get { return attributeName; }
			set { attributeName = value; }
		}

		/// <summary>
		/// Gets or sets the attribute namespace.
		/// </summary>
		/// <value>The attribute namespace.</value>
		public string Namespace
		{
			get { return attributeNamespace; }
			set { attributeNamespace = value; }
		}

		/// <summary>
		/// Gets or sets the attribute values.
		/// </summary>
		/// <value>The attribute values.</value>
		public IList<AttributeValue> AttributeValues
		{
			get { return attributeValues; }
			set { attributeValues = value; }
		}
	}
}
