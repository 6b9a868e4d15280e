using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using ComponentPro.Saml2;
using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;
using ComponentPro.Saml.Xml.Schema;
using ComponentPro.Saml2.EasySaml.Configuration;
using System.Web;

namespace ComponentPro.Saml2.EasySaml
{
	/// <summary>
	/// The SAML identity consumer.
	/// </summary>
	public class SamlServiceProvider : SamlProvider<LocalServiceProviderConfig, PartnerIdentityProviderConfig>
	{
		const string HttpPostBinding = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST";
		const string HttpRedirectBinding = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect";

		static readonly TimeSpan TimeGap = new TimeSpan(1, 0, 0);
		IList<X509Certificate2> localEncryptionCertificates;
		PartnerIdentityProviderConfig localEncryptionCertificatesPartner;
		// Provider session state 
		ProviderSessionState providerState;
		bool providerStateChanged;

		#region Handling SLO

		/// <summary>
		/// Processes the Single Sign On/Log Out requests and responses sent to the service provider.
		/// </summary>
		/// <param name="httpContext">The HTTP context.</param>
		/// <param name="isRequest">Whether the incoming message is a request; otherwise, it is a response.</param>
		/// <param name="logoutReason">The logout reason in the request if the incoming message is a request; otherwise, null.</param>
		/// <param name="partnerIdP">The partner identity provider's name.</param>
		/// <param name="relayState">The logout request's relay state. If the incoming message is a response, the relay state is set to null because the relay state is used by only SP-init logout.</param>
		/// <exception cref="EasySamlSignatureException">The SAML message signature is invalid.</exception>
		public virtual void ReceiveSingleLogOut(HttpContext httpContext, out bool isRequest, out string logoutReason,
			out string partnerIdP, out string relayState)
		{
			ReceiveSingleLogOut(new HttpContextWrapper(httpContext), out isRequest, out logoutReason, out partnerIdP, out relayState);
		}

		/// <summary>
		/// Processes the Single Sign On/Log Out requests and responses sent to the service provider.
		/// </summary>
		/// <param name="httpContext">The HTTP context.</param>
		/// <param name="isRequest">Whether the incoming message is a request; otherwise, it is a response.</param>
		/// <param name="logoutReason">The logout reason in the request if the incoming message is a request; otherwise, null.</param>
		/// <param name="partnerIdP">The partner identity provider's name.</param>
		/// <param name="relayState">The logout request's relay state. If the incoming message is a response, the relay state is set to null because the relay state is used by only SP-init logout.</param>
		/// <exception cref="EasySamlSignatureException">The SAML message signature is invalid.</exception>
		public virtual void ReceiveSingleLogOut(HttpContextBase httpContext, out bool isRequest, out string logoutReason,
			out string partnerIdP, out string relayState)
		{
			LoadProviderState(httpContext);
			LogSamlState(httpContext);

			isRequest = false;

			try
			{
				var httpRequest = httpContext.Request;
				LogoutRequest logoutRequest;
				LogoutResponse logoutResponse;
				string signature = null;
				string samlEncoding = null;

				ReceiveLogoutMessage(httpRequest, out logoutRequest, out logoutResponse, out relayState, out signature, out samlEncoding, out isRequest);
				ValidateReceivedSignature(logoutRequest, logoutResponse);

				partnerIdP = isRequest ? logoutRequest.Issuer.NameIdentifier : logoutResponse.Issuer.NameIdentifier;
				Config.Partner = GetPartnerConfig(partnerIdP);
				logoutReason = null;

				if (isRequest)
				{
					// If inbound logout is disabled, do not receive the logout from the partner provider.
					if (Config.Partner.DisableInboundLogout)
					{
						throw new EasySamlException(string.Format("The partner identity provider {0} does not allow logout.", partnerIdP));
					}

					providerState.PendingResponseState = new SSOResponsePendingState(SSOAction.Logout, partnerIdP, relayState, null, null);
					ProcessRequestMessage(httpRequest, logoutRequest, signature, samlEncoding, out logoutReason);
					// Logout successfully at the identity provider
					// Simply supports one partner logout at one time
					providerState.SSOSessions.Remove(Config.Partner.Name);
					relayState = null;
				}
				else
				{
					ProcessResponseMessage(httpRequest, logoutResponse, signature, samlEncoding);
					if (!logoutResponse.IsSuccess())
					{
						throw new EasySamlException("The logout response indicates that logout did not succeed.");
					}
				}
			}
			finally
			{
				if (!isRequest)
				{
					providerState.PendingResponseState = null;
				}
			}

			SaveProviderState(httpContext);
			LogSamlState(httpContext);
		}

