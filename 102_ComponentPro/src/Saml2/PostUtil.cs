/*
 * Implements the SAML HTTP POST binding. Outgoing messages are UTF-8 encoded and base64 encoded
 * into a SAMLRequest or SAMLResponse field with an optional RelayState, either as hidden controls
 * of an HTML form rendered by BindingDocument or as a URL-encoded body from BuildPostData. Every
 * Send overload funnels through its Stream overload into SendMessage. The Receive overloads reject
 * non-POST requests and then call GetSamlMessageFromHttpPost, which decodes the field and parses
 * it into XML. ReceiveMessage decides between request and response by which field is non-empty.
 * HtmlFormTemplate passes straight through to a static member of BindingDocument, so it is not set
 * per call.
 */
using System;
using System.IO;
using System.Web;
using System.Xml;
using System.Text;
using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// Provides methods for sending or receiving SAML messages over
    /// the HTTP POST binding.
    /// </summary>
    public static class PostUtil
    {
        /// <summary>
        /// Builds one form whose action is targetURL, adds the encoded message under
        /// messageFormVariableName, and writes the rendered HTML to the stream. Example: a message
        /// "&lt;a/&gt;" becomes the hidden value "PGEvPg==".
        /// </summary>
        static void SendMessage(Stream stream, string messageFormVariableName,
            string targetURL, XmlElement samlMessage, string relayState)
        {
            try
            {
                // A new BindingDocument is made on every call, so controls from one message never
                // leak into the next.
                BindingDocument template = new BindingDocument(); 

                template.ActionUrl = targetURL;
                
                template.AddHiddenControl(messageFormVariableName,
                    Convert.ToBase64String(
                    Encoding.UTF8.GetBytes(samlMessage.OuterXml)));
                // A null relayState leaves the field out, while an empty string still adds an
                // empty RelayState control.
                if(relayState != null)
                {
                    template.AddHiddenControl("RelayState", relayState);
                }
                template.Write(stream);
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Errors from encoding or rendering become FailedToSendSamlHttpPost; a
                // SamlException from BindingDocument keeps its own status.
                throw new SamlException( ex,
                    SamlExceptionStatus.FailedToSendSamlHttpPost);
            }
        }

        /// <summary>
        /// Lenient variant used by the public Receive methods: it reads the field with
        /// GetStringFromFormVariable and has no null check of its own, unlike the Required variants
        /// below.
        /// </summary>
        internal static XmlElement GetSamlMessageFromHttpPost(
            HttpRequestBase httpRequest, string messageFormVariableName,
            out string relayState)
        {
            string samlMessageBase64 = 
                SamlUtil.GetStringFromFormVariable(
                    httpRequest, messageFormVariableName);

            string samlMessageString;
            try
            {
                // Invalid base64 characters or a bad length throw here and become
                // FailedToConvertSamlMessage; invalid UTF-8 bytes do not throw, because
                // UTF8.GetString substitutes replacement characters.
                samlMessageString = Encoding.UTF8.GetString(
                    Convert.FromBase64String(samlMessageBase64));
            }
            catch (Exception ex)
            {
                throw new SamlException(ex,
                    SamlExceptionStatus.FailedToConvertSamlMessage);
            }

            // In the trace format, {1} is the field name and {0} the decoded XML, matching the
            // argument order.
            SamlTrace.Log(LogLevel.Verbose, 
                "SAML message received in form variable '{1}': {0}",
                samlMessageString, messageFormVariableName);
            // RelayState is read only after the message decodes, so a decoding failure throws
            // before it is looked up.
            relayState = SamlUtil.GetStringFromFormVariable(
                httpRequest, "RelayState");
            // LoadXml sits outside any try block here, so a parse error propagates as XmlUtil
            // throws it, not as FailedToConvertSamlMessage.
            XmlDocument xmlDocument = XmlUtil.LoadXml(samlMessageString);
            return xmlDocument.DocumentElement;
        }

        /// <summary>
        /// Strict variant: it uses GetFormVariable, whose null result means the field is missing
        /// and becomes NoSamlMessageFormVariable. A present but empty field passes that check,
        /// decodes to an empty string and reaches LoadXml.
        /// </summary>
        internal static XmlElement GetRequiredSamlMessageFromHttpPost(
            HttpRequestBase httpRequest, string messageFormVariableName,
            out string relayState)
        {
            string samlMessageBase64 =
                SamlUtil.GetFormVariable(
                    httpRequest, messageFormVariableName);

            if (samlMessageBase64 == null) {
                throw new SamlException(SamlExceptionStatus.NoSamlMessageFormVariable);
            }

            string samlMessageString;
            try
            {
                samlMessageString = Encoding.UTF8.GetString(
                    Convert.FromBase64String(samlMessageBase64));
            }
            catch (Exception ex)
            {
                throw new SamlException(ex,
                    SamlExceptionStatus.FailedToConvertSamlMessage);
            }

            SamlTrace.Log(LogLevel.Verbose,
                "SAML message received in form variable '{1}': {0}",
                samlMessageString, messageFormVariableName);
            // RelayState comes from the same lookup whose null result is checked above for the
            // message, but it is passed on without a check.
            relayState = SamlUtil.GetFormVariable(
                httpRequest, "RelayState");
            XmlDocument xmlDocument = XmlUtil.LoadXml(samlMessageString);
            return xmlDocument.DocumentElement;
        }


        /// <summary>
        /// Same as the HttpRequestBase strict variant, for HttpRequest.
        /// </summary>
        internal static XmlElement GetRequiredSamlMessageFromHttpPost(
            HttpRequest httpRequest, string messageFormVariableName,
            out string relayState)
        {
            string samlMessageBase64 =
                SamlUtil.GetFormVariable(
                    httpRequest, messageFormVariableName);

            if (samlMessageBase64 == null)
            {
                throw new SamlException(SamlExceptionStatus.NoSamlMessageFormVariable);
            }

            string samlMessageString;
            try
            {
                samlMessageString = Encoding.UTF8.GetString(
                    Convert.FromBase64String(samlMessageBase64));
            }
            catch (Exception ex)
            {
                throw new SamlException(ex,
                    SamlExceptionStatus.FailedToConvertSamlMessage);
            }

            SamlTrace.Log(LogLevel.Verbose,
                "SAML message received in form variable '{1}': {0}",
                samlMessageString, messageFormVariableName);
            relayState = SamlUtil.GetFormVariable(
                httpRequest, "RelayState");
            XmlDocument xmlDocument = XmlUtil.LoadXml(samlMessageString);
            return xmlDocument.DocumentElement;
        }

        /// <summary>
        /// Same as the HttpRequestBase lenient variant, for HttpRequest.
        /// </summary>
        internal static XmlElement GetSamlMessageFromHttpPost(
            HttpRequest httpRequest, string messageFormVariableName,
            out string relayState)
        {
            string samlMessageBase64 =
                SamlUtil.GetStringFromFormVariable(
                    httpRequest, messageFormVariableName);

            string samlMessageString;
            try
            {
                samlMessageString = Encoding.UTF8.GetString(
                    Convert.FromBase64String(samlMessageBase64));
            }
            catch (Exception ex)
            {
                throw new SamlException(ex,
                    SamlExceptionStatus.FailedToConvertSamlMessage);
            }

            SamlTrace.Log(LogLevel.Verbose,
                "SAML message received in form variable '{1}': {0}",
                samlMessageString, messageFormVariableName);
            relayState = SamlUtil.GetStringFromFormVariable(
                httpRequest, "RelayState");
            XmlDocument xmlDocument = XmlUtil.LoadXml(samlMessageString);
            return xmlDocument.DocumentElement;
        }

        /// <summary>
        /// Produces an application/x-www-form-urlencoded body. Example: "&lt;a/&gt;" with
        /// relayState "x y" gives "SAMLRequest=PGEvPg%3d%3d&amp;RelayState=x+y", because UrlEncode
        /// turns '=' into %3d and a space into '+'. The field name itself is appended unencoded.
        /// </summary>
        private static string BuildPostData(
            string formVariableName, XmlElement samlMessage, string relayState)
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(formVariableName);
            strBuilder.Append("=");
            strBuilder.Append(HttpUtility.UrlEncode(
                Convert.ToBase64String(
                Encoding.UTF8.GetBytes(samlMessage.OuterXml))));
            // As in SendMessage, only a null relayState omits the pair; an empty one yields
            // "&RelayState=".
            if (relayState != null)
            {
                strBuilder.Append("&RelayState=");
                strBuilder.Append(HttpUtility.UrlEncode(relayState));
            }
            return strBuilder.ToString();
        }

        /// <summary>
        /// Gets or sets an HTML form template text string. PostUtil methods
        /// use this to build HTML forms.
        /// </summary>
        /// <returns>A string.</returns>
        public static string HtmlFormTemplate {
            get {
                // No value is cached in PostUtil; reads and writes go straight to BindingDocument.
                return BindingDocument.PostBindingHtmlFormTemplate;
            }
            set {
                BindingDocument.PostBindingHtmlFormTemplate = value;
            }
        }

        /// <summary>
        /// Build HTTP POST binding data.
        /// </summary>
        /// <param name="samlMessage">The SAML message to build POST data for.</param>
        /// <param name="relayState">Optional RelayState value.</param>
        /// <returns>POST binding data.</returns>
        public static string BuildRequestPostData(XmlElement samlMessage,
            string relayState)
        {
            // Uses the field name the POST binding gives to requests.
            return BuildPostData("SAMLRequest", samlMessage, relayState);
        }

        /// <summary>
        /// Builds HTTP POST binding data.
        /// </summary>
        public static string BuildResponsePostData(
            XmlElement samlMessage, string relayState)
        {
            // Uses the field name the POST binding gives to responses.
            return BuildPostData("SAMLResponse", samlMessage, relayState);
        }
        #region SamlRequest ==================================================
        /// <summary>
        /// Sends a SAML request over HTTP POST binding.
        /// </summary>
        public static void SendRequest(Stream stream,
            string targetURL, XmlElement samlMessage, string relayState)
        {
            SamlTrace.Log(LogLevel.Verbose,
                "Sending request over HTTP POST, targetURL={0}, samlMessage={1}, relayState={2}",
                targetURL, samlMessage.OuterXml, relayState);
            // The field name is fixed as SAMLRequest here; only the receive side lets the caller
            // choose it.
            SendMessage(stream, "SAMLRequest", targetURL, samlMessage, 
                relayState);
            SamlTrace.Log(LogLevel.Verbose, "Request sent over HTTP POST");
        }

        /// <summary>
        /// Sends a SAML request over HTTP POST binding.
        /// </summary>
        public static void SendRequest(HttpResponseBase httpResponse,
            string targetURL, XmlElement samlMessage, string relayState)
        {
            // Writes into the ASP.NET response body; the content type and any ending of the
            // response are left to the caller.
            SendRequest(
                httpResponse.OutputStream, targetURL, samlMessage, relayState);
        }

        /// <summary>
        /// Sends a SAML request over HTTP POST binding.
        /// </summary>
        public static void SendRequest(HttpResponse httpResponse,
            string targetURL, XmlElement samlMessage, string relayState)
        {
            // Same as the HttpResponseBase overload, for HttpResponse.
            SendRequest(
                httpResponse.OutputStream, targetURL, samlMessage, relayState);
        }

        /// <summary>
        /// Receives a SAML request over HTTP POST binding.
        /// </summary>
        public static XmlElement ReceiveRequest(
            HttpRequestBase httpRequest, out string relayState)
        {
            // Defaults the field name to SAMLRequest.
            return ReceiveRequest(httpRequest, "SAMLRequest", out relayState);
        }

        /// <summary>
        /// Receives a SAML request over HTTP POST binding.
        /// </summary>
        public static XmlElement ReceiveRequest(
            HttpRequestBase httpRequest, string messageFormVariableName,
            out string relayState)
        {
            SamlTrace.Log(LogLevel.Verbose, "Receiving request over HTTP POST");
            SamlTrace.Log(LogLevel.Verbose, httpRequest);
             // RequestType is compared exactly and case-sensitively with "POST", and the check
             // comes before any form read, so a GET never reaches decoding.
             if (httpRequest.RequestType != "POST")
            {
                throw new SamlException(SamlExceptionStatus.MessageIsNotAnHttpPost);
            }
            // This calls the lenient reader, so a missing field fails during decoding or parsing
            // rather than with NoSamlMessageFormVariable.
            XmlElement samlMessage = GetSamlMessageFromHttpPost(
                httpRequest, messageFormVariableName, out relayState);
            SamlTrace.Log(LogLevel.Verbose,
                "Received request over HTTP POST, samlMessage={0}, relayState={1}",
                samlMessage.OuterXml, relayState);

            return samlMessage;
        }

        /// <summary>
        /// Receives a SAML request over HTTP POST binding.
        /// </summary>
        public static XmlElement ReceiveRequest(
            HttpRequest httpRequest, out string relayState)
        {
            // Defaults the field name to SAMLRequest for the HttpRequest type.
            return ReceiveRequest(httpRequest, "SAMLRequest", out relayState);
        }

        /// <summary>
        /// Receives a SAML request over HTTP POST binding.
        /// </summary>
        public static XmlElement ReceiveRequest(
            HttpRequest httpRequest, string messageFormVariableName, 
            out string relayState)
        {
            SamlTrace.Log(LogLevel.Verbose, "Receiving request over HTTP POST");
            SamlTrace.Log(LogLevel.Verbose, httpRequest);
            // Same exact "POST" check as the HttpRequestBase overload.
            if (httpRequest.RequestType != "POST")
            {
                throw new SamlException(SamlExceptionStatus.MessageIsNotAnHttpPost);
            }
            XmlElement samlMessage = GetSamlMessageFromHttpPost(
                httpRequest, messageFormVariableName, out relayState);
            SamlTrace.Log(LogLevel.Verbose,
                "Received request over HTTP POST, samlMessage={0}, relayState={1}",
                samlMessage.OuterXml, relayState);

            return samlMessage;
        }
        #endregion SamlRequest

        #region SamlResponse =================================================
        /// <summary>
        /// Sends a SAML response over HTTP POST binding.
        /// </summary>
        public static void SendResponse(Stream stream,
            string targetURL, XmlElement samlMessage, string relayState)
        {
            SamlTrace.Log(LogLevel.Verbose,
                "Sending response over HTTP POST, targetURL={0}, samlMessage={1}, relayState={2}",
                targetURL, samlMessage.OuterXml, relayState);
            // The field name is fixed as SAMLResponse for this send path.
            SendMessage(stream, "SAMLResponse", targetURL, samlMessage, 
                relayState);
            SamlTrace.Log(LogLevel.Verbose, "Response sent over HTTP POST");
        }

        /// <summary>
        /// Sends a SAML response over HTTP POST binding.
        /// </summary>
        public static void SendResponse(HttpResponseBase httpResponse,
            string targetURL, XmlElement samlMessage, string relayState)
        {
            // Writes into the ASP.NET response body through the Stream overload.
            SendResponse(
                httpResponse.OutputStream, targetURL, samlMessage, relayState);
        }

        /// <summary>
        /// Sends a SAML response over HTTP POST binding.
        /// </summary>
        public static void SendResponse(HttpResponse httpResponse,
            string targetURL, XmlElement samlMessage, string relayState)
        {
            SendResponse(
                httpResponse.OutputStream, targetURL, samlMessage, relayState);
        }

        /// <summary>
        /// Receives a SAML response over HTTP POST binding.
        /// </summary>
        public static XmlElement ReceiveResponse(
            HttpRequestBase httpRequest, out string relayState)
        {
            // Defaults the field name to SAMLResponse.
            return ReceiveResponse(httpRequest, "SAMLResponse", out relayState);
        }

        /// <summary>
        /// Receives a SAML response over HTTP POST binding.
        /// </summary>
        public static XmlElement ReceiveResponse(
            HttpRequestBase httpRequest, string messageFormVariableName,
            out string relayState)
        {
            SamlTrace.Log(LogLevel.Verbose, "Receiving response over HTTP POST");
            SamlTrace.Log(LogLevel.Verbose, httpRequest);
             // Non-POST requests are rejected before the form is touched.
             if (httpRequest.RequestType != "POST")
            {
                throw new SamlException(SamlExceptionStatus.MessageIsNotAnHttpPost);
            }
            XmlElement samlMessage = GetSamlMessageFromHttpPost(
                httpRequest, messageFormVariableName, out relayState);
            SamlTrace.Log(LogLevel.Verbose,
                "Received response over HTTP POST, samlMessage={0}, relayState={1}",
                samlMessage.OuterXml, relayState);

            return samlMessage;
        }

        /// <summary>
        /// Receives a SAML response over HTTP POST binding.
        /// </summary>
        public static XmlElement ReceiveResponse(
            HttpRequest httpRequest, out string relayState)
        {
            // Defaults the field name to SAMLResponse for the HttpRequest type.
            return ReceiveResponse(httpRequest, "SAMLResponse", out relayState);
        }

        /// <summary>
        /// Receives a SAML response over HTTP POST binding.
        /// </summary>
        public static XmlElement ReceiveResponse(
            HttpRequest httpRequest, string messageFormVariableName,
            out string relayState)
        {
            SamlTrace.Log(LogLevel.Verbose, "Receiving response over HTTP POST");
            SamlTrace.Log(LogLevel.Verbose, httpRequest);
            // Same exact "POST" check as the HttpRequestBase overload.
            if (httpRequest.RequestType != "POST")
            {
                throw new SamlException(SamlExceptionStatus.MessageIsNotAnHttpPost);
            }
            XmlElement samlMessage = GetSamlMessageFromHttpPost(
                httpRequest, messageFormVariableName, out relayState);
            SamlTrace.Log(LogLevel.Verbose,
                "Received response over HTTP POST, samlMessage={0}, relayState={1}",
                samlMessage.OuterXml, relayState);

            return samlMessage;
        }
        #endregion SamlResponse

        #region SamlMessage ==================================================
        /// <summary>
        /// Receives a SAML request or response message over HTTP POST binding.
        /// </summary>
        public static XmlElement ReceiveMessage(
            HttpRequestBase httpRequest, out string relayState,
            out bool isRequest)
        {
            SamlTrace.Log(LogLevel.Verbose, "Determining HTTP POST message type");
            // This POST check repeats inside ReceiveRequest and ReceiveResponse, but doing it here
            // makes a GET fail before any form variable is read.
            if (httpRequest.RequestType != "POST")
            {
                throw new SamlException(SamlExceptionStatus.MessageIsNotAnHttpPost);
            }
            // SAMLRequest is tested first, so a form carrying both fields is treated as a request
            // and SAMLResponse is ignored.
            string samlMessageString = SamlUtil.GetStringFromFormVariable(
                httpRequest, "SAMLRequest");
            // IsNullOrEmpty makes an empty field count as absent, so the search falls through to
            // SAMLResponse.
            if (!string.IsNullOrEmpty(samlMessageString))
            {
                isRequest = true;
                // The chosen path reads the field again through GetSamlMessageFromHttpPost; the
                // string fetched here is used only to pick the path.
                return ReceiveRequest(httpRequest, out relayState);
            }
            samlMessageString = SamlUtil.GetStringFromFormVariable(
                httpRequest, "SAMLResponse");
            if (!string.IsNullOrEmpty(samlMessageString))
            {
                isRequest = false;
                return ReceiveResponse(httpRequest, out relayState);
            }
            // The request is traced only when neither field is found, to help diagnose the
            // NoSamlMessageFormVariable error thrown next.
            SamlTrace.Log(LogLevel.Verbose, httpRequest);

            throw new SamlException(
                SamlExceptionStatus.NoSamlMessageFormVariable);
        }

        /// <summary>
        /// Receives a SAML request or response message over HTTP POST binding.
        /// </summary>
        public static XmlElement ReceiveMessage(
            HttpRequest httpRequest,
            out string relayState, out bool isRequest)
        {
            SamlTrace.Log(LogLevel.Verbose, "Determining HTTP POST message type");
            if (httpRequest.RequestType != "POST")
            {
                throw new SamlException(SamlExceptionStatus.MessageIsNotAnHttpPost);
            }
            // Same order as the HttpRequestBase overload: SAMLRequest wins whenever both fields
            // are non-empty.
            string samlMessageString = SamlUtil.GetStringFromFormVariable(
                httpRequest, "SAMLRequest");
            if (!string.IsNullOrEmpty(samlMessageString))
            {
                isRequest = true;
                return ReceiveRequest(httpRequest, out relayState);
            }
            samlMessageString = SamlUtil.GetStringFromFormVariable(
                httpRequest, "SAMLResponse");
            if (!string.IsNullOrEmpty(samlMessageString))
            {
                isRequest = false;
                return ReceiveResponse(httpRequest, out relayState);
            }
            // The request is traced only when neither field is found, just before the
            // NoSamlMessageFormVariable exception.
            SamlTrace.Log(LogLevel.Verbose, httpRequest);

            throw new SamlException( 
                SamlExceptionStatus.NoSamlMessageFormVariable);
        }
        #endregion SamlMessage
    }
}
