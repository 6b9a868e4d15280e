/*
 * Holds the text of a SAML 2.0 protocol SessionIndex element. The value can start empty, come from
 * a string, or be parsed from XML once the element's name and namespace have been checked. GetXml
 * writes it back as a samlp-prefixed element that holds that text.
 */
using System;
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// The index of a session at the session authority, named in a logout request.
  /// </summary>
  public class SessionIndex : SamlObject
  {
    private string _value;

    public SessionIndex()
      : base(null)
    { }

    public SessionIndex(string value)
      : base(null)
    {
      _value = value;
    }

    public SessionIndex(XmlElement xmlElement)
      : base(xmlElement)
    {
      if (!IsValid(xmlElement))
        throw new SamlException(SamlExceptionStatus.XmlIsNotASessionIndex);

      // Whitespace around the text is trimmed on parse, so parsing and then calling GetXml drops
      // it from the output.
      _value = xmlElement.InnerText.Trim();
    }

    public static bool IsValid(XmlElement xmlElement)
    {
      return (xmlElement.LocalName.Equals("SessionIndex")) &&
             (xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol"));
    }

    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      XmlElement xmlElement = xmlDocument.CreateElement("samlp",
        "SessionIndex", "urn:oasis:names:tc:SAML:2.0:protocol");
      xmlElement.AppendChild(xmlDocument.CreateTextNode(_value));
      return xmlElement;
    }

    public string Value
    {
      get { return _value; }
      set { _value = value; }
    }
  }
}
