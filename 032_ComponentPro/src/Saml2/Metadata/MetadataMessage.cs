using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using ComponentPro.Saml;


namespace ComponentPro.Saml2.Metadata
{
	/// <summary>
	/// Represents a signable SAML 2.0 metadata message.	
	/// </summary>
	public class MetadataMessage : SignableSaml2Object
	{
		/// <summary>
		/// Prefixes are kept for exclusive canonicalization, so that namespaces used only in
		/// attribute values, such as xsi:type, still count toward the signature.
		/// </summary>
		private const string DEFAULT_INCLUSIVE_NAMESPACES_PREFIX_LIST = "#default md saml ds xs xsi";

		private string id;


		/// <summary>
		/// Gets the default inclusive namespaces prefix list (default namespace, md:, saml:, ds:, xs:, xsi:).
		/// </summary>
		protected override string DefaultInclusiveNamespacesPrefixList
		{
			get { return DEFAULT_INCLUSIVE_NAMESPACES_PREFIX_LIST; }
		}


		/// <summary>
		/// Creates a new prefixed signed XML object.
		/// </summary>
		/// <returns>The prefixed signed XML object.</returns>
		protected override PrefixSignedXml CreateSignedXml()
		{
			// The owner document is built lazily from GetXml() on first use and then reused for
			// every later SignedXml.
			if (this.xmlOwner == null)
			{
				XmlElement e = this.GetXml();
				this.xmlOwner = e.OwnerDocument;
			}

			return new EntityDescriptorSignedXml(this.xmlOwner);
		}


		/// <summary>
		/// Creates a new object from an XML element
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		public MetadataMessage(XmlElement xmlElement)
			: base(xmlElement)
		{
			if (xmlElement.HasAttribute("ID"))
			{
				// A missing ID leaves the field null; when present it is trimmed.
				this.id = xmlElement.GetAttribute("ID").Trim();
			}

			foreach (XmlNode node in xmlElement.ChildNodes)
			{
				if (node is XmlElement)
				{
					XmlElement childElement = (XmlElement)node;
					// If there are several direct Signature children, the last one is kept; nested
					// signatures are not examined.
					if (IsSignature(childElement))
					{
						this.signatureXmlElement = childElement;
					}
				}
			}
		}


		/// <summary>
		/// Gets the ID. 
		/// </summary>
		public override string Id
		{
			get { return id; }
			set { id = value; }
		}


		/// <summary>
		/// Gets the XML representation.
		/// </summary>
		/// <param name="xmlDocument">XML document to which the XML representation is to belong</param>
		/// <returns>XML element that represents the XML representation</returns>
		/// <exception cref="T:System.Exception">
		/// The method is not supported.
		/// </exception>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			throw new Exception("The method or operation is not implemented.");
		}


		/// <summary>
		/// Gets the id from an XML element. 
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <returns>ID</returns>
		/// <exception cref="T:ComponentPro.Saml.SamlException">
		/// The ID does not exist.
		/// </exception>
		private static string GetId(XmlElement xmlElement)
		{
			// The ID is trimmed and must not be empty, because the signature reference points at
			// this element by ID.
			string id = xmlElement.GetAttribute("ID").Trim();
			if (String.IsNullOrEmpty(id))
			{
				throw new SamlException(SamlExceptionStatus.MissingId);
			}

			return id;
		}


		/// <summary>
		/// Inserts an XML signature into the first child of a message XML element.
		/// </summary>
		/// <param name="messageXmlElement">XML element</param>
		/// <param name="signatureXmlElement">XML signature to insert</param>
		private static void InsertSignature(XmlElement messageXmlElement, XmlElement signatureXmlElement)
		{
			// The signature may come from another document, so it is imported before it is
			// inserted.
			signatureXmlElement = (XmlElement)messageXmlElement.OwnerDocument.ImportNode(signatureXmlElement, true);
			// The signature goes in as the first child of the message element, not at the end.
			messageXmlElement.PrependChild(signatureXmlElement);
		}


