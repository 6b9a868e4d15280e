using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// Contains The URN string of the URI to be used as the reference in the AuthnContextDeclRef.
  /// </summary>
  public class AuthnContextDeclRef : SamlObject
  {
    private string _uri;

    /// <summary>
    /// Initializes a new instance of the AuthnContextDeclRef class.
    /// </summary>
    public AuthnContextDeclRef()
      : base(null)
    { }

    /// <summary>
    /// Initializes a new instance of the AuthnContextDeclRef class.
    /// </summary>
    /// <param name="uri">URN for string representation of a URI reference.</param>
    public AuthnContextDeclRef(string uri)
      : base(null)
    {
      _uri = uri;
    }

    /// <summary>
    /// Initializes a new instance of the AuthnContextDeclRef class.
    /// </summary>
    /// <param name="xmlElement">XML fragment that a source is loaded from.</param>
    /// <exception cref="SamlException">
    /// xmlElement is not an AuthnContextDeclRef.
    /// </exception>
    public AuthnContextDeclRef(XmlElement xmlElement)
      : base(xmlElement)
    {
      if (!IsValid(xmlElement))
        throw new SamlException(SamlExceptionStatus.XmlIsNotAnAuthnContextDeclRef);

      // Whitespace around the reference is trimmed on load.
      _uri = xmlElement.InnerText.Trim();
    }

    /// <summary>
    /// Determines if the XML is a valid AuthnContextDeclRef.
    /// </summary>
    /// <param name="xmlElement">XmlElement to check.</param>
    /// <returns>True if the given Xml is a AuthnContextDeclRef, otherwise
    /// false.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      return (xmlElement.LocalName.Equals("AuthnContextDeclRef")) &&
             (xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion"));
    }

    /// <summary>
    /// This method returns an XmlElement which represents this instance of AuthnContextDeclRef. 
    /// </summary>
    /// <param name="xmlDocument">Instance of XmlDocument class.</param>
    /// <returns>XmlElement which represents this instance of AuthnContextDeclRef.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      // This method returns an XmlElement which represents this instance of AuthnContextDeclRef
      XmlElement xmlElement = xmlDocument.CreateElement("saml",
        "AuthnContextDeclRef", "urn:oasis:names:tc:SAML:2.0:assertion");

      // Writes the reference as escaped text; a null value gives an empty element.
      xmlElement.AppendChild(xmlDocument.CreateTextNode(_uri));
      return xmlElement;
    }

    /// <summary>
    /// The URN string of the URI to be used as the reference in the AuthnContextDeclRef.
    /// </summary>
    public string Uri
    {
      get { return _uri; }
      set { _uri = value; }
    }
  }
}
