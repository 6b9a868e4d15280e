using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// Base class of the conditions that apply to an assertion.
  /// </summary>
  public abstract class Condition : SamlObject
  {
    /// <summary>
    /// Initializes a new instance of the Condition class.
    /// </summary>
    /// <param name="element">XML fragment that a source is loaded from.</param>
    protected Condition(XmlElement element)
      : base(element)
    { }
  }
}