		void ValidateReceivedSignature(LogoutRequest logoutRequest, LogoutResponse logoutResponse)
		{
		}

		/// <summary>
		/// Sends a logout response back to the identity provider if it initiates SLO.
		/// </summary>
		/// <param name="httpContext">The HTTP context.</param>
		/// <param name="errorMessage">The error message; otherwise, null for success.</param>
		/// <exception cref="EasySamlException">No pending identity provider logout request.</exception>
		public virtual void SendSingleLogOutResponse(HttpContext httpContext, string errorMessage)
		{
			SendSingleLogOutResponse(new HttpContextWrapper(httpContext), errorMessage);
		}

		/// <summary>
		/// Returns whether there is any SSO session to logout.
		/// </summary>
		/// <param name="httpContext">The HTTP context.</param>
		/// <returns>
		/// 	<c>true</c> if there is SSO session to logout; otherwise, <c>false</c>.
		/// </returns>
		public virtual bool CanSlo(HttpContext httpContext)
		{
			return CanSlo(new HttpContextWrapper(httpContext));
		}

		/// <summary>
		/// Returns whether there is any SSO session to logout.
		/// </summary>
		/// <param name="httpContext">The HTTP context.</param>
		/// <param name="partnerIdP">The partner identity provider's name for SP-init logout.</param>
		/// <returns>
		/// 	<c>true</c> if there is SSO session to logout; otherwise, <c>false</c>.
		/// </returns>
		public bool CanSlo(HttpContext httpContext, string partnerIdP)
		{
			return CanSlo(new HttpContextWrapper(httpContext), partnerIdP);
		}

		/// <summary>
		/// Sends a logout response back to the identity provider if it initiates SLO.
		/// </summary>
		/// <param name="httpContext">The HTTP context.</param>
		/// <param name="errorMessage">The error message; otherwise, null for success.</param>
		/// <exception cref="EasySamlException">No pending SAML request.</exception>
		public virtual void SendSingleLogOutResponse(HttpContextBase httpContext, string errorMessage)
		{
			LogSamlState(httpContext);

			try
			{
				if (providerState.PendingResponseState == null)
				{
					throw new EasySamlException("No pending identity provider logout request.");
				}

				Config.Partner = GetPartnerConfig(providerState.PendingResponseState.PartnerName);
				LogoutResponse logoutResponse = CreateLogoutResponseMessage(errorMessage);
				SendLogoutResponse(httpContext.Response, logoutResponse, providerState.PendingResponseState.RelayState);
			}
			finally
			{
				providerState.PendingResponseState = null;
			}

			SaveProviderState(httpContext);
			LogSamlState(httpContext);
		}


		/// <summary>
		/// Returns whether there is any SSO session to logout.
		/// </summary>
		/// <param name="httpContext">The HTTP context.</param>
		/// <returns>
		/// 	<c>true</c> if there is SSO session to logout; otherwise, <c>false</c>.
		/// </returns>
		public virtual bool CanSlo(HttpContextBase httpContext)
		{
			LoadProviderState(httpContext);
			LogSamlState(httpContext);

			bool flag = providerState.SSOSessions.Count > 0;
			if (flag)
			{
				flag = false;

				// Even with single SSO session, partner can disable outbound logout, so test it.
				foreach (string partnerIdP in providerState.SSOSessions.Keys)
				{
					var partnerConfig = GetPartnerConfig(partnerIdP);
					if (!partnerConfig.DisableOutboundLogout && !String.IsNullOrEmpty(partnerConfig.SingleLogoutServiceUrl))
					{
						flag = true;
						break;
					}
				}
			}
			return flag;
		}

		/// <summary>
		/// Returns whether there is any SSO session to logout for a given partner.
		/// </summary>
		/// <param name="httpContext">The HTTP context.</param>
		/// <param name="partnerIdP">The partner identity provider's name for SP-init logout.</param>
		/// <returns>
		/// 	<c>true</c> if there is SSO session to logout; otherwise, <c>false</c>.
		/// </returns>
		public bool CanSlo(HttpContextBase httpContext, string partnerIdP)
		{
			LoadProviderState(httpContext);
			LogSamlState(httpContext);

			bool flag = providerState.SSOSessions.ContainsKey(partnerIdP);
			if (flag)
			{
				// Even with single SSO session, partner can disable outbound logout, so test it.
				var partnerConfig = GetPartnerConfig(partnerIdP);
				flag = !partnerConfig.DisableOutboundLogout && !String.IsNullOrEmpty(partnerConfig.SingleLogoutServiceUrl);
			}
			return flag;
		}
		#endregion

