using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// Represents a response on a name identifier mapping request.
  /// </summary>
  public class NameIdMappingResponse : StatusResponseType
  {
    #region attributes

    /// <summary>
    /// Both fields stay null unless set or parsed.
    /// </summary>
    private EncryptedId _encryptedId;
    private NameId _nameId;

    #endregion

    #region constructors

    /// <summary>
    /// Constructs an instance of <see cref="NameIdMappingResponse"/>.
    /// </summary>
    public NameIdMappingResponse()
    {
    }

    /// <summary>
    /// Constructs an instance of <see cref="NameIdMappingResponse"/> from an XML element.
    /// </summary>
    /// <param name="xmlElement">The XML representation of the name id mapping response.</param>
    /// <exception cref="SamlException">If the name id mapping response is not valid.</exception>
    public NameIdMappingResponse(XmlElement xmlElement)
      : base(xmlElement)
    {
      // The element is validated only after the base constructor has parsed it.
      if (!IsValid(xmlElement))
      {
        throw new SamlException(SamlExceptionStatus.XmlIsNotANameIdMappingResponse);
      }

      foreach (XmlNode node in xmlElement.ChildNodes)
      {
        if (node is XmlElement)
        {
          XmlElement element = (XmlElement)node;
          // When the identifier element repeats, the last one read replaces the earlier one.
          if (NameId.IsValid(element))
          {
            _nameId = new NameId(element);
          }
          else if (EncryptedId.IsValid(element))
          {
            _encryptedId = new EncryptedId(element);
          }
        }
      }
    }

    #endregion

    #region overrides

    /// <summary>
    /// On first use the response is serialized once and that document is cached for signing.
    /// </summary>
    protected override PrefixSignedXml CreateSignedXml()
    {
      if (_xmlDocument == null)
      {
        XmlElement xmlElement = GetXml();
        _xmlDocument = xmlElement.OwnerDocument;
      }

      // The signer is built over the cached document, so edits made after the first call are not
      // in what it signs.
      return new AssertionIDRequestSignedXml(_xmlDocument);
    }

    #endregion

    #region methods

    /// <summary>
    /// Determines whether a given XML element is a valid representation of a name id response or not.
    /// </summary>
    /// <param name="xmlElement">The XML element.</param>
    /// <returns>Returns true if it is valid or false otherwise.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      return xmlElement.LocalName.Equals("NameIDMappingResponse")
        && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
    }

    /// <summary>
    /// Returns the XML representation of this name id response.
    /// </summary>
    /// <param name="xmlDocument">The XML document for which the representation is constructed.</param>
    /// <returns>The XML element representing this name id response.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      XmlElement xmlElement = xmlDocument.CreateElement(
        "samlp",
        "NameIDMappingResponse",
        "urn:oasis:names:tc:SAML:2.0:protocol");

      UpdateXml(xmlElement);

      // Each identifier is written only when set, name ID before encrypted ID.
      if (_nameId != null)
      {
        xmlElement.AppendChild(_nameId.GetXml(xmlDocument));
      }

      if (_encryptedId != null)
      {
        xmlElement.AppendChild(_encryptedId.GetXml(xmlDocument));
      }

      return xmlElement;
    }

    #endregion

    #region properties

    /// <summary>
    /// Gets/sets an encrypted name identifier of the subject.
    /// </summary>
    public EncryptedId EncryptedId
    {
      get { return _encryptedId; }
      set { _encryptedId = value; }
    }

    /// <summary>
    /// Gets/sets a name identifier of the subject.
    /// </summary>
    public NameId NameId
    {
      get { return _nameId; }
      set { _nameId = value; }
    }

    #endregion
  }
}
