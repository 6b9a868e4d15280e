using System;
using System.Xml;

using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;

namespace ComponentPro.Saml1
{
    /// <summary>
    /// This element identifies an attribute name within an attribute namespace.
    /// </summary>
    public class AttributeDesignator : SamlObject
    {
        /// <summary>
        /// AttributeName of this AttributeDesignator
        /// </summary>
        private string attributeName;

        /// <summary>
        /// AttributeNamespace of this AttributeDesignator
        /// </summary>
        private string attributeNamespace;

        /// <summary>
        /// Creates an instance of AttributeDesignator class.
        /// </summary>
        public AttributeDesignator()
            : base(null) {
        }

        /// <summary>
        /// Creates an AttributeDesignator from a corresponding XML element.
        /// </summary>
        /// <param name="xmlElement">xmlElement XML representation of &lt;AttributeDesignator&gt;
        /// element</param>
        public AttributeDesignator(XmlElement xmlElement)
            : base(xmlElement) {

            //validate if the XML element corresponds to an AttributeDesignator
            if (!IsValid(xmlElement))
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAttributeDesignator);

            //parse AttributeDesignator attributes
            this.attributeName = XmlUtil.GetAttributeValue(xmlElement, "AttributeName");
            // Missing attributes are handled by XmlUtil.GetAttributeValue; no check is made here.
            this.attributeNamespace = XmlUtil.GetAttributeValue(xmlElement, "AttributeNamespace");
        }

        /// <summary>
        /// Creates an instance of AttributeDesignator class with the given
        /// AttributeName and AttributeNamespace
        /// </summary>
        /// <param name="attributeName">attributeName</param>
        /// <param name="attributeNamespace">attributeNamespace</param>
        public AttributeDesignator(string attributeName, string attributeNamespace)
            : base(null) {
            // Both values are stored as given; null serialises as an empty attribute.
            this.attributeName = attributeName;
            this.attributeNamespace = attributeNamespace;
        }

        #region Check Functions

        /// <summary>
        /// Checks if the given XmlElement corresponds to an &lt;AttributeDesignator&gt; element
        /// </summary>
        /// <param name="xmlElement">The XmlElement to be checked for validity.</param>
        /// <returns>True, if XmlElement is a valid &lt;AttributeDesignator&gt; element; false, otherwise</returns>
        public static bool IsValid(XmlElement xmlElement) {
            if (xmlElement == null)
                throw new ArgumentNullException("xmlElement");

            // Matching is ordinal on the local name and the SAML 1.0 assertion namespace.
            return
                (xmlElement.LocalName.Equals("AttributeDesignator")
                && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion"));
        }

        #endregion

        #region Get Functions

        /// <summary>
        /// Creates an XML representation of the AttributeDesignator
        /// by using the given XmlDocument instance.
        /// </summary>
        /// <param name="xmlDocument">the document to be used while creating the XML representation</param>
        public override XmlElement GetXml(XmlDocument xmlDocument) {
            if (xmlDocument == null)
                throw new ArgumentNullException("xmlDocument");

            //create the AttributeDesignator element
            XmlElement xmlElement = xmlDocument.CreateElement("saml",
                                                                "AttributeDesignator",
                                                                "urn:oasis:names:tc:SAML:1.0:assertion");

            //add attributes
            xmlElement.SetAttribute("AttributeName", attributeName);
            // Both attributes are always written, even when empty.
            xmlElement.SetAttribute("AttributeNamespace", attributeNamespace);

            return xmlElement;
        }

        /// <summary>
        /// Returns or sets the AttributeName.
        /// </summary>
        public string AttributeName {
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
        public string AttributeNamespace {
            get {
                return attributeNamespace;
            }
            set {
                attributeNamespace = value;
            }
        }
        #endregion
    }
}
