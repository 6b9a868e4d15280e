using System;
using System.IO;
using System.Xml;
using System.Web;
using System.Text;
using ComponentPro.Saml.Diagnostics;
using ComponentPro.Saml;
using System.Collections.Generic;
using Microsoft.AspNetCore.Http;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// Provides useful HTTP POST -related methods.
    /// </summary>
    public static class PostUtil
    {
        /// <summary>
        /// This gets or sets one static template that every form writer in the process shares. A
        /// change affects all later POST sends. Placeholder {0} is the action URL and {1} is the
        /// hidden inputs.
        /// </summary>
        public static string HtmlFormTemplate
        {
            get { return PostBindingHtmlForm.PostBindingHtmlFormTemplate; }
            set { PostBindingHtmlForm.PostBindingHtmlFormTemplate = value; }
        }

        /// <summary>
        /// Builds the request HTTP POST form data to send SAML requests.
        /// </summary>
        /// <param name="samlMessage">The SAML request to send.</param>
        /// <param name="relayState">The RelayState query parameter.</param>
        public static string BuildRequestPostData(XmlElement samlMessage, string relayState)
        {
            // The result is a URL-encoded form body, e.g. "SAMLRequest=<base64>&RelayState=abc".
            // It is not an HTML page.
            return BuildSamlPostData("SAMLRequest", samlMessage, relayState);
        }

        /// <summary>
        /// Builds the response HTTP POST form data to send SAML responses.
        /// </summary>
        /// <param name="samlMessage">The SAML response to send.</param>
        /// <param name="relayState">The RelayState query parameter.</param>
        public static string BuildResponsePostData(XmlElement samlMessage, string relayState)
        {
            return BuildSamlPostData("SAMLResponse", samlMessage, relayState);
        }

        /// <summary>
        /// Sends a SAML request to a remote system using HTTP POST (see [SAMLBind] section 3.5) to a writable stream.
        /// </summary>
        /// <param name="stream">The stream to which the HTTP POST form is written.</param>
        /// <param name="targetURL">The target URL where to send the request.</param>
        /// <param name="samlMessage">The SAML message to send.</param>
        /// <param name="relayState">The target state (see [SAMLBind] section 3.5.3).</param>
        public static void SendRequest(Stream stream, string targetURL, XmlElement samlMessage, string relayState)
        {
            // Tracing reads samlMessage.OuterXml before the try in PostSaml, so a null message
            // throws NullReferenceException here instead of SamlException.
            SamlTrace.Log(LogLevel.Verbose,
                "Sending request over HTTP POST, targetURL={0}, samlMessage={1}, relayState={2}",
                targetURL, samlMessage.OuterXml, relayState);
            PostSaml(stream, "SAMLRequest", targetURL, samlMessage, relayState);
            SamlTrace.Log(LogLevel.Verbose, "Request sent over HTTP POST");
        }

        /// <summary>
        /// Sends a SAML request to a remote system using HTTP POST (see [SAMLBind] section 3.5) to the response body.
        /// </summary>
        /// <param name="httpResponse">The HTTP response where to send.</param>
        /// <param name="targetURL">The target URL where to send the request.</param>
        /// <param name="samlMessage">The SAML message to send.</param>
        /// <param name="relayState">The target state (see [SAMLBind] section 3.5.3).</param>
        public static void SendRequest(HttpResponse httpResponse, string targetURL, XmlElement samlMessage, string relayState)
        {
            SendRequest(httpResponse.Body, targetURL, samlMessage, relayState);
        }

        /// <summary>
        /// Receives a SAML request from a remote system using HTTP POST (see [SAMLBind] section 3.5).
        /// </summary>
        /// <param name="httpRequest">The request from which to receive.</param>
        /// <param name="relayState">The target state (see [SAMLBind] section 3.5.3).</param>
        /// <returns>The received SAML request.</returns>
        public static XmlElement ReceiveRequest(HttpRequest httpRequest, out string relayState)
        {
            return ReceiveRequest(httpRequest, "SAMLRequest", out relayState);
        }

        /// <summary>
        /// Receives a SAML request from a remote system using HTTP POST (see [SAMLBind] section 3.5).
        /// </summary>
        /// <param name="httpRequest">The request from which to receive.</param>
        /// <param name="messageFormVariableName">The form variable which contains the message data (in Base 64 format).</param>
        /// <param name="relayState">The target state (see [SAMLBind] section 3.5.3).</param>
        /// <returns>The received SAML request.</returns>
        public static XmlElement ReceiveRequest(HttpRequest httpRequest, string messageFormVariableName, out string relayState)
        {
            SamlTrace.Log(LogLevel.Verbose, "Receiving request over HTTP POST");
            SamlTrace.Log(LogLevel.Verbose, httpRequest);

            // The check compares the HTTP method exactly and is case-sensitive. Anything other
            // than "POST", for example a GET that carries SAMLRequest, is rejected before any
            // parameter is read.
            if (httpRequest.Method != "POST")
            {
                throw new SamlException(SamlExceptionStatus.MessageIsNotAnHttpPost);
            }

            // This reads the parameter through GetHttpPointParameterValue. The form-only path is
            // ReceiveSamlFormVariable.
            XmlElement samlMessage = ReceiveSaml(httpRequest, messageFormVariableName, out relayState);

            SamlTrace.Log(LogLevel.Verbose,
                "Received request over HTTP POST, samlMessage={0}, relayState={1}",
                samlMessage.OuterXml, relayState);

            return samlMessage;
        }

        /// <summary>
        /// Sends a SAML response to a remote system using HTTP POST (see [SAMLBind] section 3.5) to a writable stream.
        /// </summary>
        /// <param name="stream">The stream to which the HTTP POST form is written.</param>
        /// <param name="targetURL">The target URL where to send the request.</param>
        /// <param name="samlMessage">The SAML message to send.</param>
        /// <param name="relayState">The target state (see [SAMLBind] section 3.5.3).</param>
        public static void SendResponse(Stream stream, string targetURL, XmlElement samlMessage, string relayState)
        {
            SamlTrace.Log(LogLevel.Verbose,
                "Sending response over HTTP POST, targetURL={0}, samlMessage={1}, relayState={2}",
                targetURL, samlMessage.OuterXml, relayState);
            PostSaml(stream, "SAMLResponse", targetURL, samlMessage, relayState);
            SamlTrace.Log(LogLevel.Verbose, "Response sent over HTTP POST");
        }

        /// <summary>
        /// Sends a SAML response to a remote system using HTTP POST (see [SAMLBind] section 3.5).
        /// </summary>
        /// <param name="httpResponse">The HTTP response where to write the form.</param>
        /// <param name="targetURL">The target URL where to send the request.</param>
        /// <param name="samlMessage">The SAML message to send.</param>
        /// <param name="relayState">The target state (see [SAMLBind] section 3.5.3).</param>
        public static void SendResponse(HttpResponse httpResponse, string targetURL, XmlElement samlMessage, string relayState)
        {
            SendResponse(httpResponse.Body, targetURL, samlMessage, relayState);
        }

        /// <summary>
        /// Receives a SAML response from a remote system using HTTP POST (see [SAMLBind] section 3.5).
        /// </summary>
        /// <param name="httpRequest">The request from which to receive.</param>
        /// <param name="relayState">The target state (see [SAMLBind] section 3.5.3).</param>
        /// <returns>The received SAML response.</returns>
        public static XmlElement ReceiveResponse(HttpRequest httpRequest, out string relayState)
        {
            return ReceiveResponse(httpRequest, "SAMLResponse", out relayState);
        }

        /// <summary>
        /// Receives a SAML response from a remote system using HTTP POST (see [SAMLBind] section 3.5).
        /// </summary>
        /// <param name="httpRequest">The request from which to receive.</param>
        /// <param name="messageFormVariableName">The form variable which contains the message data (in Base 64 format).</param>
        /// <param name="relayState">The target state (see [SAMLBind] section 3.5.3).</param>
        /// <returns>The received SAML response.</returns>
        public static XmlElement ReceiveResponse(HttpRequest httpRequest, string messageFormVariableName, out string relayState)
        {
            SamlTrace.Log(LogLevel.Verbose, "Receiving response over HTTP POST");
            SamlTrace.Log(LogLevel.Verbose, httpRequest);

            // This is the same POST-only rule as ReceiveRequest, so a redirect-binding response
            // sent by GET fails here.
            if (httpRequest.Method != "POST")
                throw new SamlException(SamlExceptionStatus.MessageIsNotAnHttpPost);

            XmlElement samlMessage = ReceiveSaml(httpRequest, messageFormVariableName, out relayState);

            SamlTrace.Log(LogLevel.Verbose,
                "Received response over HTTP POST, samlMessage={0}, relayState={1}",
                samlMessage.OuterXml, relayState);

            return samlMessage;
        }

        /// <summary>
        /// Determines if the HTTP POST request contains a SAML request or SAML response and returns it.
        /// </summary>
        /// <param name="httpRequest">The HTTP POST request to check.</param>
        /// <param name="relayState">The RelayState parameter of the HTTP POST request.</param>
        /// <param name="isRequest">Set to <code>true</code> if the message is <code>AuthnRequest</code> message, <code>false</code> otherwise.</param>
        /// <returns>A the SAML messages contained in the HTTP POST request.</returns>
        public static XmlElement ReceiveMessage(HttpRequest httpRequest, out string relayState, out bool isRequest)
        {
            // Nothing is traced about the request until neither parameter is found.
            SamlTrace.Log(LogLevel.Verbose, "Determining HTTP POST message type");

            if (httpRequest.Method != "POST")
                throw new SamlException(SamlExceptionStatus.MessageIsNotAnHttpPost);

            // SAMLRequest is checked first. When both parameters are present, the message is
            // treated as a request and SAMLResponse is ignored.
            string samlRequest = SamlUtil.GetHttpPointParameterValue(httpRequest, "SAMLRequest");
            if (!string.IsNullOrEmpty(samlRequest))
            {
                isRequest = true;
                // Only the variable's presence is tested here. The value is read again and decoded
                // inside ReceiveRequest, which always uses the default "SAMLRequest" name.
                return ReceiveRequest(httpRequest, out relayState);
            }

            string samlResponse = SamlUtil.GetHttpPointParameterValue(httpRequest, "SAMLResponse");
            if (!string.IsNullOrEmpty(samlResponse))
            {
                isRequest = false;
                return ReceiveResponse(httpRequest, out relayState);
            }

            SamlTrace.Log(LogLevel.Verbose, httpRequest);

            // An empty value counts as missing, so a form that holds only "SAMLRequest=" ends up
            // here.
            throw new SamlException(SamlExceptionStatus.NoSamlMessageFormVariable);
        }

        /// <summary>
        /// This writes a full auto-submitting HTML page to the stream. The message is UTF-8 encoded
        /// and then Base64 encoded, as the POST binding requires. Any non-SamlException failure,
        /// including a duplicate key, becomes FailedToSendSamlHttpPost.
        /// </summary>
        private static void PostSaml(Stream stream, string messageKey, string targetURL, XmlElement samlMessage, string relayState)
        {
            try
            {
                PostBindingHtmlForm htmlForm = new PostBindingHtmlForm
                {
                    ActionUrl = targetURL
                };

                // Values are HTML-encoded later, in ToString. They are not URL-encoded, because
                // the browser encodes them itself when it submits the form.
                htmlForm.AppendFormValue(messageKey, System.Convert.ToBase64String(Encoding.UTF8.GetBytes(samlMessage.OuterXml)));

                // A null relay state leaves out the hidden field. An empty string still produces
                // an empty RelayState input.
                if (relayState != null)
                {
                    htmlForm.AppendFormValue("RelayState", relayState);
                }

                htmlForm.WriteToStream(stream);
            }
            catch (SamlException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new SamlException(exception, SamlExceptionStatus.FailedToSendSamlHttpPost);
            }
        }

        /// <summary>
        /// Unlike ReceiveSaml, this reads the variable with GetHttpParameterValue and reports a
        /// missing variable as NoSamlMessageFormVariable.
        /// </summary>
        internal static XmlElement ReceiveSamlFormVariable(HttpRequest httpRequest, string messageFormVariableName, out string relayState)
        {
            string messageBase64 = SamlUtil.GetHttpParameterValue(httpRequest, messageFormVariableName);

            if (messageBase64 == null)
                throw new SamlException(SamlExceptionStatus.NoSamlMessageFormVariable);

            string message;
            try
            {
                // Base64 decoding errors and invalid input are both reported as
                // FailedToConvertSamlMessage. Invalid UTF-8 bytes do not throw; they decode to
                // replacement characters.
                message = Encoding.UTF8.GetString(System.Convert.FromBase64String(messageBase64));
            }
            catch (Exception exception)
            {
                throw new SamlException(exception, SamlExceptionStatus.FailedToConvertSamlMessage);
            }

            // Argument {1} comes before {0} in the format string, so the variable name prints
            // first even though it is passed second.
            SamlTrace.Log(LogLevel.Verbose, "SAML message received in form variable '{1}': {0}", message, messageFormVariableName);

            // RelayState is optional. The value is null when absent and is returned as received.
            relayState = SamlUtil.GetHttpParameterValue(httpRequest, "RelayState");

            // The decoded text is parsed through the shared document factory. A malformed document
            // fails from there with whatever exception it raises, since this method has no
            // wrapper.
            XmlDocument document = XmlUtil.CreateSafeXmlDocument(message);

            return document.DocumentElement;
        }

        /// <summary>
        /// There is no null check here, unlike ReceiveSamlFormVariable. If the parameter is absent,
        /// the failure comes from FromBase64String and is reported as FailedToConvertSamlMessage,
        /// not NoSamlMessageFormVariable.
        /// </summary>
        internal static XmlElement ReceiveSaml(HttpRequest httpRequest, string messageFormVariableName, out string relayState)
        {
            string messageBase64 = SamlUtil.GetHttpPointParameterValue(httpRequest, messageFormVariableName);

            string message;
            try
            {
                message = Encoding.UTF8.GetString(System.Convert.FromBase64String(messageBase64));
            }
            catch (Exception exception)
            {
                throw new SamlException(exception, SamlExceptionStatus.FailedToConvertSamlMessage);
            }

            SamlTrace.Log(LogLevel.Verbose, "SAML message received in form variable '{1}': {0}", message, messageFormVariableName);

            relayState = SamlUtil.GetHttpPointParameterValue(httpRequest, "RelayState");

            XmlDocument document = XmlUtil.CreateSafeXmlDocument(message);

            return document.DocumentElement;
        }

        private static string BuildSamlPostData(string samlMessageName, XmlElement samlMessage, string relayState)
        {
            StringBuilder postHtmlFormBuilder = new StringBuilder();
            // The Base64 text is URL-encoded because '+', '/' and '=' are reserved in form bodies.
            // For example, "a+b=" becomes "a%2bb%3d".
            postHtmlFormBuilder.AppendFormat("{0}={1}", samlMessageName, HttpUtility.UrlEncode(System.Convert.ToBase64String(Encoding.UTF8.GetBytes(samlMessage.OuterXml))));
            if (relayState != null)
            {
                postHtmlFormBuilder.AppendFormat("&RelayState={0}", HttpUtility.UrlEncode(relayState));
            }
            return postHtmlFormBuilder.ToString();
        }

        /// <summary>
        /// This is the HTML page model for the POST binding. Values keep their insertion order when
        /// written, and each key may appear only once.
        /// </summary>
        class PostBindingHtmlForm
        {
            /// <summary>
            /// {0} and {1} are string.Format placeholders. Any literal braces added to a
            /// replacement template must be doubled, or ToString throws FormatException.
            /// </summary>
            public static string PostBindingHtmlFormTemplate { get; set; } = @"<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN""
    ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html xmlns=""http://www.w3.org/1999/xhtml"">
    <head>
        <title>SAML POST BINDING</title>
    </head>
    <body onload=""document.forms[0].submit()"">
        <noscript>
            <p>
                <strong>Note:</strong> Since your browser does not support JavaScript, you must press the Continue button once to proceed.
            </p>
        </noscript>
        <form action=""{0}"" method=""post"">
            {1}
            <noscript>
                <div>
                    <input type=""submit"" value=""Continue"" />
                </div>
            </noscript>
        </form>
    </body>
</html>";

            public string ActionUrl { get; set; }

            public PostBindingHtmlForm(string actionUrl = default(string), Dictionary<string, string> values = default(Dictionary<string, string>))
            {
                ActionUrl = actionUrl;
                Values = values;
            }

            /// <summary>
            /// The dictionary is created lazily, so assigning null resets it to an empty dictionary
            /// on the next read.
            /// </summary>
            public Dictionary<string, string> Values {
                get {
                    if (_Values == null)
                        _Values = new Dictionary<string, string>();
                    return _Values;
                }
                set { _Values = value; }
            }
            private Dictionary<string, string> _Values;

            public override string ToString()
            {
                List<string> valueHtmlFields = new List<string>();
                foreach (KeyValuePair<string, string> pair in Values)
                {
                    // Keys and values are HTML-encoded so that quotes and angle brackets cannot
                    // end the attribute. Base64 text passes through unchanged apart from no
                    // characters needing escape.
                    valueHtmlFields.Add($"<input type=\"hidden\" name=\"{HttpUtility.HtmlEncode(pair.Key)}\" value=\"{HttpUtility.HtmlEncode(pair.Value)}\" />");
                }
                // The action URL is HTML-encoded too. For example, "&" in a query string becomes
                // "&amp;", which the browser turns back into "&" when it submits the form.
                return string.Format(PostBindingHtmlFormTemplate, HttpUtility.HtmlEncode(ActionUrl), string.Join("", valueHtmlFields));
            }

            public void AppendFormValue(string key, string value)
            {
                // Dictionary.Add throws ArgumentException if a key repeats, so a field cannot be
                // added twice.
                Values.Add(key, value);
            }

            public void WriteToStream(Stream stream)
            {
                // The page is always written as UTF-8 bytes with no byte order mark. The response
                // content type is not set here.
                string htmlsContent = ToString();
                byte[] htmlFormBytes = Encoding.UTF8.GetBytes(htmlsContent);
                stream.WriteAsync(htmlFormBytes, 0, htmlFormBytes.Length).GetAwaiter().GetResult();
            }
        }
    }
}
