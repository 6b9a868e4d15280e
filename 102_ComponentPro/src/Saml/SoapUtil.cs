using System;
using System.IO;
using System.Text;
using System.Net;
using System.Xml;
using System.Web;
using ComponentPro.Saml.Diagnostics;

namespace ComponentPro.Saml
{
    /// <summary>
    /// The SOAP namespace URI's.
    /// </summary>
    public class SoapNamespaceUris
    {
        /// <summary>
        /// SOAP v1.1 namespace URI.
        /// </summary>
        public const string SOAPv11 = "http://schemas.xmlsoap.org/soap/envelope/";
        
        /// <summary>
        /// SOAP v1.2 namespace URI.
        /// </summary>
        public const string SOAPv12 = "http://www.w3.org/2003/05/soap-envelope";
    }

	/// <summary>
	/// This class provides methods for converting SAML protocol messages
	/// into SOAP messages and vice versa.
	/// </summary>
    public static class SoapUtil
	{
        /// <summary>
        /// Soap action header.
        /// </summary>
        public const string SoapActionHeader = "SOAPAction";
        
        /// <summary>
        /// Soap action value.
        /// </summary>
        public const string SoapActionValue = "http://oasis-open.org/committees/security";

		/// <summary>
		/// The prefix is cosmetic. Readers match on namespace URI, so changing it does not break
		/// parsing by FromSoap.
		/// </summary>
		private static string GetSoapNamespacePrefix(SoapVersion version)
		{
            switch (version)
            {
                case SoapVersion.Soapv11:
                    return "SOAP-ENV";

                case SoapVersion.Soapv12:
                    return "env";

                default:
                    // Any enum value other than the two versions ends up here, including values
                    // cast from an integer.
                    throw new SamlException("Invalid SOAP version number.");
			}
		}

		internal static string GetSoapNamespaceURI(SoapVersion version)
		{
            switch (version)
            {
                case SoapVersion.Soapv11:
                    return SoapNamespaceUris.SOAPv11;

                case SoapVersion.Soapv12:
                    return SoapNamespaceUris.SOAPv12;

                default:
                    throw new SamlException(SamlExceptionStatus.InvalidSoapVersionNumber);
			}
		}

        /// <summary>
        /// Converts a SOAP message into a SAML protocol message.
        /// This method assumes SOAP v1.1 because SOAP v1.1 is the preferred version of SOAP in the SAML V2.0 specification.
        /// </summary>
        /// <param name="soapMessage">The SOAP message.</param>
        /// <returns></returns>
        public static XmlElement FromSoap(XmlElement soapMessage)
        {
            return FromSoap(soapMessage, SoapVersion.Soapv11);
        }
        
        /// <summary>
        /// Converts a SOAP message into a SAML protocol message.
        /// </summary>
        /// <param name="soapMessage">The SOAP message.</param>
        /// <param name="version">The version of SOAP.</param>
        /// <returns></returns>
        public static XmlElement FromSoap(XmlElement soapMessage, SoapVersion version)
        {
            // A non-Envelope root, or an envelope in the other SOAP version's namespace, is
            // rejected before any body lookup.
            if (!IsValid(soapMessage, version))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotASoapMessage);
            }

            string soapNamespaceURI = GetSoapNamespaceURI(version);

            StringBuilder sb = new StringBuilder();
            // The XPath matches on local name and namespace URI, not a prefix, so it needs no
            // namespace manager and accepts any prefix the sender chose. Only direct children of
            // the envelope are searched.
            sb.AppendFormat("*[local-name(.) = '{0}' and namespace-uri(.) = '{1}']", "Body", soapNamespaceURI);

            XmlElement soapBody = (XmlElement)soapMessage.SelectSingleNode(sb.ToString());

            if (soapBody == null)
            {
                throw new SamlException(SamlExceptionStatus.SoapBodyIsMissing);
            }

            // Only the first element child of Body is returned. Any further children are ignored,
            // and text or whitespace is skipped because "*" selects elements only.
            XmlElement samlRequest = (XmlElement)soapBody.SelectSingleNode("*");

            if (samlRequest == null)
            {
                throw new SamlException(SamlExceptionStatus.SoapBodyIsEmpty);
            }

