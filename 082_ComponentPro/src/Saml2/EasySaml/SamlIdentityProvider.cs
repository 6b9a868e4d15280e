using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using ComponentPro.Saml;
using ComponentPro.Saml.Binding;
using ComponentPro.Saml2.EasySaml.Configuration;
using ComponentPro.Saml.Diagnostics;
using Attribute = ComponentPro.Saml2.Attribute;
using Subject = ComponentPro.Saml2.Subject;
// The identity provider runs on System.Web, through the HttpContextBase family.
using HttpContext = System.Web.HttpContextBase;
using HttpRequest = System.Web.HttpRequestBase;
using HttpResponse = System.Web.HttpResponseBase;

namespace ComponentPro.Saml2.EasySaml
{
	/// <summary>
	/// Represents a SAML 2.0 identity provider.
	/// </summary>
	public class SamlIdentityProvider : SamlProvider<LocalIdentityProviderConfig, PartnerServiceProviderConfig>
	{
		#region Internal methods

		internal SamlIdentityProvider(SamlManager manager)
			: base(manager)
		{
		}

		internal override LocalSessionState ProviderSessionState
		{
			get { return this.IdentityProviderSession; }
		}

		internal IdentityProviderSessionState IdentityProviderSession
		{
			get { return this.identityProviderSession; }
		}

		#endregion

		#region Private and protected methods and properties

		private IdentityProviderSessionState identityProviderSession;
		private IList<X509Certificate2> partnerProviderEncryptionCertificates;
		private PartnerServiceProviderConfig partnerProviderEncryptionCertificatesPartner;

		private void LoadSessionState(HttpContext httpContext)
		{
			this.identityProviderSession = null;
			if (this.Manager.Session != null)
			{
				this.identityProviderSession = this.Manager.Session.Load<IdentityProviderSessionState>(httpContext);
			}

			if (this.identityProviderSession == null)
			{
				this.identityProviderSession = new IdentityProviderSessionState();
			}
		}

		private void SaveSessionState(HttpContext httpContext)
		{
			if (this.IdentityProviderSession == null)
			{
				return;
			}

			ISessionManager sessionManager = this.Manager.Session;
			if (sessionManager == null)
			{
				return;
			}

			sessionManager.Save<IdentityProviderSessionState>(httpContext, this.IdentityProviderSession);
		}

		private void TracePoint(HttpContext httpContext)
		{
			if ((int)SamlTrace.LogLevel < 3)
			{
				return;
			}

			ISessionManager sessionManager = this.Manager.Session;
			string sessionID = null;
			if (sessionManager != null)
			{
				sessionID = sessionManager.GetId(httpContext);
			}

			this.IdentityProviderSession.Log(sessionID);
		}

		private void SendMessage(HttpResponse httpResponse, Response samlResponse, string relayState, string binding, string assertionConsumerServiceUrl)
		{
			Dictionary<string, object> state = new Dictionary<string, object>();
			state["relayState"] = relayState;
			state["binding"] = binding;
			state["assertionConsumerServiceUrl"] = assertionConsumerServiceUrl;
			SamlProviderEventArgs args = new SamlProviderEventArgs(samlResponse, state);
			this.OnSending(args);

			if (String.IsNullOrEmpty(binding))
			{
				assertionConsumerServiceUrl = GetAssertionConsumerServiceUrl(assertionConsumerServiceUrl);
				samlResponse.SendHttpPost(httpResponse, assertionConsumerServiceUrl, relayState);
			}
			else
			{
				samlResponse.SendSoap(httpResponse);
			}

			this.OnSent(args);
		}

		private Subject CreateAssertionSubject(string userName, string assertionConsumerServiceUrl)
		{
			Subject assertionSubject = new Subject(new NameId(
				userName, null, null, this.Config.Partner.NameIDFormat, null));
			SubjectConfirmation subjectConfirmation = new SubjectConfirmation("urn:oasis:names:tc:SAML:2.0:cm:bearer");
			SubjectConfirmationData subjectConfirmationData = new SubjectConfirmationData();
			subjectConfirmationData.NotOnOrAfter = DateTime.UtcNow.Add(this.Config.Partner.AssertionLifeTime);
			subjectConfirmationData.Recipient = GetAssertionConsumerServiceUrl(assertionConsumerServiceUrl);
			if (this.IdentityProviderSession.PendingResponseState != null
				&& this.IdentityProviderSession.PendingResponseState.Action == SSOAction.SingleSignOn)
			{
				subjectConfirmationData.InResponseTo = this.IdentityProviderSession.PendingResponseState.InResponseTo;
			}

			subjectConfirmation.SubjectConfirmationData = subjectConfirmationData;
			assertionSubject.SubjectConfirmations.Add(subjectConfirmation);
			return assertionSubject;
		}

		private AuthnStatement CreateAssertionAuthnStatement(string sessionIndex)
		{
			AuthnStatement authnStatement = new AuthnStatement() { AuthnContext = new AuthnContext(), SessionIndex = sessionIndex };
			string authnContextClassRef;
			if (!String.IsNullOrEmpty(this.Config.Partner.AuthnContext))
			{
				authnContextClassRef = this.Config.Partner.AuthnContext;
			}
			else
			{
				authnContextClassRef = "urn:oasis:names:tc:SAML:2.0:ac:classes:unspecified";
			}

			authnStatement.AuthnContext.AuthnContextClassRef = new AuthnContextClassRef(authnContextClassRef);
			return authnStatement;
		}

		private Response CreateSamlResponse(string userName, Attribute[] attributes, string assertionConsumerServiceUrl)
		{
			return CreateSamlResponse(userName, attributes, null, assertionConsumerServiceUrl);
		}

		private static bool IsXmlAttribute(Attribute attribute)
		{
			foreach (AttributeValue attrValue in attribute.Values)
			{
				if (attrValue.Data != null && attrValue.Data is XmlElement)
				{
					return true;
				}
			}

			return false;
		}

		private AttributeStatement CreateAssertionAttributeStatement(Attribute[] attributes)
		{
			AttributeStatement attrStatement = new AttributeStatement();
			for (int i = 0; i < attributes.Length; i++)
			{
				Attribute attr = attributes[i];
				if (IsXmlAttribute(attr)
					&& !AttributeValueParserFactory.IsAttributeValueParserRegistered(attr.Name, attr.NameFormat))
				{
					AttributeValueParserFactory.AddAttributeValueParser(attr.Name, attr.NameFormat, new XmlAttributeValueParser());
				}

				attrStatement.Attributes.Add(attr);
			}

			return attrStatement;
		}

		private Assertion CreateAssertion(
			string userName, Attribute[] attributes, string assertionConsumerServiceUrl)
		{
			Assertion assertion = new Assertion();
			assertion.Issuer = new Issuer(this.Config.Local.Name, null, null, this.Config.Partner.IssuerFormat, null);
			assertion.Conditions = new Conditions(this.Config.Partner.AssertionLifeTime);
			AudienceRestriction audienceRestriction = new AudienceRestriction();
			audienceRestriction.Audiences.Add(new Audience(this.Config.Partner.Name));
			assertion.Conditions.ConditionsList.Add(audienceRestriction);
			assertion.Subject = CreateAssertionSubject(userName, assertionConsumerServiceUrl);
			assertion.Statements.Add(CreateAssertionAuthnStatement(assertion.Id));
			if (attributes != null && attributes.Length > 0)
			{
				assertion.Statements.Add(CreateAssertionAttributeStatement(attributes));
			}

            AddResponseHeaders(assertion);
			// The service provider now holds a session with this identity provider, to be logged out of later.
			SetSSOSessionUserInfo(assertion);
			return assertion;
		}

		/// <summary>
		/// Called with each assertion the identity provider builds, before it is signed; a derived provider adds
		/// its own content here.
		/// </summary>
		protected virtual void AddResponseHeaders(Assertion assertion)
		{
		}

		/// <summary>
		/// An attribute value as the assertion carries it: XML text as an element, anything else as a string.
		/// </summary>
		private static object GetXmlValue(string attributeValue)
		{
			if (attributeValue != null && attributeValue.TrimStart().StartsWith("<", StringComparison.Ordinal))
			{
				try
				{
					XmlDocument document = new XmlDocument();
					document.LoadXml(attributeValue);
					return document.DocumentElement;
				}
				catch (XmlException)
				{
				}
			}

			return attributeValue;
		}

