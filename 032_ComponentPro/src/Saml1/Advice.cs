using System;
using System.Xml;

using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;

namespace ComponentPro.Saml1
{

    /// <summary>
    /// The &lt;Advice&gt; element contains any additional information that the SAML authority wishes to provide.
    /// It may be ignored by applications without affecting either the semantics or the validity of the containing
    /// assertion or protocol message.
    /// </summary>
    public class Advice : SamlObject
    {
        /// <summary>
        /// Internal Advices list
        /// </summary>
        private readonly System.Collections.IList advices;

        /// <summary>
        /// Creates instance of Advices class.
        /// </summary>
        public Advice()
            : base(null)
        {            
            // Parameterless construction starts with an empty list; items are added through
            // Advices, which returns this same list rather than a copy.
            advices = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Creates instance of Advice class from a corresponding XmlElement.
        /// </summary>
        /// <param name="xmlElement">XML representation of &lt;Advice&gt; element</param>
        public Advice(XmlElement xmlElement)
            : base(xmlElement)
        {
            // The null check runs after the base constructor has already received the element, so
            // any null handling there happens first.
            if (xmlElement == null)
                throw new ArgumentNullException("xmlElement");

            // The list is created before validation so the field is never null, even though an
            // invalid element throws immediately afterwards.
            advices = new System.Collections.ArrayList();

            //validate if the XML element corresponds to an Advice
            if (!IsValid(xmlElement))
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAdvice);

            //parse and populate the list
            foreach (XmlNode node in xmlElement.ChildNodes)
            {
                // Text, comment and whitespace nodes are skipped; only element children are kept.
                if (node is XmlElement)
                {
                    XmlElement childElement = (XmlElement)node;
                    // The reference check comes before the assertion check. Anything matching
                    // neither is kept as a raw XmlElement, so unknown advice content survives a
                    // round trip.
                    if (AssertionIdReference.IsValid(childElement))
                        advices.Add(new AssertionIdReference(childElement));
                    else if (Assertion.IsValid(childElement))
                        advices.Add(new Assertion(childElement));
                    else
                        advices.Add(childElement);
                }
            }
        }

        #region Check Functions

        /// <summary>
        /// Checks if the given XmlElement corresponds to an &lt;Advice&gt; element
        /// </summary>
        /// <param name="xmlElement">The XmlElement to be checked for validity.</param>
        /// <returns>True, if XmlElement is a valid &lt;Advice&gt; element; false, otherwise</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null)
                throw new ArgumentNullException("xmlElement");
            // The match is ordinal and case-sensitive on both the local name and the SAML 1.0
            // assertion namespace; the prefix is ignored.
            return (xmlElement.LocalName.Equals("Advice") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion"));
        }

        #endregion

        #region Get Functions

        /// <summary>
        /// Creates an XML representation of the Advice
        /// by using the given XmlDocument instance.
        /// </summary>
        /// <param name="xmlDocument">the document to be used while creating the XML representation</param>
        public override XmlElement GetXml(XmlDocument xmlDocument) {
            if (xmlDocument == null)
                throw new ArgumentNullException("xmlDocument");

            //create the Advice element
            XmlElement xmlElement = xmlDocument.CreateElement("saml",
                                                                "Advice",
                                                                "urn:oasis:names:tc:SAML:1.0:assertion");

            //add subelements (AssertionIDReference and Assertion elements)
            foreach (object o in advices)
            {
                // Items of any other type in the list are dropped silently. Raw elements are
                // imported deeply because they may belong to another document.
                if (o is AssertionIdReference)
                    xmlElement.AppendChild(((AssertionIdReference)o).GetXml(xmlDocument));
                else if (o is Assertion)
                    xmlElement.AppendChild(((Assertion)o).GetXml(xmlDocument));
                else if (o is XmlElement)
                    xmlElement.AppendChild(xmlDocument.ImportNode((XmlElement)o, true));
            }

            return xmlElement;
        }

        /// <summary>
        /// Returns the Advices inside this Advice.
        /// </summary>
        public System.Collections.IList Advices {
            get {
                return advices;
            }
        }

        #endregion
    }
}
