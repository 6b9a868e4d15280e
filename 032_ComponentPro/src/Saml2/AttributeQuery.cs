namespace ComponentPro.Saml2
{
  using System;
  using System.Collections.Generic;
  using System.Security;
  using System.Xml;

  using ComponentPro.Saml;

  ///<remarks>
  ///<para>AttributeQuery message element.</para>
  ///<para>Graph</para>
  ///<img src="AttributeQuery.png" />
  /// <para> This is an XML element.</para>
  /// <para>Diagram</para>
  /// <img src="element_AttributeQuery.gif" />
  /// <para>XML element AttributeQuery, within namespace urn:oasis:names:tc:SAML:2.0:protocol </para>
  /// <para> Complex Type AttributeQueryType</para>
  ///<para>Complex Type AttributeQueryType</para>
  /// <para> Diagram Description This message is defined to provide an extension point that allows extension schemas to define new types of queries that ask for specific attributes. It extends SubjectQueryAbstractType by adding an optional set of attributes an element that specifies the attributes whose values are being requested. If the attribute format and name are unspecified, service-specific attributes may be referenced as long as the relying party issuing the query and the service both understand their definition and representation. </para>
  ///</remarks>
  [Serializable]
  public class AttributeQuery : SubjectQuery
  {
    /// <summary>
    /// An empty list means the query asks for all attributes. No Attribute children are then
    /// written.
    /// </summary>
    private IList<Attribute> attributes = new List<Attribute>();

    /// <summary>
    /// This constructor creates a new attribute query without any parameters.
    /// </summary>
    public AttributeQuery()
    {
    }

    /// <summary>
    /// This constructor creates a new attribute query from an XmlElement.
    /// </summary>
    public AttributeQuery(XmlElement xmlElement) : base(xmlElement)
    {
      if (!IsValid(xmlElement))
      {
        throw new SamlException(SamlExceptionStatus.XmlIsNotAnAttributeQuery);
      }

      // Only Attribute children are collected here. Subject and request fields are read by the
      // base constructors.
      foreach (XmlNode node in xmlElement.ChildNodes)
      {
        if (node is XmlElement)
        {
          var childElement = (XmlElement) node;

          if (Attribute.IsValid(childElement))
          {
            this.attributes.Add(new Attribute(childElement));
          }
        }
      }
    }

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
    /// This method validates an attribute query.
    /// </summary>
    public static bool IsValid(XmlElement xmlElement)
    {
      return xmlElement.LocalName.Equals("AttributeQuery") && xmlElement.NamespaceURI.Equals(Saml2Constants.PROTOCOL);
    }

    /// <summary>
    /// This method creates an XmlElement from an AttributeQuery.
    /// </summary>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      var xmlElement = xmlDocument.CreateElement("samlp", "AttributeQuery", Saml2Constants.PROTOCOL);
      // The base fields are written first so that Attribute elements follow the Subject, as the
      // schema orders them.
      UpdateXml(xmlElement);
      foreach (var attribute in this.attributes)
      {
        xmlElement.AppendChild(attribute.GetXml(xmlDocument));
      }
      return xmlElement;
    }

    /// <summary>
    /// <para>Gets and sets the requested attributes. If left unspecified, the message is a query for all attributes as 
    /// were used in past assertions for the same principal. If the attribute format and name are unspecified,
    /// service-specific attributes may be referenced as long as the relying party issuing the query and the service 
    /// both understand their definition and representation. </para>
    /// <para>This is a field of the XML element AttributeQuery, within namespace urn:oasis:names:tc:SAML:2.0:protocol .</para>
    ///	</summary>
    public IList<Attribute> Attributes
    {
      get { return this.attributes; }
      set { this.attributes = value; }
    }
  }
}
