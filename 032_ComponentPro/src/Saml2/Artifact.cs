using System;
using System.Xml;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// Represents an Artifact element.
    /// </summary>
    public class Artifact : Saml.SamlObject
    {
        private string artifactValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="Artifact"/> class.
        /// </summary>
        public Artifact()
            : base(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Artifact"/> class using a specified artifact value.
        /// </summary>
        public Artifact(string artifactValue)
            : base(null)
        {
            this.artifactValue = artifactValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Artifact"/> class using a specified XML element.
        /// </summary>
        /// <param name="xmlElement"> XML element to initialize the new instance from.</param>
        public Artifact(XmlElement xmlElement)
            : base(xmlElement)
        {
            if (!IsValid(xmlElement))
                throw new Saml.SamlException(Saml.SamlExceptionStatus.XmlIsNotAnArtifact);

            // Surrounding whitespace is trimmed, so an artifact wrapped in indented XML still
            // compares equal to the bare value.
            this.artifactValue = xmlElement.InnerText.Trim();
        }

        /// <summary>
        /// Validates an XML element.
        /// </summary>
        /// <param name="xmlElement">XML element to be validated.</param>
        /// <returns>true if the XML element is valid, otherwise false.</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            return (xmlElement.LocalName.Equals("Artifact") &&
                    xmlElement.NamespaceURI.Equals(Saml.SamlConst.PROTOCOL_NS));
        }

        /// <summary>
        /// Returns artifact value of this instance.  
        /// </summary>
        /// <returns>The artifact value of this instance.</returns>
        public override String ToString()
        {
            // Returns null when the instance was built by the parameterless constructor and no
            // value was set.
            return this.artifactValue;
        }

        /// <summary>
        /// Returns the XML element representing this Artifact element using the specified XML document to create the element.
        /// </summary>
        /// <param name="xmlDocument"> XML document element is created with.</param>
        /// <returns>The XML element representing this artifact.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlArtifact = xmlDocument.CreateElement(Saml.SamlConst.SAML_PROTOCOL_PREFIX,
                                                               "Artifact", Saml.SamlConst.PROTOCOL_NS);
            // A null value gives an empty Artifact element rather than an error.
            xmlArtifact.AppendChild(xmlDocument.CreateTextNode(this.artifactValue));

            return xmlArtifact;
        }


        /// <summary>
        /// Gets or sets artifact.
        /// </summary>
        public string ArtifactValue
        {
            get { return this.artifactValue; }
            set { this.artifactValue = value; }
        }
    }
}