		#region Handling SSO

		// Logs the provider session ID.
		void LogSamlState(HttpContextBase httpContext)
		{
			if (SamlTrace.LogLevel >= LogLevel.Verbose)
			{
				ISessionManager sessionManager = Manager.Session;
				string id = null;
				if (sessionManager != null)
				{
					id = sessionManager.GetId(httpContext);
				}
				providerState.LogId(id);
			}
		}

		AuthnRequest CreateAuthnRequest(HttpContextBase httpContext, AuhtnRequestSettings settings, string assertionConsumerServiceUrl, string singleSignOnServiceUrl)
		{
			// Set the default settings.
			bool isForceAuthn = Config.Partner.ForceAuthn;
			bool isPassive = false;
			bool allowCreate = true;
			string providerName = Config.Partner.ProviderName;
			string spNameQualifier = null;

			// Override the settings with user settings.
			if (settings != null)
			{
				isForceAuthn = settings.ForceAuthn;
				isPassive = settings.IsPassive;
				allowCreate = settings.AllowCreate;
				if(settings.ProviderName != null)
					providerName = settings.ProviderName;
				spNameQualifier = settings.SPNameQualifier;
			}

			AuthnRequest authnRequest = new AuthnRequest();

			if (string.IsNullOrEmpty(singleSignOnServiceUrl))
			{
				singleSignOnServiceUrl = Config.Partner.SingleSignOnServiceUrl;
			}

			authnRequest.ForceAuthn = isForceAuthn;
			authnRequest.IsPassive = isPassive;
			authnRequest.Destination = singleSignOnServiceUrl;
			authnRequest.Issuer = new Issuer(Config.Local.Name, null, null, Config.Partner.IssuerFormat, null);
			authnRequest.NameIdPolicy =
				new NameIdPolicy(Config.Partner.NameIDFormat, spNameQualifier,
								allowCreate);
			authnRequest.ProtocolBinding = HttpPostBinding;
			authnRequest.ProviderName = providerName;

			if (string.IsNullOrEmpty(assertionConsumerServiceUrl))
			{
				assertionConsumerServiceUrl = Config.Local.AssertionConsumerServiceUrl;
				if (!string.IsNullOrEmpty(assertionConsumerServiceUrl))
				{
					authnRequest.AssertionConsumerServiceUrl = SamlXmlUtil.AdaptVirtualDirectoryUrl(httpContext.Request, assertionConsumerServiceUrl);
				}
			}
			else
			{
				authnRequest.AssertionConsumerServiceUrl = assertionConsumerServiceUrl;
			}

			IList<string> authnContexts = new List<string>();
			string comparison = null;
			if (settings != null)
			{
				authnContexts = settings.RequestedAuthnContexts;
				comparison = settings.RequestedAuthnContextComparison;
			}
			if (authnContexts.Count == 0 && !String.IsNullOrEmpty(Config.Partner.AuthnContext))
			{
				authnContexts.Add(Config.Partner.AuthnContext);
			}
			if (String.IsNullOrEmpty(comparison))
			{
				comparison = Config.Partner.AuthnContextComparison;
			}
			if (authnContexts.Count > 0)
			{
				RequestedAuthnContext requestedAuthnContext = new RequestedAuthnContext();
				if (!String.IsNullOrEmpty(comparison))
				{
					requestedAuthnContext.Comparison = comparison;
				}
				foreach(string authnContext in authnContexts)
				{
					requestedAuthnContext.AuthenticationContexts.Add(new AuthnContextClassRef(authnContext));
				}
				authnRequest.RequestedAuthnContext = requestedAuthnContext;
			}

			if (settings != null && settings.TrustedIdentityProviders != null && settings.TrustedIdentityProviders.Count > 0)
			{
				authnRequest.Scoping = new Scoping();
  				authnRequest.Scoping.IdpList = new IdpList();
				foreach (TrustedIdentityProvider trusted in settings.TrustedIdentityProviders)
				{
					var idpEntry = new IdpEntry();
					idpEntry.ProviderId = trusted.Id;
					idpEntry.Name = trusted.Name;
					authnRequest.Scoping.IdpList.IdpEntries.Add(idpEntry);
				}
			}

			providerState.PendingResponseState =
				new SSOResponsePendingState(SSOAction.SingleSignOn, Config.Partner.Name, null, authnRequest.Id, null);

			// Sign the sent request using the default local certificate.
			if (Config.Partner.SingleSignOnServiceBinding != HttpRedirectBinding && Config.Partner.SignAuthnRequest)
			{
				var certificate = GetLocalProviderSignatureCertificates()[0];
				authnRequest.Sign(certificate.PrivateKey, certificate, null, Config.Partner.DigestMethod,
					Config.Partner.SignatureMethod);
			}

			return authnRequest;
		}

