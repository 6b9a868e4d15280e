namespace ComponentPro.Saml2
{
  using System;
  using System.Collections.Generic;
  using System.Runtime.Serialization;
  using System.Security;
  using System.Security.Cryptography;
  using System.Security.Cryptography.X509Certificates;
  using System.Security.Cryptography.Xml;
  using System.Xml;

  using ComponentPro.Saml;

  /// <summary>
  /// Wraps a SAML 2.0 Assertion element. It can be built empty and filled through properties, or
  /// parsed from XML. Serialization stores the assertion as its XML string and parses it again when
  /// read back.
  /// </summary>
  [Serializable]
  public class Assertion : SignableSaml2Object, ISerializable, IAssertion, IHasIssuer
  {
    /// <summary>
    /// This is the prefix list used for exclusive canonicalization when the caller passes null to a
    /// Sign overload. Every Sign overload that takes no list passes this value explicitly.
    /// </summary>
    private const string Defaultinclusivenamespacesprefixlist = "#default saml ds xs xsi";

    private Advice advice;

    private Conditions conditions;

    private string id;

    private DateTime issueInstant;

    private Issuer issuer;

    /// <summary>
    /// Starts as an empty list. The Statements setter can replace it with null, so the readers
    /// below guard against null. GetXml and the Add methods do not guard against null.
    /// </summary>
    private IList<Statement> statements = new List<Statement>();

    private Subject subject;

    private string version;

    /// <summary>
    /// This constructor creates a new assertion without any parameters.
    /// </summary>
    public Assertion() : base(null)
    {
      // A new assertion gets version "2.0", a generated ID and the current UTC time. GetXml writes
      // these attributes only when they are non-empty or not MinValue, so defaulting them here
      // makes a fresh assertion serialize them.
      this.version = "2.0";
      this.id = SamlSettings.IdentifierGenerator.Generate();
      this.issueInstant = DateTime.UtcNow;
    }

    /// <summary>
    /// This constructor creates a new assertion from an XmlElement.
    /// </summary>
    public Assertion(XmlElement xmlElement) : base(xmlElement)
    {
      // The element must have local name Assertion in the assertion namespace. Any other element
      // is rejected before any attribute is read.
      if (!IsValid(xmlElement))
      {
        throw new SamlException(SamlExceptionStatus.XmlIsNotASaml20Assertion);
      }

      this.version = xmlElement.GetAttributeValue("Version");
      this.id = xmlElement.GetAttributeValue("ID");
      this.issueInstant = xmlElement.GetAttributeAsDateTime("IssueInstant");

      // Only element children are examined, and their order in the source XML is not enforced.
      // Children that match none of the known types are dropped, so they do not survive a round
      // trip through GetXml.
      foreach (XmlNode node in xmlElement.ChildNodes)
      {
        if (node is XmlElement)
        {
          var childElement = (XmlElement) node;

          // The Signature is checked first so it is kept as the raw element rather than being
          // matched by a later test. GetXml imports it back unchanged.
          if (IsSignatureElement(childElement))
          {
            SignatureXmlElement = childElement;
          }
          else if (Issuer.IsValid(childElement))
          {
            this.issuer = new Issuer(childElement);
          }
          else if (Subject.IsValid(childElement))
          {
            this.subject = new Subject(childElement);
          }
          else if (Conditions.IsValid(childElement))
          {
            this.conditions = new Conditions(childElement);
          }
          else if (Advice.IsValid(childElement))
          {
            // Advice is parsed and stored here, and GetXml writes it back out.
            this.advice = new Advice(childElement);
          }
          else if (AuthnStatement.IsValid(childElement))
          {
            this.statements.Add(new AuthnStatement(childElement));
          }
          else if (AuthzDecisionStatement.IsValid(childElement))
          {
            this.statements.Add(new AuthzDecisionStatement(childElement));
          }
          else if (AttributeStatement.IsValid(childElement))
          {
            this.statements.Add(new AttributeStatement(childElement));
          }
        }
      }
    }

    /// <summary>
    /// Reads back the XML string stored by GetObjectData and parses it through the string
    /// constructor.
    /// </summary>
    protected Assertion(SerializationInfo info, StreamingContext context) : this(info.GetString("Assertion"))
    {
    }

    /// <summary>
    /// This constructor creates a new assertion from an XML string.
    /// </summary>
    public Assertion(string xmlString) : this(xmlString.ToXmlElement())
    {
    }

    /// <summary>
    /// Signing on the instance through the base class uses the same default prefix list as the
    /// static Sign overloads.
    /// </summary>
    protected override string DefaultInclusiveNamespacesPrefixList => Defaultinclusivenamespacesprefixlist;

    /// <summary>
    /// This property gets the attribute statements.
    /// </summary>
    public AttributeStatement[] AttributeStatements
    {
      // Returns a new array on every call. Changing the array does not change the assertion, but
      // the statements inside it are the same objects the assertion holds.
      get
      {
        var attributeStatement = new List<AttributeStatement>();
        if (this.statements != null)
        {
          foreach (var statement in this.statements)
          {
            if (statement is AttributeStatement)
            {
              attributeStatement.Add((AttributeStatement) statement);
            }
          }
        }
        return attributeStatement.ToArray();
      }
    }

    /// <summary>
    /// This property gets the authentication statements.
    /// </summary>
    public AuthnStatement[] AuthenticationStatements
    {
      get
      {
        var authnStatement = new List<AuthnStatement>();
        if (this.statements != null)
        {
          foreach (var statement in this.statements)
          {
            var authnstatement = statement as AuthnStatement;
            if (authnstatement != null)
            {
              authnStatement.Add(authnstatement);
            }
          }
        }
        return authnStatement.ToArray();
      }
    }

    /// <summary>
    /// This property gets the authorization decision statements.
    /// </summary>
    public AuthzDecisionStatement[] AuthorizationDecisionStatements
    {
      get
      {
        var authzDecisionStatement = new List<AuthzDecisionStatement>();
        if (this.statements != null)
        {
          foreach (var statement in this.statements)
          {
            var authzdecisionstatement = statement as AuthzDecisionStatement;
            if (authzdecisionstatement != null)
            {
              authzDecisionStatement.Add(authzdecisionstatement);
            }
          }
        }
        return authzDecisionStatement.ToArray();
      }
    }

    /// <summary>
    /// This method gets an attribute by the attribute's friendly name.
    /// </summary>
    public Attribute[] GetAttributesByFriendlyName(string friendlyName, StringComparison comparisonType = StringComparison.Ordinal)
    {
      var attributes = new List<Attribute>();
      if (this.statements != null)
      {
        foreach (var statement in this.statements)
        {
          if (statement is AttributeStatement)
          {
            var attributeStatement = (AttributeStatement) statement;
            foreach (var attribute in attributeStatement.UnencryptedAttributes)
            {
              // string.Compare treats two nulls as equal. An attribute without a FriendlyName
              // therefore matches when friendlyName is null.
              if (string.Compare(attribute.FriendlyName, friendlyName, comparisonType) == 0)
              {
                attributes.Add(attribute);
              }
            }
          }
        }
      }
      return attributes.ToArray();
    }

    /// <summary>
    /// This method gets the attribute value by the attribute's friendly name.
    /// </summary>
    public string GetAttributeValueByFriendlyName(string friendlyName, StringComparison comparisonType = StringComparison.Ordinal)
    {
      if (this.statements != null)
      {
        foreach (var statement in this.statements)
        {
          if (statement is AttributeStatement)
          {
            var attributeStatement = (AttributeStatement) statement;
            foreach (var attribute in attributeStatement.UnencryptedAttributes)
            {
              if (string.Compare(attribute.FriendlyName, friendlyName, comparisonType) == 0)
              {
                return attribute.Values == null || attribute.Values.Count == 0 ? null : attribute.Values[0].ToString();
              }
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// This method adds a new attribute statement to the assertion using the specified attribute names
    /// and attribute values. 
    /// </summary>
    public void AddAttributes(string[] names, string[] attributeValues)
    {
      // The arrays are paired by index, so unequal lengths throw before anything is added. For
      // example, names ["a","b"] with values ["1"] is rejected. Null arrays throw
      // NullReferenceException here.
      if (names.Length != attributeValues.Length)
      {
        throw new ArgumentException("The number of attributes names and attribute values must be the same.");
      }

      // Every call adds one new AttributeStatement, even if earlier statements already exist.
      // Calling it twice produces two statements.
      var attributeStatement = new AttributeStatement();
      for (var i = 0; i < names.Length; i++)
      {
        // Each attribute gets the basic name format and no friendly name. The friendly-name
        // lookups will not find attributes added this way.
        attributeStatement.Attributes.Add(new Attribute(names[i],
                                                        "urn:oasis:names:tc:SAML:2.0:attrname-format:basic",
                                                        null,
                                                        attributeValues[i]));
      }
      this.statements.Add(attributeStatement);
    }

    /// <summary>
    /// This method adds a new attribute statement to the assertion using the specified attribute names,
    /// attribute types and attribute values. 
    /// </summary>
    public void AddAttributes(string[] names, string[] attributeTypes, string[] attributeValues)
    {
      // All three arrays must have the same length. The values at the same index describe one
      // attribute.
      if ((names.Length != attributeTypes.Length) || (names.Length != attributeValues.Length))
      {
        throw new ArgumentException("The number of attributes names, attribute types and attribute values must be the same.");
      }

      var attributeStatement = new AttributeStatement();
      for (var i = 0; i < names.Length; i++)
      {
        attributeStatement.Attributes.Add(new Attribute(names[i],
                                                        "urn:oasis:names:tc:SAML:2.0:attrname-format:basic",
                                                        null,
                                                        attributeTypes[i],
                                                        attributeValues[i]));
      }
      this.statements.Add(attributeStatement);
    }

    /// <summary>
    /// <para>This method gets an attribute by the attribute's name (e.g. urn:oid:0.9.2342.19200300.100.1.3).</para>
    /// </summary>
    public Attribute[] GetAttributes(string attributeName, StringComparison comparisonType = StringComparison.Ordinal)
    {
      var attributes = new List<Attribute>();
      if (this.statements != null)
      {
        foreach (var statement in this.statements)
        {
          if (statement is AttributeStatement)
          {
            var attributeStatement = (AttributeStatement) statement;
            foreach (var attribute in attributeStatement.UnencryptedAttributes)
            {
              // Matches on Name, the formal attribute name, rather than on FriendlyName.
              if (string.Compare(attribute.Name, attributeName, comparisonType) == 0)
              {
                attributes.Add(attribute);
              }
            }
          }
        }
      }
      return attributes.ToArray();
    }

    /// <summary>
    /// <para>This method gets the attribute value by the attribute's name (e.g. urn:oid:0.9.2342.19200300.100.1.3).</para>
    /// </summary>
    public string GetAttributeValue(string attributeName, StringComparison comparisonType = StringComparison.Ordinal)
    {
      if (this.statements != null)
      {
        foreach (var statement in this.statements)
        {
          if (statement is AttributeStatement)
          {
            var attributeStatement = (AttributeStatement) statement;
            foreach (var attribute in attributeStatement.UnencryptedAttributes)
            {
              // Stops at the first attribute whose Name matches. It returns that attribute's first
              // value as a string, or null if the attribute has no values.
              if (string.Compare(attribute.Name, attributeName, comparisonType) == 0)
              {
                return attribute.Values == null || attribute.Values.Count == 0 ? null : attribute.Values[0].ToString();
              }
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// This method adds an attribute statement with a single attribute to the assertion.
    /// </summary>
    public void AddAttribute(string name, string attributeValue)
    {
      var attributeStatement = new AttributeStatement();
      attributeStatement.Attributes.Add(new Attribute(name,
                                                      "urn:oasis:names:tc:SAML:2.0:attrname-format:basic",
                                                      null,
                                                      attributeValue));
      this.statements.Add(attributeStatement);
    }

    /// <summary>
    /// This method adds an attribute statement with a single attribute to the assertion.
    /// </summary>
    public void AddAttribute(string name, string attributeType, string attributeValue)
    {
      var attributeStatement = new AttributeStatement();
      attributeStatement.Attributes.Add(new Attribute(name,
                                                      "urn:oasis:names:tc:SAML:2.0:attrname-format:basic",
                                                      null,
                                                      attributeType,
                                                      attributeValue));
      this.statements.Add(attributeStatement);
    }

    /// <summary>
    /// This method validates an assertion.
    /// </summary>
    public static bool IsValid(XmlElement xmlElement)
    {
      return xmlElement.LocalName.Equals("Assertion") && xmlElement.NamespaceURI.Equals(Saml2Constants.ASSERTION);
    }

    /// <summary>
    /// <para>This method creates an XmlElement from an Assertion.</para>
    /// <para>Note that this method doesn't insert the signature into the XML document. To insert the signature into the 
    /// XML document, after calling this method, call the Sign() method.</para>
    /// </summary>
    public override XmlElement GetXml(XmlDocument xmlDocument)
    {
      var xmlElement = xmlDocument.CreateElement("saml", "Assertion", Saml2Constants.ASSERTION);
      if (!string.IsNullOrEmpty(this.version))
      {
        xmlElement.SetAttribute("Version", this.version);
      }
      if (!string.IsNullOrEmpty(this.id))
      {
        xmlElement.SetAttribute("ID", this.id);
      }
      // MinValue means the value is unset, so the IssueInstant attribute is left out.
      if (this.issueInstant != DateTime.MinValue)
      {
        xmlElement.SetAttribute("IssueInstant", SamlUtil.ToDateTimeString(this.issueInstant));
      }
      if (this.issuer != null)
      {
        xmlElement.AppendChild(this.issuer.GetXml(xmlDocument));
      }
      if (base.SignatureElement != null)
      {
        // The stored signature may belong to a different document, so it is imported before it is
        // appended.
        xmlElement.AppendChild(xmlDocument.ImportNode(base.SignatureElement, true));
      }
      if (this.subject != null)
      {
        xmlElement.AppendChild(this.subject.GetXml(xmlDocument));
      }
      if (this.conditions != null)
      {
        xmlElement.AppendChild(this.conditions.GetXml(xmlDocument));
      }
      if (this.advice != null)
      {
        xmlElement.AppendChild(this.advice.GetXml(xmlDocument));
      }
      foreach (var statement in this.statements)
      {
        xmlElement.AppendChild(statement.GetXml(xmlDocument));
      }
      return xmlElement;
    }

    /// <summary>
    ///     <para>Gets and sets the advice object that contains additional information 
    /// the asserting party wants to provide that isn't part of the assertion. It is 
    /// primarily used by the IdP in cases where errors occurred during the request processing.</para>
    ///                 <para>This is a child element of the Assertion element.</para>
    ///             
    /// </summary>
    public Advice Advice
    {
      get { return this.advice; }
      set { this.advice = value; }
    }

    /// <summary>
    ///     <para>Gets and sets the conditions that must be evaluated when assessing the 
    /// validity of and/or when using the assertion.</para>
    ///                 <para>This is a child element of the Assertion element.</para>
    ///             
    /// </summary>
    public Conditions Conditions
    {
      get { return this.conditions; }
      set { this.conditions = value; }
    }

    /// <summary>
    ///     <para>Gets and sets the identifier for this object. It contains a string whose value 
    /// conforms to the datatype xs:ID . Such values cannot begin with a numeric 
    /// character, so implementations must take care to generate appropriate values.</para>
    ///                 <para>This is an XML attribute of the Assertion element.</para>        
    /// </summary>
    public override string Id
    {
      get { return this.id; }
      set { this.id = value; }
    }

    /// <summary>
    /// This property gets the child name identifier if the assertion contains such a name identifier,
    /// null otherwise.
    /// </summary>
    public string NameIdentifier
    {
      get
      {
        string nameId = null;
        // Returns null if the subject or its NameId is missing. It does not throw.
        if (this.subject != null && this.subject.NameId != null)
        {
          nameId = this.subject.NameId.NameIdentifier;
        }
        return nameId;
      }
    }

    /// <summary>
    ///     <para>Gets and sets the date and time that the assertion was issued represented 
    /// in UTC format YYYY-MM-DDTHH:MM:SSZ (see the dateTime basic type, see Part 
    /// 2).</para>
    ///                 <para>This is an XML attribute of the Assertion element.</para>
    ///             
    /// </summary>
    public DateTime IssueInstant
    {
      get { return this.issueInstant; }
      set { this.issueInstant = value; }
    }

    /// <summary>
    ///     <para>Gets and sets the assertion issuer.</para>
    ///                 <para>This is a child element of the Assertion element.</para>
    ///             
    /// </summary>
    public Issuer Issuer
    {
      get { return this.issuer; }
      set { this.issuer = value; }
    }

    /// <summary>
    ///     <para>Gets and sets the statements made by the assertion issuer about the subject.</para>
    ///                 <para>This is a child element of the Assertion element.</para>
    ///             
    /// </summary>
    public IList<Statement> Statements
    {
      get { return this.statements; }
      set { this.statements = value; }
    }

    /// <summary>
    ///     <para>Gets and sets the subject of the statements in the assertion. </para>
    ///                 <para>This is a child element of the Assertion element.</para> 
    /// </summary>
    public Subject Subject
    {
      get { return this.subject; }
      set { this.subject = value; }
    }

    /// <summary>
    ///     <para>Gets and sets the version of this assertion.</para>
    ///                 <para>This is an XML attribute of the Assertion element.</para>                  
    /// </summary>
    public string Version
    {
      get { return this.version; }
      set { this.version = value; }
    }

    /// <summary>
    /// This method stores the XML string of this assertion in the serialization data.
    /// </summary>
    [SecurityCritical]
    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // Serializes the whole assertion as its XML string. The matching protected constructor
      // parses this string again.
      info.AddValue("Assertion", ToString());
    }

    /// <summary>
    /// The ID is trimmed before the empty check, so an ID made only of whitespace counts as
    /// missing. The signature reference is built from this trimmed value.
    /// </summary>
    private static string GetId(XmlElement xmlElement)
    {
      string id = xmlElement.GetAttribute("ID").Trim();
      if (string.IsNullOrEmpty(id))
      {
        throw new SamlException(SamlExceptionStatus.MissingId);
      }
      return id;
    }

    private static void AppendSignature(XmlElement xmlElement, XmlElement signatureElement)
    {
      // The signature is imported first because it may have been built in another document.
      // InsertAfter requires a node that belongs to the same document.
      signatureElement = (XmlElement) xmlElement.OwnerDocument.ImportNode(signatureElement, true);

      // Retrieve the <saml:Issuer> element.
      var issuerElement = (XmlElement) xmlElement.SelectSingleNode(@"*[local-name(.) = 'Issuer' and namespace-uri(.) = '"
                                                                   + Saml2Constants.ASSERTION + "']");
      if (issuerElement == null)
      {
        // Without an Issuer there is nothing to place the signature after, so signing fails. By
        // this point the signature has already been computed.
        throw new SamlException("The signature cannot be added as the SAML assertion doesn't contain an Issuer.");
      }
      // The Signature is placed directly after the Issuer, which is the position the SAML schema
      // requires.
      xmlElement.InsertAfter(signatureElement, issuerElement);
    }

    /// <summary>
    ///     <para>This method computes and inserts a signature using the specified signing key, 
    /// key information, inclusive namespaces prefix list, digest method and signature 
    /// method into the specified SAML element.</para>
    /// </summary>
    public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfo keyInfo, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
    {
      // Only null falls back to the default list. An empty string is passed through as an empty
      // list.
      inclusiveNamespacesPrefixList = inclusiveNamespacesPrefixList ?? Defaultinclusivenamespacesprefixlist;
      var signatureElement = SamlUtil.ComputeSignature(xmlElement, GetId(xmlElement), signingKey, keyInfo,
                                                       new AssertionSignedXml(xmlElement.OwnerDocument),
                                                       inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
      AppendSignature(xmlElement, signatureElement);
    }

    /// <summary>
    ///     <para>This method computes and inserts a signature using the specified signing key and     
    /// key information into the specified SAML element.</para>
    /// </summary>
    public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfo keyInfo)
    {
      Sign(xmlElement, signingKey, keyInfo, Defaultinclusivenamespacesprefixlist, null, null);
    }

    /// <summary>
    ///     <para>This method computes and inserts a signature using the specified signing key, 
    /// key information, inclusive namespaces prefix list, digest method and signature 
    /// method into the specified SAML element.</para>
    /// </summary>
    public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfoX509Data keyInfoX509Data, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
    {
      inclusiveNamespacesPrefixList = inclusiveNamespacesPrefixList ?? Defaultinclusivenamespacesprefixlist;
      var signatureElement = SamlUtil.ComputeSignature(xmlElement, GetId(xmlElement), signingKey, keyInfoX509Data,
                                                       new AssertionSignedXml(xmlElement.OwnerDocument),
                                                       inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
      AppendSignature(xmlElement, signatureElement);
    }

    /// <summary>
    ///     <para>This method computes and inserts a signature using the specified signing key and     
    /// key information into the specified SAML element.</para>
    /// </summary>
    public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfoX509Data keyInfoX509Data)
    {
      Sign(xmlElement, signingKey, keyInfoX509Data, Defaultinclusivenamespacesprefixlist, null, null);
    }

    /// <summary>
    ///     <para>This method computes and inserts a signature using the specified signing key, 
    /// x509 certificate collection, inclusive namespaces prefix list, digest method and 
    /// signature method into the specified SAML element.</para>
    /// </summary>
    public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2Collection x509Certificates, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
    {
      inclusiveNamespacesPrefixList = inclusiveNamespacesPrefixList ?? Defaultinclusivenamespacesprefixlist;
      var signatureElement = SamlUtil.ComputeSignature(xmlElement, GetId(xmlElement), signingKey, x509Certificates,
                                                       new AssertionSignedXml(xmlElement.OwnerDocument),
                                                       inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
      AppendSignature(xmlElement, signatureElement);
    }

    /// <summary>
    ///     <para>This method computes and inserts a signature using the specified signing key and     
    /// the specified x509 certificate collection into the specified SAML element.</para>
    /// </summary>
    public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2Collection x509Certificates)
    {
      Sign(xmlElement, signingKey, x509Certificates, Defaultinclusivenamespacesprefixlist, null, null);
    }

    /// <summary>
    ///     <para>This method computes and inserts a signature using the specified signing key, 
    /// x509 certificate, inclusive namespaces prefix list, digest method and signature 
    /// method into the specified SAML element.</para>
    /// </summary>
    public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2 x509Certificate, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
    {
      inclusiveNamespacesPrefixList = inclusiveNamespacesPrefixList ?? Defaultinclusivenamespacesprefixlist;
      var signatureElement = SamlUtil.ComputeSignature(xmlElement, GetId(xmlElement), signingKey, x509Certificate,
                                                       new AssertionSignedXml(xmlElement.OwnerDocument),
                                                       inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
      AppendSignature(xmlElement, signatureElement);
    }

    /// <summary>
    ///     <para>This method computes and inserts a signature using the specified signing key and     
    /// the specified x509 certificate into the specified SAML element.</para>
    /// </summary>
    public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2 x509Certificate)
    {
      Sign(xmlElement, signingKey, x509Certificate, Defaultinclusivenamespacesprefixlist, null, null);
    }

    /// <summary>
    ///     <para>This method computes and inserts a signature using the specified signing key, 
    /// inclusive namespaces prefix list, digest method and signature method into the 
    /// specified SAML element.</para>
    /// </summary>
    public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
    {
      inclusiveNamespacesPrefixList = inclusiveNamespacesPrefixList ?? Defaultinclusivenamespacesprefixlist;
      var signatureElement = SamlUtil.ComputeSignature(xmlElement, GetId(xmlElement), signingKey,
                                                       new AssertionSignedXml(xmlElement.OwnerDocument),
                                                       inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
      AppendSignature(xmlElement, signatureElement);
    }

    /// <summary>
    ///     <para>This method computes and inserts a signature using the specified signing key 
    /// into the specified SAML element.</para>
    /// </summary>
    public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey)
    {
      Sign(xmlElement, signingKey, Defaultinclusivenamespacesprefixlist, null, null);
    }

    /// <summary>
    ///     <para>This method validates a signature of a specified SAML element using 
    /// the specified key information. </para>
    ///                 <para>Returns true if the signature is valid, false otherwise.</para>
    ///             
    /// </summary>
    public static bool Validate(XmlElement xmlElement, KeyInfo keyInfo)
    {
      // AssertionSignedXml is tied to the element's owner document, so the element must belong to
      // a document.
      return SamlUtil.ValidateSignature(xmlElement, keyInfo, new AssertionSignedXml(xmlElement.OwnerDocument));
    }

    /// <summary>
    ///     <para>This method validates a signature of a specified SAML element using 
    /// the specified x509 data.</para>
    ///                 <para>Returns true if the signature is valid, false otherwise.</para>        
    /// </summary>
    public static bool Validate(XmlElement xmlElement, KeyInfoX509Data keyInfoX509Data)
    {
      return SamlUtil.ValidateSignature(xmlElement, keyInfoX509Data, new AssertionSignedXml(xmlElement.OwnerDocument));
    }

    /// <summary>
    ///     <para>This method validates a signature of a specified SAML element using 
    /// the specified x509 certificate. </para>
    ///                 <para>Returns true if the signature is valid, false otherwise.</para>
    ///             
    /// </summary>
    public static bool Validate(XmlElement xmlElement, X509Certificate2 x509Certificate)
    {
      return SamlUtil.ValidateSignature(xmlElement, x509Certificate, new AssertionSignedXml(xmlElement.OwnerDocument));
    }

    /// <summary>
    ///     <para>This method validates a signature of a specified SAML element using 
    /// the specified public key. </para>
    ///                 <para>Returns true if the signature is valid, false otherwise.</para>        
    /// </summary>
    public static bool Validate(XmlElement xmlElement, AsymmetricAlgorithm signingKey)
    {
      return SamlUtil.ValidateSignature(xmlElement, signingKey, new AssertionSignedXml(xmlElement.OwnerDocument));
    }

    /// <summary>
    /// <para>This method validates a signature of a specified SAML element.</para>
    /// <para>Returns true if the signature is valid, false otherwise.</para> 
    /// </summary>
    public static bool Validate(XmlElement xmlElement)
    {
      return SamlUtil.ValidateSignature(xmlElement, new AssertionSignedXml(xmlElement.OwnerDocument));
    }

    /// <summary>
    /// This method selects assertion XML elements within the specified XML element.
    /// </summary>
    public static IList<XmlElement> Select(XmlElement xmlElement)
    {
      IList<XmlElement> xmlElements = new List<XmlElement>();
      foreach (XmlElement assertion in xmlElement.SelectNodes(@"//*[local-name(.) = 'Assertion' and namespace-uri(.) = '" +
                                                              Saml2Constants.ASSERTION + "']"))
      {
        // Signed assertions are replaced by the prepared element that PrefixSignedXml validation
        // expects. Unsigned assertions are returned as they are.
        if (SamlUtil.IsSigned(assertion))
        {
          xmlElements.Add(SamlUtil.PrepareForSignatureValidation(assertion));
        }
        else
        {
          xmlElements.Add(assertion);
        }
      }
      return xmlElements;
    }

    /// <summary>
    /// If no owner document exists yet, the assertion is first serialized so the signer has a
    /// document to work on.
    /// </summary>
    protected override PrefixSignedXml CreateSignedXml()
    {
      if (OwnerDocument == null)
      {
        var xmlElement = GetXml();
        OwnerDocument = xmlElement.OwnerDocument;
      }

      return new AssertionSignedXml(OwnerDocument);
    }
  }
}
