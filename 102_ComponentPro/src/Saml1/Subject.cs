using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
    /// <summary>
    /// Represents the Subject element in SAML
    /// </summary>
    public class Subject : SamlObject
    {
        /// <summary>
        /// Subject lives in the SAML 1.0 assertion namespace and is written with the "saml" prefix,
        /// unlike the status classes, which use the protocol namespace and "samlp".
        /// </summary>
        private NameIdentifier nameIdentifier;

        private SubjectConfirmation subjectConfirmation;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Subject() : base(null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="xmlElement">The xml element</param>
        /// <exception cref="SamlException"><c>SamlException</c>.</exception>
        public Subject(XmlElement xmlElement) : base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotASubject);
            }
            // Child order is not checked and unknown elements are skipped. A repeated
            // NameIdentifier or SubjectConfirmation replaces the earlier one.
            foreach (XmlNode childNode in xmlElement.ChildNodes)
            {
                XmlElement xmlChild = childNode as XmlElement;
                if (xmlChild != null)
                {
                    if (NameIdentifier.IsValid(xmlChild))
                    {
                        nameIdentifier = new NameIdentifier(xmlChild);
                    }
                    else if (SubjectConfirmation.IsValid(xmlChild))
                    {
                        subjectConfirmation = new SubjectConfirmation(xmlChild);
                    }
                }
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="nameIdentifier">The name identifier. Required.</param>
        /// <param name="subjectConfirmation">The subject confirmation. Required.</param>
        public Subject(NameIdentifier nameIdentifier, SubjectConfirmation subjectConfirmation) : base(null)
        {
            // Either argument may be null; GetXml then leaves that part out.
            this.nameIdentifier = nameIdentifier;
            this.subjectConfirmation = subjectConfirmation;
        }

        /// <summary>
        /// Tests a XML element to see if it's a Subject Element
        /// </summary>
        /// <param name="xmlElement">The xml element</param>
        /// <returns>If its a subject element</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null)
            {
                throw new System.ArgumentNullException("xmlElement");
            }
            // Matched by local name and namespace URI, so any prefix bound to the assertion
            // namespace is accepted.
            return xmlElement.LocalName.Equals("Subject") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
        }

        /// <summary>
        /// Gets a XML element based on this Subject Object
        /// </summary>
        /// <param name="xmlDocument">The xml document</param>
        /// <returns>A SAML Subject XML Element</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            if (xmlDocument == null)
            {
                throw new System.ArgumentNullException("xmlDocument");
            }
            // NameIdentifier is always written before SubjectConfirmation, whatever order they
            // were read in.
            XmlElement subjectElement = xmlDocument.CreateElement("saml", "Subject", "urn:oasis:names:tc:SAML:1.0:assertion");
            if (nameIdentifier != null)
            {
                subjectElement.AppendChild(nameIdentifier.GetXml(xmlDocument));
            }
            if (subjectConfirmation != null)
            {
                subjectElement.AppendChild(subjectConfirmation.GetXml(xmlDocument));
            }
            return subjectElement;
        }

        /// <summary>
        /// Gets or sets the name identifier.
        /// </summary>
        /// <value>The name identifier.</value>
        public NameIdentifier NameIdentifier
        {
            get
            {
                return nameIdentifier;
            }
            set
            {
                nameIdentifier = value;
            }
        }

        /// <summary>
        /// Gets or sets the subject confirmation.
        /// </summary>
        /// <value>The subject confirmation.</value>
        public SubjectConfirmation SubjectConfirmation
        {
            get
            {
                return subjectConfirmation;
            }
            set
            {
                subjectConfirmation = value;
            }
        }
    }
}
