namespace ComponentPro.Saml2
{
  using System;
  using System.Security;
  using System.Xml;

  using ComponentPro.Saml;

  /// <summary>
  ///     <para>The &lt;AssertionIdRef&gt; element's content model is of type 
  /// xs:NCName and represents an assertion identifier reference. It can be 
  /// used for assertions by including it in the &lt;Evidence&gt; element and 
  /// within an &lt;AssertionIDRequest&gt; element. </para>
  /// </summary>
  [Serializable]
  public class AssertionIdRef : SamlObject
  {
    /// <summary>
    /// The text content of the AssertionIDRef element. It is trimmed on parse and written back as
    /// it is.
    /// </summary>
    private string reference;

    /// <summary>
    /// This constructor creates a new assertion identifier reference without any parameters.
    /// </summary>
    public AssertionIdRef() : base(null)
    {
    }

    /// <summary>
    /// This constructor creates a new assertion identifier from a reference.
    /// </summary>
    public AssertionIdRef(string reference) : base(null)
    {
      this.reference = reference;
    }

    /// <summary>
    /// This constructor creates a new assertion identifier reference from an XmlElement.
    /// </summary>
    public AssertionIdRef(XmlElement xmlElement) : base(xmlElement)
    {
      if (!IsValid(xmlElement))
      {
        throw new SamlException(SamlExceptionStatus.XmlIsNotAnAssertionIdRef);
      }

      // Surrounding whitespace is removed so the reference can be compared directly with an
      // assertion ID.
      this.reference = xmlElement.InnerText.Trim();
    }

    /// <summary>
    /// This method validates an assertion identifier reference.
    /// </summary>
    public static bool IsValid(XmlElement xmlElement)
    {
      return xmlElement.LocalName.Equals("AssertionIDRef") && xmlElement.NamespaceURI.Equals(Saml2Constants.ASSERTION);
    }

    /// <summary>
    /// This method creates an XmlElement from an AssertionIdRef.
    /// </summary>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      var xmlElement = xmlDocument.CreateElement("saml", "AssertionIDRef", Saml2Constants.ASSERTION);
      // A null reference produces an empty text node rather than throwing.
      xmlElement.AppendChild(xmlDocument.CreateTextNode(this.reference));
      return xmlElement;
    }

    /// <summary>
    ///     <para>Gets and sets a reference to an assertion identifier.</para>
    ///                 <para>This is an XML element of the AssertionIdRef element.</para>
    ///             
    /// </summary>
    public string Reference
    {
      get { return this.reference; }
      set { this.reference = value; }
    }
  }
}
