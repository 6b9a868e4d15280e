using System;
using System.Collections.Generic;
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
    /// <summary>
    /// Defines an AttributeQuery, which is a query for a list of
    /// attributes of a subject.
    /// </summary>
    public class AttributeQuery : SubjectQuery
    {
        /// <summary>
        /// Resource of this AttributeQuery.
        /// </summary>
        private string resource;

        /// <summary>
        /// List of AttributeDesignators.
        /// </summary>
        private IList<AttributeDesignator> attributeDesignators = new List<AttributeDesignator>();

        /// <summary>
        /// Creates an instance of AttributeQuery class.
        /// </summary>
        public AttributeQuery() : base() {
        }

        /// <summary>
        /// Creates an AttributeQuery from a corresponding XmlElement.
        /// </summary>
        /// <param name="xmlElement">XML representation of &lt;AttributeQuery&gt;
        /// element</param>
        public AttributeQuery(XmlElement xmlElement) : base(xmlElement) {

            //validate if the XML element corresponds to an AttributeQuery
            if (!IsValid(xmlElement))
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAttributeQuery);

            //parse AttributeQuery attributes
            resource = XmlUtil.GetAttributeValue(xmlElement, "Resource");

            //parse sub elements (AttributeDesignator elements)
            foreach (XmlNode node in xmlElement.ChildNodes) {
                // Only AttributeDesignator children are collected; the subject is parsed by the
                // base constructor.
                if (node is XmlElement) {
                    XmlElement childElement = (XmlElement)node;
                    if (AttributeDesignator.IsValid(childElement))
                        attributeDesignators.Add(new AttributeDesignator(childElement));
                }
            }
        }

        #region Check Functions

        /// <summary>
        /// Checks if the given XmlElement corresponds to an &lt;AttributeQuery&gt; element
        /// </summary>
        /// <param name="xmlElement">The XmlElement to be checked for validity.</param>
        /// <returns>True, if XmlElement is a valid &lt;AttributeQuery&gt; element; false, otherwise</returns>
        public new static bool IsValid(XmlElement xmlElement) {
            if (xmlElement == null)
                throw new ArgumentNullException("xmlElement");

            // The match uses the protocol namespace; the method hides
            // the base IsValid.
            return
                (xmlElement.LocalName.Equals("AttributeQuery")
                && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:protocol"));
        }

        #endregion

        #region Get Functions

        /// <summary>
        /// Creates an XML representation of the AttributeQuery
        /// by using the given XmlDocument instance.
        /// </summary>
        /// <param name="xmlDocument">the document to be used while creating the XML representation</param>
        public override XmlElement GetXml(XmlDocument xmlDocument) {
            // Resource is written only when it is not null, unlike AttributeName, which is always
            // written.
            if (xmlDocument == null)
                throw new ArgumentNullException("xmlDocument");

            //create the AttributeQuery element
            XmlElement xmlElement = xmlDocument.CreateElement("samlp",
                                                                "AttributeQuery",
                                                                "urn:oasis:names:tc:SAML:1.0:protocol");

            //add Subject element
            xmlElement.AppendChild(base.GetXml(xmlDocument));

            //add remaining attributes and sub elements
            if (resource != null)
                xmlElement.SetAttribute("Resource", resource);
            // The Subject from the base class is appended first, then the designators in list
            // order.
            foreach(AttributeDesignator attributeDesignator in attributeDesignators)
                xmlElement.AppendChild(attributeDesignator.GetXml(xmlDocument));

            // The returned element owns the Subject child produced by the base class.
            return xmlElement;
        }

        /// <summary>
        /// Returns or sets the list of &lt;AttributeDesignator&gt; elements.
        /// </summary>
        public IList<AttributeDesignator> AttributeDesignators {
            get {
                return attributeDesignators;
            }
            set {
                attributeDesignators = value;
            }
        }

        /// <summary>
        /// Returns or sets the Resource.
        /// </summary>
        public string Resource {
            get {
                return resource;
            }
            set {
                resource = value;
            }
        }
        #endregion
    }
}
