using System;

using XmlDocument = System.Xml.XmlDocument;
using XmlElement = System.Xml.XmlElement;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
  /// <summary>
  /// Represents the SAML-defined metadata type SAML <see cref="SingleLogoutService"/>.
  /// </summary>
  public class SingleLogoutService : Endpoint
  {
    /// <summary>
    /// Initializes an instance of <see cref="SingleLogoutService"/>.
    /// </summary>
    public SingleLogoutService()
    {
    }

    /// <summary>
    /// Initializes an instance of <see cref="SingleLogoutService"/> with an <see cref="XmlElement"/>.
    /// </summary>
    /// <param name="xmlElement"><see cref="XmlElement"/> that contains the SAML XML snippet of <see cref="SingleLogoutService"/>.</param>
    public SingleLogoutService(XmlElement xmlElement)
      : base(xmlElement)
    {
      // The base constructor parses the element first, and this check then rejects any other
      // element.
      if (!IsValid(xmlElement))
        throw new SamlException(SamlExceptionStatus.XmlIsNotASingleLogoutService);
    }

    /// <summary>
    /// Initializes an instance of <see cref="SingleLogoutService"/> with binding, location and ResponseLocation.
    /// </summary>
    /// <param name="binding">The binding.</param>
    /// <param name="location">The location.</param>
    /// <param name="responseLocation">The ResponseLocation.</param>
    public SingleLogoutService(string binding, string location, string responseLocation)
      : base(binding, location, responseLocation)
    {
    }

    /// <summary>
    /// Gets the XML snippet corresponding to this <see cref="SingleLogoutService"/>.
    /// </summary>
    /// <param name="xmlDocument">The <see cref="XmlDocument"/> for creating the XML element.</param>
    /// <returns>The XML element corresponding to this <see cref="SingleLogoutService"/>.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      // The name and namespace must mirror IsValid so that the output round-trips.
      var xmlElement = xmlDocument.CreateElement("md", "SingleLogoutService", "urn:oasis:names:tc:SAML:2.0:metadata");
      UpdateXml(xmlElement);
      return xmlElement;
    }

    /// <summary>
    /// Determines whether an <see cref="XmlElement"/> contains a valid SAML XML snippet of <see cref="SingleLogoutService"/>.
    /// </summary>
    /// <param name="xmlElement"><see cref="XmlElement"/> whose XML snippet is to be determined.</param>
    /// <returns>true if the <see cref="XmlElement"/> represents a valid XML snippet of <see cref="SingleLogoutService"/>; otherwise, false.</returns>
    public static new bool IsValid(XmlElement xmlElement)
    {
      // The comparison is exact and case-sensitive in the metadata namespace.
      return xmlElement.LocalName.Equals("SingleLogoutService") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
    }
  }
}
