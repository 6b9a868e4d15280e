using System;
using System.Collections.Generic;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using ComponentPro.Saml;


namespace ComponentPro.Saml2.Metadata
{
	/// <summary>
	/// Represents a SAML 2.0 IDPSSODescriptor element type.	
	/// </summary>
	public class IdpSsoDescriptor : SsoDescriptor
	{
		/// <summary>
		/// Every list starts empty rather than null, so GetXml can enumerate it without checks
		/// unless a caller assigns null through a setter.
		/// </summary>
		private IList<AssertionIdRequestService> assertionIdRequestServices = new List<AssertionIdRequestService>();
		private IList<AttributeProfile> attributeProfiles = new List<AttributeProfile>();
		private IList<Attribute> attributes = new List<Attribute>();
		private IList<NameIdMappingService> nameIdMappingServices = new List<NameIdMappingService>();
		private IList<SingleSignOnService> singleSignOnServices = new List<SingleSignOnService>();
		private bool wantAuthnRequestsSigned;


		/// <summary>
		/// Default constructor
		/// </summary>
		public IdpSsoDescriptor()
		{
		}


		/// <summary>
		/// Creates a new object from an XML element
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <exception cref="T:ComponentPro.Saml.SamlException">The XML element is not an IDPSSODescriptor element type.</exception>
		public IdpSsoDescriptor(XmlElement xmlElement)
			: base(xmlElement)
		{
			// The base constructor has already read the shared descriptor content before the
			// element name is checked here.
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnIdpSsoDescriptor);
			}

			// A missing WantAuthnRequestsSigned attribute reads as false, the same as an explicit
			// "false".
			WantAuthnRequestsSigned = xmlElement.AttributeExistsAndTrue("WantAuthnRequestsSigned");
			foreach (XmlNode node in xmlElement.ChildNodes)
			{
				XmlElement childElement = node as XmlElement;
				if (childElement != null)
				{
					// Only metadata-namespace children are dispatched by local name; a child in
					// another namespace is kept only if Attribute.IsValid accepts it.
					if (childElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata"))
					{
						if (childElement.LocalName.Equals("SingleSignOnService"))
						{
							singleSignOnServices.Add(new SingleSignOnService(childElement));
						}
						else if (childElement.LocalName.Equals("NameIDMappingService"))
						{
							nameIdMappingServices.Add(new NameIdMappingService(childElement));
						}
						else if (childElement.LocalName.Equals("AssertionIDRequestService"))
						{
							assertionIdRequestServices.Add(new AssertionIdRequestService(childElement));
						}
						else if (childElement.LocalName.Equals("AttributeProfile"))
						{
							attributeProfiles.Add(new AttributeProfile(childElement));
						}

					}
					else if (Attribute.IsValid(childElement))
					{
						attributes.Add(new Attribute(childElement));
					}
				}
			}
		}


		/// <summary>
		/// Checks whether the XML element is an IDPSSODescriptor element type
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <returns>Whether the XML element is an IDPSSODescriptor element type.</returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			return (xmlElement.LocalName.Equals("IDPSSODescriptor")
			&& xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:metadata"));
		}


		/// <summary>
		/// Gets the XML representation.
		/// </summary>
		/// <param name="xmlDocument">XML document to which the XML representation is to belong</param>
		/// <returns>XML element that represents the XML representation</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			// Output order is fixed by the loops below, not by the order of children in a parsed
			// element, so a round trip can reorder siblings.
			XmlElement xmlElement = xmlDocument.CreateElement("md", "IDPSSODescriptor", "urn:oasis:names:tc:SAML:2.0:metadata");
			// The base content is written first (its KeyDescriptors among it) so that the endpoint children follow it.
			UpdateXml(xmlElement);

			// The attribute is always written, even when false, so the output carries it even if
			// the parsed input omitted it.
			xmlElement.SetAttribute("WantAuthnRequestsSigned", (!WantAuthnRequestsSigned ? "false" : "true"));

			foreach (SingleSignOnService singleSignOnService in singleSignOnServices)
			{
				xmlElement.AppendChild(singleSignOnService.GetXml(xmlDocument));
			}

			foreach (NameIdMappingService nameIdMappingService in nameIdMappingServices)
			{
				xmlElement.AppendChild(nameIdMappingService.GetXml(xmlDocument));
			}

			foreach (AssertionIdRequestService assertionIdRequestService in assertionIdRequestServices)
			{
				xmlElement.AppendChild(assertionIdRequestService.GetXml(xmlDocument));
			}

			foreach (AttributeProfile attributeProfile in attributeProfiles)
			{
				xmlElement.AppendChild(attributeProfile.GetXml(xmlDocument));
			}

			foreach (Attribute attribute in attributes)
			{
				xmlElement.AppendChild(attribute.GetXml(xmlDocument));
			}

			return xmlElement;
		}


		/// <summary>
		/// Represents the AssertionIDRequestService element type
		/// </summary>
		/// <remarks>
		/// If this element is supported, it MUST contain one or more <AssertionIDRequestService> elements
		/// that describe supported protocol bindings and endpoints for making the request.
		/// </remarks>
		public IList<AssertionIdRequestService> AssertionIdRequestServices
		{
			get { return assertionIdRequestServices; }
			set { assertionIdRequestServices = value; }
		}


		/// <summary>
		/// Represents a set of zero or more indications of the attribute profiles supported by the identity provider.
		/// </summary>
		public IList<AttributeProfile> AttributeProfiles
		{
			get { return attributeProfiles; }
			set { attributeProfiles = value; }
		}


		/// <summary>
		/// Represents a set of zero or more indications of the specific attributes that an
		/// identity provider is willing and able to supply to service providers.
		/// </summary>
		public IList<Attribute> Attributes
		{
			get { return attributes; }
			set { attributes = value; }
		}


		/// <summary>
		/// Represents the NameIDMappingService endpoint
		/// </summary>
		/// <remarks>
		/// If this element is supported, it MUST contain one or more <NameIDMappingService> elements
		/// that describe supported protocol bindings and endpoints for making the request.
		/// </remarks>
		public IList<NameIdMappingService> NameIdMappingServices
		{
			get { return nameIdMappingServices; }
			set { nameIdMappingServices = value; }
		}


		/// <summary>
		/// Represents the SingleSignOnService endpoint of the SAML authority. 
		/// </summary>
		public IList<SingleSignOnService> SingleSignOnServices
		{
			get { return singleSignOnServices; }
			set { singleSignOnServices = value; }
		}


		/// <summary>
		/// Gets or sets whether the identity provider expects signed <AuthnRequest> messages. 
		/// </summary>
		public bool WantAuthnRequestsSigned
		{
			get { return wantAuthnRequestsSigned; }
			set { wantAuthnRequestsSigned = value; }
		}
	}
}
