using System.Text;
using System.Xml;
using ComponentPro.Saml;

/// <summary>
/// Supports the verification of SAML metadata digital signatures.
/// </summary>
internal class MetadataSignedXml : PrefixSignedXml
{
  #region constructors

  /// <summary>
  /// Constructs an instance of <see cref="MetadataSignedXml"/>.
  /// </summary>
  public MetadataSignedXml()
  {
  }

  /// <summary>
  /// Constructs an instance of <see cref="MetadataSignedXml"/> using the <see cref="XmlDocument"/>.
  /// </summary>
  /// <param name="document">The owner document.</param>
  public MetadataSignedXml(XmlDocument document)
    : base(document)
  {
  }

  /// <summary>
  /// Constructs an instance of <see cref="MetadataSignedXml"/> using the <see cref="XmlElement"/>.
  /// </summary>
  /// <param name="element">The element that contains the signature.</param>
  public MetadataSignedXml(XmlElement element)
    : base(element)
  {
  }
  #endregion

  #region methods

  /// <summary>
  /// Returns the metadata XML element corresponding to a given ID value.
  /// </summary>
  /// <param name="document">The XML document to get the XML element from.</param>
  /// <param name="idValue">The unique id value which identifies the XML segment in <c>document</c>.</param>
  /// <returns>The matching XML element.</returns>
  public override XmlElement GetIdElement(XmlDocument document, string idValue)
  {
    // A null document yields null instead of an exception, so the caller sees the ID as not found.
    if (document == null) return null;

    // An ID holding a single quote is refused because it would end the quoted XPath literal and
    // change the query.
    if (idValue != null && idValue.IndexOf('\'') >= 0) return null;

    StringBuilder xPathQueryBuilder = new StringBuilder();
    xPathQueryBuilder.AppendFormat(
      "//*[namespace-uri(.) = '{0}' and @{1}='{2}']",
      "urn:oasis:names:tc:SAML:2.0:metadata",
      "ID",
      idValue);

    string xPathQuery = xPathQueryBuilder.ToString();
    // SelectSingleNode returns the first match in document order, so a duplicate ID resolves to
    // the earlier element; no match returns null.
    XmlElement xmlElement = (XmlElement)document.SelectSingleNode(xPathQuery);

    return xmlElement;
  }
  #endregion
}
