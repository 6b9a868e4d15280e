namespace ComponentPro.Saml2.EasySaml
{
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography;
    using System.Security.Cryptography.Xml;
    using System.Security.Cryptography.X509Certificates;
    using ComponentPro.Saml;
    using ComponentPro.Saml.Diagnostics;
    using ComponentPro.Saml2.EasySaml.Configuration;
    using Microsoft.AspNetCore.Http;

    /// <summary>
    /// This is a .NET component that helps ASP.NET applications to implement the service provider role of the Security Assertion Markup Language (SAML) 2.0 Web Browser single sign-on (SSO) and single log-out (SLO) profiles. This implementation follows the SAML Web Browser SSO Profile V1.0 Errata draft and SAML Approved Errata and the SAML Conformance Requirements.
    /// </summary>
    public class SamlServiceProvider : SamlProvider<LocalServiceProviderConfig, PartnerIdentityProviderConfig>
    {
        private static readonly TimeSpan ClockDrift = new TimeSpan(1, 0, 0);
        private SessionState providerSessionState;
        private bool publicKeyEncryptionCertificateLookup;
        private IList<X509Certificate2> localEncryptionCertificates;
        private PartnerIdentityProviderConfig localEncryptionCertificatesPartner;

        internal SamlServiceProvider(SamlManager manager)
            : base(manager)
        {
        }

        /// <summary>
        /// Gets the session state for the provider.
        /// </summary>
        internal override ProviderSessionState ProviderSessionState
        {
            get
            {
                return this.providerSessionState;
            }
        }
        private void LoadSessionState(HttpContext httpContext)
        {
            this.providerSessionState = null;
            if (this.Manager.Session != null)
            {
                this.providerSessionState = this.Manager.Session.Load<SessionState>(httpContext);
            }

            if (this.providerSessionState == null)
            {
                this.providerSessionState = new SessionState();
            }
        }

        /// <summary>
        /// Initiates a SAML 2.0 Single Logout (SLO) profile. The local service provider sends a LogoutRequest message directly to the partner identity provider.
        /// </summary>
        /// <param name="httpContext">An HttpContext object.</param>
        /// <param name="logoutReason">A reason for logging out. If not provided then a default value will be specified.</param>
        /// <param name="relayState">An opaque string up to 80 bytes in length, whose value should be preserved by the partner identity provider and returned with the LogoutResponse message.</param>
        /// <param name="partnerIdP">An entity ID of the partner identity provider. If not specified and there is only one partner identity provider in the configuration then that partner identity provider will be selected. If not specified and there are multiple identity provides in the configuration then an EasySamlException will be thrown.</param>
        public virtual void InitiateSingleLogOut(HttpContext httpContext, string logoutReason, string relayState, string partnerIdP)
        {
            this.LoadSessionState(httpContext);
            this.LogSessionState(httpContext);
            if (this.providerSessionState.PendingResponseState != null)
            {
                SamlTrace.Log(LogLevel.Info, "The pending SAML action is being overridden.");
            }
            // if no partner specified then use the only partner if only one partner available
            if (string.IsNullOrEmpty(partnerIdP) && this.providerSessionState.SSOSessions.Count == 1)
            {
                var ssoEnumerator = this.providerSessionState.SSOSessions.Values.GetEnumerator();
                ssoEnumerator.MoveNext();
                partnerIdP = ssoEnumerator.Current.PartnerName;
            }
            this.Config.Partner = this.GetPartnerIdentityProvider(partnerIdP);
            partnerIdP = this.Config.Partner.Name;

            if (this.Config.Partner.DisableOutboundLogout)
            {
                throw new EasySamlException(string.Format("The partner identity provider {0} does not allow logout.", partnerIdP));
            }
            var logoutMessage = this.CreateLogoutRequest(logoutReason);
            this.SendLogoutRequestDirect(httpContext.Response, logoutMessage, relayState);
            this.providerSessionState.SSOSessions.Remove(this.Config.Partner.Name);
            this.SaveSessionState(httpContext);
            this.LogSessionState(httpContext);
        }

        private void BeforeReceive(Schema.LogoutRequest logoutRequest, Schema.LogoutResponse logoutResponse)
        {
        }

        /// <summary>
        /// Receives a SingleLogOutRequest or SingleLogOutResponse message in the SAML 2.0 Single Logout profile.
        /// </summary>
        /// <param name="httpContext">An HttpContext object.</param>
        /// <param name="isRequest">When this method returns, contains true if the received message is a SingleLogOutRequest; otherwise contains false if the received message is SingleLogOutResponse. This parameter is passed uninitialized.</param>
        /// <param name="logoutReason">When this method returns, contains a reason for logging out if the received message is a SingleLogOutRequest. This parameter is passed uninitialized.</param>
        /// <param name="partnerIdP">When this method returns, contains the name of the partner identity provider who initates the logout. This parameter is passed uninitialized.</param>
        /// <param name="relayState">When this method returns, contains an opaque state passed from the service provider in the received SingleLogOutRequest or SingleLogOutResponse. This parameter is passed uninitialized.</param>
        public virtual void ReceiveSingleLogOut(HttpContext httpContext, out bool isRequest, out string logoutReason, out string partnerIdP, out string relayState)
        {
            this.LoadSessionState(httpContext);
            this.LogSessionState(httpContext);

            isRequest = false;

            // note local session should be cleaned up regardless whether SSO succeeds.
            try
            {
                var request = httpContext.Request;
                Schema.LogoutRequest logoutRequest;
                Schema.LogoutResponse logoutResponse;
                string requestBasicSignature = null;
                string requestXmlSignatureElement = null;

                this.ParseLogoutRequestResponse(
                    request, out logoutRequest, out logoutResponse, out relayState, out requestBasicSignature, out requestXmlSignatureElement, out isRequest);

                this.BeforeReceive(logoutRequest, logoutResponse);

                partnerIdP = isRequest ?
                    logoutRequest.Issuer.NameIdentifier :
                    logoutResponse.Issuer.NameIdentifier;
                this.Config.Partner = this.GetPartnerIdentityProvider(partnerIdP);

                logoutReason = null;
                if (isRequest)
                {
                    if (this.Config.Partner.DisableInboundLogout)
                    {
                        throw new EasySamlException(string.Format("The partner identity provider {0} does not allow logout.", partnerIdP));
                    }
                    this.providerSessionState.PendingResponseState =
                        new ProviderSessionState.LogoutInfo(ProviderSessionState.Actions.Logout, partnerIdP, relayState, null, null);
                    this.AfterReceiveLogoutRequest(request, logoutRequest, requestBasicSignature, requestXmlSignatureElement, out logoutReason);
                    this.providerSessionState.SSOSessions.Remove(this.Config.Partner.Name);
                    relayState = null;
                }
                else
                {
                    this.AfterReceiveLogoutResponse(request, logoutResponse, requestBasicSignature, requestXmlSignatureElement);
                }
            }
            finally
            {
                if (!isRequest)
                {
                    this.providerSessionState.PendingResponseState = null;
                }
            }

            this.SaveSessionState(httpContext);
            this.LogSessionState(httpContext);
        }

        /// <summary>
        /// Sends a SingleLogOutResponse to the partner identity provider. This message notifies the partner identity provider whether the logout initiated from the partner identity provider succeeds or not .
        /// </summary>
        /// <param name="httpContext">An HttpContext object.</param>
        /// <param name="errorMessage">Detailed error messages. If specified, the SingleLogOutResponse to be sent will indicate failure.</param>
        public virtual void SendSingleLogOutResponse(
            HttpContext httpContext, string errorMessage)
        {
            this.LogSessionState(httpContext);
            try
            {
                if (this.providerSessionState.PendingResponseState == null)
                {
                    throw new EasySamlException("No pending identity provider logout request.");
                }
                this.Config.Partner = this.GetPartnerIdentityProvider(this.providerSessionState.PendingResponseState.PartnerName);

                var logoutMessage = this.CreateLogoutResponse(errorMessage);

                this.SendLogoutResponseDirect(httpContext.Response, logoutMessage, this.providerSessionState.PendingResponseState.RelayState);
            }
            finally
            {
                this.providerSessionState.PendingResponseState = null;
            }
            this.SaveSessionState(httpContext);
            this.LogSessionState(httpContext);
        }

        /// <summary>
        /// Returns whether there is at least one IDP to which SLO messages can be sent. The current authenticated user must be an SSO user.
        /// </summary>
        /// <param name="httpContext">An HttpContext object.</param>
        /// <returns>Whether there is at least one IDP to which SLO messages can be sent.</returns>
        public virtual bool CanSlo(HttpContext httpContext)
        {
            this.LoadSessionState(httpContext);
            this.LogSessionState(httpContext);

            bool sloIdpExists = this.providerSessionState.SSOSessions.Count > 0;

            if (sloIdpExists)
            {
                sloIdpExists = false;
                foreach (string partnerName in this.providerSessionState.SSOSessions.Keys)
                {
                    var partnerConfig = this.GetPartnerIdentityProvider(partnerName);
                    if (!partnerConfig.DisableOutboundLogout &&
                        !string.IsNullOrEmpty(partnerConfig.SingleLogoutServiceUrl))
                    {
                        sloIdpExists = true;
                        break;
                    }
                }
            }
            return sloIdpExists;
        }

        /// <summary>
        /// Returns whether there is an IDP to which SLO messages can be sent. The current authenticated user must be an SSO user.
        /// </summary>
        /// <param name="httpContext">An HttpContext object.</param>
        /// <param name="partnerIdP">An alias or entity ID of the partner identity provider.</param>
        /// <returns>Whether there is an IDP to which SLO messages can be sent.</returns>
        public bool CanSlo(HttpContext httpContext, string partnerIdP)
        {
            this.LoadSessionState(httpContext);
            this.LogSessionState(httpContext);

            bool result = this.providerSessionState.SSOSessions.ContainsKey(partnerIdP);

            if (result)
            {
                PartnerIdentityProviderConfig partnerConfig = this.GetPartnerIdentityProvider(partnerIdP);
                result = !partnerConfig.DisableOutboundLogout && !string.IsNullOrEmpty(partnerConfig.SingleLogoutServiceUrl);
            }
            return result;
        }
        private void LogSessionState(HttpContext httpContext)
        {
            if (SamlTrace.LogLevel < LogLevel.Info)
            {
                return;
            }
            ISessionManager sessionManager = this.Manager.Session;
            string id = null;
            if (sessionManager != null)
            {
                id = sessionManager.GetId(httpContext);
            }
            this.providerSessionState.Log(id);
        }

        /// <summary>
        /// Creates an AuthnRequest.
        /// </summary>
        /// <param name="httpContext">An HttpContext object that contains information about the current HTTP request.</param>
        /// <param name="authnRequestSettings">Settings used for customizing authentication requests. If not specified then default settings will be used.</param>
        /// <param name="assertionConsumerServiceUrl">The allowable URL of the service provider where to redirect the user agent with the authentication results from the partner identity provider server. If not specified then the AssertionConsumerServiceUrl property of the service provider configuration will be used.</param>
        /// <param name="singleSignOnServiceUrl">Single sign-on service URL of the partner identity provider. If not specified then the SingleSignOnServiceUrl property of the partner identity provider configuration will be used.</param>
        /// <returns>The created AuthnRequest.</returns>
        private Schema.AuthnRequest CreateAuthnRequest(
            HttpContext httpContext, AuhtnRequestSettings authnRequestSettings, string assertionConsumerServiceUrl, string singleSignOnServiceUrl)
        {
            bool forceAuthn = this.Config.Partner.ForceAuthn;
            bool isPassive = false;
            bool allowCreate = true;
            string providerName = this.Config.Partner.ProviderName;
            string spNameQualifier = null;
            if (authnRequestSettings != null)
            {
                forceAuthn = authnRequestSettings.ForceAuthn;
                isPassive = authnRequestSettings.IsPassive;
                allowCreate = authnRequestSettings.AllowCreate;
                if (authnRequestSettings.ProviderName != null)
                {
                    providerName = authnRequestSettings.ProviderName;
                }
                spNameQualifier = authnRequestSettings.SPNameQualifier;
            }

            var authnRequest = new Schema.AuthnRequest();
            if (string.IsNullOrEmpty(singleSignOnServiceUrl))
            {
                singleSignOnServiceUrl = this.Config.Partner.SingleSignOnServiceUrl;
            }
            authnRequest.ForceAuthn = forceAuthn;
            authnRequest.IsPassive = isPassive;
            authnRequest.Destination = singleSignOnServiceUrl;
            authnRequest.Issuer = new Schema.Issuer(this.Config.Local.Name, null, null, this.Config.Partner.IssuerFormat, null);
            authnRequest.NameIdPolicy = new Schema.NameIdPolicy(
                this.Config.Partner.NameIDFormat,
                spNameQualifier,
                allowCreate);
            authnRequest.ProtocolBinding = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST";
            authnRequest.ProviderName = providerName;
            if (string.IsNullOrEmpty(assertionConsumerServiceUrl))
            {
                assertionConsumerServiceUrl = this.Config.Local.AssertionConsumerServiceUrl;
                if (!string.IsNullOrEmpty(assertionConsumerServiceUrl))
                {
                    authnRequest.AssertionConsumerServiceUrl = SamlUtility.MakeAbsoluteUrl(httpContext.Request, assertionConsumerServiceUrl);
                }
            }
            else
            {
                authnRequest.AssertionConsumerServiceUrl = assertionConsumerServiceUrl;
            }

            IList<string> requestedAuthnContexts = new List<string>();
            string requestedAuthnContextComparison = null;
            if (authnRequestSettings != null)
            {
                requestedAuthnContexts = authnRequestSettings.RequestedAuthnContexts;
                requestedAuthnContextComparison = authnRequestSettings.RequestedAuthnContextComparison;
            }
            if (requestedAuthnContexts.Count == 0 && !string.IsNullOrEmpty(this.Config.Partner.AuthnContext))
            {
                requestedAuthnContexts.Add(this.Config.Partner.AuthnContext);
            }
            if (string.IsNullOrEmpty(requestedAuthnContextComparison))
            {
                requestedAuthnContextComparison = this.Config.Partner.AuthnContextComparison;
            }

            if (requestedAuthnContexts.Count > 0)
            {
                var requestedAuthnContext = new Schema.RequestedAuthnContext();
                if (!string.IsNullOrEmpty(requestedAuthnContextComparison))
                {
                    requestedAuthnContext.Comparison = requestedAuthnContextComparison;
                }
                foreach (string authnContextClassRef in requestedAuthnContexts)
                {
                    requestedAuthnContext.AuthenticationContexts.Add(new Schema.AuthnContextClassRef(authnContextClassRef));
                }
                authnRequest.RequestedAuthnContext = requestedAuthnContext;
            }
            if (authnRequestSettings != null && authnRequestSettings.TrustedIdentityProviders != null && authnRequestSettings.TrustedIdentityProviders.Count > 0)
            {
                authnRequest.Scoping = new Schema.Scoping();
                authnRequest.Scoping.IdpList = new Schema.IdpList();
                foreach (var idp in authnRequestSettings.TrustedIdentityProviders)
                {
                    var idpEntry = new Schema.IdpEntry();
                    idpEntry.ProviderId = idp.Id;
                    idpEntry.Name = idp.Name;
                    authnRequest.Scoping.IdpList.IdpEntries.Add(idpEntry);
                }
            }
            this.providerSessionState.PendingResponseState =
                new ProviderSessionState.LogoutInfo(ProviderSessionState.Actions.SingleSignOn, this.Config.Partner.Name, null, authnRequest.Id, null);
            if (this.Config.Partner.SingleSignOnServiceBinding != "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect" && this.Config.Partner.SignAuthnRequest)
            {
                var signingCertificate = this.GetLocalProviderSignatureCertificates()[0];
                authnRequest.Sign(SamlUtility.GetCertificatePrivateKey(signingCertificate), signingCertificate, null, this.Config.Partner.DigestMethod, this.Config.Partner.SignatureMethod);
            }
            return authnRequest;
        }

        /// <summary>
        /// Initiates a SAML 2.0 Single SignOn (SSO) profile. The local service provider sends an AuthnRequest message indirectly through the user agent to the partner identity provider.
        /// </summary>
        /// <param name="httpContext">An HttpContext object that contains information about the current HTTP request.</param>
        /// <param name="relayState">An opaque string up to 80 bytes in length, whose value should be preserved by the partner identity provider and returned with the Response message.</param>
        /// <param name="partnerIdP">An alias or entity ID of the partner identity provider. If not specified then the first partner identity provider in the configuration will be selected.</param>
        /// <param name="auhtnRequestSettings">Settings used for customizing authentication requests. If not specified then default settings will be used.</param>
        /// <param name="assertionConsumerServiceUrl">The allowable URL of the service provider where to redirect the user agent with the authentication results from the partner identity provider server. If not specified then the AssertionConsumerServiceUrl property of the service provider configuration will be used.</param>
        /// <param name="singleSignOnServiceUrl">Single sign-on service URL of the partner identity provider. If not specified then the SingleSignOnServiceUrl property of the partner identity provider configuration will be used.</param>
        public virtual void InitiateSingleSignOn(
            HttpContext httpContext, string relayState, string partnerIdP, AuhtnRequestSettings auhtnRequestSettings, string assertionConsumerServiceUrl, string singleSignOnServiceUrl)
        {
            this.LoadSessionState(httpContext);
            this.LogSessionState(httpContext);

            this.Config.Partner = this.GetPartnerIdentityProvider(partnerIdP);
            partnerIdP = this.Config.Partner.Name;

            var authnRequest = this.CreateAuthnRequest(
                httpContext, auhtnRequestSettings, assertionConsumerServiceUrl, singleSignOnServiceUrl);

            this.SendAuthnRequest(httpContext.Response, authnRequest, relayState, singleSignOnServiceUrl);
            this.SaveSessionState(httpContext);
            this.LogSessionState(httpContext);
        }

        /// <summary>
        /// Sends an AuthnRequest to the partner identify provider to initiate a SAML 2.0 Single SignOn (AuthnRequest/{Authn}Response) profile.
        /// </summary>
        /// <param name="httpResponse">An HttpResponse object.</param>
        /// <param name="request">SAML AuthnRequest.</param>
        /// <param name="relayState">An opaque state string.</param>
        /// <param name="targetSingleSignOnServiceUrl">A single sign-on service URL of the partner identity provider. It takes precedence over SingleSignOnServiceUrl of PartnerIdentityProviderConfig.</param>
        private void SendAuthnRequest(
            HttpResponse httpResponse, Schema.AuthnRequest request, string relayState, string targetSingleSignOnServiceUrl)
        {
            if (string.IsNullOrEmpty(targetSingleSignOnServiceUrl))
            {
                targetSingleSignOnServiceUrl = this.Config.Partner.SingleSignOnServiceUrl;
            }
            if (string.IsNullOrEmpty(targetSingleSignOnServiceUrl))
            {
                throw new EasySamlConfigurationException("A Single Sign On service URL for the partner identity provider must be configured.");
            }
            string binding = this.Config.Partner.SingleSignOnServiceBinding;
            if (binding == "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect")
            {
                System.Security.Cryptography.AsymmetricAlgorithm key = null;
                if (this.Config.Partner.SignAuthnRequest)
                {
                    key = SamlUtility.GetCertificatePrivateKey(this.GetLocalProviderSignatureCertificates()[0]);
                }
                request.Redirect(
                    httpResponse, targetSingleSignOnServiceUrl, relayState, key, this.Config.Partner.SignatureMethod);
            }
            else if (binding == "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST")
            {
                request.SendHttpPost(httpResponse, targetSingleSignOnServiceUrl, relayState);
            }
            else
            {
                throw new EasySamlConfigurationException(string.Format("Invalid SSO binding type {0}.", this.Config.Partner.SingleSignOnServiceBinding));
            }
        }

        private void SaveSessionState(HttpContext httpContext)
        {
            if (this.providerSessionState == null)
            {
                return;
            }
            ISessionManager sessionManager = this.Manager.Session;
            if (sessionManager == null)
            {
                return;
            }
            sessionManager.Save(httpContext, this.providerSessionState);
        }

        private void BeforeReceive(Schema.Response response)
        {
        }

        /// <summary>
        /// Receives a SingleSignOnRequest in the SAML 2.0 Single SignOn (AuthnRequest/{Authn}Response) profile.
        /// </summary>
        /// <param name="httpContext">An HttpContext object that contains information about the current HTTP request.</param>
        /// <param name="partnerIdP">When this method returns, contains an alias of the partner identity provider. This parameter is passed uninitialized.</param>
        /// <param name="authnContext">When this method returns, contains the SAML authentication context. This parameter is passed uninitialized.</param>
        /// <param name="userName">When this method returns, contains the user's user name. This parameter is passed uninitialized.</param>
        /// <param name="attributes">When this method returns, contains a dictionary of user attributes. It may be set to null and in that case the user attributes are not available. This parameter is passed uninitialized.</param>
        /// <returns>The received SAML response.</returns>
        public virtual Saml2.Schema.Response ReceiveSingleSignOnRequest(
            HttpContext httpContext, out string partnerIdP, out string authnContext, out string userName, out IDictionary<string, string> attributes)
        {
            Saml2.Schema.Attribute[] attributeArray;
            Saml2.Schema.Response response = this.ReceiveSingleSignOnRequest(httpContext, out partnerIdP, out authnContext, out userName, out attributeArray);
            attributes = this.ConvertAttributes(attributeArray);
            return response;
        }
        private IDictionary<string, string> ConvertAttributes(Saml2.Schema.Attribute[] attributes)
        {
            if (attributes == null || attributes.Length == 0)
            {
                return null;
            }
            IDictionary<string, string> result = new Dictionary<string, string>();
            for (int i = 0; i < attributes.Length; i++)
            {
                Saml2.Schema.Attribute attribute = attributes[i];
                string name = attribute.Name;
                string value = null;
                if (attribute.Values.Count > 0)
                {
                    if (attribute.Values[0].Data != null)
                    {
                        value = attribute.Values[0].Data.ToString();
                    }
                }
                result[name] = value;
            }
            return result;
        }
        /// <summary>
        /// Receives a SingleSignOnRequest in the SAML 2.0 Single SignOn (AuthnRequest/{Authn}Response) profile.
        /// </summary>
        /// <param name="httpContext">An HttpContext object that contains information about the current HTTP request.</param>
        /// <param name="partnerIdP">When this method returns, contains an alias of the partner identity provider. This parameter is passed uninitialized.</param>
        /// <param name="authnContext">When this method returns, contains the SAML authentication context. This parameter is passed uninitialized.</param>
        /// <param name="userName">When this method returns, contains the user's user name. This parameter is passed uninitialized.</param>
        /// <param name="attributes">When this method returns, contains the user attributes. It may be set to null and in that case the user attributes are not available. This parameter is passed uninitialized.</param>
        /// <returns>The received SAML response.</returns>
        public virtual Saml2.Schema.Response ReceiveSingleSignOnRequest(
            HttpContext httpContext, out string partnerIdP, out string authnContext, out string userName, out Saml2.Schema.Attribute[] attributes)
        {
            this.LoadSessionState(httpContext);
            this.LogSessionState(httpContext);

            bool isPostRequest;
            var eventArgData = new Dictionary<string, object>();
            var eventArgs = new SamlProviderEventArgs(null, eventArgData);
            this.OnReceiving(eventArgs);
            Saml2.Schema.Response response;
            try
            {
                response = Saml2.Schema.Response.Create(httpContext.Request);
                partnerIdP = response.Issuer.NameIdentifier;
                this.Config.Partner = this.GetPartnerIdentityProvider(partnerIdP);

                this.ProcessSsoResponse(
                    httpContext, response, out isPostRequest, out authnContext, out userName, out attributes);
            }
            finally
            {
                this.providerSessionState.PendingResponseState = null;
            }

            this.SaveSessionState(httpContext);
            this.LogSessionState(httpContext);

            this.OnReceived(eventArgs);
            return response;
        }

        /// <summary>
        /// Process an SSO response.
        /// </summary>
        /// <param name="httpContext">The current HttpContext.</param>
        /// <param name="response">A SAML response.</param>
        /// <param name="isPostRequest">Whether the response is in reply to a request.</param>
        /// <param name="authnContext">Returns the SAML authentication context.</param>
        /// <param name="userName">Returns the user's user name.</param>
        /// <param name="attributes">Returns the SAML user attributes.</param>
        private void ProcessSsoResponse(
            HttpContext httpContext, Schema.Response response, out bool isPostRequest, out string authnContext, out string userName, out Schema.Attribute[] attributes)
        {
            userName = null;
            attributes = null;

            this.BeforeReceive(response);

            this.AfterReceive(httpContext, response, this.Config.Local.AssertionConsumerServiceUrl);
            string inResponseTo = response.InResponseTo;
            isPostRequest = !string.IsNullOrEmpty(inResponseTo);
            // validation of InResponse happens before the status code check because error messages can also be in response to requests
            if (this.providerSessionState.PendingResponseState != null &&
                this.providerSessionState.PendingResponseState.Action == ProviderSessionState.Actions.SingleSignOn)
            {
                if (isPostRequest || !this.Config.Partner.OverridePendingAuthnRequest)
                {
                    this.CheckInResponseTo(inResponseTo);
                }
            }
            if (!response.IsSuccess())
            {
                string message = string.Empty;
                if (response.Status != null)
                {
                    message = response.Status.ToString();
                }
                throw new EasySamlException(
                    string.Format("Received error SAML response status '{0}'. {1}", response.Status, message));
            }

            var assertion = this.RetrieveAssertion(response);
            this.ProcessSsoAssertion(assertion, out authnContext, out userName, out attributes);
        }

        private string RetrieveAuthnContext(Assertion assertion)
        {
            foreach (var authnStatement in assertion.AuthenticationStatements)
            {
                if (authnStatement.AuthnContext != null && authnStatement.AuthnContext.AuthnContextClassRef != null &&
                    !string.IsNullOrEmpty(authnStatement.AuthnContext.AuthnContextClassRef.Uri))
                {
                    return authnStatement.AuthnContext.AuthnContextClassRef.Uri;
                }
            }
            return null;
        }

        private void BeforeReceive(Assertion assertion)
        {
        }

        /// <summary>
        /// Process a SAML assertion.
        /// </summary>
        /// <param name="assertion">A SAML assertion.</param>
        /// <param name="authnContext">Returns the SAML authentication context.</param>
        /// <param name="userName">Returns the user's user name.</param>
        /// <param name="attributes">Returns the SAML user attributes.</param>
        private void ProcessSsoAssertion(Assertion assertion, out string authnContext, out string userName, out Schema.Attribute[] attributes)
        {
            this.BeforeReceive(assertion);

            authnContext = this.RetrieveAuthnContext(assertion);

            userName = assertion.NameIdentifier;

            attributes = null;
            var attributes2 = new List<Schema.Attribute>();
            foreach (var attributeStatement in assertion.AttributeStatements)
            {
                foreach (var attribute in attributeStatement.UnencryptedAttributes)
                {
                    attributes2.Add(attribute);
                }
            }
            if (attributes2.Count > 0)
            {
                attributes = attributes2.ToArray();
            }
            this.AfterReceive(assertion);
        }
        /// <summary>
        /// Decrypts an assertion.
        /// </summary>
        /// <param name="assertion">An assertion object.</param>
        /// <returns>The decrypted assertion.</returns>
        private object DecryptAssertion(object assertion)
        {
            var encAssertion = assertion as Schema.EncryptedAssertion;
            if (this.Config.Partner.ExpectAssertionEncrypted && encAssertion == null)
            {
                throw new EasySamlException("The SAML assertion must be encrypted.");
            }
            if (encAssertion == null)
            {
                return assertion;
            }
            var localCertificates = this.GetLocalEncryptionCertificates();
            var keyEncryptionMethod = new EncryptionMethod(this.Config.Partner.KeyEncryptionMethod);
            var dataEncryptionMethod = new EncryptionMethod(this.Config.Partner.DataEncryptionMethod);
            return encAssertion.DecryptToXmlElement(SamlUtility.GetCertificatePrivateKey(localCertificates[0]), keyEncryptionMethod, dataEncryptionMethod);
        }
        /// <summary>
        /// Gets the X509 certificates used by the service provider for encryption.
        /// </summary>
        /// <returns>The X509 certificates.</returns>
        protected internal virtual IList<X509Certificate2> GetLocalEncryptionCertificates()
        {
            if (this.localEncryptionCertificates == null || this.localEncryptionCertificatesPartner != this.Config.Partner)
            {
                this.localEncryptionCertificatesPartner = this.Config.Partner;
                this.localEncryptionCertificates = new List<X509Certificate2>();
                foreach (var certificateInfo in this.Config.Partner.LocalEncryptionCertificates)
                {
                    this.localEncryptionCertificates.Add(this.Manager.GetCertificate(certificateInfo));
                }
            }
            return this.localEncryptionCertificates;
        }

        /// <summary>
        /// Retrieves the single assertion of a SAML response, decrypting it if needed.
        /// </summary>
        /// <param name="response">A SAML response.</param>
        /// <returns>The SAML assertion.</returns>
        private Assertion RetrieveAssertion(Schema.Response response)
        {
            if (response.Assertions.Count == 0)
            {
                throw new EasySamlException("No SAML assertion found in the SAML response.");
            }
            if (response.Assertions.Count > 1)
            {
                throw new EasySamlException("Multiple SAML assertions found in the SAML response.");
            }
            object assertion = response.Assertions[0];
            assertion = this.DecryptAssertion(assertion);
            this.VerifyServiceProviderCertificate(assertion);
            var assertionElement = assertion as System.Xml.XmlElement;
            if (assertionElement != null)
            {
                assertion = new Assertion(assertionElement);
            }
            return (Assertion)assertion;
        }

        private void VerifyServiceProviderCertificate(object assertion)
        {
        }

        internal static bool VerifyServiceProviderCertificate(
            Assertion assertion, IList<X509Certificate2> trustedCertificates)
        {
            return true;
        }
    }
}
