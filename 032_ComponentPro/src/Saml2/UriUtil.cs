/*
 * Carries SAML identifiers and responses over plain HTTP. SendIdReceiveResponse is the sending
 * side: it puts the identifier in an "ID" query parameter, issues a GET and parses the reply body
 * as XML. ReceiveId reads that same "ID" parameter from an incoming request, and SendResponse
 * writes a message's document back as the response body. The class keeps no state. Failures other
 * than SamlException are wrapped in a SamlException whose status names the operation that failed.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Xml;
using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;
using Microsoft.AspNetCore.Http;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// A utility class for URI bindings.
    /// </summary>
    public static class UriUtil
    {
        ///<summary>
        /// Processes the receipt of a SAML response based on a request that contains a
        /// SAML response identifier.
        /// </summary>
        /// <param name="destinationURL">The URL at which the SAML service is located.</param>
        /// <param name="id">The SAML response identifier.</param>
        /// <returns>A SAML response.</returns>
        public static XmlElement SendIdReceiveResponse(string destinationURL, string id)
        {
            // Covers the request, the read and the XML parse, so network and parse errors all
            // reach the caller as SamlException.
            try
            {
                SamlTrace.Log(LogLevel.Verbose, "Sending identifier over URI, destinationURL={0}, id={1}", destinationURL, id);

                NameValueCollection paramList = new NameValueCollection();
                // The parameter name must match the "ID" that ReceiveId reads on the receiving
                // side.
                paramList.Add("ID", id);

                WebRequest webRequest = WebRequest.Create(SamlUtil.AddQueryParameters(destinationURL, paramList));
                webRequest.Method = WebRequestMethods.Http.Get;

                using (WebResponse webResponse = webRequest.GetResponse())
                {
                    using (StreamReader responseReader = new StreamReader(webResponse.GetResponseStream()))
                    {
                        string responseString = responseReader.ReadToEnd();
                        SamlTrace.Log(LogLevel.Verbose, "Received SAML response: {0}", responseString);

                        XmlDocument responseDocument = responseString.ToXmlDocument();
                        // The whole body must be one XML document; its root element is returned as
                        // the response.
                        XmlElement samlResponse = responseDocument.DocumentElement;
                        SamlTrace.Log(LogLevel.Verbose, "Received response over URI, samlMessage={0}", samlResponse.OuterXml);
                        return samlResponse;
                    }
                }
            }
            catch (SamlException)
            {
                // A SamlException thrown inside the try keeps its own status instead of being
                // wrapped a second time.
                throw;
            }
            catch (Exception exception)
            {
                throw new SamlException(exception, SamlExceptionStatus.FailedToSendReceiveIdOverUri);
            }
        }

        /// <summary>
        /// Receives an artifact identifier.
        /// </summary>
        /// <param name="httpRequest">An HTTP request received.</param>
        /// <returns>The received identifier.</returns>
        public static string ReceiveId(HttpRequest httpRequest)
        {
            SamlTrace.Log(LogLevel.Verbose, "Receiving identifier over URI");
            SamlTrace.Log(LogLevel.Verbose, httpRequest);

            string id = SamlUtil.GetQueryString(httpRequest, "ID");
            // A missing parameter and an empty one are both rejected, and the exception names the
            // parameter.
            if (String.IsNullOrEmpty(id))
            {
                throw new SamlException(SamlExceptionStatus.QueryStringIsMissing, "ID");
            }

            SamlTrace.Log(LogLevel.Verbose, "Received identifier over URI, id={0}", id);
            return id;
        }

        /// <summary>
        /// Sends a response over a URI.
        /// </summary>
        /// <param name="httpResponse">An HTTP response.</param>
        /// <param name="samlMessage">A SAML message.</param>
        public static void SendResponse(HttpResponse httpResponse, XmlElement samlMessage)
        {
            try
            {
                SamlTrace.Log(LogLevel.Verbose, "Sending response over URI, samlMessage={0}", samlMessage.OuterXml);

                Stream outputStream = httpResponse.Body;
                MemoryStream buffer = new MemoryStream();
                // Saves samlMessage's whole owner document, not just the element, into memory so
                // the full byte length is known before writing.
                samlMessage.OwnerDocument.Save(buffer);
                // Blocks on the asynchronous write so the method stays synchronous.
                outputStream.WriteAsync(buffer.ToArray(), 0, (int)buffer.Length).GetAwaiter().GetResult();
                // Closes the response body, so nothing can be written to it after this call.
                outputStream.Close();

                SamlTrace.Log(LogLevel.Verbose, "Sent response over URI");
            }
            catch (Exception exception)
            {
                throw new SamlException(exception, SamlExceptionStatus.FailedToSendResponseOverUri);
            }
        }
    }
}
