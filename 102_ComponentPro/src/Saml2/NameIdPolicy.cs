using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// Represents the desired name identifier format and policy and related details.
  /// </summary>
  public class NameIdPolicy : SamlObject
  {
    #region attributes

    /// <summary>
    /// AllowCreate defaults to false, and Format and SPNameQualifier to null, so both strings are
    /// left out on output.
    /// </summary>
    private bool _allowCreate;
    private string _format;
    private string _spNameQualifier;

    #endregion

    #region constructors

    /// <summary>
    /// Constructs an instance of <see cref="NameIdPolicy"/>.
    /// </summary>
    public NameIdPolicy()
      : base(null)
    {
    }

    /// <summary>
    /// Constructs an instance of <see cref="NameIdPolicy"/> from an XML element.
    /// </summary>
    /// <param name="xmlElement">The XML representation of the name id policy.</param>
    /// <exception cref="SamlException">If the name id policy is not valid.</exception>
    public NameIdPolicy(XmlElement xmlElement)
      : base(xmlElement)
    {
      // The element is checked after the base constructor has run.
      if (!IsValid(xmlElement))
      {
        throw new SamlException(SamlExceptionStatus.XmlIsNotANameIdPolicy);
      }

      // The string attributes come from XmlUtil; an absent one yields whatever it returns for a
      // missing attribute.
      _format = XmlUtil.GetStringAttribute(xmlElement, "Format");
      _spNameQualifier = XmlUtil.GetStringAttribute(xmlElement, "SPNameQualifier");
      // AllowCreate read from XML uses XmlUtil's result for an absent boolean.
      _allowCreate = XmlUtil.GetBooleanAttribute(xmlElement, "AllowCreate");
    }

    /// <summary>
    /// Constructs an instance of <see cref="NameIdPolicy"/> with customized properties.
    /// </summary>
    /// <param name="format">The requested Format of the resulting identifier.</param>
    /// <param name="spNameQualifier">The requested SPNameQulifier of the resulting identifier.</param>
    /// <param name="allowCreate">Whether an identifier of the requested format can be created if there is no existing user account.</param>
    public NameIdPolicy(string format, string spNameQualifier, bool allowCreate)
      : base(null)
    {
      _format = format;
      _spNameQualifier = spNameQualifier;
      _allowCreate = allowCreate;
    }

    #endregion

    #region methods

    /// <summary>
    /// Determines whether a given XML element is a valid representation of a name id policy or not.
    /// </summary>
    /// <param name="xmlElement">The XML element.</param>
    /// <returns>Returns true if it is valid or false otherwise.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      return xmlElement.LocalName.Equals("NameIDPolicy")
        && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
    }

    /// <summary>
    /// Returns the XML representation of this name id policy.
    /// </summary>
    /// <param name="xmlDocument">The XML document for which the representation is constructed.</param>
    /// <returns>The XML element representing this name id policy.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      XmlElement xmlElement = xmlDocument.CreateElement(
        "samlp",
        "NameIDPolicy",
        "urn:oasis:names:tc:SAML:2.0:protocol");

      // Null and empty strings are treated alike and produce no attribute, so an empty Format does
      // not survive a round trip.
      if (!string.IsNullOrEmpty(_format))
      {
        xmlElement.SetAttribute("Format", _format);
      }

      if (!string.IsNullOrEmpty(_spNameQualifier))
      {
        xmlElement.SetAttribute("SPNameQualifier", _spNameQualifier);
      }

      // AllowCreate is always written, even when false.
      xmlElement.SetAttribute("AllowCreate", _allowCreate ? "true" : "false");

      return xmlElement;
    }

    #endregion

    #region properties

    /// <summary>
    /// Gets/sets whether to create a new identifier if there is no existing user account.
    /// </summary>
    public bool AllowCreate
    {
      get { return _allowCreate; }
      set { _allowCreate = value; }
    }

    /// <summary>
    /// Gets/sets the requested format of the resulting identifier.
    /// </summary>
    public string Format
    {
      get { return _format; }
      set { _format = value; }
    }

    /// <summary>
    /// Gets/sets the requested SPNameQualifier of the resulting identifier.
    /// </summary>
    public string SpNameQualifier
    {
      get { return _spNameQualifier; }
      set { _spNameQualifier = value; }
    }

    #endregion
  }
}
