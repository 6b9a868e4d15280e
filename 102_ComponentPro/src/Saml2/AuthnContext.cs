using System;
using System.Collections.Generic;
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// Specifies the method the assertion subject was authenticated by.
  /// At least one of the three authentication-context type declarations must be present in the context.
  /// </summary>
  /// <remarks>If more than one is present the class reference must take precedence, followed by the declaration and
  /// finally the declaration reference. In the schema, the declaration types are all mixed together.</remarks>
  public class AuthnContext : SamlObject
  {
    private AuthnContextClassRef _authnContextClassRef = null;
    private IList<AuthenticatingAuthority> _authenticatingAuthorities = new List<AuthenticatingAuthority>();
    private AuthnContextDecl _authnContextDecl = null;
    private AuthnContextDeclRef _authnContextDeclRef = null;

    /// <summary>
    /// Initializes a new instance of the AuthnContext class.
    /// </summary>
    public AuthnContext()
      : base(null)
    { }

    /// <summary>
    /// Initializes a new instance of the AuthnContext class.
    /// </summary>
    /// <param name="xmlElement">XML fragment that a source is loaded from.</param>
    /// <exception cref="SamlException">
    /// xmlElement is not an AuthnContext.
    /// </exception>
    public AuthnContext(XmlElement xmlElement)
      : base(xmlElement)
    {
      if (!IsValid(xmlElement))
        throw new SamlException(SamlExceptionStatus.XmlIsNotAnAuthenticationContext);

      // When one kind of child appears more than once, the last occurrence wins for the class
      // reference and both declaration kinds; authenticating authorities accumulate.
      foreach (XmlNode node in xmlElement.ChildNodes)
      {
        if (node is XmlElement)
        {
          XmlElement childElement = (XmlElement)node;
          // The class reference is tested first, but each child matches at most one branch, so the
          // order of the tests does not change the result.
          if (AuthnContextClassRef.IsValid(childElement))
          {
            _authnContextClassRef = new AuthnContextClassRef(childElement);
          }
          else if (AuthnContextDecl.IsValid(childElement))
          {
            _authnContextDecl = new AuthnContextDecl(childElement);
          }
          else if (AuthnContextDeclRef.IsValid(childElement))
          {
            _authnContextDeclRef = new AuthnContextDeclRef(childElement);
          }
          else if (AuthenticatingAuthority.IsValid(childElement))
          {
            _authenticatingAuthorities.Add(new AuthenticatingAuthority(childElement));
          }
        }
      }
    }

    /// <summary>
    /// Determines if the XML is a valid AuthnContext.
    /// </summary>
    /// <param name="xmlElement">XmlElement to check.</param>
    /// <returns>True if the given Xml is a AuthnContext, otherwise
    /// false.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      return (xmlElement.LocalName.Equals("AuthnContext")) &&
             (xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion"));
    }

    /// <summary>
    /// This method returns an XmlElement which represents this instance of AuthnContext. 
    /// </summary>
    /// <param name="xmlDocument">Instance of XmlDocument class.</param>
    /// <returns>XmlElement which represents this instance of AuthnContext.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      // This method returns an XmlElement which represents this instance of AuthnContext
      XmlElement xmlElement = xmlDocument.CreateElement("saml",
        "AuthnContext", "urn:oasis:names:tc:SAML:2.0:assertion");

      // The output order is class reference, declaration, declaration reference, then authorities,
      // whatever order the source used.
      if (_authnContextClassRef != null)
      {
        xmlElement.AppendChild(_authnContextClassRef.GetXml(xmlDocument));
      }

      if (_authnContextDecl != null)
      {
        xmlElement.AppendChild(_authnContextDecl.GetXml(xmlDocument));
      }

      if (_authnContextDeclRef != null)
      {
        xmlElement.AppendChild(_authnContextDeclRef.GetXml(xmlDocument));
      }

      // Setting the authority list to null makes this loop throw.
      foreach (AuthenticatingAuthority element in _authenticatingAuthorities)
      {
        xmlElement.AppendChild(element.GetXml(xmlDocument));
      }

      return xmlElement;
    }

    /// <summary>
    /// Collection of authenticating authorities included the actor URIs in the ASs 
    /// Response by the AssertingParty.
    /// </summary>
    public IList<AuthenticatingAuthority> AuthenticatingAuthorities
    {
      get { return _authenticatingAuthorities; }
      set { _authenticatingAuthorities = value; }
    }

    /// <summary>
    /// A URI reference that identifies an authentication context class that describes the 
    /// authentication method information in the statement.
    /// </summary>
    public AuthnContextClassRef AuthnContextClassRef
    {
      get { return _authnContextClassRef; }
      set { _authnContextClassRef = value; }
    }

    /// <summary>
    /// An XML document that assists the relying party in interpreting the authentication statement. This is an 
    /// extension point in the schema and is discouraged in favor of either or both of the other context 
    /// declaration types.
    /// </summary>
    public AuthnContextDecl AuthnContextDecl
    {
      get { return _authnContextDecl; }
      set { _authnContextDecl = value; }
    }

    /// <summary>
    /// A URI reference that identifies an authentication context declaration that defines the method by which
    /// authentication information may be obtained from an authenticating authority.
    /// </summary>
    public AuthnContextDeclRef AuthnContextDeclRef
    {
      get { return _authnContextDeclRef; }
      set { _authnContextDeclRef = value; }
    }
  }
}
