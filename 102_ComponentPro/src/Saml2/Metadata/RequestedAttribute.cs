using ComponentPro.Saml;
using System.Xml;

namespace ComponentPro.Saml2.Metadata
{
  /// <summary>
  /// Represents an attribute a service provider requires or requests.
  /// </summary>
  public class RequestedAttribute : AbstractAttribute
  {
    #region attributes

    /// <summary>
    /// Defaults to false when the attribute is absent from a constructed instance.
    /// </summary>
    private bool _isRequired;

    #endregion

    #region constructors

    /// <summary>
    /// Constructs an instance of <see cref="RequestedAttribute"/>.
    /// </summary>
    public RequestedAttribute()
    {
    }

    /// <summary>
    /// Constructs an instance of <see cref="RequestedAttribute"/> given its name.
    /// </summary>
    /// <param name="name">The name of the attribute.</param>
    public RequestedAttribute(string name)
    {
      Name = name;
    }

    /// <summary>
    /// Constructs an instance of <see cref="RequestedAttribute"/> from an XML element.
    /// </summary>
    /// <param name="xmlElement">The XML representation of the attribute.</param>
    /// <exception cref="SamlException">If the attribute element is not valid.</exception>
    public RequestedAttribute(XmlElement xmlElement)
      : base(xmlElement)
    {
      if (!IsValid(xmlElement))
      {
        throw new SamlException(SamlExceptionStatus.XmlIsNotARequestedAttribute);
      }

      // The result for a missing isRequired attribute is whatever XmlUtil returns for an absent
      // boolean.
      _isRequired = XmlUtil.GetBooleanAttribute(xmlElement, "isRequired");
    }

    #endregion

    #region methods

    /// <summary>
    /// Determines whether a given XML element is a valid representation of an attribute or not.
    /// </summary>
    /// <param name="xmlElement">The XML element.</param>
    /// <returns>Returns true if it is valid or false otherwise.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      return xmlElement.LocalName.Equals("RequestedAttribute")
        && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
    }

    /// <summary>
    /// Returns the XML representation of this attribute.
    /// </summary>
    /// <param name="xmlDocument">The XML document for which the representation is constructed.</param>
    /// <returns>The XML element representing this attribute.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      XmlElement xmlElement = xmlDocument.CreateElement(
        "md",
        "RequestedAttribute",
        "urn:oasis:names:tc:SAML:2.0:metadata");

      // isRequired is always written, as "true" or "false", even when it was absent from the
      // parsed input.
      xmlElement.SetAttribute("isRequired", _isRequired ? "true" : "false");

      // The attribute is set before the base content, so base content cannot remove it; UpdateXml
      // could still overwrite it if it sets the same name.
      UpdateXml(xmlElement);

      return xmlElement;
    }

    #endregion

    #region properties

    /// <summary>
    /// Gets/sets whether the service provider requires the attribute or not.
    /// </summary>
    public bool IsRequired
    {
      get { return _isRequired; }
      set { _isRequired = value; }
    }

    #endregion
  }
}
