using System;
using System.Xml;
using System.Security.Cryptography;

using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// Represents a request to map a name identifier of a subject from one format or namespace to another.
  /// </summary>
  public class NameIdMappingRequest : RequestAbstractType
  {
    #region attributes

    /// <summary>
    /// Each identifier field stays null unless set or found in the parsed XML.
    /// </summary>
    private BaseId _baseId;
    private EncryptedId _encryptedId;
    private NameId _nameId;
    private NameIdPolicy _nameIdPolicy;

    #endregion

    #region constructors

    /// <summary>
    /// Constructs an instance of <see cref="NameIdMappingRequest"/>.
    /// </summary>
    public NameIdMappingRequest()
    {
    }

    /// <summary>
    /// Constructs an instance of <see cref="NameIdMappingRequest"/> from an XML element.
    /// </summary>
    /// <param name="xmlElement">The XML representation of the name id mapping request.</param>
    /// <exception cref="SamlException">If the name id mapping request is not valid.</exception>
    public NameIdMappingRequest(XmlElement xmlElement)
      : base(xmlElement)
    {
      // The check follows the base constructor, which has already read the element.
      if (!IsValid(xmlElement))
      {
        throw new SamlException(SamlExceptionStatus.XmlIsNotANameIdMappingRequest);
      }

      // Only direct child elements are read; other nodes are skipped.
      foreach (XmlNode node in xmlElement.ChildNodes)
      {
        if (node is XmlElement)
        {
          XmlElement element = (XmlElement)node;
          // The checks run in this order and the first match wins; a repeated element overwrites
          // the earlier one, so the last occurrence is kept.
          if (BaseId.IsValid(element))
          {
            _baseId = new BaseId(element);
          }
          else if (NameId.IsValid(element))
          {
            _nameId = new NameId(element);
          }
          else if (EncryptedId.IsValid(element))
          {
            _encryptedId = new EncryptedId(element);
          }
          else if (NameIdPolicy.IsValid(element))
          {
            _nameIdPolicy = new NameIdPolicy(element);
          }
        }
      }
    }

    #endregion

    #region overrides

    /// <summary>
    /// Builds the signer over this request's document, creating it from GetXml on first use so
    /// signing has an owner document.
    /// </summary>
    protected override PrefixSignedXml CreateSignedXml()
    {
      // Once set, the cached document is reused, so later property changes are not reflected in
      // it.
      if (_xmlDocument == null)
      {
        XmlElement xmlElement = GetXml();
        _xmlDocument = xmlElement.OwnerDocument;
      }

      return new ProtocolSignedXml(_xmlDocument);
    }

    #endregion

    #region methods

    /// <summary>
    /// Determines whether a given XML element is a valid representation of a name id mapping request or not.
    /// </summary>
    /// <param name="xmlElement">The XML element.</param>
    /// <returns>Returns true if it is valid or false otherwise.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      return xmlElement.LocalName.Equals("NameIDMappingRequest")
        && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
    }

    /// <summary>
    /// Returns the XML representation of this name id mapping request.
    /// </summary>
    /// <param name="xmlDocument">The XML document for which the representation is constructed.</param>
    /// <returns>The XML element representing this name id mapping request.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      // The root element uses prefix "saml" with the protocol namespace; matching depends on the
      // namespace only.
      XmlElement xmlElement = xmlDocument.CreateElement(
        "saml",
        "NameIDMappingRequest",
        "urn:oasis:names:tc:SAML:2.0:protocol");

      UpdateXml(xmlElement);

      // Fields are written only when non-null, in the fixed order base ID, name ID, encrypted ID,
      // then policy.
      if (_baseId != null)
      {
        xmlElement.AppendChild(_baseId.GetXml(xmlDocument));
      }

      if (_nameId != null)
      {
        xmlElement.AppendChild(_nameId.GetXml(xmlDocument));
      }

      if (_encryptedId != null)
      {
        xmlElement.AppendChild(_encryptedId.GetXml(xmlDocument));
      }

      if (_nameIdPolicy != null)
      {
        xmlElement.AppendChild(_nameIdPolicy.GetXml(xmlDocument));
      }

      return xmlElement;
    }

    #endregion

    #region properties

    /// <summary>
    /// Gets/sets an encrypted base identifier of the identity provider principal to authenticate to the identity provider.
    /// </summary>
    public BaseId BaseId
    {
      get { return _baseId; }
      set { _baseId = value; }
    }

    /// <summary>
    /// Gets/sets an encrypted name identifier of the identity provider principal to authenticate to the identity provider.
    /// </summary>
    public EncryptedId EncryptedId
    {
      get { return _encryptedId; }
      set { _encryptedId = value; }
    }

    /// <summary>
    /// Gets/sets a name identifier of the identity provider principal to authenticate to the identity provider.
    /// </summary>
    public NameId NameId
    {
      get { return _nameId; }
      set { _nameId = value; }
    }

    /// <summary>
    /// Gets/sets the policy for the new identifier to return.
    /// </summary>
    public NameIdPolicy NameIdPolicy
    {
      get { return _nameIdPolicy; }
      set { _nameIdPolicy = value; }
    }

    #endregion
  }
}