		/// <summary>
		/// Initiates a single sign on requests to the identity provider.
		/// </summary>
		/// <exception cref="EasySamlException">Signing an authentication request failed.</exception>
		public virtual void InitiateSingleSignOn(HttpContext httpContext, string relayState, string partnerIdP,
			AuhtnRequestSettings auhtnRequestSettings, string assertionConsumerServiceUrl, string singleSignOnServiceUrl)
		{
			InitiateSingleSignOn(new HttpContextWrapper(httpContext), relayState, partnerIdP, auhtnRequestSettings,
				assertionConsumerServiceUrl, singleSignOnServiceUrl);
		}
		
		/// <summary>
		/// Initiates a single sign on requests to the identity provider.
		/// </summary>
		/// <exception cref="EasySamlException">Signing an authentication request failed.</exception>
		public virtual void InitiateSingleSignOn(HttpContextBase httpContext, string relayState, string partnerIdP,
			AuhtnRequestSettings auhtnRequestSettings, string assertionConsumerServiceUrl, string singleSignOnServiceUrl)
		{
			LoadProviderState(httpContext);
			LogSamlState(httpContext);

			Config.Partner = GetPartnerConfig(partnerIdP);
			partnerIdP = Config.Partner.Name;

			AuthnRequest authnRequest = CreateAuthnRequest(httpContext, auhtnRequestSettings, assertionConsumerServiceUrl, singleSignOnServiceUrl);
			SendAuthenticationRequest(httpContext.Response, authnRequest, relayState, singleSignOnServiceUrl);
			
			// Authentication request is sent out successfully
			SaveProviderState(httpContext);
			LogSamlState(httpContext);
		}

		void SendAuthenticationRequest(HttpResponseBase httpResponse, AuthnRequest authnRequest, string relayState, string singleSignOnServiceUrl)
		{
			if (string.IsNullOrEmpty(singleSignOnServiceUrl))
			{
				singleSignOnServiceUrl = Config.Partner.SingleSignOnServiceUrl;
			}
			if (string.IsNullOrEmpty(singleSignOnServiceUrl))
			{
				throw new EasySamlConfigurationException(
					"A Single Sign On service URL for the partner identity provider must be configured.");
			}

			string binding = Config.Partner.SingleSignOnServiceBinding;
			if (binding == HttpRedirectBinding)
			{
				AsymmetricAlgorithm privateKey = null;
				if (Config.Partner.SignAuthnRequest)
				{
					X509Certificate2 certificate = GetLocalProviderSignatureCertificates()[0];
					privateKey = certificate.PrivateKey;
				}

				authnRequest.Redirect(httpResponse, singleSignOnServiceUrl, relayState, privateKey, Config.Partner.SignatureMethod);
			}
			else if (binding == HttpPostBinding)
			{
				authnRequest.SendHttpPost(httpResponse, singleSignOnServiceUrl, relayState);
			}
			else
			{
				throw new EasySamlConfigurationException(string.Format("Invalid SSO binding type {0}.",
					Config.Partner.SingleSignOnServiceBinding));
			}
		}

		void SaveProviderState(HttpContextBase httpContext)
		{
			if (providerState == null)
				return;

			ISessionManager sessionManager = Manager.Session;
			if (sessionManager == null)
				return;
			sessionManager.Save(httpContext, providerState);
		}

		/// <summary>
		/// Processes and verifies the single sign on response from the identity provider.
		/// </summary>
		/// <param name="httpContext">The HTTP context.</param>
		/// <param name="partnerIdP">The partner identity provider's name populated from the SAML response.</param>
		/// <param name="authnContext">The authentication method populated from the SAML response.</param>
		/// <param name="userName">The user name populated from the SAML response.</param>
		/// <param name="attributes">The SAML attributes populated from the SAML response.</param>
		/// <returns>The SAML response.</returns>
		/// <exception cref="EasySamlConfigurationException">The wrong SAML response was received.</exception>
		/// <exception cref="EasySamlException">There is no SAML assertion in the SAML response or there are multiple SAML assertions in the SAML response.</exception>
		/// <exception cref="EasySamlException">No pending authentication request.</exception>
		/// <exception cref="EasySamlException">The received SAML response message is not success.</exception>
		/// <exception cref="EasySamlException">The received SAML response message is invalid.</exception>
		/// <exception cref="EasySamlException">The received SAML assertion must be encrypted.</exception>
		/// <exception cref="EasySamlException">The recipient in the SAML assertion is invalid.</exception>
		/// <exception cref="EasySamlException">The SAML response message is not expected.</exception>
		public virtual Response ReceiveSingleSignOnRequest(HttpContext httpContext, out string partnerIdP, out string authnContext,
			out string userName, out IDictionary<string, string> attributes)
		{
			return ReceiveSingleSignOnRequest(new HttpContextWrapper(httpContext), out partnerIdP, out authnContext, out userName, out attributes);
		}

