using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Web;
using System.Xml.Serialization;
using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;

namespace ComponentPro.Saml2
{	
	#region ArtifactResponse Class
	/// <summary>
	/// Represents the SAML ArtifactResponse, which is used by an artifact receiver
	/// to provide transport-independent information about an ArtifactResolve element before
	/// the application-level SAML statements related to the response are returned to the artifact receiver.
	/// Use this class only when the transport is SOAP.
	/// </summary>
	/// <remarks>
	/// See lines 961-1013 of saml-core-2.0-os.pdf.
	/// </remarks>
	public class ArtifactResponse : StatusResponseType
	{
		#region Fields		
		private XmlElement message;
		#endregion Fields

		#region Constructors
		/// <summary>
		/// Creates empty ArtifactResponse that does not have any initial data.
		/// </summary>
		public ArtifactResponse()
		{
		}

		/// <summary>
		/// Initializes a new instance of the ArtifactResponse class using a string of a 
		/// Base64-encoded ArtifactResponse.
		/// </summary>
		/// <param name="base64String">
		/// A Base64-encoded ArtifactResponse.
		/// </param>
		/// <exception cref="SamlException">
		/// The string is not a valid ArtifactResponse.
		/// </exception>
		public ArtifactResponse(string base64String)
			: this(SamlUtil.FromBase64String(base64String))
		{
		}			
		#endregion Constructors

		#region Methods
		/// <summary>Creates  an instance of the XmlSignature class.</summary>
		protected override PrefixSignedXml CreateSignedXml()
		{
			if (OwnerDocument == null)
			{
				XmlElement element = GetXml();
				OwnerDocument = element.OwnerDocument;
			}
			// The signing document is cached on first use and reused, so later edits to this
			// response are not seen by that signature.
			return new XmlSignature6(OwnerDocument);
		}

		/// <summary>
		/// Initializes a new instance of the ArtifactResponse class by using an Extensible Markup Language (XML) element 
		/// that contains the information to load.
		/// </summary>
		/// <param name="xmlElement">
		/// An <see cref="XmlElement"/> that contains the information required to initialize the new instance.
		/// </param>
		/// <exception cref="SamlException">
		/// If the <see cref="XmlElement"/> is not a valid ArtifactResponse.
		/// </exception>
		public ArtifactResponse(XmlElement xmlElement)
			: base(xmlElement)
		{
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnArtifactResponse);
			}
			foreach (XmlNode node in xmlElement.ChildNodes)
			{
				XmlElement child = node as XmlElement;
				if (child != null)
				{
					// This list must stay in step with the children StatusResponseType reads, or a
					// header element would also be taken as the message.
					if (!(child.LocalName.Equals("Issuer") && child.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion")) &&
						!(child.LocalName.Equals("Signature") && child.NamespaceURI.Equals("http://www.w3.org/2000/09/xmldsig#")) &&
						!(child.LocalName.Equals("Extensions") && child.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol")) &&
						!(child.LocalName.Equals("Status") && child.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol")))
					{
						// The message is prepared for signature checking on load, so a signature
						// inside the wrapped message can be checked later on its own.
						this.message = SamlUtil.PrepareForSignatureValidation(child);
					}
				}
			}
		}

		/// <summary>
		/// Validates the XML element against <b>ArtifactResponse</b>.
		/// </summary>
		/// <param name="xmlElement">The XML element to validate.</param>	
		/// <returns>
		/// <b>true</b>, if the XML element is a valid <b>ArtifactResponse</b>; otherwise, <b>false</b>.
		/// </returns>		
		public static bool IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("ArtifactResponse") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
		}

		/// <summary>
		/// Returns this <see cref="ArtifactResponse"/> as an XML element within the context of the specified XML document.
		/// </summary>
		/// <param name="xmlDocument">An XML document to create an XML element for this <see cref="ArtifactResponse"/>.</param>
		/// <returns>An XML element representation of this <see cref="ArtifactResponse"/>.</returns>
		/// <exception cref="SamlException">
		/// If there is an internal error when generating XML content.
		/// </exception>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement element = xmlDocument.CreateElement("samlp", "ArtifactResponse",
															"urn:oasis:names:tc:SAML:2.0:protocol");
			// Base content comes first so that Issuer, Signature, Extensions and Status come
			// before the wrapped message.
			base.UpdateXml(element);
			if (this.message != null)
			{
				// The stored message may belong to another document, so it is deep-imported before
				// it is appended.
				element.AppendChild(xmlDocument.ImportNode(this.message, true));
			}
			return element;
		}
		#endregion Methods

		#region Properties
		/// <summary>Gets or sets the underlying message.</summary>
		public XmlElement Message
		{
			get { return this.message; }
			set { this.message = value; }
		}
		#endregion Properties

		/// <summary>
		/// Sends an ArtifactResponse over SOAP.
		/// </summary>
		/// <param name="httpResponse">HTTP response.</param>		
        public void Send(HttpResponseBase httpResponse)
        {
            try
            {
                XmlElement soap = SoapUtil.ToSoap(GetXml());

                SamlTrace.Log(LogLevel.Verbose, "SOAP response to send: {0}", soap.OuterXml);

                httpResponse.ContentType = "text/xml";
                httpResponse.AddHeader("SOAPAction", "http://oasis-open.org/committees/security");
                soap.OwnerDocument.Save(httpResponse.OutputStream);
                // Closing the output stream ends the body, so nothing can be written to the
                // response after this.
                httpResponse.OutputStream.Close();
            }
            catch (Exception exception)
            {
                // Any failure, from building the SOAP envelope through writing, is wrapped in one
                // SamlException.
                throw new SamlException(exception, SamlExceptionStatus.FailedToSendResponse);
            }
        }

