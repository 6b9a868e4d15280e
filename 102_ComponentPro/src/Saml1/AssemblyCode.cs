using System;
using System.IO;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
    /// <summary>
    /// <para>
    /// A <b>&lt;saml:Conditions&gt</b> element specifies the set of conditions that MUST be evaluated when
    /// assessing the validity of and when using the assertion to establish a security context. The
    /// following schema fragment defines the &lt;Conditions&gt element:
    /// </para>
    /// <code>
    ///  &lt;element name="Conditions" type="saml:ConditionsType"/&gt;
    ///  &lt;complexType name="ConditionsType"&gt;
    ///    &lt;choice minOccurs="0" maxOccurs="unbounded"&gt;
    ///      &lt;element ref="saml:Condition"/&gt;
    ///      &lt;element ref="saml:AudienceRestrictionCondition"/&gt;
    ///      &lt;element ref="saml:DoNotCacheCondition"/&gt;
    ///    &lt;/choice&gt;
    ///    &lt;attribute name="NotBefore" type="dateTime" use="optional"/&gt;
    ///    &lt;attribute name="NotOnOrAfter" type="dateTime" use="optional"/&gt;
    ///  &lt;/complexType&gt;
    /// </code>
    /// </summary>
    public class Conditions : SamlObject
    {

        /// <summary>
        /// The two flags record whether each time bound is present, separately from the DateTime
        /// values. This is needed because a DateTime can never be null. Without a flag, a default
        /// value would be written out and checked as if it were a real bound.
        /// </summary>
        private bool m_hasNotBefore;
        private bool m_hasNotOnOrAfter;
        private DateTime m_notBefore;
        private DateTime m_notOnOrAfter;
        private System.Collections.Generic.IList<Condition> m_conditions = new System.Collections.Generic.List<Condition>();

        /// <summary>
        /// Constructs an instance of SAML conditions.
        /// </summary>
        public Conditions() : base(null)
        {
        }

        /// <summary>
        /// Constructs an instance of SAML conditions with time constraints. This constructor set
        /// both the <b>NotBefore</b> and <b>NotOnOrAfter</b> conditions.
        /// </summary>
        /// <param name="timeSpan">The time span used to calculate the time stamps.</param>
        public Conditions(TimeSpan timeSpan) : base(null)
        {
            // UtcNow is read only once, so both bounds sit an equal distance from the same
            // instant. For example, at 12:00:00 with a span of 5 minutes, the valid window is
            // 11:55:00 (inclusive) to 12:05:00 (exclusive).
            var now = DateTime.UtcNow;
            m_notBefore = now.Subtract(timeSpan);
            m_notOnOrAfter = now.Add(timeSpan);

            m_hasNotBefore = true;
            m_hasNotOnOrAfter = true;
        }

        /// <summary>
        /// Initialized a conditions object with an xml element.
        /// </summary>
        /// <param name="xmlElement">The xml element from which to initialize this conditions object.</param>
        /// <exception cref="SamlException">
        /// An error occurs in the Xml element when constructing this object.
        /// </exception>
        public Conditions(XmlElement xmlElement) : base(xmlElement)
        {
            // IsValid throws ArgumentNullException when the element is null. A non-null element
            // that is not saml:Conditions raises a SamlException instead.
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotConditions);
            }

            // An attribute that is absent leaves its flag false, so no bound is applied in that
            // direction. An attribute that is present but cannot be parsed throws from ToDateTime.
            if (xmlElement.HasAttribute("NotBefore"))
            {
                m_notBefore = SamlUtil.ToDateTime(xmlElement.GetAttribute("NotBefore"), "NotBefore");
                m_hasNotBefore = true;
            }

            if (xmlElement.HasAttribute("NotOnOrAfter"))
            {
                m_notOnOrAfter = SamlUtil.ToDateTime(xmlElement.GetAttribute("NotOnOrAfter"), "NotOnOrAfter");
                m_hasNotOnOrAfter = true;
            }

            // Only AudienceRestrictionCondition and DoNotCacheCondition children are kept. Other
            // condition elements are dropped silently and will not show up again in GetXml.
            foreach (XmlNode childNode in xmlElement.ChildNodes)
            {
                if (childNode is XmlElement)
                {
                    var childElement = (XmlElement)childNode;

                    if (AudienceRestrictionCondition.IsValid(childElement))
                    {
                        m_conditions.Add(new AudienceRestrictionCondition(childElement));
                    }
                    else if (DoNotCacheCondition.IsValid(childElement))
                    {
                        m_conditions.Add(new DoNotCacheCondition(childElement));
                    }
                }
            }
        }

        /// <summary>
        /// Initializes a conditions object with a NotBefore (inclusive) and a NotOnOrAfter (exclusive).
        /// </summary>
        /// <param name="notBefore">The NotBefore timestamp value, inclusive.</param>
        /// <param name="notOnOrAfter">The NotOnOrAfter timestamp value, exclusive.</param>
        public Conditions(DateTime notBefore, DateTime notOnOrAfter) : base(null)
        {
            m_notBefore = notBefore;
            m_notOnOrAfter = notOnOrAfter;

            m_hasNotBefore = true;
            m_hasNotOnOrAfter = true;
        }

        #region IsValid

        /// <summary>
        /// Indicates whether the specified XML element is a valid SAML conditions element (“Conditions”).
        /// </summary>
        /// <param name="xmlElement">The XML element to validate.</param>
        /// <returns>true if the specified element is a SAML conditions element (“Conditions”); otherwise, false.</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null)
            {
                throw new ArgumentNullException("xmlElement");
            }

            return xmlElement.LocalName.Equals("Conditions") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
        }

        #endregion

        /// <summary>
        /// Returns a value indicating whether this conditions object is within the specified time stamp.
        /// </summary>
        /// <returns>
        /// It returns true if the current system time (UTC) is greater than or equal to the NotBefore
        /// timestamp and is smaller than the NotOnOrAfter timestamp.
        /// </returns>
        public bool IsWithin()
        {
            var now = DateTime.UtcNow;

            // NotBefore is inclusive. When now equals NotBefore exactly, the check passes.
            if (m_hasNotBefore && now < m_notBefore)
            {
                return false;
            }

            // NotOnOrAfter is exclusive. When now equals NotOnOrAfter exactly, the check fails.
            if (m_hasNotOnOrAfter && now >= m_notOnOrAfter)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a value indicating whether this conditions object is within the specified time stamp.
        /// </summary>
        /// <param name="clockSkew">The clock skew between the two systems.</param>
        /// <returns>
        /// It returns true if the current system time (UTC) is greater than or equal to the NotBefore
        /// timestamp (with clock skews allowed) and is smaller than the NotOnOrAfter timestamp (with clock
        /// skews allowed).
        /// </returns>
        public bool IsWithin(TimeSpan clockSkew)
        {
            var now = DateTime.UtcNow;

            // The skew widens the window at both ends. For example, with NotBefore at 12:00,
            // NotOnOrAfter at 12:10 and a 2-minute skew, any time from 11:58 up to but not
            // including 12:12 is accepted. A negative skew narrows the window instead.
            if (m_hasNotBefore && now < m_notBefore - clockSkew)
            {
                return false;
            }

            if (m_hasNotOnOrAfter && now >= m_notOnOrAfter + clockSkew)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets an XML element representation of this object.
        /// </summary>
        /// <param name="xmlDocument">The XML document to which the return XML element belongs.</param>
        /// <returns>The XML element representation of this object.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            // Unlike the other GetXml methods here, this one does not check xmlDocument for null,
            // so a null document fails with a NullReferenceException.
            var xmlElement = xmlDocument.CreateElement("saml", "Conditions", "urn:oasis:names:tc:SAML:1.0:assertion");

            if (m_hasNotBefore)
            {
                xmlElement.SetAttribute("NotBefore", SamlUtil.ToDateTimeString(m_notBefore));
            }

            if (m_hasNotOnOrAfter)
            {
                xmlElement.SetAttribute("NotOnOrAfter", SamlUtil.ToDateTimeString(m_notOnOrAfter));
            }

            // Only the two known condition types are written out. Any other Condition subclass in
            // the list is left out of the XML.
            foreach (var condition in m_conditions)
            {
                if (condition is AudienceRestrictionCondition)
                {
                    xmlElement.AppendChild(condition.GetXml(xmlDocument));
                }
                else if (condition is DoNotCacheCondition)
                {
                    xmlElement.AppendChild(condition.GetXml(xmlDocument));
                }
            }

            return xmlElement;
        }

        /// <summary>
        /// Gets or sets this Conditions object's underlying conditions.
        /// </summary>
        public System.Collections.Generic.IList<Condition> ConditionsList
        {
            get { return m_conditions; }
            // The list is stored by reference, so changes the caller makes later show up here.
            // Setting it to null makes GetXml throw.
            set { m_conditions = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the NotBefore attribute is present.
        /// </summary>
        public bool HasNotBefore
        {
            get { return m_hasNotBefore; }
        }

        /// <summary>
        /// Gets a value indicating whether the NotOnOrAfter attribute is present.
        /// </summary>
        public bool HasNotOnOrAfter
        {
            get { return m_hasNotOnOrAfter; }
        }

        /// <summary>
        /// <para>
        /// Gets or sets the NotBefore timestamp value. If this value is not present, the HasNotBefore
        /// property should return false.
        /// </para>
        /// <para>
        /// This value is inclusive, so that the instant in time appearing in this attribute marks the first
        /// instant at which the statement can be considered valid. If the value is unspecified, interpreters
        /// MUST assume that the statement's validity is not restricted by a start time.
        /// </para>
        /// </summary>
        public System.DateTime NotBefore
        {
            get { return m_notBefore; }
            // Setting either bound also turns on its presence flag. Once set, a bound cannot be
            // cleared through this class.
            set
            {
                m_notBefore = value;
                m_hasNotBefore = true;
            }
        }

        /// <summary>
        /// <para>
        /// Gets or sets the NotOnOrAfter timestamp value. If this value is not present, the HasNotOnOrAfter
        /// property should return false.
        /// </para>
        /// <para>
        /// This value is exclusive, so that the instant in time appearing in this attribute marks the first
        /// instant at which the statement is no longer valid. If the value is unspecified, interpreters MUST
        /// assume that the statement's validity is not restricted by an end time.
        /// </para>
        /// </summary>
        public System.DateTime NotOnOrAfter
        {
            get { return m_notOnOrAfter; }
            set
            {
                m_notOnOrAfter = value;
                m_hasNotOnOrAfter = true;
            }
        }
    }


}
namespace ComponentPro.Saml1
{
    /// <summary>
    /// <para>
    /// A <b>saml:ConfirmationMethod</b> element is used to specify a method that the relying party may use
    /// to confirm that the request originator indeed is the subject of the request. The set of possible
    /// methods is subject to constraints imposed by the profile in use.
    /// </para>
    /// <para>
    /// The following sub-sections describe the confirmation methods defined in this specification. New
    /// methods may be defined in other specifications or in future versions of this specification.
    /// </para>
    /// <para>
    /// The following schema fragment defines the &lt;ConfirmationMethod&gt element:
    /// </para>
    /// <code>
    ///   &lt;element name="ConfirmationMethod" type="anyURI"/&gt;
    /// </code>
    /// </summary>
    public class ConfirmationMethod : SamlObject
    {

        private string m_method;

        /// <summary>
        /// Initializes an instance of ConfirmationMethod xml element.
        /// </summary>
        public ConfirmationMethod() : base(null) { }

        /// <summary>
        /// Iniitializes an instance of ConfirmationMethod class with the specified method.
        /// </summary>
        /// <param name="method">The method specification.</param>
        public ConfirmationMethod(string method) : base(null)
        {
            m_method = method;
        }

        /// <summary>
        /// Initializes an instance of ConfirmationMethod
        /// </summary>
        /// <param name="xmlElement">The xml element from which to load the confirmation method.</param>
        /// <exception cref="SamlException">
        /// An error occurs in the Xml element when constructing this object.
        /// </exception>
        public ConfirmationMethod(XmlElement xmlElement) : base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAConfirmationMethod);
            }

            // The text is trimmed, so leading and trailing whitespace in the XML is not kept.
            m_method = xmlElement.InnerText.Trim();
        }

        #region IsValid

        /// <summary>
        /// Indicates whether the specified XML element is a valid SAML confirmation method element
        /// (“ConfirmationMethod”).
        /// </summary>
        /// <param name="xmlElement">The XML element to validate.</param>
        /// <returns>true if the specified element is a SAML confirmation method element
        /// (“ConfirmationMethod “); otherwise, false.
        /// </returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null)
            {
                throw new ArgumentNullException("xmlElement");
            }

            return xmlElement.LocalName.Equals("ConfirmationMethod") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
        }

        #endregion

        /// <summary>
        /// Gets an XML element representation of this object.
        /// </summary>
        /// <param name="xmlDocument">The XML document to which the return XML element belongs.</param>
        /// <returns>The XML element representation of this object.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            if (xmlDocument == null)
            {
                throw new ArgumentNullException("xmlDocument");
            }

            XmlElement xmlElement = xmlDocument.CreateElement("saml", "ConfirmationMethod", "urn:oasis:names:tc:SAML:1.0:assertion");
            // A null method produces an element with no text content.
            xmlElement.AppendChild(xmlDocument.CreateTextNode(m_method));

            return xmlElement;
        }

        /// <summary>
        /// Gets or sets the method.
        /// </summary>
        public string Method
        {
            get { return m_method; }
            set { m_method = value; }
        }
    }

}
namespace ComponentPro.Saml1
{


