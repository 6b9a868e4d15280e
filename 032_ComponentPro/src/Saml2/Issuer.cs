/*
 * Represents saml:Issuer on top of NameIdType and adds static lookups for an Issuer inside a
 * larger message. GetIssuer and GetIssuerName look only at direct children, while GetAnyIssuer and
 * GetAnyIssuerName search the whole tree. The Name variants return the issuer's NameIdentifier, or
 * null when no Issuer is found.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	public class Issuer : NameIdType
	{
		public static Issuer GetIssuer(XmlElement xmlElement)
		{
			// The relative * step limits the search to direct children, so an Issuer nested deeper
			// is not found.
			XmlNode xmlNode = xmlElement.SelectSingleNode("*[local-name(.) = 'Issuer' and namespace-uri(.) = 'urn:oasis:names:tc:SAML:2.0:assertion']");
			Issuer result = null;
			if (xmlNode != null)
			{
				result = new Issuer((XmlElement)xmlNode);
			}
			return result;
		}

		public static string GetIssuerName(XmlElement xmlElement)
		{
			string result = null;
			Issuer issuer = GetIssuer(xmlElement);
			if (issuer != null)
			{
				result = issuer.NameIdentifier;
			}
			return result;
		}

		public static Issuer GetAnyIssuer(XmlElement xmlElement)
		{
			// The // step starts at the root of the tree holding xmlElement, not at xmlElement
			// itself. It takes the first Issuer in document order, which may lie outside
			// xmlElement.
			XmlNode xmlNode = xmlElement.SelectSingleNode("//*[local-name(.) = 'Issuer' and namespace-uri(.) = 'urn:oasis:names:tc:SAML:2.0:assertion']");
			Issuer result = null;
			if (xmlNode != null)
			{
				result = new Issuer((XmlElement)xmlNode);
			}
			return result;
		}

		public static string GetAnyIssuerName(XmlElement xmlElement)
		{
			string result = null;
			Issuer anyIssuer = GetAnyIssuer(xmlElement);
			if (anyIssuer != null)
			{
				result = anyIssuer.NameIdentifier;
			}
			return result;
		}

		public Issuer()
		{
		}

		/// <summary>
		/// Only the value is set; the qualifiers, the format and the SP-provided ID stay null.
		/// </summary>
		public Issuer(string nameId)
			: base(nameId, null, null, null, null)
		{
		}

		public Issuer(XmlElement xmlElement)
			: base(xmlElement)
		{
			if (!IsValid(xmlElement))
			{
				throw new SamlException("The XML is not an Issuer.");
			}
		}

		public Issuer(string nameId, string nameQualifier, string spNameQualifier, string format, string spProvidedId)
			: base(nameId, nameQualifier, spNameQualifier, format, spProvidedId)
		{
		}

		public static bool IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("Issuer") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
		}

		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement xmlElement = xmlDocument.CreateElement("saml", "Issuer", "urn:oasis:names:tc:SAML:2.0:assertion");
			UpdateXml(xmlElement);
			return xmlElement;
		}
	}
}
