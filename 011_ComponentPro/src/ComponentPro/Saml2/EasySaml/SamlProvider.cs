/*
 * Provides the shared single-logout engine for a SAML identity or service provider, working
 * against one partner taken from the configuration. On the send side, CreateLogoutRequestMessage
 * or CreateLogoutResponseMessage builds the message and can embed an XML signature, and
 * SendLogoutRequest or SendLogoutResponse delivers it by redirect or POST, raising Sending and
 * Sent around delivery. On the receive side, ReceiveLogoutMessage parses the message, and
 * ProcessRequestMessage or ProcessResponseMessage checks its signature and correlation. The
 * methods share _providersConfig and the subclass's ProviderSessionState: SetSSOSessionUserInfo
 * must store a session before a logout request can be built, and PendingResponseState carries the
 * request Id from one leg of a logout to the next.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.IO;
using ComponentPro.Saml;
using ComponentPro.Saml2.EasySaml.Configuration;
using ComponentPro.Saml.Binding;
using ComponentPro.Saml.Diagnostics;

namespace ComponentPro.Saml2.EasySaml
{
    /// <summary>
    /// An identity provider or service provider
    /// </summary>
    /// <remarks>
    /// <para>
    /// A provider can play the role of identity provider or service provider depending on the real underlying
    /// providers of the <see cref="Manager"/> property.
    /// </para>
    /// </remarks>
    public abstract class SamlProvider<TLocalConfig, TPartnerConfig>
        where TLocalConfig: LocalProviderConfig
        where TPartnerConfig: PartnerProviderConfig
    {
        /// <summary>
        /// Both binding identifiers are compared as exact strings against
        /// Partner.SingleLogoutServiceBinding. They are also used as switch case labels, so they
        /// must stay constants.
        /// </summary>
        private const string RedirectBindingUri = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect";
        private const string PostBindingUri = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST";

        #region Fields
        /// <summary>
        /// Used only to load certificates for signing and verification. It is set once in the
        /// constructor and has no setter.
        /// </summary>
        private SamlManager _manager;
        /// <summary>
        /// Holds the local and partner settings that every logout method reads through Local and
        /// Partner. Only the constructor and the null-rejecting Config setter assign it, so the
        /// field itself is never null.
        /// </summary>
        private SamlProvidersConfig<TLocalConfig, TPartnerConfig> _providersConfig;
        #endregion

        /// <summary>
        /// Starts with a new default SamlProvidersConfig, so Local and Partner must be filled in
        /// before any logout method runs.
        /// </summary>
        internal SamlProvider(SamlManager manager)
        {
            this._providersConfig = new SamlProvidersConfig<TLocalConfig, TPartnerConfig>();
            _manager = manager;
        }

        /// <summary>
        /// Gets the session state of the provider.
        /// </summary>
        internal abstract LocalSessionState ProviderSessionState { get; }

        /// <summary>
        /// Gets or sets the partner providers configuration
        /// </summary>
        public virtual SamlProvidersConfig<TLocalConfig, TPartnerConfig> Config
        {
            get { return this._providersConfig; }
            // Rejecting null keeps _providersConfig non-null, so no other member has to test it
            // before use.
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                this._providersConfig = value;
            }
        }

        #region Message envents
        /// <summary>
        /// Occurs before the SAML message is sent.
        /// </summary>
        /// <remarks>
        /// <para>
        /// When this event is fired, you may log the message.
        /// </para>
        /// </remarks>
        public event EventHandler<SamlProviderEventArgs> Sending;

        /// <summary>
        /// Called when the <see cref="Sending"/> event is raised.
        /// </summary>
        /// <param name="args">A <see cref="SamlProviderEventArgs"/> with the SAML message.</param>
        protected virtual void OnSending(SamlProviderEventArgs args)
        {
            // Handlers run synchronously on the caller's thread. An exception thrown by a Sending
            // handler escapes SendLogoutRequest or SendLogoutResponse before the message goes out.
            if (Sending != null)
            {
                Sending(this, args);
            }
        }

        /// <summary>
        /// Occurs after the SAML message is sent.
        /// </summary>
        /// <remarks>
        /// <para>
        /// When this event is fired, you may log the message.
        /// </para>
        /// </remarks>
        public event EventHandler<SamlProviderEventArgs> Sent;

        /// <summary>
        /// Called when the <see cref="Sent"/> event is raised.
        /// </summary>
        /// <param name="args">A <see cref="SamlProviderEventArgs"/> with the SAML message.</param>
        protected virtual void OnSent(SamlProviderEventArgs args)
        {
            // Raised only after Redirect or SendHttpPost returns, so a failed delivery never fires
            // Sent.
            if (Sent != null)
            {
                Sent(this, args);
            }
        }

        /// <summary>
        /// Occurs before the SAML message is received.
        /// </summary>
        /// <remarks>
        /// <para>
        /// When this event is fired, you may log the message.
        /// </para>
        /// </remarks>
        public event EventHandler<SamlProviderEventArgs> Receiving;

        /// <summary>
        /// Called when the <see cref="Receiving"/> event is raised.
        /// </summary>
        /// <param name="args">A <see cref="SamlProviderEventArgs"/> with the SAML message.</param>
        protected virtual void OnReceiving(SamlProviderEventArgs args)
        {
            // The args passed here carry a null message, because ReceiveLogoutMessage raises this
            // event before anything has been parsed.
            if (Receiving != null)
            {
                Receiving(this, args);
            }
        }

        /// <summary>
        /// Occurs after the SAML message has been received.
        /// </summary>
        /// <remarks>
        /// <para>
        /// When this event is fired, you may log the message.
        /// </para>
        /// </remarks>
        public event EventHandler<SamlProviderEventArgs> Received;

        /// <summary>
        /// Called when the <see cref="Received"/> event is raised.
        /// </summary>
        /// <param name="args">A <see cref="SamlProviderEventArgs"/> with the SAML message.</param>
        protected virtual void OnReceived(SamlProviderEventArgs args)
        {
            // Handlers get the same args object that was passed to Receiving, still with a null
            // message, because ReceiveLogoutMessage does not attach the parsed message to it.
            if (Received != null)
            {
                Received(this, args);
            }
        }
        #endregion

        /// <summary>
        /// Gets the underlying <see cref="SamlManager"/> object
        /// </summary>
        public SamlManager Manager
        {
            get { return this._manager; }
        }

        #region Auxilary functions
        /// <summary>
        /// Resolves a partner by name. A null name means "use the first partner in the collection".
        /// </summary>
        internal TPartnerConfig GetPartnerConfig(string partnerName)
        {
            if (partnerName == null)
            {
                return this._providersConfig.Partners.First();
            }

            // What happens for an unknown name depends on the Partners indexer.
            return this._providersConfig.Partners[partnerName];
        }

        /// <summary>
        /// Loads the local certificates on the first call and then returns the cached list. Callers
        /// use element [0] as the signing key, so the first configured certificate is the signer,
        /// and an empty configuration makes those callers fail on the index.
        /// </summary>
        protected internal virtual IList<X509Certificate2> GetLocalProviderSignatureCertificates()
        {
            if (localSignatureCertificates != null)
            {
                return localSignatureCertificates;
            }

            // The cache is filled once per provider instance. Replacing Config or its Local later
            // does not reload it.
            localSignatureCertificates = new List<X509Certificate2>();
            LocalProviderConfig localProvider = _providersConfig.Local;

            // Get the signature certificate.
            foreach (CertificateInfo certificateInfo in localProvider.LocalSignatureCertificates)
            {
                localSignatureCertificates.Add(this.Manager.LoadCertificate(certificateInfo));
            }

            return localSignatureCertificates;
        }

        /// <summary>
        /// Lazily filled cache for GetLocalProviderSignatureCertificates. It stays null until the
        /// first call.
        /// </summary>
        private IList<X509Certificate2> localSignatureCertificates;

        /// <summary>
        /// Returns the current partner's verification certificates. Verifiers use element [0] only.
        /// </summary>
        protected internal virtual IList<X509Certificate2> GetPartnerProviderSignatureCertificates()
        {
            PartnerProviderConfig partnerProvider = _providersConfig.Partner;
            // The cache is keyed by reference to the Partner object. For example, if certificates
            // were loaded for partner A and Partner is then switched to partner B, the references
            // differ and the list is rebuilt for B.
            if (partnerSignatureCertificates != null && partnerSignatureCertificatesPartner == partnerProvider)
            {
                return partnerSignatureCertificates;
            }

            partnerSignatureCertificates = new List<X509Certificate2>();
            // The partner reference is recorded before loading, so the next call can tell whether
            // the cached list still belongs to the current partner.
            partnerSignatureCertificatesPartner = partnerProvider;

            // Get the signature certificate.
            foreach (CertificateInfo certificateInfo in partnerProvider.PartnerSignatureCertificates)
            {
                partnerSignatureCertificates.Add(this.Manager.LoadCertificate(certificateInfo));
            }

            return partnerSignatureCertificates;
        }

        /// <summary>
        /// Cached partner certificates, valid only while Partner is the same object as
        /// partnerSignatureCertificatesPartner.
        /// </summary>
        private IList<X509Certificate2> partnerSignatureCertificates;
        private PartnerProviderConfig partnerSignatureCertificatesPartner;

        ///<summary>
        /// Stores user's information in the session.
        ///</summary>
        ///<param name="attributes">The received assertion with user's information.</param>
        internal void SetSSOSessionUserInfo(Assertion attributes)
        {
            // Builds a fresh session record for the current partner from a received assertion.
            // This is the record that CreateLogoutRequestMessage later needs in order to build a
            // logout request.
            SSOSessionState newState = new SSOSessionState();
            newState.PartnerName = this._providersConfig.Partner.Name;
            // If the assertion has no subject or NameId, NameID keeps its default value, and a
            // later logout request is built from that.
            if (attributes.Subject != null && attributes.Subject.NameId != null)
            {
                newState.NameID = attributes.Subject.NameId.NameIdentifier;
            }

            // Session indexes are stored as dictionary keys, which makes the dictionary work as a
            // set. Empty indexes are skipped. For example, statements with "s1", "s1" and "" leave
            // only "s1".
            foreach (AuthnStatement authnStatement in attributes.AuthenticationStatements)
            {
                if (!string.IsNullOrEmpty(authnStatement.SessionIndex) &&
                    !newState.SessionIndexes.ContainsKey(authnStatement.SessionIndex))
                {
                    newState.SessionIndexes.Add(authnStatement.SessionIndex, authnStatement.SessionIndex);
                }
            }

            // Indexer assignment replaces any earlier session for the same partner, so only the
            // latest assertion's data is kept.
            ProviderSessionState.SSOSessions[newState.PartnerName] = newState;
        }
        #endregion

        #region Helper functions
        internal static bool IsXmlContent(string message)
        {
            // Null or empty input gives false. Only a literal '<' as the first character counts as
            // XML, so leading whitespace gives false.
            return !string.IsNullOrEmpty(message) && message[0] == '<';
        }

        /// <summary>
        /// Reads the whole stream as text and then rewinds it, so the caller can read the content
        /// again from the start.
        /// </summary>
        internal static string PeekStream(Stream stream)
        {
            string message;
            try
            {
                // The reader is not disposed. Disposing a StreamReader closes its underlying
                // stream, which would prevent the rewind and any later read.
                message = new StreamReader(stream).ReadToEnd();
                // Requires a seekable stream. A non-seekable one throws here, and that exception
                // is wrapped below.
                stream.Seek(0, SeekOrigin.Begin);
            }
            catch (Exception e)
            {
                // Every read or seek failure, including one on a non-seekable stream, becomes a
                // SamlException that keeps the original exception as its inner exception.
                throw new SamlException("Unable to peek the stream.", e);
            }

            return message;
        }

        /// <summary>
        /// Verify the status response message is sent to the expected destination to prevent the man in the middle attack.
        /// </summary>
        /// <param name="httpContext">The current <see cref="HttpContext"/>.</param>
        /// <param name="statusResponse">The response to be verified.</param>
        /// <param name="directUrl">The expected destination URL.</param>
        internal void CheckResponseDestination(HttpContextBase httpContext, StatusResponseType statusResponse, string directUrl)
        {
            // If no destination is specified, no check occurs.
            if (string.IsNullOrEmpty(statusResponse.Destination))
            {
                // A response without a Destination attribute is accepted without a check.
                return;
            }

            if (string.IsNullOrEmpty(directUrl))
            {
                // If no expected URL is configured, there is nothing to compare with, so the check
                // is skipped.
                return;
            }
            // The expected URL is first passed through AdaptVirtualDirectoryUrl with the current
            // request, and the comparison uses the adapted value.
            directUrl = SamlXmlUtil.AdaptVirtualDirectoryUrl(httpContext.Request, directUrl);

            // Check the specified destination is same as the current URL.
            if (statusResponse.Destination.Equals(directUrl, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            string s = String.Format(
                "The SAML response destination {0} doesn't match the expected destination {1}.",
                    statusResponse.Destination, directUrl);
            // With DisableDestinationCheck set, a mismatch is only logged at Info level and
            // processing continues.
            if (_providersConfig.Partner.DisableDestinationCheck)
            {
                SamlTrace.Log(LogLevel.Info, s);
            }
            else
            {
                throw new EasySamlException(s);
            }
        }

        /// <summary>
        /// Verify the authentication/logout request message is sent to the expected destination to prevent the man in the middle attack.
        /// </summary>
        /// <param name="httpRequest">The current request.</param>
        /// <param name="request">The request to be verified.</param>
        /// <param name="directUrl">The expected destination URL.</param>
        internal void CheckRequestDestination(HttpRequestBase httpRequest, RequestAbstractType request, string directUrl)
        {
            // If no destination is specified, no check occurs.
            if (string.IsNullOrEmpty(request.Destination))
            {
                // A request without a Destination attribute skips the check, as in
                // CheckResponseDestination.
                return;
            }

            if (string.IsNullOrEmpty(directUrl))
            {
                return;
            }
            // Adapted against the request just as the response variant adapts it, so both checks
            // compare URLs in the same form.
            directUrl = SamlXmlUtil.AdaptVirtualDirectoryUrl(httpRequest, directUrl);

            // Check the specified destination is same as the current URL.
            if (request.Destination.Equals(directUrl, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            string s = String.Format(
                "The SAML request destination {0} doesn't match the expected destination {1}.",
                    request.Destination, directUrl);
            // Unlike CheckResponseDestination, a disabled check ignores the mismatch here without
            // logging it.
            if (!_providersConfig.Partner.DisableDestinationCheck)
            {
                throw new EasySamlException(s);
            }
        }
        #endregion

        #region Logout
        internal LogoutRequest CreateLogoutRequestMessage(string reason)
        {
            // Sessions are keyed by partner name, as stored by SetSSOSessionUserInfo. Logout needs
            // that stored NameID and its session indexes.
            IDictionary<string, SSOSessionState> sessions = this.ProviderSessionState.SSOSessions;
            if (!sessions.ContainsKey(_providersConfig.Partner.Name))
            {
                throw new EasySamlException(String.Format("No SSO session to partner {0} to logout.", _providersConfig.Partner.Name));
            }

            SSOSessionState session = sessions[_providersConfig.Partner.Name];

            // Create a logout request.
            LogoutRequest logoutRequest = new LogoutRequest();
            logoutRequest.Destination = _providersConfig.Partner.SingleLogoutServiceUrl;
            logoutRequest.Issuer = new Issuer(_providersConfig.Local.Name, null, null, _providersConfig.Partner.IssuerFormat, null);
            // The expiry is the current UTC time plus the partner's LogoutRequestLifeTime. For
            // example, with a 5-minute lifetime, a request built at 10:00Z expires at 10:05Z.
            logoutRequest.NotOnOrAfter = DateTime.UtcNow.Add(_providersConfig.Partner.LogoutRequestLifeTime);
            logoutRequest.Reason = reason;
            logoutRequest.NameId = new NameId(session.NameID);

            // Each stored session index is sent, so the partner can end every session the
            // assertion listed.
            if (session.SessionIndexes != null)
            {
                foreach (string sessionIndex in session.SessionIndexes.Keys)
                {
                    logoutRequest.SessionIndexes.Add(new SessionIndex(sessionIndex));
                }
            }

            // Records that a LogoutResponse is now expected, with this request's Id as the
            // expected InResponseTo value, so ProcessResponseMessage and CheckInResponseTo can
            // match the reply. It replaces any earlier pending state, and it is set before
            // signing, so a signing failure still leaves this new state in place.
            this.ProviderSessionState.PendingResponseState = new SSOResponsePendingState(SSOAction.LogoutResponse,
                                                                                      _providersConfig.Partner.Name, null,
                                                                                      logoutRequest.Id, null);

            // An XML signature is embedded only for bindings other than Redirect. For Redirect,
            // SendLogoutRequest signs the query string instead.
            if (_providersConfig.Partner.SingleLogoutServiceBinding != RedirectBindingUri &&
                _providersConfig.Partner.SignLogoutRequest)
            {
                // Signs with the first local certificate's private key.
                X509Certificate2 signingCertificate = this.GetLocalProviderSignatureCertificates()[0];
                logoutRequest.Sign(SamlXmlUtil.PrivateKey(signingCertificate), signingCertificate, null,
                    _providersConfig.Partner.DigestMethod, _providersConfig.Partner.SignatureMethod);
            }

            return logoutRequest;
        }

        internal LogoutResponse CreateLogoutResponseMessage(string status)
        {
            LogoutResponse logoutResponse = new LogoutResponse();
            // An empty response URL falls back to the general single-logout URL, the same choice
            // SendLogoutResponse makes for delivery.
            if (string.IsNullOrEmpty(_providersConfig.Partner.SingleLogoutServiceResponseUrl))
            {
                logoutResponse.Destination = _providersConfig.Partner.SingleLogoutServiceUrl;
            }
            else
            {
                logoutResponse.Destination = _providersConfig.Partner.SingleLogoutServiceResponseUrl;
            }

            logoutResponse.Issuer = new Issuer(_providersConfig.Local.Name, null, null, _providersConfig.Partner.IssuerFormat, null);
            // Requires a PendingResponseState, normally set by ProcessRequestMessage with the
            // incoming request's Id. Without one, this line dereferences null.
            logoutResponse.InResponseTo = this.ProviderSessionState.PendingResponseState.InResponseTo;
            // An empty status means success. Any other text marks the response as a Responder
            // failure and becomes the status message. For example, "" gives Success, and "no
            // session" gives Responder with that text.
            logoutResponse.Status = new Status(string.IsNullOrEmpty(status) ? "urn:oasis:names:tc:SAML:2.0:status:Success" : "urn:oasis:names:tc:SAML:2.0:status:Responder", status);

            // As with requests, only non-Redirect bindings get an embedded signature here.
            // Redirect signing happens in SendLogoutResponse.
            if (_providersConfig.Partner.SignLogoutResponse && _providersConfig.Partner.SingleLogoutServiceBinding != RedirectBindingUri)
            {
                X509Certificate2 signingCertificate = this.GetLocalProviderSignatureCertificates()[0];
                logoutResponse.Sign(SamlXmlUtil.PrivateKey(signingCertificate), signingCertificate, null,
                    _providersConfig.Partner.DigestMethod, _providersConfig.Partner.SignatureMethod);
            }

            return logoutResponse;
        }

        internal void SendLogoutRequest(HttpResponseBase httpResponse, LogoutRequest logoutRequest, string relayState)
        {
            string serviceUrl = _providersConfig.Partner.SingleLogoutServiceUrl;
            // Delivery fails early, before any event fires, when no logout URL is configured.
            if (string.IsNullOrEmpty(serviceUrl))
            {
                throw new EasySamlConfigurationException(String.Format("A logout URL must be configured for partner provider {0}.", _providersConfig.Partner.Name));
            }

            // The binding info dictionary is shared by the Sending and Sent events, so handlers
            // see the same relay state and URL in both.
            IDictionary<string, object> bindingInfo = new Dictionary<string, object>();
            bindingInfo["relayState"] = relayState;
            bindingInfo["url"] = serviceUrl;

            SamlProviderEventArgs messageArgs = new SamlProviderEventArgs(logoutRequest, bindingInfo);
            this.OnSending(messageArgs);

            switch (_providersConfig.Partner.SingleLogoutServiceBinding)
            {
                case RedirectBindingUri:
                    {
                        AsymmetricAlgorithm key = null;
                        // With Redirect, the signature goes into the query string. So the private
                        // key is passed to Redirect only when the partner expects signed requests,
                        // and null means the request is sent unsigned.
                        if (_providersConfig.Partner.SignLogoutRequest)
                        {
                            key = SamlXmlUtil.PrivateKey(
                                GetLocalProviderSignatureCertificates()[0]);
                        }

                        logoutRequest.Redirect(httpResponse, serviceUrl, relayState, key);
                    }
                    break;
                case PostBindingUri:
                    {
                        // For POST, any signature was already embedded by
                        // CreateLogoutRequestMessage, so no key is needed here.
                        logoutRequest.SendHttpPost(httpResponse, serviceUrl, relayState);
                    }
                    break;
                default:
                    // An unknown binding throws after Sending has fired but before Sent. Handlers
                    // can therefore see a Sending event that has no matching Sent.
                    throw new EasySamlConfigurationException(String.Format("Invalid logout binding type {0}.",
                        _providersConfig.Partner.SingleLogoutServiceBinding));
            }

            this.OnSent(messageArgs);
        }

        internal void SendLogoutResponse(HttpResponseBase httpResponse, LogoutResponse logoutResponse, string relayState)
        {
            string serviceUrl;
            // Uses the same fallback as CreateLogoutResponseMessage, so the delivery URL matches
            // the response's Destination.
            if (string.IsNullOrEmpty(_providersConfig.Partner.SingleLogoutServiceResponseUrl))
            {
                serviceUrl = _providersConfig.Partner.SingleLogoutServiceUrl;
            }
            else
            {
                serviceUrl = _providersConfig.Partner.SingleLogoutServiceResponseUrl;
            }

            // The check runs after the fallback, so it fails only when both URLs are empty.
            if (string.IsNullOrEmpty(serviceUrl))
            {
                throw new EasySamlConfigurationException(String.Format("A logout URL has not been configured for partner provider {0}.", _providersConfig.Partner.Name));
            }

            string bindingType = _providersConfig.Partner.SingleLogoutServiceBinding;

            IDictionary<string, object> bindingInfo = new Dictionary<string, object>();
            bindingInfo["relayState"] = relayState;
            bindingInfo["url"] = serviceUrl;

            SamlProviderEventArgs messageArgs = new SamlProviderEventArgs(logoutResponse, bindingInfo);
            this.OnSending(messageArgs);

            switch (bindingType)
            {
                case RedirectBindingUri:
                    {
                        AsymmetricAlgorithm signAlgorithm = null;
                        if (_providersConfig.Partner.SignLogoutResponse)
                        {
                            signAlgorithm = SamlXmlUtil.PrivateKey(
                                GetLocalProviderSignatureCertificates()[0]);
                        }

                        // The response redirect passes the partner's SignatureMethod. The request
                        // redirect in SendLogoutRequest passes no signature method.
                        logoutResponse.Redirect(httpResponse, serviceUrl, relayState, signAlgorithm, _providersConfig.Partner.SignatureMethod);
                    }
                    break;
                case PostBindingUri:
                    {
                        logoutResponse.SendHttpPost(httpResponse, serviceUrl, relayState);
                    }
                    break;
                default:
                    // As in SendLogoutRequest, an invalid binding throws after Sending has already
                    // been raised.
                    throw new EasySamlConfigurationException(String.Format("The logout binding type {0} is invalid.",
                        _providersConfig.Partner.SingleLogoutServiceBinding));
            }

            this.OnSent(messageArgs);
        }

        internal void ReceiveLogoutMessage(HttpRequestBase httpRequest, out LogoutRequest logoutRequest,
            out LogoutResponse logoutResponse, out string relayState, out string issuer, out string xmlContent, out bool isRequest)
        {
            // This method never fills issuer or xmlContent. They are assigned null only to satisfy
            // the out-parameter rules.
            issuer = xmlContent = null;
            IDictionary<string, object> bindingInfo = new Dictionary<string, object>();
            SamlProviderEventArgs messageArgs = new SamlProviderEventArgs(null, bindingInfo);
            this.OnReceiving(messageArgs);

            // Parses the logout message from the HTTP request. The isRequest test below expects
            // exactly one of logoutRequest and logoutResponse to be set.
            SamlMessageUtil.CreateLogoutMessage(httpRequest, out logoutResponse, out logoutRequest, null);

            this.OnReceived(messageArgs);

            // A non-null request means the partner started the logout. Otherwise the message is
            // taken as the reply to our own logout request.
            isRequest = (logoutRequest != null);
            relayState = isRequest ? logoutRequest.RelayState : logoutResponse.RelayState;
        }

        #region Validation
        private void CheckLogoutResponse(HttpRequestBase httpRequest, LogoutResponse logoutResponse, string issuer, string xmlContent)
        {
            // Responses are checked against the partner's ExpectLogoutResponseSigned setting.
            CheckLogoutSignature(httpRequest, logoutResponse, false, _providersConfig.Partner.ExpectLogoutResponseSigned);
        }

        private void CheckLogoutRequest(HttpRequestBase httpRequest, LogoutRequest logoutRequest, string issuer, string xmlContent)
        {
            // Requests are checked against ExpectLogoutRequestSigned and use the request variant
            // of the redirect signature validator.
            CheckLogoutSignature(httpRequest, logoutRequest, true, _providersConfig.Partner.ExpectLogoutRequestSigned);
        }

        /// <summary>
        /// A logout message sent by redirect carries its signature in the URL, one sent by POST in the XML; either
        /// must verify with the partner's key, and one is required when the partner is to sign.
        /// </summary>
        private void CheckLogoutSignature(HttpRequestBase httpRequest, SignableSamlObject message, bool isRequest, bool expectSigned)
        {
            // A Signature query parameter means a redirect-binding signature. It takes priority
            // over any signature embedded in the XML.
            string signature = httpRequest.QueryString["Signature"];
            if (!string.IsNullOrEmpty(signature))
            {
                // Verifies with the public key of the partner's first configured certificate.
                AsymmetricAlgorithm key = GetPartnerProviderSignatureCertificates()[0].PublicKey.Key;
                string signatureAlgorithm = httpRequest.QueryString["SigAlg"];
                // Requests and responses go to separate validators in RedirectUtil. Both get the
                // SigAlg value and the same key.
                if (isRequest)
                    RedirectUtil.ValidateRequestSignature(httpRequest, signatureAlgorithm, signature, key);
                else
                    RedirectUtil.ValidateResponseSignature(httpRequest, signatureAlgorithm, signature, key);
            }
            else if (message.IsSigned())
            {
                // An embedded XML signature is validated against the partner's first certificate.
                // A false result throws, whether or not a signature was expected.
                if (!message.Validate(GetPartnerProviderSignatureCertificates()[0]))
                    throw new EasySamlException("The SAML logout message signature cannot be verified.");
            }
            else if (expectSigned)
            {
                // An unsigned message is rejected only when the partner is configured to sign.
                // Otherwise it passes with no verification.
                throw new EasySamlException("The SAML logout message is not signed.");
            }
        }

        /// <summary>
        /// Handles a partner-initiated logout request. Its Id is stored so that
        /// CreateLogoutResponseMessage can echo it back as InResponseTo.
        /// </summary>
        internal void ProcessRequestMessage(HttpRequestBase httpRequest, LogoutRequest logoutRequest, string issuer, string xmlContent, out string logoutReason)
        {
            // The signature is checked first, so a message that fails verification leaves the
            // session state unchanged.
            CheckLogoutRequest(httpRequest, logoutRequest, issuer, xmlContent);

            // With no pending state, a new Logout state is created for the current partner.
            // Otherwise the existing state keeps its Action and PartnerName, and only its
            // InResponseTo is replaced with this request's Id.
            if (ProviderSessionState.PendingResponseState == null)
            {
                ProviderSessionState.PendingResponseState = new SSOResponsePendingState(SSOAction.Logout,
                                                                                      _providersConfig.Partner.Name, null,
                                                                                      logoutRequest.Id, null);
            }
            else
            {
                ProviderSessionState.PendingResponseState.InResponseTo = logoutRequest.Id;
            }

            logoutReason = logoutRequest.Reason;
        }

        /// <summary>
        /// Handles the reply to our own logout request, correlating it with the state that
        /// CreateLogoutRequestMessage recorded.
        /// </summary>
        internal void ProcessResponseMessage(HttpRequestBase httpRequest, LogoutResponse logoutResponse, string issuer, string xmlContent)
        {
            CheckLogoutResponse(httpRequest, logoutResponse, issuer, xmlContent);

            // A response is expected only while the pending action is LogoutResponse, which
            // CreateLogoutRequestMessage sets.
            if (ProviderSessionState.PendingResponseState == null || ProviderSessionState.PendingResponseState.Action != SSOAction.LogoutResponse)
            {
                string message = "A logout response was unexpectedly received.";
                // With DisablePendingLogoutCheck set, an unexpected response is logged at Error
                // level and accepted, and the InResponseTo check is skipped.
                if (!_providersConfig.Partner.DisablePendingLogoutCheck)
                {
                    throw new EasySamlException(message);
                }

                SamlTrace.Log(LogLevel.Error, message);
            }
            else
            {
                CheckInResponseTo(logoutResponse.InResponseTo);
            }
        }

        /// <summary>
        /// Requires a non-null PendingResponseState. With DisableInResponseToCheck set, each failed
        /// check logs at Info and returns, so a partner mismatch skips the later InResponseTo
        /// checks.
        /// </summary>
        internal void CheckInResponseTo(string inResponseTo)
        {
            // Verify the in response to partner matches.
            if (_providersConfig.Partner.Name != ProviderSessionState.PendingResponseState.PartnerName)
            {
                // Compares the current Partner's name with the partner recorded when the pending
                // state was created. The message reports the current partner as the issuer.
                string message = String.Format(
                    "The SAML message issuer {0} does not match the expected issuer {1}.", _providersConfig.Partner.Name,
                        ProviderSessionState.PendingResponseState.PartnerName);
                if (_providersConfig.Partner.DisableInResponseToCheck)
                {
                    SamlTrace.Log(LogLevel.Info, message);
                    return;
                }
                else
                {
                    throw new EasySamlException(message);
                }
            }

            // Verify the in response to attribute exists.
            if (string.IsNullOrEmpty(inResponseTo))
            {
                // A missing InResponseTo is rejected unless the check is disabled.
                string message = "InResponseTo attribute not found in the SAML message.";
                if (_providersConfig.Partner.DisableInResponseToCheck)
                {
                    SamlTrace.Log(LogLevel.Info, message);
                    return;
                }
                else
                {
                    throw new EasySamlException(message);
                }
            }

            // Verify the in response to matches.
            if (inResponseTo == ProviderSessionState.PendingResponseState.InResponseTo)
            {
                // An exact, case-sensitive match ends the checks. For example, a pending "_abc"
                // accepts "_abc", while "_xyz" throws unless the check is disabled.
                return;
            }

            string msg = String.Format(
               "The SAML message InResponseTo {0} doesn't match the expected InResponseTo {1}.",
                inResponseTo, ProviderSessionState.PendingResponseState.InResponseTo);
            // After a mismatch, a disabled check logs the values at Info level and returns without
            // throwing.
            if (_providersConfig.Partner.DisableInResponseToCheck)
            {
                SamlTrace.Log(LogLevel.Info, msg);
            }
            else
            {
                throw new EasySamlException(msg);
            }
        }
        #endregion
        #endregion
    }
}
