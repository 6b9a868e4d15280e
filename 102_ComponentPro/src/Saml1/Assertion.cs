using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

using ComponentPro.Saml;
using ComponentPro.Licensing.Saml;
using LicenseManager = ComponentPro.Licensing.Saml.LicenseManager;

namespace ComponentPro.Saml1 {

	/// <summary>
	/// An assertion, which might have a signature
	/// </summary>
	/// <remarks>
	/// This class is available in Standard, Professional and Enterprise editions.
	/// </remarks>
	public class Assertion : SignableSaml1Object
	{
		/// <summary>
		/// Runs once, before the first instance is created or any static member is used, so every
		/// entry point into this class passes the license check first.
		/// </summary>
		static Assertion()
		{
			LicenseManager.Validate("ComponentPro.Saml");
		}

		#region SignableSamlObject Members

		/// <summary>
		/// Gets the default inclusive namespaces prefix list.
		/// </summary>
		/// <value>The default inclusive namespaces prefix list.</value>
		protected override string DefaultInclusiveNamespacesPrefixList
		{
			// Prefixes kept as inclusive namespaces during exclusive canonicalization, where
			// "#default" stands for the default namespace. The static Sign overloads fall back to
			// this same list.
			get { return "#default saml ds xs xsi"; }
		}

		#endregion

		/// <summary>
		/// Creates the signed xml instance for this saml object.
		/// </summary>
		protected override PrefixSignedXml CreateSignedXml()
		{
			// The signed XML needs a document to resolve references against. If none is attached
			// yet, the XML is built once to obtain one.
			if (OwnerDocument == null) {
				XmlElement element = GetXml();
				this.OwnerDocument = element.OwnerDocument;
			}
			// DemoSignedXml resolves signature references by the AssertionID attribute.
			return new DemoSignedXml(OwnerDocument);
		}

		Advice advice;
		string assertionId;
		Conditions conditions;
		DateTime issueInstant;
		string issuer;
		/// <summary>
		/// These defaults give version 1.1 for assertions built in code. The XML constructor
		/// overwrites both from the source.
		/// </summary>
		int majorVersion = 1;
		int minorVersion = 1;
		IList<Statement> statements = new List<Statement>();

