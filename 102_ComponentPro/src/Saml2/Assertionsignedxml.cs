using System.Text;
using System.Xml;
using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// Supports the creation of SAML assertion digital signatures.
  /// </summary>
  internal class AssertionSignedXml : PrefixSignedXml
  {
    #region constructors

    /// <summary>
    /// Constructs an instance of <see cref="AssertionSignedXml"/>.
    /// </summary>
    /// <remarks>
    /// The construction is same as the parent class (suitable for signing).
    /// </remarks>
    public AssertionSignedXml()
      : base()
    {
    }

    /// <summary>
    /// Constructs an instance of <see cref="AssertionSignedXml"/> using the <see cref="XmlDocument"/>.
    /// </summary>
    /// <param name="xmlDocument">The owner document.</param>
    /// <remarks>
    /// The construction is same as the parent class (suitable for verification which embeds recovery of IDs).
    /// </remarks>
    public AssertionSignedXml(XmlDocument xmlDocument)
      : base(xmlDocument)
    {
    }

    /// <summary>
    /// Constructs an instance of <see cref="AssertionSignedXml"/> using the <see cref="XmlElement"/>.
    /// </summary>
    /// <param name="xmlElement">The element that contains the signature.</param>
    /// <remarks>
    /// The construction is same as the parent class.
    /// </remarks>
    public AssertionSignedXml(XmlElement xmlElement)
      : base(xmlElement)
    {
    }
    #endregion

    #region helpers

    /// <summary>
    /// Returns the XML element corresponding to a given Id value.
    /// </summary>
    /// <param name="document">The XML document to get the XML element from.</param>
    /// <param name="idValue">The unique id value which identifies the XML segment in <c>document</c>.</param>
    /// <returns>The matching XML element.</returns>
    public override XmlElement GetIdElement(XmlDocument document, string idValue)
    {
      // Returns null for a null document instead of throwing.
      if (document == null) return null;

      // A single quote in the ID would break out of the XPath string literal, so such IDs are
      // never looked up.
      if (idValue != null && idValue.IndexOf('\'') >= 0) return null;

      StringBuilder xPathQueryBuilder = new StringBuilder();
      // The query matches on local name, namespace and ID together; for ID "x1" an element must
      // have local name "Assertion", the assertion namespace and @ID='x1'.
      xPathQueryBuilder.AppendFormat(
        "//*[local-name(.) = '{0}' and namespace-uri(.) = '{1}' and @{2}='{3}']",
        "Assertion",
        "urn:oasis:names:tc:SAML:2.0:assertion",
        "ID",
        idValue);

      string xPathQuery = xPathQueryBuilder.ToString();
      // The first match in document order wins when an ID appears more than once.
      XmlElement xmlElement = (XmlElement)document.SelectSingleNode(xPathQuery);
      // A missing ID is logged as a warning and returned as null, leaving the failure to the
      // signature check.
      if (xmlElement == null)
        SamlTrace.Log(LogLevel.Warning, "AssertionSignedXml ID '{0}' is not present", idValue);

      return xmlElement;
    }
    #endregion
  }
}
