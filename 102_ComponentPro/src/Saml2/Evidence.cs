/*
 * Models the SAML 2.0 Evidence element as an untyped list of assertion references, assertions and
 * encrypted assertions. Parsing walks the direct child elements in order and keeps only the four
 * recognized kinds. GetXml writes them back in list order, so a round trip keeps that order but
 * drops any other child.
 */
using System;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	///<summary>
	///Evidence class.
	///</summary>
	public class Evidence : SamlObject
	{
		/// <summary>
		/// Holds AssertionIdRef, AssertionUriRef, Assertion or EncryptedAssertion objects; GetXml
		/// skips any other object placed here through Items.
		/// </summary>
		IList items;

		public Evidence()
			: base(null)
		{
			this.items = new ArrayList();
		}

		public Evidence(XmlElement xmlElement)
			: base(xmlElement)
		{
			this.items = new ArrayList();

			if (!Evidence.IsValid(xmlElement))
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnEvidence);

			// Only direct child elements count, so text, comments and whitespace are skipped.
			// Unrecognized elements are dropped without error.
			foreach (XmlNode childNode in xmlElement.ChildNodes)
			{
				if (childNode is XmlElement)
				{
					XmlElement childNodeXmlElement = (XmlElement) childNode;

					if (AssertionIdRef.IsValid(childNodeXmlElement))
					{
						this.items.Add(new AssertionIdRef(childNodeXmlElement));
					}
					else if (AssertionUriRef.IsValid(childNodeXmlElement))
					{
						this.items.Add(new AssertionUriRef(childNodeXmlElement));
					}
					else if (Assertion.IsValid(childNodeXmlElement))
					{
						this.items.Add(new Assertion(childNodeXmlElement));
					}
					else if (EncryptedAssertion.IsValid(childNodeXmlElement))
					{
						this.items.Add(new EncryptedAssertion(childNodeXmlElement));
					}
				}
			}
		}

		public static Boolean IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("Evidence") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
		}

		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement evidenceXmlElement = xmlDocument.CreateElement("saml", "Evidence", "urn:oasis:names:tc:SAML:2.0:assertion");

			foreach (object evidenceItem in this.items)
			{
				if (evidenceItem is AssertionIdRef)
				{
					evidenceXmlElement.AppendChild(((AssertionIdRef)evidenceItem).GetXml(xmlDocument));
				}
				else if (evidenceItem is AssertionUriRef)
				{
					evidenceXmlElement.AppendChild(((AssertionUriRef)evidenceItem).GetXml(xmlDocument));
				}
				else if (evidenceItem is Assertion)
				{
					evidenceXmlElement.AppendChild(((Assertion)evidenceItem).GetXml(xmlDocument));
				}
				else if (evidenceItem is EncryptedAssertion)
				{
					evidenceXmlElement.AppendChild(((EncryptedAssertion)evidenceItem).GetXml(xmlDocument));
				}
			}

			return evidenceXmlElement;
		}

		/// <summary>
		/// The setter replaces the list object itself; GetXml enumerates whatever list is set, so
		/// it expects a non-null list.
		/// </summary>
		public IList Items
		{
			get { return this.items; }
			set { this.items = value; }
		}
	}
}
