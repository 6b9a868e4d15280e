/*
 * Gives every SAML error condition a fixed integer code, with Success at 0 and GeneralFailure at
 * -1. Codes are grouped into numeric bands: the 1000s cover failures to send or post, the 2000s
 * cover XML shape, value conversion, signature and SAML 1.1 message checks, and the 3000s, opening
 * at XmlIsNotASaml20Assertion, cover SAML 2.0 assertion, metadata, protocol, binding and
 * encryption conditions. Every member has an explicit value, so reordering or inserting members
 * does not renumber the others.
 */
namespace ComponentPro.Saml
{
	/// <summary>
	/// Numbers are not contiguous: 2026, 2029, 3049, 3064, 3077 and 3100 have no member, so a cast
	/// from an arbitrary integer may give an unnamed value, which Enum.IsDefined reports as
	/// undefined.
	/// </summary>
	public enum SamlExceptionStatus
	{
		/// <summary>
		/// Being 0, Success is the value of default(SamlExceptionStatus) and of any field of this
		/// type that was never assigned.
		/// </summary>
		Success = 0,

		/// <summary>
		/// The 1000 band covers failures to send a SAML message or an HTTP POST, plus a message
		/// that is not an HTTP POST.
		/// </summary>
		FailedToSendSaml = 1000,
		FailedToSendSamlHttpPost = 1001,
		MessageIsNotAnHttpPost = 1002,

		XmlIsNotAnAction = 2000,
		XmlIsNotAnAdvice = 2001,

		InvalidXmlData = 2002,
		FailedToConvertVersionNumber = 2003,

		XmlIsNotAAssertionIdReference = 2004,
		MissingTheAssertionId = 2005,

		XmlIsNotAnAttribute = 2006,
		/// <summary>
		/// 2907 lies outside the 2000 to 2063 run, so a range test such as 2000 to 2099 does not
		/// include it.
		/// </summary>
		XmlIsNotASubjectConfirmationData = 2907,

		XmlIsNotAnAttributeDesignator = 2007,

		XmlIsNotAnAttributeStatement = 2008,
		FailedToSerializeAttributeValue = 2009,

		XmlIsNotAnAttributeValue = 2010,

		FailedToDeserialize = 2011,
		XmlIsNotAnAudience = 2012,
		XmlIsNotAnAudienceRestrictionCondition = 2013,
		AuthenticationStatement = 2014,
		XmlIsNotAnAuthorityBinding = 2015,

		XmlIsNotAnAuthorizationDecisionStatement = 2016,
		InvalidXmlDecisionAttributeValue = 2017,

		XmlIsNotConditions = 2018,
		XmlIsNotAConfirmationMethod = 2019,
		XmlIsNotACacheCondition = 2020,
		XmlIsNotAnEvidence = 2021,

		XmlIsNotANameIdentifier = 2022,
		XmlIsNotASubject = 2023,
		XmlIsNotASubjectConfirmation = 2024,
		XmlIsNotASubjectLocality = 2025,
		XmlIsNotASoapMessage = 2027,

		SoapBodyIsMissing = 2028,
		SoapBodyIsEmpty = 2030,
		InvalidSoapVersionNumber = 2031,
		SourceIdLengthIsInvalid = 2032,
		AssertionHandleLengthIsInvalid = 2033,
		ArtifactLengthIsInvalid = 2034,
		ArtifactTypeCodeIsInvalid = 2035,
		XmlIsNotAStatusCode = 2036,
		FailedToCreateX509CertificateCollection = 2037,
		FailedToCreateKeyInfoUsingX509Certificate = 2038,
		FailedToGenerateXmlSignature = 2039,
		FailedToCreateKeyInfoUsingX509Data = 2040,
		FailedToExtractX509Certificate = 2041,
		FailedToExtractKeyInfoFromXml = 2042,
		NoSigningKey = 2043,
		FailedToCreateKeyInfoUsingSigningKey = 2044,
		FailedToEncodeMessage = 2045,
		TheXmlDoesNotContainAnSignature = 2046,
		FailedToVerifyTheXmlSignature = 2047,
		XmlIsNotAStatusDetail = 2048,
		XmlIsNotAnAuthenticationQuery = 2049,
		XmlIsNotASamlv11RequestMessage = 2050,
		/// <summary>
		/// Declared between 2050 and 2051 but valued 2550, so sorting by value differs from
		/// declaration order here.
		/// </summary>
		XmlIsNotASamlv11ResponseMessage = 2550,
		XmlIsNotAnAuthorizationDecisionQuery = 2051,
		XmlIsNotAnAttributeQuery = 2052,
		XmlIsNotAStatusMessage = 2053,
		XmlIsNotARespondWith = 2054,
		MissingTheResponseId = 2055,
		MissingTheRequestId = 2056,
		XmlIsNotAStatus = 2057,
		
		XmlIsNotAnAssertionArtifact = 2058,
		
		FailedToConvertFromBase64String = 2059,
		
		FailedToConvertToDateTime = 2060,
		FailedToConvertToInt = 2061,
		
		FailedToDecodeMessage = 2062,
		