		/// <summary>
		/// Processes and verifies the single sign on response from the identity provider.
		/// </summary>
		/// <param name="httpContext">The HTTP context.</param>
		/// <param name="partnerIdP">The partner identity provider's name populated from the SAML response.</param>
		/// <param name="authnContext">The authentication method populated from the SAML response.</param>
		/// <param name="userName">The user name populated from the SAML response.</param>
		/// <param name="attributes">The SAML attributes populated from the SAML response.</param>
		/// <returns>The SAML response.</returns>
		/// <exception cref="EasySamlConfigurationException">The wrong SAML response was received.</exception>
		/// <exception cref="EasySamlException">There is no SAML assertion in the SAML response or there are multiple SAML assertions in the SAML response.</exception>
		/// <exception cref="EasySamlException">No pending authentication request.</exception>
		/// <exception cref="EasySamlException">The received SAML response message is not success.</exception>
		/// <exception cref="EasySamlException">The received SAML response message is invalid.</exception>
		/// <exception cref="EasySamlException">The received SAML assertion must be encrypted.</exception>
		/// <exception cref="EasySamlException">The recipient in the SAML assertion is invalid.</exception>
		/// <exception cref="EasySamlException">The SAML response message is not expected.</exception>
		public virtual Response ReceiveSingleSignOnRequest(HttpContextBase httpContext, out string partnerIdP, out string authnContext,
			out string userName, out IDictionary<string, string> attributes)
		{
			Attribute[] attributeArray = null;
			Response response = ReceiveSingleSignOnRequest(httpContext, out partnerIdP, out authnContext, out userName,
				out attributeArray);
			attributes = ConvertAttributeArrayToDictionary(attributeArray);
			return response;
		}

		static IDictionary<string, string> ConvertAttributeArrayToDictionary(Attribute[] attributeArray)
		{
			if (attributeArray == null || attributeArray.Length == 0)
			{
				return null;
			}
			IDictionary<string, string> dictionary = new Dictionary<string, string>();
			for (int i = 0; i < attributeArray.Length; i++)
			{
				Attribute attribute = attributeArray[i];
				string attributeName = attribute.Name;
				string attributeValue = null;
				if (attribute.Values.Count > 0 && attribute.Values[0].Data != null)
				{
					attributeValue = attribute.Values[0].Data.ToString();
				}
				dictionary[attributeName] = attributeValue;
			}
			return dictionary;
		}

		/// <summary>
		/// Processes and verifies the single sign on response from the identity provider.
		/// </summary>
		/// <param name="httpContext">The HTTP context.</param>
		/// <param name="partnerIdP">The partner identity provider's name populated from the SAML response.</param>
		/// <param name="authnContext">The authentication method populated from the SAML response.</param>
		/// <param name="userName">The user name populated from the SAML response.</param>
		/// <param name="attributes">The SAML attributes populated from the SAML response.</param>
		/// <returns>The SAML response.</returns>
		/// <exception cref="EasySamlConfigurationException">The wrong SAML response was received.</exception>
		/// <exception cref="EasySamlException">There is no SAML assertion in the SAML response or there are multiple SAML assertions in the SAML response.</exception>
		/// <exception cref="EasySamlException">No pending authentication request.</exception>
		/// <exception cref="EasySamlException">The received SAML response message is not success.</exception>
		/// <exception cref="EasySamlException">The received SAML response message is invalid.</exception>
		/// <exception cref="EasySamlException">The received SAML assertion must be encrypted.</exception>
		/// <exception cref="EasySamlException">The recipient in the SAML assertion is invalid.</exception>
		/// <exception cref="EasySamlException">The SAML response message is not expected.</exception>
		public virtual Response ReceiveSingleSignOnRequest(HttpContext httpContext, out string partnerIdP, out string authnContext,
			out string userName, out Attribute[] attributes)
		{
			return ReceiveSingleSignOnRequest(new HttpContextWrapper(httpContext), out partnerIdP, out authnContext, out userName, out attributes);
		}

