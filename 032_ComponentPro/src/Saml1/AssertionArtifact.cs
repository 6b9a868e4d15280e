using System;
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml1
{

    /// <summary>
    /// A string used to reference a particular SAML assertion
    /// </summary>
    /// <example>
    ///    &lt;AssertionArtifact&gt;cd292c80-c782-4331-a6e7-d4f206114122&lt;/AssertionArtifact&gt;
    /// </example>
    public class AssertionArtifact : SamlObject
    {
        /// <summary>
        /// Valu of the Artifact
        /// </summary>
        private string artifact;

        /// <summary>
        /// Creates an instance of AssertionArtifact class.
        /// </summary>
        public AssertionArtifact()
            : base(null) {
        }

        /// <summary>
        /// Creates an instance of AssertionArtifact class with the given artifact string.
        /// </summary>
        public AssertionArtifact(string artifact)
            : base(null) {
            // The artifact is stored as given; only the XML constructor trims it.
            this.artifact = artifact;
        }

        /// <summary>
        /// Creates an AssertionArtifact from a corresponding XmlElement.
        /// </summary>
        /// <param name="xmlElement">XML representation of &lt;AssertionArtifact&gt;
        /// element</param>
        public AssertionArtifact(XmlElement xmlElement)
            : base(xmlElement) {
            //validate if the XML element corresponds to an AssertionArtifact
            if (!IsValid(xmlElement))
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAssertionArtifact);

            // Surrounding whitespace is trimmed, and the text of all descendant nodes is
            // concatenated.
            this.artifact = xmlElement.InnerText.Trim();
        }

        #region Check Functions


        /// <summary>
        /// Checks if the given XmlElement corresponds to an &lt;AssertionArtifact&gt; element.
        /// </summary>
        /// <param name="xmlElement">The XmlElement to be checked for validity.</param>
        /// <returns>True, if XmlElement is a valid &lt;AssertionArtifact&gt; element; false, otherwise</returns>
        public static bool IsValid(XmlElement xmlElement) {
            if (xmlElement == null)
                throw new ArgumentNullException("xmlElement");

            // Unlike the assertion types, the artifact belongs to the SAML 1.0 protocol namespace.
            // An element from the assertion namespace is rejected.
            return (
                xmlElement.LocalName.Equals("AssertionArtifact") &&
                xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:protocol")
            );
        }

        #endregion

        #region Get Functions

        /// <summary>
        /// Creates an XML representation of the AssertionArtifact
        /// by using the given XmlDocument instance.
        /// </summary>
        /// <param name="xmlDocument">The document to be used while creating the XML representation</param>
        public override XmlElement GetXml(XmlDocument xmlDocument) {
            if (xmlDocument == null)
                throw new ArgumentNullException("xmlDocument");

            //create the XML element
            XmlElement xmlElement = xmlDocument.CreateElement("samlp",
                                                                "AssertionArtifact",
                                                                "urn:oasis:names:tc:SAML:1.0:protocol");

            //add artifact text
            xmlElement.AppendChild(xmlDocument.CreateTextNode(artifact));

            // A null artifact produces an empty text node, so the element is written with no
            // content.
            return xmlElement;
        }

        /// <summary>
        /// Returns or sets the content of Artifact
        /// </summary>
        public string Artifact {
            get {
                return artifact;
            }
            set {
                artifact = value;
            }
        }

        #endregion

    }
}
