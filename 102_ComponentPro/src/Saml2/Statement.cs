using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// Base class of the statements held by an assertion.
  /// </summary>
  public abstract class Statement : SamlObject
  {
    /// <summary>
    /// Initializes a new instance of the Statement class.
    /// </summary>
    /// <param name="element">XML fragment that a source is loaded from.</param>
    protected Statement(XmlElement element)
      : base(element)
    { }
  }
}
