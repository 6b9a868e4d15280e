using System;
using System.Collections.Generic;
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// Represents a request for the values of specified attributes that
  /// pertain to the specified subject.
  /// </summary>
  public class AttributeQuery : SubjectQuery
  {
    #region private members
    private IList<Attribute> _attributes = new List<Attribute>();
    #endregion

    #region ctors
    /// <summary>
    /// Initializes a new instance of the AttributeQuery class.
    /// </summary>
    public AttributeQuery()
      : base()
    { }

    /// <summary>
    /// Initializes a new instance of the AttributeQuery class.
    /// </summary>
    /// <param name="xmlElement">XML fragment that a source is loaded from.</param>
    /// <exception cref="SamlException">
    /// xmlElement is not an AttributeQuery.
    /// </exception>
    public AttributeQuery(XmlElement xmlElement)
      : base(xmlElement)
    {
      if (!IsValid(xmlElement))
        throw new SamlException(SamlExceptionStatus.XmlIsNotAnAttributeQuery);

      // Only child elements that are SAML Attributes are kept; the subject, issuer and other
      // children are left to the base class, and unknown elements are skipped.
      foreach (var node in xmlElement.ChildNodes)
      {
        if (node is XmlElement)
        {
          XmlElement childElement = (XmlElement)node;
          if (Attribute.IsValid(childElement))
          {
            _attributes.Add(new Attribute(childElement));
          }
        }
      }
    }
    #endregion

    #region protected methods
    /// <summary>
    /// Inherited by derived classes. Returns a new PrefixSignedXml instance.
    /// </summary>
    /// <returns>Signed XML instance.</returns>
    protected override global::ComponentPro.Saml.PrefixSignedXml CreateSignedXml()
    {
      // The document is built once from GetXml and cached, so a later change to the query is not
      // reflected in an already cached document.
      if (_document == null)
      {
        var xmlElement = GetXml();
        _document = xmlElement.OwnerDocument;
      }
      return new CustomSignedXml(_document);
    }
    #endregion

    #region public methods
    /// <summary>
    /// Determines if the XML is a valid AttributeQuery.
    /// </summary>
    /// <param name="xmlElement">XmlElement to check.</param>
    /// <returns>True if the given Xml is a AttributeQuery, otherwise
    /// false.</returns>
    public static bool IsValid(XmlElement xmlElement)
    {
      // Matches on local name and namespace only, so the prefix in the source XML does not matter;
      // a null element throws rather than returning false.
      return (xmlElement.LocalName.Equals("AttributeQuery")) &&
             (xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol"));
    }

    /// <summary>
    /// This method returns an XmlElement which represents this instance of AttributeQuery. 
    /// </summary>
    /// <param name="xmlDocument">Instance of XmlDocument class.</param>
    /// <returns>XmlElement which represents this instance of AttributeQuery.</returns>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      // This method returns an XmlElement which represents this instance of AttributeQuery
      var xmlElement = xmlDocument.CreateElement("samlp",
        "AttributeQuery", "urn:oasis:names:tc:SAML:2.0:protocol");
      // Base members are written first so that they come before the attributes, as the schema
      // order requires.
      UpdateXml(xmlElement);

      // Attributes are written in list order; an empty list yields a query with no Attribute
      // children.
      foreach (var item in _attributes)
      {
        xmlElement.AppendChild(item.GetXml(xmlDocument));
      }
      return xmlElement;
    }
    #endregion

    #region properties
    /// <summary>
    /// Collection of Attributes requested.
    /// </summary>
    public IList<Attribute> Attributes
    {
      get { return _attributes; }
      // A null value here makes GetXml throw when it enumerates the list.
      set { _attributes = value; }
    }
    #endregion
  }
}
