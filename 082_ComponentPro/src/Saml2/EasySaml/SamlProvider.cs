/*
 * Drives the SAML 2.0 single logout exchange with one partner provider: it builds logout requests
 * and responses, signs them when the partner settings ask for it, sends them over the
 * HTTP-Redirect or HTTP-POST binding, and checks what comes back. State is shared through
 * ProviderSessionState: AddSsoSession records the partner's session, CreateLogoutRequest and
 * ProcessLogoutRequest store the pending exchange, and CreateLogoutResponse and
 * ValidateInResponseTo read it later. The usual order is ReceiveLogoutMessage, then
 * ProcessLogoutRequest or ProcessLogoutResponse, then CreateLogoutResponse and SendLogoutResponse.
 * Signing certificates are loaded lazily through the owning manager and cached.
 */
using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;
using ComponentPro.Saml2.EasySaml.Configuration;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace ComponentPro.Saml2.EasySaml
{
    /// <summary>
    /// Represents a SAML provider for sending and receiving SAML messages by using the specific partner provider configuration.
    /// </summary>
    /// <typeparam name="TLocalConfig">Specifies the configuration type of the local provider.</typeparam>
    /// <typeparam name="TPartnerConfig">Specifies the configuration type of the partner provider.</typeparam>
    public abstract class SamlProvider<TLocalConfig, TPartnerConfig> where TLocalConfig : LocalProviderConfig where TPartnerConfig : PartnerProviderConfig
    {
        /// <summary>
        /// Binding identifiers are compared with == against the partner's configured binding, so
        /// only an exact, case-sensitive match selects a binding.
        /// </summary>
        private const string HttpRedirectBinding = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect";

        private const string HttpPostBinding = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST";

        //holds the owning saml manager reference
        private readonly SamlManager m_manager;

        //holds the provider configuration
        private SamlProvidersConfig<TLocalConfig, TPartnerConfig> m_config;

        //holds the local provider certificates which will be used for signing
        private IList<X509Certificate2> m_localSignatureCertificates;

        //holds the partner provider certificates used for signatures
        private IList<X509Certificate2> m_partnerSignatureCertificates;

        //holds the partner provider whose certificates are held
        private PartnerProviderConfig m_partnerSignatureCertificatesPartner;

        /// <summary>
        /// Starts with an empty configuration, so Config is never null; the setter keeps that rule
        /// by rejecting null.
        /// </summary>
        internal SamlProvider(SamlManager eSamlManager)
        {
            m_config = new SamlProvidersConfig<TLocalConfig, TPartnerConfig>();
            m_manager = eSamlManager;
        }

        /// <summary>
        /// Gets or sets additional provider configuration.
        /// </summary>
        /// <value>Indicates the additional provider configuration.</value>
        public virtual SamlProvidersConfig<TLocalConfig, TPartnerConfig> Config
        {
            get { return m_config; }

            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                m_config = value;
            }
        }

        internal abstract ProviderSessionState ProviderSessionState { get; }

        /// <summary>
        /// An event to be fired when the provider is about to send a SAML message.
        /// </summary>
        public event EventHandler<SamlProviderEventArgs> Sending;

        /// <summary>
        /// Called when OnSending event is fired.
        /// </summary>
        /// <param name="args">An object containing the event arguments.</param>
        protected virtual void OnSending(SamlProviderEventArgs args)
        {
            if (Sending != null)
                Sending(this, args);
        }

        /// <summary>
        /// An event to be fired when the provider has initiated a SAML message.
        /// </summary>
        public event EventHandler<SamlProviderEventArgs> Sent;

        /// <summary>
        /// Called when OnSent event is fired.
        /// </summary>
        /// <param name="args">An object containing the event arguments.</param>
        protected virtual void OnSent(SamlProviderEventArgs args)
        {
            if (Sent != null)
                Sent(this, args);
        }
        /// <summary>
        /// An event to be fired when the provider is about to handle an incoming SAML response.
        /// </summary>
        public event EventHandler<SamlProviderEventArgs> Receiving;

        /// <summary>
        /// Called when OnReceiving event is fired.
        /// </summary>
        /// <param name="args">An object containing the event arguments.</param>
        protected virtual void OnReceiving(SamlProviderEventArgs args)
        {
            if (Receiving != null)
                Receiving(this, args);
        }
        /// <summary>
        /// An event to be fired when the provider has handled (processed) an incoming SAML response.
        /// </summary>
        public event EventHandler<SamlProviderEventArgs> Received;

        /// <summary>
        /// Called when OnReceived event is fired.
        /// </summary>
        /// <param name="args">An object containing the event arguments.</param>
        protected virtual void OnReceived(SamlProviderEventArgs args)
        {
            if (Received != null)
                Received(this, args);
        }

        /// <summary>
        /// Gets containing <see cref="SamlManager"/>.
        /// </summary>
        /// <value>Indicates the containing <see cref="SamlManager"/>.</value>
        public SamlManager Manager
        {
            get
            {
                return m_manager;
            }
        }
        /// <summary>
        /// A null name selects the first configured partner; LINQ First throws
        /// InvalidOperationException when no partners exist.
        /// </summary>
        internal TPartnerConfig GetPartnerConfig(string partnerName)
        {
            return partnerName == null ?
                m_config.Partners.First() : m_config.Partners[partnerName];
        }

        /// <summary>
        /// Gets the local provider's X.509 certificates for signing.
        /// </summary>
        /// <returns>The local provider's X.509 certificates for signing.</returns>
        protected internal virtual IList<X509Certificate2> GetLocalProviderSignatureCertificates()
        {
            // Built once from the local configuration on first use; replacing Config later does
            // not rebuild this list.
            if (m_localSignatureCertificates == null)
            {
                m_localSignatureCertificates = new List<X509Certificate2>();

                // Order is kept, and signing code uses index 0, so the first configured local
                // certificate is the one that signs.
                foreach (CertificateInfo certificateInfo in m_config.Local.LocalSignatureCertificates)
                    m_localSignatureCertificates.Add(Manager.GetCertificate(certificateInfo));
            }

            return m_localSignatureCertificates;
        }

        /// <summary>
        /// Gets internal X.509 certificates for signing partner providers.
        /// </summary>
        /// <returns>The internal X.509 certificates for signing parter providers.</returns>
        protected internal virtual IList<X509Certificate2> GetPartnerProviderSignatureCertificates()
        {
            // Rebuilt whenever the current partner differs from the one the cache was filled for,
            // so switching partners loads that partner's certificates.
            if (m_partnerSignatureCertificates == null || m_partnerSignatureCertificatesPartner != m_config.Partner)
            {
                m_partnerSignatureCertificatesPartner = m_config.Partner;
                m_partnerSignatureCertificates = new List<X509Certificate2>();

                foreach (CertificateInfo certificateInfo in m_config.Partner.PartnerSignatureCertificates)
                    m_partnerSignatureCertificates.Add(Manager.GetCertificate(certificateInfo));
            }

            return m_partnerSignatureCertificates;
        }

        /// <summary>
        /// Stores SSO session for further re-use(s).
        /// </summary>
        internal void AddSsoSession(Assertion assertion)
        {
            SsoSession ssoSession = new SsoSession();
            ssoSession.PartnerName = m_config.Partner.Name;

            // NameId is copied only when the assertion carries a subject with a name identifier;
            // otherwise the session keeps whatever SsoSession starts with.
            if (assertion.Subject != null && assertion.Subject.NameId != null)
                ssoSession.NameId = assertion.Subject.NameId;

            foreach (AuthnStatement authenticationStatement in assertion.AuthenticationStatements)
            {
                // Empty indexes are skipped and a repeated index is added once, because duplicate
                // dictionary keys would throw.
                if (!string.IsNullOrEmpty(authenticationStatement.SessionIndex) && !ssoSession.SessionIndexes.ContainsKey(authenticationStatement.SessionIndex))
                    ssoSession.SessionIndexes.Add(authenticationStatement.SessionIndex, authenticationStatement.SessionIndex);
            }

            // Keyed by partner name, so a later assertion from the same partner replaces the
            // earlier session rather than adding another one.
            this.ProviderSessionState.SSOSessions[ssoSession.PartnerName] = ssoSession;
        }

        //checks whether the specific message looks like an XML document
        internal static bool IsXmlMessage(string message)
        {
            // Only the first character is checked: raw XML starts with '<', while base64 text
            // never contains it.
            return !string.IsNullOrEmpty(message) && message[0] == '<';
        }

        //reads the whole stream and rewinds it to the beginning
        internal static string PeekStream(Stream stream)
        {
            try
            {
                // The reader is not disposed, since disposing a StreamReader would also close the
                // stream that later code reads again.
                string content = new StreamReader(stream).ReadToEnd();
                // Rewinding lets the caller parse the same stream from the start; a stream that
                // cannot seek throws here and is wrapped in a SamlException.
                stream.Seek(0L, SeekOrigin.Begin);
                return content;
            }
            catch (Exception exception)
            {
                throw new SamlException("Unable to peek the stream.", exception);
            }
        }

        //ensures that the response destination matches the expected destination
        internal void ValidateDestination(HttpContext context, StatusResponseType response, string expectedDestination)
        {
            // A response with no Destination, or a call with no expected value, is accepted
            // without comparison.
            if (string.IsNullOrEmpty(response.Destination))
                return;

            if (string.IsNullOrEmpty(expectedDestination))
                return;

            expectedDestination = SamlHelper.TransformToAbsoluteUrl(context.Request, expectedDestination);
            if (response.Destination.Equals(expectedDestination, StringComparison.OrdinalIgnoreCase))
                return;

            string message = string.Format("The SAML response destination {0} doesn't match the expected destination {1}.", response.Destination, expectedDestination);
            // When the partner disables the check, a mismatch is only logged as a warning and the
            // response is accepted.
            if (m_config.Partner.DisableDestinationCheck)
            {
                SamlTrace.Log(LogLevel.Warning, message);
                return;
            }

            throw new EasySamlException(message);
        }

        //ensures that the request destination matches the expected destination
        internal void ValidateDestination(HttpRequest request, RequestAbstractType samlRequest, string expectedDestination)
        {
            if (string.IsNullOrEmpty(samlRequest.Destination))
                return;

            if (string.IsNullOrEmpty(expectedDestination))
                return;

            expectedDestination = SamlHelper.TransformToAbsoluteUrl(request, expectedDestination);
            if (samlRequest.Destination.Equals(expectedDestination, StringComparison.OrdinalIgnoreCase))
                return;

            string message = string.Format("The SAML request destination {0} doesn't match the expected destination {1}.", samlRequest.Destination, expectedDestination);
            // With the check disabled, a request mismatch returns without logging, unlike the
            // response overload.
            if (m_config.Partner.DisableDestinationCheck)
                return;

            throw new EasySamlException(message);
        }

        //creates a logout request for the current partner provider
        internal LogoutRequest CreateLogoutRequest(string reason)
        {
            // A logout can only be started for a partner whose SSO session was stored by
            // AddSsoSession.
            if (!ProviderSessionState.SSOSessions.ContainsKey(m_config.Partner.Name))
                throw new EasySamlException(string.Format("No SSO session to partner {0} to logout.", m_config.Partner.Name));

            SsoSession ssoSession = ProviderSessionState.SSOSessions[m_config.Partner.Name];

            LogoutRequest logoutRequest = new LogoutRequest();
            logoutRequest.Destination = m_config.Partner.SingleLogoutServiceUrl;
            logoutRequest.Issuer = new Issuer(m_config.Local.Name, null, null, m_config.Partner.IssuerFormat, null);
            // The request expires after the partner's configured lifetime, measured from now in
            // UTC.
            logoutRequest.NotOnOrAfter = DateTime.UtcNow.Add(m_config.Partner.LogoutRequestLifeTime);
            logoutRequest.Reason = reason;
            logoutRequest.NameId = ssoSession.NameId;

            if (ssoSession.SessionIndexes != null)
            {
                foreach (string sessionIndex in ssoSession.SessionIndexes.Keys)
                    logoutRequest.SessionIndexes.Add(new SessionIndex(sessionIndex));
            }

            // Records this request's Id so the partner's logout response can later be matched in
            // ValidateInResponseTo.
            ProviderSessionState.PendingResponseState = new PendingResponseState(PendingResponseAction.Logout, m_config.Partner.Name, null, logoutRequest.Id, null);

            // Only the POST path signs the XML here; the Redirect path signs in SendLogoutRequest
            // with the key passed to Redirect. At least one local signing certificate is needed,
            // and the first one is used.
            if (m_config.Partner.SingleLogoutServiceBinding != HttpRedirectBinding && m_config.Partner.SignLogoutRequest)
            {
                X509Certificate2 certificate = GetLocalProviderSignatureCertificates()[0];
                logoutRequest.Sign(SamlHelper.GetAsymmetricAlgorithm(certificate), certificate, null, m_config.Partner.DigestMethod, m_config.Partner.SignatureMethod);
            }

            return logoutRequest;
        }

        //creates a logout response for the current partner provider
        internal LogoutResponse CreateLogoutResponse(string errorMessage)
        {
            LogoutResponse logoutResponse = new LogoutResponse();

            // The response goes to the dedicated response URL when one is configured, otherwise to
            // the general logout URL; SendLogoutResponse chooses its URL the same way.
            if (string.IsNullOrEmpty(m_config.Partner.SingleLogoutServiceResponseUrl))
                logoutResponse.Destination = m_config.Partner.SingleLogoutServiceUrl;
            else
                logoutResponse.Destination = m_config.Partner.SingleLogoutServiceResponseUrl;

            logoutResponse.Issuer = new Issuer(m_config.Local.Name, null, null, m_config.Partner.IssuerFormat, null);
            // Requires PendingResponseState to be set, as ProcessLogoutRequest does, so the
            // response answers the received request's Id.
            logoutResponse.InResponseTo = ProviderSessionState.PendingResponseState.InResponseTo;
            // An empty or null errorMessage gives a Success status; any text gives a Responder
            // status carrying that message.
            logoutResponse.Status = new Status(string.IsNullOrEmpty(errorMessage) ? "urn:oasis:names:tc:SAML:2.0:status:Success" : "urn:oasis:names:tc:SAML:2.0:status:Responder", errorMessage);

            // As for requests, the XML is signed only when the binding is not Redirect.
            if (m_config.Partner.SignLogoutResponse && m_config.Partner.SingleLogoutServiceBinding != HttpRedirectBinding)
            {
                X509Certificate2 certificate = GetLocalProviderSignatureCertificates()[0];
                logoutResponse.Sign(SamlHelper.GetAsymmetricAlgorithm(certificate), certificate, null, m_config.Partner.DigestMethod, m_config.Partner.SignatureMethod);
            }

            return logoutResponse;
        }

        //sends a logout request to the current partner provider
        internal void SendLogoutRequest(HttpResponse response, LogoutRequest logoutRequest, string relayState)
        {
            string url = m_config.Partner.SingleLogoutServiceUrl;
            if (string.IsNullOrEmpty(url))
                throw new EasySamlConfigurationException(string.Format("A logout URL must be configured for partner provider {0}.", m_config.Partner.Name));

            // The same args object, holding "relayState" and "url", is passed to both Sending and
            // Sent; the URL is already held in a local, so handlers that edit these entries do not
            // change where the message goes.
            IDictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["relayState"] = relayState;
            parameters["url"] = url;
            SamlProviderEventArgs args = new SamlProviderEventArgs(logoutRequest, parameters);
            OnSending(args);

            string binding = m_config.Partner.SingleLogoutServiceBinding;
            // Any binding other than Redirect or POST throws after Sending has fired, so Sent is
            // not raised for it.
            if (binding == HttpRedirectBinding)
            {
                AsymmetricAlgorithm signingKey = null;
                if (m_config.Partner.SignLogoutRequest)
                    signingKey = SamlHelper.GetAsymmetricAlgorithm(GetLocalProviderSignatureCertificates()[0]);

                logoutRequest.Redirect(response, url, relayState, signingKey);
            }
            else if (binding == HttpPostBinding)
                logoutRequest.SendHttpPost(response, url, relayState);
            else
                throw new EasySamlConfigurationException(string.Format("Invalid logout binding type {0}.", m_config.Partner.SingleLogoutServiceBinding));

            OnSent(args);
        }

        //sends a logout response to the current partner provider
        internal void SendLogoutResponse(HttpResponse response, LogoutResponse logoutResponse, string relayState)
        {
            string url;
            if (string.IsNullOrEmpty(m_config.Partner.SingleLogoutServiceResponseUrl))
                url = m_config.Partner.SingleLogoutServiceUrl;
            else
                url = m_config.Partner.SingleLogoutServiceResponseUrl;

            if (string.IsNullOrEmpty(url))
                throw new EasySamlConfigurationException(string.Format("A logout URL has not been configured for partner provider {0}.", m_config.Partner.Name));

            string binding = m_config.Partner.SingleLogoutServiceBinding;

            IDictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["relayState"] = relayState;
            parameters["url"] = url;
            SamlProviderEventArgs args = new SamlProviderEventArgs(logoutResponse, parameters);
            OnSending(args);

            if (binding == HttpRedirectBinding)
            {
                AsymmetricAlgorithm signingKey = null;
                if (m_config.Partner.SignLogoutResponse)
                    signingKey = SamlHelper.GetAsymmetricAlgorithm(GetLocalProviderSignatureCertificates()[0]);

                // Unlike the request redirect, the response redirect also passes the partner's
                // signature method.
                logoutResponse.Redirect(response, url, relayState, signingKey, m_config.Partner.SignatureMethod);
            }
            else if (binding == HttpPostBinding)
                logoutResponse.SendHttpPost(response, url, relayState);
            else
                throw new EasySamlConfigurationException(string.Format("The logout binding type {0} is invalid.", m_config.Partner.SingleLogoutServiceBinding));

            OnSent(args);
        }

        //receives a logout request or a logout response
        internal void ReceiveLogoutMessage(HttpRequest request, out LogoutRequest logoutRequest, out LogoutResponse logoutResponse, out string relayState, out string partnerName, out string userName, out bool isRequest)
        {
            // Neither value is assigned again below, so both are always null on return.
            partnerName = null;
            userName = null;

            IDictionary<string, object> parameters = new Dictionary<string, object>();
            // Receiving fires before the message is parsed, so its args carry no message and an
            // empty parameter set.
            SamlProviderEventArgs args = new SamlProviderEventArgs(null, parameters);
            OnReceiving(args);

            SamlMessageUtil.CreateLogoutMessage(request, out logoutResponse, out logoutRequest, null);

            OnReceived(args);

            // The relay state is read from whichever message was parsed; when no request was
            // produced it comes from the response.
            isRequest = logoutRequest != null;
            relayState = isRequest ? logoutRequest.RelayState : logoutResponse.RelayState;
        }

        private void ValidateLogoutResponse(HttpRequest request, LogoutResponse logoutResponse, string partnerName, string relayState)
        {
        }

        private void ValidateLogoutRequest(HttpRequest request, LogoutRequest logoutRequest, string partnerName, string relayState)
        {
        }

        //processes a received logout request
        internal void ProcessLogoutRequest(HttpRequest request, LogoutRequest logoutRequest, string partnerName, string relayState, out string reason)
        {
            ValidateLogoutRequest(request, logoutRequest, partnerName, relayState);

            // Without a pending exchange a new logout entry is created; otherwise the existing
            // entry keeps its action and partner and only its InResponseTo is replaced with this
            // request's Id.
            if (ProviderSessionState.PendingResponseState == null)
                ProviderSessionState.PendingResponseState = new PendingResponseState(PendingResponseAction.Logout, m_config.Partner.Name, null, logoutRequest.Id, null);
            else
                ProviderSessionState.PendingResponseState.InResponseTo = logoutRequest.Id;
            // The caller receives the partner's stated reason and can then build the reply with
            // CreateLogoutResponse.
            reason = logoutRequest.Reason;
        }

        //processes a received logout response
        internal void ProcessLogoutResponse(HttpRequest request, LogoutResponse logoutResponse, string partnerName, string relayState)
        {
            ValidateLogoutResponse(request, logoutResponse, partnerName, relayState);

            // A response is expected only after this provider sent a logout request; if none is
            // pending, the partner setting decides between throwing and logging at Info level, and
            // the InResponseTo check is then skipped.
            if (ProviderSessionState.PendingResponseState == null || ProviderSessionState.PendingResponseState.Action != PendingResponseAction.Logout)
            {
                string message = "A logout response was unexpectedly received.";
                if (!m_config.Partner.DisablePendingLogoutCheck)
                    throw new EasySamlException(message);

                SamlTrace.Log(LogLevel.Info, message);
            }
            else
                ValidateInResponseTo(logoutResponse.InResponseTo);
        }

        //ensures that the received message answers the pending request
        internal void ValidateInResponseTo(string inResponseTo)
        {
            // Expects PendingResponseState to be set; ProcessLogoutResponse only calls this when
            // it is.
            if (m_config.Partner.Name != ProviderSessionState.PendingResponseState.PartnerName)
            {
                string issuerMessage = string.Format("The SAML message issuer {0} does not match the expected issuer {1}.", m_config.Partner.Name, ProviderSessionState.PendingResponseState.PartnerName);
                // With DisableInResponseToCheck set, each of the three checks logs a warning and
                // returns, so the later checks are skipped.
                if (m_config.Partner.DisableInResponseToCheck)
                {
                    SamlTrace.Log(LogLevel.Warning, issuerMessage);
                    return;
                }

                throw new EasySamlException(issuerMessage);
            }

            if (string.IsNullOrEmpty(inResponseTo))
            {
                string missingMessage = "InResponseTo attribute not found in the SAML message.";
                if (m_config.Partner.DisableInResponseToCheck)
                {
                    SamlTrace.Log(LogLevel.Warning, missingMessage);
                    return;
                }

                throw new EasySamlException(missingMessage);
            }

            // For example, a pending Id "_a1" against an incoming "_b2" fails here and throws
            // unless the check is disabled.
            if (inResponseTo == ProviderSessionState.PendingResponseState.InResponseTo)
                return;

            string message = string.Format("The SAML message InResponseTo {0} doesn't match the expected InResponseTo {1}.", inResponseTo, ProviderSessionState.PendingResponseState.InResponseTo);
            if (m_config.Partner.DisableInResponseToCheck)
            {
                SamlTrace.Log(LogLevel.Warning, message);
                return;
            }

            throw new EasySamlException(message);
        }
    }
}