		/// <summary>
		/// Sends an ArtifactResponse over SOAP.
		/// </summary>
		/// <param name="httpResponse">HTTP response.</param>		
		public void Send(HttpResponse httpResponse)
		{
			try
			{
                XmlElement soap = SoapUtil.ToSoap(GetXml());

                SamlTrace.Log(LogLevel.Verbose, "SOAP response to send: {0}", soap.OuterXml);

                httpResponse.ContentType = "text/xml";
                httpResponse.AddHeader("SOAPAction", "http://oasis-open.org/committees/security");
                System.IO.Stream outputStream = httpResponse.OutputStream;
                soap.OwnerDocument.Save(outputStream);
                outputStream.Close();
            }
			catch (Exception exception)
			{
				throw new SamlException(exception, SamlExceptionStatus.FailedToSendResponse);
			}
		}
		/// <summary>
		/// Sends a SAML message and waits to receive an ArtifactResponse.
		/// </summary>
		/// <param name="destinationUrl">The destination URL.</param>		
		/// <param name="samlMessage">The SAML message to send.</param>
		/// <returns>The received ArtifactResponse.</returns>		
		public static ArtifactResponse SendSamlMessageReceiveAftifactResponse(string destinationUrl, SignableSamlObject samlMessage)
		{
			return ArtifactResponse.SendSamlMessageReceiveAftifactResponse(WebRequest.Create(destinationUrl), samlMessage);
		}

		/// <summary>
		/// Sends a SAML message and waits to receive an ArtifactResponse.
		/// </summary>
		/// <param name="webRequest">The web request to send over SOAP.</param>
		/// <param name="samlMessage">The SAML message to send.</param>
		/// <returns>The received ArtifactResponse.</returns>		
		public static ArtifactResponse SendSamlMessageReceiveAftifactResponse(WebRequest webRequest, SignableSamlObject samlMessage)
		{
			XmlElement receivedMessage;
			try
			{
				XmlDocument doc = new XmlDocument();
				// Whitespace is kept so the text that is sent, and the reply parsed into the same
				// document, keep the exact form that signatures were computed over.
				doc.PreserveWhitespace = true;
				XmlElement soap = SoapUtil.ToSoap(samlMessage.GetXml(), doc);
				doc.AppendChild(soap);

				SamlTrace.Log(LogLevel.Verbose, "SOAP request to send: {0}", doc.OuterXml);

				webRequest.Method = "POST";
				webRequest.ContentType = "text/xml";
				webRequest.Headers.Add("SOAPAction", "http://oasis-open.org/committees/security");
                using (Stream requestStream = webRequest.GetRequestStream())
                {
                    doc.Save(requestStream);
                }

                string response;
                using (WebResponse webResponse = webRequest.GetResponse())
                {
                    using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
                    {
                        response = reader.ReadToEnd();

                        SamlTrace.Log(LogLevel.Verbose, "Received SOAP response message: {0}", response);

                        // LoadXml replaces the outgoing envelope in this document with the reply,
                        // so the request is no longer held after this.
                        doc.LoadXml(response);
                    }
                }
				// The SAML element is taken out of the SOAP body before parsing; a reply that is
				// not SOAP fails here and is wrapped below.
				XmlElement message = SoapUtil.FromSoap(doc.DocumentElement);

                SamlTrace.Log(LogLevel.Verbose, "Response converted from SOAP message: {0}", message.OuterXml);

                receivedMessage = message;
			}
			catch (Exception exception)
			{
				throw new SamlException(exception, SamlExceptionStatus.FailedToSendReceiveRequestResponseOverSoap);
			}
			// Parsing happens outside the try, so a reply that is not an ArtifactResponse raises
			// its own SamlException rather than the transport one.
			return new ArtifactResponse(receivedMessage);
		}
	}
	#endregion ArtifactResponse Class
	#region XmlSignature5 Class
	internal class XmlSignature5 : PrefixSignedXml
	{
		#region Constructors

		public XmlSignature5() 
            : base()
        {
        }

		public XmlSignature5(XmlDocument document) 
            : base(document)
        {
        }

		public XmlSignature5(XmlElement elem) 
            : base(elem)
        {
        }

		#endregion // Constructors

		#region Methods
		/// <summary>
		/// Gets the ID element from the given XmlDocument.
		/// </summary>
		/// <param name="document">The document to inspect.</param>
		/// <param name="idValue">The ID value.</param>
		/// <returns>The DOM element representing the ID.</returns>
		public override XmlElement GetIdElement(XmlDocument document, string idValue)
		{
			if (document == null)
			{
				return null;
			}
			// Only SAML assertion elements are searched, so a signature reference to the ID of any
			// other element resolves to null.
			XmlNodeList nodeList = document.GetElementsByTagName("Assertion", "urn:oasis:names:tc:SAML:2.0:assertion");
			foreach (XmlNode node in nodeList)
			{
				XmlElement candidate = node as XmlElement;
				// IDs are compared by exact ordinal match; the first assertion in document order
				// with that ID is returned.
				if (candidate != null && candidate.HasAttribute("ID") && string.Equals(candidate.GetAttribute("ID"), idValue, StringComparison.Ordinal))
				{
					return candidate;
				}
			}
            SamlTrace.Log(LogLevel.Verbose,
                "No XML element was found with an assertion ID of {0} in the document {1}", idValue, document.OuterXml);
			return null;
		}
		#endregion Methods
	}
	#endregion XmlSignature5 Class
}
