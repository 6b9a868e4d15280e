using System;
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// Contains an XML document assists the relying party in interpreting the authentication statement.
  /// </summary>
  public class AuthnContextDecl : SamlObject
  {
    private string _declaration;

    /// <summary>
    /// Initializes a new instance of the AuthnContextDecl class.
    /// </summary>
    public AuthnContextDecl()
      : base(null)
    { }

    /// <summary>
    /// Initializes a new instance of the AuthnContextDecl class.
    /// </summary>
    /// <param name="declaration">Authentication context declaration.</param>
    public AuthnContextDecl(string declaration)
      : base(null)
    {
      _declaration = declaration;
    }

    /// <summary>
    /// Initializes a new instance of the AuthnContextDecl class.
    /// </summary>
    /// <param name="xmlElement">XML fragment that a source is loaded from.</param>
    /// <exception cref="SamlException">
    /// xmlElement is not an AuthnContextDecl.
    /// </exception>
    public AuthnContextDecl(XmlElement xmlElement)
      : base(xmlElement)
    {
      if (!IsValid(xmlElement))
        throw new SamlException(SamlExceptionStatus.XmlIsNotAnAuthnContextDecl);

      // Literal markup is kept as XML and escaped text is decoded, so both entity-escaped and literal
      // XML contents become the same string.
      _declaration = xmlElement.SelectSingleNode("*") != null ? xmlElement.InnerXml : xmlElement.InnerText;
    }

    /// <summary>
    /// Determines if the XML is a valid AuthnContextDecl.
    /// </summary>
    /// <param name="xmlElement">XmlElement to check.</param>
    /// <returns>True if the given Xml is a AuthnContextDecl, otherwise
    /// false.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      return (xmlElement.LocalName.Equals("AuthnContextDecl")) &&
             (xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion"));
    }

    /// <summary>
    /// This method returns an XmlElement which represents this instance of AuthnContextDecl. 
    /// </summary>
    /// <param name="xmlDocument">Instance of XmlDocument class.</param>
    /// <returns>XmlElement which represents this instance of AuthnContextDecl.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      // This method returns an XmlElement which represents this instance of AuthnContextDecl
      XmlElement xmlElement = xmlDocument.CreateElement("saml",
        "AuthnContextDecl", "urn:oasis:names:tc:SAML:2.0:assertion");

      // Null or empty declarations produce an empty element.
      if(!String.IsNullOrEmpty(_declaration))
      {
        // Check if it is XML
        try
        {
          // If the text parses as XML, its root is imported as real markup; otherwise the catch
          // below writes it as plain text.
          XmlDocument temp = XmlUtil.LoadXmlDocument(_declaration);
            
            xmlElement.AppendChild(xmlDocument.ImportNode(temp.DocumentElement, true));

        }catch(SamlException)
        {
          // SamlExceptions propagate, and only other parse failures fall back to text.
          throw;
        }catch(Exception)
        {
          xmlElement.AppendChild(xmlDocument.CreateTextNode(_declaration));
        }
      }
      return xmlElement;
    }

    /// <summary>
    /// The authentication context declaration.
    /// </summary>
    public string Declaration
    {
      get { return _declaration; }
      set { _declaration = value; }
    }
  }
}
