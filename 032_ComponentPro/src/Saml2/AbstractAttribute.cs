using System;
using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	/// <summary>
	/// DR 7.4.2 Element <Attribute>
	///  
	/// Represents an <saml:Attribute> SAML XML element.
	///  
	/// Implements:
	/// SSTC code ~/trunk/saml2.0/schemas/assertion/saml-schema-assertion-2.0.xsd
	/// </summary>
	public abstract class AbstractAttribute : SamlObject
	{
		private string _friendlyName;
		private string _name;
		private string _nameFormat;
		/// <summary>
		/// Starts empty so constructors and callers can add values without a null check.
		/// </summary>
		private IList<AttributeValue> _attributeValues = new List<AttributeValue>();

		#region Constructors
		/// <summary>
		/// Represents an empty <saml:Attribute> SAML XML element.
		/// This default constructor is protected to force instantiation is sub-classes.
		/// </summary>
		protected AbstractAttribute() : base(null)
		{
		}

		/// <summary>
		/// Creates an AbstractAttribute class from XML.
		/// </summary>
		/// <param name="xmlElement">The XML element that represents an SAML Attribute.</param>
		protected AbstractAttribute(XmlElement xmlElement) : base(xmlElement)
		{
			this._name = XmlUtil.GetAttributeValue(xmlElement, "Name");
			this._nameFormat = XmlUtil.GetAttributeValue(xmlElement, "NameFormat");
			this._friendlyName = XmlUtil.GetAttributeValue(xmlElement, "FriendlyName");

			// The parser is chosen from the name and name format, so these must be read before the
			// values are parsed.
			var attributeValueParser=ComponentPro.Saml.AttributeValueParserFactory.GetAttributeValueParser(_name,_nameFormat);

			foreach (XmlNode xmlNode in xmlElement.ChildNodes)
			{
				// Text, whitespace and comment nodes are skipped; only child elements that pass
				// AttributeValue.IsValid become values.
				if (xmlNode is XmlElement)
				{
					var xmlChildElement = (XmlElement)xmlNode;
					if (AttributeValue.IsValid(xmlChildElement))
					{
						this._attributeValues.Add(new AttributeValue(xmlChildElement,attributeValueParser));
					}
				} //if
			} //foreach
		}

		/// <summary>
		/// Called by constructor to create an empty <saml:Attribute> SAML XML element
		/// using the specified parameters.
		/// </summary>
		/// <param name="name">The name of the new attribute.</param>
		/// <param name="nameFormat">The format of the name of the new attribute.</param>
		/// <param name="friendlyName">The friendly name of the new attribute.</param>
		protected AbstractAttribute(string name, string nameFormat, string friendlyName) : base(null)
		{
			this._name = name;
			this._nameFormat = nameFormat;
			this._friendlyName = friendlyName;
		}

		/// <summary>
		/// Called by constructor to create an <saml:Attribute> SAML XML element
		/// using the specified parameters.
		/// </summary>
		/// <param name="name">The name of the new attribute.</param>
		/// <param name="nameFormat">The format of the name of the new attribute.</param>
		/// <param name="friendlyName">The friendly name of the new attribute.</param>
		/// <param name="attributeValue">The value of the new attribute.</param>
		protected AbstractAttribute(string name, string nameFormat, string friendlyName, object attributeValue) : base(null)
		{
			this._name = name;
			this._nameFormat = nameFormat;
			this._friendlyName = friendlyName;
			// A null value produces an attribute with no AttributeValue children rather than an
			// empty value.
			if (attributeValue != null)
				this._attributeValues.Add(new AttributeValue(attributeValue));
		}

		/// <summary>
		/// Called by constructor to create an <saml:Attribute> SAML XML element
		/// using the specified parameters.
		/// </summary>
		/// <param name="name">The name of the new attribute.</param>
		/// <param name="nameFormat">The format of the name of the new attribute.</param>
		/// <param name="friendlyName">The friendly name of the new attribute.</param>
		/// <param name="attributeType">The value type of the new attribute</param>
		/// <param name="attributeValue">The value of the new attribute.</param>
		protected AbstractAttribute(string name, string nameFormat, string friendlyName, string attributeType, object attributeValue) : base(null)
		{
			this._name = name;
			this._nameFormat = nameFormat;
			this._friendlyName = friendlyName;

			// Unlike the constructor without a type, this always adds a value even when
			// attributeValue is null.
			this._attributeValues.Add(new AttributeValue(attributeType, attributeValue));
		}
		#endregion

		#region updateXml
		/// <summary>
		/// Writes attributes and values onto an element the caller created, so subclasses choose
		/// the element name and namespace.
		/// </summary>
		protected void UpdateXml(XmlElement xmlElement)
		{
			// Empty and null strings are treated alike, so an empty name is left out of the XML
			// instead of being written as an empty attribute.
			if (!String.IsNullOrEmpty(this._name))
			{
				xmlElement.SetAttribute("Name", this._name);
			}

			if (!String.IsNullOrEmpty(this._nameFormat))
			{
				xmlElement.SetAttribute("NameFormat", this._nameFormat);
			}

			if (!String.IsNullOrEmpty(this._friendlyName))
			{
				xmlElement.SetAttribute("FriendlyName", this._friendlyName);
			}

			// make attribute value parser
			var attributeValueParser=ComponentPro.Saml.AttributeValueParserFactory.GetAttributeValueParser(_name,_nameFormat);

			for (int i=0; i<this._attributeValues.Count; i++)
			{
				AttributeValue attributeValue = this._attributeValues[i];

				// set parser
				attributeValue.valueParser=attributeValueParser;

				xmlElement.AppendChild(attributeValue.GetXml(xmlElement.OwnerDocument));
			}
		}
		#endregion

		#region Public properties

		/// <summary>
		/// 7.4.2.9: A string that provides a more user-friendly name for the attribute.
		/// This name is not required to be unique within the assertion, and might be 
		/// absent.
		/// </summary>
		public string FriendlyName 
		{
			get {return this._friendlyName;}
			set {this._friendlyName = value;}
		}

		/// <summary>
		/// 7.4.2.6: A string that identifies the name of the attribute. Required.
		/// </summary>
		public string Name 
		{
			get {return this._name;}
			set {this._name = value;}
		}

		/// <summary>
		/// 7.4.2.7: A URI reference representing the classification of the string value of the Name attribute. 
		/// This attribute is OPTIONAL, and if it is present, then its value MUST be one of the four URI reference defined in
		/// Section 8.1.2 of the current SAML 2.0 core specification.
		/// </summary>
		public string NameFormat 
		{
			get {return this._nameFormat;}
			set {this._nameFormat = value;}
		}

		/// <summary>
		/// 7.4.2.8 AttributeValue [OPTIONAL, any number]
		/// </summary>
		public IList<AttributeValue> Values 
		{
			get {return this._attributeValues;}
			// Assigning null here makes UpdateXml throw when it reads Count.
			set {this._attributeValues = value;}
		}

		#endregion
	}
}
