using System;
using System.Collections.Generic;
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// It consists of a list of Audiences one of which is "expected" to access the information. It is still possible
  /// for a recipient not on this list to access the information, but the sender disclaims any responsibility.
  /// </summary>
  public class AudienceRestriction : Condition
  {
    private IList<Audience> _audiences = new List<Audience>();

    /// <summary>
    /// Initializes a new instance of the AudienceRestriction class.
    /// </summary>
    public AudienceRestriction()
      : base(null)
    { }

    /// <summary>
    /// Initializes a new instance of the AudienceRestriction class.
    /// </summary>
    /// <param name="xmlElement">XML fragment that a source is loaded from.</param>
    /// <exception cref="SamlException">
    /// xmlElement is not an AudienceRestriction.
    /// </exception>
    public AudienceRestriction(XmlElement xmlElement)
      : base(xmlElement)
    {
      if (!IsValid(xmlElement))
        throw new SamlException(SamlExceptionStatus.XmlIsNotAnAudienceRestriction);

      // Non-Audience children are ignored; an empty restriction yields an empty list rather than
      // an error.
      foreach (XmlNode node in xmlElement.ChildNodes)
      {
        if (node is XmlElement)
        {
          XmlElement childElement = (XmlElement)node;
          if (Audience.IsValid(childElement))
          {
            _audiences.Add(new Audience(childElement));
          }
        }
      }
    }

    /// <summary>
    /// Determines if the XML is a valid AudienceRestriction.
    /// </summary>
    /// <param name="xmlElement">XmlElement to check.</param>
    /// <returns>True if the given Xml is a AudienceRestriction, otherwise
    /// false.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      return (xmlElement.LocalName.Equals("AudienceRestriction")) &&
             (xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion"));
    }

    /// <summary>
    /// This method returns an XmlElement which represents this instance of AudienceRestriction. 
    /// </summary>
    /// <param name="xmlDocument">Instance of XmlDocument class.</param>
    /// <returns>XmlElement which represents this instance of AudienceRestriction.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      // This method returns an XmlElement which represents this instance of AudienceRestriction
      XmlElement xmlElement = xmlDocument.CreateElement("saml",
        "AudienceRestriction", "urn:oasis:names:tc:SAML:2.0:assertion");

      // Audiences are written in list order; setting the list to null makes this throw.
      foreach (Audience item in _audiences)
      {
        xmlElement.AppendChild(item.GetXml(xmlDocument));
      }
      return xmlElement;
    }

    /// <summary>
    /// Collection of Audiences that one of them is expected to access the information.
    /// </summary>
    public IList<Audience> Audiences
    {
      get { return _audiences; }
      // The list is held by reference, so later changes made by the caller show in the output.
      set { _audiences = value; }
    }
  }
}
