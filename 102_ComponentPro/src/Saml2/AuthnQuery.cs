using System;
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// Specifies a request for authentication information about a subject.
  /// </summary>
  public class AuthnQuery : SubjectQuery
  {
    private RequestedAuthnContext _requestedAuthnContext = null;
    private string _sessionIndex = null;

    /// <summary>
    /// Initializes a new instance of the AuthnQuery class.
    /// </summary>
    public AuthnQuery()
      : base()
    { }

    /// <summary>
    /// Initializes a new instance of the AuthnQuery class.
    /// </summary>
    /// <param name="xmlElement">XML fragment that a source is loaded from.</param>
    /// <exception cref="SamlException">
    /// xmlElement is not an AuthnQuery.
    /// </exception>
    public AuthnQuery(XmlElement xmlElement)
      : base(xmlElement)
    {
      if (!IsValid(xmlElement))
        throw new SamlException(SamlExceptionStatus.XmlIsNotAnAuthenticationQuery);

      // The session index stays null when the attribute is absent.
      this._sessionIndex = XmlUtil.GetAttribute(xmlElement, "SessionIndex");

      foreach (XmlNode node in xmlElement.ChildNodes)
      {
        if (node is XmlElement)
        {
          XmlElement childElement = (XmlElement)node;
          if (RequestedAuthnContext.IsValid(childElement))
          {
            // If several RequestedAuthnContext children appear, only the last is kept.
            _requestedAuthnContext = new RequestedAuthnContext(childElement);
          }
        }
      }
    }

    /// <summary>
    /// Inherited by derived classes. Returns a new PrefixSignedXml instance.
    /// </summary>
    /// <returns>Signed XML instance.</returns>
    protected override global::ComponentPro.Saml.PrefixSignedXml CreateSignedXml()
    {
      // The document is built on first use and reused, so later edits are not picked up once it is
      // cached.
      if (_document == null)
      {
        var xmlElement = GetXml();
        _document = xmlElement.OwnerDocument;
      }
      return new CustomSignedXml(_document);
    }

    /// <summary>
    /// Determines if the XML is a valid AuthnQuery.
    /// </summary>
    /// <param name="xmlElement">XmlElement to check.</param>
    /// <returns>True if the given Xml is a AuthnQuery, otherwise
    /// false.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      return (xmlElement.LocalName.Equals("AuthnQuery")) &&
             (xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol"));
    }

    /// <summary>
    /// This method returns an XmlElement which represents this instance of AuthnQuery. 
    /// </summary>
    /// <param name="xmlDocument">Instance of XmlDocument class.</param>
    /// <returns>XmlElement which represents this instance of AuthnQuery.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      // This method returns an XmlElement which represents this instance of AuthnQuery
      XmlElement xmlElement = xmlDocument.CreateElement("samlp",
        "AuthnQuery", "urn:oasis:names:tc:SAML:2.0:protocol");
      // Base members are written before the session index and child context.
      UpdateXml(xmlElement);

      // An empty session index is omitted rather than written as an empty attribute.
      if (!string.IsNullOrEmpty(_sessionIndex))
        xmlElement.SetAttribute("SessionIndex", this._sessionIndex);

      if (_requestedAuthnContext != null)
      {
        xmlElement.AppendChild(_requestedAuthnContext.GetXml(xmlDocument));
      }
      
      return xmlElement;
    }

    /// <summary>
    /// Contains the authentication context requested.
    /// </summary>
    public RequestedAuthnContext RequestedAuthnContext
    {
      get { return _requestedAuthnContext; }
      set { _requestedAuthnContext = value; }
    }

    /// <summary>
    /// Specificies a session index that applies to the subject.
    /// </summary>
    public string SessionIndex
    {
      get { return this._sessionIndex; }
      set { this._sessionIndex = value; }
    }
  }
}
