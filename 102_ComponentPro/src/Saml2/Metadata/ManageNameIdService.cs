using System;

using XmlDocument = System.Xml.XmlDocument;
using XmlElement = System.Xml.XmlElement;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
  /// <summary>
  /// Represents the SAML-defined metadata type SAML <see cref="ManageNameIdService"/>.
  /// </summary>
  public class ManageNameIdService : Endpoint
  {

    /// <summary>
    /// Initializes an instance of <see cref="ManageNameIdService"/> with an <see cref="XmlElement"/>.
    /// </summary>
    /// <param name="xmlElement"><see cref="XmlElement"/> that contains the SAML XML snippet of <see cref="ManageNameIdService"/>.</param>
    public ManageNameIdService(XmlElement xmlElement)
      : base(xmlElement)
    {
      // The base constructor reads the endpoint attributes before this check, so a wrong element
      // fails only after base parsing has run.
      if (!IsValid(xmlElement))
        throw new SamlException(SamlExceptionStatus.XmlIsNotAManageNameIdService);
    }

    /// <summary>
    /// Initializes an instance of <see cref="ManageNameIdService"/>.
    /// </summary>
    public ManageNameIdService()
    {
    }

    /// <summary>
    /// Initializes an instance of <see cref="ManageNameIdService"/> with binding, location and ResponseLocation.
    /// </summary>
    /// <param name="binding">The binding.</param>
    /// <param name="location">The location.</param>
    /// <param name="responseLocation">The ResponseLocation.</param>
    public ManageNameIdService(string binding, string location, string responseLocation)
      : base(binding, location, responseLocation)
    {
    }

    /// <summary>
    /// Gets the XML snippet corresponding to this <see cref="ManageNameIdService"/>.
    /// </summary>
    /// <param name="xmlDocument">The <see cref="XmlDocument"/> for creating the XML element.</param>
    /// <returns>The XML element corresponding to this <see cref="ManageNameIdService"/>.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      // The element is created in the metadata namespace with the "md" prefix, matching the name
      // and namespace that IsValid requires, so the output parses back.
      var xmlElement = xmlDocument.CreateElement("md", "ManageNameIDService", "urn:oasis:names:tc:SAML:2.0:metadata");
      UpdateXml(xmlElement);
      return xmlElement;
    }

    /// <summary>
    /// Determines whether an <see cref="XmlElement"/> contains a valid SAML XML snippet of <see cref="ManageNameIdService"/>.
    /// </summary>
    /// <param name="xmlElement"><see cref="XmlElement"/> whose XML snippet is to be determined.</param>
    /// <returns>true if the <see cref="XmlElement"/> represents a valid XML snippet of <see cref="ManageNameIdService"/>; otherwise, false.</returns>
    public static new bool IsValid(XmlElement xmlElement)
    {
      // The local name is compared case-sensitively and must be "ManageNameIDService" with a
      // capital "ID". The namespace must also match exactly.
      return xmlElement.LocalName.Equals("ManageNameIDService") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
    }
  }
}
