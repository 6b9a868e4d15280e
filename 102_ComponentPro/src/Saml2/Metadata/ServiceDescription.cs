using System;

using XmlDocument = System.Xml.XmlDocument;
using XmlElement = System.Xml.XmlElement;
using System.Security.Cryptography;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
  /// <summary>
  /// Represents the SAML-defined Metadata extension type SAML <see cref="ServiceDescription"/>.
  /// </summary>
  public class ServiceDescription : SamlObject
  {
    private LocalizedString desc;

    /// <summary>
    /// Initializes an instance of <see cref="ServiceDescription"/> with an <see cref="XmlElement"/>.
    /// </summary>
    /// <param name="xmlElement"><see cref="XmlElement"/> that contains the SAML XML snippet of <see cref="ServiceDescription"/>.</param>
    public ServiceDescription(XmlElement xmlElement)
      : base(xmlElement)
    {
      // The element is checked before the text and language are read, so the description stays
      // unset on failure.
      if (!IsValid(xmlElement))
        throw new SamlException(SamlExceptionStatus.XmlIsNotAServiceDescription);
      // This reads the trimmed text and the xml:lang of the element itself.
      desc = new LocalizedString(xmlElement);
    }

    /// <summary>
    /// Initializes an instance of <see cref="ServiceDescription"/>.
    /// </summary>
    public ServiceDescription() : base(null)
    {
    }

    /// <summary>
    /// Initializes an instance of <see cref="ServiceDescription"/> with a name and language.
    /// </summary>
    /// <param name="name">A name.</param>
    /// <param name="language">The language.</param>
    public ServiceDescription(string name, string language)
      : base(null)
    {
      // The parameter is named "name" but holds the description text.
      desc = new LocalizedString(name, language);
    }

    /// <summary>
    /// Determines whether an <see cref="XmlElement"/> contains a valid SAML XML snippet of <see cref="ServiceDescription"/>.
    /// </summary>
    /// <param name="xmlElement"><see cref="XmlElement"/> whose XML snippet is to be determined.</param>
    /// <returns>true if the <see cref="XmlElement"/> represents a valid XML snippet of <see cref="ServiceDescription"/>; otherwise, false.</returns>
    public static new bool IsValid(XmlElement xmlElement)
    {
      // The local name and the metadata namespace must both match exactly.
      return xmlElement.LocalName.Equals("ServiceDescription") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
    }

    /// <summary>
    /// Gets the XML snippet corresponding to this <see cref="ServiceDescription"/>.
    /// </summary>
    /// <param name="xmlDocument">The <see cref="XmlDocument"/> for creating the XML element.</param>
    /// <returns>The XML element corresponding to this <see cref="ServiceDescription"/>.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      var xmlElement = xmlDocument.CreateElement("md", "ServiceDescription", "urn:oasis:names:tc:SAML:2.0:metadata");
      // The description must be set first. After the parameterless constructor, desc is null and
      // this line throws.
      desc.WriteXmlTo(xmlElement);
      return xmlElement;
    }

    /// <summary>
    /// Gets or sets description.
    /// </summary>
    public LocalizedString Description
    {
      get { return desc; }
      set { desc = value; }
    }
  }
}
