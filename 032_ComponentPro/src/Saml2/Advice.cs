using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// Represents a SAML 2.0 Advice element.
    /// </summary>
    public class Advice : Saml.SamlObject
    {
        /// <summary>
        /// Holds parsed children in document order, mixing typed SAML objects with raw XmlElement
        /// instances for anything unrecognised, so GetXml can write them back in the same order.
        /// </summary>
        private readonly IList children;

        /// <summary>
        /// Initializes a new instance of the <see cref="Advice"/> class.
        /// </summary>
        public Advice()
            : base(null)
        {
            this.children = new ArrayList();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Advice"/> class using a specified XML element.
        /// </summary>
        /// <param name="xmlElement"> XML element to initialize the new instance from.</param>
        public Advice(XmlElement xmlElement)
            : base(xmlElement)
        {
            this.children = new ArrayList();

            if (!IsValid(xmlElement))
                throw new Saml.SamlException(Saml.SamlExceptionStatus.XmlIsNotAnAdvice);

            // Only element nodes are kept; text, comments and whitespace between children are
            // dropped and are not written back by GetXml.
            foreach (XmlNode xmlNode in xmlElement.ChildNodes)
            {
                if (xmlNode is XmlElement)
                {
                    XmlElement xmlChildNode = (XmlElement)xmlNode;

                    // The first matching IsValid wins, and an element matching none of them is
                    // stored as the raw XmlElement rather than rejected.
                    if (AssertionIdRef.IsValid(xmlChildNode))
                        children.Add(new AssertionIdRef(xmlChildNode));
                    else if (AssertionUriRef.IsValid(xmlChildNode))
                        children.Add(new AssertionUriRef(xmlChildNode));
                    else if (Assertion.IsValid(xmlChildNode))
                        children.Add(new Assertion(xmlChildNode));
                    else if (EncryptedAssertion.IsValid(xmlChildNode))
                        children.Add(new EncryptedAssertion(xmlChildNode));
                    else
                        children.Add(xmlChildNode);
                }
            }
        }

        /// <summary>
        /// Validates an XML element.
        /// </summary>
        /// <param name="xmlElement"> XML element to be validated.</param>
        /// <returns>true if the XML element is valid, otherwise false.</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            return (xmlElement.LocalName.Equals("Advice") &&
                    xmlElement.NamespaceURI.Equals(Saml.SamlConst.ASSERTION_NS));
        }

        /// <summary>
        /// Returns the XML element representing this Saml2 Advice element using a specified XML document to create the element.
        /// </summary>
        /// <param name="xmlDocument"> XML document to create the XML element with.</param>
        /// <returns>The XML element representing this Saml2 Advice element.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlAdvice = xmlDocument.CreateElement(Saml.SamlConst.SAML_PREFIX,
                                                             "Advice",
                                                             Saml.SamlConst.ASSERTION_NS);

            // Children are written in list order. Any object that is neither one of the four SAML
            // types nor an XmlElement is skipped without error.
            foreach (object childItem in this.children)
            {
                if (childItem is AssertionIdRef)
                    xmlAdvice.AppendChild(((AssertionIdRef)childItem).GetXml(xmlDocument));
                else if (childItem is AssertionUriRef)
                    xmlAdvice.AppendChild(((AssertionUriRef)childItem).GetXml(xmlDocument));
                else if (childItem is Assertion)
                    xmlAdvice.AppendChild(((Assertion)childItem).GetXml(xmlDocument));
                else if (childItem is EncryptedAssertion)
                    xmlAdvice.AppendChild(((EncryptedAssertion)childItem).GetXml(xmlDocument));
                else if (childItem is XmlElement)
                    xmlAdvice.AppendChild(xmlDocument.ImportNode((XmlElement)childItem, true));
            }

            return xmlAdvice;
        }

        /// <summary>
        /// Gets the Children of Advice.
        /// </summary>
        public IList Children
        {
            // Returns the live list, so items added here appear in GetXml output and in the typed
            // getters below.
            get { return this.children; }
        }

        /// <summary>
        /// Gets the AssertionIdReferences of Advice.
        /// </summary>
        public AssertionIdRef[] AssertionIdReferences
        {
            // Builds a new array on each call by filtering Children; an Advice with no such
            // children yields an empty array, never null.
            get
            {
                List<AssertionIdRef> assertionIdRefs = new List<AssertionIdRef>();
                foreach (object child in children)
                {
                    AssertionIdRef idRef = child as AssertionIdRef;
                    if (idRef != null)
                        assertionIdRefs.Add(idRef);
                }

                return assertionIdRefs.ToArray();
            }
        }

        /// <summary>
        /// Gets the Assertions of Advice.
        /// </summary>
        public Assertion[] Assertions
        {
            get
            {
                List<Assertion> assertions = new List<Assertion>();
                foreach (object child in children)
                {
                    Assertion assertion = child as Assertion;
                    if (assertion != null)
                        assertions.Add(assertion);
                }

                return assertions.ToArray();
            }
        }

        /// <summary>
        /// Gets the AssertionUriReferences of Advice.
        /// </summary>
        public AssertionUriRef[] AssertionUriRefs
        {
            get
            {
                List<AssertionUriRef> assertionUriRefs = new List<AssertionUriRef>();
                foreach (object child in children)
                {
                    AssertionUriRef uriRef = child as AssertionUriRef;
                    if (uriRef != null)
                        assertionUriRefs.Add(uriRef);
                }

                return assertionUriRefs.ToArray();
            }
        }

        /// <summary>
        /// Gets the EncryptedAssertions of Advice.
        /// </summary>
        public EncryptedAssertion[] EncryptedAssertions
        {
            get
            {
                List<EncryptedAssertion> encryptedAssertions = new List<EncryptedAssertion>();
                foreach (object child in children)
                {
                    EncryptedAssertion encryptedAssertion = child as EncryptedAssertion;
                    if (encryptedAssertion != null)
                        encryptedAssertions.Add(encryptedAssertion);
                }

                return encryptedAssertions.ToArray();
            }
        }
    }
}
