namespace ComponentPro.Saml2
{
  using System;
  using System.Collections.Generic;
  using System.Security;
  using System.Xml;

  using ComponentPro.Saml;

  /// <summary>
  ///     <para>The &lt;AssertionIDRequest&gt; message is defined within the 
  /// AssertionIDRequest element, which extends RequestAbstractType 
  /// with the following additional elements:</para>
  /// </summary>
  [Serializable]
  public class AssertionIdRequest : RequestAbstractType
  {
    /// <summary>
    /// Only AssertionIDRef children are collected here. The base type handles the other request
    /// children.
    /// </summary>
    private IList<AssertionIdRef> assertionIdRefs = new List<AssertionIdRef>();

    /// <summary>
    /// This constructor creates a new assertion identifier request without any parameters.
    /// </summary>
    public AssertionIdRequest() : base((XmlElement) null)
    {
    }

    /// <summary>
    /// This constructor creates a new assertion identifier request from a Base64-encoded string.
    /// </summary>
    public AssertionIdRequest(string base64String) : this(SamlUtil.FromBase64String(base64String))
    {
    }

    /// <summary>
    /// This constructor creates a new assertion identifier request from an XmlElement.
    /// </summary>
    public AssertionIdRequest(XmlElement xmlElement) : base(xmlElement)
    {
      if (!IsValid(xmlElement))
      {
        throw new SamlException(SamlExceptionStatus.XmlIsNotAnAssertionIdRequest);
      }

      // Element children that are not AssertionIDRef are skipped here. They are assumed to be read
      // by RequestAbstractType.
      foreach (XmlNode node in xmlElement.ChildNodes)
      {
        if (node is XmlElement)
        {
          var childElement = (XmlElement) node;

          if (AssertionIdRef.IsValid(childElement))
          {
            this.assertionIdRefs.Add(new AssertionIdRef(childElement));
          }
        }
      }
    }

    /// <summary>
    /// Protocol messages use ProtocolSignedXml, not AssertionSignedXml. A document is created first
    /// if none exists.
    /// </summary>
    protected override PrefixSignedXml CreateSignedXml()
    {
      if (OwnerDocument == null)
      {
        var xmlElement = GetXml();
        OwnerDocument = xmlElement.OwnerDocument;
      }

      return new ProtocolSignedXml(OwnerDocument);
    }

    /// <summary>
    /// This method validates an assertion identifier request.
    /// </summary>
    public static bool IsValid(XmlElement xmlElement)
    {
      return xmlElement.LocalName.Equals("AssertionIDRequest") && xmlElement.NamespaceURI.Equals(Saml2Constants.PROTOCOL);
    }

    /// <summary>
    /// This method creates an XmlElement from an AssertionIdRequest.
    /// </summary>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      var xmlElement = xmlDocument.CreateElement("saml", "AssertionIDRequest", Saml2Constants.PROTOCOL);
      // The common request attributes and children are written before the references, which keeps
      // the schema order.
      UpdateXml(xmlElement);
      foreach (var assertionIdRef in this.assertionIdRefs)
      {
        xmlElement.AppendChild(assertionIdRef.GetXml(xmlDocument));
      }
      return xmlElement;
    }

    /// <summary>
    ///     <para>Gets and sets the references to assertion identifiers being queried.</para>
    ///                 <para>This is a child element of the AssertionIDRequest 
    /// element.</para>
    ///             
    /// </summary>
    public IList<AssertionIdRef> AssertionIdRefs
    {
      get { return this.assertionIdRefs; }
      set { this.assertionIdRefs = value; }
    }
  }
}