    /// <summary>
    /// Represents a SAML do-not-cache condition.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The <b>saml:Assertion/saml:Conditions/saml:DoNotCacheCondition</b> element indicates that
    /// the assertion advises against caching the enclosed statement for future use. It is meant to
    /// protect transient assertions (such as certain autnentication statements) from being cached
    /// for future use.
    /// </para>
    /// <para>
    /// The following schema fragment defines the &lt;DoNotCacheCondition&gt element:
    /// </para>
    /// <code xml:space="preserve">
    ///   &lt;element name="DoNotCacheCondition"&gt;
    /// </code>
    /// </remarks>
    public class DoNotCacheCondition : Condition
    {
        /// <summary>
        /// Initializes an instance of DoNotCacheCondition class.
        /// </summary>
        public DoNotCacheCondition() : base(null) { }

        /// <summary>
        /// Initializes an instance of DoNotCacheCondition class with an XML element.
        /// </summary>
        /// <param name="xmlElement">The xml element from which to initialize this class.</param>
        /// <exception cref="SamlException">
        /// An error occurs in the Xml element when constructing this object.
        /// </exception>
        public DoNotCacheCondition(XmlElement xmlElement) : base(null)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotACacheCondition);
            }
        }


        #region IsValid
        /// <summary>
        /// Indicates whether the specified XML element is a valid SAML "DoNotCacheCondition" element.
        /// </summary>
        /// <param name="xmlElement">The XML element to validate.</param>
        /// <returns>true if the specified element is a SAML "DoNotCacheCondition" element; otherwise, false.</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null)
            {
                throw new ArgumentNullException("xmlElement");
            }

            return xmlElement.LocalName.Equals("DoNotCacheCondition") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
        }
        #endregion

        /// <summary>
        /// Gets an XML element representation of this object.
        /// </summary>
        /// <param name="xmlDocument">The XML document to which the return XML element belongs.</param>
        /// <returns>The XML element representation of this object.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            if (xmlDocument == null)
            {
                throw new ArgumentNullException("xmlDocument");
            }

            return xmlDocument.CreateElement("saml", "DoNotCacheCondition", "urn:oasis:names:tc:SAML:1.0:assertion");
        }
    }

}
namespace ComponentPro.Saml1
{
    /// <summary>
    /// <para>
    /// A <b>saml:Evidence</b> element determines, according to the implemented authorization policy,
    /// whether the assertions contained in the evidence themselves FORM the basis for the authorization
    /// decision. The following schema fragment defines the &lt;Evidence&gt element:
    /// </para>
    /// <code>
    ///   &lt;element name="Evidence" type="saml:EvidenceType"/&gt;
    ///   &lt;complexType name="EvidenceType"&gt;
    ///     &lt;choice maxOccurs="unbounded"&gt;
    ///       &lt;element ref="saml:AssertionIDReference"/&gt;
    ///       &lt;element ref="saml:Assertion"/&gt;
    ///     &lt;/choice&gt;
    ///   &lt;/complexType&gt;
    /// </code>
    /// </summary>
    public class Evidence : SamlObject
    {
        /// <summary>
        /// This is an untyped list. GetXml writes out only AssertionIdReference and Assertion items
        /// and skips everything else, including null.
        /// </summary>
        private System.Collections.IList m_evidence;

