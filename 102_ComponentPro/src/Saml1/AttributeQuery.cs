using System;
using System.Collections.Generic;
using System.Xml;

namespace ComponentPro.Saml1 {
	/// <summary>
	/// Represents the samlp:AttributeQuery element.
	/// </summary>
	public class AttributeQuery : SubjectQuery
	{
		/// <summary>
		/// Starts empty, and an empty list writes a query with no designators.
		/// </summary>
		IList<AttributeDesignator> attributeDesignators = new List<AttributeDesignator>();
		string resource;

		/// <summary>
		/// Initializes a new instance of the <see cref="AttributeQuery"/> class.
		/// </summary>
		public AttributeQuery()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AttributeQuery"/> class.
		/// </summary>
		public AttributeQuery(XmlElement xmlElement)
			:base(xmlElement)
		{
			// By the time this check runs, the base constructor has already scanned the element
			// for a Subject.
			if(!IsValid(xmlElement))
				throw new ComponentPro.Saml.SamlException(ComponentPro.Saml.SamlExceptionStatus.XmlIsNotAnAttributeQuery);
			resource = XmlHelper.GetStringAttribute(xmlElement, "Resource");
			// Only AttributeDesignator children are collected, in document order. The Subject is
			// read by the base class.
			foreach(XmlNode node in xmlElement.ChildNodes)
			{
				if(node is XmlElement) 
				{
					XmlElement childElement = (XmlElement)node;
					if (AttributeDesignator.IsValid(childElement))
						attributeDesignators.Add(new AttributeDesignator(childElement));
				}
			}
		}

		/// <summary>
		/// Determines whether the specified XML element represents an attribute query.
		/// </summary>
		/// <param name="xmlElement">The XML element.</param>
		/// <returns>
		/// 	<c>true</c> if the specified XML element is an attribute query; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			if(xmlElement==null)
				throw new ArgumentNullException("xmlElement");
			return xmlElement.LocalName.Equals( "AttributeQuery" )
				&& xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:protocol");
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
			XmlElement element = xmlDocument.CreateElement( "samlp", "AttributeQuery", "urn:oasis:names:tc:SAML:1.0:protocol");
			// The base returns the subject element itself, so it becomes the first child, ahead of
			// the designators.
			element.AppendChild( base.GetXml(xmlDocument) );
			// Resource is optional and is left out when null.
			if(resource != null)
				element.SetAttribute("Resource", resource);
			foreach(AttributeDesignator designator in attributeDesignators)
				element.AppendChild(designator.GetXml(xmlDocument));
			return element;
		}

		/// <summary>
		/// Gets or sets the attribute designators.
		/// </summary>
		/// <value>The attribute designators.</value>
		public IList<AttributeDesignator> AttributeDesignators
		{
			get { return attributeDesignators; }
			set { attributeDesignators = value; }
		}

		/// <summary>
		/// Gets or sets the resource.
		/// </summary>
		/// <value>The resource.</value>
		public string Resource
		{
			get { return resource; }
			set { resource = value; }
		}
	}
}
