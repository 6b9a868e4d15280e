namespace ComponentPro.Saml2
{
    using System.Collections.Generic;
    using System.Xml;
    using System;
    using System.Collections.Specialized;
    using System.Security.Cryptography;
    using Microsoft.AspNetCore.Http;

    using ComponentPro.Saml;

    /// <summary>
    /// SAML 2.0 LogoutRequest class, with support for building and parsing LogoutRequest.
    /// </summary>
    public class LogoutRequest : RequestAbstractType
    {
        #region Variables

        /// <summary>
        /// Only the last BaseId child read by the parsing constructor is kept; earlier ones are
        /// overwritten.
        /// </summary>
        BaseId baseId = null;
        EncryptedId encryptedId = null;
        NameId nameId = null;
        /// <summary>
        /// DateTime.MaxValue means the attribute is absent: GetXml writes NotOnOrAfter only when
        /// the value differs from it.
        /// </summary>
        DateTime notOnOrAfter = DateTime.MaxValue;
        /// <summary>
        /// A null or empty reason is never written as an attribute.
        /// </summary>
        string reason = null;
        /// <summary>
        /// Starts as an empty list so parsed SessionIndex elements can be appended; the property
        /// setter may replace it with null, which GetXml tolerates.
        /// </summary>
        IList<SessionIndex> sessionIndexes = new List<SessionIndex>();

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an empty LogoutRequest.
        /// </summary>
        public LogoutRequest()
            : base()
        {
        }

        /// <summary>
        /// Loads LogoutRequest from a base64 encoded string.
        /// </summary>
        /// <param name="base64String">LogoutRequest encoded with BASE64.</param>
        public LogoutRequest(string base64String)
            : this(SamlUtil.FromBase64String(base64String))
        {
        }

        /// <summary>
        /// Loads LogoutRequest from a XmlElement object.
        /// </summary>
        /// <param name="xmlElement">XmlElement with the logout request details.</param>
        public LogoutRequest(XmlElement xmlElement)
            : base(xmlElement)
        {
            // The base constructor has already run on the element, so the name and namespace check
            // comes after it rather than before.
            if (!LogoutRequest.IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotALogoutRequest);
            }
            
            // Reason and NotOnOrAfter are read from attributes of the root element only, not from
            // any child.
            reason = XmlUtil.GetAttribute(xmlElement, "Reason");
            // A missing NotOnOrAfter attribute falls back to DateTime.MaxValue, the same value
            // GetXml treats as "not set".
            notOnOrAfter = XmlUtil.GetAttribute(xmlElement, "NotOnOrAfter", DateTime.MaxValue);

            // Only direct children are scanned; nested elements and non-element nodes such as text
            // or comments are ignored.
            foreach (XmlNode xmlNode in xmlElement.ChildNodes)
            {
                if (xmlNode is XmlElement)
                {
                    XmlElement childXmlElement = (XmlElement)xmlNode;
                    // The checks run in this order and the first match wins, so an element
                    // accepted by BaseId.IsValid is never tried as a NameId or EncryptedId.
                    // Unrecognised children are skipped silently.
                    if (BaseId.IsValid(childXmlElement))
                    {
                        // A repeated identifier element replaces the earlier one, so for
                        // single-valued identifiers the last occurrence wins.
                        baseId = new BaseId(childXmlElement);
                    }
                    else if (NameId.IsValid(childXmlElement))
                    {
                        nameId = new NameId(childXmlElement);
                    }
                    else if (EncryptedId.IsValid(childXmlElement))
                    {
                        encryptedId = new EncryptedId(childXmlElement);
                    }
                    else if (SessionIndex.IsValid(childXmlElement))
                    {
                        // SessionIndex is the only repeatable child here: every occurrence is
                        // kept, in document order.
                        sessionIndexes.Add(new SessionIndex(childXmlElement));
                    }
                }
            }      
        }
        
        /// <summary>
        /// Creates a SignedXml object that can be used to sign the 
        /// LogoutRequest object.
        /// </summary>
        /// <returns>PrefixSignedXml object.</returns>
        protected override PrefixSignedXml CreateSignedXml()
        {
            // The document is built once and cached in the inherited field, so later calls sign
            // the same document rather than a fresh one. Changes made to properties after this
            // point are not reflected in it.
            if (xmlDocument == null)
            {
                XmlElement xmlElement = this.GetXml();
                xmlDocument = xmlElement.OwnerDocument;
            }
            // Signing wraps the whole message document in a SamlMessageSignedXml.
            return new SamlMessageSignedXml(xmlDocument);
        }
        #endregion

        #region Overriden Methods
        /// <summary>
        /// Determines if an XmlElement contains a valid LogoutRequest.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        public static bool IsValid(XmlElement xmlElement)
        {
            // Both the local name and the SAML 2.0 protocol namespace must match; the name
            // comparison is case-sensitive and ordinal.
            return xmlElement.LocalName.Equals("LogoutRequest") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
        }

        /// <summary>
        /// Gets the XmlElement corresponding to the LogoutRequest.
        /// </summary>
        /// <returns>XmlElement corresponding to the LogoutRequest.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            // UpdateXml is called before the specific attributes and children are added, so
            // whatever it writes comes first in the element.
            XmlElement xmlElement = xmlDocument.CreateElement("saml", "LogoutRequest", "urn:oasis:names:tc:SAML:2.0:protocol");
            UpdateXml(xmlElement);

            if (!String.IsNullOrEmpty(reason)) xmlElement.SetAttribute("Reason", reason);
            // A value equal to DateTime.MaxValue is treated as unset and omitted.
            if (notOnOrAfter != DateTime.MaxValue) xmlElement.SetAttribute("NotOnOrAfter", SamlUtil.ToDateTimeString(notOnOrAfter));

            // Children are appended in a fixed order: BaseId, NameId, EncryptedId, then the
            // session indexes. Reordering these lines changes the serialised element order.
            if (baseId != null) xmlElement.AppendChild(baseId.GetXml(xmlDocument));
            if (nameId != null) xmlElement.AppendChild(nameId.GetXml(xmlDocument));
            if (encryptedId != null) xmlElement.AppendChild(encryptedId.GetXml(xmlDocument));

            // The null check covers a list replaced through the SessionIndexes setter; an empty
            // list adds no children.
            if(sessionIndexes!= null) {
                foreach (SessionIndex sessionIndex in sessionIndexes)
                    xmlElement.AppendChild(sessionIndex.GetXml(xmlDocument));
            
            }

            return xmlElement;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the BaseId attribute.
        /// </summary>
        public BaseId BaseId
        {
            get
            {
                return baseId;
            }
            set
            {
                this.baseId = value;
            }
        }

        /// <summary>
        /// Gets or sets the Encrypted Id attribute.
        /// </summary>
        public EncryptedId EncryptedId
        {
            get
            {
                return encryptedId;
            }
            set
            {
                encryptedId = value;
            }
        }

        /// <summary>
        /// Gets or sets the Name Id attribute.
        /// </summary>
        public NameId NameId
        {
            get
            {
                return nameId;
            }
            set
            {
                nameId = value;
            }
        }

        /// <summary>
        /// Gets or sets the Not On or After attribute.
        /// </summary>
        public DateTime NotOnOrAfter
        {
            get
            {
                return notOnOrAfter;
            }
            set
            {
                notOnOrAfter = value;
            }
        }

        /// <summary>
        /// Gets or sets the Reason attribute.
        /// </summary>
        public string Reason
        {
            get
            {
                return reason;
            }
            set
            {
                reason = value;
            }
        }

        /// <summary>
        ///  Gets or sets the Session Index attribute.
        /// </summary>
        public IList<SessionIndex> SessionIndexes
        {
            get
            {
                return sessionIndexes;
            }
            set
            {
                sessionIndexes = value;
            }
        }       
        #endregion
    
        #region Fields

        /// <summary>
        /// Filled only by the CreateFrom factory methods from the incoming binding; an instance
        /// created by hand keeps null.
        /// </summary>
        string relayState = null;            

        #endregion

        #region Properties

        /// <summary>
        /// Gets the RelayState. 
        /// </summary>
        /// <remarks>
        /// RelayState is used only in instances where the LogoutRequest
        /// has been transmitted using HTTP-Redirect Binding.
        /// </remarks>
        public string RelayState
        {
            get
            {
                return relayState;
            }
        }
        #endregion

        #region HTTP Binding static methods

        /// <summary>
        /// Creates a LogoutRequest object from a HTTP request.
        /// </summary>
        /// <param name="request">HTTP Request object.</param>
        /// <param name="key">AsymmetricAlgorithm key used for signature validation.</param>
        /// <returns>LogoutRequest instance.</returns>
        public static LogoutRequest CreateFromHttpRequest(HttpRequest request, AsymmetricAlgorithm key)
        {
            // "SAMLRequest" is the default parameter name used by both bindings.
            return CreateFromHttpRequest(request, "SAMLRequest", key);
        }

        /// <summary>
        /// Creates a LogoutRequest object from a HTTP request.
        /// </summary>
        /// <param name="request">HTTP Request object.</param>
        /// <param name="messageQueryName">Name of the query string parameter sent by the identity provider.</param>
        /// <param name="key">AsymmetricAlgorithm key used for signature validation.</param>
        /// <returns>LogoutRequest instance.</returns>
        public static LogoutRequest CreateFromHttpRequest(HttpRequest request, string messageQueryName, AsymmetricAlgorithm key)
        {
            // A non-empty query value of that name selects the redirect binding; anything else,
            // including an empty value, falls through to the post binding. The key is used only on
            // the redirect path.
            if (!String.IsNullOrEmpty(request.Query[messageQueryName]))
                return CreateFromHttpRedirect(request, messageQueryName, key);
            else
            // default to Post
                return CreateFromHttpPost(request, messageQueryName);


        }
        /// <summary>
        /// Creates a LogoutRequest object from a HTTP HTTP-Post request.
        /// </summary>
        /// <param name="httpRequest">HTTP Request object.</param>
        /// <param name="messageFormVariableName">Name of the post form variable sent by the identity provider.</param>
        /// <returns>LogoutRequest instance.</returns>
        public static LogoutRequest CreateFromHttpPost(HttpRequest httpRequest, string messageFormVariableName)
        {
            string relayState;
            // Post reception takes no key, so this path does no signature check of its own here.
            XmlElement rootXmlElement = PostUtil.ReceiveRequest(httpRequest, messageFormVariableName, 
                out relayState);
            LogoutRequest logoutRequest = new LogoutRequest(rootXmlElement);
            // The relay state is assigned after construction because it is not part of the XML and
            // the constructor cannot see it.
            logoutRequest.relayState = relayState;
            return logoutRequest;
        }
        /// <summary>
        /// Creates a LogoutRequest object from a HTTP HTTP-Post request.
        /// </summary>
        /// <param name="httpRequest">HTTP Request object.</param>
        /// <returns>LogoutRequest instance.</returns>
        public static LogoutRequest CreateFromHttpPost(HttpRequest httpRequest)
        {
            return CreateFromHttpPost(httpRequest, "SAMLRequest");
        }
        /// <summary>
        /// Creates a SAML LogoutRequest object from a HTTP HTTP-Redirect request.
        /// </summary>
        /// <param name="redirectUrl">URL of the Redirect page.</param>
        /// <param name="messageQueryName">Name of the query string parameter sent by the identity provider.</param>
        /// <param name="key">AsymmetricAlgorithm key used for signature verification.</param>
        /// <returns>LogoutRequest instance.</returns>
        public static LogoutRequest CreateFromHttpRedirect(string redirectUrl, string messageQueryName, AsymmetricAlgorithm key)
        {
            string relayState, signatureAlgorithm, signature;
            // The signature algorithm and signature values are returned by the parser but not
            // kept; only the relay state is stored.
            XmlElement rootXmlElement = RedirectUtil.ParseQueryString(redirectUrl, 
                messageQueryName, key, out relayState, out signatureAlgorithm, out signature);
            LogoutRequest logoutRequest = new LogoutRequest(rootXmlElement);
            logoutRequest.relayState = relayState;
            return logoutRequest;
        }
        /// <summary>
        /// Creates a SAML LogoutRequest object from a HTTP HTTP-Redirect request.
        /// </summary>
        /// <param name="httpRequest">HTTP Request object.</param>
        /// <param name="messageQueryName">Name of the query string parameter sent by the identity provider.</param>
        /// <param name="key">AsymmetricAlgorithm key used for signature verification.</param>
        /// <returns>LogoutRequest instance.</returns>
        public static LogoutRequest CreateFromHttpRedirect(HttpRequest httpRequest, string messageQueryName, AsymmetricAlgorithm key)
        {
            // The raw URL is used rather than parsed query values, so parsing sees the parameters
            // exactly as received.
            return CreateFromHttpRedirect(SamlUtil.RawUrl(httpRequest), messageQueryName, key);
        }

        /// <summary>
        /// Creates a SAML LogoutRequest object from a HTTP HTTP-Redirect request.
        /// </summary>
        /// <param name="httpRequest">HTTP Request object.</param>
        /// <param name="key">AsymmetricAlgorithm key used for signature verification.</param>
        /// <returns>LogoutRequest instance.</returns>
        public static LogoutRequest CreateFromHttpRedirect(HttpRequest httpRequest, AsymmetricAlgorithm key)
        {
            return CreateFromHttpRedirect(SamlUtil.RawUrl(httpRequest), "SAMLRequest", key);
        }

        /// <summary>
        /// Redirects to the service provider with the specified relay state.
        /// </summary>
        /// <param name="httpResponse">Response object.</param>
        /// <param name="baseUrl">Base URL for the redirection. Normally this is the 
        /// URL specified in the descriptor.</param>
        /// <param name="relayState">RelayState information.</param>
        public void Redirect(HttpResponse httpResponse, string baseUrl, string relayState, AsymmetricAlgorithm key = null)
        {
            // Passing a null signature algorithm leaves the choice of algorithm to
            // RedirectUtil.CreateQueryString.
            Redirect(httpResponse, baseUrl, relayState, key, null);
        }

        /// <summary>
        /// Redirects to the service provider with the specified relay state.
        /// </summary>
        /// <param name="httpResponse">Response object.</param>
        /// <param name="baseUrl">Base URL for the redirection. Normally this is the 
        /// URL specified in the descriptor.</param>
        /// <param name="relayState">RelayState information.</param>
        /// <param name="key">AsymmetricAlgorithm key.</param>
        /// <param name="signatureAlgorithm">Signature algorithm.</param>
        public void Redirect(HttpResponse httpResponse, string baseUrl, string relayState,
            AsymmetricAlgorithm key, string signatureAlgorithm)
        {
            // GetXml builds a fresh XML element on every call, so the query string reflects the
            // current property values.
            NameValueCollection queryString = RedirectUtil.CreateQueryString("SAMLRequest",
                                               this.GetXml(), relayState, key, signatureAlgorithm);
            SamlUtil.Redirect(httpResponse, baseUrl, queryString);
        }

        /// <summary>
        /// Redirects to the service provider with the specified relay state.
        /// </summary>
        /// <param name="httpResponse">Response object.</param>
        /// <param name="baseUrl">Base URL for the redirection. Normally this is the 
        /// URL specified in the descriptor.</param>
        /// <param name="relayState">RelayState information.</param>
        /// <param name="key">AsymmetricAlgorithm key.</param>
        /// <param name="signatureAlgorithm">Signature algorithm.</param>
        /// <param name="endResponse">Value (true or false) indicating 
        /// whether the current request should stop execution.</param>
        public void Redirect(HttpResponse httpResponse, string baseUrl, string relayState,
            AsymmetricAlgorithm key, string signatureAlgorithm, bool endResponse)
        {
            NameValueCollection queryString = RedirectUtil.CreateQueryString("SAMLRequest",
                                               this.GetXml(), relayState, key, signatureAlgorithm);
            // Same as the overload above except that endResponse is forwarded to
            // SamlUtil.Redirect.
            SamlUtil.Redirect(httpResponse, baseUrl, queryString, endResponse);
        }

        /// <summary>
        /// Builds a Redirect URL with the specified relay state.
        /// </summary>
        /// <param name="baseUrl">Base URL for the redirection. Normally this is the 
        /// URL specified in the descriptor.</param>
        /// <param name="relayState">RelayState information.</param>
        /// <param name="key">AsymmetricAlgorithm key.</param>
        /// <param name="signatureAlgorithm">Signature algorithm.</param>
        public string GetRedirectUrl(string baseUrl, string relayState, AsymmetricAlgorithm key,
            string signatureAlgorithm)
        {
            NameValueCollection queryString = RedirectUtil.CreateQueryString("SAMLRequest",
                                               this.GetXml(), relayState, key, signatureAlgorithm);
            // Returns the URL instead of writing to the response, so the caller decides how to
            // send it.
            return SamlUtil.BuildRedirectUrl(baseUrl, queryString);
        }
        /// <summary>
        /// Creates a redirect URL for the SAML LogoutRequest.
        /// </summary>
        /// <param name="baseUrl">Base URL for the redirection. Normally this is the 
        /// URL specified in the descriptor.</param>
        /// <param name="relayState">RelayState information.</param>
        /// <param name="key">AsymmetricAlgorithm key.</param>
        /// <returns>Redirect URL.</returns>
        public string GetRedirectUrl(string baseUrl, string relayState, AsymmetricAlgorithm key)
        {
            return GetRedirectUrl(baseUrl, relayState, key, null);
        }

        /// <summary>
        /// Sends a LogoutRequest using the HTTP-Post Binding.
        /// </summary>
        /// <param name="response">Response object</param>
        /// <param name="destinationURL">URL of the identity provider</param>
        public void SendHttpPost(HttpResponse response, string destinationURL, string relayState)
        {
            // The XML is rebuilt from current properties before being posted with the relay state.
            PostUtil.SendRequest(response, destinationURL, this.GetXml(), relayState);
        }        
        #endregion
    }
}
