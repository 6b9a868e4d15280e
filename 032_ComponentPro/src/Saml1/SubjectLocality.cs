using System;

using System.Xml;

using ComponentPro.Saml;
using ComponentPro.Saml1;

namespace ComponentPro.Saml1
{
	/// <summary>
	/// Specifies the DNS name and IP address from which the assertion subject was authenticated.
	/// </summary>
	public class SubjectLocality : SamlObject
	{
		private string dnsName = null;
		private string ipAddress = null;

		/// <summary>
		/// Initializes a new instance of the SubjectLocality class.
		/// </summary>
		public SubjectLocality() : base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the SubjectLocality class.
		/// </summary>
		/// <param name="xmlElement">The XML element.</param>
		public SubjectLocality(XmlElement xmlElement) : base(xmlElement)
		{
			// The element is validated first, so attributes are never read from an element of
			// another type.
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotASubjectLocality);
			}
			// Missing attributes are left as returned by XmlHelper; GetXml writes an attribute
			// only when its field is not null.
			ipAddress = XmlHelper.GetAttributeValue(xmlElement, "IPAddress");
			// The DNS name is read from the "DNSAddress" attribute, and GetXml writes the same
			// name, so reading and writing stay symmetric.
			dnsName = XmlHelper.GetAttributeValue(xmlElement, "DNSAddress");
		}

		/// <summary>
		/// Checks if this is a valid subject locality element.
		/// </summary>
		/// <param name="xmlElement">The XML element to check.</param>
		/// <returns>Returns true if valid. Otherwise, false.</returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			// A null element throws here instead of failing later with a null reference on
			// LocalName.
			if (xmlElement == null)
				throw new ArgumentNullException("xmlElement");
			return xmlElement.LocalName.Equals("SubjectLocality") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
		}

		/// <summary>
		/// Converts the subject locality to an XML object.
		/// </summary>
		/// <param name="xmlDocument">The XML document used for creating new nodes.</param>
		/// <returns>Returns the XML.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			if (xmlDocument == null)
				throw new ArgumentNullException("xmlDocument");

			XmlElement xe = xmlDocument.CreateElement("saml", "SubjectLocality", "urn:oasis:names:tc:SAML:1.0:assertion");
			// Null fields are left out, so an empty SubjectLocality serialises as a bare element
			// with no attributes. An empty string is not null and is still written.
			if (ipAddress != null)
			{
				xe.SetAttribute("IPAddress", ipAddress);
			}
			if (dnsName != null)
			{
				xe.SetAttribute("DNSAddress", dnsName);
			}
			return xe;
		}

		/// <summary>
		/// Gets or sets the DNS name of the subject.
		/// </summary>
		/// <value>The DNS address.</value>
		public string DnsAddress
		{
			get
			{
				return dnsName;
			}
			set
			{
				dnsName = value;
			}
		}

		/// <summary>
		/// Gets or sets  the IP address from which the assertion subject was authenticated.
		/// </summary>
		/// <value>The IP address.</value>
		public string Address
		{
			get
			{
				return ipAddress;
			}
			set
			{
				ipAddress = value;
			}
		}
	}
}
