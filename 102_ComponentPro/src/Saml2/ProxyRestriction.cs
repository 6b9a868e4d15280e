using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// Represents the condition that limits the intermediaries the ability to use an assertion as a proxy.
  /// </summary>
  public class ProxyRestriction : Condition
  {
    #region attributes

    /// <summary>
    /// int.MinValue marks Count as unset, so it is left out of the output.
    /// </summary>
    private int _count;

    private IList<Audience> _audiences = new List<Audience>();

    #endregion

    #region constructors

    /// <summary>
    /// Constructs an instance of <see cref="ProxyRestriction"/>.
    /// </summary>
    public ProxyRestriction()
      : base(null)
    {
      // A default instance starts with Count unset.
      _count = int.MinValue;
    }

    /// <summary>
    /// Constructs an instance of <see cref="ProxyRestriction"/> from an XML element.
    /// </summary>
    /// <param name="xmlElement">The XML representation of the proxy restriction.</param>
    /// <exception cref="SamlException">If the proxy restriction is not valid.</exception>
    public ProxyRestriction(XmlElement xmlElement)
      : base(xmlElement)
    {
      // The sentinel is set before validation so the field is initialized before any throw.
      _count = int.MinValue;

      if (!IsValid(xmlElement))
      {
        throw new SamlException(SamlExceptionStatus.XmlIsNotAProxyRestriction);
      }

      // When Count is absent, the value is whatever XmlUtil returns for a missing integer, which
      // may not be the sentinel.
      _count = XmlUtil.GetIntegerAttribute(xmlElement, "Count");

      foreach (XmlNode node in xmlElement.ChildNodes)
      {
        if (node is XmlElement)
        {
          XmlElement element = (XmlElement)node;
          if (Audience.IsValid(element))
          {
            _audiences.Add(new Audience(element));
          }
        }
      }
    }

    #endregion

    #region methods

    /// <summary>
    /// Determines whether a given XML element is a valid representation of a proxy restriction or not.
    /// </summary>
    /// <param name="xmlElement">The XML element.</param>
    /// <returns>Returns true if it is valid or false otherwise.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      return xmlElement.LocalName.Equals("ProxyRestriction")
        && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
    }

    /// <summary>
    /// Returns the XML representation of this proxy restriction.
    /// </summary>
    /// <param name="xmlDocument">The XML document for which the representation is constructed.</param>
    /// <returns>The XML element representing this proxy restriction.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      XmlElement xmlElement = xmlDocument.CreateElement(
        "saml",
        "ProxyRestriction",
        "urn:oasis:names:tc:SAML:2.0:assertion");

      // Any value other than int.MinValue is written, including zero and negatives.
      if (_count != int.MinValue)
      {
        // ToString uses the current culture, which can change how negative numbers are written.
        xmlElement.SetAttribute("Count", _count.ToString());
      }

      foreach (Audience audience in _audiences)
      {
        xmlElement.AppendChild(audience.GetXml(xmlDocument));
      }

      return xmlElement;
    }

    #endregion

    #region properties

    /// <summary>
    /// Gets/sets the Saml2 compliant collection of audiences.
    /// </summary>
    public IList<Audience> Audiences
    {
      get { return _audiences; }
      set { _audiences = value; }
    }

    /// <summary>
    /// Gets/sets the the maximum number of indirections allowed.
    /// </summary>
    public int Count
    {
      get { return _count; }
      // Setting int.MinValue removes Count from the output.
      set { _count = value; }
    }

    #endregion
  }
}
