using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// Represents a name identifier usually used by the service provider to send to local identity providers.
  /// </summary>
  public class NameId : NameIdType
  {
    #region constructors

    /// <summary>
    /// Constructs an instance of <see cref="NameId"/>.
    /// </summary>
    public NameId()
    {
    }

    /// <summary>
    /// Constructs an instance of <see cref="NameId"/> with the ID value.
    /// </summary>
    /// <param name="nameId">The ID value.</param>
    public NameId(string nameId)
      : base(nameId)
    {
    }

    /// <summary>
    /// Constructs an instance of <see cref="NameId"/> from an XML element.
    /// </summary>
    /// <param name="xmlElement">The XML representation of the name identifier.</param>
    /// <exception cref="SamlException">If the name identifier is not valid.</exception>
    public NameId(XmlElement xmlElement)
      : base(xmlElement)
    {
      // The check runs after the base constructor has parsed the element, so the base sees even a
      // wrongly named element first.
      if (!IsValid(xmlElement))
      {
        throw new SamlException(SamlExceptionStatus.XmlIsNotANameIdentifier);
      }
    }

    /// <summary>
    /// Constructs an instance of <see cref="NameId"/> with given values.
    /// </summary>
    /// <param name="nameId">The value of the name id.</param>
    /// <param name="nameQualifier">The NameQualifier attribute of the name id.</param>
    /// <param name="spNameQualifier">The SPNameQualifier attribute of the name id.</param>
    /// <param name="format">The Format attribute of the name id.</param>
    /// <param name="spProvidedId">The SPProvidedId attribute of the name id.</param>
    public NameId(
      string nameId,
      string nameQualifier,
      string spNameQualifier,
      string format,
      string spProvidedId)
      : base(
      nameId,
      nameQualifier,
      spNameQualifier,
      format,
      spProvidedId)
    {
    }

    #endregion

    #region methods

    /// <summary>
    /// Determines whether a given XML element is a valid representation of a name identifier or not.
    /// </summary>
    /// <param name="xmlElement">The XML element.</param>
    /// <returns>Returns true if it is valid or false otherwise.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      // Only NameID in the assertion namespace qualifies; the same local name in another namespace
      // is rejected.
      return xmlElement.LocalName.Equals("NameID")
        && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
    }

    /// <summary>
    /// Returns the XML representation of this name identifier.
    /// </summary>
    /// <param name="xmlDocument">The XML document for which the representation is constructed.</param>
    /// <returns>The XML element representing this name identifier.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      // Prefix "saml" is bound to the assertion namespace; readers match on namespace, not prefix.
      XmlElement xmlElement = xmlDocument.CreateElement(
        "saml",
        "NameID",
        "urn:oasis:names:tc:SAML:2.0:assertion");

      // The value and its qualifier attributes come entirely from UpdateXml in the base type.
      UpdateXml(xmlElement);

      return xmlElement;
    }

    #endregion
  }
}