		/// <summary>
		/// Processes and verifies the single sign on response from the identity provider.
		/// </summary>
		/// <param name="httpContext">The HTTP context.</param>
		/// <param name="partnerIdP">The partner identity provider's name populated from the SAML response.</param>
		/// <param name="authnContext">The authentication method populated from the SAML response.</param>
		/// <param name="userName">The user name populated from the SAML response.</param>
		/// <param name="attributes">The SAML attributes populated from the SAML response.</param>
		/// <returns>The SAML response.</returns>
		/// <exception cref="EasySamlConfigurationException">The wrong SAML response was received.</exception>
		/// <exception cref="EasySamlException">There is no SAML assertion in the SAML response or there are multiple SAML assertions in the SAML response.</exception>
		/// <exception cref="EasySamlException">No pending authentication request.</exception>
		/// <exception cref="EasySamlException">The received SAML response message is not success.</exception>
		/// <exception cref="EasySamlException">The received SAML response message is invalid.</exception>
		/// <exception cref="EasySamlException">The received SAML assertion must be encrypted.</exception>
		/// <exception cref="EasySamlException">The recipient in the SAML assertion is invalid.</exception>
		/// <exception cref="EasySamlException">The SAML response message is not expected.</exception>
		public virtual Response ReceiveSingleSignOnRequest(HttpContextBase httpContext, out string partnerIdP, out string authnContext,
			out string userName, out Attribute[] attributes)
		{
			LoadProviderState(httpContext);
			LogSamlState(httpContext);

			Response response;

			bool isSpInit;
			IDictionary<string, object> samlUserData = new Dictionary<string, object>();
			SamlProviderEventArgs e = new SamlProviderEventArgs(null, samlUserData);
			OnReceiving(e);

			try
			{
				response = Response.Create(httpContext.Request);
				partnerIdP = response.Issuer.NameIdentifier;

				Config.Partner = GetPartnerConfig(partnerIdP);

				HandleSamlResponse(httpContext, response, out isSpInit, out authnContext, out userName, out attributes);
			}
			finally
			{
				providerState.PendingResponseState = null;
			}

			SaveProviderState(httpContext);
			LogSamlState(httpContext);

			OnReceived(e);
			return response;
		}

		void ValidateResponse(Response response)
		{
			// A signed response must verify with the partner identity provider's key; an unsigned one is refused when
			// the partner is expected to sign its responses.
			if (response.IsSigned())
			{
				if (!IsSignatureValid(response))
					throw new EasySamlException("The SAML response signature cannot be verified.");
			}
			else if (Config.Partner.ExpectResponseSigned)
			{
				throw new EasySamlException("The SAML response is not signed.");
			}
		}

		bool IsSignatureValid(SignableSamlObject samlObject)
		{
			if (Config.Partner.UseEmbeddedCertificate)
				return samlObject.Validate();
			foreach (X509Certificate2 certificate in GetPartnerProviderSignatureCertificates())
			{
				if (samlObject.Validate(certificate))
					return true;
			}
			return false;
		}

		void HandleSamlResponse(HttpContextBase httpContext, Response response, out bool isSpInit,
			out string authnContext, out string userName, out Attribute[] attributes)
		{
			userName = null;
			attributes = null;
			ValidateResponse(response);
			CheckResponseDestination(httpContext, response, Config.Local.AssertionConsumerServiceUrl);

			string inResponseTo = response.InResponseTo;
			isSpInit = !string.IsNullOrEmpty(inResponseTo);
			if (providerState.PendingResponseState != null && providerState.PendingResponseState.Action == SSOAction.SingleSignOn)
			{
				// If SP-init or the pending authentication request may not be overridden,
				// the response must answer the pending authentication request.
				if (isSpInit || !Config.Partner.OverridePendingAuthnRequest)
				{
					CheckInResponseTo(inResponseTo);
				}
			}

			if (!response.IsSuccess())
			{
				string statusCodeDetail = string.Empty;
				if(response.Status != null)
					statusCodeDetail = response.Status.ToString();
				throw new EasySamlException(string.Format("Received error SAML response status '{0}'. {1}", response.Status, statusCodeDetail));
			}

			var assertion = GetSamlAssertion(response);
			GetSamlUser(assertion, out authnContext, out userName, out attributes);
		}

		string GetAuthenticationContext(Assertion assertion)
		{
			foreach (AuthnStatement authStatement in assertion.AuthenticationStatements)
			{
				if (authStatement.AuthnContext != null && authStatement.AuthnContext.AuthnContextClassRef != null &&
				 !string.IsNullOrEmpty(authStatement.AuthnContext.AuthnContextClassRef.Uri))
				{
					return authStatement.AuthnContext.AuthnContextClassRef.Uri;
				}
			}
			return null;
		}

