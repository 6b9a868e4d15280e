using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
	/// <summary>
	/// Represents a SAML Evidence element
	/// </summary>
	public class Evidence : SamlObject
	{
		/// <summary>
		/// This is an untyped list. Only AssertionIdReference and Assertion entries are serialized;
		/// any other object added is silently skipped.
		/// </summary>
		private System.Collections.IList evidenceList;

        /// <summary>
        /// Creates an empty Evidence object
        /// </summary>
		public Evidence() : base(null)
		{
			this.evidenceList = new System.Collections.ArrayList();
		}

		/// <summary>
		/// Creates an Evidence object from the given Assertion
		/// </summary>
		/// <param name="assertion"></param>
		public Evidence(Assertion assertion) : base(null)
		{
			this.evidenceList = new System.Collections.ArrayList();
			this.evidenceList.Add(assertion);
		}
        
        /// <summary>
        /// Creates an Evidence object from the given AssertionIdReference object
        /// </summary>
        /// <param name="assertionIdReference"></param>
		public Evidence(AssertionIdReference assertionIdReference) : base(null)
		{
			this.evidenceList = new System.Collections.ArrayList();
			this.evidenceList.Add(assertionIdReference);
		}
        
        /// <summary>
        /// Creates an Evidence object from the given XmlElement
        /// </summary>
        /// <param name="xmlElement"></param>
		public Evidence(XmlElement xmlElement) : base(xmlElement)
		{
			// The list is created before validation, though a failed check throws anyway.
			this.evidenceList = new System.Collections.ArrayList();
			if(!Evidence.IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnEvidence);
			}
			// Children keep their document order. Elements that are neither AssertionIdReference
			// nor Assertion are dropped.
			foreach(XmlNode node in xmlElement.ChildNodes)
			{
				if(node is XmlElement)
				{
					XmlElement childElement = (XmlElement)node;
					if(AssertionIdReference.IsValid(childElement))
					{
						this.evidenceList.Add(new AssertionIdReference(childElement));
					}
					else if(Assertion.IsValid(childElement))
					{
						this.evidenceList.Add(new Assertion(childElement));
					}
				}
			}
		}
        
        /// <summary>
        /// Finds out whether the given XML element is a valid Evidence element.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null) throw new ArgumentNullException("xmlElement");
            return xmlElement.LocalName.Equals("Evidence") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
        }

        /// <summary>
        /// Returns Xml representation of this object.
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns>Returns Xml representation of this object.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			if(xmlDocument == null) throw new ArgumentNullException("xmlDocument");

			XmlElement xmlElement = xmlDocument.CreateElement("saml", "Evidence", "urn:oasis:names:tc:SAML:1.0:assertion");
			foreach(object evidence in evidenceList)
			{
				if(evidence is AssertionIdReference)
				{
					xmlElement.AppendChild(((AssertionIdReference)evidence).GetXml(xmlDocument));
				}
				else if(evidence is Assertion)
				{
					xmlElement.AppendChild(((Assertion)evidence).GetXml(xmlDocument));
				}
			}

			return xmlElement;
		}

		/// <summary>
		/// Gets or sets the EvidenceList property of this object. 
		/// An EvidenceList contains the referene AssertionIdReferece or Assertion objects.
		/// </summary>
		public System.Collections.IList EvidenceList
		{
			get { return this.evidenceList; }
			set { evidenceList = value; } 
		}
	}
}
