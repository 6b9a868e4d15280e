namespace ComponentPro.Saml2
{
    using System;
    using System.Collections.Specialized;
    using System.Security.Cryptography;
    using System.Xml;
    using Microsoft.AspNetCore.Http;

    using ComponentPro.Saml;

    /// <summary>
    /// SAML 2.0 LogoutResponse class, with support for building and parsing LogoutResponse.
    /// </summary>
    public class LogoutResponse : StatusResponseType
    {
        #region Fields
        /// <summary>
        /// Set only by the CreateFrom factory methods; a response created directly keeps null.
        /// </summary>
        string relayState = null;
        #endregion

        #region Constructors

        /// <summary>
        /// Creates an empty LogoutResponse.
        /// </summary>
        public LogoutResponse()
            : base()
        {
        }

        /// <summary>
        /// Loads LogoutResponse from a base64 encoded string.
        /// </summary>
        /// <param name="base64String">LogoutResponse encoded with BASE64.</param>
        public LogoutResponse(string base64String)
            : this(SamlUtil.FromBase64String(base64String))
        {
        }

        /// <summary>
        /// Loads LogoutResponse from a XmlElement object.
        /// </summary>
        /// <param name="xmlElement">XmlElement with the logout response details.</param>
        public LogoutResponse(XmlElement xmlElement)
            : base(xmlElement)
        {
            // The base constructor has already read the element before this check rejects a wrong
            // name or namespace.
            if (!LogoutResponse.IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotALogoutResponse);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the RelayState. 
        /// </summary>
        /// <remarks>
        /// RelayState is used only in instances where the LogoutResponse has
        /// been transmitted using HTTP-Redirect Binding.
        /// </remarks>
        public string RelayState
        {
            get
            {
                return relayState;
            }
        }
        #endregion

        #region Overriden Methods
        /// <summary>
        /// Creates a SignedXml object that can be used to sign the 
        /// LogoutResponse object.
        /// </summary>
        /// <returns>PrefixSignedXml object.</returns>
        protected override PrefixSignedXml CreateSignedXml()
        {
            // The document is built once and cached; property changes made after the first signing
            // call are not reflected in it.
            if (xmlDocument == null)
            {
                XmlElement xmlElement = this.GetXml();
                xmlDocument = xmlElement.OwnerDocument;
            }
            return new SamlMessageSignedXml(xmlDocument);
        }
        /// <summary>
        /// Determines if an XmlElement contains a valid LogoutResponse.
        /// </summary>
        /// <param name="xmlElement">XmlElement to check.</param>
        /// <returns>True if contains a valid LogoutResponse. False otherwise.</returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            // The local name and namespace must both match exactly; the comparison is
            // case-sensitive.
            return xmlElement.LocalName.Equals("LogoutResponse") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
        }

        /// <summary>
        /// Gets the XmlElement corresponding to the LogoutResponse.
        /// </summary>
        /// <returns>XmlElement corresponding to the LogoutResponse.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            // Only the content written by UpdateXml is serialised; this type adds no children of
            // its own.
            XmlElement xmlElement = xmlDocument.CreateElement("samlp", "LogoutResponse", "urn:oasis:names:tc:SAML:2.0:protocol");
            UpdateXml(xmlElement);
            return xmlElement;
        }
        #endregion

        #region HTTP Binding methods

        /// <summary>
        /// Redirects to the issuer URL
        /// </summary>
        /// <param name="httpResponse">Response object.</param>
        /// <param name="logoutUrl">Base URL for the redirection. Normally this is the 
        /// URL specified in the descriptor.</param>
        /// <param name="relayState">RelayState information.</param>
        /// <param name="key">AsymmetricAlgorithm key.</param>
        public void Redirect(HttpResponse httpResponse, string logoutUrl, 
            string relayState, AsymmetricAlgorithm key)
        {
            // Passes a null signature algorithm, leaving the default to
            // RedirectUtil.CreateQueryString.
            Redirect(httpResponse, logoutUrl, relayState, key, null);
        }

        /// <summary>
        /// Redirects to the issuer URL
        /// </summary>
        /// <param name="httpResponse">Response object.</param>
        /// <param name="logoutUrl">Base URL for the redirection. Normally this is the 
        /// URL specified in the descriptor.</param>
        /// <param name="relayState">RelayState information.</param>
        /// <param name="key">AsymmetricAlgorithm key.</param>
        /// <param name="signatureAlgorithm">Signature algorithm.</param>
        public void Redirect(HttpResponse httpResponse, string logoutUrl, string relayState,
           AsymmetricAlgorithm key, string signatureAlgorithm)
        {
            // "SAMLResponse" is the parameter name for responses, unlike "SAMLRequest" used by
            // requests.
            NameValueCollection queryString = RedirectUtil.CreateQueryString("SAMLResponse",
                                               this.GetXml(), relayState, key, signatureAlgorithm);
            SamlUtil.Redirect(httpResponse, logoutUrl, queryString);
        }

        /// <summary>
        /// Redirects to the issuer URL
        /// </summary>
        /// <param name="httpResponse">Response object.</param>
        /// <param name="logoutUrl">Base URL for the redirection. Normally this is the 
        /// URL specified in the descriptor.</param>
        /// <param name="relayState">RelayState information.</param>
        /// <param name="key">AsymmetricAlgorithm key.</param>
        /// <param name="signatureAlgorithm">Signature algorithm.</param>
        /// <param name="endResponse">Value (true or false) indicating 
        /// whether the current request should stop execution.</param>
        public void Redirect(HttpResponse httpResponse, string logoutUrl, string relayState,
            AsymmetricAlgorithm key, string signatureAlgorithm, bool endResponse)
        {
            NameValueCollection queryString = RedirectUtil.CreateQueryString("SAMLResponse",
                                               this.GetXml(), relayState, key, signatureAlgorithm);
            // Same as the overload above, with endResponse forwarded to SamlUtil.Redirect.
            SamlUtil.Redirect(httpResponse, logoutUrl, queryString, endResponse);
        }

        /// <summary>
        /// Sends a LogoutResponse using the HTTP-Post Binding.
        /// </summary>
        /// <param name="response">Response object</param>
        /// <param name="destinationURL">URL of the identity provider</param>
        public void SendHttpPost(HttpResponse response, string destinationURL, string relayState)
        {
            // The response goes through PostUtil.SendRequest with the XML rebuilt from the current
            // state.
            PostUtil.SendRequest(response, destinationURL, this.GetXml(), relayState);
        }

        /// <summary>
        /// Creates a LogoutResponse object from a HTTP request.
        /// </summary>
        /// <param name="request">HTTP request object.</param>
        /// <param name="key">AsymmetricAlgorithm key.</param>
        /// <returns>LogoutResponse instance.</returns>
        public static LogoutResponse CreateFromHttpRequest(HttpRequest request, AsymmetricAlgorithm key)
        {
            // Both bindings default to the "SAMLResponse" parameter name.
            return CreateFromHttpRequest(request, "SAMLResponse", key);
        }

        /// <summary>
        /// Creates a LogoutResponse object from a HTTP request.
        /// </summary>
        /// <param name="request">HTTP request object.</param>
        /// <param name="key">AsymmetricAlgorithm key.</param>
        /// <param name="messageQueryName">Name of the query string parameter sent by the identity provider.</param>
        /// <returns>LogoutResponse instance.</returns>
        public static LogoutResponse CreateFromHttpRequest(HttpRequest request, string messageQueryName, AsymmetricAlgorithm key)
        {
            // A non-empty query value selects the redirect binding; otherwise the form post is
            // read. The key only affects the redirect path.
            if (!String.IsNullOrEmpty(request.Query[messageQueryName]))
                return CreateFromHttpRedirect(request, messageQueryName, key);
            else
            // default to Post
                return CreateFromHttpPost(request, messageQueryName);


        }

        /// <summary>
        /// Creates a LogoutResponse object from a HTTP HTTP-Post request.
        /// </summary>
        /// <param name="httpRequest">HTTP Request object.</param>
        /// <param name="messageFormVariableName">Name of the post form variable sent by the identity provider.</param>
        /// <returns>LogoutResponse instance.</returns>
        public static LogoutResponse CreateFromHttpPost(HttpRequest httpRequest, string messageFormVariableName)
        {
            string relayState;
            // The post path takes no key, so no signature check is requested here.
            XmlElement rootXmlElement = PostUtil.ReceiveResponse(httpRequest, messageFormVariableName,
                out relayState);
            LogoutResponse logoutResponse = new LogoutResponse(rootXmlElement);
            // The relay state travels outside the XML, so it is assigned after the object is
            // built.
            logoutResponse.relayState = relayState;
            return logoutResponse;
        }
        
        /// <summary>
        /// Creates a LogoutResponse object from a HTTP HTTP-Post request.
        /// </summary>
        /// <param name="httpResponse">HTTP Request object.</param>
        /// <returns>LogoutResponse instance.</returns>
        public static LogoutResponse CreateFromHttpPost(HttpRequest httpResponse)
        {
            // The parameter is the incoming HttpRequest despite its name.
            return CreateFromHttpPost(httpResponse, "SAMLResponse");
        }

        /// <summary>
        /// Creates a LogoutResponse object from a HTTP HTTP-Redirect request.
        /// </summary>
        /// <param name="httpRequest">HTTP Request object.</param>
        /// <param name="key">AsymmetricAlgorithm key.</param>
        /// <returns>LogoutResponse instance.</returns>
        public static LogoutResponse CreateFromHttpRedirect(HttpRequest httpRequest, AsymmetricAlgorithm key)
        {
            return CreateFromHttpRedirect(SamlUtil.RawUrl(httpRequest), "SAMLResponse", key);
        }

        /// <summary>
        /// Creates a LogoutResponse object from a HTTP HTTP-Redirect request.
        /// </summary>
        /// <param name="httpRequest">HTTP Request object.</param>
        /// <param name="messageQueryName">Name of the query string parameter sent by the identity provider.</param>
        /// <param name="key">AsymmetricAlgorithm key.</param>
        /// <returns>LogoutResponse instance.</returns>
        public static LogoutResponse CreateFromHttpRedirect(HttpRequest httpRequest, string messageQueryName, AsymmetricAlgorithm key)
        {
            // The raw URL keeps the query exactly as received for parsing.
            return CreateFromHttpRedirect(SamlUtil.RawUrl(httpRequest), messageQueryName, key);
        }

        /// <summary>
        /// Creates a SAML LogoutResponse object from a HTTP HTTP-Redirect request.
        /// </summary>
        /// <param name="redirectUrl">URL of the Redirect page.</param>
        /// <param name="key">AsymmetricAlgorithm key.</param>
        /// <returns>LogoutResponse instance.</returns>
        public static LogoutResponse CreateFromHttpRedirect(string redirectUrl, AsymmetricAlgorithm key)
        {
            return CreateFromHttpRedirect(redirectUrl, "SAMLResponse", key);
        }

        /// <summary>
        /// Creates a SAML LogoutResponse object from a HTTP HTTP-Redirect request.
        /// </summary>
        /// <param name="redirectUrl">URL of the Redirect page.</param>
        /// <param name="messageQueryName">Name of the query string parameter sent by the identity provider.</param>
        /// <param name="key">AsymmetricAlgorithm key.</param>
        /// <returns>LogoutResponse instance.</returns>
        public static LogoutResponse CreateFromHttpRedirect(string redirectUrl, string messageQueryName, AsymmetricAlgorithm key)
        {
            string signatureAlgorithm;
            // The signature algorithm output is discarded by this overload.
            return CreateFromHttpRedirect(redirectUrl, messageQueryName, key, out signatureAlgorithm);
        }

        /// <summary>
        /// Creates a SAML LogoutResponse object from a HTTP HTTP-Redirect request.
        /// </summary>
        /// <param name="redirectUrl">URL of the Redirect page.</param>
        /// <param name="messageQueryName">Name of the query string parameter sent by the identity provider.</param>
        /// <param name="key">AsymmetricAlgorithm key used for signature verification.</param>
        /// <param name="signatureAlgorithm">Algorithm with which the message is signed.</param>
        /// <returns>LogoutResponse instance.</returns>
        public static LogoutResponse CreateFromHttpRedirect(string redirectUrl, string messageQueryName,
            AsymmetricAlgorithm key, out string signatureAlgorithm)
        {
            string relayState, signature;
            // The signature value is parsed but not kept; the signature algorithm is passed back
            // through the out parameter.
            XmlElement rootXmlElement = RedirectUtil.ParseQueryString(redirectUrl,
                messageQueryName, key, out relayState, out signatureAlgorithm, out signature);
            LogoutResponse logoutResponse = new LogoutResponse(rootXmlElement);
            logoutResponse.relayState = relayState;
            return logoutResponse;
        }
        #endregion
    }
}
