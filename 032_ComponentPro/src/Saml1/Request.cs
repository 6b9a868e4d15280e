using System;
using System.Collections;
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;

namespace ComponentPro.Saml1
{
	/// <summary>
	/// <para>SAML protocol defines a protocol by which a relying party can request assertions from a SAML authority. This
	/// protocol defines syntax for SAML requests and SAML responses. The Request class provides features for all aspects
	/// of a SAML requests.</para>
	/// <para>SAML requests have a similar function to SAML queries. Queries and requests are respectively defined in the
	/// SAML 1.0 and 1.1 specifications. The Request class in v1.0 and v1.1 replaces the v1.0 Request class and the Query
	/// classes (AttributeQuery classes etc.).</para>
	/// </summary>
	/// <seealso cref="T:ComponentPro.Saml1.Response" />
	public class Request : SignableSaml1Object
	{
		private IList m_queries;
		private DateTime m_issueInstant;
		private int m_majorVersion;
		private int m_minorVersion;
		private string m_requestId;
		private IList<RespondWith> m_respondWiths = new List<RespondWith>();

		/// <overloads>Initializes a new instance of the Request class.</overloads>
		/// <summary>
		/// <para>Initializes a new instance of the Request class with further initializations. These initializations occur:
		/// <param><list type="bullet"><item><description>the RequestID is initialized with a new identifier generated from
		/// the IdentifierGenerator.Generate() method.</description></item><item><description>the MajorVersion and the
		/// MinorVersion are set to 1.</description></item><item><description>the IssueInstant is set to the current UTC
		/// time.</description></item></list></param></para>
		/// </summary>
		/// <seealso cref="T:ComponentPro.Saml.SignableSamlObject" />
		/// <seealso cref="P:ComponentPro.Saml1.Request.RequestID" />
		public Request() : base((XmlElement) null)
		{
			m_queries = new ArrayList();
			m_requestId = SamlSettings.IdentifierGenerator.Generate();
			m_majorVersion = 1;
			m_minorVersion = 1;
			m_issueInstant = DateTime.UtcNow;
		}

		/// <summary>
		/// <para>Initializes a new instance of the Request class with the specified base64-encoded SAML request string.</para>
		/// </summary>
		/// <param name="base64String">A base64-encoded SAML request string.</param>
		public Request(string base64String) : this(SamlUtil.FromBase64String(base64String))
		{
		}

		/// <summary>
		/// Initializes a new instance of the Request class from the specified XML element.
		/// </summary>
		/// <param name="xmlElement">An XmlElement that contains a SAML request XML element.</param>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="xmlElement" /> is <b>null</b>.</exception>
		public Request(XmlElement xmlElement) : base(xmlElement)
		{
			Init(xmlElement);
		}

		private static XmlElement ExtractSamlRequest(XmlElement soapMessage, SoapVersion soapVersion)
		{
			// Both the local name and the namespace must match, so an Envelope from the other SOAP
			// version is rejected here rather than being searched for a Body.
			if (!soapMessage.LocalName.Equals("Envelope") || !soapMessage.NamespaceURI.Equals(GetSoapNamespace(soapVersion)))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotASoapMessage);
			}

			string soapNamespace = GetSoapNamespace(soapVersion);
			StringBuilder sbXPath = new StringBuilder();
			// This matches by local name and namespace instead of by prefix, so any prefix the
			// sender chose for the SOAP namespace is accepted.
			sbXPath.AppendFormat("*[local-name(.) = '{0}' and namespace-uri(.) = '{1}']", new object[] { "Body", soapNamespace });
			XmlElement soapBodyXmlElement = (XmlElement) soapMessage.SelectSingleNode(sbXPath.ToString());

			if (soapBodyXmlElement == null)
			{
				throw new SamlException(SamlExceptionStatus.SoapBodyIsMissing);
			}

			// Only the first element child of the Body is taken. Any further children are ignored,
			// and whitespace or text nodes never count as the request.
			XmlElement samlRequestXmlElement = (XmlElement) soapBodyXmlElement.SelectSingleNode("*");

			if (samlRequestXmlElement == null)
			{
				throw new SamlException(SamlExceptionStatus.SoapBodyIsEmpty);
			}

