using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// The URN string of the URI of the authentication context reference.
  /// </summary>
  public class AuthnContextClassRef : SamlObject
  {
    private string _uri;

    /// <summary>
    /// Initializes a new instance of the AuthnContextClassRef class.
    /// </summary>
    public AuthnContextClassRef()
      : base(null)
    { }

    /// <summary>
    /// Initializes a new instance of the AuthnContextClassRef class.
    /// </summary>
    /// <param name="uri">URN for string representation of a URI reference.</param>
    public AuthnContextClassRef(string uri)
      : base(null)
    {
      _uri = uri;
    }

    /// <summary>
    /// Initializes a new instance of the AuthnContextClassRef class.
    /// </summary>
    /// <param name="xmlElement">XML fragment that a source is loaded from.</param>
    /// <exception cref="SamlException">
    /// xmlElement is not an AuthnContextClassRef.
    /// </exception>
    public AuthnContextClassRef(XmlElement xmlElement)
      : base(xmlElement)
    {
      if (!IsValid(xmlElement))
        throw new SamlException(SamlExceptionStatus.XmlIsNotAnAuthnContextClassRef);

      // Stores the trimmed text content; child markup contributes only its text.
      _uri = xmlElement.InnerText.Trim();
    }

    /// <summary>
    /// Determines if the XML is a valid AuthnContextClassRef.
    /// </summary>
    /// <param name="xmlElement">XmlElement to check.</param>
    /// <returns>True if the given Xml is a AuthnContextClassRef, otherwise
    /// false.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      return (xmlElement.LocalName.Equals("AuthnContextClassRef")) &&
             (xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion"));
    }

    /// <summary>
    /// This method returns an XmlElement which represents this instance of AuthnContextClassRef. 
    /// </summary>
    /// <param name="xmlDocument">Instance of XmlDocument class.</param>
    /// <returns>XmlElement which represents this instance of AuthnContextClassRef.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      // This method returns an XmlElement which represents this instance of AuthnContextClassRef
      XmlElement xmlElement = xmlDocument.CreateElement("saml",
        "AuthnContextClassRef", "urn:oasis:names:tc:SAML:2.0:assertion");

      // A null URI yields an empty element rather than an error.
      xmlElement.AppendChild(xmlDocument.CreateTextNode(_uri));
      return xmlElement;
    }

    /// <summary>
    /// The URN string of the URI of the authentication context reference.
    /// </summary>
    public string Uri
    {
      get { return _uri; }
      set { _uri = value; }
    }
  }
}
