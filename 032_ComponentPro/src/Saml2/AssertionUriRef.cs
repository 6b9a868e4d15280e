namespace ComponentPro.Saml2
{
  using System;
  using System.Security;
  using System.Xml;

  using ComponentPro.Saml;

  /// <summary>
  ///     <para>The &lt;AssertionURIRef&gt; element is of type xs:anyURI and represents a 
  /// URI reference to an assertion. It can be used for assertions by including 
  /// it within an &lt;Evidence&gt; element.</para>
  /// </summary>
  [Serializable]
  public class AssertionUriRef : Evidentiary
  {
    private string assertionUri;

    /// <summary>
    /// This constructor creates a new assertion URI reference without any parameters.
    /// </summary>
    public AssertionUriRef() : base(null)
    {
    }

    /// <summary>
    /// This constructor creates a new assertion URI reference from a reference.
    /// </summary>
    public AssertionUriRef(string reference) : base(null)
    {
      this.assertionUri = reference;
    }

    /// <summary>
    /// This constructor creates a new assertion URI reference from an XmlElement.
    /// </summary>
    public AssertionUriRef(XmlElement xmlElement) : base(xmlElement)
    {
      if (!IsValid(xmlElement))
      {
        // This check rejects non-URI references, but it raises the same error status as an invalid
        // AssertionIdRef.
        throw new SamlException(SamlExceptionStatus.XmlIsNotAnAssertionIdRef);
      }

      // The URI text is trimmed of surrounding whitespace. No URI syntax check is done.
      this.assertionUri = xmlElement.InnerText.Trim();
    }

    /// <summary>
    /// This method validates an assertion URI reference.
    /// </summary>
    public static bool IsValid(XmlElement xmlElement)
    {
      return xmlElement.LocalName.Equals("AssertionURIRef") && xmlElement.NamespaceURI.Equals(Saml2Constants.ASSERTION);
    }

    /// <summary>
    /// This method creates an XmlElement from an AssertionUriRef.
    /// </summary>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      var xmlElement = xmlDocument.CreateElement("saml", "AssertionURIRef", Saml2Constants.ASSERTION);
      xmlElement.AppendChild(xmlDocument.CreateTextNode(this.assertionUri));
      return xmlElement;
    }

    /// <summary>
    ///     <para>Gets and sets a URI reference to an assertion.</para>
    ///                 <para>This is an XML element of the AssertionURIRef element.</para>
    ///             
    /// </summary>
    public string AssertionUri
    {
      get { return this.assertionUri; }
      set { this.assertionUri = value; }
    }
  }
}