		private Response CreateSamlResponse(
			string userName, Attribute[] attributes, Status status, string assertionConsumerServiceUrl)
		{
			assertionConsumerServiceUrl = GetAssertionConsumerServiceUrl(assertionConsumerServiceUrl);
			Response samlResponse = new Response();
			if (this.IdentityProviderSession.PendingResponseState != null
				&& this.IdentityProviderSession.PendingResponseState.Action == SSOAction.SingleSignOn)
			{
				samlResponse.InResponseTo = this.IdentityProviderSession.PendingResponseState.InResponseTo;
			}

			samlResponse.Destination = assertionConsumerServiceUrl;
			samlResponse.Issuer = new Issuer(this.Config.Local.Name, null, null, this.Config.Partner.IssuerFormat, null);
			if (status == null)
			{
				samlResponse.Status = new Status("urn:oasis:names:tc:SAML:2.0:status:Success", null);
				Assertion assertion = CreateAssertion(userName, attributes, assertionConsumerServiceUrl);
				if (this.Config.Partner.SignAssertion)
				{
					X509Certificate2 signingCert = GetLocalProviderSignatureCertificates()[0];
					assertion.Sign(signingCert);
				}

				if (this.Config.Partner.EncryptAssertion)
				{
					X509Certificate2 encryptionCert = GetPartnerProviderEncryptionCertificates()[0];
					EncryptedAssertion encryptedAssertion = new EncryptedAssertion(assertion, encryptionCert,
						new System.Security.Cryptography.Xml.EncryptionMethod(this.Config.Partner.KeyEncryptionMethod),
						new System.Security.Cryptography.Xml.EncryptionMethod(this.Config.Partner.DataEncryptionMethod));
					samlResponse.Assertions.Add(encryptedAssertion);
				}
				else
				{
					samlResponse.Assertions.Add(assertion);
				}
			}
			else
			{
				samlResponse.Status = status;
			}

			if (this.Config.Partner.SignResponse)
			{
				X509Certificate2 signingCert = GetLocalProviderSignatureCertificates()[0];
				samlResponse.Sign(signingCert.PrivateKey, signingCert, null,
					this.Config.Partner.DigestMethod, this.Config.Partner.SignatureMethod);
			}

			return samlResponse;
		}

		private string GetAssertionConsumerServiceUrl(string assertionConsumerServiceUrl)
		{
			if (!String.IsNullOrEmpty(assertionConsumerServiceUrl))
			{
				return assertionConsumerServiceUrl;
			}
			else if (!String.IsNullOrEmpty(this.IdentityProviderSession.AssertionConsumerServiceURL))
			{
				return this.IdentityProviderSession.AssertionConsumerServiceURL;
			}
			else if (!String.IsNullOrEmpty(this.Config.Partner.AssertionConsumerServiceUrl))
			{
				return this.Config.Partner.AssertionConsumerServiceUrl;
			}

			throw new EasySamlConfigurationException(
				"No assertion consumer service URL configured for the partner service provider.");
		}

		private static Attribute[] ToAttributeArray(IDictionary<string, string> attributes)
		{
			if (attributes == null || attributes.Count == 0)
			{
				return null;
			}

			List<Attribute> attrArray = new List<Attribute>();
			foreach (string attributeName in attributes.Keys)
			{
				string attributeValue = attributes[attributeName];
				object data = GetXmlValue(attributeValue);
				string dataType = null;
				if (data is XmlElement)
				{
					if (!AttributeValueParserFactory.IsAttributeValueParserRegistered(attributeName, null))
					{
						AttributeValueParserFactory.AddAttributeValueParser(attributeName, null, new XmlAttributeValueParser());
					}
				}
				else
				{
					dataType = ComponentPro.Saml.Xml.Schema.SamlSchemaType.CreateQualifiedName("string");
				}

				Attribute attr = new Attribute(attributeName, null, null, dataType, data);
				attrArray.Add(attr);
			}

			return attrArray.ToArray();
		}

