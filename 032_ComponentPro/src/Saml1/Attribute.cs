using System;
using System.Collections.Generic;
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
    /// <summary>
    /// This element identifies an attribute by name and namespace and contains its values.
    /// </summary>
    public class Attribute : SamlObject
    {
        /// <summary>
        /// AttributeName of this Attribute
        /// </summary>
        private string attributeName;

        /// <summary>
        /// AttributeNamespace of this Attribute
        /// </summary>
        private string attributeNamespace;


        /// <summary>
        /// A list of AttributeValues of this Attribute
        /// </summary>
        private IList<AttributeValue> attributeValues = new List<AttributeValue>();

        /// <summary>
        /// Creates an instance of Attribute class.
        /// </summary>
        public Attribute()
            : base(null) {
        }

        /// <summary>
        /// Creates an Attribute from a corresponding XML element.
        /// </summary>
        /// <param name="xmlElement">xmlElement XML representation of &lt;Attribute&gt;
        /// element</param>
        public Attribute(XmlElement xmlElement)
            : base(xmlElement) {

            //validate if the XML element corresponds to an Attribute
            if (!IsValid(xmlElement))
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAttribute);

            //parse Attribute attributes
            attributeName = XmlUtil.GetAttributeValue(xmlElement, "AttributeName");
            // The parser is looked up by name and namespace before any values are parsed, so every
            // value shares the same parser.
            attributeNamespace = XmlUtil.GetAttributeValue(xmlElement, "AttributeNamespace");

            //get IAttributeValueParser, if any
            IAttributeValueParser parser = AttributeValueParserFactory.GetAttributeValueParser(attributeName, attributeNamespace);

            //parse sub elements (AttributeValue elements)
            foreach (XmlNode node in xmlElement.ChildNodes) {
                // Only AttributeValue children are kept; other elements and non-element nodes are
                // ignored.
                XmlElement childElement = node as XmlElement;
                if (childElement != null) {
                    if (AttributeValue.IsValid(childElement))
                        attributeValues.Add(new AttributeValue(childElement, parser));
                }
            }
        }

        /// <summary>
        /// Creates an instance of Attribute class with the given AttributeName and AttributeNamespace.
        /// </summary>
        /// <param name="attributeName">attributeName</param>
        /// <param name="attributeNamespace">attributeNamespace</param>
        public Attribute(string attributeName, string attributeNamespace)
            : base(null) {

            // This constructor leaves the value list empty.
            this.attributeName = attributeName;
            this.attributeNamespace = attributeNamespace;
        }

        /// <summary>
        /// Creates an instance of Attribute class with the given AttributeName,
        /// AttributeNamespace and AttributeValue
        /// </summary>
        /// <param name="attributeName">attributeName</param>
        /// <param name="attributeNamespace">attributeNamespace</param>
        /// <param name="attributeValue">attributeValue</param>
        public Attribute(string attributeName, string attributeNamespace, string attributeValue)
            : base(null) {

            this.attributeName = attributeName;
            this.attributeNamespace = attributeNamespace;
            // A null value adds nothing. The cast to object selects the object-typed
            // AttributeValue constructor.
            if (attributeValue != null)
                attributeValues.Add(new AttributeValue((object)attributeValue));
        }

        #region Check Functions

        /// <summary>
        /// Checks if the given XmlElement corresponds to an &lt;Attribute&gt; element.
        /// </summary>
        /// <param name="xmlElement">The XmlElement to be checked for validity.</param>
        /// <returns>True, if XmlElement is a valid &lt;Attribute&gt; element; false, otherwise</returns>
        public static bool IsValid(XmlElement xmlElement) {
            if (xmlElement == null)
                throw new ArgumentNullException("xmlElement");

            // Only the local name and namespace are checked; required attributes are not checked
            // here.
            return (
                xmlElement.LocalName.Equals("Attribute") &&
                xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion")
            );
        }

        #endregion

        #region Get Functions

        /// <summary>
        /// Creates an XML representation of the Attribute
        /// by using the given XmlDocument instance.
        /// </summary>
        /// <param name="xmlDocument">the document to be used while creating the XML representation</param>
        public override XmlElement GetXml(XmlDocument xmlDocument) {
            if (xmlDocument == null)
                throw new ArgumentNullException("xmlDocument");

            //create the XmlElement
            XmlElement xmlElement = xmlDocument.CreateElement("saml",
                                                                "Attribute",
                                                                "urn:oasis:names:tc:SAML:1.0:assertion");

            //add attributes
            xmlElement.SetAttribute("AttributeName", attributeName);
            // Null names write empty attributes rather than omitting them.
            xmlElement.SetAttribute("AttributeNamespace", attributeNamespace);

            //get AttributeValueParser, if any
            IAttributeValueParser parser = AttributeValueParserFactory.GetAttributeValueParser(attributeName, attributeNamespace);

            //add AttributeValue elements                                                    
            for (int i = 0; i < attributeValues.Count; i++ ) {
                // Each value's Parser is overwritten with the one matching the current name and
                // namespace, so renaming the attribute changes how its values serialise.
                AttributeValue attributeValue = attributeValues[i];
                attributeValue.parser = parser;
                xmlElement.AppendChild(attributeValue.GetXml(xmlDocument));
            }

            return xmlElement;
        }

        /// <summary>
        /// Returns or sets the AttributeName.
        /// </summary>
        public string Name {
            get {
                return attributeName;
            }
            set {
                attributeName = value;
            }
        }

        /// <summary>
        /// Returns or sets the AttributeNamespace.
        /// </summary>
        public string Namespace {
            get {
                return attributeNamespace;
            }
            set {
                attributeNamespace = value;
            }
        }

        /// <summary>
        /// Returns or sets the list of &lt;AttributeValue&gt; element.
        /// </summary>
        public IList<AttributeValue> AttributeValues {
            get {
                return attributeValues;
            }
            set {
                attributeValues = value;
            }
        }

        #endregion
    }
}
