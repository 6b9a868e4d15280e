using ComponentPro.Saml;
using System;
using System.Collections.Generic;
using System.Xml;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// <para>
    /// AttributeValue specifies by the contents of a saml:Attribute element, and can be of any
    /// well-formed type including but not limited to simple types, structured types, or even XML
    /// elements. If no value is given and xsi:nil is set, then that attribute has no value.
    /// </para>
    /// <para>Supports following data types:</para>
    /// String, Boolean, Integer, DateTime, Decimal, AnyUri, Token, NormalizedString, Byte, Short, Long, Float,
    /// Double, PositiveInteger, NegativeInteger, NonNegativeInteger, NonPositiveInteger, Language, Name, NCName,
    /// NmToken, UnsignedByte, UnsignedShort, UnsignedInt, UnsignedLong, Base64Binary, Date, Time, DateTimeStamp
    /// and/or all properties Nillable.
    /// </summary>
    /// <remakrs>
    /// Use <see cref="AttributeValueFactory"/> for custom mapping.
    /// </remakrs>
    public class AttributeValue : SamlObject
    {
        /// <summary>
        /// Holds the schema type name, or null; when null or empty, GetXml writes no xsi:type
        /// attribute.
        /// </summary>
        private string type;
        private object data;
        /// <summary>
        /// Starts empty so the XML constructor can add to it. The public setter and the
        /// three-argument constructor may store null, which GetXml allows.
        /// </summary>
        private IDictionary<string, string> xmlAttributes = new Dictionary<string, string>();
        /// <summary>
        /// Only the XML constructor receives a parser and it does not assign this field. Objects
        /// built by the public constructors need it set before GetXml is called with non-null data,
        /// or serialization fails.
        /// </summary>
        internal IAttributeValueParser valueParser;
        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeValue"/> class.
        /// </summary>
        public AttributeValue() : base(null)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeValue"/> class.
        /// </summary>
        /// <param name="data">The attribute data.</param>
        public AttributeValue(object data) : base(null)
        {
            this.data = data;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeValue"/> class.
        /// </summary>
        /// <param name="type">Data type name. e.g. xs:integer, string, DateTime</param>
        /// <param name="data">The attribute data.</param>
        public AttributeValue(string type, object data) : base(null)
        {
            this.type = type;
            this.data = data;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeValue"/> class.
        /// </summary>
        /// <param name="xmlAttributes">Xml attributes</param>
        /// <param name="type">Data type name. e.g. xs:integer, string, DateTime</param>
        /// <param name="data">The attribute data.</param>
        public AttributeValue(IDictionary<string, string> xmlAttributes, string type, object data) : base(null)
        {
            this.xmlAttributes = xmlAttributes;
            this.type = type;
            this.data = data;
        }
        internal AttributeValue(XmlElement xmlElement, IAttributeValueParser parser) : base(xmlElement)
        {
            // Checks the element name and namespace before anything is read, so a different
            // element is rejected with its own status instead of being parsed as a value.
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAttributeValue);
            }

            foreach (XmlAttribute attribute in xmlElement.Attributes)
            {
                // This keeps an attribute only when it is not named "type" and is not in the XSI
                // namespace. The condition uses "and", so any XSI attribute is dropped, including
                // xsi:nil. An attribute called "type" in another namespace is dropped as well.
                // Keys are qualified names, so a duplicate name would throw from Dictionary.Add.
                if (attribute.LocalName != XsiAttributeNames.TypeAttribute && attribute.NamespaceURI != "http://www.w3.org/2001/XMLSchema-instance")
                    xmlAttributes.Add(attribute.Name, attribute.Value);
            }

            if (xmlElement.HasAttribute(XsiAttributeNames.TypeAttribute, "http://www.w3.org/2001/XMLSchema-instance"))
            {
                // The value is trimmed so that surrounding whitespace does not become part of the
                // type name that is written back out.
                type = xmlElement.GetAttribute(XsiAttributeNames.TypeAttribute, "http://www.w3.org/2001/XMLSchema-instance").Trim();
            }
            bool isNil = false;
            if (xmlElement.HasAttribute(XsiAttributeNames.NilAttribute, "http://www.w3.org/2001/XMLSchema-instance"))
            {
                // The parser runs only when xsi:nil is absent or false; when it is true, data
                // stays null.
                isNil = SamlUtil.ToBoolean(xmlElement.GetAttribute(XsiAttributeNames.NilAttribute, "http://www.w3.org/2001/XMLSchema-instance").Trim(), XsiAttributeNames.NilAttribute);
            }
            if (!isNil)
            {
                try
                {
                    data = parser.Parse(xmlElement);
                }
                catch (SamlException)
                {
                    // A SamlException raised by the parser already has a specific status, so it is
                    // rethrown unchanged rather than wrapped.
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other parser failure is wrapped so callers only need to catch
                    // SamlException.
                    throw new SamlException(ex, SamlExceptionStatus.FailedToDeserialize);
                }
            }
        }

        internal static class XsiAttributeNames
        {
            public const string NilAttribute = "nil";
            public const string TypeAttribute = "type";
        }
        /// <summary>
        /// Checks whether the specified XmlElement is an AttributeValue.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            return xmlElement.LocalName.Equals("AttributeValue") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
        }
        /// <summary>
        /// Returns the string represantation of the underlying data.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns null rather than an empty string when there is no data, which matches a nil
            // value.
            if (data == null) return null;
            return data.ToString();
        }
        /// <summary>
        /// <inheritdoc cref="SamlObject.GetXml(XmlDocument)"/>
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns></returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xe = xmlDocument.CreateElement("saml", "AttributeValue", "urn:oasis:names:tc:SAML:2.0:assertion");
            XmlAttribute nilAttr;
            if (xmlAttributes != null)
            {
                foreach (var att in xmlAttributes.Keys)
                {
                    // Copied attributes are written first, so the xsi:type and xsi:nil nodes set
                    // later replace any attribute with the same name.
                    xe.SetAttribute(att, xmlAttributes[att]);
                }
            }
            if (!string.IsNullOrEmpty(type))
            {
                XmlAttribute typeAttr = xmlDocument.CreateAttribute("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance");
                typeAttr.Value = type;
                xe.SetAttributeNode(typeAttr);
                // Declares the xs prefix only for types spelled "xs:..."; other prefixes in the
                // type must already be declared on an ancestor.
                if (type.StartsWith("xs:"))
                {
                    xe.SetAttribute("xmlns:xs", "http://www.w3.org/2001/XMLSchema");
                }
            }
            // Any non-null data is serialized and the method returns early. Only null data reaches
            // the xsi:nil marker below, so an element never carries both a value and nil.
            if (data != null)
            {
                try
                {
                    xe.AppendChild(valueParser.ToXml(xmlDocument, data));
                    return xe;
                }
                catch (Exception ex)
                {
                    throw new SamlException(ex, SamlExceptionStatus.FailedToSerializeAttributeValue);
                }
            }
            nilAttr = xmlDocument.CreateAttribute("xsi", "nil", "http://www.w3.org/2001/XMLSchema-instance");
            nilAttr.Value = SamlUtil.ToXmlBoolean(true);
            xe.SetAttributeNode(nilAttr);
            return xe;
        }
        /// <summary>
        /// Underlying attribute value.
        /// </summary>
        public object Data { get { return data; } set { data = value; } }
        /// <summary>
        /// XML attributes
        /// </summary>
        public IDictionary<string, string> XmlAttributes { get { return xmlAttributes; } set { xmlAttributes = value; } }
        /// <summary>
        /// Attribute value type. (e.g string, xs:integer, xs:dateTime)
        /// </summary>
        public string Type { get { return type; } set { type = value; } }
    }
}