		UnableToWriteSendPostForm = 2063,

		/// <summary>
		/// The 3000 band opens here, at 3000.
		/// </summary>
		XmlIsNotASaml20Assertion = 3000,
		XmlIsNotAnAssertionIdRef = 3001,
		SamlAssertionDoesNotContainAnIssuer = 3002,
		XmlIsNotAnAuthenticatingAuthority = 3003,
		XmlIsNotAnAuthenticationContext = 3004,
		XmlIsNotAnAuthnContextDecl = 3005,
		XmlIsNotAnAuthnContextDeclRef = 3006,
		XmlIsNotAnAuthnStatement = 3007,
		XmlIsNotAnAuthzDecisionStatement = 3008,
		XmlIsNotAnAuthnContextClassRef = 3009,
		XmlIsNotABaseId = 3010,
		XmlIsNotAnEncryptedAssertion = 3011,
		XmlIsNotAnEncryptedAttribute = 3012,
		XmlIsNotAOneTimeUse = 3013,
		XmlIsNotAnEncryptedId = 3014,
		XmlIsNotANewEncryptedId = 3015,
		XmlIsNotAProxyRestriction = 3016,
		FailedToConvertCount = 3017,

		KeyTypeIsNotSupported = 3019,
		
		XmlIsNotAnAdditionalMetadataLocation = 3020,
		XmlIsNotAnAffiliationDescriptor = 3021,
		XmlIsNotAAttributeAuthorityDescriptor = 3022,
		XmlIsNotAnAttributeConsumingService = 3023,
		FailedToConvertIndexToInteger = 3024,
		/// <summary>
		/// 3525 belongs to the 3500s run further down, not beside its neighbours 3024 and 3026.
		/// </summary>
		XmlIsNotAnAuthenticatingAuthorityDescriptor = 3525,
		XmlIsNotAnEntitiesDescriptor = 3026,
		FailedToConvertTextToDuration = 3027,
		SamlObjectIsNotSigned = 3028,
		/// <summary>
		/// 3228 and 3229 sit apart from the 3028 and 3029 declared around them.
		/// </summary>
		FailedToSendReceiveIdOverUri = 3228,
		FailedToSendResponseOverUri = 3229,
		EntityIdUriIsTooLong = 3029,
		XmlIsNotAnExtensions = 3030,
		XmlIsNotAnIdpSsoDescriptor = 3031,
		XmlIsNotAKeyDescriptor = 3032,
		XmlIsNotAnOrganization = 3033,
		XmlIsNotAnOrganizationDisplayName = 3034,
		XmlIsNotAnOrganizationName = 3035,
		XmlIsNotAnOrganizationUrl = 3036,
		XmlIsNotAPdpDescriptor = 3037,
		XmlIsNotARequestedAttribute = 3038,
		XmlIsNotARoleDescriptor = 3039,
		MissingId = 3040,
		XmlIsNotAnSpSsoDescriptor = 3041,
		XmlIsNotAnArtifact = 3042,
		XmlIsNotAnArtifactResponse = 3043,
		XmlIsNotAnAssertionIdRequest = 3044,
		XmlIsNotAnAuthenticationRequest = 3045,
		XmlIsNotAnAuthenticationDecisionQuery = 3046,
		XmlIsNotALogoutRequest = 3047,
		XmlIsNotALogoutResponse = 3048,
		XmlIsNotAnIdpEntry = 3050,
		XmlIsNotAGetComplete = 3051,
		XmlIsNotAnIdpList = 3052,
		XmlIsNotAManageNameIdRequest = 3053,
		XmlIsNotAManageNameIdResponse = 3054,
		XmlIsNotANameIdMappingRequest = 3055,
		XmlIsNotANameIdMappingResponse = 3056,
		XmlIsNotANameIdPolicy = 3057,
		XmlIsNotANewId = 3058,
		XmlIsNotRequesterId = 3059,
		MissingSamlMessageId = 3060,
		XmlIsNotAScoping = 3061,
		FailedToConvertProxyCountToInteger = 3062,
		XmlIsNotASessionIndex = 3063,
		XmlIsNotASubjectQuery = 3065,
		XmlIsNotATerminate = 3066,
		FailedToConvertToBoolean = 3067,
		XmlIsNotAnArtifactResolve = 3068,
		XmlIsNotASamlResponse = 3069,
		XmlIsNotAContactPerson = 3070,
		FailedToReceiveLogoutResponse = 3071,
		FailedToReceiveArtifactResolveRequest = 3072,
		FailedToSendArtifactResponse = 3073,
		FailedToSendReceiveArtifactRequestResponse = 3074,
		FailedToSendLogoutRequest = 3075,
		FailedToSendArtifact = 3076,
		FailedToSendReceiveRequestResponseBySoap = 3078,
		FailedToSendLogoutResponse = 3079,
		FailedToReceiveArtifact = 3080,
		FailedToReceiveLogoutMessage = 3081,
		FailedToReceiveLogoutRequest = 3082,
		FailedToEncryptSamlAssertion = 3083,
		/// <summary>
		/// Each decrypt code here is its encrypt code plus 300: 3083 becomes 3383 for assertions
		/// and 3084 becomes 3384 for attributes, while FailedToDecryptId simply follows at 3086.
		/// </summary>
		FailedToDecryptSamlAssertion = 3383,
		FailedToEncryptSamlAttribute = 3084,
		FailedToDecryptSamlAttribute = 3384,
		FailedToEncryptId = 3085,
		FailedToDecryptId = 3086,
		UnsupportedKeyEncryptionMethod = 3087,
		FailedToDecryptXml = 3088,
		X509CertificateDoesNotContainAPrivateKey = 3089,
		FailedToEncryptXml = 3090,
		UnsupportedDataEncryptionMethod = 3091,
		KeySizeDoesNotMatchTheKeyAlgorithm = 3092,
		EncryptedDataDoesNotContainAnyEncryptedKeyInfo = 3093,
		NoDataEncryptionMethodHasBeenSpecified = 3094,
		ArtifactEndPointIndexLengthIsInvalid = 3095,
		SamlArtHiddenFieldIsMissing = 3096,
		FailedToReceiveArtifactInForm = 3097,