        /// <summary>
        /// Initializes an instance of Evidence class.
        /// </summary>
        public Evidence() : base(null)
        {
            m_evidence = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Initializes an instance of Evidence class.
        /// </summary>
        /// <param name="assertion">The assertion, or empty.</param>
        public Evidence(Assertion assertion) : base(null)
        {
            m_evidence = new System.Collections.ArrayList();
            // A null argument is added as a null item. GetXml later skips it.
            m_evidence.Add(assertion);
        }

        /// <summary>
        /// Initializes an instance of Evidence class.
        /// </summary>
        /// <param name="assertionIdReference">The assertion id reference, or empty.</param>
        public Evidence(AssertionIdReference assertionIdReference) : base(null)
        {
            m_evidence = new System.Collections.ArrayList();
            m_evidence.Add(assertionIdReference);
        }

        /// <summary>
        /// Initializes an instance of Evidence class from with an xml element
        /// </summary>
        /// <param name="xmlElement">The xml element from which to populate this evidence object.</param>
        /// <exception cref="SamlException">
        /// An error occurs in the Xml element when constructing this object.
        /// </exception>
        public Evidence(XmlElement xmlElement) : base(xmlElement)
        {
            m_evidence = new System.Collections.ArrayList();

            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnEvidence);
            }

            foreach (XmlNode childNode in xmlElement.ChildNodes)
            {
                if (childNode is XmlElement)
                {
                    var childElement = (XmlElement)childNode;

                    // AssertionIdReference is tested first. The first type whose IsValid accepts
                    // the child decides how it is parsed.
                    if (AssertionIdReference.IsValid(childElement))
                    {
                        m_evidence.Add(new AssertionIdReference(childElement));
                    }
                    else if (Assertion.IsValid(childElement))
                    {
                        m_evidence.Add(new Assertion(childElement));
                    }
                }
            }

        }

        #region IsValid

        /// <summary>
        /// Indicates whether the specified XML element is a valid SAML evidence element (“Evidence”).
        /// </summary>
        /// <param name="xmlElement">The XML element to validate.</param>
        /// <returns>
        /// true if the specified element is a SAML evidence element (“Evidence”);
        /// otherwise, false.
        /// </returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null)
            {
                throw new ArgumentNullException("xmlElement");
            }

            return xmlElement.LocalName.Equals("Evidence") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
        }

        #endregion

        /// <summary>
        /// Gets an XML element representation of this object.
        /// </summary>
        /// <param name="xmlDocument">The XML document to which the return XML element belongs.</param>
        /// <returns>The XML element representation of this object.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            if (xmlDocument == null)
            {
                throw new ArgumentNullException("xmlDocument");
            }

            XmlElement xmlElement = xmlDocument.CreateElement("saml", "Evidence", "urn:oasis:names:tc:SAML:1.0:assertion");

            foreach (object item in m_evidence)
            {
                if (item is AssertionIdReference)
                {
                    xmlElement.AppendChild(((AssertionIdReference)item).GetXml(xmlDocument));
                }
                else if (item is Assertion)
                {
                    xmlElement.AppendChild(((Assertion)item).GetXml(xmlDocument));
                }
            }

            return xmlElement;
        }

        /// <summary>
        /// Gets or sets the id/items of evidence container.
        /// </summary>
        public System.Collections.IList EvidenceList
        {
            get
            {
                return m_evidence;
            }
            set
            {
                m_evidence = value;
            }
        }
    }

}
namespace ComponentPro.Saml1
{
    /// <summary>
    /// Represents a SAML name identifier.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The &lt;saml:NameIdentifier&gt; element specifies a particular security principal by a combination
    /// of a security domain in which the name is unique and an identifier for the entity within that
    /// security domain.
    /// </para>
    /// <para>
    /// The following schema fragment defines the &lt;NameIdentifier&gt element:
    /// </para>
    /// <code>
    ///   &lt;element name="NameIdentifier" type="saml:NameIdentifierType"/&gt;
    ///   &lt;complexType name="NameIdentifierType"&gt;
    ///     &lt;simpleContent&gt;
    ///       &lt;extension base="string"&gt;
    ///         &lt;attribute name="NameQualifier" type="string" use="optional"/&gt;
    ///         &lt;attribute name="Format" type="anyURI" use="optional"/&gt;
    ///       &lt;/extension&gt;
    ///     &lt;/simpleContent&gt;
    ///   &lt;/complexType&gt;
    /// </code>
    /// </remarks>
    public class NameIdentifier : SamlObject
    {
        private string m_format;
        private string m_identifierValue;
        private string m_qualifier;

        /// <summary>
        /// Initializes an instance of NameIdentifierElement class.
        /// </summary>
        public NameIdentifier() : base(null) { }

