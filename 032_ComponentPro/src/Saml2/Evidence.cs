/*
 * Represents saml:Evidence, a container of assertion references and assertions. Parsing walks the
 * element's children and keeps those it recognizes as AssertionIdRef, AssertionUriRef, Assertion
 * or EncryptedAssertion. GetXml writes the same kinds back out in list order.
 */
using System.Collections;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	public class Evidence : SamlObject
	{
		/// <summary>
		/// The list is untyped: GetXml silently skips objects of any other type, and the list must
		/// not be null when GetXml runs.
		/// </summary>
		private IList items;

		public IList Items
		{
			get
			{
				return items;
			}
			set
			{
				items = value;
			}
		}

		public Evidence()
			: base(null)
		{
			items = new ArrayList();
		}

		public Evidence(XmlElement xmlElement)
			: base(xmlElement)
		{
			items = new ArrayList();
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnEvidence);
			}
			// Text, comments and unrecognized elements are dropped, so they do not survive a parse
			// and rewrite. Each child is tested against the four kinds in a fixed order, and the
			// first match wins.
			foreach (XmlNode childNode in xmlElement.ChildNodes)
			{
				if (!(childNode is XmlElement))
				{
					continue;
				}
				XmlElement xmlElement2 = (XmlElement)childNode;
				if (AssertionIdRef.IsValid(xmlElement2))
				{
					items.Add(new AssertionIdRef(xmlElement2));
				}
				else if (AssertionUriRef.IsValid(xmlElement2))
				{
					items.Add(new AssertionUriRef(xmlElement2));
				}
				else if (Assertion.IsValid(xmlElement2))
				{
					items.Add(new Assertion(xmlElement2));
				}
				else if (EncryptedAssertion.IsValid(xmlElement2))
				{
					items.Add(new EncryptedAssertion(xmlElement2));
				}
			}
		}

		public static bool IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("Evidence") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
		}

		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement xmlElement = xmlDocument.CreateElement("saml", "Evidence", "urn:oasis:names:tc:SAML:2.0:assertion");
			foreach (object item in items)
			{
				if (item is AssertionIdRef)
				{
					xmlElement.AppendChild(((AssertionIdRef)item).GetXml(xmlDocument));
				}
				else if (item is AssertionUriRef)
				{
					xmlElement.AppendChild(((AssertionUriRef)item).GetXml(xmlDocument));
				}
				else if (item is Assertion)
				{
					xmlElement.AppendChild(((Assertion)item).GetXml(xmlDocument));
				}
				else if (item is EncryptedAssertion)
				{
					xmlElement.AppendChild(((EncryptedAssertion)item).GetXml(xmlDocument));
				}
			}
			return xmlElement;
		}
	}
}
