using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// Represents the condition that the assertion must be used only once.
  /// </summary>
  public class OneTimeUse : Condition
  {
    #region constructors

    /// <summary>
    /// Constructs an instance of <see cref="OneTimeUse"/>.
    /// </summary>
    public OneTimeUse()
      : base(null)
    {
    }

    /// <summary>
    /// Constructs an instance of <see cref="OneTimeUse"/> from an XML element.
    /// </summary>
    /// <param name="xmlElement">The XML representation of the one time use.</param>
    /// <exception cref="SamlException">If the one time use is not valid.</exception>
    public OneTimeUse(XmlElement xmlElement)
      : base(xmlElement)
    {
      // The check runs after the base constructor has read the element.
      if (!IsValid(xmlElement))
      {
        throw new SamlException(SamlExceptionStatus.XmlIsNotAOneTimeUse);
      }
    }

    #endregion

    #region methods

    /// <summary>
    /// Determines whether a given XML element is a valid representation of a one time use or not.
    /// </summary>
    /// <param name="xmlElement">The XML element.</param>
    /// <returns>Returns true if it is valid or false otherwise.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      // Only the local name and namespace are checked; attributes and children play no part.
      return xmlElement.LocalName.Equals("OneTimeUse")
        && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
    }

    /// <summary>
    /// Returns the XML representation of this one time use.
    /// </summary>
    /// <param name="xmlDocument">The XML document for which the representation is constructed.</param>
    /// <returns>The XML element representing this one time use.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      // The element is written empty because this condition carries no data.
      XmlElement xmlElement = xmlDocument.CreateElement(
        "saml",
        "OneTimeUse",
        "urn:oasis:names:tc:SAML:2.0:assertion");

      // This is a bare element with no attributes or children.
      return xmlElement;
    }

    #endregion
  }
}