        /// <summary>
        /// Initializes an instance of NameIdentifierElement class with an xml element.
        /// </summary>
        /// <param name="xmlElement">The xml element from which to initialize this name identifier.</param>
        /// <exception cref="SamlException">
        /// An error occurs in the Xml element when constructing this object.
        /// </exception>
        public NameIdentifier(XmlElement xmlElement) : base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotANameIdentifier);
            }

            // Attributes that are absent come back as whatever GetAttributeValue returns for them.
            // GetXml writes an attribute only when its value is not null.
            m_qualifier = XmlUtil.GetAttributeValue(xmlElement, "NameQualifier");
            m_format = XmlUtil.GetAttributeValue(xmlElement, "Format");
            // The identifier text is trimmed, so whitespace around the value in the XML is
            // dropped.
            m_identifierValue = xmlElement.InnerText.Trim();
        }

        /// <summary>
        /// Initializes an instance of NameIdentifierElement class toith a specified identifier.
        /// </summary>
        /// <param name="nameQualifier">The name qualifier for the name identifier.</param>
        /// <param name="format">The format of the name identifier.</param>
        /// <param name="identifierValue">The value of the identifier.</param>
        public NameIdentifier(string nameQualifier, string format, string identifierValue) : base(null)
        {
            m_qualifier = nameQualifier;
            m_format = format;
            m_identifierValue = identifierValue;
        }

        #region IsValid

        /// <summary>
        /// Indicates whether the specified XML element is a valid SAML name identifier (“NameIdentifier”).
        /// </summary>
        /// <param name="xmlElement">The XML element to validate.</param>
        /// <returns>true if the specified element is a SAML name identifier (“NameIdentifier”);
        /// otherwise, false.
        /// </returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null)
            {
                throw new ArgumentNullException("xmlElement");
            }

            return xmlElement.LocalName.Equals("NameIdentifier") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
        }

        #endregion

        /// <summary>
        /// Gets an XML element representation of this object.
        /// </summary>
        /// <param name="xmlDocument">The XML document to which the return XML element belongs.</param>
        /// <returns>The XML element representation of this object.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            if (xmlDocument == null)
            {
                throw new ArgumentNullException("xmlDocument");
            }

            var xmlElement = xmlDocument.CreateElement("saml", "NameIdentifier", "urn:oasis:names:tc:SAML:1.0:assertion");

            if (m_qualifier != null)
            {
                xmlElement.SetAttribute("NameQualifier", m_qualifier);
            }

            if (m_format != null)
            {
                xmlElement.SetAttribute("Format", m_format);
            }

            // The identifier is written as a text node, so XML special characters in it are
            // escaped rather than read as markup.
            xmlElement.AppendChild(xmlDocument.CreateTextNode(m_identifierValue));

            return xmlElement;
        }

        /// <summary>
        /// Gets or sets the format.
        /// </summary>
        public string Format
        {
            get { return m_format; }
            set { m_format = value; }
        }

        /// <summary>
        /// Gets or sets the qualifier.
        /// </summary>
        public string Qualifier
        {
            get { return m_qualifier; }
            set { m_qualifier = value; }
        }

        /// <summary>
        /// Gets or sets the identifier value.
        /// </summary>
        public string Value
        {
            get { return m_identifierValue; }
            set { m_identifierValue = value; }
        }

        /// <summary>
        /// Prints familiar string representation for debugging purpose.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "NameId, Format: {0}, Qualifier: {1}, Value: {2}", 
                m_format, m_qualifier, m_identifierValue);
        }
    }
}
namespace ComponentPro.Saml1
{
    /// <summary>
    /// <para>
    /// A SAML requester issues a SAML request by sending a &lt;saml:Request&gt element to a responder.
    /// The SAML responder processes each of the contained queries and returns a &lt;samlp:Response&gt element
    /// in reply containing the answers to each question (or a relevant error).
    /// </para>
    /// <para>
    /// Saml request can be sent to a responder in a SOAP message via HTTP POST.
    /// </para>
    /// <para>
    /// The following schema fragment defines the &lt;Request&gt element:
    /// </para>
    /// <code>
    /// <![CDATA[
    /// <element name="Request" type="samlp:RequestType"/>
    /// <complexType name="RequestType">
    ///     <complexContent>
    ///       <restriction base="anyType">
    /// 	  <sequence>
    /// 	    <element ref="saml:AssertionIDReference" maxOccurs="unbounded"/>
    /// 	  </sequence>
    ///       </restriction>
    ///     </complexContent>
    /// </complexType>
    /// ]]>
    /// </code>
    /// </summary>
    /// <example>
    /// <para>
    /// The following code demonstrates the usage of this class. It creates a SAML request, and sends
    /// the request to a responder URL and gets the response.
    /// </para>
    /// <code>
    /// <![CDATA[
    /// var request = new Request();
    /// request.RespondWiths.Add(RespondWith.Assertion);
    /// request.Queries.Add(new AttributeQuery());
    /// 
    /// var response = request.Send("https://responder.example/saml", SoapVersion.Soap11);
    /// ]]>
    /// </code>
    /// </example>
    public class Request : SignableSaml1Object
    {
        private System.Collections.IList m_me;
        private System.DateTime m_issueInstant;
        private int m_majorVersion;
        private int m_minorVersion;
        private string m_id;
        private System.Collections.Generic.IList<RespondWith> m_respondWiths = new System.Collections.Generic.List<RespondWith>();

        /// <summary>
        /// Initializes an instance of Request class.
        /// </summary>
        public Request() : base(null)
        {
            m_me = new System.Collections.ArrayList();
            // Every new request gets a generated RequestID. Signing needs one to refer to.
            m_id = SamlSettings.IdentifierGenerator.Generate();
            m_majorVersion = 1;
            m_minorVersion = 1;
            // IssueInstant is taken in UTC when the object is built, not when it is sent.
            m_issueInstant = DateTime.UtcNow;
        }

        /// <summary>
        /// Initializes an instance of Request class from a base64 encoded string.
        /// </summary>
        /// <param name="base64String">The base64 encoded string.</param>
        public Request(string base64String) : this(SamlUtil.FromBase64String(base64String)) { }

        /// <summary>
        /// Initializes an instance of Request class from an xml element.
        /// </summary>
        /// <param name="xmlElement">The xml element from which to initialize this request from.</param>
        /// <exception cref="SamlException">
        /// An error occurs in the Xml element when constructing this object.
        /// </exception>
        public Request(XmlElement xmlElement) : base(xmlElement)
        {
            InitializeRequest(xmlElement);
        }

        /// <summary>
        /// Unwraps a SOAP envelope to the first element child of its Body. The envelope must be
        /// named "Envelope" in the namespace for the given SOAP version, or a SamlException is
        /// thrown. Whatever element comes first in the Body is returned without checking its name,
        /// so callers check it themselves.
        /// </summary>
        private static XmlElement ExtractSamlMessageElement(XmlElement soapMessage, SoapVersion soapVersion)
        {
            if (!soapMessage.LocalName.Equals("Envelope") || !soapMessage.NamespaceURI.Equals(ComponentPro.Saml.SoapUtil.GetSoapNamespaceURI(soapVersion)))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotASoapMessage);
            }

            // Despite the variable name, this is the SOAP envelope namespace, not the SAML
            // protocol namespace. The SOAP Body element lives in the same namespace as its
            // Envelope.
            string samlpNamespace = ComponentPro.Saml.SoapUtil.GetSoapNamespaceURI(soapVersion);

            var builder = new System.Text.StringBuilder();
            // The XPath matches on local name and namespace URI instead of a prefix, so it needs
            // no XmlNamespaceManager and works with whatever prefix the sender chose.
            builder.AppendFormat("*[local-name(.) = '{0}' and namespace-uri(.) = '{1}']", "Body", samlpNamespace);
            var bodyElement = (XmlElement)soapMessage.SelectSingleNode(builder.ToString());

            if (bodyElement == null)
            {
                throw new SamlException(SamlExceptionStatus.SoapBodyIsMissing);
            }

            // "*" skips text and whitespace nodes, so a Body with indentation before the payload
            // still yields the payload element. Only the first element child is taken; any later
            // ones are ignored.
            var samlpElement = (XmlElement)bodyElement.SelectSingleNode("*");
            if (samlpElement == null)
            {
                throw new SamlException(SamlExceptionStatus.SoapBodyIsEmpty);
            }

