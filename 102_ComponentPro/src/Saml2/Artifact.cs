using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	/// <summary>
	/// &lt;element name="Artifact" type="string"/&gt;
	/// </summary>
	public class Artifact : SamlObject
	{
	    private string m_value;
				
        public Artifact()  : base(null)
		{
		}

        /// <summary>
		/// Creates a <see cref="Artifact"/> with the given value.
		/// </summary>
		/// <param name="artifactValue">The ArtifactResponse value.</param>
		public Artifact(string artifactValue) : base(null)
		{
			m_value = artifactValue;
		}

		/// <summary>
		/// Creates a <see cref="Artifact"/> from a <see cref="XmlElement"/> containing a xml <see cref="Artifact"/>.
		/// </summary>
		/// <param name="xmlElement">The <see cref="XmlElement"/> to use to create this <see cref="Artifact"/>.</param>
        public Artifact(XmlElement xmlElement) : base(xmlElement)
		{
            if (!IsValid(xmlElement))
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnArtifact);

            // Whitespace around the artifact text is trimmed, so an indented element gives the
            // same value as a compact one.
            m_value = xmlElement.InnerText.Trim();
		}

        /// <summary>
        /// Validates the xml to ensure it conforms to the schema
        /// </summary>
        /// <param name="xmlElement">The xml to test</param>
        /// <returns>True, if the XmlElement validates into a Artifact</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            return (xmlElement.LocalName.Equals("Artifact") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol"));
        }

        #region Overrides

        public override string ToString()
        {
            // Returns the raw artifact value, which is null for a default-constructed artifact.
            return m_value;
        }

        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("samlp", "Artifact", "urn:oasis:names:tc:SAML:2.0:protocol");

            xmlElement.AppendChild(xmlDocument.CreateTextNode(m_value));

            return xmlElement;
        }
        #endregion // Overrides

        #region Properties

        /// <summary>
        /// Gets or sets the value of the Artifact object.
        /// </summary>
        public string ArtifactValue
        {
            get { return m_value; }
            set { m_value = value; }
        }

        #endregion // Properties
	}
}
