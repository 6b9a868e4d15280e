using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// Represents a requester identifier in Single Logout protocol.
  /// </summary>
  public class RequesterId : SamlObject
  {
    #region attributes

    /// <summary>
    /// The text content; null until set.
    /// </summary>
    private string _id;

    #endregion

    #region constructors

    /// <summary>
    /// Constructs an instance of <see cref="RequesterId"/>.
    /// </summary>
    public RequesterId()
      : base(null)
    {
    }

    /// <summary>
    /// Constructs an instance of <see cref="RequesterId"/> with the given id.
    /// </summary>
    /// <param name="id">The requester id value.</param>
    public RequesterId(string id)
      : base(null)
    {
      // Stored as given, untrimmed.
      _id = id;
    }

    /// <summary>
    /// Constructs an instance of <see cref="RequesterId"/> from an XML element.
    /// </summary>
    /// <param name="xmlElement">The XML representation of the requester id.</param>
    /// <exception cref="SamlException">If the attribute element is not valid.</exception>
    public RequesterId(XmlElement xmlElement)
      : base(xmlElement)
    {
      // A wrongly named element is rejected only after the base constructor has read it.
      if (!IsValid(xmlElement))
      {
        throw new SamlException(SamlExceptionStatus.XmlIsNotRequesterId);
      }

      // Surrounding whitespace is trimmed; an empty element gives an empty string.
      _id = xmlElement.InnerText.Trim();
    }

    #endregion

    #region methods

    /// <summary>
    /// Determines whether a given XML element is a valid representation of a requester id or not.
    /// </summary>
    /// <param name="xmlElement">The XML element.</param>
    /// <returns>Returns true if it is valid or false otherwise.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      // Local name "RequesterID" must be in the protocol namespace.
      return xmlElement.LocalName.Equals("RequesterID")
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
    /// Returns the XML representation of this requester id.
    /// </summary>
    /// <param name="xmlDocument">The XML document for which the representation is constructed.</param>
    /// <returns>The XML element representing this requester id.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      XmlElement xmlElement = xmlDocument.CreateElement(
        "samlp",
        "RequesterID",
        "urn:oasis:names:tc:SAML:2.0:protocol");

      // The value is written as a text node, so special characters are escaped.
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
