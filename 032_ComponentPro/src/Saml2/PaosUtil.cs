using System;
using System.IO;
using System.Xml;
using System.Net;
using ComponentPro.Saml.Diagnostics;
using ComponentPro.Saml;
using Microsoft.AspNetCore.Http;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// Provides useful PAOS communication methods.
    /// </summary>
    public static class PaosUtil
    {
        /// <summary>
        /// Sends a SAML request to a remote system using PAOS (see [Liberty PAOS]).
        /// </summary>
        /// <param name="httpResponse">The response where to send.</param>
        /// <param name="samlMessage">The SAML message to send.</param>
        public static void SendRequest(HttpResponse httpResponse, XmlElement samlMessage)
        {
            // Any SamlException raised inside passes through unchanged. Any other failure,
            // including a null message, is wrapped as FailedToSendRequestOverPaos, so callers only
            // ever see SamlException.
            try
            {
                SamlTrace.Log(LogLevel.Verbose,
                    "Sending request over PAOS, samlMessage={0}", samlMessage.OuterXml);

                // In PAOS the service provider answers the browser's HTTP request with the SOAP
                // envelope as the HTTP response body, so the request goes out in the response.
                XmlElement soapElement = SoapUtil.ToSoap(samlMessage);

                SamlTrace.Log(LogLevel.Verbose, "Sending SOAP request: " + soapElement.OuterXml);

                // Send SOAP request to the response stream
                MemoryStream buffer = new MemoryStream();
                soapElement.OwnerDocument.Save(buffer);
                httpResponse.Body.WriteAsync(buffer.ToArray(), 0, (int)buffer.Length).GetAwaiter().GetResult();

                SamlTrace.Log(LogLevel.Verbose, "Request sent over PAOS");
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new SamlException(exception, SamlExceptionStatus.FailedToSendRequestOverPaos);
            }
        }

        /// <summary>
        /// Receives a SAML request from a remote system using PAOS (see [Liberty PAOS]).
        /// </summary>
        /// <param name="destinationURL">The URL where to receive the request.</param>
        /// <returns>The received SAML request.</returns>
        public static XmlElement ReceiveRequest(string destinationURL)
        {
            // This overload only creates the request. Header setup, the GET and parsing are done
            // by the WebRequest overload.
            try
            {
                SamlTrace.Log(LogLevel.Verbose,
                    "Receiving request over PAOS, destinationURL={0}", destinationURL);

                // Create a web-request to the destination
                WebRequest webRequest = WebRequest.Create(destinationURL);

                // Failures from the inner call arrive already wrapped as SamlException and are
                // rethrown below without a second wrap.
                XmlElement samlMessage = ReceiveRequest(webRequest);

                SamlTrace.Log(LogLevel.Verbose,
                    "Received request over PAOS, samlMessage={0}", samlMessage.OuterXml);

                return samlMessage;
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new SamlException(exception, SamlExceptionStatus.FailedToReceiveRequestOverPaos);
            }
        }

        /// <summary>
        /// Receives a SAML request from a remote system using PAOS and using an existing web request (see [Liberty PAOS]).
        /// </summary>
        /// <param name="webRequest">The web request to use.</param>
        /// <returns>The received SAML request.</returns>
        public static XmlElement ReceiveRequest(WebRequest webRequest)
        {
            // The client opens the exchange with a GET that advertises PAOS support. The server
            // then sends back the SAML request wrapped in SOAP as the response body.
            try
            {
                SamlTrace.Log(LogLevel.Verbose, "Receiving request over PAOS");

                // Set HTTP GET method
                webRequest.Method = "GET";

                // Set the Accept: header as per PAOS specification
                if (webRequest is HttpWebRequest)
                    ((HttpWebRequest)webRequest).Accept = "application/vnd.paos+xml";
                else
                    webRequest.Headers.Add("Accept", "application/vnd.paos+xml");

                // Set the PAOS: header as per PAOS specification
                webRequest.Headers.Add("PAOS", "urn:liberty:paos:2003-08");

                // Receive the response for the HTTP request
                using (WebResponse webResponse = webRequest.GetResponse())
                {
                    // Read the text from response
                    using (StreamReader streamReader = new StreamReader(webResponse.GetResponseStream()))
                    {
                        // The whole body is read into memory before parsing. The reader uses its
                        // default encoding detection, which falls back to UTF-8 when there is no
                        // byte order mark.
                        string soap = streamReader.ReadToEnd();

                        // Verbose tracing writes the full SOAP text, including any assertion
                        // content, to the log.
                        SamlTrace.Log(LogLevel.Verbose,
                            "Received SOAP request: {0}", soap);

                        // Convert string to document
                        XmlDocument document = XmlUtil.CreateSafeXmlDocument(soap);

                        // Convert Soap to XmlElement
                        XmlElement samlMessage = SoapUtil.FromSoap(document.DocumentElement);

                        SamlTrace.Log(LogLevel.Verbose,
                            string.Format("Received request over PAOS, samlMessage={0}", samlMessage.OuterXml));

                        return samlMessage;
                    }
                }
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new SamlException(exception, SamlExceptionStatus.FailedToReceiveRequestOverPaos);
            }
        }

        /// <summary>
        /// Sends a SAML response to a remote system using PAOS (see [Liberty PAOS]).
        /// </summary>
        /// <param name="destinationURL">The destination URI where to send.</param>
        /// <param name="samlMessage">The SAML message to send.</param>
        public static void SendResponse(string destinationURL, XmlElement samlMessage)
        {
            // Logging the message reads samlMessage.OuterXml, so a null message fails here and is
            // wrapped as FailedToSendResponseOverPaos.
            try
            {
                SamlTrace.Log(LogLevel.Verbose,
                    "Sending response over PAOS, destinationURL={0}, samlMessage={1}", destinationURL, samlMessage.OuterXml);

                // Create a web request to the destination
                WebRequest webRequest = WebRequest.Create(destinationURL);

                // Send response using PAOS
                SendResponse(webRequest, samlMessage);

                SamlTrace.Log(LogLevel.Verbose, "Response sent over PAOS");
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new SamlException(exception, SamlExceptionStatus.FailedToSendResponseOverPaos);
            }
        }

        /// <summary>
        /// Sends a SAML response to a remote system using PAOS and using an existing web request (see [Liberty PAOS]).
        /// </summary>
        /// <param name="webRequest">The web request to use.</param>
        /// <param name="samlMessage">The SAML message to send.</param>
        public static void SendResponse(WebRequest webRequest, XmlElement samlMessage)
        {
            // Unlike SendRequest, this builds a new owner document for the envelope. The SAML
            // message is placed into it and is not sent in its original document.
            try
            {
                SamlTrace.Log(LogLevel.Verbose,
                    "Sending response over PAOS, samlMessage={0}", samlMessage.OuterXml);

                // PAOS provider provides SOAP envelope
                XmlDocument soapDocument = XmlUtil.CreateSafeXmlDocument();
                // ToSoap is given the target document so that the envelope it returns belongs to
                // soapDocument and can be appended as that document's root.
                XmlElement soapElement = SoapUtil.ToSoap(samlMessage, soapDocument);
                // This must happen before Save. An XmlDocument without a root element cannot be
                // saved.
                soapDocument.AppendChild(soapElement);

                SamlTrace.Log(LogLevel.Verbose, "Sending SOAP response: {0}", soapDocument.OuterXml);

                // Set HTTP POST method
                webRequest.Method = "POST";
                // The method and content type must be set before GetRequestStream. WebRequest does
                // not allow them to change once the stream is open.
                webRequest.ContentType = "text/xml";

                // Set the Accept: header as per PAOS specification
                if (webRequest is HttpWebRequest)
                    ((HttpWebRequest)webRequest).Accept = "application/vnd.paos+xml";
                else
                    webRequest.Headers.Add("Accept", "application/vnd.paos+xml");

                // Set the PAOS: header as per PAOS specification
                webRequest.Headers.Add("PAOS", "urn:liberty:paos:2003-08");

                // Send SOAP request to the response stream
                using (Stream stream = webRequest.GetRequestStream())
                {
                    // Disposing the stream ends the request body. GetResponse below is what
                    // actually completes the exchange.
                    soapDocument.Save(stream);
                }

                // Wait for the response
                webRequest.GetResponse().Dispose();

                // The result of GetResponse is discarded and disposed at once. A non-success HTTP
                // status throws WebException, which is wrapped as FailedToSendResponseOverPaos.
                SamlTrace.Log(LogLevel.Verbose, "Response sent over PAOS");
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new SamlException(exception, SamlExceptionStatus.FailedToSendResponseOverPaos);
            }
        }

        /// <summary>
        /// Receives a SAML response from a remote system using PAOS that was initiated by <see cref="SendRequest"/> 
        /// (see [Liberty PAOS]).
        /// </summary>
        /// <param name="httpRequest">The request from which to receive.</param>
        /// <returns>The received SAML response.</returns>
        public static XmlElement ReceiveResponse(HttpRequest httpRequest)
        {
            // This reads the raw request body rather than form fields, because PAOS posts the SOAP
            // envelope directly.
            try
            {
                SamlTrace.Log(LogLevel.Verbose, "Receiving response over PAOS");
                // This overload of Log traces the whole HTTP request object rather than a
                // formatted message.
                SamlTrace.Log(LogLevel.Verbose, httpRequest);

                // Read request
                using (StreamReader streamReader = new StreamReader(httpRequest.Body))
                {
                    // Disposing the reader also disposes httpRequest.Body, so nothing later in the
                    // pipeline can read the body again.
                    string soap = streamReader.ReadToEnd();

                    SamlTrace.Log(LogLevel.Verbose,
                        "Received SOAP response: {0}", soap);

                    // Convert string to document
                    XmlDocument document = XmlUtil.CreateSafeXmlDocument(soap);

                    // Convert Soap to XmlElement
                    XmlElement samlMessage = SoapUtil.FromSoap(document.DocumentElement);

                    SamlTrace.Log(LogLevel.Verbose,
                        "Received response over PAOS, samlMessage={0}", samlMessage.OuterXml);

                    return samlMessage;
                }
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new SamlException(exception, SamlExceptionStatus.FailedToReceiveResponseOverPaos);
            }
        }
    }
}
