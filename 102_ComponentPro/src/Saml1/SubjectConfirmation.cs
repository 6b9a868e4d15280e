using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
    /// <summary>
    /// Represents the Subject Confirmation element in SAML
    /// </summary>
    public class SubjectConfirmation : SamlObject
    {
        /// <summary>
        /// Starts empty, and the string constructor adds exactly one entry. It is null only if set
        /// to null through ConfirmationMethods.
        /// </summary>
        private IList<ConfirmationMethod> confirmationMethods = new List<ConfirmationMethod>();

        /// <summary>
        /// Kept as the original element of the parsed document, not a copy.
        /// </summary>
        private XmlElement keyInfoElement;

        private SubjectConfirmationData subjectConfirmationData;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SubjectConfirmation() : base(null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="confirmationMethod">The confirmation method.</param>
        public SubjectConfirmation(string confirmationMethod) : base(null)
        {
            confirmationMethods.Add(new ConfirmationMethod(confirmationMethod));
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="xmlElement">The xml element</param>
        /// <exception cref="SamlException"><c>SamlException</c>.</exception>
        public SubjectConfirmation(XmlElement xmlElement) : base(null)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotASubjectConfirmation);
            }
            // ConfirmationMethod children accumulate in document order. A repeated
            // SubjectConfirmationData or KeyInfo replaces the earlier one. Non-element nodes and
            // other elements are skipped.
            foreach (XmlNode childNode in xmlElement.ChildNodes)
            {
                XmlElement xmlChild = childNode as XmlElement;
                if (xmlChild != null)
                {
                    if (ConfirmationMethod.IsValid(xmlChild))
                    {
                        confirmationMethods.Add(new ConfirmationMethod(xmlChild));
                    }
                    else if (SubjectConfirmationData.IsValid(xmlChild))
                    {
                        subjectConfirmationData = new SubjectConfirmationData(xmlChild);
                    }
                    else if (IsKeyInfoElement(xmlChild))
                    {
                        keyInfoElement = xmlChild;
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether [is key info element] [the specified xml element].
        /// </summary>
        /// <param name="xmlElement">The XML element.</param>
        /// <returns>
        /// <c>true</c> if [is key info element] [the specified xml element]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsKeyInfoElement(XmlElement xmlElement)
        {
            // KeyInfo is matched in the XML Signature namespace, not a SAML namespace. Only local
            // name and namespace are compared, so any prefix is accepted.
            return xmlElement.LocalName.Equals("KeyInfo") && xmlElement.NamespaceURI.Equals("http://www.w3.org/2000/09/xmldsig#");
        }

        /// <summary>
        /// Tests a XML element to see if it's a Subject Confirmation Element
        /// </summary>
        /// <param name="xmlElement">The xml element</param>
        /// <returns>If its a subject confirmation element</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null)
            {
                throw new System.ArgumentNullException("xmlElement");
            }
            return xmlElement.LocalName.Equals("SubjectConfirmation") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
        }

        /// <summary>
        /// Returns a SAML XML element for SubjectConfirmation.
        /// </summary>
        /// <param name="xmlDocument">The XML document.</param>
        /// <returns>The subjectConfirmation element</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            if (xmlDocument == null)
            {
                throw new System.ArgumentNullException("xmlDocument");
            }
            XmlElement subjectConfirmationElement = xmlDocument.CreateElement("saml", "SubjectConfirmation", "urn:oasis:names:tc:SAML:1.0:assertion");
            // Written as methods, then data, then KeyInfo, whatever order they were read in. An
            // empty method list produces no ConfirmationMethod children.
            foreach (ConfirmationMethod method in confirmationMethods)
            {
                subjectConfirmationElement.AppendChild(method.GetXml(xmlDocument));
            }
            if (subjectConfirmationData != null)
            {
                subjectConfirmationElement.AppendChild(subjectConfirmationData.GetXml(xmlDocument));
            }
            if (keyInfoElement != null)
            {
                // ImportNode makes a deep copy for xmlDocument, so the stored KeyInfo may come
                // from a different document and is left unchanged.
                subjectConfirmationElement.AppendChild(xmlDocument.ImportNode(keyInfoElement, true));
            }
            return subjectConfirmationElement;
        }

        /// <summary>
        /// Gets or sets the confirmation methods.
        /// </summary>
        /// <value>The confirmation methods.</value>
        public IList<ConfirmationMethod> ConfirmationMethods
        {
            get
            {
                return confirmationMethods;
            }
            set
            {
                confirmationMethods = value;
            }
        }

        /// <summary>
        /// Gets or sets the key info element.
        /// </summary>
        /// <value>The key info element.</value>
        public XmlElement KeyInfo
        {
            get
            {
                return keyInfoElement;
            }
            set
            {
                keyInfoElement = value;
            }
        }

        /// <summary>
        /// Gets or sets the subject confirmation data.
        /// </summary>
        /// <value>The subject confirmation data.</value>
        public SubjectConfirmationData SubjectConfirmationData
        {
            get
            {
                return subjectConfirmationData;
            }
            set
            {
                subjectConfirmationData = value;
            }
        }
    }
}