		/// <summary>
		/// Initializes a new instance of the <see cref="Assertion"/> class.
		/// </summary>
		public Assertion()
			:base(null)
		{
			// A new assertion gets a fresh identifier and a UTC issue time. Parsed assertions take
			// both from the XML instead.
			assertionId = SamlSettings.IdentifierGenerator.Generate();
			issueInstant = DateTime.UtcNow;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Assertion"/> class by the specified base64 encoded string.
		/// </summary>
		/// <param name="base64String">The base64 encoded XML string.</param>
		public Assertion(string base64String)
			: this(SamlUtil.FromBase64String(base64String))
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Assertion"/> class by the specified XML element.
		/// </summary>
		/// <param name="xmlElement">The XML element.</param>
		public Assertion(XmlElement xmlElement)
			: base(xmlElement)
		{
			// Only the element name and namespace are checked here. The content is read below.
			if(!IsValid(xmlElement))
				throw new SamlException(SamlExceptionStatus.InvalidXmlData);
			// Any failure reading either version number is reported as
			// FailedToConvertVersionNumber, with the cause kept as the inner exception.
			try 
			{
				majorVersion = XmlHelper.GetIntAttribute(xmlElement, "MajorVersion");
				minorVersion = XmlHelper.GetIntAttribute(xmlElement, "MinorVersion");
			}
			catch(Exception ex) 
			{
				throw new SamlException(ex, SamlExceptionStatus.FailedToConvertVersionNumber);
			}
			assertionId = XmlHelper.GetStringAttribute(xmlElement, "AssertionID");
			issuer = XmlHelper.GetStringAttribute(xmlElement, "Issuer");
			issueInstant = XmlHelper.GetDateTimeAttribute(xmlElement, "IssueInstant");
			// Unknown child elements are skipped. A repeated Signature, Conditions or Advice
			// element replaces the earlier one, and statements are kept in document order.
			foreach(XmlNode node in xmlElement.ChildNodes)
			{
				if(node is XmlElement) 
				{
					XmlElement childElement = (XmlElement)node;
					if (SignableSamlObject.IsSignatureElement(childElement))
						signatureElement = childElement;
					else if(Conditions.IsValid( childElement ) )
						conditions = new Conditions( childElement );
					else if(Advice.IsValid( childElement ) )
						advice = new Advice( childElement );
					else if(AuthenticationStatement.IsValid( childElement ) )
						statements.Add(new AuthenticationStatement( childElement ));
					else if(AttributeStatement.IsValid( childElement ) )
						statements.Add(new AttributeStatement( childElement ));
					else if(AuthorizationDecisionStatement.IsValid( childElement ) )
						statements.Add(new AuthorizationDecisionStatement( childElement ));
				}
			}
		}

		/// <summary>
		/// Selects all assertions in the specified XML element.
		/// </summary>
		/// <param name="xmlElement">The XML element whose descending elements are selected. The element might be an assertion or contain a set of assertions.</param>
		/// <returns>The list of assertions.</returns>
		public static IList<XmlElement> Select(XmlElement xmlElement)
		{
			IList<XmlElement> elements = new List<XmlElement>();
			// Matched by local name and namespace URI, so any prefix the sender chose is accepted.
			foreach(XmlElement element in xmlElement.SelectNodes(
				"descendant-or-self::*[local-name(.) = 'Assertion' and namespace-uri(.) = 'urn:oasis:names:tc:SAML:1.0:assertion']"))
			{
				// Signed assertions are passed through PrepareForSignatureValidation before they
				// are returned. Unsigned ones are returned as found.
				if (SamlUtil.IsSigned(element))
					elements.Add(SamlUtil.PrepareForSignatureValidation(element));
				else
					elements.Add(element);
			}
			return elements;
		}

		/// <summary>
		/// Determines whether the specified XML element represents a valid assertion.
		/// </summary>
		/// <param name="xmlElement">The XML element.</param>
		/// <returns>
		/// 	<c>true</c> if the specified XML element is a valid assertion; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			// A null element is a caller error and throws, while any other element only yields
			// false. Both comparisons are ordinal and case-sensitive.
			if(xmlElement==null)
				throw new ArgumentNullException("xmlElement");
			return xmlElement.LocalName.Equals("Assertion")
				&& xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
		}


		/// <summary>
		/// Gets the XML representation of this object.
		/// </summary>
		/// <param name="xmlDocument">The XML document instance to be used to create the XML representation.</param>
		/// <returns>
		/// The XML representation of this object.
		/// </returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			if(xmlDocument == null)
				throw new ArgumentNullException("xmlDocument");

			// Always written with the "saml" prefix, which is one of the default inclusive
			// namespace prefixes.
			XmlElement element = xmlDocument.CreateElement("saml", "Assertion", "urn:oasis:names:tc:SAML:1.0:assertion");
			element.SetAttribute("MajorVersion", majorVersion.ToString());
			element.SetAttribute("MinorVersion", minorVersion.ToString());
			element.SetAttribute("AssertionID", assertionId);
			element.SetAttribute("Issuer", issuer);
			// The stored signature may belong to another document, so a deep copy is imported.
			// Child order is conditions, then advice, then statements in list order, then
			// signature.
			element.SetAttribute("IssueInstant", SamlUtil.ToDateTimeString(issueInstant));
			if(conditions != null)
				element.AppendChild(conditions.GetXml(xmlDocument));
			if(advice != null)
				element.AppendChild(advice.GetXml(xmlDocument));
			foreach(Statement statement in statements)
				element.AppendChild(statement.GetXml(xmlDocument));
			if (SignatureElement != null)
			{
				element.AppendChild(xmlDocument.ImportNode(SignatureElement, true));
			}
			return element;
		}

