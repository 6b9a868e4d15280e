using System;

using XmlDocument = System.Xml.XmlDocument;
using XmlElement = System.Xml.XmlElement;
using System.Security.Cryptography;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
  /// <summary>
  /// Represents the SAML-defined Metadata extension type SAML <see cref="ServiceName"/>.
  /// </summary>
  public class ServiceName : SamlObject
  {
    /// <summary>
    /// This is null after the parameterless constructor until Name is assigned.
    /// </summary>
    private LocalizedString name;

    /// <summary>
    /// Initializes an instance of <see cref="ServiceName"/> with an <see cref="XmlElement"/>.
    /// </summary>
    /// <param name="xmlElement"><see cref="XmlElement"/> that contains the SAML XML snippet of <see cref="ServiceName"/>.</param>
    public ServiceName(XmlElement xmlElement)
      : base(xmlElement)
    {
      // The element is validated before its text and language are copied.
      if (!IsValid(xmlElement))
        throw new SamlException(SamlExceptionStatus.XmlIsNotAServiceName);
      name = new LocalizedString(xmlElement);
    }

    /// <summary>
    /// Initializes an instance of <see cref="ServiceName"/>.
    /// </summary>
    public ServiceName() : base(null)
    {
    }

    /// <summary>
    /// Initializes an instance of <see cref="ServiceName"/> with a name and language.
    /// </summary>
    /// <param name="name">A name.</param>
    /// <param name="language">The language.</param>
    public ServiceName(string name, string language)
      : base(null)
    {
      // "this." is needed here because the parameter hides the field of the same name.
      this.name = new LocalizedString(name, language);
    }

    /// <summary>
    /// Determines whether an <see cref="XmlElement"/> contains a valid SAML XML snippet of <see cref="ServiceName"/>.
    /// </summary>
    /// <param name="xmlElement"><see cref="XmlElement"/> whose XML snippet is to be determined.</param>
    /// <returns>true if the <see cref="XmlElement"/> represents a valid XML snippet of <see cref="ServiceName"/>; otherwise, false.</returns>
    public static new bool IsValid(XmlElement xmlElement)
    {
      // The local name and the metadata namespace must both match exactly.
      return xmlElement.LocalName.Equals("ServiceName") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
    }

    /// <summary>
    /// Gets the XML snippet corresponding to this <see cref="ServiceName"/>.
    /// </summary>
    /// <param name="xmlDocument">The <see cref="XmlDocument"/> for creating the XML element.</param>
    /// <returns>The XML element corresponding to this <see cref="ServiceName"/>.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      var xmlElement = xmlDocument.CreateElement("md", "ServiceName", "urn:oasis:names:tc:SAML:2.0:metadata");
      // Name must be set before calling this. A null name throws here.
      name.WriteXmlTo(xmlElement);
      return xmlElement;
    }

    /// <summary>
    /// Gets or sets name.
    /// </summary>
    public LocalizedString Name
    {
      get { return name; }
      set { name = value; }
    }

  }
}
