using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// Represents a signable metadata element in SAML 2.0 with the "#default md saml ds xs xsi" list of inclusive namespaces.
  /// </summary>
  public abstract class SignableMetadataSaml2Object : SignableSamlObject
  {
    /// <summary>
    /// Initializes an instance of <see cref="SignableMetadataSaml2Object"/> with an <see cref="XmlElement"/>.
    /// </summary>
    /// <param name="element">The XML element of this object.</param>
    protected SignableMetadataSaml2Object(XmlElement element)
      : base(element)
    {
    }

    /// <summary>
    /// Gets the "#default md saml ds xs xsi" list of inclusive namespaces.
    /// </summary>
    protected override string DefaultInclusiveNamespacesPrefixList
    {
      // These prefixes are kept inclusive during exclusive canonicalization when signing, so
      // metadata content that uses them keeps its namespace declarations.
      get { return "#default md saml ds xs xsi"; }
    }
  }
}