            return samlpElement;
        }

        /// <summary>
        /// Creates a request from the request Stream (a web request).
        /// </summary>
        /// <param name="requestStream">The request stream that holds the request.</param>
        /// <param name="soapVersion">The SOAP version to use.</param>
        /// <returns>A request object.</returns>
        public static Request Create(System.IO.Stream requestStream, SoapVersion soapVersion)
        {
            var soapMessageDocument = new XmlDocument() { XmlResolver = null };
            soapMessageDocument.Load(requestStream);

            var request = new Request(soapMessageDocument.DocumentElement, soapVersion);
            return request;
        }

        /// <summary>
        /// Creates a request from the response Stream (a web request).
        /// </summary>
        /// <param name="httpRequest">The HTTP request that holds the request to consume.</param>
        /// <param name="soapVersion">The SOAP version to use.</param>
        /// <returns>A request object.</returns>
        public static Request Create(System.Web.HttpRequestBase httpRequest, SoapVersion soapVersion)
        {
            return Create(httpRequest.InputStream, soapVersion);
        }

        /// <summary>
        /// Creates a request from the response Stream (a web request).
        /// </summary>
        /// <param name="httpRequest">The HTTP request that holds the request to consume.</param>
        /// <param name="soapVersion">The SOAP version to use.</param>
        /// <returns>A request object.</returns>
        public static Request Create(System.Web.HttpRequest httpRequest, SoapVersion soapVersion)
        {
            return Create(httpRequest.InputStream, soapVersion);
        }

        /// <summary>
        /// Initializes a request from an Soap message element.
        /// </summary>
        /// <param name="soapMessage">The xml element that holds the SAML request document.</param>
        /// <param name="soapVersion">The SOAP version to use.</param>
        /// <exception cref="SamlException">
        /// An error occurs in the Xml element when constructing this object.
        /// </exception>
        public Request(XmlElement soapMessage, SoapVersion soapVersion) : base(soapMessage)
        {
            XmlElement samlRequestElement = ExtractSamlMessageElement(soapMessage, soapVersion);
            InitializeRequest(samlRequestElement);
        }

        private void InitializeRequest(XmlElement samlRequestElement)
        {
            m_id = XmlUtil.GetAttributeValue(samlRequestElement, "RequestID");

            try
            {
                m_majorVersion = XmlUtil.ConvertIntegerAttribute(samlRequestElement, "MajorVersion");
                m_minorVersion = XmlUtil.ConvertIntegerAttribute(samlRequestElement, "MinorVersion");
            }
            catch (Exception ex)
            {
                throw new SamlException(ex, SamlExceptionStatus.FailedToConvertVersionNumber);
            }

            m_issueInstant = XmlUtil.ConvertDateTimeAttribute(samlRequestElement, "IssueInstant");

            // The first pass collects only RespondWith children. It runs before the request
            // element's name is verified, so RespondWith elements are read even from an element
            // that then fails verification.
            foreach (XmlNode node in samlRequestElement.ChildNodes)
            {
                if (node is XmlElement)
                {
                    var element = (XmlElement)node;

                    if (RespondWith.IsValid(element))
                    {
                        m_respondWiths.Add(new RespondWith(element));
                    }
                }
            }

            // The query list is replaced rather than appended to, so the Request(XmlElement,
            // SoapVersion) path starts with an empty list even if the base constructor left
            // something behind.
            m_me = new System.Collections.ArrayList();
            // This throws when the element is not a samlp:Request in the SAML 1.0 protocol
            // namespace. When the element came out of a SOAP Body, this is the only check on what
            // that Body held.
            VerifySamlRequestElement(samlRequestElement);

            foreach (XmlNode node in samlRequestElement.ChildNodes)
            {
                if (node is XmlElement)
                {
                    var element = (XmlElement)node;

                    // The signature is kept as the raw XmlElement so it can be re-emitted
                    // unchanged. If there are several signature children, only the last one is
                    // kept.
                    if (SignableSamlObject.IsSignatureElement(element))
                    {
                        SignatureXmlElement = element;
                    }
                    else if (AuthenticationQuery.IsValid(element))
                    {
                        m_me.Add(new AuthenticationQuery(element));
                    }
                    else if (AttributeQuery.IsValid(element))
                    {
                        m_me.Add(new AttributeQuery(element));
                    }
                    else if (AuthorizationDecisionQuery.IsValid(element))
                    {
                        m_me.Add(new AuthorizationDecisionQuery(element));
                    }
                    else if (AssertionIdReference.IsValid(element))
                    {
                        m_me.Add(new AssertionIdReference(element));
                    }
                    else if (AssertionArtifact.IsValid(element))
                    {
                        m_me.Add(new AssertionArtifact(element));
                    }
                }
            }
        }

        #region IsValid
        /// <summary>
        /// Indicates whether the specified XML element is a valid SAML request element (“Request”).
        /// </summary>
        /// <param name="xmlElement">The XML element to validate.</param>
        /// <returns>true if the specified element is a SAML request element (“Request”); otherwise, false.</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null)
            {
                throw new ArgumentNullException("xmlElement");
            }

            return xmlElement.LocalName.Equals("Request") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:protocol");
        }
        #endregion

        /// <summary>
        /// Builds the shared attributes and leading children of a Request on a throwaway "temp"
        /// element. GetXml copies them onto the real samlp:Request element. Child order here is
        /// RespondWith elements first, then any stored signature. That order matches where
        /// PostSignSamlRequest puts a new signature.
        /// </summary>
        private XmlElement CreateRequestElementWithCommonAttributes(XmlDocument xmlDocument)
        {
            var tempElement = xmlDocument.CreateElement("temp");
            tempElement.SetAttribute("RequestID", m_id);
            tempElement.SetAttribute("MajorVersion", m_majorVersion.ToString());
            tempElement.SetAttribute("MinorVersion", m_minorVersion.ToString());
            tempElement.SetAttribute("IssueInstant", SamlUtil.ToDateTimeString(m_issueInstant));

            foreach (var respondWith in m_respondWiths)
            {
                tempElement.AppendChild(respondWith.GetXml(xmlDocument));
            }

            if (SignatureXmlElement != null)
            {
                // ImportNode with deep = true copies the stored signature into the target
                // document. m_signature itself is never moved or changed.
                tempElement.AppendChild(xmlDocument.ImportNode(SignatureXmlElement, true));
            }

            return tempElement;
        }

        /// <summary>
        /// Gets an XML element representation of this object.
        /// </summary>
        /// <param name="xmlDocument">The XML document to which the return XML element belongs.</param>
        /// <returns>The XML element representation of this object.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            if (xmlDocument == null)
            {
                throw new ArgumentNullException("xmlDocument");
            }

            var xmlElement = xmlDocument.CreateElement("samlp", "Request", "urn:oasis:names:tc:SAML:1.0:protocol");

            var elementWithCommonAttributes = CreateRequestElementWithCommonAttributes(xmlDocument);
            foreach (XmlAttribute attribute in elementWithCommonAttributes.Attributes)
            {
                // Attributes are cloned before appending. Appending the original attribute would
                // take it out of the temp element's collection while this loop is still going
                // through it.
                xmlElement.Attributes.Append((XmlAttribute)attribute.Clone());
            }

            foreach (XmlNode node in elementWithCommonAttributes.ChildNodes)
            {
                // Children are imported, not moved. Moving a node out of ChildNodes during this
                // foreach would shift the live list and skip every other child.
                xmlElement.AppendChild(xmlDocument.ImportNode(node, deep: true));
            }

            // Queries are written after the RespondWith elements and the signature, in list order.
            // Items of any type not named here are dropped without an error.
            foreach (object item in m_me)
            {
                if (item is AuthenticationQuery)
                {
                    xmlElement.AppendChild(((AuthenticationQuery)item).GetXml(xmlDocument));
                }
                else if (item is AttributeQuery)
                {
                    xmlElement.AppendChild(((AttributeQuery)item).GetXml(xmlDocument));
                }
                else if (item is AuthorizationDecisionQuery)
                {
                    xmlElement.AppendChild(((AuthorizationDecisionQuery)item).GetXml(xmlDocument));
                }
                else if (item is AssertionIdReference)
                {
                    xmlElement.AppendChild(((AssertionIdReference)item).GetXml(xmlDocument));
                }
                else if (item is AssertionArtifact)
                {
                    xmlElement.AppendChild(((AssertionArtifact)item).GetXml(xmlDocument));
                }
            }

            return xmlElement;
        }

        internal static void VerifySamlRequestElement(XmlElement request)
        {
            if (!IsValid(request))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotASamlv11RequestMessage);
            }
        }

        /// <summary>
        /// Gets or sets the queries/requests we want to send in the saml request.
        /// </summary>
        public System.Collections.IList Queries
        {
            get { return m_me; }
            set { m_me = value; }
        }

        /// <summary>
        /// Gets or sets the issue instance of this request.
        /// </summary>
        public System.DateTime IssueInstant
        {
            get { return m_issueInstant; }
            set { m_issueInstant = value; }
        }

        /// <summary>
        /// Gets or sets the major version number.
        /// </summary>
        public int MajorVersion
        {
            get { return m_majorVersion; }
            set { m_majorVersion = value; }
        }

        /// <summary>
        /// Gets or sets the minor version number.
        /// </summary>
        public int MinorVersion
        {
            get { return m_minorVersion; }
            set { m_minorVersion = value; }
        }

        /// <summary>
        /// Gets or sets the xml element id.
        /// </summary>
        public override string Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        /// <summary>
        /// Gets or sets the respond withs.
        /// </summary>
        public System.Collections.Generic.IList<RespondWith> RespondWiths
        {
            get { return m_respondWiths; }
            set { m_respondWiths = value; }
        }

        /// <summary>
        /// Creates the signed xml object for signature creation/validation.
        /// </summary>
        protected override PrefixSignedXml CreateSignedXml()
        {
            // The document is built once and cached in m_xmlDocument. Later signing or validation
            // reuses it, so changes to the object after the first call are not reflected in the
            // signed XML.
            if (OwnerDocument == null)
            {
                var xmlElement = GetXml();
                OwnerDocument = xmlElement.OwnerDocument;
            }

            return new PrefixXmlSignedXml(OwnerDocument);
        }

        /// <summary>
        /// Sends the SAML request in a SOAP message via HTTP POST to the specified responder.
        /// </summary>
        /// <param name="webRequest">The options for the web request.</param>
        /// <param name="soapVersion">The SOAP version used when sending POST requests.</param>
        /// <returns>The SAML response from the responder.</returns>
        /// <exception cref="SamlException">Throws the SAML exception if failed to send the request.</exception>
        public Response Send(System.Net.WebRequest webRequest, SoapVersion soapVersion)
        {
            if (webRequest == null)
            {
                throw new ArgumentNullException("webRequest");
            }

            try
            {
                // PreserveWhitespace keeps whitespace-only text nodes exactly as they are.
                // Whitespace inside signed content changes the digest, so dropping it would break
                // the signature. With XmlResolver set to null, no external entities or DTDs are
                // fetched when the response is loaded into this document.
                var doc = new System.Xml.XmlDocument() { PreserveWhitespace = true, XmlResolver = null };
                var soapMessageElement = ToSoap(doc, soapVersion);
                doc.AppendChild(soapMessageElement);

                // The full SOAP request is written to the trace, including any signature and
                // identifiers it holds.
                ComponentPro.Saml.Diagnostics.SamlTrace.Log(ComponentPro.Saml.Diagnostics.LogLevel.Info, "SOAP request to send: {0}", doc.OuterXml);
                
                webRequest.Method = "POST";
                webRequest.ContentType = "text/xml";
                // SOAP 1.1 requires a SOAPAction header. This value is the action URI used for
                // SAML 1.x SOAP bindings.
                webRequest.Headers.Add("SOAPAction", "http://oasis-open.org/committees/security");

                // The request stream has to be closed before GetResponse is called, or the body is
                // never finished. The using block makes sure it is closed.
                using (Stream requestStream = webRequest.GetRequestStream())
                {
                    doc.Save(requestStream);
                }

                using (var webResponse = webRequest.GetResponse())
                {
                    using (var responseReader = new System.IO.StreamReader(webResponse.GetResponseStream()))
                    {
                        string content = responseReader.ReadToEnd();
                        // The same document is reused. LoadXml replaces its whole content, so the
                        // request envelope appended above is gone from here on.
                        doc.LoadXml(content);

                        ComponentPro.Saml.Diagnostics.SamlTrace.Log(ComponentPro.Saml.Diagnostics.LogLevel.Info, "Received SOAP response: {0}", content);
                    }
                }

                // The response envelope has to be the same SOAP version as the request. A
                // different version fails the namespace check in ExtractSamlMessageElement.
                soapMessageElement = doc.DocumentElement;
                XmlElement samlXmlElement = ExtractSamlMessageElement(soapMessageElement, soapVersion);
                var samlResponse = new Response(samlXmlElement);

                // This check avoids serializing the whole response just to log it when tracing is
                // below Normal.
                if (ComponentPro.Saml.Diagnostics.SamlTrace.LogLevel >= ComponentPro.Saml.Diagnostics.LogLevel.Info)
                {
                    ComponentPro.Saml.Diagnostics.SamlTrace.Log(ComponentPro.Saml.Diagnostics.LogLevel.Info, "SAML message extracted: {0}", samlResponse.GetXml().OuterXml);
                }

                return samlResponse;
            }
            catch (Exception ex)
            {
                throw new SamlException(ex, SamlExceptionStatus.FailedToSendSaml);
            }
        }

        /// <summary>
        /// Sends the SAML request in a SOAP message via HTTP POST to the specified responder.
        /// </summary>
        /// <param name="url">The URL of the responder to which requests are sent.</param>
        /// <param name="soapVersion">The SOAP version used when sending POST requests.</param>
        /// <returns>The SAML response from the responder.</returns>
        /// <exception cref="SamlException">Throws the SAML exception if fauled to send the request.</exception>
        public Response Send(string url, SoapVersion soapVersion)
        {
            try
            {
                // WebRequest.Create throws on a null or malformed URL, and that too is wrapped as
                // FailedToSendSaml. A failure inside Send(WebRequest, ...) is wrapped a second
                // time here.
                var webRequest = System.Net.WebRequest.Create(url);
                return Send(webRequest, soapVersion);
            }
            catch (Exception ex)
            {
                throw new SamlException(ex, SamlExceptionStatus.FailedToSendSaml);
            }
        }


        /// <summary>
        /// The RequestID is the reference the signature points to, so signing without one is
        /// refused. An empty attribute counts as missing.
        /// </summary>
        private static string GetRequestId(XmlElement xmlElement)
        {
            string id = xmlElement.GetAttribute("RequestID");
            if (string.IsNullOrEmpty(id))
            {
                throw new SamlException(SamlExceptionStatus.MissingTheRequestId);
            }

            return id;
        }

        /// <summary>
        /// Puts the signature right after the last RespondWith child, or first if there are none.
        /// This is the same position CreateRequestElementWithCommonAttributes uses, so signed and
        /// rebuilt requests keep the same child order.
        /// </summary>
        private static void PostSignSamlRequest(XmlElement requestElement, XmlElement signatureElement)
        {
            // The XPath matches on local name and namespace URI so it works with any prefix. "*"
            // covers element children only.
            XmlNodeList respondWithNodes = requestElement.SelectNodes("*[local-name(.) = 'RespondWith' and namespace-uri(.) = 'urn:oasis:names:tc:SAML:1.0:protocol']");

            if (respondWithNodes.Count > 0)
            {
                requestElement.InsertAfter(signatureElement, respondWithNodes[respondWithNodes.Count - 1]);
            }
            else
            {
                requestElement.PrependChild(signatureElement);
            }
        }

        /// <summary>
        /// <para>
        /// Signs this request object with an <see cref="System.Security.Cryptography.AsymmetricAlgorithm"/>,
        /// and a custom <see cref="System.Security.Cryptography.Xml.KeyInfo"/>.
        /// </para>
        /// </summary>
        /// <param name="xmlElement">The xml element that contains the request object.</param>
        /// <param name="signingKey">The key material used for signing.</param>
        /// <param name="keyInfo">The KeyInfo element to put in the signature element.</param>
        /// <param name="inclusiveNamespacesPrefixList">The namespace prefixes used when signing.</param>
        /// <param name="digestMethod">The digest method of the signature element.</param>
        /// <param name="signatureMethod">The signature method of the signature element.</param>
        public static void Sign(XmlElement xmlElement, System.Security.Cryptography.AsymmetricAlgorithm signingKey,
            System.Security.Cryptography.Xml.KeyInfo keyInfo, string inclusiveNamespacesPrefixList,
            string digestMethod, string signatureMethod)
        {
            // Null means the default list of inclusive namespace prefixes is used. An empty string
            // is passed through as it is.
            if (inclusiveNamespacesPrefixList == null)
            {
                inclusiveNamespacesPrefixList = "#default samlp saml ds xs xsi";
            }

            string requestId = GetRequestId(xmlElement);
            // The signature covers the element through its RequestID reference. It is added to the
            // element only after it has been computed, so it is not part of the content it signs.
            XmlElement signatureElement = SamlUtil.ComputeSignature(xmlElement, requestId, signingKey, keyInfo, 
                new PrefixXmlSignedXml(xmlElement), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);

            PostSignSamlRequest(xmlElement, signatureElement);
        }

        /// <summary>
        /// <para>
        /// Signs this request object with an <see cref="System.Security.Cryptography.AsymmetricAlgorithm"/>.
        /// </para>
        /// </summary>
        /// <param name="xmlElement">The xml element that contains the request object.</param>
        /// <param name="signingKey">The key material used to sign.</param>
        /// <param name="keyInfo">The KeyInfo element to put in the signature element.</param>
        public static void Sign(XmlElement xmlElement, System.Security.Cryptography.AsymmetricAlgorithm signingKey,
            System.Security.Cryptography.Xml.KeyInfo keyInfo)
        {
            Sign(xmlElement, signingKey, keyInfo, "#default samlp saml ds xs xsi", null, null);
        }

        /// <summary>
        /// Signs this request object with an <see cref="System.Security.Cryptography.AsymmetricAlgorithm"/>,
        /// a <see cref="System.Security.Cryptography.Xml.KeyInfoX509Data"/>.
        /// </summary>
        /// <param name="xmlElement">The xml element that contains the request object.</param>
        /// <param name="signingKey">The key material used for signing.</param>
        /// <param name="keyInfoX509Data">The KeyInfoX509Data element to put in the signature element.</param>
        /// <param name="inclusiveNamespacesPrefixList">The namespace prefixes used when signing.</param>
        /// <param name="digestMethod">The digest method of the signature element.</param>
        /// <param name="signatureMethod">The signature method of the signature element.</param>
        public static void Sign(XmlElement xmlElement, System.Security.Cryptography.AsymmetricAlgorithm signingKey,
            System.Security.Cryptography.Xml.KeyInfoX509Data keyInfoX509Data, string inclusiveNamespacesPrefixList, 
            string digestMethod, string signatureMethod)
        {
            if (inclusiveNamespacesPrefixList == null)
            {
                inclusiveNamespacesPrefixList = "#default samlp saml ds xs xsi";
            }

            string requestId = GetRequestId(xmlElement);
            XmlElement signatureElement = SamlUtil.ComputeSignature(xmlElement, requestId, signingKey, keyInfoX509Data, 
                new PrefixXmlSignedXml(xmlElement), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);

            PostSignSamlRequest(xmlElement, signatureElement);
        }

        /// <summary>
        /// <para>
        /// Signs this request object with an <see cref="System.Security.Cryptography.AsymmetricAlgorithm"/>,
        /// and an <see cref="System.Security.Cryptography.Xml.KeyInfoX509Data"/>.
        /// </para>
        /// </summary>
        /// <param name="xmlElement">The xml element that contains the request object.</param>
        /// <param name="signingKey">The key material used to sign.</param>
        /// <param name="keyInfoX509Data">The KeyInfoX509Data element to put in the signature element.</param>
        public static void Sign(XmlElement xmlElement, System.Security.Cryptography.AsymmetricAlgorithm signingKey,
            System.Security.Cryptography.Xml.KeyInfoX509Data keyInfoX509Data)
        {
            Sign(xmlElement, signingKey, keyInfoX509Data, "#default samlp saml ds xs xsi", null, null);
        }

        /// <summary>
        /// Signs this request object with an <see cref="System.Security.Cryptography.AsymmetricAlgorithm"/>,
        /// and a collection of <see cref="System.Security.Cryptography.X509Certificates.X509Certificate2"/> objects.
        /// </summary>
        /// <param name="xmlElement">The xml element that contains the request object.</param>
        /// <param name="signingKey">The key material used for signing.</param>
        /// <param name="x509Certificates">The X509 Certificate collection to put in the signature element.</param>
        /// <param name="inclusiveNamespacesPrefixList">The namespace prefixes used when signing.</param>
        /// <param name="digestMethod">The digest method of the signature element.</param>
        /// <param name="signatureMethod">The signature method of the signature element.</param>
        public static void Sign(XmlElement xmlElement, System.Security.Cryptography.AsymmetricAlgorithm signingKey,
            System.Security.Cryptography.X509Certificates.X509Certificate2Collection x509Certificates,
            string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            if (inclusiveNamespacesPrefixList == null)
            {
                inclusiveNamespacesPrefixList = "#default samlp saml ds xs xsi";
            }

            string requestId = GetRequestId(xmlElement);
            XmlElement signatureElement = SamlUtil.ComputeSignature(xmlElement, requestId, signingKey, x509Certificates,
                new PrefixXmlSignedXml(xmlElement), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);

            PostSignSamlRequest(xmlElement, signatureElement);
        }

        /// <summary>
        /// <para>
        /// Signs this request object with an <see cref="System.Security.Cryptography.AsymmetricAlgorithm"/>,
        /// and a collection of <see cref="System.Security.Cryptography.X509Certificates.X509Certificate2"/> objects.
        /// </para>
        /// </summary>
        /// <param name="xmlElement">The xml element that contains the request object.</param>
        /// <param name="signingKey">The key material used to sign.</param>
        /// <param name="x509Certificates">The X509 Certificate collection to put in the signature element.</param>
        public static void Sign(XmlElement xmlElement, System.Security.Cryptography.AsymmetricAlgorithm signingKey,
            System.Security.Cryptography.X509Certificates.X509Certificate2Collection x509Certificates)
        {
            Sign(xmlElement, signingKey, x509Certificates, "#default samlp saml ds xs xsi", null, null);
        }

        /// <summary>
        /// Signs this request object with an <see cref="System.Security.Cryptography.AsymmetricAlgorithm"/>,
        /// and an <see cref="System.Security.Cryptography.X509Certificates.X509Certificate2"/> object.
        /// </summary>
        /// <param name="xmlElement">The xml element that contains the request object.</param>
        /// <param name="signingKey">The key material used for signing.</param>
        /// <param name="x509Certificate">The X509 Certificate object to put in the signature element.</param>
        /// <param name="inclusiveNamespacesPrefixList">The namespace prefixes used when signing.</param>
        /// <param name="digestMethod">The digest method of the signature element.</param>
        /// <param name="signatureMethod">The signature method of the signature element.</param>
        public static void Sign(XmlElement xmlElement, System.Security.Cryptography.AsymmetricAlgorithm signingKey,
            System.Security.Cryptography.X509Certificates.X509Certificate2 x509Certificate,
            string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            if (inclusiveNamespacesPrefixList == null)
            {
                inclusiveNamespacesPrefixList = "#default samlp saml ds xs xsi";
            }

            string requestId = GetRequestId(xmlElement);
            XmlElement signatureElement = SamlUtil.ComputeSignature(xmlElement, requestId, signingKey, x509Certificate,
                new PrefixXmlSignedXml(xmlElement), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);

            PostSignSamlRequest(xmlElement, signatureElement);
        }

        /// <summary>
        /// <para>
        /// Signs this request object with an <see cref="System.Security.Cryptography.AsymmetricAlgorithm"/>,
        /// and an <see cref="System.Security.Cryptography.X509Certificates.X509Certificate2"/> object.
        /// </para>
        /// </summary>
        /// <param name="xmlElement">The xml element that contains the request object.</param>
        /// <param name="signingKey">The key material used to sign.</param>
        /// <param name="x509Certificate">The X509 Certificate object to put in the signature element.</param>
        public static void Sign(XmlElement xmlElement, System.Security.Cryptography.AsymmetricAlgorithm signingKey,
            System.Security.Cryptography.X509Certificates.X509Certificate2 x509Certificate)
        {
            Sign(xmlElement, signingKey, x509Certificate, "#default samlp saml ds xs xsi", null, null);
        }

        /// <summary>
        /// Signs this request object with an <see cref="System.Security.Cryptography.AsymmetricAlgorithm"/>.
        /// </summary>
        /// <param name="xmlElement">The xml element that contains the request object.</param>
        /// <param name="signingKey">The key material used for signing.</param>
        /// <param name="inclusiveNamespacesPrefixList">The namespace prefixes used when signing.</param>
        /// <param name="digestMethod">The digest method of the signature element.</param>
        /// <param name="signatureMethod">The signature method of the signature element.</param>
        public static void Sign(XmlElement xmlElement, System.Security.Cryptography.AsymmetricAlgorithm signingKey,
            string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            if (inclusiveNamespacesPrefixList == null)
            {
                inclusiveNamespacesPrefixList = "#default samlp saml ds xs xsi";
            }

            string requestId = GetRequestId(xmlElement);
            XmlElement signatureElement = SamlUtil.ComputeSignature(xmlElement, requestId, signingKey,
                new PrefixXmlSignedXml(xmlElement), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);

            PostSignSamlRequest(xmlElement, signatureElement);
        }

        /// <summary>
        /// <para>
        /// Signs this request object with an <see cref="System.Security.Cryptography.AsymmetricAlgorithm"/>.
        /// </para>
        /// </summary>
        /// <param name="xmlElement">The xml element that contains the request object.</param>
        /// <param name="signingKey">The key material used to sign.</param>
        public static void Sign(XmlElement xmlElement, System.Security.Cryptography.AsymmetricAlgorithm signingKey)
        {
            Sign(xmlElement, signingKey, "#default samlp saml ds xs xsi", null, null);
        }

        /// <summary>
        /// <para>
        /// Validates the signature of the SAML request element. And the <see cref="System.Security.Cryptography.Xml.KeyInfo"/> is
        /// used to resolve the signature validation keys.
        /// </para>
        /// </summary>
        /// <param name="xmlElement">The xml element that contains the request object.</param>
        /// <param name="keyInfo">The key info to be used to verify signature.</param>
        /// <returns>
        /// True if the signature is valid; otherwise false is returned.
        /// </returns>
        /// <remarks>
        /// For performance consideration when validating multiple times in a loop,
        /// always use the overload that takes a <see cref="System.Security.Cryptography.AsymmetricAlgorithm"/> instance instead of
        /// the overload that takes an <see cref="System.Security.Cryptography.Xml.KeyInfo"/> instance.</remarks>
        public static bool Validate(XmlElement xmlElement, System.Security.Cryptography.Xml.KeyInfo keyInfo)
        {
            return SamlUtil.ValidateSignature(xmlElement, keyInfo, new PrefixXmlSignedXml(xmlElement));
        }

        /// <summary>
        /// <para>
        /// Validates the signature of the SAML request element. And the <see cref="System.Security.Cryptography.Xml.KeyInfoX509Data"/>
        /// is used to resolve the signature validation keys.
        /// </para>
        /// </summary>
        /// <param name="xmlElement">The xml element that contains the request object.</param>
        /// <param name="keyInfoX509Data">The key info X509 data used to verify signature.</param>
        /// <returns>
        /// True if the signature is valid; otherwise false is returned.
        /// </returns>
        /// <remarks>
        /// For performance consideration when validating multiple times in a loop,
        /// always use the overload that takes a <see cref="System.Security.Cryptography.AsymmetricAlgorithm"/> instance instead of
        /// the overload that takes an <see cref="System.Security.Cryptography.Xml.KeyInfoX509Data"/> instance.</remarks>
        public static bool Validate(XmlElement xmlElement, System.Security.Cryptography.Xml.KeyInfoX509Data keyInfoX509Data)
        {
            return SamlUtil.ValidateSignature(xmlElement, keyInfoX509Data, new PrefixXmlSignedXml(xmlElement));
        }

        /// <summary>
        /// <para>
        /// Validates the signature of the SAML request element. And the <see cref="System.Security.Cryptography.AsymmetricAlgorithm"/>
        /// is used to resolve the signature validation key.
        /// </para>
        /// </summary>
        /// <param name="xmlElement">The xml element that contains the request object.</param>
        /// <param name="signingKey">The key material used to verify signature.</param>
        /// <returns>
        /// True if the signature is valid; otherwise false is returned.
        /// </returns>
        public static bool Validate(XmlElement xmlElement, System.Security.Cryptography.AsymmetricAlgorithm signingKey)
        {
            return SamlUtil.ValidateSignature(xmlElement, signingKey, new PrefixXmlSignedXml(xmlElement));
        }

        /// <summary>
        /// <para>
        /// Validates the signature of the SAML request element. And the <see cref="System.Security.Cryptography.X509Certificates.X509Certificate2"/>
        /// object is used to resolve the signature validation key.
        /// </para>
        /// </summary>
        /// <param name="xmlElement">The xml element that contains the request object.</param>
        /// <param name="x509Certificate">The X509 certificate object used to verify signature.</param>
        /// <returns>
        /// True if the signature is valid; otherwise false is returned.
        /// </returns>
        public static bool Validate(XmlElement xmlElement, System.Security.Cryptography.X509Certificates.X509Certificate2 x509Certificate)
        {
            return SamlUtil.ValidateSignature(xmlElement, x509Certificate, new PrefixXmlSignedXml(xmlElement));
        }

        /// <summary>
        /// <para>
        /// Validates the signature of the SAML request element. The <see cref="System.Security.Cryptography.Xml.KeyInfo"/>
        /// element in the signature element is used to resolve the signature validation key.
        /// </para>
        /// </summary>
        /// <param name="xmlElement">The xml element that contains the request object.</param>
        /// <returns>
        /// True if the signature is valid; otherwise false is returned.
        /// </returns>
        public static bool Validate(XmlElement xmlElement)
        {
            return SamlUtil.ValidateSignature(xmlElement, new PrefixXmlSignedXml(xmlElement));
        }
    }


}