		/// <summary>
		/// Gets or sets the advice.
		/// </summary>
		/// <value>The advice.</value>
		public Advice Advice
		{
			get { return advice; }
			set { advice = value; }
		}

		/// <summary>
		/// Gets or sets the id.
		/// </summary>
		/// <value>The id.</value>
		public override string Id
		{
			get { return assertionId; }
			set { assertionId = value; }
		}

		/// <summary>
		/// Gets or sets the conditions.
		/// </summary>
		/// <value>The conditions.</value>
		public Conditions Conditions
		{
			get { return conditions; }
			set { conditions = value; }
		}

		/// <summary>
		/// Gets or sets the instant the assertion is issued.
		/// </summary>
		/// <value>The instant the assertion is issued.</value>
		public DateTime IssueInstant
		{
			get { return issueInstant; }
			set { issueInstant = value; }
		}

		/// <summary>
		/// Gets or sets the issuer.
		/// </summary>
		/// <value>The issuer.</value>
		public string Issuer
		{
			get { return issuer; }
			set { issuer = value; }
		}

		/// <summary>
		/// Gets or sets the major version of the assertion.
		/// </summary>
		/// <value>The major version.</value>
		public int MajorVersion
		{
			get { return majorVersion; }
			set { majorVersion = value; }
		}

		/// <summary>
		/// Gets or sets the minor version of the assertion.
		/// </summary>
		/// <value>The minor version.</value>
		public int MinorVersion
		{
			get { return minorVersion; }
			set { minorVersion = value; }
		}

		/// <summary>
		/// Gets or sets the statements.
		/// </summary>
		/// <value>The statements.</value>
		public IList<Statement> Statements
		{
			get { return statements; }
			// The setter accepts any list, including null. The typed statement getters below then
			// return empty arrays.
			set { statements = value; }
		}

		/// <summary>
		/// Gets the attribute statements.
		/// </summary>
		/// <value>The attribute statements.</value>
		public AttributeStatement[] AttributeStatements
		{
			get
			{
				// Builds a new array on each call. The entries are the same objects held in
				// Statements, filtered by type and kept in list order.
				List<AttributeStatement> list = new List<AttributeStatement>();
				if (statements != null)
				{
					foreach (Statement statement in statements)
					{
						AttributeStatement attributeStatement = statement as AttributeStatement;
						if (attributeStatement != null)
						{
							list.Add(attributeStatement);
						}
					}
				}
				return list.ToArray();
			}
		}

		/// <summary>
		/// Gets the authentication statements.
		/// </summary>
		/// <value>The authentication statements.</value>
		public AuthenticationStatement[] AuthenticationStatements
		{
			get
			{
				// Same filtering as AttributeStatements, for authentication statements.
				List<AuthenticationStatement> list = new List<AuthenticationStatement>();
				if (statements != null)
				{
					foreach (Statement statement in statements)
					{
						AuthenticationStatement authenticationStatement = statement as AuthenticationStatement;
						if (authenticationStatement != null)
						{
							list.Add(authenticationStatement);
						}
					}
				}
				return list.ToArray();
			}
		}

		/// <summary>
		/// Gets the authorization decision statements.
		/// </summary>
		/// <value>
		/// The authorization decision statements.
		/// </value>
		public AuthorizationDecisionStatement[] AuthorizationDecisionStatements
		{
			get
			{
				// Same filtering as AttributeStatements, for authorization decision statements.
				List<AuthorizationDecisionStatement> list = new List<AuthorizationDecisionStatement>();
				if (statements != null)
				{
					foreach (Statement statement in statements)
					{
						AuthorizationDecisionStatement  authorizationDecisionStatement = statement as AuthorizationDecisionStatement;
						if (authorizationDecisionStatement != null)
						{
							list.Add(authorizationDecisionStatement);
						}
					}
				}
				return list.ToArray();
			}
		}
		
