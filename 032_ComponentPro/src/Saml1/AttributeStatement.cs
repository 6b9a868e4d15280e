using System;
using System.Collections.Generic;
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
    /// <summary>
    /// Defines an AttributeStatement which is an assertion of a
    /// subject's attributes.
    /// </summary>
    public class AttributeStatement : SubjectStatement
    {
        /// <summary>
        /// List of Attributes in this AttributeStatement.
        /// </summary>
        private IList<Attribute> attributes = new List<Attribute>();

        /// <summary>
        /// Creates an instance of AttributeStatement class.
        /// </summary>
        public AttributeStatement()
        {
        }

        /// <summary>
        /// Creates an AttributeStatement from a corresponding XmlElement.
        /// </summary>
        /// <param name="xmlElement">XML representation of &lt;AttributeStatement&gt;
        /// element</param>
        public AttributeStatement(XmlElement xmlElement) : base(xmlElement) {

            //validate if the XML element corresponds to an AttributeStatement
            if (!IsValid(xmlElement))
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAttributeStatement);

            //parse sub elements (Attribute elements)
            foreach (XmlNode node in xmlElement.ChildNodes) {
                // Non-element nodes and unrecognised elements are skipped; the subject is handled
                // by the base constructor.
                if (node is XmlElement) {
                    XmlElement childElement = (XmlElement)node;
                    if (Attribute.IsValid(childElement))
                        attributes.Add(new Attribute(childElement));
                }
            }
        }

        #region Check Functions

        /// <summary>
        /// Checks if the given XmlElement corresponds to an &lt;AttributeStatement&gt; element.
        /// </summary>
        /// <param name="xmlElement">The XmlElement to be checked for validity.</param>
        /// <returns>True, if XmlElement is a valid &lt;AttributeStatement&gt; element; false, otherwise</returns>
        public new static bool IsValid(XmlElement xmlElement) {
            // This hides SubjectStatement.IsValid and accepts only AttributeStatement elements.
            if (xmlElement == null)
                throw new ArgumentNullException("xmlElement");

            return
                (xmlElement.LocalName.Equals("AttributeStatement")
                && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion"));
        }

        #endregion

        #region Get Functions

        /// <summary>
        /// Creates an XML representation of the AttributeStatement
        /// by using the given XmlDocument instance.
        /// </summary>
        /// <param name="xmlDocument">the document to be used while creating the XML representation</param>
        public override XmlElement GetXml(XmlDocument xmlDocument) {
            if (xmlDocument == null)
                throw new ArgumentNullException("xmlDocument");

            //create the Statement element
            XmlElement xmlElement = xmlDocument.CreateElement("saml",
                                                                "AttributeStatement",
                                                                "urn:oasis:names:tc:SAML:1.0:assertion");

            //add Subject element
            XmlElement subjectChildElement = base.GetXml(xmlDocument);
            // The base class may return no subject element, in which case only the attributes are
            // written.
            if (subjectChildElement != null)
                xmlElement.AppendChild(subjectChildElement);

            //add Attribute elements
            foreach (Attribute attribute in attributes)
                xmlElement.AppendChild(attribute.GetXml(xmlDocument));

            // Attributes appear after the subject, in list order; a null Attributes list throws.
            return xmlElement;
        }

        /// <summary>
        /// Returns or sets the list of &lt;Attribute&gt; elements.
        /// </summary>
        public IList<Attribute> Attributes {
            get {
                return attributes;
            }
            set {
                attributes = value;
            }
        }
        #endregion
    }
}
