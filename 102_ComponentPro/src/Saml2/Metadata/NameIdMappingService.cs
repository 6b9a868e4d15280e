using System;

using XmlDocument = System.Xml.XmlDocument;
using XmlElement = System.Xml.XmlElement;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
  /// <summary>
  /// Represents the SAML-defined metadata type SAML <see cref="NameIdMappingService"/>.
  /// </summary>
  public class NameIdMappingService : Endpoint
  {

    /// <summary>
    /// Initializes an instance of <see cref="NameIdMappingService"/> with an <see cref="XmlElement"/>.
    /// </summary>
    /// <param name="xmlElement"><see cref="XmlElement"/> that contains the SAML XML snippet of <see cref="NameIdMappingService"/>.</param>
    public NameIdMappingService(XmlElement xmlElement)
      : base(xmlElement)
    {
      // The base constructor has already parsed the element by the time this check rejects a wrong
      // one.
      if (!IsValid(xmlElement))
        throw new SamlException(SamlExceptionStatus.XmlIsNotAnNameIdMappingService);
    }

    /// <summary>
    /// Initializes an instance of <see cref="NameIdMappingService"/>.
    /// </summary>
    public NameIdMappingService()
    {
    }

    /// <summary>
    /// Initializes an instance of <see cref="NameIdMappingService"/> with binding, location and ResponseLocation.
    /// </summary>
    /// <param name="binding">The binding.</param>
    /// <param name="location">The location.</param>
    /// <param name="responseLocation">The ResponseLocation.</param>
    public NameIdMappingService(string binding, string location, string responseLocation)
      : base(binding, location, responseLocation)
    {
    }

    /// <summary>
    /// Gets the XML snippet corresponding to this <see cref="NameIdMappingService"/>.
    /// </summary>
    /// <param name="xmlDocument">The <see cref="XmlDocument"/> for creating the XML element.</param>
    /// <returns>The XML element corresponding to this <see cref="NameIdMappingService"/>.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      // The "md" prefix and metadata namespace must stay in line with IsValid so that written
      // elements read back.
      var xmlElement = xmlDocument.CreateElement("md", "NameIDMappingService", "urn:oasis:names:tc:SAML:2.0:metadata");
      UpdateXml(xmlElement);
      return xmlElement;
    }

    /// <summary>
    /// Determines whether an <see cref="XmlElement"/> contains a valid SAML XML snippet of <see cref="NameIdMappingService"/>.
    /// </summary>
    /// <param name="xmlElement"><see cref="XmlElement"/> whose XML snippet is to be determined.</param>
    /// <returns>true if the <see cref="XmlElement"/> represents a valid XML snippet of <see cref="NameIdMappingService"/>; otherwise, false.</returns>
    public static new bool IsValid(XmlElement xmlElement)
    {
      // The comparison is exact and case-sensitive: "NameIDMappingService" with a capital "ID".
      return xmlElement.LocalName.Equals("NameIDMappingService") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
    }
  }
}
