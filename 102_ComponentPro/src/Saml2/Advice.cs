using System;
using System.Collections;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	/// <summary>
	/// &lt;element name="Advice" type="samlp:AdviceType"/&gt;
	///
	/// &lt;complexType name="AdviceType"&gt;
	///	    &lt;choice minOccurs="0" maxOccurs="unbounded"&gt;
	///		   &lt;element ref="saml:AssertionIDRef"/&gt;
	///		   &lt;element ref="saml:AssertionURIRef"/&gt;
	///		   &lt;element ref="saml:Assertion"/&gt;
	///		   &lt;element ref="saml:EncryptedAssertion"/&gt;
	///		   &lt;any namespace="##other" processContents="lax"/&gt;
	///	   &lt;/choice&gt;
	/// &lt;/complexType&gt;
	/// </summary>
	public class Advice : SamlObject
	{
        /// <summary>
        /// Child order is preserved, so elements are written back in the order they were read or
        /// added.
        /// </summary>
        readonly IList m_children;

        public Advice() : base(null)
		{
		    m_children = new ArrayList();
        }

		/// <summary>
		/// Creates a <see cref="Advice"/>.
		/// </summary>
		/// <param name="xmlElement">The <see cref="XmlElement"/> to use to create this <see cref="Advice"/>.</param>
		public Advice(XmlElement xmlElement) :base(xmlElement)
		{
            // The list is created before the validity check, so it is initialized even on the path
            // that throws.
            m_children = new ArrayList();

            if (!IsValid(xmlElement))
                throw new SamlException(SamlExceptionStatus.XmlIsNotAnAdvice);

            foreach (XmlNode node in xmlElement.ChildNodes) {
                if (!(node is XmlElement)) continue;

                var element = (XmlElement) node;

                // The checks run in schema order; any element that none of them recognizes is kept
                // as a raw XmlElement, including ##other content.
                if (AssertionIdRef.IsValid(element)) {
                    m_children.Add(new AssertionIdRef(element));
                }
                    else if (AssertionUriRef.IsValid(element)) {
                    m_children.Add(new AssertionUriRef(element));
                }
                else if (Assertion.IsValid(element)) {
                    m_children.Add(new Assertion(element));
                }
                else if (EncryptedAssertion.IsValid(element)) {
                    m_children.Add(new EncryptedAssertion(element));
                }
                else {
                    // The raw element stays attached to its source document; GetXml imports a copy
                    // of it instead of moving it.
                    m_children.Add(element);
                }
            }
		}

        /// <summary>
        /// Validates the xml to ensure it conforms to the schema
        /// </summary>
        /// <param name="xmlElement">The xml to test</param>
        /// <returns>True, if the XmlElement validates into a Advice</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            return (xmlElement.LocalName.Equals("Advice") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion"));
        }

        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElement = xmlDocument.CreateElement("saml", "Advice", "urn:oasis:names:tc:SAML:2.0:assertion");

            foreach (var child in m_children) {
                if (child is AssertionIdRef) {
                    xmlElement.AppendChild(((AssertionIdRef) child).GetXml(xmlDocument));
                }
                else if (child is AssertionUriRef) {
                    xmlElement.AppendChild(((AssertionUriRef) child).GetXml(xmlDocument));
                }
                else if (child is Assertion) {
                    xmlElement.AppendChild(((Assertion) child).GetXml(xmlDocument));
                }
                else if (child is EncryptedAssertion) {
                    xmlElement.AppendChild(((EncryptedAssertion) child).GetXml(xmlDocument));
                }
                else  if (child is XmlElement) {
                    xmlElement.AppendChild(xmlDocument.ImportNode((XmlElement) child, true));
                }
            }


            return xmlElement;
        }

        #region Find Methods
        /// <summary>
        /// Retrieve the children in this advice.
        ///   The types include AssertionIdRef, AssertionUriRef, Assertion, EncryptedAssertion, and XmlElement. 
        /// </summary>
        public IList Children 
        {
            // The returned list is the live internal list, so additions through it appear in
            // GetXml and in the typed accessors.
            get { return m_children; }
        }

        /// <summary>
        /// Get the AssertionIdRef in this advice.
        /// </summary>
        public AssertionIdRef[] AssertionIdReferences 
        {
            get { 
                // Each typed accessor builds a new array on every call; an advice holding no items
                // of that type yields an empty array, never null.
                var refs = new ArrayList();

                foreach (var child in m_children) {
                    var idRef = child as AssertionIdRef;
                    if (idRef != null) refs.Add(idRef);
                }

                return (AssertionIdRef[]) refs.ToArray(typeof (AssertionIdRef));
            }
        }

        /// <summary>
        /// Retrieves the Assertion in this advice.
        /// </summary>
        public Assertion[] Assertions 
        {
            get { 
                var refs = new ArrayList();

                foreach (var child in m_children) {
                    var idRef = child as Assertion;
                    if (idRef != null) refs.Add(idRef);
                }

                return (Assertion[]) refs.ToArray(typeof (Assertion));
            }
        }

        /// <summary>
        /// Retrieves the AssertionUriRef in this advice.
        /// </summary>
        public AssertionUriRef[] AssertionUriRefs 
        {
            get { 
                var refs = new ArrayList();

                foreach (var child in m_children) {
                    var idRef = child as AssertionUriRef;
                    if (idRef != null) refs.Add(idRef);
                }

                return (AssertionUriRef[]) refs.ToArray(typeof (AssertionUriRef));
            }
        }

        /// <summary>
        /// Retrieves the EncryptedAssertion in this advice.
        /// </summary>
        public EncryptedAssertion[] EncryptedAssertions 
        {
            get { 
                var refs = new ArrayList();

                foreach (var child in m_children) {
                    var idRef = child as EncryptedAssertion;
                    if (idRef != null) refs.Add(idRef);
                }

                return (EncryptedAssertion[]) refs.ToArray(typeof (EncryptedAssertion));
            }
        }
        #endregion // Find methods
	}
}