		/// <summary>
		/// Gets the certificates of the partner service provider that are used
		/// to encrypt the assertions sent to it.
		/// </summary>
		protected internal virtual IList<X509Certificate2> GetPartnerProviderEncryptionCertificates()
		{
			if (this.partnerProviderEncryptionCertificates == null || this.partnerProviderEncryptionCertificatesPartner != this.Config.Partner)
			{
				this.partnerProviderEncryptionCertificatesPartner = this.Config.Partner;
				this.partnerProviderEncryptionCertificates = new List<X509Certificate2>();
				foreach (CertificateInfo certInfo in Config.Partner.PartnerEncryptionCertificates)
				{
					this.partnerProviderEncryptionCertificates.Add(Manager.LoadCertificate(certInfo));
				}
			}

			return partnerProviderEncryptionCertificates;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Initiates a single logout process to log users out from all partner
		/// service providers where users have been logged in through the SAML
		/// system.
		/// </summary>
		/// <param name="httpContext">The HTTP context object for the web request.</param>
		/// <param name="logoutReason">Optional. The reason for the logout.</param>
		/// <param name="relayState">Optional. A state token that must be 80 characters long or less.</param>
		/// <exception cref="SignatureNotIncludedException">
		/// Thrown if signing is required, but the SAML message is not signed by the provider.
		/// </exception>
		/// <remarks>
		/// <para>
		/// The relay state parameter is included in the SAML message as one of the HTTP message parameters.
		/// It must be 80 characters or less.
		/// </para>
		/// </remarks>
		public virtual void InitiateSingleLogOut(HttpContext httpContext, string logoutReason, string relayState)
		{
			this.LoadSessionState(httpContext);
			this.TracePoint(httpContext);

			IdentityProviderSessionState idpSession = this.IdentityProviderSession;

			// no session participants
			if (!this.HasOutboundLogoutAllowed())
			{
				throw new EasySamlException("No partner service providers to logout.");
			}

			idpSession.LogoutReason = logoutReason;
			this.SendLogoutRequest(httpContext.Response, relayState);

			this.SaveSessionState(httpContext);
			this.TracePoint(httpContext);
		}

		/// <summary>
		/// Whether the identity provider has SSO sessions to log out.
		/// </summary>
		/// <param name="httpContext">The HTTP context object.</param>
		public bool CanSlo(HttpContext httpContext)
		{
			this.LoadSessionState(httpContext);
			this.TracePoint(httpContext);

			bool canSlo = this.IdentityProviderSession.SSOSessions.Count > 0;
			if (canSlo)
			{
				canSlo = false;
				foreach (string participant in this.IdentityProviderSession.SSOSessions.Keys)
				{
					PartnerServiceProviderConfig spConfig = this.GetPartnerConfig(participant);
					if (!spConfig.DisableOutboundLogout && !String.IsNullOrEmpty(spConfig.SingleLogoutServiceUrl))
					{
						canSlo = true;
						break;
					}
				}
			}

			return canSlo;
		}

		/// <summary>
		/// Whether the identity provider has SSO sessions to log out.
		/// </summary>
		/// <param name="httpContext">The HTTP context object.</param>
		/// <param name="partnerSp">The name or URI of the partner provider service.</param>
		public bool CanSlo(HttpContext httpContext, string partnerSp)
		{
			this.LoadSessionState(httpContext);
			this.TracePoint(httpContext);

			bool canSlo = this.IdentityProviderSession.SSOSessions.ContainsKey(partnerSp);
			if (canSlo)
			{
				PartnerServiceProviderConfig spConfig = this.GetPartnerConfig(partnerSp);
				canSlo = !spConfig.DisableOutboundLogout && !String.IsNullOrEmpty(spConfig.SingleLogoutServiceUrl);
			}

			return canSlo;
		}

		/// <summary>
		/// Validates the logout message.
		/// </summary>
		/// <param name="request">An incoming <c>LogoutRequest</c> message</param>
		/// <param name="response">An incoming <c>LogoutResponse</c> message</param>
		private void ValidateLogoutMessage(LogoutRequest request, LogoutResponse response)
		{
		}

		/// <summary>
		/// Receives and processes a single logout message.
		/// </summary>
		/// <param name="httpContext">The HTTP context object for the web request.</param>
		/// <param name="isRequest">
		/// Output. Indicates whether this is a logout request message or logout response message.
		/// </param>
		/// <param name="hasCompleted">
		/// Output. Indicates whether the single logout process has completed.
		/// For example, the partner will receive a logout response on the last logout request message.
		/// </param>
		/// <param name="logoutReason">
		/// Ouput. The reason of logout provided in the logout request message if IdP-initiated.
		/// </param>
		/// <param name="partnerSp">
		/// Output. The name of the partner logout request or response sender.
		/// </param>
		/// <param name="relayState">
		/// Output. The relay state with the logout message.
		/// </param>
		/// <exception cref="EasySamlException">
		/// This method may throw the following exceptions:<br/>
		/// 1. Logout request message is invalid.<br/>
		/// 2. Input parameters have invalid values.<br/>
		/// 3. The name of the partner logout request or response sender is invalid.<br/>
		/// 4. The partner is not allowed to logout.<br/>
		/// 5. The identity provider identified by the specified primary account name if identity
		/// service provider initiated.<br/>
		/// 6. The partner service provider identified by the specified provider name or Uri if
		/// service provider initiated.<br/>
		/// 7. SAML 2.0 protocol is not supported.<br/>
		/// 8. The SAML request is not signed but signing is required.
		/// </exception>
		/// <exception cref="SignatureNotIncludedException">
		/// Thrown if signing is required, but the SAML message is not signed by the provider.
		/// </exception>
		/// <remarks>
		/// <para>
		/// This method is called by IdP after SP initiates SLO and again after IdP
		/// completes processing the logout request message.
		/// </para>
		/// <para>
		/// If SAML functionality is embedded in another (container) web application,
		/// the container application is responsible for handling the message calling
		/// this method.
		/// </para>
		/// <para>
		/// IdP must respond to SP logout response with success or failure. The relay state
		/// is returned with the IdP logout request message.
		/// </para>
		/// </remarks>
		public virtual void ReceiveSingleLogOut(
			HttpContext httpContext, out bool isRequest, out bool hasCompleted, out string logoutReason,
			out string partnerSp, out string relayState)
		{
			this.LoadSessionState(httpContext);
			this.TracePoint(httpContext);

			isRequest = false;
			hasCompleted = false;
			logoutReason = null;
			try
			{
				HttpRequest httpRequest = httpContext.Request;
				HttpResponse httpResponse = httpContext.Response;

				LogoutRequest request;
				LogoutResponse response;
				string signatureAlgorithm, binding;
				this.ReceiveLogoutMessage(httpRequest, out request, out response, out relayState,
					out signatureAlgorithm, out binding, out isRequest);
				this.ValidateLogoutMessage(request, response);
				partnerSp = (isRequest) ? request.Issuer.NameIdentifier : response.Issuer.NameIdentifier;
				Config.Partner = this.GetPartnerConfig(partnerSp);
				if (isRequest)
				{
					if (Config.Partner.DisableInboundLogout)
					{
						throw new EasySamlException(
							String.Format("The partner service provider {0} does not allow logout.", partnerSp));
					}

					// setting the session state to pending response sending
					// State.PendingResponseState may have been set in SendLogoutRequest
					this.IdentityProviderSession.PendingResponseState = new SSOResponsePendingState(SSOAction.Logout,
						partnerSp, relayState, null, null);

					this.ProcessRequestMessage(httpRequest, request, signatureAlgorithm, binding, out logoutReason);

					// including SendLogutRequest -> SendLogoutResponse -> ReceiveLogoutReponse
					this.IdentityProviderSession.SLOPendingResponseState = this.IdentityProviderSession.PendingResponseState;

					// SP logged out at IdP after receive the logout request
					this.IdentityProviderSession.SSOSessions.Remove(Config.Partner.Name);
					relayState = null;
				}
				else
				{
					this.ProcessResponseMessage(httpRequest, response, signatureAlgorithm, binding);
					if (this.HasOutboundLogoutAllowed())
					{
						this.SendLogoutRequest(httpResponse, relayState);
					}
					else if (this.IdentityProviderSession.SLOPendingResponseState != null)
					{
						this.SendLogout(httpResponse);
					}
					else
					{
						hasCompleted = true;
					}
				}
			}
			finally
			{
				if (hasCompleted)
				{
					// the single logout process completes
					this.IdentityProviderSession.PendingResponseState = null;
				}
			}

			this.SaveSessionState(httpContext);
			this.TracePoint(httpContext);
		}

		/// <summary>
		/// Sends the identity provider initiated single logout message.
		/// </summary>
		/// <param name="httpContext">The HTTP context object for the web request.</param>
		/// <param name="errorMessage">Optional. An error message.</param>
		/// <exception cref="EasySamlException">
		/// This method may throw the following exceptions:<br/>
		/// 1. No pending service provider logout request found.<br/>
		/// 2. The partner service provider identified by the specified provider name or Uri.<br/>
		/// 3. SAML 2.0 protocol is not supported by the partner service provider.<br/>
		/// </exception>
		/// <exception cref="SignatureNotIncludedException">
		/// Thrown if signing is required, but the SAML message is not signed by the provider.
		/// </exception>
		/// <remarks>
		/// <para>
		/// This method is called by IdP after SP initiates SSO.
		/// </para>
		/// <para>
		/// If SAML functionality is embedded in another (container) web application,
		/// the container application is responsible for handling SAML messages.
		/// </para>
		/// </remarks>
		public virtual void SendSingleLogOut(HttpContext httpContext, string errorMessage)
		{
			this.LoadSessionState(httpContext);
			this.TracePoint(httpContext);

			bool hasPendingLogout = false;
			try
			{
				HttpResponse httpResponse = httpContext.Response;

				if (this.HasOutboundLogoutAllowed())
				{
					hasPendingLogout = true;
					this.SendLogoutRequest(httpResponse, this.IdentityProviderSession.PendingResponseState.RelayState);
				}
				else
				{
					this.SendLogout(httpResponse);
				}
			}
			finally
			{
				if (!hasPendingLogout)
				{
					this.IdentityProviderSession.PendingResponseState = null;
				}
			}

			this.SaveSessionState(httpContext);
			this.TracePoint(httpContext);
		}

		private bool HasOutboundLogoutAllowed()
		{
			bool canLogout = false;
			foreach (SSOSessionState ssoSession in this.IdentityProviderSession.SSOSessions.Values)
			{
				PartnerServiceProviderConfig partnerConfig = this.GetPartnerConfig(ssoSession.PartnerName);
				if (!partnerConfig.DisableOutboundLogout)
				{
					canLogout = true;
					break;
				}
			}

			return canLogout;
		}

		private string GetFirstBackwardLogoutPartner()
		{
			string partner = null;
			foreach (SSOSessionState ssoSession in this.IdentityProviderSession.SSOSessions.Values)
			{
				PartnerServiceProviderConfig partnerConfig = this.GetPartnerConfig(ssoSession.PartnerName);
				if (!partnerConfig.DisableOutboundLogout)
				{
					partner = ssoSession.PartnerName;
					break;
				}
			}

			return partner;
		}

		private void SendLogoutRequest(HttpResponse httpResponse, string relayState)
		{
			string firstLogoutPartner = this.GetFirstBackwardLogoutPartner();
			this.Config.Partner = this.GetPartnerConfig(firstLogoutPartner);

			LogoutRequest samlRequest = this.CreateLogoutRequestMessage(this.IdentityProviderSession.LogoutReason);
			this.SendLogoutRequest(httpResponse, samlRequest, relayState);
			this.IdentityProviderSession.SSOSessions.Remove(Config.Partner.Name);
		}

		private void SendLogout(HttpResponse httpResponse)
		{
			this.IdentityProviderSession.PendingResponseState = this.IdentityProviderSession.SLOPendingResponseState;
			this.IdentityProviderSession.SLOPendingResponseState = null;
			this.Config.Partner = this.GetPartnerConfig(this.IdentityProviderSession.PendingResponseState.PartnerName);

			LogoutResponse samlResponse = this.CreateLogoutResponseMessage(null);
			string relayState = this.IdentityProviderSession.PendingResponseState.RelayState;
			this.SendLogoutResponse(httpResponse, samlResponse, relayState);
		}

        #endregion

        #region SSO methods

        /// <summary>
        /// Initiates a single sign-on process for a partner service provider.
        /// </summary>
        /// <param name="httpContext">The HTTP context object for the web request.</param>
        /// <param name="userName">
        /// The user name identified by this provider. The partner service provider usually uses this name to associate with
        /// the application user.
		/// </param>
        /// <param name="attributes">
        /// Optional. The attributes associated with the user. The attributes can be SAML attributes
        /// or custom attributes.
        /// </param>
		/// <param name="relayState">
		/// Optional. A state token that must be 80 characters long or less.
		/// </param>
		/// <exception cref="SignatureNotIncludedException">
		/// Thrown if signing is required, but the SAML message is not signed by the provider.
		/// </exception>
		/// <remarks>
		/// <para>
		/// The attributes parameter defines custom attributes associated with the user. Every attribute is
		/// a name-value pair. Here shows a sample.
		/// </para>
		/// <para>
		/// <c>
		/// Dictionary<string, string> attributes = new Dictionary<string, string>();
		/// attributes["role"] = "administrator";
		/// attributes["firstname"] = "admin";
		/// attributes["lastname"] = "example";
		/// </c>
		/// </para>
		/// <para>
		/// An attribute value can be an XML fragment or a string. For example, the "lastname" value
		/// in the above code sample is a string value. If an attribute value is an XML fragment, it must
		/// be a separate XML node (element). For example, the following XML fragment is an attribute value:
		/// </para>
		/// <para>
		/// <c>
		/// &lt;parent&gt;
		///     &lt;firstname&gt;first&lt;/firstname&gt;
		///     &lt;lastname&gt;last&lt;/lastname&gt;
		/// &lt;/parent&gt;
		/// </c>
		/// </para>
		/// <para>
		/// The partner application may parse the attribute value using an XML serializer or a simple parser. The SAML framework
		/// assumes that the partner application can parse the attribute value in similar ways as the attribute originated.
		/// A custom attribute value parser allows the framework to parse the value transparently.
		/// </para>
		/// <para>
		/// To resolve the issue of attribute values, you may want to define an attribute with strongly typed properties
		/// (for example, string properties "firstname" and "lastname") in your own code. Serialize the attribute to XML format
		/// and create and dispose an instance of the type <c>XmlAttributeValueParser</c> to register an XML attribute value parser.
		/// </para>
		/// <para>
		/// The SAML framework takes care of transporting the attribute value through the HTTP request and
		/// response messages and asserting the data in the SAML assertion.
		/// </para>
		/// <para>
		/// The relay state parameter is included in the SAML message as one of the HTTP message parameters.
		/// </para>
		/// </remarks>
		public virtual void InitiateSingleSignOn(
			HttpContext httpContext, string userName, IDictionary<string, string> attributes, string relayState)
		{
			this.InitiateSingleSignOn(httpContext, userName, attributes, relayState, null);
		}

		/// <summary>
		/// Initiates a single sign-on process for a partner service provider.
		/// </summary>
		/// <param name="httpContext">The HTTP context object for the web request.</param>
		/// <param name="userName">
		/// The user name identified by this provider. The partner service provider usually uses this name to associate with
		/// the application user.
		/// </param>
		/// <param name="attributes">
		/// Optional. The attributes associated with the user. The attributes can be SAML attributes
		/// or custom attributes.
		/// </param>
		/// <param name="relayState">
		/// Optional. A state token that must be 80 characters long or less.
		/// </param>
		/// <exception cref="SignatureNotIncludedException">
		/// Thrown if signing is required, but the SAML message is not signed by the provider.
		/// </exception>
		/// <remarks>
		/// <para>
		/// The attributes parameter defines custom attributes associated with the user. Every attribute is
		/// a name-value pair. Here shows a sample.
		/// </para>
		/// <para>
		/// <c>
		/// Dictionary<string, string> attributes = new Dictionary<string, string>();
		/// attributes["role"] = "administrator";
		/// attributes["firstname"] = "admin";
		/// attributes["lastname"] = "example";
		/// </c>
		/// </para>
		/// <para>
		/// An attribute value can be an XML fragment or a string. For example, the "lastname" value
		/// in the above code sample is a string value. If an attribute value is an XML fragment, it must
		/// be a separate XML node (element). For example, the following XML fragment is an attribute value:
		/// </para>
		/// <para>
		/// <c>
		/// &lt;parent&gt;
		///     &lt;firstname&gt;first&lt;/firstname&gt;
		///     &lt;lastname&gt;last&lt;/lastname&gt;
		/// &lt;/parent&gt;
		/// </c>
		/// </para>
		/// <para>
		/// The partner application may parse the attribute value using an XML serializer or a simple parser. The SAML framework
		/// assumes that the partner application can parse the attribute value in similar ways as the attribute originated.
		/// A custom attribute value parser allows the framework to parse the value transparently.
		/// </para>
		/// <para>
		/// To resolve the issue of attribute values, you may want to define an attribute with strongly typed properties
		/// (for example, string properties "firstname" and "lastname") in your own code. Serialize the attribute to XML format
		/// and create and dispose an instance of the type <c>XmlAttributeValueParser</c> to register an XML attribute value parser.
		/// </para>
		/// <para>
		/// The SAML framework takes care of transporting the attribute value through the HTTP request and
		/// response messages and asserting the data in the SAML assertion.
		/// </para>
		/// <para>
		/// The relay state parameter is included in the SAML message as one of the HTTP message parameters.
		/// </para>
		/// </remarks>
		public virtual void InitiateSingleSignOn(
			HttpContext httpContext, string userName, Attribute[] attributes, string relayState)
		{
			this.InitiateSingleSignOn(httpContext, userName, attributes, relayState, null);
		}

		/// <summary>
		/// Initiates a single sign-on process for a partner service provider.
		/// </summary>
		/// <param name="httpContext">The HTTP context object for the web request.</param>
		/// <param name="userName">
		/// The user name identified by this provider. The partner service provider usually uses this name to associate with
		/// the application user.
		/// </param>
		/// <param name="attributes">
		/// Optional. The attributes associated with the user. The attributes can be SAML attributes
		/// or custom attributes.
		/// </param>
		/// <param name="relayState">
		/// Optional. A state token that must be 80 characters long or less.
		/// </param>
		/// <param name="partnerSp">
		/// The name or URI of the partner provider service.
		/// </param>
		/// <exception cref="EasySamlException">
		/// This method may throw the following exceptions:<br/>
		/// 1. The partner service provider identified by the specified provider name or Uri has no
		/// valid assertion consumer service URL.
		/// </exception>
		/// <exception cref="SignatureNotIncludedException">
		/// Thrown if signing is required, but the SAML message is not signed by the provider.
		/// </exception>
		/// <remarks>
		/// <para>
		/// The attributes parameter defines custom attributes associated with the user. Every attribute is
		/// a name-value pair. Here shows a sample.
		/// </para>
		/// <para>
		/// <c>
		/// Dictionary<string, string> attributes = new Dictionary<string, string>();
		/// attributes["role"] = "administrator";
		/// attributes["firstname"] = "admin";
		/// attributes["lastname"] = "example";
		/// </c>
		/// </para>
		/// <para>
		/// An attribute value can be an XML fragment or a string. For example, the "lastname" value
		/// in the above code sample is a string value. If an attribute value is an XML fragment, it must
		/// be a separate XML node (element). For example, the following XML fragment is an attribute value:
		/// </para>
		/// <para>
		/// <c>
		/// &lt;parent&gt;
		///     &lt;firstname&gt;first&lt;/firstname&gt;
		///     &lt;lastname&gt;last&lt;/lastname&gt;
		/// &lt;/parent&gt;
		/// </c>
		/// </para>
		/// <para>
		/// The partner application may parse the attribute value using an XML serializer or a simple parser. The SAML framework
		/// assumes that the partner application can parse the attribute value in similar ways as the attribute originated.
		/// A custom attribute value parser allows the framework to parse the value transparently.
		/// </para>
		/// <para>
		/// To resolve the issue of attribute values, you may want to define an attribute with strongly typed properties
		/// (for example, string properties "firstname" and "lastname") in your own code. Serialize the attribute to XML format
		/// and create and dispose an instance of the type <c>XmlAttributeValueParser</c> to register an XML attribute value parser.
		/// </para>
		/// <para>
		/// The SAML framework takes care of transporting the attribute value through the HTTP request and
		/// response messages and asserting the data in the SAML assertion.
		/// </para>
		/// <para>
		/// The relay state parameter is included in the SAML message as one of the HTTP message parameters.
		/// </para>
		/// </remarks>
		public virtual void InitiateSingleSignOn(
			HttpContext httpContext, string userName, IDictionary<string, string> attributes, string relayState, string partnerSp)
		{
			this.InitiateSingleSignOn(httpContext, userName, attributes, relayState, partnerSp, null);
		}

		/// <summary>
		/// Initiates a single sign-on process for a partner service provider.
		/// </summary>
		/// <param name="httpContext">The HTTP context object for the web request.</param>
		/// <param name="userName">
		/// The user name identified by this provider. The partner service provider usually uses this name to associate with
		/// the application user.
		/// </param>
		/// <param name="attributes">
		/// Optional. The attributes associated with the user. The attributes can be SAML attributes
		/// or custom attributes.
		/// </param>
		/// <param name="relayState">
		/// Optional. A state token that must be 80 characters long or less.
		/// </param>
		/// <param name="partnerSp">
		/// The name or URI of the partner provider service.
		/// </param>
		/// <exception cref="EasySamlException">
		/// This method may throw the following exceptions:<br/>
		/// 1. The partner service provider identified by the specified provider name or Uri has no
		/// valid assertion consumer service URL.
		/// </exception>
		/// <exception cref="SignatureNotIncludedException">
		/// Thrown if signing is required, but the SAML message is not signed by the provider.
		/// </exception>
		/// <remarks>
		/// <para>
		/// The attributes parameter defines custom attributes associated with the user. Every attribute is
		/// a name-value pair. Here shows a sample.
		/// </para>
		/// <para>
		/// <c>
		/// Dictionary<string, string> attributes = new Dictionary<string, string>();
		/// attributes["role"] = "administrator";
		/// attributes["firstname"] = "admin";
		/// attributes["lastname"] = "example";
		/// </c>
		/// </para>
		/// <para>
		/// An attribute value can be an XML fragment or a string. For example, the "lastname" value
		/// in the above code sample is a string value. If an attribute value is an XML fragment, it must
		/// be a separate XML node (element). For example, the following XML fragment is an attribute value:
		/// </para>
		/// <para>
		/// <c>
		/// &lt;parent&gt;
		///     &lt;firstname&gt;first&lt;/firstname&gt;
		///     &lt;lastname&gt;last&lt;/lastname&gt;
		/// &lt;/parent&gt;
		/// </c>
		/// </para>
		/// <para>
		/// The partner application may parse the attribute value using an XML serializer or a simple parser. The SAML framework
		/// assumes that the partner application can parse the attribute value in similar ways as the attribute originated.
		/// A custom attribute value parser allows the framework to parse the value transparently.
		/// </para>
		/// <para>
		/// To resolve the issue of attribute values, you may want to define an attribute with strongly typed properties
		/// (for example, string properties "firstname" and "lastname") in your own code. Serialize the attribute to XML format
		/// and create and dispose an instance of the type <c>XmlAttributeValueParser</c> to register an XML attribute value parser.
		/// </para>
		/// <para>
		/// The SAML framework takes care of transporting the attribute value through the HTTP request and
		/// response messages and asserting the data in the SAML assertion.
		/// </para>
		/// <para>
		/// The relay state parameter is included in the SAML message as one of the HTTP message parameters.
		/// </para>
		/// </remarks>
		public virtual void InitiateSingleSignOn(
			HttpContext httpContext, string userName, Attribute[] attributes, string relayState, string partnerSp)
		{
			this.InitiateSingleSignOn(httpContext, userName, attributes, relayState, partnerSp, null);
		}

		/// <summary>
		/// Initiates a single sign-on process for a partner service provider.
		/// </summary>
		/// <param name="httpContext">The HTTP context object for the web request.</param>
		/// <param name="userName">
		/// The user name identified by this provider. The partner service provider usually uses this name to associate with
		/// the application user.
		/// </param>
		/// <param name="attributes">
		/// Optional. The attributes associated with the user. The attributes can be SAML attributes
		/// or custom attributes.
		/// </param>
		/// <param name="relayState">
		/// Optional. A state token that must be 80 characters long or less.
		/// </param>
		/// <param name="partnerSp">
		/// The name or URI of the partner provider service.
		/// </param>
		/// <param name="assertionConsumerServiceUrl">
		/// The assertion consumer service URL received in the service provider SAML request.
		/// If this argument is not specified, it is taken from the state that was cached when the
		/// service provider initiated SSO.
		/// </param>
		/// <exception cref="EasySamlException">
		/// This method may throw the following exceptions:<br/>
		/// 1. The partner service provider identified by the specified provider name or Uri has no
		/// valid assertion consumer service URL.
		/// 2. Partner configuration has no valid assertion consumer service URL.
		/// </exception>
		/// <exception cref="SignatureNotIncludedException">
		/// Thrown if signing is required, but the SAML message is not signed by the provider.
		/// </exception>
		/// <remarks>
		/// <para>
		/// The attributes parameter defines custom attributes associated with the user. Every attribute is
		/// a name-value pair. Here shows a sample.
		/// </para>
		/// <para>
		/// <c>
		/// Dictionary<string, string> attributes = new Dictionary<string, string>();
		/// attributes["role"] = "administrator";
		/// attributes["firstname"] = "admin";
		/// attributes["lastname"] = "example";
		/// </c>
		/// </para>
		/// <para>
		/// An attribute value can be an XML fragment or a string. For example, the "lastname" value
		/// in the above code sample is a string value. If an attribute value is an XML fragment, it must
		/// be a separate XML node (element). For example, the following XML fragment is an attribute value:
		/// </para>
		/// <para>
		/// <c>
		/// &lt;parent&gt;
		///     &lt;firstname&gt;first&lt;/firstname&gt;
		///     &lt;lastname&gt;last&lt;/lastname&gt;
		/// &lt;/parent&gt;
		/// </c>
		/// </para>
		/// <para>
		/// The partner application may parse the attribute value using an XML serializer or a simple parser. The SAML framework
		/// assumes that the partner application can parse the attribute value in similar ways as the attribute originated.
		/// A custom attribute value parser allows the framework to parse the value transparently.
		/// </para>
		/// <para>
		/// To resolve the issue of attribute values, you may want to define an attribute with strongly typed properties
		/// (for example, string properties "firstname" and "lastname") in your own code. Serialize the attribute to XML format
		/// and create and dispose an instance of the type <c>XmlAttributeValueParser</c> to register an XML attribute value parser.
		/// </para>
		/// <para>
		/// The SAML framework takes care of transporting the attribute value through the HTTP request and
		/// response messages and asserting the data in the SAML assertion.
		/// </para>
		/// <para>
		/// The relay state parameter is included in the SAML message as one of the HTTP message parameters.
		/// </para>
		/// </remarks>
		public virtual void InitiateSingleSignOn(
			HttpContext httpContext, string userName, IDictionary<string, string> attributes,
			string relayState, string partnerSp, string assertionConsumerServiceUrl)
		{
			this.InitiateSingleSignOn(httpContext, userName, ToAttributeArray(attributes), relayState, partnerSp, assertionConsumerServiceUrl);
		}

		/// <summary>
		/// Initiates a single sign-on process for a partner service provider.
		/// </summary>
		/// <param name="httpContext">The HTTP context object for the web request.</param>
		/// <param name="userName">
		/// The user name identified by this provider. The partner service provider usually uses this name to associate with
		/// the application user.
		/// </param>
		/// <param name="attributes">
		/// Optional. The attributes associated with the user. The attributes can be SAML attributes
		/// or custom attributes.
		/// </param>
		/// <param name="relayState">
		/// Optional. A state token that must be 80 characters long or less.
		/// </param>
		/// <param name="partnerSp">
		/// The name or URI of the partner provider service.
		/// </param>
		/// <param name="assertionConsumerServiceUrl">
		/// The assertion consumer service URL received in the service provider SAML request.
		/// If this argument is not specified, it is taken from the state that was cached when the
		/// service provider initiated SSO.
		/// </param>
		/// <exception cref="EasySamlException">
		/// This method may throw the following exceptions:<br/>
		/// 1. The partner service provider identified by the specified provider name or Uri has no
		/// valid assertion consumer service URL.
		/// 2. Partner configuration has no valid assertion consumer service URL.
		/// </exception>
		/// <remarks>
		/// <para>
		/// The attributes parameter defines custom attributes associated with the user. Every attribute is
		/// a name-value pair. Here shows a sample.
		/// </para>
		/// <para>
		/// <c>
		/// Dictionary<string, string> attributes = new Dictionary<string, string>();
		/// attributes["role"] = "administrator";
		/// attributes["firstname"] = "admin";
		/// attributes["lastname"] = "example";
		/// </c>
		/// </para>
		/// <para>
		/// An attribute value can be an XML fragment or a string. For example, the "lastname" value
		/// in the above code sample is a string value. If an attribute value is an XML fragment, it must
		/// be a separate XML node (element). For example, the following XML fragment is an attribute value:
		/// </para>
		/// <para>
		/// <c>
		/// &lt;parent&gt;
		///     &lt;firstname&gt;first&lt;/firstname&gt;
		///     &lt;lastname&gt;last&lt;/lastname&gt;
		/// &lt;/parent&gt;
		/// </c>
		/// </para>
		/// <para>
		/// The partner application may parse the attribute value using an XML serializer or a simple parser. The SAML framework
		/// assumes that the partner application can parse the attribute value in similar ways as the attribute originated.
		/// A custom attribute value parser allows the framework to parse the value transparently.
		/// </para>
		/// <para>
		/// To resolve the issue of attribute values, you may want to define an attribute with strongly typed properties
		/// (for example, string properties "firstname" and "lastname") in your own code. Serialize the attribute to XML format
		/// and create and dispose an instance of the type <c>XmlAttributeValueParser</c> to register an XML attribute value parser.
		/// </para>
		/// <para>
		/// The SAML framework takes care of transporting the attribute value through the HTTP request and
		/// response messages and asserting the data in the SAML assertion.
		/// </para>
		/// <para>
		/// The relay state parameter is included in the SAML message as one of the HTTP message parameters.
		/// </para>
		/// </remarks>
		public virtual void InitiateSingleSignOn(
			HttpContext httpContext, string userName, Attribute[] attributes, string relayState,
			string partnerSp, string assertionConsumerServiceUrl)
		{
			this.LoadSessionState(httpContext);

			this.Config.Partner = this.GetPartnerConfig(partnerSp);
			Response samlResponse = this.CreateSamlResponse(userName, attributes, assertionConsumerServiceUrl);
			this.SendMessage(httpContext.Response, samlResponse, relayState, null, assertionConsumerServiceUrl);

			this.SaveSessionState(httpContext);
			this.TracePoint(httpContext);
		}

		/// <summary>
		/// Receives and processes a service provider SSO request.
		/// </summary>
		/// <param name="httpContext">The HTTP context object for the web request.</param>
		/// <param name="partnerSP">
		/// Output. Identifies the remote partner that sent the SAML request.
		/// </param>
		/// <returns>
		/// Returns the service provider SAML request. The identity provider needs to send a SAML response
		/// by calling <see cref="SendSingleSignOnResponse" /> immediately
		/// after receiving and processing the service provider request.
		/// </returns>
		/// <remarks>
		/// <para>
		/// The identity provider can serialize the SAML request object using the <c>XmlSerializer</c> or
		/// the XML data in the object can be accessed via the inherited property <c>InnerXml</c>.
		/// The SAML request object can further be used to validate the service provider and engage an
		/// identity synchronization framework.
		/// </para>
		/// <para>
		/// The SAML request object and the SAML response are one-to-one mapped. The identity provider should issue
		/// SAML response that corresponds to received SAML requests of three types: SSO, SLO and ECP.
		/// </para>
		/// <para>
		/// If SAML functionality is embedded in another (container) web application,
		/// the container application is responsible for handling the message calling this method.
		/// </para>
		/// </remarks>
		/// <exception cref="ComponentPro.Saml.SamlException">
		/// This method may throw the following exceptions:<br/>
		/// 1. An error occurred in reading the HTTP redirect values.<br/>
		/// 2. HTTP binding is not supported or unexpected HTTP binding type.<br/>
		/// 3. The SAML request is invalid. For example, the value of <c>AssertionConsumerServiceUrl</c>
		/// property is missing, protocol binding is not supported, a <c>NameId</c> element is
		/// missing from the <c>Issuer</c> element, etc.<br/>
		/// 4. The SAML message is not signed but signing is required.<br/>
		/// 5. The specified partner service provider identified by the issuer name ID
		/// is not allowed by the identity provider.<br/>
		/// 6. SAML 2.0 protocol is not supported.
		/// </exception>
		/// <exception cref="SignatureNotIncludedException">
		/// Thrown if signing is required, but the SAML message is not signed by the provider.
		/// </exception>
		public virtual AuthnRequest ReceiveSingleSignOnRequest(HttpContext httpContext, out string partnerSP)
		{
			this.LoadSessionState(httpContext);
			this.TracePoint(httpContext);

			string relayState = null;
			string requestSignatureAlgorithm = null;
			string binding = null;
			string partnerUrl = null;
			AuthnRequest samlRequest = this.ReceiveAuthnRequest(httpContext.Request,
				out requestSignatureAlgorithm, out binding, out partnerUrl);
			relayState = samlRequest.RelayState;
			partnerSP = samlRequest.Issuer.NameIdentifier;
			this.Config.Partner = this.GetPartnerConfig(partnerSP);

			this.IdentityProviderSession.PendingResponseState = new SSOResponsePendingState(
				SSOAction.SingleSignOn, this.Config.Partner.Name, relayState, null, binding);
			this.ProcessAuthnRequest(httpContext.Request, samlRequest, partnerUrl, requestSignatureAlgorithm);

			this.SaveSessionState(httpContext);
			this.TracePoint(httpContext);
			return samlRequest;
		}

		private AuthnRequest ReceiveAuthnRequest(
			HttpRequest httpRequest, out string signatureAlgorithm, out string binding, out string partnerUrl)
		{
			Dictionary<string, object> state = new Dictionary<string, object>();
			SamlProviderEventArgs args = new SamlProviderEventArgs(null, state);
			this.OnReceiving(args);

			signatureAlgorithm = null;
			partnerUrl = null;
			binding = null;
			AuthnRequest samlRequest;
			if (httpRequest.HttpMethod == "GET")
			{
				samlRequest = AuthnRequest.CreateFromHttpRedirect(httpRequest.RawUrl,
					null, out signatureAlgorithm, out partnerUrl);
			}
			else if (IsXmlContent(PeekStream(httpRequest.InputStream)))
			{
				samlRequest = new AuthnRequest(SoapUtil.ReceiveRequest(httpRequest));
				binding = "urn:oasis:names:tc:SAML:2.0:bindings:SOAP";
			}
			else // HTTP POST
			{
				samlRequest = AuthnRequest.CreateFromHttpPost(httpRequest);
			}

			args.Object = samlRequest;
			this.OnReceived(args);
			return samlRequest;
		}

		private void ProcessAuthnRequest(
			HttpRequest httpRequest, AuthnRequest samlRequest, string partnerUrl, string requestSignatureAlgorithm)
		{
			this.ValidateAuthnRequest(httpRequest, samlRequest, partnerUrl, requestSignatureAlgorithm);
		}

		private void ValidateAuthnRequest(
			HttpRequest httpRequest, AuthnRequest samlRequest, string partnerUrl, string requestSignatureAlgorithm)
		{
			this.CheckRequestDestination(httpRequest, samlRequest, Config.Local.SingleSignOnServiceUrl);

			// A redirect carries its signature in the URL (partnerUrl holds it), the other bindings in the XML; either
			// must verify with the partner service provider's key, and one is required when the partner is to sign.
			if (requestSignatureAlgorithm != null)
			{
				RedirectUtil.ValidateRequestSignature(httpRequest, requestSignatureAlgorithm, partnerUrl,
					GetPartnerProviderSignatureCertificates()[0].PublicKey.Key);
			}
			else if (samlRequest.IsSigned())
			{
				if (!samlRequest.Validate(GetPartnerProviderSignatureCertificates()[0]))
					throw new EasySamlException("The SAML authentication request signature cannot be verified.");
			}
			else if (this.Config.Partner.ExpectAuthnRequestSigned)
			{
				throw new EasySamlException("The SAML authentication request is not signed.");
			}

			this.IdentityProviderSession.PendingResponseState.InResponseTo = samlRequest.Id;

			string requestedUrl = samlRequest.AssertionConsumerServiceUrl;
			string configuredUrl = this.Config.Partner.AssertionConsumerServiceUrl;
			if (!String.IsNullOrEmpty(requestedUrl) && !String.IsNullOrEmpty(configuredUrl)
				&& !String.Equals(requestedUrl, configuredUrl, StringComparison.Ordinal))
			{
				throw new EasySamlException(String.Format(
					"The assertion consumer service URL {0} is not configured for the partner service provider {1}.",
					requestedUrl, this.Config.Partner.Name));
			}

			this.IdentityProviderSession.AssertionConsumerServiceURL
				= requestedUrl;
		}

		/// <summary>
		/// Sends the SAML response from an identity provider for a service provider SSO request.
		/// </summary>
		/// <param name="httpContext">The HTTP context object for the web request.</param>
		/// <param name="userName">
		/// The user name identified by this provider. The partner service provider usually uses this name to associate with
		/// the application user.
		/// </param>
		/// <param name="attributes">
		/// Optional. The custom attributes associated with the user. If the SAML assertion should include
		/// custom attribute elements, you can obtain and configure an <c>AttributeStatement</c>
		/// in the incoming SAML request message and pass the attribute statement to the
		/// method <see cref="SendSingleSignOnResponse(HttpContext, string, Attribute[], Status, string)"/>.
		/// </param>
		/// <param name="status">
		/// Optional. A SAML response status. If the <c>Status</c> parameter is <c>null</c>, the
		/// response status code is <c>Success</c>. You can override the response status and
		/// send failure messages to the partner service provider by passing the appropriate
		/// <c>Status</c> object you created to this parameter.
		/// </param>
		/// <param name="assertionConsumerServiceUrl">
		/// The assertion consumer service URL received in the service provider SAML request.
		/// If this argument is not specified, it is taken from the state that was cached when the
		/// service provider initiated SSO.
		/// </param>
		/// <exception cref="EasySamlException">
		/// This method may throw the following exceptions:<br/>
		/// 1. No pending service provider authentication request found.<br/>
		/// 2. The specified partner service provider identified by the issuer name ID
		/// is not allowed by the identity provider.<br/>
		/// 3. SAML 2.0 protocol is not supported by the specified partner service provider.
		/// This protocol doesn't support providing a custom status that doesn't contain a nested
		/// status code, because the status code is required.
		/// </exception>
		/// <exception cref="SignatureNotIncludedException">
		/// Thrown if signing is required, but the SAML message is not signed by the provider.
		/// </exception>
		public virtual void SendSingleSignOnResponse(
			HttpContext httpContext, string userName, Attribute[] attributes, Status status, string assertionConsumerServiceUrl)
		{
			this.LoadSessionState(httpContext);
			this.TracePoint(httpContext);

			try
			{
				if (this.IdentityProviderSession.PendingResponseState == null
					|| this.IdentityProviderSession.PendingResponseState.Action != SSOAction.SingleSignOn)
				{
					throw new EasySamlException("No pending service provider authentication request found.");
				}

				this.Config.Partner = this.GetPartnerConfig(this.IdentityProviderSession.PendingResponseState.PartnerName);

				Response samlResponse = this.CreateSamlResponse(userName, attributes, status, assertionConsumerServiceUrl);
				this.SendMessage(httpContext.Response, samlResponse,
					this.IdentityProviderSession.PendingResponseState.RelayState,
					this.IdentityProviderSession.PendingResponseState.Binding,
					assertionConsumerServiceUrl);
			}
			finally
			{
				this.IdentityProviderSession.PendingResponseState = null;
				this.IdentityProviderSession.AssertionConsumerServiceURL = null;
			}

			this.SaveSessionState(httpContext);
			this.TracePoint(httpContext);
		}

		/// <summary>
		/// Sends the SAML response from an identity provider for a service provider SSO request.
		/// </summary>
		/// <param name="httpContext">The HTTP context object for the web request.</param>
		/// <param name="status">
		/// Optional. A SAML response status. If the <c>Status</c> parameter is <c>null</c>, the
		/// response status code is <c>Success</c>. You can override the response status and
		/// send failure messages to the partner service provider by passing the appropriate
		/// <c>Status</c> object you created to this parameter.
		/// </param>
		/// <exception cref="EasySamlException">
		/// This method may throw the following exceptions:<br/>
		/// 1. No pending service provider authentication request found.<br/>
		/// 2. The specified partner service provider identified by the issuer name ID
		/// is not allowed by the identity provider.<br/>
		/// 3. SAML 2.0 protocol is not supported by the specified partner service provider.
		/// This protocol doesn't support providing a custom status that doesn't contain a nested
		/// status code, because the status code is required.
		/// </exception>
		/// <exception cref="SignatureNotIncludedException">
		/// Thrown if signing is required, but the SAML message is not signed by the provider.
		/// </exception>
		public virtual void SendSingleSignOnResponse(HttpContext httpContext, Status status)
		{
			this.SendSingleSignOnResponse(httpContext, null, null, status, null);
		}

		/// <summary>
		/// Sends the SAML response from an identity provider for a service provider SSO request.
		/// </summary>
		/// <param name="httpContext">The HTTP context object for the web request.</param>
		/// <param name="status">
		/// Optional. A SAML response status. If the <c>Status</c> parameter is <c>null</c>, the
		/// response status code is <c>Success</c>. You can override the response status and
		/// send failure messages to the partner service provider by passing the appropriate
		/// <c>Status</c> object you created to this parameter.
		/// </param>
		/// <param name="assertionConsumerServiceUrl">
		/// The assertion consumer service URL received in the service provider SAML request.
		/// If this argument is not specified, it is taken from the state that was cached when the
		/// service provider initiated SSO.
		/// </param>
		/// <exception cref="EasySamlException">
		/// This method may throw the following exceptions:<br/>
		/// 1. No pending service provider authentication request found.<br/>
		/// 2. The specified partner service provider identified by the issuer name ID
		/// is not allowed by the identity provider.<br/>
		/// 3. SAML 2.0 protocol is not supported by the specified partner service provider.
		/// This protocol doesn't support providing a custom status that doesn't contain a nested
		/// status code, because the status code is required.
		/// </exception>
		/// <exception cref="SignatureNotIncludedException">
		/// Thrown if signing is required, but the SAML message is not signed by the provider.
		/// </exception>
		public virtual void SendSingleSignOnResponse(HttpContext httpContext, Status status, string assertionConsumerServiceUrl)
		{
			this.SendSingleSignOnResponse(httpContext, null, null, status, assertionConsumerServiceUrl);
		}

		/// <summary>
		/// Sends the SAML response from an identity provider for a service provider SSO request.
		/// </summary>
		/// <param name="httpContext">The HTTP context object for the web request.</param>
		/// <param name="statusCode">
		/// The SAML response status code. It cannot be missing or empty. This parameter
		/// cannot specify a custom status or a nested status, because none is expected here.
		/// </param>
		/// <param name="statusMessage">
		/// Optoinal. The SAML response status message. Specify this for custom failures.
		/// </param>
		/// <exception cref="EasySamlException">
		/// This method may throw the following exceptions:<br/>
		/// 1. No pending service provider authentication request found.<br/>
		/// 2. The specified partner service provider identified by the issuer name ID
		/// is not allowed by the identity provider.<br/>
		/// 3. SAML 2.0 protocol is not supported by the specified partner service provider.
		/// This protocol doesn't support providing a custom status that doesn't contain a nested
		/// status code, because the status code is required.
		/// </exception>
		/// <exception cref="SignatureNotIncludedException">
		/// Thrown if signing is required, but the SAML message is not signed by the provider.
		/// </exception>
		public virtual void SendSingleSignOnResponse(HttpContext httpContext, string statusCode, string statusMessage)
		{
			this.SendSingleSignOnResponse(httpContext, null, null, new Status(statusCode, statusMessage), null);
		}

		/// <summary>
		/// Sends the SAML response from an identity provider for a service provider SSO request.
		/// </summary>
		/// <param name="httpContext">The HTTP context object for the web request.</param>
		/// <param name="statusCode">
		/// The SAML response status code. It cannot be missing or empty. This parameter
		/// cannot specify a custom status or a nested status, because none is expected here.
		/// </param>
		/// <param name="statusMessage">
		/// Optoinal. The SAML response status message. Specify this for custom failures.
		/// </param>
		/// <param name="assertionConsumerServiceUrl">
		/// The assertion consumer service URL received in the service provider SAML request.
		/// If this argument is not specified, it is taken from the state that was cached when the
		/// service provider initiated SSO.
		/// </param>
		/// <exception cref="EasySamlException">
		/// This method may throw the following exceptions:<br/>
		/// 1. No pending service provider authentication request found.<br/>
		/// 2. The specified partner service provider identified by the issuer name ID
		/// is not allowed by the identity provider.<br/>
		/// 3. SAML 2.0 protocol is not supported by the specified partner service provider.
		/// This protocol doesn't support providing a custom status that doesn't contain a nested
		/// status code, because the status code is required.
		/// </exception>
		/// <exception cref="SignatureNotIncludedException">
		/// Thrown if signing is required, but the SAML message is not signed by the provider.
		/// </exception>
		public virtual void SendSingleSignOnResponse(
			HttpContext httpContext, string statusCode, string statusMessage, string assertionConsumerServiceUrl)
		{
			this.SendSingleSignOnResponse(httpContext, null, null, new Status(statusCode, statusMessage), assertionConsumerServiceUrl);
		}

		/// <summary>
		/// Sends the SAML response from an identity provider for a service provider SSO request.
		/// </summary>
		/// <param name="httpContext">The HTTP context object for the web request.</param>
		/// <param name="userName">
		/// The user name identified by this provider. The partner service provider usually uses this name to associate with
		/// the application user.
		/// </param>
		/// <exception cref="EasySamlException">
		/// This method may throw the following exceptions:<br/>
		/// 1. No pending service provider authentication request found.<br/>
		/// 2. The specified partner service provider identified by the issuer name ID
		/// is not allowed by the identity provider.<br/>
		/// 3. SAML 2.0 protocol is not supported by the specified partner service provider.
		/// This protocol doesn't support providing a custom status that doesn't contain a nested
		/// status code, because the status code is required.
		/// </exception>
		/// <exception cref="SignatureNotIncludedException">
		/// Thrown if signing is required, but the SAML message is not signed by the provider.
		/// </exception>
		public virtual void SendSingleSignOnResponse(HttpContext httpContext, string userName)
		{
			this.SendSingleSignOnResponse(httpContext, userName, null, null, null);
		}

		/// <summary>
		/// Sends the SAML response from an identity provider for a service provider SSO request.
		/// </summary>
		/// <param name="httpContext">The HTTP context object for the web request.</param>
		/// <param name="userName">
		/// The user name identified by this provider. The partner service provider usually uses this name to associate with
		/// the application user.
		/// </param>
		/// <param name="attributes">
		/// The attributes associated with the user. The attributes can be SAML attributes
		/// or custom attributes.
		/// </param>
		/// <remarks>
		/// <para>
		/// The attributes parameter defines custom attributes associated with the user. Every attribute is
		/// a name-value pair. Here shows a sample.
		/// </para>
		/// <para>
		/// <c>
		/// Dictionary<string, string> attributes = new Dictionary<string, string>();
		/// attributes["role"] = "administrator";
		/// attributes["firstname"] = "admin";
		/// attributes["lastname"] = "example";
		/// </c>
		/// </para>
		/// <para>
		/// An attribute value can be an XML fragment or a string. For example, the "lastname" value
		/// in the above code sample is a string value. If an attribute value is an XML fragment, it must
		/// be a separate XML node (element). For example, the following XML fragment is an attribute value:
		/// </para>
		/// <para>
		/// <c>
		/// &lt;parent&gt;
		///     &lt;firstname&gt;first&lt;/firstname&gt;
		///     &lt;lastname&gt;last&lt;/lastname&gt;
		/// &lt;/parent&gt;
		/// </c>
		/// </para>
		/// <para>
		/// The partner application may parse the attribute value using an XML serializer or a simple parser. The SAML framework
		/// assumes that the partner application can parse the attribute value in similar ways as the attribute originated.
		/// A custom attribute value parser allows the framework to parse the value transparently.
		/// </para>
		/// <para>
		/// To resolve the issue of attribute values, you may want to define an attribute with strongly typed properties
		/// (for example, string properties "firstname" and "lastname") in your own code. Serialize the attribute to XML format
		/// and create and dispose an instance of the type <c>XmlAttributeValueParser</c> to register an XML attribute value parser.
		/// </para>
		/// <para>
		/// The SAML framework takes care of transporting the attribute value through the HTTP request and
		/// response messages and asserting the data in the SAML assertion.
		/// </para>
		/// </remarks>
		/// <exception cref="EasySamlException">
		/// This method may throw the following exceptions:<br/>
		/// 1. No pending service provider authentication request found.<br/>
		/// 2. The specified partner service provider identified by the issuer name ID
		/// is not allowed by the identity provider.<br/>
		/// 3. SAML 2.0 protocol is not supported by the specified partner service provider.
		/// This protocol doesn't support providing a custom status that doesn't contain a nested
		/// status code, because the status code is required.
		/// </exception>
		/// <exception cref="SignatureNotIncludedException">
		/// Thrown if signing is required, but the SAML message is not signed by the provider.
		/// </exception>
		public virtual void SendSingleSignOnResponse(HttpContext httpContext, string userName, IDictionary<string, string> attributes)
		{
			this.SendSingleSignOnResponse(httpContext, userName, ToAttributeArray(attributes), null, null);
		}

		/// <summary>
		/// Sends the SAML response from an identity provider for a service provider SSO request.
		/// </summary>
		/// <param name="httpContext">The HTTP context object for the web request.</param>
		/// <param name="userName">
		/// The user name identified by this provider. The partner service provider usually uses this name to associate with
		/// the application user.
		/// </param>
		/// <param name="attributes">
		/// Optional. The attributes associated with the user. The attributes can be SAML attributes
		/// or custom attributes.
		/// </param>
		/// <remarks>
		/// <para>
		/// The attributes parameter defines custom attributes associated with the user. Every attribute is
		/// a name-value pair. Here shows a sample.
		/// </para>
		/// <para>
		/// <c>
		/// Dictionary<string, string> attributes = new Dictionary<string, string>();
		/// attributes["role"] = "administrator";
		/// attributes["firstname"] = "admin";
		/// attributes["lastname"] = "example";
		/// </c>
		/// </para>
		/// <para>
		/// An attribute value can be an XML fragment or a string. For example, the "lastname" value
		/// in the above code sample is a string value. If an attribute value is an XML fragment, it must
		/// be a separate XML node (element). For example, the following XML fragment is an attribute value:
		/// </para>
		/// <para>
		/// <c>
		/// &lt;parent&gt;
		///     &lt;firstname&gt;first&lt;/firstname&gt;
		///     &lt;lastname&gt;last&lt;/lastname&gt;
		/// &lt;/parent&gt;
		/// </c>
		/// </para>
		/// <para>
		/// The partner application may parse the attribute value using an XML serializer or a simple parser. The SAML framework
		/// assumes that the partner application can parse the attribute value in similar ways as the attribute originated.
		/// A custom attribute value parser allows the framework to parse the value transparently.
		/// </para>
		/// <para>
		/// To resolve the issue of attribute values, you may want to define an attribute with strongly typed properties
		/// (for example, string properties "firstname" and "lastname") in your own code. Serialize the attribute to XML format
		/// and create and dispose an instance of the type <c>XmlAttributeValueParser</c> to register an XML attribute value parser.
		/// </para>
		/// <para>
		/// The SAML framework takes care of transporting the attribute value through the HTTP request and
		/// response messages and asserting the data in the SAML assertion.
		/// </para>
		/// </remarks>
		/// <exception cref="EasySamlException">
		/// This method may throw the following exceptions:<br/>
		/// 1. No pending service provider authentication request found.<br/>
		/// 2. The specified partner service provider identified by the issuer name ID
		/// is not allowed by the identity provider.<br/>
		/// 3. SAML 2.0 protocol is not supported by the specified partner service provider.
		/// This protocol doesn't support providing a custom status that doesn't contain a nested
		/// status code, because the status code is required.
		/// </exception>
		/// <exception cref="SignatureNotIncludedException">
		/// Thrown if signing is required, but the SAML message is not signed by the provider.
		/// </exception>
		public virtual void SendSingleSignOnResponse(HttpContext httpContext, string userName, IDictionary<string, string> attributes, string assertionConsumerServiceUrl)
		{
			this.SendSingleSignOnResponse(httpContext, userName, ToAttributeArray(attributes), null, assertionConsumerServiceUrl);
		}

		/// <summary>
		/// Sends the SAML response from an identity provider for a service provider SSO request.
		/// </summary>
		/// <param name="httpContext">The HTTP context object for the web request.</param>
		/// <param name="userName">
		/// The user name identified by this provider. The partner service provider usually uses this name to associate with
		/// the application user.
		/// </param>
		/// <param name="attributes">
		/// Optional. The attributes associated with the user. The attributes can be SAML attributes
		/// or custom attributes.
		/// </param>
		/// <remarks>
		/// <para>
		/// The attributes parameter defines custom attributes associated with the user. Every attribute is
		/// a name-value pair. Here shows a sample.
		/// </para>
		/// <para>
		/// <c>
		/// Dictionary<string, string> attributes = new Dictionary<string, string>();
		/// attributes["role"] = "administrator";
		/// attributes["firstname"] = "admin";
		/// attributes["lastname"] = "example";
		/// </c>
		/// </para>
		/// <para>
		/// An attribute value can be an XML fragment or a string. For example, the "lastname" value
		/// in the above code sample is a string value. If an attribute value is an XML fragment, it must
		/// be a separate XML node (element). For example, the following XML fragment is an attribute value:
		/// </para>
		/// <para>
		/// <c>
		/// &lt;parent&gt;
		///     &lt;firstname&gt;first&lt;/firstname&gt;
		///     &lt;lastname&gt;last&lt;/lastname&gt;
		/// &lt;/parent&gt;
		/// </c>
		/// </para>
		/// <para>
		/// The partner application may parse the attribute value using an XML serializer or a simple parser. The SAML framework
		/// assumes that the partner application can parse the attribute value in similar ways as the attribute originated.
		/// A custom attribute value parser allows the framework to parse the value transparently.
		/// </para>
		/// <para>
		/// To resolve the issue of attribute values, you may want to define an attribute with strongly typed properties
		/// (for example, string properties "firstname" and "lastname") in your own code. Serialize the attribute to XML format
		/// and create and dispose an instance of the type <c>XmlAttributeValueParser</c> to register an XML attribute value parser.
		/// </para>
		/// <para>
		/// The SAML framework takes care of transporting the attribute value through the HTTP request and
		/// response messages and asserting the data in the SAML assertion.
		/// </para>
		/// </remarks>
		/// <exception cref="EasySamlException">
		/// This method may throw the following exceptions:<br/>
		/// 1. No pending service provider authentication request found.<br/>
		/// 2. The specified partner service provider identified by the issuer name ID
		/// is not allowed by the identity provider.<br/>
		/// 3. SAML 2.0 protocol is not supported by the specified partner service provider.
		/// This protocol doesn't support providing a custom status that doesn't contain a nested
		/// status code, because the status code is required.
		/// </exception>
		/// <exception cref="SignatureNotIncludedException">
		/// Thrown if signing is required, but the SAML message is not signed by the provider.
		/// </exception>
		public virtual void SendSingleSignOnResponse(HttpContext httpContext, string userName, Attribute[] attributes)
		{
			this.SendSingleSignOnResponse(httpContext, userName, attributes, null, null);
		}

		/// <summary>
		/// Sends the SAML response from an identity provider for a service provider SSO request.
		/// </summary>
		/// <param name="httpContext">The HTTP context object for the web request.</param>
		/// <param name="userName">
		/// The user name identified by this provider. The partner service provider usually uses this name to associate with
		/// the application user.
		/// </param>
		/// <param name="attributes">
		/// Optional. The attributes associated with the user. The attributes can be SAML attributes
		/// or custom attributes.
		/// </param>
		/// <param name="assertionConsumerServiceUrl">
		/// The assertion consumer service URL received in the service provider SAML request.
		/// If this argument is not specified, it is taken from the state that was cached when the
		/// service provider initiated SSO.
		/// </param>
		/// <remarks>
		/// <para>
		/// The attributes parameter defines custom attributes associated with the user. Every attribute is
		/// a name-value pair. Here shows a sample.
		/// </para>
		/// <para>
		/// <c>
		/// Dictionary<string, string> attributes = new Dictionary<string, string>();
		/// attributes["role"] = "administrator";
		/// attributes["firstname"] = "admin";
		/// attributes["lastname"] = "example";
		/// </c>
		/// </para>
		/// <para>
		/// An attribute value can be an XML fragment or a string. For example, the "lastname" value
		/// in the above code sample is a string value. If an attribute value is an XML fragment, it must
		/// be a separate XML node (element). For example, the following XML fragment is an attribute value:
		/// </para>
		/// <para>
		/// <c>
		/// &lt;parent&gt;
		///     &lt;firstname&gt;first&lt;/firstname&gt;
		///     &lt;lastname&gt;last&lt;/lastname&gt;
		/// &lt;/parent&gt;
		/// </c>
		/// </para>
		/// <para>
		/// The partner application may parse the attribute value using an XML serializer or a simple parser. The SAML framework
		/// assumes that the partner application can parse the attribute value in similar ways as the attribute originated.
		/// A custom attribute value parser allows the framework to parse the value transparently.
		/// </para>
		/// <para>
		/// To resolve the issue of attribute values, you may want to define an attribute with strongly typed properties
		/// (for example, string properties "firstname" and "lastname") in your own code. Serialize the attribute to XML format
		/// and create and dispose an instance of the type <c>XmlAttributeValueParser</c> to register an XML attribute value parser.
		/// </para>
		/// <para>
		/// The SAML framework takes care of transporting the attribute value through the HTTP request and
		/// response messages and asserting the data in the SAML assertion.
		/// </para>
		/// </remarks>
		/// <exception cref="EasySamlException">
		/// This method may throw the following exceptions:<br/>
		/// 1. No pending service provider authentication request found.<br/>
		/// 2. The specified partner service provider identified by the issuer name ID
		/// is not allowed by the identity provider.<br/>
		/// 3. SAML 2.0 protocol is not supported by the specified partner service provider.
		/// This protocol doesn't support providing a custom status that doesn't contain a nested
		/// status code, because the status code is required.
		/// </exception>
		/// <exception cref="SignatureNotIncludedException">
		/// Thrown if signing is required, but the SAML message is not signed by the provider.
		/// </exception>
		public virtual void SendSingleSignOnResponse(HttpContext httpContext, string userName, Attribute[] attributes, string assertionConsumerServiceUrl)
		{
			this.SendSingleSignOnResponse(httpContext, userName, attributes, null, assertionConsumerServiceUrl);
		}

		#endregion
	}
}