		void ValidateSamlAssertion(Assertion assertion)
		{
			// An assertion is taken once: its ID is kept in the SAML cache.
			if (!Config.Partner.DisableAssertionReplayCheck)
			{
				string key = "EasySaml.Assertion:" + assertion.Id;
				if (SamlSettings.CacheProvider.Get(key) != null)
					throw new EasySamlException(string.Format("The SAML assertion {0} has already been received.", assertion.Id));
				SamlSettings.CacheProvider.Insert(key, assertion.Id);
			}
		}

		void ValidateSamlSubject(Assertion assertion)
		{
			if (assertion.Subject == null)
				return;
			foreach (SubjectConfirmation confirmation in assertion.Subject.SubjectConfirmations)
			{
				SubjectConfirmationData data = confirmation.SubjectConfirmationData;
				if (data == null)
					continue;
				if (!Config.Partner.DisableRecipientCheck && !string.IsNullOrEmpty(data.Recipient)
					&& !string.IsNullOrEmpty(Config.Local.AssertionConsumerServiceUrl) && data.Recipient != Config.Local.AssertionConsumerServiceUrl)
					throw new EasySamlException(string.Format("The SAML assertion recipient {0} is not the assertion consumer service {1}.", data.Recipient, Config.Local.AssertionConsumerServiceUrl));
				if (!Config.Partner.DisableTimePeriodCheck && !data.IsWithinTimePeriod(Config.Partner.ClockSkew))
					throw new EasySamlException("The SAML assertion's subject confirmation is not valid at this time.");
			}
		}

		void ValidateSamlConditions(Assertion assertion)
		{
			Conditions conditions = assertion.Conditions;
			if (conditions == null)
				return;
			if (!Config.Partner.DisableTimePeriodCheck && !conditions.IsWithinTimePeriod(Config.Partner.ClockSkew))
				throw new EasySamlException("The SAML assertion is not valid at this time.");
			if (!Config.Partner.DisableAudienceRestrictionCheck)
			{
				foreach (Condition condition in conditions.ConditionsList)
				{
					AudienceRestriction audienceRestriction = condition as AudienceRestriction;
					if (audienceRestriction == null)
						continue;
					bool found = false;
					foreach (Audience audience in audienceRestriction.Audiences)
						found |= audience.Uri == Config.Local.Name;
					if (!found)
						throw new EasySamlException(string.Format("The SAML assertion is not meant for the audience {0}.", Config.Local.Name));
				}
			}
		}
    
		void GetSamlUser(Assertion assertion, out string authnContext, out string userName, out Attribute[] attributes)
		{
			ValidateSamlAssertion(assertion);
			ValidateSamlSubject(assertion);
			ValidateSamlConditions(assertion);
			ValidateSignatureCertificate(assertion);

			authnContext = GetAuthenticationContext(assertion);
			userName = assertion.NameIdentifier;

			attributes = null;
			List<Attribute> attributeList = new List<Attribute>();
      foreach (AttributeStatement attributeStatement in assertion.AttributeStatements)
			{
			  foreach (Attribute attribute in attributeStatement.UnencryptedAttributes)
			  {
			    attributeList.Add(attribute);
			  }
			}
			if (attributeList.Count > 0)
		  {
		    attributes = attributeList.ToArray();
		  }

			SetSSOSessionUserInfo(assertion);
		}

		Assertion GetSamlAssertion(Response response)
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
			assertion = DecryptAssertion(assertion);

			ValidateSamlResponseSpecifity(assertion);

			if (assertion is XmlElement)  // decryptedAssertion will be XmlElement instead of Assertion
			{
				assertion = new Assertion((XmlElement)assertion);
			}
			return (Assertion)assertion;
		}

		void ValidateSamlResponseSpecifity(object assertion)
		{}

		object DecryptAssertion(object assertion)
		{
			EncryptedAssertion encryptedAssertion = assertion as EncryptedAssertion;
			if (Config.Partner.ExpectAssertionEncrypted && encryptedAssertion == null)
			{
				throw new EasySamlException("The SAML assertion must be encrypted.");
			}

			if (encryptedAssertion != null)
			{
				IList<X509Certificate2> decryptionCertificates = GetLocalEncryptionCertificates();
				EncryptionMethod keyEncryptionMethod = new EncryptionMethod(Config.Partner.KeyEncryptionMethod);
				EncryptionMethod dataEncryptionMethod = new EncryptionMethod(Config.Partner.DataEncryptionMethod);
				assertion = encryptedAssertion.DecryptToXmlElement(decryptionCertificates[0].PrivateKey, keyEncryptionMethod, dataEncryptionMethod);
			}
			return assertion;
		}

