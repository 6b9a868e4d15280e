using ComponentPro.Saml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// Specifies the authentication context requirements of authentication statements returned in response to a request or query.
  /// </summary>
  public class RequestedAuthnContext : SamlObject
  {
    #region attributes

    /// <summary>
    /// An untyped list; only class refs and decl refs are serialized, and anything else is silently
    /// dropped.
    /// </summary>
    private IList _authenticationContexts;
    private string _comparison;

    #endregion

    #region constructors

    /// <summary>
    /// Constructs an instance of <see cref="RequestedAuthnContext"/>.
    /// </summary>
    public RequestedAuthnContext()
      : base(null)
    {
      _authenticationContexts = new ArrayList();
    }

    /// <summary>
    /// Constructs an instance of <see cref="RequestedAuthnContext"/> from an XML element.
    /// </summary>
    /// <param name="xmlElement">The XML representation of the requested authentication context.</param>
    public RequestedAuthnContext(XmlElement xmlElement)
      : base(xmlElement)
    {
      // This constructor does no element check, so any element is accepted and read.
      _authenticationContexts = new ArrayList();
      _comparison = XmlUtil.GetStringAttribute(xmlElement, "Comparison");

      foreach (XmlNode node in xmlElement.ChildNodes)
      {
        if (node is XmlElement)
        {
          XmlElement element = (XmlElement)node;
          // Class and decl refs share one list and keep their document order.
          if (AuthnContextClassRef.IsValid(element))
          {
            _authenticationContexts.Add(new AuthnContextClassRef(element));
          }
          else if (AuthnContextDeclRef.IsValid(element))
          {
            _authenticationContexts.Add(new AuthnContextDeclRef(element));
          }
        }
      }
    }

    #endregion

    #region methods

    /// <summary>
    /// Determines whether a given XML element is a valid representation of a requested authentication context or not.
    /// </summary>
    /// <param name="xmlElement">The XML element.</param>
    /// <returns>Returns true if it is valid or false otherwise.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      return xmlElement.LocalName.Equals("RequestedAuthnContext")
        && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
    }

    /// <summary>
    /// Returns the XML representation of this requested authentication context.
    /// </summary>
    /// <param name="xmlDocument">The XML document for which the representation is constructed.</param>
    /// <returns>The XML element representing this requested authentication context.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      XmlElement xmlElement = xmlDocument.CreateElement(
        "samlp",
        "RequestedAuthnContext",
        "urn:oasis:names:tc:SAML:2.0:protocol");

      // A null or empty Comparison is left out of the output.
      if (!string.IsNullOrEmpty(_comparison))
      {
        xmlElement.SetAttribute("Comparison", _comparison);
      }

      // The original mix and order of class and decl refs is kept on output.
      foreach (object o in _authenticationContexts)
      {
        if (o is AuthnContextClassRef)
        {
          xmlElement.AppendChild(((AuthnContextClassRef)o).GetXml(xmlDocument));
        }
        else if (o is AuthnContextDeclRef)
        {
          xmlElement.AppendChild(((AuthnContextDeclRef)o).GetXml(xmlDocument));
        }
      }

      return xmlElement;
    }

    /// <summary>
    /// Gets the string array form of authentication contexts.
    /// </summary>
    /// <returns>The unique identifiers of the authentication contexts.</returns>
    public string[] GetAuthenticationContextsURIs()
    {
      // Only class ref URIs are collected; decl refs are skipped, so a list holding only decl refs
      // gives an empty array.
      List<string> list = new List<string>();
      AuthnContextClassRef classRef;

      // This reads the property, so a list assigned through the setter is the one read.
      foreach (object o in AuthenticationContexts)
      {
        classRef = o as AuthnContextClassRef;
        if (classRef != null)
        {
          list.Add(classRef.Uri);
        }
      }

      return list.ToArray();
    }

    #endregion

    #region properties

    /// <summary>
    /// Gets/sets the collection of acceptable authentication contexts.
    /// </summary>
    public IList AuthenticationContexts
    {
      get { return _authenticationContexts; }
      // Assigning null makes GetXml and GetAuthenticationContextsURIs fail.
      set { _authenticationContexts = value; }
    }

    /// <summary>
    /// Gets/sets how the authentication context must be matched against authentication
    /// context statements in the assertion.
    /// </summary>
    public string Comparison
    {
      get { return _comparison; }
      set { _comparison = value; }
    }

    #endregion
  }
}