            // The returned element is prepared for signature checking, so callers can verify the
            // signature on the result directly.
            return SamlUtil.PrepareForSignatureValidation(samlRequest);
        }

        /// <summary>
        /// Converts a SAML protocol message to SOAP message string.
        /// This method assumes SOAP v1.1 because SOAP v1.1 is the preferred version of SOAP in the SAML V2.0 specification.
        /// </summary>
        /// <param name="samlMessage">The SAML protocol message.</param>
        /// <returns></returns>
        public static XmlElement ToSoap(XmlElement samlMessage)
        {
            return ToSoap(samlMessage, SoapVersion.Soapv11);
        }
        
        /// <summary>
        /// Converts a SAML protocol message to SOAP message string.
        /// </summary>
        /// <param name="samlMessage">The SAML protocol message.</param>
        /// <param name="version">The version of SOAP.</param>
        /// <returns></returns>
        public static XmlElement ToSoap(XmlElement samlMessage, SoapVersion version)
        {
            XmlDocument xmlDocument = new XmlDocument();
            // Whitespace is preserved so the imported message keeps its exact text, which a
            // signature over it depends on.
            xmlDocument.PreserveWhitespace = true;

            XmlElement soapMessage = ToSoap(samlMessage, xmlDocument, version);
            // The envelope becomes the document root, so callers can save OwnerDocument to get the
            // full SOAP message.
            xmlDocument.AppendChild(soapMessage);

            return soapMessage;
        }

        /// <summary>
        /// Converts a SAML protocol message to SOAP message string.
        /// This method assumes SOAP v1.1 because SOAP v1.1 is the preferred version of SOAP in the SAML V2.0 specification.
        /// </summary>
        /// <param name="samlMessage">The SAML protocol message.</param>
        /// <param name="xmlDocument">the owner document.</param>
        /// <returns></returns>
        public static XmlElement ToSoap(XmlElement samlMessage, XmlDocument xmlDocument)
        {
            return ToSoap(samlMessage, xmlDocument, SoapVersion.Soapv11);
        }

        /// <summary>
        /// Converts a SAML protocol message to SOAP message string.
        /// </summary>
        /// <param name="samlMessage">The SAML protocol message.</param>
        /// <param name="xmlDocument">the owner document.</param>
        /// <param name="version">The version of SOAP.</param>
        /// <returns></returns>
        public static XmlElement ToSoap(XmlElement samlMessage, XmlDocument xmlDocument, SoapVersion version)
		{
            string soapNamespacePrefix = GetSoapNamespacePrefix(version);
            string soapNamespaceURI = GetSoapNamespaceURI(version);

            // The Envelope and Body elements share the version's prefix and namespace, which are
            // the same values IsValid and FromSoap check.
            XmlElement soapMessage = xmlDocument.CreateElement(soapNamespacePrefix, "Envelope", soapNamespaceURI);
			XmlElement soapBody = xmlDocument.CreateElement(soapNamespacePrefix, "Body", soapNamespaceURI);
            soapMessage.AppendChild(soapBody);
            // The message is deep-copied into xmlDocument. The caller's element stays untouched in
            // its own document, and later edits to it do not reach the envelope.
            soapBody.AppendChild(xmlDocument.ImportNode(samlMessage, true));

            return soapMessage;
		}

        /// <summary>
        /// Determines whether provided XML element is a SOAP message. This method assumes SOAP v1.1 as the preferred SOAP version in the SAML v2.0 specification.
        /// </summary>
        /// <param name="xmlElement">The XML element.</param>
        public static bool IsValid(XmlElement xmlElement)
        {
            return IsValid(xmlElement, SoapVersion.Soapv11);
        }

        /// <summary>
        /// Determines whether provided XML element is a SOAP message of the specified SOAP version.
        /// </summary>
        /// <param name="xmlElement">The XML element.</param>
        /// <param name="version">The version of SOAP.</param>
        public static bool IsValid(XmlElement xmlElement, SoapVersion version)
        {
            // The comparison is ordinal and case-sensitive. A null element throws
            // NullReferenceException here, not SamlException.
            return xmlElement.LocalName.Equals("Envelope") && 
                xmlElement.NamespaceURI.Equals(GetSoapNamespaceURI(version));
        }

        /// <summary>
        /// Sends the request received SOAP response.
        /// </summary>
        /// <param name="destinationURL">The URL of the destination (e.g. AA).</param>
        /// <param name="samlMessage">The SAML request message.</param>
        /// <returns>Response message.</returns>
        public static XmlElement SendRequestReceiveResponse(string destinationURL, XmlElement samlMessage)
        {
            SamlTrace.Log(LogLevel.Verbose, "Sending request over SOAP, destinationURL={0}, samlMessage={1}", destinationURL, samlMessage.OuterXml);

            // Any URI scheme that WebRequest supports is accepted here; an invalid URL throws
            // before the SOAP wrapper runs.
            WebRequest webRequest = WebRequest.Create(destinationURL);
            XmlElement samlResponse = SendRequestReceiveResponse(webRequest, samlMessage);

            SamlTrace.Log(LogLevel.Verbose, "Received response over SOAP, responseMessage={0}", samlResponse.OuterXml);
            return samlResponse;           
        }

        /// <summary>
        /// Sends the request received SOAP response.
        /// </summary>
        /// <param name="webRequest">The web request.</param>
        /// <param name="samlMessage">The SAML request message.</param>
        /// <returns>Response message.</returns>
        public static XmlElement SendRequestReceiveResponse(WebRequest webRequest, XmlElement samlMessage)
        {
            try
            {
                SamlTrace.Log(LogLevel.Verbose, "Sending request over SOAP, samlMessage={0}", samlMessage.OuterXml);

                // create SOAP message containing the request - SOAP v1.1 is the common version used
                XmlDocument xmlDoc = XmlHelper.CreateXmlDocument();
                XmlElement soapMessage = ToSoap(samlMessage, xmlDoc);
                xmlDoc.AppendChild(soapMessage);

                SamlTrace.Log(LogLevel.Verbose, "Sending SOAP request: {0}", xmlDoc.OuterXml);

                // set the HTTP request properties
                webRequest.Method = "POST";
                // text/xml together with the SOAPAction header below is the SOAP 1.1 binding. The
                // wrapping here is always version 1.1.
                webRequest.ContentType = "text/xml";
                webRequest.Headers.Add("SOAPAction", "http://oasis-open.org/committees/security");

                // send the request
                using (Stream requestStream = webRequest.GetRequestStream())
                {
                    // The request stream must be closed before GetResponse, otherwise the request
                    // is not complete; the using block ensures this.
                    xmlDoc.Save(requestStream);
                }

                // read the response
                using (WebResponse webResponse = webRequest.GetResponse())
                using (StreamReader streamReader = new StreamReader(webResponse.GetResponseStream()))
                {
                    string receivedSoap = streamReader.ReadToEnd();
                    SamlTrace.Log(LogLevel.Verbose, "Received SOAP response: {0}", receivedSoap);

                    // The reply goes through the DTD-prohibiting loader, and the reply is expected
                    // as SOAP 1.1 too.
                    xmlDoc = XmlHelper.LoadXmlDocument(receivedSoap);
                }

                XmlElement soapResponse = xmlDoc.DocumentElement;
                XmlElement samlResponse = FromSoap(soapResponse);

                SamlTrace.Log(LogLevel.Verbose, "Received response over SOAP, responseMessage={0}", samlResponse.OuterXml);
                return samlResponse;
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Network, HTTP-status and XML parse errors all end up under this one status, with
                // the cause kept as the inner exception.
                throw new SamlException(e, SamlExceptionStatus.FailedToSendReceiveRequestResponseBySoap);
            }
        }

        /// <summary>
        /// Receives the request over SOAP.
        /// </summary>
        /// <param name="httpRequest">The <see cref="HttpRequestBase"/> object.</param>
        /// <returns>A SAML protocol message.</returns>
        public static XmlElement ReceiveRequest(HttpRequestBase httpRequest)
        {
            try
            {
                SamlTrace.Log(LogLevel.Verbose, "Receiving request over SOAP");
                SamlTrace.Log(LogLevel.Verbose, httpRequest);

                // extract the SOAP request
                using (StreamReader streamReader = new StreamReader(httpRequest.InputStream))
                {
                    string soapRequest = streamReader.ReadToEnd();
                    SamlTrace.Log(LogLevel.Verbose, "Received SOAP request: {0}", soapRequest);

                    // Parsing the body prohibits DTDs and uses no resolver, so incoming requests
                    // cannot pull in external entities.
                    XmlDocument xmlDocument = XmlHelper.LoadXmlDocument(soapRequest);

                    // Requests are always read as SOAP 1.1, so a 1.2 envelope fails validation
                    // here.
                    XmlElement samlRequest = FromSoap(xmlDocument.DocumentElement);

                    SamlTrace.Log(LogLevel.Verbose, "Received request over SOAP, samlMessage={0}", samlRequest.OuterXml);
                    return samlRequest;
                }
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new SamlException(e, SamlExceptionStatus.FailedToReceiveRequestSoap);
            }
        }

        /// <summary>
        /// Receives the request over SOAP.
        /// </summary>
        /// <param name="httpRequest">The <see cref="HttpRequest"/> object.</param>
        /// <returns>A SAML protocol message.</returns>
        public static XmlElement ReceiveRequest(HttpRequest httpRequest)
        {
            try
            {
                SamlTrace.Log(LogLevel.Verbose, "Receiving request over SOAP");
                SamlTrace.Log(LogLevel.Verbose, httpRequest);

                // extract the SOAP request
                Stream inputStream = httpRequest.InputStream;
                using (StreamReader streamReader = new StreamReader(inputStream))
                {
                    string soapRequest = streamReader.ReadToEnd();
                    SamlTrace.Log(LogLevel.Verbose, "Received SOAP request: {0}", soapRequest);

                    XmlDocument xmlDocument = XmlHelper.LoadXmlDocument(soapRequest);

                    XmlElement samlRequest = FromSoap(xmlDocument.DocumentElement);

                    SamlTrace.Log(LogLevel.Verbose, "Received request over SOAP, samlMessage={0}", samlRequest.OuterXml);
                    return samlRequest;
                }
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new SamlException(e, SamlExceptionStatus.FailedToReceiveRequestSoap);
            }
        }

        /// <summary>
        /// Sends the response over SOAP.
        /// </summary>
        /// <param name="httpResponse">The <see cref="HttpResponseBase"/> object.</param>
        /// <param name="samlMessage">The SAML response message.</param>
        public static void SendResponse(HttpResponseBase httpResponse, XmlElement samlMessage)
        {
            try
            {
                SamlTrace.Log(LogLevel.Verbose, "Sending response over SOAP, samlMessage={0}", samlMessage.OuterXml);

                // convert to SOAP
                XmlElement soapMessage = ToSoap(samlMessage);

                SamlTrace.Log(LogLevel.Verbose, "Sending SOAP response: {0}", soapMessage.OuterXml);

                // write the response back to the caller
                httpResponse.ContentType = "text/xml";
                httpResponse.AddHeader(SoapActionHeader, SoapActionValue);
                soapMessage.OwnerDocument.Save(httpResponse.OutputStream);
                // Closing the output stream ends the body, so nothing more can be written to this
                // response afterwards.
                httpResponse.OutputStream.Close();

                SamlTrace.Log(LogLevel.Verbose, "Response sent over SOAP");
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new SamlException(e, SamlExceptionStatus.FailedToSendResponseSoap);
            }
        }

        /// <summary>
        /// Sends the response over SOAP.
        /// </summary>
        /// <param name="httpResponse">The <see cref="HttpResponse"/> object.</param>
        /// <param name="samlMessage">The SAML response message.</param>
        public static void SendResponse(HttpResponse httpResponse, XmlElement samlMessage)
        {
            try
            {
                SamlTrace.Log(LogLevel.Verbose, "Sending response over SOAP, samlMessage={0}", samlMessage.OuterXml);

                // convert to SOAP
                XmlElement soapMessage = ToSoap(samlMessage);

                SamlTrace.Log(LogLevel.Verbose, "Sending SOAP response: {0}", soapMessage.OuterXml);

                // write the response back to the caller
                httpResponse.ContentType = "text/xml";
                // This uses AddHeader, as the HttpResponseBase overload does.
                httpResponse.AddHeader(SoapActionHeader, SoapActionValue);
                Stream outputStream = httpResponse.OutputStream;
                soapMessage.OwnerDocument.Save(outputStream);
                outputStream.Close();

                SamlTrace.Log(LogLevel.Verbose, "Response sent over SOAP");
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new SamlException(e, SamlExceptionStatus.FailedToSendResponseSoap);
            }
        }
	}
}
