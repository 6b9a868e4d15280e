using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// Represents a new name identifier in Single Logout protocol.
  /// </summary>
  public class NewId : SamlObject
  {
    #region attributes

    /// <summary>
    /// Holds the text content; null by default.
    /// </summary>
    private string _id;

    #endregion

    #region constructors

    /// <summary>
    /// Constructs an instance of <see cref="NewId"/>.
    /// </summary>
    public NewId()
      : base(null)
    {
    }

    /// <summary>
    /// Constructs an instance of <see cref="NewId"/> with the given id.
    /// </summary>
    /// <param name="id">The name id value.</param>
    public NewId(string id)
      : base(null)
    {
      // The value is stored as given, without trimming.
      _id = id;
    }

    /// <summary>
    /// Constructs an instance of <see cref="NewId"/> from an XML element.
    /// </summary>
    /// <param name="xmlElement">The XML representation of the new id.</param>
    /// <exception cref="SamlException">If the attribute element is not valid.</exception>
    public NewId(XmlElement xmlElement)
      : base(xmlElement)
    {
      if (!IsValid(xmlElement))
      {
        throw new SamlException(SamlExceptionStatus.XmlIsNotANewId);
      }

      // Whitespace around the parsed value is trimmed; an empty element gives an empty string, not
      // null.
      _id = xmlElement.InnerText.Trim();
    }

    #endregion

    #region methods

    /// <summary>
    /// Determines whether a given XML element is a valid representation of a new id or not.
    /// </summary>
    /// <param name="xmlElement">The XML element.</param>
    /// <returns>Returns true if it is valid or false otherwise.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      // Local name "NewID" in the protocol namespace is what this check accepts.
      return xmlElement.LocalName.Equals("NewID")
        && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>The id value.</returns>
    public override string ToString()
    {
      // Returns null when no ID was set.
      return _id;
    }

    /// <summary>
    /// Returns the XML representation of this new id.
    /// </summary>
    /// <param name="xmlDocument">The XML document for which the representation is constructed.</param>
    /// <returns>The XML element representing this new id.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      XmlElement xmlElement = xmlDocument.CreateElement(
        "samlp",
        "NewID",
        "urn:oasis:names:tc:SAML:2.0:protocol");

      // The value goes in as a text node, so XML special characters are escaped rather than read
      // as markup.
      xmlElement.AppendChild(xmlDocument.CreateTextNode(_id));

      return xmlElement;
    }

    #endregion

    #region properties

    /// <summary>
    /// Gets/sets the identifier.
    /// </summary>
    public string Id
    {
      get { return _id; }
      set { _id = value; }
    }

    #endregion
  }
}