		private static string GetId(XmlElement xmlElement)
		{
			// GetAttribute yields an empty string for a missing attribute, so absent and blank IDs
			// both throw MissingId. The trimmed value is what the signature reference is built
			// from.
			string id = xmlElement.GetAttribute("AssertionID").Trim();
			if (string.IsNullOrEmpty(id))
			{
				throw new SamlException(SamlExceptionStatus.MissingId);
			}
			return id;
		}

		private static void AppendSignature(XmlElement xmlElement, XmlElement signatureElement)
		{
			// The signature becomes the last child of the assertion, after any statements.
			xmlElement.AppendChild(signatureElement);
		}
		/// <summary>
		/// Signs the specified XML element using the specified signing key and key information.
		/// </summary>
		/// <param name="xmlElement">The XML element to sign.</param>
		/// <param name="signingKey">The signing key.</param>
		/// <param name="keyInfo">The key information.</param>
		/// <param name="inclusiveNamespacesPrefixList">The inclusive namespaces prefix list.</param>
		/// <param name="digestMethod">The algorithm URL for the digital hash to be used.</param>
		/// <param name="signatureMethod">The algorithm URL to convert the to-be-signed section into the signature value.</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfo keyInfo, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
		{
			// Null selects the same prefix list as DefaultInclusiveNamespacesPrefixList. An empty
			// string is passed through as given.
			if (inclusiveNamespacesPrefixList == null)
				inclusiveNamespacesPrefixList = "#default saml ds xs xsi";
			// The signature is computed over the element before it is appended, so changing the
			// signed content afterwards makes validation fail. The element needs a non-blank
			// AssertionID.
			XmlElement signatureElement = SamlUtil.ComputeSignature(xmlElement, GetId(xmlElement), signingKey, keyInfo, new DemoSignedXml(xmlElement), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
			AppendSignature(xmlElement, signatureElement);
		}

		/// <summary>
		/// Signs the specified XML element using the specified signing key and key information.
		/// </summary>
		/// <param name="xmlElement">The XML element to sign.</param>
		/// <param name="signingKey">The signing key.</param>
		/// <param name="keyInfo">The key information.</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfo keyInfo)
		{
			// Null digest and signature methods leave the choice of algorithm to
			// SamlUtil.ComputeSignature.
			Sign(xmlElement, signingKey, keyInfo, "#default saml ds xs xsi", null, null);
		}

		/// <summary>
		/// Signs the specified XML element using the specified signing key and key information.
		/// </summary>
		/// <param name="xmlElement">The XML element to sign.</param>
		/// <param name="signingKey">The signing key.</param>
		/// <param name="keyInfoX509Data">The signed key information <see cref="KeyInfoX509Data"/>.</param>
		/// <param name="inclusiveNamespacesPrefixList">The inclusive namespaces prefix list.</param>
		/// <param name="digestMethod">The algorithm URL for the digital hash to be used.</param>
		/// <param name="signatureMethod">The algorithm URL to convert the to-be-signed section into the signature value.</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfoX509Data keyInfoX509Data, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
		{
			// Same rules as the KeyInfo overload: a null prefix list falls back to the default,
			// and the element needs a non-blank AssertionID.
			if (inclusiveNamespacesPrefixList == null)
				inclusiveNamespacesPrefixList = "#default saml ds xs xsi";
			XmlElement signatureElement = SamlUtil.ComputeSignature(xmlElement, GetId(xmlElement), signingKey, keyInfoX509Data, new DemoSignedXml(xmlElement), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
			AppendSignature(xmlElement, signatureElement);
		}

		/// <summary>
		/// Signs the specified XML element using the specified signing key and key information.
		/// </summary>
		/// <param name="xmlElement">The XML element to sign.</param>
		/// <param name="signingKey">The signing key.</param>
		/// <param name="keyInfoX509Data">The signed key information <see cref="KeyInfoX509Data"/>.</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfoX509Data keyInfoX509Data)
		{
			Sign(xmlElement, signingKey, keyInfoX509Data, "#default saml ds xs xsi", null, null);
		}

		/// <summary>
		/// Signs the specified XML element using the specified signing key and signing certificates.
		/// </summary>
		/// <param name="xmlElement">The XML element to sign.</param>
		/// <param name="signingKey">The signing key.</param>
		/// <param name="x509Certificates">A collection of X.509 certificates <see cref="X509Certificate2Collection"/> used to validate the signature.</param>
		/// <param name="inclusiveNamespacesPrefixList">The inclusive namespaces prefix list.</param>
		/// <param name="digestMethod">The algorithm URL for the digital hash to be used.</param>
		/// <param name="signatureMethod">The algorithm URL to convert the to-be-signed section into the signature value.</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2Collection x509Certificates, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
		{
			// Same defaulting and ID rule as the other Sign overloads, with the certificates
			// passed on to ComputeSignature.
			if (inclusiveNamespacesPrefixList == null)
				inclusiveNamespacesPrefixList = "#default saml ds xs xsi";
			XmlElement signatureElement = SamlUtil.ComputeSignature(xmlElement, GetId(xmlElement), signingKey, x509Certificates, new DemoSignedXml(xmlElement), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
			AppendSignature(xmlElement, signatureElement);
		}

		/// <summary>
		/// Signs the specified XML element using the specified signing key and signing certificates.
		/// </summary>
		/// <param name="xmlElement">The XML element to sign.</param>
		/// <param name="signingKey">The signing key.</param>
		/// <param name="x509Certificates">A collection of X.509 certificates <see cref="X509Certificate2Collection"/> used to validate the signature.</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2Collection x509Certificates)
		{
			Sign(xmlElement, signingKey, x509Certificates, "#default saml ds xs xsi", null, null);
		}

		/// <summary>
		/// Signs the specified XML element using the specified signing key and signing certificate.
		/// </summary>
		/// <param name="xmlElement">The XML element to sign.</param>
		/// <param name="signingKey">The signing key.</param>
		/// <param name="x509Certificate">The X.509 certificate <see cref="X509Certificate2"/> used to validate the signature.</param>
		/// <param name="inclusiveNamespacesPrefixList">The inclusive namespaces prefix list.</param>
		/// <param name="digestMethod">The algorithm URL for the digital hash to be used.</param>
		/// <param name="signatureMethod">The algorithm URL to convert the to-be-signed section into the signature value.</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2 x509Certificate, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
		{
			// Same defaulting and ID rule as the other Sign overloads, for a single certificate.
			if (inclusiveNamespacesPrefixList == null)
				inclusiveNamespacesPrefixList = "#default saml ds xs xsi";
			XmlElement signatureElement = SamlUtil.ComputeSignature(xmlElement, GetId(xmlElement), signingKey, x509Certificate, new DemoSignedXml(xmlElement), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
			AppendSignature(xmlElement, signatureElement);
		}

		/// <summary>
		/// Signs the specified XML element using the specified signing key and signing certificate.
		/// </summary>
		/// <param name="xmlElement">The XML element to sign.</param>
		/// <param name="signingKey">The signing key.</param>
		/// <param name="x509Certificate">The X.509 certificate <see cref="X509Certificate2"/> used to validate the signature.</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2 x509Certificate)
		{
			Sign(xmlElement, signingKey, x509Certificate, "#default saml ds xs xsi", null, null);
		}

		/// <summary>
		/// Signs the specified XML element using the specified signing key.
		/// </summary>
		/// <param name="xmlElement">The XML element to sign.</param>
		/// <param name="signingKey">The signing key.</param>
		/// <param name="inclusiveNamespacesPrefixList">The inclusive namespaces prefix list.</param>
		/// <param name="digestMethod">The algorithm URL for the digital hash to be used.</param>
		/// <param name="signatureMethod">The algorithm URL to convert the to-be-signed section into the signature value.</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
		{
			// Same defaulting and ID rule, with no key information passed to ComputeSignature.
			if (inclusiveNamespacesPrefixList == null)
				inclusiveNamespacesPrefixList = "#default saml ds xs xsi";
			XmlElement signatureElement = SamlUtil.ComputeSignature(xmlElement, GetId(xmlElement), signingKey, new DemoSignedXml(xmlElement), inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
			AppendSignature(xmlElement, signatureElement);
		}

		/// <summary>
		/// Signs the specified XML element using the specified signing key.
		/// </summary>
		/// <param name="xmlElement">The XML element to sign.</param>
		/// <param name="signingKey">The signing key.</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey)
		{
			Sign(xmlElement, signingKey, "#default saml ds xs xsi", null, null);
		}

		/// <summary>
		/// Validates the signature using the specified key info.
		/// </summary>
		/// <param name="xmlElement">The XML element that contains the signature element.</param>
		/// <param name="keyInfo">The key info.</param>
		/// <returns>The result of the signature validating.</returns>
		public static bool Validate(XmlElement xmlElement, KeyInfo keyInfo)
		{
			// Reference lookup goes through DemoSignedXml, so the signed reference must name an
			// Assertion's AssertionID in the same document.
			return SamlUtil.ValidateSignature(xmlElement, keyInfo, new DemoSignedXml(xmlElement));
		}

		/// <summary>
		/// Validates the signature using the specified information from an X.509 certificate.
		/// </summary>
		/// <param name="xmlElement">The XML element that contains the signature element.</param>
		/// <param name="keyInfoX509Data">The key info data.</param>
		/// <returns>The result of the signature validating.</returns>
		public static bool Validate(XmlElement xmlElement, KeyInfoX509Data keyInfoX509Data)
		{
			return SamlUtil.ValidateSignature(xmlElement, keyInfoX509Data, new DemoSignedXml(xmlElement));
		}

		/// <summary>
		/// Validates the signature using the specified signing key.
		/// </summary>
		/// <param name="xmlElement">The XML element that contains the signature element.</param>
		/// <param name="signingKey">The signing key.</param>
		/// <returns>The result of the signature validating.</returns>
		public static bool Validate(XmlElement xmlElement, AsymmetricAlgorithm signingKey)
		{
			return SamlUtil.ValidateSignature(xmlElement, signingKey, new DemoSignedXml(xmlElement));
		}

		/// <summary>
		/// Validates the signature using the specified X.509 certificate.
		/// </summary>
		/// <param name="xmlElement">The XML element that contains the signature element.</param>
		/// <param name="x509Certificate">The X.509 certificate.</param>
		/// <returns>The result of the signature validating.</returns>
		/// <remarks>
		/// The <seealso cref="X509Certificate2"/> class represents an X.509 v.3 certificate
		/// as per Request for Comment (RFC) 3280, with the following enhancements :
		/// 1. All dates returned are expressed in local time similar to the X509Certificate class in the .NET Framework version 1.0 and 1.1;
		///    the new X509Certificate2.NotAfter and X509Certificate2.NotBefore properties feature logic that automatically expresses dates in local time.
		/// 2. Additional methods, such as X509Certificate2.GetNameinfo, are provided to simplify retrieving information from a certificate.
		/// 3. Support is added for UTF8 encoding.
		/// </remarks>
		public static bool Validate(XmlElement xmlElement, X509Certificate2 x509Certificate)
		{
			return SamlUtil.ValidateSignature(xmlElement, x509Certificate, new DemoSignedXml(xmlElement));
		}

		/// <summary>
		/// Validates the signature.
		/// </summary>
		/// <param name="xmlElement">The XML element that contains the signature element.</param>
		/// <returns>
		/// The result of the signature validating.
		/// </returns>
		public static bool Validate(XmlElement xmlElement)
		{
			// No key is supplied here. How one is found is left to SamlUtil.ValidateSignature.
			return SamlUtil.ValidateSignature(xmlElement, new DemoSignedXml(xmlElement));
		}
	}
}
