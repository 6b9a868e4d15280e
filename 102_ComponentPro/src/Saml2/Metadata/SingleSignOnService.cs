using System;

using XmlDocument = System.Xml.XmlDocument;
using XmlElement = System.Xml.XmlElement;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
  /// <summary>
  /// Represents the SAML-defined metadata type SAML <see cref="SingleSignOnService"/>.
  /// </summary>
  public class SingleSignOnService : Endpoint
  {
    /// <summary>
    /// Initializes an instance of <see cref="SingleSignOnService"/>.
    /// </summary>
    public SingleSignOnService()
    {
    }

    /// <summary>
    /// Initializes an instance of <see cref="SingleSignOnService"/> with an <see cref="XmlElement"/>.
    /// </summary>
    /// <param name="xmlElement"><see cref="XmlElement"/> that contains the SAML XML snippet of <see cref="SingleSignOnService"/>.</param>
    public SingleSignOnService(XmlElement xmlElement)
      : base(xmlElement)
    {
      // The base constructor runs first, then any element other than SingleSignOnService is
      // rejected.
      if (!IsValid(xmlElement))
        throw new SamlException(SamlExceptionStatus.XmlIsNotAnSingleSignOnService);
    }

    /// <summary>
    /// Initializes an instance of <see cref="SingleSignOnService"/> with binding, location and ResponseLocation.
    /// </summary>
    /// <param name="binding">The binding.</param>
    /// <param name="location">The location.</param>
    /// <param name="responseLocation">The ResponseLocation.</param>
    public SingleSignOnService(string binding, string location, string responseLocation)
      : base(binding, location, responseLocation)
    {
    }

    /// <summary>
    /// Gets the XML snippet corresponding to this <see cref="SingleSignOnService"/>.
    /// </summary>
    /// <param name="xmlDocument">The <see cref="XmlDocument"/> for creating the XML element.</param>
    /// <returns>The XML element corresponding to this <see cref="SingleSignOnService"/>.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      // The name and namespace must mirror IsValid so that the output round-trips.
      var xmlElement = xmlDocument.CreateElement("md", "SingleSignOnService", "urn:oasis:names:tc:SAML:2.0:metadata");
      UpdateXml(xmlElement);
      return xmlElement;
    }

    /// <summary>
    /// Determines whether an <see cref="XmlElement"/> contains a valid SAML XML snippet of <see cref="SingleSignOnService"/>.
    /// </summary>
    /// <param name="xmlElement"><see cref="XmlElement"/> whose XML snippet is to be determined.</param>
    /// <returns>true if the <see cref="XmlElement"/> represents a valid XML snippet of <see cref="SingleSignOnService"/>; otherwise, false.</returns>
    public static new bool IsValid(XmlElement xmlElement)
    {
      // The comparison is exact and case-sensitive in the metadata namespace.
      return xmlElement.LocalName.Equals("SingleSignOnService") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
    }
  }
}
