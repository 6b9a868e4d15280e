namespace ComponentPro.Saml2
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Xml;

  using ComponentPro.Saml;

  /// <summary>
  /// <para>The &lt;AttributeStatement&gt; element describes a statement by the SAML authority asserting that the assertion subject is associated with the specified attributes.</para>
  /// </summary>
  [Serializable]
  public class AttributeStatement : Statement
  {
    /// <summary>
    /// An untyped list that can hold both Attribute and EncryptedAttribute, mixed in document
    /// order.
    /// </summary>
    private IList attributes;

    /// <summary>
    /// This constructor creates a new attribute statement without any parameters.
    /// </summary>
    public AttributeStatement() : base(null)
    {
      this.attributes = new ArrayList();
    }

    /// <summary>
    /// This constructor creates a new attribute statement from an XmlElement.
    /// </summary>
    public AttributeStatement(XmlElement xmlElement) : base(xmlElement)
    {
      // The list is created before validation, so it exists even on paths that could be reached
      // before the throw.
      this.attributes = new ArrayList();

      if (!IsValid(xmlElement))
      {
        throw new SamlException(SamlExceptionStatus.XmlIsNotAnAttributeStatement);
      }

      foreach (XmlNode node in xmlElement.ChildNodes)
      {
        if (node is XmlElement)
        {
          var childElement = (XmlElement) node;

          if (Attribute.IsValid(childElement))
          {
            this.attributes.Add(new Attribute(childElement));
          }
          else if (EncryptedAttribute.IsValid(childElement))
          {
            this.attributes.Add(new EncryptedAttribute(childElement));
          }
        }
      }
    }

    /// <summary>
    /// This method validates an attribute statement
    /// </summary>
    public static bool IsValid(XmlElement xmlElement)
    {
      return xmlElement.LocalName.Equals("AttributeStatement") && xmlElement.NamespaceURI.Equals(Saml2Constants.ASSERTION);
    }

    /// <summary>
    /// This method creates an XmlElement from an AttributeStatement.
    /// </summary>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      var xmlElement = xmlDocument.CreateElement("saml", "AttributeStatement", Saml2Constants.ASSERTION);
      // Items that are neither Attribute nor EncryptedAttribute are silently skipped when writing.
      foreach (var attribute in this.attributes)
      {
        if (attribute is Attribute)
        {
          xmlElement.AppendChild(((Attribute) attribute).GetXml(xmlDocument));
        }
        else if (attribute is EncryptedAttribute)
        {
          xmlElement.AppendChild(((EncryptedAttribute) attribute).GetXml(xmlDocument));
        }
      }
      return xmlElement;
    }

    /// <summary>
    /// This property returns the encrypted attributes of this attribute statement.
    /// </summary>
    public EncryptedAttribute[] EncryptedAttributes
    {
      get
      {
        var encryptedAttributes = new List<EncryptedAttribute>();
        if (this.attributes != null)
        {
          foreach (var attribute in this.attributes)
          {
            if (attribute is EncryptedAttribute)
            {
              encryptedAttributes.Add((EncryptedAttribute) attribute);
            }
          }
        }
        return encryptedAttributes.ToArray();
      }
    }

    /// <summary>
    /// This property returns the unencrypted attributes of this attribute statement.
    /// </summary>
    public Attribute[] UnencryptedAttributes
    {
      // Encrypted entries are excluded, so lookups done through Assertion see only plaintext
      // attributes.
      get
      {
        var unencryptedAttributes = new List<Attribute>();
        if (this.attributes != null)
        {
          foreach (var attribute in this.attributes)
          {
            if (attribute is Attribute)
            {
              unencryptedAttributes.Add((Attribute) attribute);
            }
          }
        }
        return unencryptedAttributes.ToArray();
      }
    }

    /// <summary>
    ///     <para>Gets and sets the attributes that compose this attribute statement.</para>
    ///                 <para>This is a child element of the AttributeStatement element.</para>
    ///             
    /// </summary>
    public IList Attributes
    {
      get { return this.attributes; }
      set { this.attributes = value; }
    }
  }
}
