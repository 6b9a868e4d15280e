namespace ComponentPro.Saml2
{
  using System;
  using System.Xml;

  using ComponentPro.Saml;

  /// <summary>
  /// <para>The &lt;Attribute&gt; element identifies an attribute by name and optionally includes its value(s). Specialized profiles of SAML will define more specific profiles
  /// for communicating information about particular categories of user or other frequently used attributes.</para>
  /// </summary>
  [Serializable]
  public class Attribute : AbstractAttribute
  {
    /// <summary>
    /// This constructor creates a new attribute without any parameters.
    /// </summary>
    public Attribute()
    {
    }

    /// <summary>
    /// This constructor creates a new attribute from an XmlElement.
    /// </summary>
    public Attribute(XmlElement xmlElement) : base(xmlElement)
    {
      // The base constructor runs before this check. A wrong element is rejected only after the
      // base has already read it.
      if (!IsValid(xmlElement))
      {
        throw new SamlException(SamlExceptionStatus.XmlIsNotAnAttribute);
      }
    }

    /// <summary>
    /// This constructor creates a new attribute with the specified attribute name, attribute friendly name.
    /// </summary>
    public Attribute(string name, string nameFormat, string friendlyName) : base(name, nameFormat, friendlyName)
    {
    }

    /// <summary>
    /// This constructor creates a new attribute with the specified attribute name, attribute friendly name.
    /// </summary>
    public Attribute(string name, string nameFormat, string friendlyName, object attributeValue) : base(name, nameFormat, friendlyName, attributeValue)
    {
    }

    /// <summary>
    /// This constructor creates a new attribute with the specified attribute name, attribute friendly name.
    /// </summary>
    public Attribute(string name, string nameFormat, string friendlyName, string attributeType, object attributeValue) : base(name, nameFormat, friendlyName, attributeType, attributeValue)
    {
    }

    /// <summary>
    /// This method validates an attribute.
    /// </summary>
    public static bool IsValid(XmlElement xmlElement)
    {
      return xmlElement.LocalName.Equals("Attribute") && xmlElement.NamespaceURI.Equals(Saml2Constants.ASSERTION);
    }

    /// <summary>
    /// This method creates an XmlElement from an Attribute.
    /// </summary>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      var xmlElement = xmlDocument.CreateElement("saml", "Attribute", Saml2Constants.ASSERTION);
      UpdateXml(xmlElement);
      return xmlElement;
    }
  }
}