			return samlRequestXmlElement;
		}

		/// <summary>
		/// <para>Creates a Request object from the Stream that contains a SAML request message. This method assumes that the
		/// specified Stream object contains a SAML request enveloped in a SOAP message of the specified version.</para>
		/// </summary>
		/// <param name="requestStream">A Stream that contains a SAML request message.</param>
		/// <returns>A Request object that represents the SAML request enveloped in a SOAP request message.</returns>
		///
		/// <includesnippet name="Create_Stream"/>
		public static Request Create(Stream requestStream, SoapVersion soapVersion)
		{
			// Setting the resolver to null stops the document from fetching external DTDs or
			// entities while the incoming stream is parsed.
			XmlDocument ownerDocument = new XmlDocument();
			ownerDocument.XmlResolver = null;
			ownerDocument.Load(requestStream);

			// The loaded document element is treated as a SOAP Envelope, never as a bare Request.
			// A bare Request fails with XmlIsNotASoapMessage.
			Request request = new Request(ownerDocument.DocumentElement, soapVersion);
			return request;
		}

		/// <summary>
		/// <para>Constructs a Request object based on the HttpRequest object with a SOAP envelope. This method is suitable for
		/// a SAML authority to retrieve a SAML request from an ASP.NET application.</para>
		/// </summary>
		/// <param name="httpRequest">The HttpRequest object that encapsulates the contents of an HTTP request from which a
		/// Request object is constructed.</param>
		/// <returns>A Request object that is constructed from the specified HTTP request that contains the SAML request
		/// enveloped in a SOAP message.</returns>
		/// <exception cref="T:System.ArgumentException">
		/// <paramref name="httpRequest" /> contains an invalid SOAP message.</exception>
		/// <seealso cref="T:ComponentPro.Saml.SamlException" />
		public static Request Create(HttpRequest httpRequest, SoapVersion soapVersion)
		{
			// The body stream is read directly, so it must be positioned at the start of the SOAP
			// message and must not have been read already.
			return Create(httpRequest.Body, soapVersion);
		}

		///<exclude/>
		/// <summary>
		/// <para>Initializes a new instance of the Request class from the specified XML element received as a SAML request
		/// message. This version of the constructor assumes that the specified XmlElement is enveloped with a SOAP
		/// message.</para>
		/// </summary>
		/// <param name="soapMessage">An XmlElement that contains a SAML request XML element.</param>
		/// <exception cref="T:ComponentPro.Saml.SamlException">
		/// <paramref name="soapMessage" /> does not contain a valid SAML request message.
		/// <br />
		/// <p>- or -</p>
		/// <ul>
		/// <li><paramref name="soapMessage" /> does not contain the soap body.</li>
		/// <li>The soap body of <paramref name="soapMessage" /> is empty.</li>
		/// <li><paramref name="soapMessage" /> has an incorrect schema for the major and minor version numbers of the
		/// request.</li>
		/// </ul>
		/// </exception>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="soapMessage" /> is <B>null</B>.</exception>
		/// <seealso cref="ComponentPro.Saml.SamlException"/>
		public Request(XmlElement soapMessage, SoapVersion soapVersion) : base(soapMessage)
		{
			// The base class receives the whole envelope, while the fields are filled from the
			// Request element found inside its Body.
			Init(ExtractSamlRequest(soapMessage, soapVersion));
		}

		/// <summary>
		/// This fills every field from a parsed Request element. RequestID, MajorVersion,
		/// MinorVersion and IssueInstant are required, and a missing one throws before any child is
		/// read.
		/// </summary>
		private void Init(XmlElement xmlElement)
		{
			m_requestId = RepresentationHelper.GetRequiredAttribute(xmlElement, "RequestID");

			// Any failure to read either version number, whether the attribute is missing or not
			// an integer, is reported as FailedToConvertVersionNumber, and the original error is
			// kept as the inner exception.
			try
			{
				m_majorVersion = RepresentationHelper.GetRequiredInt32Attribute(xmlElement, "MajorVersion");
				m_minorVersion = RepresentationHelper.GetRequiredInt32Attribute(xmlElement, "MinorVersion");
			}
			catch (Exception ex)
			{
				throw new SamlException(ex, SamlExceptionStatus.FailedToConvertVersionNumber);
			}

			m_issueInstant = RepresentationHelper.GetRequiredDateTimeAttribute(xmlElement, "IssueInstant");

			// RespondWith children are gathered in document order before the element name is
			// checked. The rebuilt XML writes them back in that same order.
			foreach (XmlNode childNode in xmlElement.ChildNodes)
			{
				if (childNode is XmlElement)
				{
					XmlElement elem = (XmlElement) childNode;

					if (RespondWith.IsValid(elem))
					{
						m_respondWiths.Add(new RespondWith(elem));
					}
				}
			}

			// The query list is replaced, not appended to, so the parsed request holds only the
			// queries found in this element.
			m_queries = new ArrayList();
			ValidateRequest(xmlElement);

			// Child elements that are not a Signature and do not match any known query type are
			// skipped silently, and they are not written back out by GetXml.
			foreach (XmlNode childNode in xmlElement.ChildNodes)
			{
				if (childNode is XmlElement)
				{
					XmlElement entryXmlElement = (XmlElement) childNode;

					if (SignableSamlObject.IsSignatureXmlElement(entryXmlElement))
					{
						// If more than one Signature element is present, the last one in document
						// order is the one kept.
						Signature = entryXmlElement;
					}
					else if (AuthenticationQuery.IsValid(entryXmlElement))
					{
						AuthenticationQuery authenticationQuery = new AuthenticationQuery(entryXmlElement);
						m_queries.Add(authenticationQuery);
					}
					else if (AttributeQuery.IsValid(entryXmlElement))
					{
						AttributeQuery attributeQuery = new AttributeQuery(entryXmlElement);
						m_queries.Add(attributeQuery);
					}
					else if (AuthorizationDecisionQuery.IsValid(entryXmlElement))
					{
						AuthorizationDecisionQuery authorizationDecisionQuery = new AuthorizationDecisionQuery(entryXmlElement);
						m_queries.Add(authorizationDecisionQuery);
					}
					else if (AssertionIdReference.IsValid(entryXmlElement))
					{
						AssertionIdReference assertionIdReference = new AssertionIdReference(entryXmlElement);
						m_queries.Add(assertionIdReference);
					}
					else if (AssertionArtifact.IsValid(entryXmlElement))
					{
						AssertionArtifact assertionArtifiact = new AssertionArtifact(entryXmlElement);
						m_queries.Add(assertionArtifiact);
					}
				}
			}
		}

		///<exclude />
		/// <summary>
		/// Verifies that the IsValid(XmlElement) method for this class returns true. An SamlException is thrown otherwise.
		/// </summary>
		/// <param name="xmlElement">XmlElement that this method will test for a valid SAML request.</param>
		/// <exception cref="T:ComponentPro.Saml.SamlException">
		/// <paramref name="xmlElement" /> is not a valid SAML request.</exception>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="xmlElement" /> is <b>null</b>.</exception>
		internal static void ValidateRequest(XmlElement xmlElement)
		{
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotASamlv11RequestMessage);
			}
		}

		///<exclude />
		/// <summary>
		/// Determines if the specified XmlElement is a valid XmlElement that represents a SAML request.
		/// </summary>
		/// <param name="xmlElement">XmlElement that this method will test for a valid SAML request.</param>
		/// <returns>true if <paramref name="xmlElement" /> is a valid SAML request; false otherwise.</returns>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="xmlElement" /> is <B>null</B>.</exception>
		public static bool IsValid(XmlElement xmlElement)
		{
			if (xmlElement == null)
				throw new ArgumentNullException("xmlElement");

			// Only the element name and the protocol namespace are checked. The version attributes
			// and the children are not inspected here.
			return (xmlElement.LocalName.Equals("Request") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:protocol"));
		}

		/// <summary>
		/// This builds a scratch element that holds the attributes, the RespondWith children and
		/// the Signature. GetXml then copies them onto the real samlp:Request element, so the child
		/// order there is RespondWith elements, then Signature, then queries.
		/// </summary>
		private XmlElement GetXmlElementFromSamlRequestRepresentation(XmlDocument ownerDocument)
		{
			XmlElement samlRequestRepresentationXmlElement = ownerDocument.CreateElement("temp");

			samlRequestRepresentationXmlElement.SetAttribute("RequestID", m_requestId);
			samlRequestRepresentationXmlElement.SetAttribute("MajorVersion", m_majorVersion.ToString());
			samlRequestRepresentationXmlElement.SetAttribute("MinorVersion", m_minorVersion.ToString());
			// IssueInstant is written through SamlUtil.ToDateTimeString, so the same formatting is
			// used for every value that is serialized.
			samlRequestRepresentationXmlElement.SetAttribute("IssueInstant", SamlUtil.ToDateTimeString(m_issueInstant));

			// iterate through all the RespondWiths
			foreach (RespondWith respondWith in m_respondWiths)
			{
				samlRequestRepresentationXmlElement.AppendChild(respondWith.GetXml(ownerDocument));
			}

			if (Signature != null)
			{
				// ImportNode with deep set to true copies the stored signature into this document,
				// so the original signature element is never moved out of its own document.
				samlRequestRepresentationXmlElement.AppendChild(ownerDocument.ImportNode(Signature, true));
			}

			return samlRequestRepresentationXmlElement;
		}

		/// <summary>
		/// <para>Gets an XmlElement object that represents a this SAML request. The XmlElement object will conform to the SAML
		/// requests schema as specified in the SAML specification.</para>
		/// </summary>
		/// <param name="xmlDocument">
		/// An XmlDocument object that represents the SAML object. The SAML object is created from this XmlDocument
		/// object.
		/// </param>
		/// <returns>An XmlElement object that represents the current SAML request.</returns>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="xmlDocument" /> is <B>null</B>.</exception>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			if (xmlDocument == null)
				throw new ArgumentNullException("xmlDocument");

			// The samlp prefix is bound to the protocol namespace, and this is also the namespace
			// that IsValid and RequestSignedXml look for.
			XmlElement xmlElement = xmlDocument.CreateElement("samlp", "Request", "urn:oasis:names:tc:SAML:1.0:protocol");
			XmlElement samlRequestRepresentationXmlElement = GetXmlElementFromSamlRequestRepresentation(xmlDocument);

			foreach (XmlAttribute attr in samlRequestRepresentationXmlElement.Attributes)
			{
				// Attributes are cloned because an attribute can belong to only one element at a
				// time, and appending the original would remove it from the scratch element.
				xmlElement.Attributes.Append((XmlAttribute) attr.Clone());
			}

			foreach (XmlNode childNode in samlRequestRepresentationXmlElement.ChildNodes)
			{
				xmlElement.AppendChild(xmlDocument.ImportNode(childNode, true));
			}

			// The queries are written in list order. Entries of any other type in the untyped list
			// are skipped without an error.
			foreach (object query in m_queries)
			{
				if (query is AuthenticationQuery)
				{
					AuthenticationQuery authenticationQuery = (AuthenticationQuery) query;

					xmlElement.AppendChild(authenticationQuery.GetXml(xmlDocument));
				}
				else if (query is AttributeQuery)
				{
					AttributeQuery attributeQuery = (AttributeQuery) query;

					xmlElement.AppendChild(attributeQuery.GetXml(xmlDocument));
				}
				else if (query is AuthorizationDecisionQuery)
				{
					AuthorizationDecisionQuery authorizationDecisionQuery = (AuthorizationDecisionQuery) query;

					xmlElement.AppendChild(authorizationDecisionQuery.GetXml(xmlDocument));
				}
				else if (query is AssertionIdReference)
				{
					AssertionIdReference assertionIdReference = (AssertionIdReference) query;

					xmlElement.AppendChild(assertionIdReference.GetXml(xmlDocument));
				}
				else if (query is AssertionArtifact)
				{
					AssertionArtifact assertionArtifact = (AssertionArtifact) query;

					xmlElement.AppendChild(assertionArtifact.GetXml(xmlDocument));
				}
			}

			return xmlElement;
		}

		/// <summary>Gets or sets a list containing the queries of the request.</summary>
		public IList Queries
		{
			get => m_queries;
			// The setter stores the caller's list as it is, with no copy, so later changes to that
			// list show up in the serialized request.
			set => m_queries = value;
		}

		/// <summary>Gets or sets the issue instant for the request.</summary>
		public DateTime IssueInstant
		{
			get => m_issueInstant;
			set => m_issueInstant = value;
		}

		/// <summary>Gets or sets the major version of the request. The version number for SAML v1.0 is 1.</summary>
		public int MajorVersion
		{
			get => m_majorVersion;
			set => m_majorVersion = value;
		}

		/// <summary>Gets or sets the minor version of the request. The version number for SAML v1.0 is 0.</summary>
		public int MinorVersion
		{
			get => m_minorVersion;
			set => m_minorVersion = value;
		}

		/// <summary><para>Gets or sets the identifier of the request. The identifier must be unique across the messages
		/// that are involved in the SAML exchange. Either the relying party or the SAML authority sets the value of the
		/// identifier.</para><para>The identifier must be a valid IDRef XML element per the XAD object. IDRef are strings
		/// that starts with a letter or '_'. IDRef can be up to 2^63 - 1 characters long.</para></summary>
		public override string Id
		{
			get => m_requestId;
			set => m_requestId = value;
		}

		/// <summary>
		/// Gets a list of RespondWith XML element, which represents a list of the acceptable format of the response.
		/// </summary>
		public IList<RespondWith> RespondWiths
		{
			get => m_respondWiths;
			set => m_respondWiths = value;
		}

		///<exclude />
		protected override PrefixSignedXml CreateSignedXml()
		{
			// A signature object needs an owner document. Without one, a document is produced from
			// GetXml and then reused on later calls.
			if (OwnerDocument == null)
			{
				XmlElement xmlElement = GetXml();
				OwnerDocument = xmlElement.OwnerDocument;
			}

			return new RequestSignedXml(OwnerDocument);
		}

		/// <overloads>Gets a Request object that represents the SAML request associated with this SAML request.</overloads>
		/// <summary>
		/// <para>Sends this object to a specifies URL as a SAML request, via SOAP. The method returns the SAML object included
		/// as the body of the SOAP response message.</para>
		/// </summary>
		/// <param name="webRequest">An HttpWebRequest object that is initialized for the distination URL.</param>
		/// <returns>A Response object contained in the SOAP response message.</returns>
		/// <exception cref="T:ComponentPro.Saml.SamlException">An error occured while sending this SAML request.</exception>
		public Response Send(WebRequest webRequest, SoapVersion soapVersion)
		{
			if (webRequest == null) throw new ArgumentNullException("webRequest");

			try
			{
				XmlElement soapMessage;

				// PreserveWhitespace is set so that the bytes sent keep the exact whitespace of
				// the serialized XML.
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.XmlResolver = null;
				xmlDocument.PreserveWhitespace = true;

				XmlElement xmlElement = ToSoap(xmlDocument, soapVersion);
				xmlDocument.AppendChild(xmlElement);
				SamlTrace.Log(LogLevel.Verbose, "SOAP request to send: {0}", new object[] {xmlDocument.OuterXml});

				webRequest.Method = "POST";
				webRequest.ContentType = "text/xml";
				// The SOAPAction header is always sent with this fixed value, whichever SOAP
				// version is used.
				webRequest.Headers.Add("SOAPAction", "http://oasis-open.org/committees/security");

				using (Stream requestStream = webRequest.GetRequestStream())
				{
					// The request stream is closed before GetResponse is called, and WebRequest
					// requires that order for the body to be sent.
					xmlDocument.Save(requestStream);
				}

				using (WebResponse webResponse = webRequest.GetResponse())
				{
					using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
					{
						string responseStr = reader.ReadToEnd();
						// The same XmlDocument is reused, and LoadXml replaces the request it held
						// with the response.
						xmlDocument.LoadXml(responseStr);
						SamlTrace.Log(LogLevel.Verbose, "Received SOAP response: {0}", new object[] {responseStr});
					}
				}

				xmlElement = xmlDocument.DocumentElement;
				soapMessage = ExtractSamlRequest(xmlElement, soapVersion);

				Response samlResponse = new Response(soapMessage);

				// This checks the level first, so that a response which is not logged is not
				// serialized again.
				if (SamlTrace.LogLevel >= LogLevel.Verbose)
					SamlTrace.Log(LogLevel.Verbose, "SAML message extracted: {0}",
								  new object[] {samlResponse.GetXml().OuterXml});

				return samlResponse;
			}
			catch (Exception ex)
			{
				// Every failure, including a SOAP fault or a malformed answer, is wrapped as
				// FailedToSendSaml with the cause kept as the inner exception.
				throw new SamlException(ex, SamlExceptionStatus.FailedToSendSaml);
			}
		}

		/// <summary>
		/// <para>Sends this SAML object to a specified URL in a SOAP envelope. This method serializes this SAML request object,
		/// has HTTP GET or POST retrieve the message, and constructs a Response object from the received contents.</para>
		/// </summary>
		/// <param name="url">The URL to which the SAML request is sent.</param>
		/// <returns>An object encapsulating the SAML response to the request.</returns>
		public Response Send(string url, SoapVersion soapVersion)
		{
			try
			{
				// HttpWebRequest.Create throws for a malformed or unsupported URL, and that error
				// is wrapped as FailedToSendSaml.
				WebRequest webRequest = HttpWebRequest.Create(url);
				Response response = Send(webRequest, soapVersion);

				return response;
			}
			catch (Exception ex)
			{
				// An exception that is already wrapped by the inner Send is wrapped a second time
				// here.
				throw new SamlException(ex, SamlExceptionStatus.FailedToSendSaml);
			}
		}

		private static string GetRequestId(XmlElement xmlElement)
		{
			string requestId = xmlElement.GetAttribute("RequestID");

			// An attribute that is missing and one that is empty are both rejected, because the
			// signature's reference has to point at a non-empty RequestID.
			if (string.IsNullOrEmpty(requestId))
			{
				throw new SamlException(SamlExceptionStatus.MissingTheRequestId);
			}

			return requestId;
		}

		private static void InsertSignature(XmlElement xmlElement, XmlElement signatureXmlElement)
		{
			// RespondWith must come *before* Signature
			XmlNodeList respondWithXmlElements = xmlElement.SelectNodes(
				@"*[local-name(.) = 'RespondWith' and namespace-uri(.) = 'urn:oasis:names:tc:SAML:1.0:protocol']");

			// When there is more than one match, the signature goes after the last match, so it
			// follows all of them.
			if (respondWithXmlElements.Count > 0)
			{
				// the signature below the last RespondWith element
				xmlElement.InsertAfter(signatureXmlElement, respondWithXmlElements[respondWithXmlElements.Count - 1]);
			}
			else
				xmlElement.PrependChild(signatureXmlElement); // as the first element
		}

		///<overloads><summary>Signs the enveloped SAML request message using the specified signing key, KeyInfo object, and
		///namespace list.</summary></overloads>
		/// <summary>
		/// Signs the SAML request with the specified private signing key and a KeyInfo object to validate the signature.
		/// </summary>
		/// <param name="xmlElement">The SAML request to sign.</param>
		/// <param name="signingKey">AsymmetricAlgorithm object that represents the private signing key to sign this SAML
		/// request message.</param>
		/// <param name="keyInfo">A KeyInfo object that represents information about the public signing key.</param>
		/// <param name="inclusiveNamespacesPrefixList">A list of namespace prefixes to be used in inclusive canonicalization.</param>
		/// <param name="digestMethod">The algorithm URI for hashing.</param>
		/// <param name="signatureMethod">The algorithm URI for signing.</param>
		/// <seealso cref="ComponentPro.Saml.SamlUtil.ComputeSignature(XmlElement, String, AsymmetricAlgorithm, KeyInfo, PrefixSignedXml, String, String, String)"/>
		public static void Sign(
			XmlElement xmlElement,
			AsymmetricAlgorithm signingKey,
			KeyInfo keyInfo,
			string inclusiveNamespacesPrefixList,
			string digestMethod,
			string signatureMethod)
		{
			// When the prefix list is null, the default inclusive prefixes are used. An empty
			// string is passed on unchanged and is not replaced by the default.
			if (inclusiveNamespacesPrefixList == null)
			{
				inclusiveNamespacesPrefixList = "#default samlp saml ds xs xsi";
			}

			// added in v1.0.2
			XmlElement newSignatureXmlElement = SamlUtil.ComputeSignature(xmlElement,
				GetRequestId(xmlElement),
				signingKey,
				keyInfo,
				new RequestSignedXml(xmlElement),
				inclusiveNamespacesPrefixList,
				digestMethod,
				signatureMethod);

			// The signature is computed first and inserted afterwards, which means the signed
			// content never contains the Signature element itself.
			InsertSignature(xmlElement, newSignatureXmlElement);
		}

		/// <summary>
		/// Signs the SAML request with the specified private signing key and a KeyInfo object to validate the signature.
		/// </summary>
		/// <param name="xmlElement">The SAML request to sign.</param>
		/// <param name="signingKey">AsymmetricAlgorithm object that represents the private signing key to sign this SAML
		/// request message.</param>
		/// <param name="keyInfo">A KeyInfo object that represents information about the public signing key.</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfo keyInfo)
		{
			// added in v1.0.2
			Sign(xmlElement, signingKey, keyInfo, "#default samlp saml ds xs xsi", null, null);
		}

		/// <summary>
		/// Signs the SAML request with the specified private signing key and an X509 data to validate the signature.
		/// </summary>
		/// <param name="xmlElement">The SAML request to sign.</param>
		/// <param name="signingKey">AsymmetricAlgorithm object that represents the private signing key to sign this SAML
		/// request message.</param>
		/// <param name="keyInfoX509Data">A KeyInfoX509Data object that contains one or more certificates as part of a
		/// signature.</param>
		/// <param name="inclusiveNamespacesPrefixList">A list of namespace prefixes to be used in inclusive
		/// canonicalization.</param>
		/// <param name="digestMethod">The algorithm URI for hashing.</param>
		/// <param name="signatureMethod">The algorithm URI for signing.</param>
		public static void Sign(
			XmlElement xmlElement,
			AsymmetricAlgorithm signingKey,
			KeyInfoX509Data keyInfoX509Data,
			string inclusiveNamespacesPrefixList,
			string digestMethod,
			string signatureMethod)
		{
			// As in the KeyInfo overload, only a null prefix list falls back to the default.
			if (inclusiveNamespacesPrefixList == null)
			{
				inclusiveNamespacesPrefixList = "#default samlp saml ds xs xsi";
			}

			// added in v1.0.2
			XmlElement newSignatureXmlElement = SamlUtil.ComputeSignature(xmlElement,
				GetRequestId(xmlElement),
				signingKey,
				keyInfoX509Data,
				new RequestSignedXml(xmlElement),
				inclusiveNamespacesPrefixList,
				digestMethod,
				signatureMethod);
			InsertSignature(xmlElement, newSignatureXmlElement);
		}

		/// <summary>
		/// Signs the SAML request with the specified private signing key and X509 data to validate the signature..
		/// </summary>
		/// <param name="xmlElement">The SAML request to sign.</param>
		/// <param name="signingKey">AsymmetricAlgorithm object that represents the private signing key to sign this SAML
		/// request message.</param>
		/// <param name="keyInfoX509Data">A KeyInfoX509Data object that contains one or more certificates as part of a
		/// signature.</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, KeyInfoX509Data keyInfoX509Data)
		{
			// added in v1.0.2
			Sign(xmlElement, signingKey, keyInfoX509Data, "#default samlp saml ds xs xsi", null, null);
		}

		/// <summary>
		/// Signs the SAML request with the specified private signing key and X509 certificates to validate the signature.
		/// </summary>
		/// <param name="xmlElement">The SAML request to sign.</param>
		/// <param name="signingKey">AsymmetricAlgorithm object that represents the private signing key to sign this SAML
		/// request message.</param>
		/// <param name="x509Certificates">An X509Certificate2Collection object that contains the X509 certificate
		/// collection from which to locate a certificate based on the specified validation options.</param>
		/// <param name="inclusiveNamespacesPrefixList">A list of namespace prefixes to be used in inclusive
		/// canonicalization.</param>
		/// <param name="digestMethod">The algorithm URI for hashing.</param>
		/// <param name="signatureMethod">The algorithm URI for signing.</param>
		public static void Sign(XmlElement xmlElement,
			AsymmetricAlgorithm signingKey,
			X509Certificate2Collection x509Certificates,
			string inclusiveNamespacesPrefixList,
			string digestMethod,
			string signatureMethod)
		{
			// As in the KeyInfo overload, only a null prefix list falls back to the default.
			if (inclusiveNamespacesPrefixList == null)
			{
				inclusiveNamespacesPrefixList = "#default samlp saml ds xs xsi";
			}

			// added in v1.0.2
			XmlElement newSignatureXmlElement = SamlUtil.ComputeSignature(xmlElement,
				GetRequestId(xmlElement),
				signingKey,
				x509Certificates,
				new RequestSignedXml(xmlElement),
				inclusiveNamespacesPrefixList,
				digestMethod,
				signatureMethod);
			InsertSignature(xmlElement, newSignatureXmlElement);
		}

		/// <summary>
		/// Signs the SAML request with the specified private signing key and X509 certificates to validate the signature.
		/// </summary>
		/// <param name="xmlElement">The SAML request to sign.</param>
		/// <param name="signingKey">AsymmetricAlgorithm object that represents the private signing key to sign this SAML
		/// request message.</param>
		/// <param name="x509Certificates">An X509Certificate2Collection object that contains the X509 certificate
		/// collection from which to locate a certificate based on the specified validation options.</param>
		public static void Sign(
			XmlElement xmlElement,
			AsymmetricAlgorithm signingKey,
			X509Certificate2Collection x509Certificates)
		{
			// added in v1.0.2
			Sign(xmlElement, signingKey, x509Certificates, "#default samlp saml ds xs xsi", null, null);
		}

		/// <summary>
		/// Signs the SAML request with the specified private signing key and signing X509 certificate to validate the
		/// signature.
		/// </summary>
		/// <param name="xmlElement">The SAML request to sign.</param>
		/// <param name="signingKey">AsymmetricAlgorithm object that represents the private signing key to sign this SAML
		/// request message.</param>
		/// <param name="x509Certificate">An X509Certificate2 used to locate a certificate.</param>
		/// <param name="inclusiveNamespacesPrefixList">A list of namespace prefixes to be used in inclusive
		/// canonicalization.</param>
		/// <param name="digestMethod">The algorithm URI for hashing.</param>
		/// <param name="signatureMethod">The algorithm URI for signing.</param>
		public static void Sign(XmlElement xmlElement,
			AsymmetricAlgorithm signingKey,
			X509Certificate2 x509Certificate,
			string inclusiveNamespacesPrefixList,
			string digestMethod,
			string signatureMethod)
		{
			// As in the KeyInfo overload, only a null prefix list falls back to the default.
			if (inclusiveNamespacesPrefixList == null)
			{
				inclusiveNamespacesPrefixList = "#default samlp saml ds xs xsi";
			}

			// added in v1.0.2
			XmlElement newSignatureXmlElement = SamlUtil.ComputeSignature(xmlElement,
				GetRequestId(xmlElement),
				signingKey,
				x509Certificate,
				new RequestSignedXml(xmlElement),
				inclusiveNamespacesPrefixList,
				digestMethod,
				signatureMethod);
			InsertSignature(xmlElement, newSignatureXmlElement);
		}

		/// <summary>
		/// Signs the SAML request with the specified private signing key and signing X509 certificate to validate the
		/// signature.
		/// </summary>
		/// <param name="xmlElement">The SAML request to sign.</param>
		/// <param name="signingKey">AsymmetricAlgorithm object that represents the private signing key to sign this SAML
		/// request message.</param>
		/// <param name="x509Certificate">An X509Certificate2 used to locate a certificate.</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey, X509Certificate2 x509Certificate)
		{
			// added in v1.0.2
			Sign(xmlElement, signingKey, x509Certificate, "#default samlp saml ds xs xsi", null, null);
		}

		/// <summary>
		/// Signs the SAML request with the specified private signing key to validate the signature.
		/// </summary>
		/// <param name="xmlElement">The SAML request to sign.</param>
		/// <param name="signingKey">AsymmetricAlgorithm object that represents the private signing key to sign this SAML
		/// request message.</param>
		/// <param name="inclusiveNamespacesPrefixList">A list of namespace prefixes to be used in inclusive
		/// canonicalization.</param>
		/// <param name="digestMethod">The algorithm URI for hashing.</param>
		/// <param name="signatureMethod">The algorithm URI for signing.</param>
		public static void Sign(XmlElement xmlElement,
			AsymmetricAlgorithm signingKey,
			string inclusiveNamespacesPrefixList,
			string digestMethod,
			string signatureMethod)
		{
			// As in the KeyInfo overload, only a null prefix list falls back to the default.
			if (inclusiveNamespacesPrefixList == null)
			{
				inclusiveNamespacesPrefixList = "#default samlp saml ds xs xsi";
			}

			// added in v1.0.2
			XmlElement newSignatureXmlElement = SamlUtil.ComputeSignature(xmlElement,
				GetRequestId(xmlElement),
				signingKey,
				new RequestSignedXml(xmlElement),
				inclusiveNamespacesPrefixList,
				digestMethod,
				signatureMethod);
			InsertSignature(xmlElement, newSignatureXmlElement);
		}

		/// <summary>
		/// Signs the SAML request with the specified private signing key to validate the signature.
		/// </summary>
		/// <param name="xmlElement">The SAML request to sign.</param>
		/// <param name="signingKey">AsymmetricAlgorithm object that represents the private signing key to sign this SAML
		/// request message.</param>
		public static void Sign(XmlElement xmlElement, AsymmetricAlgorithm signingKey)
		{
			// added in v1.0.2
			Sign(xmlElement, signingKey, "#default samlp saml ds xs xsi", null, null);
		}

		// ********** Validate Method **********

		/// <summary>
		/// Validates that the SAML request has been signed, and that the signature corresponds to the specified KeyInfo
		/// object.
		/// </summary>
		/// <param name="xmlElement">This SAML request to validate. The signature contained in the SAML request as an
		/// Enveloped signature is validated.</param>
		/// <param name="keyInfo">KeyInfo object that contains information about the public key of the signature.</param>
		/// <returns>true if this SAML request has not been tampered with after sign-ing; false otherwise.</returns>
		public static bool Validate(XmlElement xmlElement, KeyInfo keyInfo)
		{
			// RequestSignedXml is used so that the reference ID resolves against the RequestID
			// attribute of a samlp:Request element.
			return SamlUtil.ValidateSignature(xmlElement, keyInfo, new RequestSignedXml(xmlElement));
		}

		/// <summary>
		/// Validates that the SAML request has been signed, and that the signature corresponds to the specified X509 data.
		/// </summary>
		/// <param name="xmlElement">This SAML request to validate. The signature contained in the SAML request as an
		/// Enveloped signature is validated.</param>
		/// <param name="keyInfoX509Data">A KeyInfoX509Data object that contains one or more certificates as part of a
		/// signature.</param>
		/// <returns>true if this SAML request has not been tampered with after sign-ing; false otherwise.</returns>
		public static bool Validate(XmlElement xmlElement, KeyInfoX509Data keyInfoX509Data)
		{
			return SamlUtil.ValidateSignature(xmlElement, keyInfoX509Data, new RequestSignedXml(xmlElement));
		}

		/// <overloads>Validates that the SAML request has been signed,.</overloads>
		/// <summary>
		/// Validates the specified the SAML request has been signed, using the specified AsymmetricAlgorithm object to
		/// extract the public verification key.
		/// </summary>
		/// <param name="xmlElement">This SAML request to validate. The signature contained in the SAML request as an
		/// Enveloped signature is validated.</param>
		/// <param name="signingKey">AsymmetricAlgorithm object used to extract the public key to verify the
		/// signature.</param>
		/// <returns>true if this SAML request has not been tampered with after sign-ing; false otherwise.</returns>
		public static bool Validate(XmlElement xmlElement, AsymmetricAlgorithm signingKey)
		{
			return SamlUtil.ValidateSignature(xmlElement, signingKey, new RequestSignedXml(xmlElement));
		}

		/// <summary>
		/// Validates the specified the SAML request has been signed, using the specified X509 certificate to extract the
		/// public key.
		/// </summary>
		/// <param name="xmlElement">This SAML request to validate. The signature contained in the SAML request as an
		/// Enveloped signature is validated.</param>
		/// <param name="x509Certificate">An X509Certificate2 used to locate a certificate.</param>
		/// <returns>true if this SAML request has not been tampered with after sign-ing; false otherwise.</returns>
		public static bool Validate(XmlElement xmlElement, X509Certificate2 x509Certificate)
		{
			return SamlUtil.ValidateSignature(xmlElement, x509Certificate, new RequestSignedXml(xmlElement));
		}

		/// <summary>
		/// Validates that the SAML request has been signed. This method assumes that the signature contains a
		/// KeyInfo element containing the public key used to verify the signature.
		/// </summary>
		/// <param name="xmlElement">This SAML request to validate. The signature contained in the SAML request as an
		/// Enveloped signature is validated.</param>
		/// <returns>true if this SAML request has not been tampered with after sign-ing; false otherwise.</returns>
		public static bool Validate(XmlElement xmlElement)
		{
			// No key is supplied, so verification relies on the key information carried inside the
			// Signature element.
			return SamlUtil.ValidateSignature(xmlElement, new RequestSignedXml(xmlElement));
		}
	}
}
