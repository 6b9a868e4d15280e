using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// Contains a conjunction of attribute pairs: Attribute name, and its values.
  /// The attribute values is represented as a generic System.Object.
  /// </summary>
  public class AttributeStatement : Statement
  {
    /// <summary>
    /// Holds both Attribute and EncryptedAttribute objects, which is why it is an untyped list.
    /// </summary>
    private IList _attributes;

    /// <summary>
    /// Initializes a new instance of the AttributeStatement class.
    /// </summary>
    public AttributeStatement()
      : base(null)
    {
      _attributes = new ArrayList();
    }

    /// <summary>
    /// Initializes a new instance of the AttributeStatement class.
    /// </summary>
    /// <param name="xmlElement">XML fragment that a source is loaded from.</param>
    /// <exception cref="SamlException">
    /// xmlElement is not an AttributeStatement.
    /// </exception>
    public AttributeStatement(XmlElement xmlElement)
      : base(xmlElement)
    {
      _attributes = new ArrayList();

      if (!IsValid(xmlElement))
        throw new SamlException(SamlExceptionStatus.XmlIsNotAnAttributeStatement);

      // Children other than Attribute or EncryptedAttribute are ignored, and document order is
      // kept across both kinds.
      foreach (XmlNode node in xmlElement.ChildNodes)
      {
        if (node is XmlElement)
        {
          XmlElement childElement = (XmlElement)node;
          if (Attribute.IsValid(childElement))
          {
            _attributes.Add(new Attribute(childElement));
          }
          else if (EncryptedAttribute.IsValid(childElement))
          {
            _attributes.Add(new EncryptedAttribute(childElement));
          }
        }
      }
    }

    /// <summary>
    /// Determines if the XML is a valid AttributeStatement.
    /// </summary>
    /// <param name="xmlElement">XmlElement to check.</param>
    /// <returns>True if the given Xml is a AttributeStatement, otherwise
    /// false.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      return (xmlElement.LocalName.Equals("AttributeStatement")) &&
             (xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion"));
    }

    /// <summary>
    /// This method returns an XmlElement which represents this instance of AttributeStatement. 
    /// </summary>
    /// <param name="xmlDocument">Instance of XmlDocument class.</param>
    /// <returns>XmlElement which represents this instance of AttributeStatement.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      // This method returns an XmlElement which represents this instance of AttributeStatement
      XmlElement xmlElement = xmlDocument.CreateElement("saml",
        "AttributeStatement", "urn:oasis:names:tc:SAML:2.0:assertion");

      // Items of any other type in the list are skipped silently when writing, so they never reach
      // the XML.
      foreach (object attribute in _attributes)
      {
        if (attribute is Attribute)
        {
          xmlElement.AppendChild(((Attribute)attribute).GetXml(xmlDocument));
        }
        else if (attribute is EncryptedAttribute)
        {
          xmlElement.AppendChild(((EncryptedAttribute)attribute).GetXml(xmlDocument));
        }
      }
      return xmlElement;
    }

    /// <summary>
    /// Encrypted attributes held by this instance of AttributeStatement.
    /// </summary>
    public EncryptedAttribute[] EncryptedAttributes
    {
      get
      {
        List<EncryptedAttribute> encryptedAttributeList = new List<EncryptedAttribute>();

        // The list can be null when the public setter assigned null; this getter then returns an
        // empty array.
        if (_attributes != null)
        {
          foreach (object attribute in _attributes)
          {
            if (attribute is EncryptedAttribute)
            {
              encryptedAttributeList.Add((EncryptedAttribute)attribute);
            }
          }
        }

        // A fresh array is returned, so changes to it do not alter the statement.
        return encryptedAttributeList.ToArray();
      }
    }

    /// <summary>
    /// Unencrypted attributes held by this instance of AttributeStatement.
    /// </summary>
    public Attribute[] UnencryptedAttributes
    {
      get
      {
        List<Attribute> attributeList = new List<Attribute>();

        // Same null guard as for the encrypted attributes; an empty array is returned when nothing
        // matches.
        if (_attributes != null)
        {
          foreach (object attribute in _attributes)
          {
            if (attribute is Attribute)
            {
              attributeList.Add((Attribute)attribute);
            }
          }
        }

        return attributeList.ToArray();
      }
    }

    /// <summary>
    /// Attributes held by this instance of AttributeStatement.
    /// An additional collection of Attributes that are represented
    /// by generic System.Object.
    /// </summary>
    public IList Attributes
    {
      get
      {
        return _attributes;
      }
      set
      {
        // Callers may assign a list holding any object; only Attribute and EncryptedAttribute
        // entries are serialized.
        _attributes = value;
      }
    }
  }
}
