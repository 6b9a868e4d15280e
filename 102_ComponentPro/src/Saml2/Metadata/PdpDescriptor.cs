using System.Collections.Generic;
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
  /// <summary>
  /// Represents a policy decision point (PDP).
  /// </summary>
  public class PdpDescriptor : RoleDescriptor
  {
    #region attributes

    /// <summary>
    /// Each collection starts empty, so a descriptor built with the default constructor serializes
    /// with no service or format children.
    /// </summary>
    private IList<AssertionIdRequestService> _assertionIdRequestServices = new List<AssertionIdRequestService>();
    private IList<AuthzService> _authzServices = new List<AuthzService>();
    private IList<NameIdFormat> _nameIdFormats = new List<NameIdFormat>();

    #endregion

    #region constructors

    /// <summary>
    /// Constructs an instance of <see cref="PdpDescriptor"/>.
    /// </summary>
    public PdpDescriptor()
    {
    }

    /// <summary>
    /// Constructs an instance of <see cref="PdpDescriptor"/> from an XML element.
    /// </summary>
    /// <param name="xmlElement">The XML representation of the policy decision point.</param>
    /// <exception cref="SamlException">If the policy decision point is not valid.</exception>
    public PdpDescriptor(XmlElement xmlElement)
      : base(xmlElement)
    {
      // The base constructor has already run on the element before this check, so a wrong element
      // is rejected only after the base has read it.
      if (!IsValid(xmlElement))
      {
        throw new SamlException(SamlExceptionStatus.XmlIsNotAPdpDescriptor);
      }

      // Only direct children are read; elements in other namespaces and unknown metadata elements
      // are skipped without error.
      foreach (XmlNode node in xmlElement.ChildNodes)
      {
        if (node is XmlElement)
        {
          XmlElement element = (XmlElement)node;
          if (element.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata"))
          {
            if (element.LocalName.Equals("AuthzService"))
            {
              _authzServices.Add(new AuthzService(element));
            }
            else if (element.LocalName.Equals("AssertionIDRequestService"))
            {
              _assertionIdRequestServices.Add(new AssertionIdRequestService(element));
            }
            else if (element.LocalName.Equals("NameIDFormat"))
            {
              _nameIdFormats.Add(new NameIdFormat(element));
            }
          }
        }
      }
    }

    #endregion

    #region methods

    /// <summary>
    /// Determines whether a given XML element is a valid representation of a policy decision point or not.
    /// </summary>
    /// <param name="xmlElement">The XML element.</param>
    /// <returns>Returns true if it is valid or false otherwise.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      return xmlElement.LocalName.Equals("PDPDescriptor")
        && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
    }

    /// <summary>
    /// Returns the XML representation of this policy decision point.
    /// </summary>
    /// <param name="xmlDocument">The XML document for which the representation is constructed.</param>
    /// <returns>The XML element representing this policy decision point.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      // The "md" prefix is only a label; matching on read goes by namespace URI and local name,
      // never by prefix.
      XmlElement xmlElement = xmlDocument.CreateElement(
        "md",
        "PDPDescriptor",
        "urn:oasis:names:tc:SAML:2.0:metadata");

      // Base content is written before the service lists, so it comes first among the children.
      UpdateXml(xmlElement);

      // Children are written grouped by kind, authorization services, then assertion ID request
      // services, then name ID formats, whatever their order in the parsed input.
      foreach (AuthzService authzService in _authzServices)
      {
        xmlElement.AppendChild(authzService.GetXml(xmlDocument));
      }

      foreach (AssertionIdRequestService assertionIdRequestService in _assertionIdRequestServices)
      {
        xmlElement.AppendChild(assertionIdRequestService.GetXml(xmlDocument));
      }

      foreach (NameIdFormat nameIdFormat in _nameIdFormats)
      {
        xmlElement.AppendChild(nameIdFormat.GetXml(xmlDocument));
      }

      return xmlElement;
    }

    #endregion

    #region properties

    /// <summary>
    /// Gets/sets the Metadata compliant collection of Assertion Id Request Services.
    /// </summary>
    public IList<AssertionIdRequestService> AssertionIdRequestServices
    {
      get { return _assertionIdRequestServices; }
      // The setter stores the given list itself, so a null here makes GetXml throw when it
      // enumerates.
      set { _assertionIdRequestServices = value; }
    }

    /// <summary>
    /// Gets/sets the Metadata compliant collection of Authorization Decision Services.
    /// </summary>
    public IList<AuthzService> AuthzServices
    {
      get { return _authzServices; }
      set { _authzServices = value; }
    }

    /// <summary>
    /// Gets/sets the Metadata compliant collection of Name Identifier Formats.
    /// </summary>
    public IList<NameIdFormat> NameIdFormats
    {
      get { return _nameIdFormats; }
      set { _nameIdFormats = value; }
    }

    #endregion
  }
}