		/// <summary>Returns the array of local certificate private keys used to decrypt the SAML response.</summary>
		protected internal virtual IList<X509Certificate2> GetLocalEncryptionCertificates()
		{
			if (localEncryptionCertificates == null || localEncryptionCertificatesPartner != Config.Partner)
			{
				localEncryptionCertificatesPartner = Config.Partner;
				localEncryptionCertificates = new List<X509Certificate2>();
				foreach (CertificateInfo certificateInfo in Config.Partner.LocalEncryptionCertificates)
				{
					localEncryptionCertificates.Add(Manager.LoadCertificate(certificateInfo));
				}
			}
			return localEncryptionCertificates;
		}

		void ValidateSignatureCertificate(Assertion assertion)
		{
			if (assertion.IsSigned())
			{
				if (!IsSignatureValid(assertion))
					throw new EasySamlException("The SAML assertion signature cannot be verified.");
			}
			else if (Config.Partner.ExpectAssertionSigned)
			{
				throw new EasySamlException("The SAML assertion is not signed.");
			}
		}

		internal static bool ValidateSamlSubject(Assertion assertion, IList<X509Certificate2> verificationCertificates)
		{
			return true;
		}
		
		#endregion

		///<summary>Initializes a new instance of the <see cref="SamlServiceProvider" /> class.</summary>
    internal SamlServiceProvider(SamlManager manager) : base(manager)
    {
		}

		internal override LocalSessionState ProviderSessionState
		{
			get { return providerState; }
		}

		void LoadProviderState(HttpContextBase httpContext)
		{
			providerState = null;
			if (Manager.Session != null)
			{
				providerState = Manager.Session.Load<ProviderSessionState>(httpContext);
			}

			if (providerState == null) {
				providerState = new ProviderSessionState();
			}
		}

		/// <summary>
		/// Initiates a single logout requests for all SSO sessions.
		/// </summary>
		/// <param name="httpContext">The HTTP context.</param>
		/// <param name="logoutReason">The logout reason.</param>
		/// <param name="relayState">The relay state to be used by an identity provider for ending the session which can be sent back to the service provider after the session ends.</param>
		/// <param name="partnerIdP">The name of partner identity provider with which the logout request is to be made.</param>
		public virtual void InitiateSingleLogOut(HttpContext httpContext, string logoutReason, string relayState, string partnerIdP)
		{
			InitiateSingleLogOut(new HttpContextWrapper(httpContext), logoutReason, relayState, partnerIdP);
		}

		/// <summary>
		/// Initiates a single logout requests for all SSO sessions.
		/// </summary>
		/// <param name="httpContext">The HTTP context.</param>
		/// <param name="logoutReason">The logout reason.</param>
		/// <param name="relayState">The relay state to be used by an identity provider for ending the session which can be sent back to the service provider after the session ends.</param>
		/// <param name="partnerIdP">The name of partner identity provider with which the logout request is to be made.</param>
		public virtual void InitiateSingleLogOut(HttpContextBase httpContext, string logoutReason, string relayState, string partnerIdP)
		{
			LoadProviderState(httpContext);
			LogSamlState(httpContext);

			if (providerState.PendingResponseState != null)
			{				
				SamlTrace.Log(LogLevel.Verbose, "The pending SAML action is being overridden.");
			}

			// If there is only one SSO, it does not matter whether SPInit or IdPInit (logoutReason.Initiator). Will log out from it.
			if (String.IsNullOrEmpty(partnerIdP) && providerState.SSOSessions.Count == 1)
			{
				var enumerator = providerState.SSOSessions.Values.GetEnumerator();
				enumerator.MoveNext();
				partnerIdP = enumerator.Current.PartnerName;
			}
			Config.Partner = GetPartnerConfig(partnerIdP);
			partnerIdP = Config.Partner.Name;

			if (Config.Partner.DisableOutboundLogout)
			{
				throw new EasySamlException(string.Format("The partner identity provider {0} does not allow logout.", partnerIdP));
			}

      LogoutRequest logoutRequest = CreateLogoutRequestMessage(logoutReason);
      SendLogoutRequest(httpContext.Response, logoutRequest, relayState);
			// Logout successfully at the service provider
			// Simply supports one partner logout at one time

			providerState.SSOSessions.Remove(Config.Partner.Name);
			SaveProviderState(httpContext);
			LogSamlState(httpContext);
		}
	}
}
