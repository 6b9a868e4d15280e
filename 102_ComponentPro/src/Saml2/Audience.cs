using System;
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// A URI reference that identifies an intended audience.
  /// </summary>
  public class Audience : SamlObject
  {
    private string _uri;

    /// <summary>
    /// Initializes a new instance of the Audience class.
    /// </summary>
    public Audience()
      : base(null)
    { }

    /// <summary>
    /// Initializes a new instance of the Audience class.
    /// </summary>
    /// <param name="uri">The Audience reference. </param>
    public Audience(string uri)
      : base(null)
    {
      _uri = uri;
    }

    /// <summary>
    /// Initializes a new instance of the Audience class.
    /// </summary>
    /// <param name="xmlElement">XML fragment that a source is loaded from.</param>
    /// <exception cref="SamlException">
    /// xmlElement is not an Audience.
    /// </exception>
    public Audience(XmlElement xmlElement)
      : base(xmlElement)
    {
      if (!IsValid(xmlElement))
        throw new SamlException(SamlExceptionStatus.XmlIsNotAnAudience);

      // Surrounding whitespace is trimmed, so the URI stored can differ from the raw text.
      _uri = xmlElement.InnerText.Trim();
    }

    /// <summary>
    /// Determines if the XML is a valid Audience.
    /// </summary>
    /// <param name="xmlElement">XmlElement to check.</param>
    /// <returns>True if the given Xml is a Audience, otherwise
    /// false.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      return (xmlElement.LocalName.Equals("Audience")) &&
             (xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion"));
    }

    /// <summary>
    /// This method returns an XmlElement which represents this instance of Audience. 
    /// </summary>
    /// <param name="xmlDocument">Instance of XmlDocument class.</param>
    /// <returns>XmlElement which represents this instance of Audience.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      // This method returns an XmlElement which represents this instance of Audience
      XmlElement xmlElement = xmlDocument.CreateElement("saml",
        "Audience", "urn:oasis:names:tc:SAML:2.0:assertion");

      // A null URI produces an empty text node, and therefore an empty Audience element.
      xmlElement.AppendChild(xmlDocument.CreateTextNode(_uri));

      return xmlElement;
    }

    /// <summary>
    /// The reference to the Audience.
    /// </summary>
    public string Uri
    {
      get { return _uri; }
      set { _uri = value; }
    }
  }
}
