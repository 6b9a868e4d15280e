using System;
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// Authenticating authorities included the actor URIs in the ASs Response by the AssertingParty.
  /// </summary>
  public class AuthenticatingAuthority : SamlObject
  {
    private string _uri;

    /// <summary>
    /// Initializes a new instance of the AuthenticatingAuthority class.
    /// </summary>
    public AuthenticatingAuthority()
      : base(null)
    { }

    /// <summary>
    /// Initializes a new instance of the AuthenticatingAuthority class.
    /// </summary>
    /// <param name="uri">URI that indicates the SamlObject authority.</param>
    public AuthenticatingAuthority(string uri)
      : base(null)
    {
      _uri = uri;
    }

    /// <summary>
    /// Initializes a new instance of the AuthenticatingAuthority class.
    /// </summary>
    /// <param name="xmlElement">XML fragment that a source is loaded from.</param>
    /// <exception cref="SamlException">
    /// xmlElement is not an AuthenticatingAuthority.
    /// </exception>
    public AuthenticatingAuthority(XmlElement xmlElement)
      : base(xmlElement)
    {
      if (!IsValid(xmlElement))
        throw new SamlException(SamlExceptionStatus.XmlIsNotAnAuthenticatingAuthority);

      // The inner text is trimmed, so whitespace around the URI is not kept.
      _uri = xmlElement.InnerText.Trim();
    }

    /// <summary>
    /// Determines if the XML is a valid AuthenticatingAuthority.
    /// </summary>
    /// <param name="xmlElement">XmlElement to check.</param>
    /// <returns>True if the given Xml is a AuthenticatingAuthority, otherwise
    /// false.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      // Checked against the assertion namespace even though the file sits under Protocols.
      return (xmlElement.LocalName.Equals("AuthenticatingAuthority")) &&
             (xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion"));
    }

    /// <summary>
    /// This method returns an XmlElement which represents this instance of AuthenticatingAuthority. 
    /// </summary>
    /// <param name="xmlDocument">Instance of XmlDocument class.</param>
    /// <returns>XmlElement which represents this instance of AuthenticatingAuthority.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      // This method returns an XmlElement which represents this instance of AuthenticatingAuthority
      XmlElement xmlElement = xmlDocument.CreateElement("saml",
        "AuthenticatingAuthority", "urn:oasis:names:tc:SAML:2.0:assertion");

      // Writes the URI as escaped text; a null URI gives an empty element.
      xmlElement.AppendChild(xmlDocument.CreateTextNode(_uri));

      return xmlElement;
    }

    /// <summary>
    /// The reference to the AuthenticatingAuthority.
    /// </summary>
    public string Uri
    {
      get { return _uri; }
      set { _uri = value; }
    }
  }
}