		QueryStringIsMissingSamlArt = 3098,
		InvalidMessageHandleLength = 3099,
		
		Type4ArtifactIsTooShort = 3101,
		Type4ArtifactIsInvalid = 3102,
		FailedToReceiveResponse = 3103,
		FailedToSendRequest = 3104,
		FailedToSendResponse = 3105,
		VariableIsMissing = 3106,
		FailedToConvertSamlMessage = 3107,
		FailedToSendSamlMessageOverSoap = 3108,
		NoSamlMessageFormVariable = 3109,
		FailedToReceiveRequest = 3110,
		FailedToCreateHttpRedirectUrl = 3111,
		FailedToConvertHttpRedirectEncodedMessage = 3112,
		FailedToConvertHttpRedirectSignature = 3113,
		NoSamlMessageQueryStringParameter = 3114,
		FailedToGetRequest = 3115,
		FailedToGetResponse = 3116,
		QueryStringIsMissing = 3117,
		MissingSignatureAlgorithm = 3118,
		KeyTypeDoesNotMatchTheSignatureAlgorithm = 3119,
		SignatureAlgorithmIsNotSupported = 3120,
		FailedToSendReceiveRequestResponseOverSoap = 3121,
		FailedToReceiveId = 3122,
		FailedToSendIdReceiveResponse = 3123,
		InvalidBinding = 3124,
		FailedToReceiveRequestSoap = 3125,
		FailedToSendResponseSoap = 3126,
		FailedToReceiveRequestOverPaos = 3127,
		FailedToReceiveResponseOverPaos = 3128,
		FailedToSendResponseOverPaos = 3129,
		FailedToSendRequestOverPaos = 3130,

		/// <summary>
		/// 2011 is also the value of FailedToDeserialize, so the two names are one value: they
		/// compare equal, one switch cannot have a case for each, and ToString on 2011 may give
		/// either name.
		/// </summary>
		FailedToDeserializeAttributeValue = 2011,
		/// <summary>
		/// Most members from here use a 3513 to 3541 run; XmlIsNotAnArtifactResolutionService
		/// (3018) and XmlIsNotAnAuthzService (3025) instead take free slots in the lower 3000s.
		/// </summary>
		XmlIsNotAnAudienceRestriction = 3513,
		XmlIsNotANameIdFormat = 3514,
		XmlIsNotAnAttributeProfile = 3515,
		XmlIsNotAnNameIdMappingService = 3516,
		XmlIsNotAnSingleSignOnService = 3517,
		XmlIsNotAnArtifactResolutionService = 3018,
		XmlIsNotASingleLogoutService = 3519,
		XmlIsNotAManageNameIdService = 3520,
		XmlIsNotAnAssertionConsumerService = 3521,
		XmlIsNotAServiceName = 3522,
		XmlIsNotAServiceDescription = 3523,
		XmlIsNotAnAttributeService = 3524,
		XmlIsNotAnAuthzService = 3025,
		XmlIsNotAnAuthnQueryService = 3526,
		XmlIsNotAnAssertionIdRequestService = 3527,
		XmlIsNotAnEntityDescriptor = 3528,
		XmlAttributeIsMissing = 3529,
		XmlElementIsMissing = 3530,
		XmlElementUnexpected = 3531,
		XmlInvalidNamespace = 3532,
		InternalError = 3533,
		UnsupportedEncryptionAlgorithm = 3534,
		KeySizeDoesntMatchEncryptionMethod = 3535,
		UnsupportedKeyEncryptionAlgorithm = 3536,
		CouldNotConvertValueToBoolean = 3537,
		QueryStringDoesNotContainParameter = 3538,
		NoRedirectBindingMessage = 3539,
		MissingParameter = 3540,
		InvalidAttributeValue = 3541,

		/// <summary>
		/// This is the only negative member, so a failure test written as status &gt; 0 misses it,
		/// while status != Success catches it.
		/// </summary>
		GeneralFailure = -1
	}
}
