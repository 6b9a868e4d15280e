using System;
using System.Collections.Generic;
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// The value of an attribute.
  /// </summary>
  public class AttributeValue : SamlObject
  {
    private string _type;
    private object _attributeValue;
    /// <summary>
    /// Extra XML attributes to copy back onto the element, keyed by qualified name.
    /// </summary>
    private IDictionary<string, string> _xmlAttributes = new Dictionary<string, string>();
    /// <summary>
    /// Must be set before GetXml is called with non-null data, otherwise serialization fails and is
    /// reported as a SamlException.
    /// </summary>
    internal IAttributeValueParser _attributeValueParser;

    /// <summary>
    /// Initializes a new instance of the AttributeValue class.
    /// </summary>
    public AttributeValue()
      : base(null)
    { }

    /// <summary>
    /// Initializes a new instance of the AttributeValue class.
    /// </summary>
    /// <param name="data">The value saved in this attribute value.</param>
    public AttributeValue(object data)
      : base(null)
    {
      _attributeValue = data;
    }

    /// <summary>
    /// Initializes a new instance of the AttributeValue class.
    /// </summary>
    /// <param name="type">The type of data.</param>
    /// <param name="data">The value saved in this attribute value.</param>
    public AttributeValue(string type, object data)
      : base(null)
    {
      _type = type;
      _attributeValue = data;
    }

    /// <summary>
    /// Initializes a new instance of the AttributeValue class.
    /// </summary>
    /// <param name="xmlAttributes">Collection of XML attributes.</param>
    /// <param name="type">The type of data.</param>
    /// <param name="data">The value saved in this attribute value.</param>
    public AttributeValue(IDictionary<string, string> xmlAttributes, string type, object data)
      : base(null)
    {
      _xmlAttributes = xmlAttributes;
      _type = type;
      _attributeValue = data;
    }

    /// <summary>
    /// Initializes a new instance of the AttributeValue class.
    /// </summary>
    /// <param name="xmlElement">XML fragment that a source is loaded from.</param>
    /// <param name="attributeValueParser">Parser which will be used to deserialize the value in XML element.</param>
    /// <exception cref="SamlException">
    /// xmlElement is not an AttributeValue.
    /// </exception>
    internal AttributeValue(XmlElement xmlElement, IAttributeValueParser attributeValueParser)
      : base(xmlElement)
    {
      if (!IsValid(xmlElement))
        throw new SamlException(SamlExceptionStatus.XmlIsNotAnAttributeValue);

      foreach (XmlAttribute attribute in xmlElement.Attributes)
      {
        // Only the xsi:type attribute is excluded, by local name or xsi namespace; since both
        // tests must hold, an xsi:nil attribute is still copied.
        if (attribute.LocalName != XsiAttributeNames.Type &&
          attribute.NamespaceURI != "http://www.w3.org/2001/XMLSchema-instance")
          _xmlAttributes.Add(new KeyValuePair<string, string>(attribute.Name, attribute.Value));
      }

      if (xmlElement.HasAttribute(XsiAttributeNames.Type, "http://www.w3.org/2001/XMLSchema-instance"))
      {
        _type = xmlElement.GetAttribute(XsiAttributeNames.Type, "http://www.w3.org/2001/XMLSchema-instance").Trim();
      }

      bool isNil = false;

      if (xmlElement.HasAttribute(XsiAttributeNames.Nil, "http://www.w3.org/2001/XMLSchema-instance"))
      {
        // With xsi:nil true the parser is never called and Data stays null.
        isNil = SamlUtil.ToBoolean(xmlElement.GetAttribute(XsiAttributeNames.Nil, "http://www.w3.org/2001/XMLSchema-instance").Trim(), XsiAttributeNames.Nil);
      }

      if (!isNil)
      {
        try
        {
          _attributeValue = attributeValueParser.Parse(xmlElement);
        }
        catch (SamlException)
        {
          // SamlExceptions pass through unchanged; any other parser failure is wrapped with a
          // deserialize status.
          throw;
        }
        catch (Exception ex)
        {
          throw new SamlException(ex, SamlExceptionStatus.FailedToDeserialize);
        }
      }
    }

    /// <summary>
    /// Determines if the XML is a valid AttributeValue.
    /// </summary>
    /// <param name="xmlElement">XmlElement to check.</param>
    /// <returns>True if the given Xml is a AttributeValue, otherwise
    /// false.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      return (xmlElement.LocalName.Equals("AttributeValue")) &&
             (xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion"));
    }

    /// <summary>
    /// Overrides System.Object.ToString().
    /// </summary>
    /// <returns>
    /// A System.String that represents the configured value in the current System.Object.
    /// </returns>
    public override string ToString()
    {
      // Returns null rather than an empty string when there is no value.
      return this._attributeValue == null ? null : this._attributeValue.ToString();
    }

    /// <summary>
    /// This method returns an XmlElement which represents this instance of AttributeValue. 
    /// </summary>
    /// <param name="xmlDocument">Instance of XmlDocument class.</param>
    /// <returns>XmlElement which represents this instance of AttributeValue.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      // This method returns an XmlElement which represents this instance of AttributeValue
      XmlElement xmlElement = xmlDocument.CreateElement("saml",
        "AttributeValue", "urn:oasis:names:tc:SAML:2.0:assertion");

      // write other attributes
      if (_xmlAttributes != null)
      {
        foreach (string key in _xmlAttributes.Keys)
        {
          // SetAttribute with a prefixed key creates the attribute without resolving its
          // namespace.
          xmlElement.SetAttribute(key, _xmlAttributes[key]);
        }
      }

      if (!String.IsNullOrEmpty(_type))
      {
        XmlAttribute attribute = xmlDocument.CreateAttribute("xsi",
          XsiAttributeNames.Type, "http://www.w3.org/2001/XMLSchema-instance");
        attribute.Value = _type;
        xmlElement.SetAttributeNode(attribute);

        // The xs prefix is declared only when the type uses it, so a value such as "xs:string"
        // resolves against the XML Schema namespace.
        if(_type.StartsWith("xs:"))
          xmlElement.SetAttribute("xmlns:xs", "http://www.w3.org/2001/XMLSchema");
      }

      // A null value is written as xsi:nil="true", which round-trips to a null Data when read
      // back.
      if (_attributeValue != null)
      {
        try
        {
          xmlElement.AppendChild(_attributeValueParser.ToXml(xmlDocument, _attributeValue));
        }
        catch (Exception ex)
        {
          throw new SamlException(ex, SamlExceptionStatus.FailedToSerializeAttributeValue);
        }
        // Returns early so that a valued element never carries the nil attribute.
        return xmlElement;
      }
      else
      {
        XmlAttribute attribute = xmlDocument.CreateAttribute("xsi",
          XsiAttributeNames.Nil, "http://www.w3.org/2001/XMLSchema-instance");
        attribute.Value = SamlUtil.ToString(true);
        xmlElement.SetAttributeNode(attribute);
      }

      return xmlElement;
    }

    /// <summary>
    /// The value of the attribute.
    /// </summary>
    public object Data
    {
      get
      {
        return _attributeValue;
      }
      set
      {
        _attributeValue = value;
      }
    }

    /// <summary>
    /// Collection of additional XML attributes for this instance of AttributeValue.
    /// </summary>
    public IDictionary<string, string> XmlAttributes
    {
      get { return _xmlAttributes; }
      set { _xmlAttributes = value; }
    }

    /// <summary>
    /// The type of the value.
    /// </summary>
    public string Type
    {
      get
      {
        return _type;
      }
      set
      {
        _type = value;
      }
    }

    /// <summary>
    /// Local names of the XML schema instance attributes.
    /// </summary>
    internal static class XsiAttributeNames
    {
      public const string Nil = "nil";
      public const string Type = "type";
    }
  }
}