		/// <summary>
		/// Signs an XML element with an asymmetric signing key, a KeyInfo object,
		///  an inclusive namespaces PrefixList, a digest method, and a signature method.
		/// </summary>
		/// <param name="xmlElement">XML element to sign</param>
		/// <param name="signingKey">Asymmetric algorithm that supplies the signature</param>
		/// <param name="keyInfo">KeyInfo object to insert into the signed XML message</param>
		/// <param name="inclusiveNamespacesPrefixList">Inclusive namespaces PrefixList used in exclusive canonicalization of the SignedInfo element; if null, the default list is used.</param>
		/// <param name="digestMethod">Digest method to use in this signature.</param>
		/// <param name="signatureMethod">Signature method to use in this signature.</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfo keyInfo, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
		{
			// A null list falls back to the default, but an empty string is passed through
			// unchanged.
			if (inclusiveNamespacesPrefixList == null)
			{
				inclusiveNamespacesPrefixList = DEFAULT_INCLUSIVE_NAMESPACES_PREFIX_LIST;
			}

			// The ID is checked before anything is signed, so a missing ID throws and leaves the
			// element untouched.
			XmlElement signature = SamlUtil.ComputeSignature(xmlElement, GetId(xmlElement), signingKey, keyInfo, new EntityDescriptorSignedXml(xmlElement.OwnerDocument), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
			InsertSignature(xmlElement, signature);
		}


		/// <summary>
		/// Sign an XML element with an asymetric signing key and a KeyInfo object. This method is used to sign SAML messages.
		/// </summary>
		/// <param name="xmlElement">XML element to sign</param>
		/// <param name="signingKey">Asymmetric algorithm that supplies the signature</param>
		/// <param name="keyInfo">KeyInfo object to insert into the signed XML message</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfo keyInfo)
		{
			// Passing null for the digest and signature methods leaves their choice to
			// SamlUtil.ComputeSignature.
			Sign(xmlElement, signingKey, keyInfo, DEFAULT_INCLUSIVE_NAMESPACES_PREFIX_LIST, null, null);
		}


		/// <summary>
		/// Signs an XML element with an asymmetric signing key, a KeyInfoX509Data object,
		///  an inclusive namespaces PrefixList, a digest method, and a signature method.
		/// </summary>
		/// <param name="xmlElement">XML element to sign</param>
		/// <param name="signingKey">Asymmetric algorithm that supplies the signature</param>
		/// <param name="keyInfoX509Data">KeyInfoX509Data object to insert into the signed Saml message</param>
		/// <param name="inclusiveNamespacesPrefixList">Inclusive namespaces PrefixList used in exclusive canonicalization of the SignedInfo element; if null, the default list is used.</param>
		/// <param name="digestMethod">Digest method to use in this signature.</param>
		/// <param name="signatureMethod">Signature method to use in this signature.</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfoX509Data keyInfoX509Data, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
		{
			if (inclusiveNamespacesPrefixList == null)
			{
				inclusiveNamespacesPrefixList = DEFAULT_INCLUSIVE_NAMESPACES_PREFIX_LIST;
			}

			XmlElement signature = SamlUtil.ComputeSignature(xmlElement, GetId(xmlElement), signingKey, keyInfoX509Data, new EntityDescriptorSignedXml(xmlElement.OwnerDocument), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
			InsertSignature(xmlElement, signature);
		}


		/// <summary>
		/// Sign an XML element with an asymetric signing key and a KeyInfoX509Data object. This method is used to sign SAML messages.
		/// </summary>
		/// <param name="xmlElement">XML element to sign</param>
		/// <param name="signingKey">Asymmetric algorithm that supplies the signature</param>
		/// <param name="keyInfoX509Data">KeyInfoX509Data object to insert into the signed Saml message</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfoX509Data keyInfoX509Data)
		{
			Sign(xmlElement, signingKey, keyInfoX509Data, DEFAULT_INCLUSIVE_NAMESPACES_PREFIX_LIST, null, null);
		}


		/// <summary>
		/// Signs an XML element with an asymmetric signing key, a X509Certificate2Collection object,
		///  an inclusive namespaces PrefixList, a digest method, and a signature method.
		/// </summary>
		/// <param name="xmlElement">XML element to sign</param>
		/// <param name="signingKey">Asymmetric algorithm that supplies the signature</param>
		/// <param name="x509Certificates">X509Certificate2Collection object to insert into the signed XML message</param>
		/// <param name="inclusiveNamespacesPrefixList">Inclusive namespaces PrefixList used in exclusive canonicalization of the SignedInfo element; if null, the default list is used.</param>
		/// <param name="digestMethod">Digest method to use in this signature.</param>
		/// <param name="signatureMethod">Signature method to use in this signature.</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2Collection x509Certificates, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
		{
			if (inclusiveNamespacesPrefixList == null)
			{
				inclusiveNamespacesPrefixList = DEFAULT_INCLUSIVE_NAMESPACES_PREFIX_LIST;
			}

			XmlElement signature = SamlUtil.ComputeSignature(xmlElement, GetId(xmlElement), signingKey, x509Certificates, new EntityDescriptorSignedXml(xmlElement.OwnerDocument), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
			InsertSignature(xmlElement, signature);
		}


		/// <summary>
		/// Sign an XML element with an asymetric signing key and a X509Certificate2Collection object. This method is used to sign SAML messages.
		/// </summary>
		/// <param name="xmlElement">XML element to sign</param>
		/// <param name="signingKey">Asymmetric algorithm that supplies the signature</param>
		/// <param name="x509Certificates">X509Certificate2Collection object to insert into the signed XML message</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2Collection x509Certificates)
		{
			Sign(xmlElement, signingKey, x509Certificates, DEFAULT_INCLUSIVE_NAMESPACES_PREFIX_LIST, null, null);
		}


		/// <summary>
		/// Signs an XML element with an asymmetric signing key, an X509Certificate2 object,
		/// an inclusive namespaces PrefixList, a digest method, and a signature method.
		/// </summary>
		/// <param name="xmlElement">XML element to sign</param>
		/// <param name="signingKey">Asymmetric algorithm that supplies the signature</param>
		/// <param name="x509Certificate">An X509Certificate2 object to insert into the signed XML message.</param>
		/// <param name="inclusiveNamespacesPrefixList">Inclusive namespaces PrefixList used in exclusive canonicalization of the SignedInfo element; if null, the default list is used.</param>
		/// <param name="digestMethod">Digest method to use in this signature.</param>
		/// <param name="signatureMethod">Signature method to use in this signature.</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2 x509Certificate, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
		{
			if (inclusiveNamespacesPrefixList == null)
			{
				inclusiveNamespacesPrefixList = DEFAULT_INCLUSIVE_NAMESPACES_PREFIX_LIST;
			}

			XmlElement signature = SamlUtil.ComputeSignature(xmlElement, GetId(xmlElement), signingKey, x509Certificate, new EntityDescriptorSignedXml(xmlElement.OwnerDocument), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
			InsertSignature(xmlElement, signature);
		}


		/// <summary>
		/// Sign an XML element with an asymetric signing key and an X509Certificate2 object. This method is used to sign SAML messages.
		/// </summary>
		/// <param name="xmlElement">XML element to sign</param>
		/// <param name="signingKey">Asymmetric algorithm that supplies the signature</param>
		/// <param name="x509Certificate">An X509Certificate2 object to insert into the signed XML message.</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2 x509Certificate)
		{
			Sign(xmlElement, signingKey, x509Certificate, DEFAULT_INCLUSIVE_NAMESPACES_PREFIX_LIST, null, null);
		}


		/// <summary>
		/// Signs an XML element with an asymmetric signing key, an inclusive namespaces
		///  PrefixList, a digest method, and a signature method.
		/// </summary>
		/// <param name="xmlElement">XML element to sign</param>
		/// <param name="signingKey">Asymmetric algorithm that supplies the signature</param>
		/// <param name="inclusiveNamespacesPrefixList">Inclusive namespaces PrefixList used in exclusive canonicalization of the SignedInfo element; if null, the default list is used.</param>
		/// <param name="digestMethod">Digest method to use in this signature.</param>
		/// <param name="signatureMethod">Signature method to use in this signature.</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
		{
			if (inclusiveNamespacesPrefixList == null)
			{
				inclusiveNamespacesPrefixList = DEFAULT_INCLUSIVE_NAMESPACES_PREFIX_LIST;
			}

			// No key information is supplied, so a verifier must already have the key.
			XmlElement signature = SamlUtil.ComputeSignature(xmlElement, GetId(xmlElement), signingKey, new EntityDescriptorSignedXml(xmlElement.OwnerDocument), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
			InsertSignature(xmlElement, signature);
		}


		/// <summary>
		/// Sign an XML element with an asymetric signing key only. This method is used to
		/// sign SAML messages.
		/// </summary>
		/// <param name="xmlElement">XML element to sign</param>
		/// <param name="signingKey">Asymmetric algorithm that supplies the signature</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey)
		{
			Sign(xmlElement, signingKey, DEFAULT_INCLUSIVE_NAMESPACES_PREFIX_LIST, null, null);
		}


		/// <summary>
		/// Validates the signature of an XML element with a KeyInfo object.
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <param name="keyInfo">KeyInfo object to use to validate the signed XML message</param>
		/// <returns>Whether the signature is valid</returns>
		public static bool Validate(XmlElement xmlElement, KeyInfo keyInfo)
		{
			// ID lookup goes through EntityDescriptorSignedXml, so a reference only resolves to
			// exactly one metadata element that carries that ID.
			return SamlUtil.ValidateSignature(xmlElement, keyInfo, new EntityDescriptorSignedXml(xmlElement.OwnerDocument));
		}


		/// <summary>
		/// Validates the signature of an XML element with a KeyInfoX509Data object.
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <param name="keyInfoX509Data">KeyInfoX509Data object to use to validate the signed XML message</param>
		/// <returns>Whether the signature is valid</returns>
		public static bool Validate(XmlElement xmlElement, KeyInfoX509Data keyInfoX509Data)
		{
			return SamlUtil.ValidateSignature(xmlElement, keyInfoX509Data, new EntityDescriptorSignedXml(xmlElement.OwnerDocument));
		}


		/// <summary>
		/// Validates the signature of an XML element with a X509Certificate2 object.
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <param name="x509Certificate">X509Certificate2 object to use to validate the signed XML message.</param>
		/// <returns>Whether the signature is valid</returns>
		public static bool Validate(XmlElement xmlElement, X509Certificate2 x509Certificate)
		{
			return SamlUtil.ValidateSignature(xmlElement, x509Certificate, new EntityDescriptorSignedXml(xmlElement.OwnerDocument));
		}


		/// <summary>
		/// Verifies the signature of an XML element with an asymmetric algorithm.
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <param name="signingKey">Asymmetric algorithm that validated the signed xml</param>
		/// <returns>Whether the signature is valid</returns>
		public static bool Validate(XmlElement xmlElement, AsymmetricAlgorithm signingKey)
		{
			return SamlUtil.ValidateSignature(xmlElement, signingKey, new EntityDescriptorSignedXml(xmlElement.OwnerDocument));
		}


		/// <summary>
		/// Validates the signature of an XML element using the signature inside the XML element.
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		/// <returns>Whether the signature of the signed XML is valid.</returns>
		public static bool Validate(XmlElement xmlElement)
		{
			// No key is passed in; the result depends on the key information found inside the
			// signature itself.
			return SamlUtil.ValidateSignature(xmlElement, new EntityDescriptorSignedXml(xmlElement.OwnerDocument));
		}
	}
}
