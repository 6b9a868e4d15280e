/*
 * Carries SAML messages over PAOS by wrapping them in SOAP envelopes with SoapUtil.ToSoap and
 * unwrapping received envelopes with SoapUtil.FromSoap. On the request side, SendRequest writes
 * the envelope into an ASP.NET response body, and ReceiveRequest fetches such a body with an HTTP
 * GET that carries the PAOS Accept and PAOS headers. On the response side, SendResponse POSTs the
 * envelope as text/xml, and ReceiveResponse reads it from the incoming request body. The URL
 * overloads only create a WebRequest and delegate to the WebRequest overloads. Each public method
 * rethrows SamlException unchanged and wraps any other exception in a SamlException with a send or
 * receive status.
 */
using System;
using System.Web;
using System.IO;
using System.Net;
using System.Xml;
using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// Provides methods for sending or receiving SAML messages over PAOS (Reverse SOAP).
    /// </summary>
    public static class PaosUtil
    {
        #region SamlRequest ==================================================
        /// <summary>
        /// Sends a SAML request message over PAOS.
        /// </summary>
        /// <param name="httpResponse">An HttpResponseBase object where the
        /// encoded SAML message is sent to.</param>
        /// <param name="samlMessage">The SAML request message.</param>
        /// <seealso cref="ReceiveRequest(string)"/>
        public static void SendRequest(
            HttpResponseBase httpResponse, XmlElement samlMessage)
        {
            try
            {
                // The raw SAML XML is traced before wrapping, so a failure in ToSoap can still be
                // matched to the message that caused it.
                SamlTrace.Log(LogLevel.Verbose,
                    "Sending SAML request over PAOS, samlMessage={0}",
                    samlMessage.OuterXml);

                // The one-argument ToSoap returns an element whose OwnerDocument is saved below,
                // so everything in that document is written, not only the envelope element.
                XmlElement soapEnvelope = SoapUtil.ToSoap(samlMessage);
                SamlTrace.Log(LogLevel.Verbose,
                    "Sending SOAP request: {0}", soapEnvelope.OuterXml);
                // Only the body is written; no content type, status or headers are set on the
                // response here.
                soapEnvelope.OwnerDocument.Save(httpResponse.OutputStream);
                SamlTrace.Log(LogLevel.Verbose,
                    "SAML Request sent over PAOS");
            }
            catch (SamlException)
            {
                // Rethrowing as-is keeps the status of a SamlException raised inside SoapUtil
                // instead of replacing it with a generic send failure.
                throw;
            }
            catch (Exception ex)
            {
                // Any other error, such as a null samlMessage failing on OuterXml or a stream
                // write error, becomes FailedToSendRequestOverPaos and passes the original
                // exception along.
                throw new SamlException(ex,
                    SamlExceptionStatus.FailedToSendRequestOverPaos);
            }
        }

        /// <summary>
        /// Sends a SAML request message over PAOS.
        /// </summary>
        /// <param name="httpResponse">An HttpResponse object where SAML
        /// message is returned to.</param>
        /// <param name="samlMessage">The SAML request message.</param>
        /// <seealso cref="ReceiveRequest(string)"/>
        public static void SendRequest(
            HttpResponse httpResponse, XmlElement samlMessage)
        {
            // Same steps as the HttpResponseBase overload, for the non-abstract HttpResponse type.
            try
            {
                SamlTrace.Log(LogLevel.Verbose,
                    "Sending request over PAOS, samlMessage={0}",
                    samlMessage.OuterXml);

                XmlElement soapEnvelope = SoapUtil.ToSoap(samlMessage);
                SamlTrace .Log(LogLevel.Verbose,
                    "Sending SOAP request: " + soapEnvelope.OuterXml);
                // As in the other overload, the whole owner document goes straight into the
                // response body.
                soapEnvelope.OwnerDocument.Save(httpResponse.OutputStream);
                
                SamlTrace.Log(LogLevel.Verbose, "Request sent over PAOS");
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new SamlException(ex,
                    SamlExceptionStatus.FailedToSendRequestOverPaos);
            }
        }

        /// <summary>
        /// Receives a SAML request message over PAOS.
        /// </summary>
        /// <param name="destinationURL">The destination URL where SAML
        /// request is sent to.</param>
        /// <returns>SAML message.</returns>
        /// <seealso cref="SendRequest(HttpResponse, XmlElement)"/>
        public static XmlElement ReceiveRequest(string destinationURL)
        {
            try
            {
                SamlTrace.Log(LogLevel.Verbose, 
                    "Receiving request over PAOS, destinationURL={0}", 
                    destinationURL);
                // WebRequest.Create chooses the implementation from the URI scheme; an http or
                // https URL gives an HttpWebRequest, which decides which Accept branch the
                // overload takes. A malformed URL throws here and is wrapped below.
                WebRequest webRequest = WebRequest.Create(destinationURL);
                // A SamlException from the inner overload passes through the first catch
                // unchanged, so the error is not wrapped twice.
                XmlElement samlMessage = ReceiveRequest(webRequest);
                SamlTrace.Log(LogLevel.Verbose,
                    "Received request over PAOS, samlMessage={0}", 
                    samlMessage.OuterXml);
                return samlMessage;
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new SamlException(ex,
                    SamlExceptionStatus.FailedToReceiveRequestOverPaos);
            }
        }


        /// <summary>
        /// Receives a SAML request message over PAOS.
        /// </summary>
        /// <param name="webRequest">A WebRequest object used to send the
        /// PAOS request.</param>
        /// <returns>SAML message.</returns>
        /// <seealso cref="SendRequest(HttpResponse, XmlElement)"/>
        public static XmlElement ReceiveRequest(WebRequest webRequest)
        {
            try
            {
                SamlTrace.Log(LogLevel.Verbose, "Receiving request over PAOS");

                // The PAOS request travels in the body of the response to this GET, so no request
                // body is written.
                webRequest.Method = "GET";
                // HttpWebRequest reserves Accept as a restricted header that can only be set
                // through its property; adding it through Headers would throw, so only other
                // WebRequest types get it that way.
                if (webRequest is HttpWebRequest) {
                    ((HttpWebRequest)webRequest).Accept =
                        "application/vnd.paos+xml";
                } else {
                    webRequest.Headers.Add("Accept", "application/vnd.paos+xml");
                }
                // Announces PAOS support to the peer by the version URN.
                webRequest.Headers.Add("PAOS", "urn:liberty:paos:2003-08");
                // GetResponse throws a WebException for HTTP error statuses, which ends up as
                // FailedToReceiveRequestOverPaos; the nested using blocks dispose the reader and
                // response even when parsing fails.
                using (WebResponse webResponse = webRequest.GetResponse())
                {
                    using (StreamReader streamReader = new StreamReader(
                        webResponse.GetResponseStream()))
                    {
                        // The whole body is read into a string first, so the raw envelope can be
                        // traced before it is parsed.
                        string requestString = streamReader.ReadToEnd();
                        SamlTrace.Log(LogLevel.Verbose, 
                            "Received SOAP request: {0}", requestString);
                        // Malformed XML fails here and is wrapped as a receive failure unless
                        // XmlUtil itself throws a SamlException.
                        XmlDocument responseDoc =
                            XmlUtil.LoadXml(requestString);

                        // The SAML element is taken out of the parsed envelope; the envelope
                        // itself is not returned.
                        XmlElement samlMessage = SoapUtil.FromSoap(
                            responseDoc.DocumentElement);
                        SamlTrace.Log(LogLevel.Verbose, string.Format(
                            "Received request over PAOS, samlMessage={0}",
                            samlMessage.OuterXml));
                        return samlMessage;
                    }
                }
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new SamlException(ex,
                    SamlExceptionStatus.FailedToReceiveRequestOverPaos);
            }
        }
        #endregion sendor

        #region SamlResponse =================================================
        /// <summary>
        /// Sends a SAML response message over PAOS.
        /// </summary>
        /// <param name="destinationURL">The destination URL where
        /// <paramref name="samlMessage"/> is sent to.</param>
        /// <param name="samlMessage">The SAML response message.</param>
        /// <seealso cref="ReceiveResponse(HttpRequestBase)"/>
        public static void SendResponse(
            string destinationURL, XmlElement samlMessage)
        {
            try
            {
                SamlTrace.Log(LogLevel.Verbose,
                    "Sending response over PAOS, destinationURL={0}, samlMessage={1}",
                    destinationURL, samlMessage.OuterXml);
                // Same URL-to-WebRequest step as ReceiveRequest(string), with failures reported as
                // FailedToSendResponseOverPaos.
                WebRequest webRequest = WebRequest.Create(destinationURL);
                SendResponse(webRequest, samlMessage);
                SamlTrace.Log(LogLevel.Verbose, "Response sent over PAOS");
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new SamlException(ex,
                    SamlExceptionStatus.FailedToSendResponseOverPaos);
            }
        }

        /// <summary>
        /// Sends a SAML response message over PAOS.
        /// </summary>
        /// <param name="webRequest">A WebRequest object used to send the
        /// PAOS response.</param>
        /// <param name="samlMessage">The SAML response message.</param>
        /// <seealso cref="ReceiveResponse(HttpRequestBase)"/>
        public static void SendResponse(
            WebRequest webRequest, XmlElement samlMessage)
        {
            try
            {
                SamlTrace.Log(LogLevel.Verbose,
                    "Sending response over PAOS, samlMessage={0}", 
                    samlMessage.OuterXml);
                // Unlike SendRequest, the envelope is built for a fresh document and appended as
                // its root, so the saved document holds only that envelope.
                XmlDocument soapDoc = XmlUtil.CreateDocument();
                XmlElement soapEnvelope = SoapUtil.ToSoap(samlMessage, soapDoc);
                soapDoc.AppendChild(soapEnvelope);

                SamlTrace.Log(LogLevel.Verbose,
                    "Sending SOAP response: {0}", soapDoc.OuterXml);

                // The response goes out as a text/xml POST body, while Accept and PAOS are set the
                // same way as in ReceiveRequest.
                webRequest.Method = "POST";
                webRequest.ContentType = "text/xml";
                if (webRequest is HttpWebRequest)
                {
                    ((HttpWebRequest)webRequest).Accept =
                        "application/vnd.paos+xml";
                } else {
                    webRequest.Headers.Add("Accept", "application/vnd.paos+xml");
                }
                webRequest.Headers.Add("PAOS", "urn:liberty:paos:2003-08");

                // Disposing the request stream completes the body before GetResponse is called;
                // the reply is then fetched and disposed unread, so an HTTP error status is the
                // only thing from it that surfaces, as a wrapped WebException.
                using (Stream stream = webRequest.GetRequestStream())
                {
                    soapDoc.Save(stream);
                }

                // get response.
                webRequest.GetResponse().Dispose();
                SamlTrace.Log(LogLevel.Verbose, "Response sent over PAOS");
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new SamlException(ex,
                    SamlExceptionStatus.FailedToSendResponseOverPaos);
            }
        }

        /// <summary>
        /// Receives a SAML response message over PAOS.
        /// </summary>
        /// <param name="httpRequest">An HttpRequestBase object coming from
        /// the SAML response party over PAOS.</param>
        /// <returns>The SAML response message.</returns>
        /// <seealso cref="SendResponse(WebRequest, XmlElement)"/>
        /// <seealso cref="SendResponse(string, XmlElement)"/>
        public static XmlElement ReceiveResponse(HttpRequestBase httpRequest)
        {
            try
            {
                SamlTrace.Log(LogLevel.Verbose, "Receiving response over PAOS");
                // This Log overload takes the request object itself rather than a format string.
                SamlTrace.Log(LogLevel.Verbose, httpRequest);
                // Disposing the reader also closes httpRequest.InputStream. Without a BOM the body
                // is decoded as UTF-8, the StreamReader default.
                using (StreamReader reader =
                    new StreamReader(httpRequest.InputStream))
                {
                    string soapMessage = reader.ReadToEnd();
                    SamlTrace.Log(LogLevel.Verbose,
                        "Received SOAP response: {0}", soapMessage);
                    // The body must be a single SOAP envelope; anything else fails in LoadXml or
                    // FromSoap.
                    XmlDocument soapDoc = XmlUtil.LoadXml(soapMessage);
                    XmlElement samlMessage = SoapUtil.FromSoap(
                        soapDoc.DocumentElement);
                    SamlTrace.Log(LogLevel.Verbose,
                        "Received response over PAOS, samlMessage={0}",
                        samlMessage.OuterXml);

                    return samlMessage;
                }
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new SamlException(ex,
                    SamlExceptionStatus.FailedToReceiveResponseOverPaos);
            }
        }

        /// <summary>
        /// Receives a SAML response message over PAOS.
        /// </summary>
        /// <param name="httpRequest">An HttpRequest object coming from
        /// the SAML response party over PAOS.</param>
        /// <returns>The SAML response message.</returns>
        /// <seealso cref="SendResponse(WebRequest, XmlElement)"/>
        /// <seealso cref="SendResponse(string, XmlElement)"/>
        public static XmlElement ReceiveResponse(HttpRequest httpRequest)
        {
            // Same steps as the HttpRequestBase overload, for the non-abstract HttpRequest type.
            try
            {
                SamlTrace.Log(LogLevel.Verbose, "Receiving response over PAOS");
                SamlTrace.Log(LogLevel.Verbose, httpRequest);
                using (StreamReader reader =
                    new StreamReader(httpRequest.InputStream))
                {
                    string soapMessage = reader.ReadToEnd();
                    SamlTrace.Log(LogLevel.Verbose,
                        "Received SOAP response: {0}", soapMessage);
                    // Parsing and unwrapping match the other overload, and the same status,
                    // FailedToReceiveResponseOverPaos, applies to any non-SAML error.
                    XmlDocument soapDoc = XmlUtil.LoadXml(soapMessage);
                    XmlElement samlMessage = SoapUtil.FromSoap(
                        soapDoc.DocumentElement);
                    SamlTrace.Log(LogLevel.Verbose,
                        "Received response over PAOS, samlMessage={0}",
                        samlMessage.OuterXml);

                    return samlMessage;
                }
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new SamlException(ex,
                    SamlExceptionStatus.FailedToReceiveResponseOverPaos);
            }
        }
        #endregion Response

    }
}
