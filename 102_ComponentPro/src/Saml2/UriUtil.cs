/*
 * Exchanges a message identifier over plain HTTP and carries SAML XML back the other way. The
 * sending side puts the identifier in an "ID" query parameter, issues a GET to the destination,
 * and decodes the response body into an XML element. The receiving side reads "ID" from the
 * incoming request, then later writes the whole XML document of its answer to the HTTP response.
 * Each operation has one overload for the classic HttpRequest/HttpResponse types and one for the
 * Base abstractions. Failures are turned into SamlException with a status specific to the
 * operation.
 */
#region

using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Web;
using System.Xml;

using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;

#endregion

namespace ComponentPro.Saml2
{
    public static class UriUtil
    {
        public static XmlElement SendIdReceiveResponse(string destinationURL, string id)
        {
            try
            {
                // Every trace call here does nothing unless the configured log writer is at
                // Verbose level or higher.
                SamlTrace.Log(LogLevel.Verbose, "Sending identifier over URI, destinationURL={0}, id={1}", destinationURL, id);

                var queryParameters = new NameValueCollection();
                // 1. Send the ID over URI
                queryParameters.Add("ID", id);

                var request = WebRequest.Create(SamlUtil.AddParametersToURI(destinationURL, queryParameters));
                // The identifier travels only in the query string, so the request has no body.
                request.Method = "GET";

                using (var response = request.GetResponse())
                {
                    using (var streamReader = new StreamReader(response.GetResponseStream()))
                    {
                        var encodedMessage = streamReader.ReadToEnd();
                        SamlTrace.Log(LogLevel.Verbose, "Received SAML response: {0}", encodedMessage);

                        // The raw response text goes to SamlUtil.DecodeXmlDocument, and only its
                        // root element is returned to the caller.
                        var xmlDocument = SamlUtil.DecodeXmlDocument(encodedMessage);
                        var xmlElement = xmlDocument.DocumentElement;
                        SamlTrace.Log(LogLevel.Verbose, "Received response over URI, samlMessage={0}", xmlElement.OuterXml);
                        return xmlElement;
                    }
                }
            }
            catch (SamlException)
            {
                // A SamlException, for example from decoding, is rethrown unchanged so it keeps
                // its own status instead of being wrapped as a transport failure.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, whether network, I/O or XML, is wrapped with
                // FailedToSendReceiveIdOverUri, keeping the original as the inner exception.
                throw new SamlException(ex, SamlExceptionStatus.FailedToSendReceiveIdOverUri);
            }
        }

        public static string ReceiveId(HttpRequestBase httpRequest)
        {
            SamlTrace.Log(LogLevel.Verbose, "Receiving identifier over URI");
            // At Verbose level this logs the full request, including the body. The logging code
            // seeks the input stream back to the start so later readers still see the body.
            SamlTrace.Log(LogLevel.Verbose, httpRequest);

            // 1. Receive the ID over URI
            var id = SamlUtil.GetRequestParameterValue(httpRequest, "ID");
            // Both a missing and an empty "ID" parameter are rejected here, so callers never
            // receive null or "".
            if (string.IsNullOrEmpty(id))
            {
                throw new SamlException(SamlExceptionStatus.MissingParameter, "ID");
            }
            SamlTrace.Log(LogLevel.Verbose, "Received identifier over URI, id={0}", id);
            return id;
        }

        public static string ReceiveId(HttpRequest httpRequest)
        {
            SamlTrace.Log(LogLevel.Verbose, "Receiving identifier over URI");
            SamlTrace.Log(LogLevel.Verbose, httpRequest);
            
            // 1. Receive the ID over URI
            var id = SamlUtil.GetRequestParameterValue(httpRequest, "ID");
            if (string.IsNullOrEmpty(id))
            {
                throw new SamlException(SamlExceptionStatus.MissingParameter, "ID");
            }
            SamlTrace.Log(LogLevel.Verbose, "Received identifier over URI, id={0}", id);
            return id;
        }

        public static void SendResponse(HttpResponseBase httpResponse, XmlElement samlMessage)
        {
            try
            {
                SamlTrace.Log(LogLevel.Verbose, "Sending response over URI, samlMessage={0}", samlMessage.OuterXml);
                // The whole owner document is saved, not just samlMessage. If the element is
                // nested, its ancestors and siblings are sent as well.
                samlMessage.OwnerDocument.Save(httpResponse.OutputStream);
                httpResponse.OutputStream.Close();
                SamlTrace.Log(LogLevel.Verbose, "Sent response over URI");
            }
            catch (Exception ex)
            {
                // Unlike SendIdReceiveResponse, every exception here is wrapped, including a
                // SamlException.
                throw new SamlException(ex, SamlExceptionStatus.FailedToSendResponseOverUri);
            }
        }

        public static void SendResponse(HttpResponse httpResponse, XmlElement samlMessage)
        {
            try
            {
                SamlTrace.Log(LogLevel.Verbose, "Sending response over URI, samlMessage={0}", samlMessage.OuterXml);
                
                var outputStream = httpResponse.OutputStream;
                samlMessage.OwnerDocument.Save(outputStream);
                outputStream.Close();
                SamlTrace.Log(LogLevel.Verbose, "Sent response over URI");
            }
            catch (Exception ex)
            {
                throw new SamlException(ex, SamlExceptionStatus.FailedToSendResponseOverUri);
            }
        }
    }
}
