using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
  /// <summary>
  /// Represents a service provider implementing the SSO protocol.
  /// </summary>
  public class SpSsoDescriptor : SsoDescriptor
  {
    #region attributes

    /// <summary>
    /// Both flags default to false and are written that way when not set.
    /// </summary>
    private bool _authnRequestsSigned;
    private bool _wantAssertionsSigned;
    private IList<AssertionConsumerService> _assertionConsumerServices = new List<AssertionConsumerService>();
    private IList<AttributeConsumingService> _attributeConsumingServices = new List<AttributeConsumingService>();

    #endregion

    #region constructors

    /// <summary>
    /// Constructs an instance of <see cref="SpSsoDescriptor"/>.
    /// </summary>
    public SpSsoDescriptor()
    {
    }

    /// <summary>
    /// Constructs an instance of <see cref="SpSsoDescriptor"/> from an XML element.
    /// </summary>
    /// <param name="xmlElement">The XML representation of the service provider.</param>
    /// <exception cref="SamlException">If the service provider is not valid.</exception>
    public SpSsoDescriptor(XmlElement xmlElement)
      : base(xmlElement)
    {
      // Validation follows the base constructor, which has already consumed the element.
      if (!IsValid(xmlElement))
      {
        throw new SamlException(SamlExceptionStatus.XmlIsNotAnSpSsoDescriptor);
      }

      // The signing flags come from attributes of the descriptor element itself, not from its
      // children.
      _authnRequestsSigned = XmlUtil.GetBooleanAttribute(xmlElement, "AuthnRequestsSigned");
      _wantAssertionsSigned = XmlUtil.GetBooleanAttribute(xmlElement, "WantAssertionsSigned");

      foreach (XmlNode node in xmlElement.ChildNodes)
      {
        if (node is XmlElement)
        {
          XmlElement element = (XmlElement)node;
          // Only direct metadata-namespace children are considered; everything else is ignored.
          if (element.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata"))
          {
            // Assertion consumer services match on local name alone here, while attribute
            // consuming services go through their own IsValid check.
            if (element.LocalName.Equals("AssertionConsumerService"))
            {
              _assertionConsumerServices.Add(new AssertionConsumerService(element));
            }
            else if (AttributeConsumingService.IsValid(element))
            {
              _attributeConsumingServices.Add(new AttributeConsumingService(element));
            }
          }
        }
      }
    }

    #endregion

    #region methods

    /// <summary>
    /// Determines whether a given XML element is a valid representation of a service provider or not.
    /// </summary>
    /// <param name="xmlElement">The XML element.</param>
    /// <returns>Returns true if it is valid or false otherwise.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      return xmlElement.LocalName.Equals("SPSSODescriptor")
        && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
    }

    /// <summary>
    /// Returns the XML representation of this service provider.
    /// </summary>
    /// <param name="xmlDocument">The XML document for which the representation is constructed.</param>
    /// <returns>The XML element representing this service provider.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      XmlElement xmlElement = xmlDocument.CreateElement(
        "md",
        "SPSSODescriptor",
        "urn:oasis:names:tc:SAML:2.0:metadata");

      // Base content is written first; the two flags set afterwards overwrite any same-named
      // attributes it may have set.
      UpdateXml(xmlElement);

      // Both flags are always emitted as explicit "true" or "false".
      xmlElement.SetAttribute("AuthnRequestsSigned", _authnRequestsSigned ? "true" : "false");
      xmlElement.SetAttribute("WantAssertionsSigned", _wantAssertionsSigned ? "true" : "false");

      // Assertion consumer services are always written before attribute consuming services,
      // whatever the input order.
      foreach (AssertionConsumerService assertionConsumerService in _assertionConsumerServices)
      {
        xmlElement.AppendChild(assertionConsumerService.GetXml(xmlDocument));
      }

      foreach (AttributeConsumingService attributeConsumingService in _attributeConsumingServices)
      {
        xmlElement.AppendChild(attributeConsumingService.GetXml(xmlDocument));
      }

      return xmlElement;
    }

    #endregion

    #region properties

    /// <summary>
    /// Gets/sets the Metadata compliant collection of Assertion Consumer Services.
    /// </summary>
    public IList<AssertionConsumerService> AssertionConsumerServices
    {
      get { return _assertionConsumerServices; }
      // Assigning null makes GetXml fail on enumeration.
      set { _assertionConsumerServices = value; }
    }

    /// <summary>
    /// Gets/sets the Metadata compliant collection of Attribute Consuming Services.
    /// </summary>
    public IList<AttributeConsumingService> AttributeConsumingServices
    {
      get { return _attributeConsumingServices; }
      set { _attributeConsumingServices = value; }
    }

    /// <summary>
    /// Gets/sets whether the service provider signs authentication requests or not.
    /// </summary>
    public bool AuthnRequestsSigned
    {
      get { return _authnRequestsSigned; }
      set { _authnRequestsSigned = value; }
    }

    /// <summary>
    /// Gets/sets whether the service provider wants to receive only signed assertions or not.
    /// </summary>
    public bool WantAssertionsSigned
    {
      get { return _wantAssertionsSigned; }
      set { _wantAssertionsSigned = value; }
    }

    #endregion
  }
}
