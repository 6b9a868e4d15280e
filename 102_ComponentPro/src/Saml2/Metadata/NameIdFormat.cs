using System;

using XmlDocument = System.Xml.XmlDocument;
using XmlElement = System.Xml.XmlElement;
using System.Security.Cryptography;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
  /// <summary>
  /// Represents the SAML-defined Metadata extension type SAML <see cref="NameIdFormat"/>.
  /// </summary>
  public class NameIdFormat : SamlObject
  {
    private string format;

    /// <summary>
    /// Initializes an instance of <see cref="NameIdFormat"/> with an <see cref="XmlElement"/>.
    /// </summary>
    /// <param name="xmlElement"><see cref="XmlElement"/> that contains the SAML XML snippet of <see cref="NameIdFormat"/>.</param>
    public NameIdFormat(XmlElement xmlElement)
      : base(xmlElement)
    {
      // The element is validated before its text is read, so a wrong element never sets the
      // format.
      if (!IsValid(xmlElement))
        throw new SamlException(SamlExceptionStatus.XmlIsNotANameIdFormat);
      // The text is trimmed, so surrounding whitespace in the XML is not kept in the format.
      format = xmlElement.InnerText.Trim();
    }

    /// <summary>
    /// Initializes an instance of <see cref="NameIdFormat"/>.
    /// </summary>
    public NameIdFormat() : base(null)
    {
    }

    /// <summary>
    /// Initializes an instance of <see cref="NameIdFormat"/> with a URI string.
    /// </summary>
    /// <param name="format">A URI string.</param>
    public NameIdFormat(string format)
      : base(null)
    {
      // The value is stored without any check that it is a URI.
      this.format = format;
    }

    /// <summary>
    /// Determines whether an <see cref="XmlElement"/> contains a valid SAML XML snippet of <see cref="NameIdFormat"/>.
    /// </summary>
    /// <param name="xmlElement"><see cref="XmlElement"/> whose XML snippet is to be determined.</param>
    /// <returns>true if the <see cref="XmlElement"/> represents a valid XML snippet of <see cref="NameIdFormat"/>; otherwise, false.</returns>
    public static new bool IsValid(XmlElement xmlElement)
    {
      // This requires the exact case "NameIDFormat" in the metadata namespace. Any other prefix
      // binding to that namespace is accepted.
      return xmlElement.LocalName.Equals("NameIDFormat") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata");
    }

    /// <summary>
    /// Gets the XML snippet corresponding to this <see cref="NameIdFormat"/>.
    /// </summary>
    /// <param name="xmlDocument">The <see cref="XmlDocument"/> for creating the XML element.</param>
    /// <returns>The XML element corresponding to this <see cref="NameIdFormat"/>.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      var xmlElement = xmlDocument.CreateElement("md", "NameIDFormat", "urn:oasis:names:tc:SAML:2.0:metadata");
      // A null format adds a text node with no content, so the element is written empty.
      xmlElement.AppendChild(xmlDocument.CreateTextNode(format));
      return xmlElement;
    }

    /// <summary>
    /// Gets or sets format.
    /// </summary>
    public string Format
    {
      get { return format; }
      set { format = value; }
    }

  }
}
