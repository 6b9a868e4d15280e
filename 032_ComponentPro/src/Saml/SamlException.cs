using System;
using ComponentPro.Saml.Diagnostics;
#if !(NET_1_1 || NET_1_0 || SERVICE_15 || SERVICE_16)
using System.Runtime.Serialization;
#endif

namespace ComponentPro.Saml {
    /// <summary>
    /// This exception is thrown by the <see cref="SamlSerializer">SamlSerializer</see>,
    /// <see cref="SamlSigner">SamlSigner</see>,
    /// <see cref="HttpArtifactBinding">HttpArtifactBinding</see>,
    /// <see cref="HttpPostBinding">HttpPostBinding</see>,
    /// <see cref="HttpRedirectBinding">HttpRedirectBinding</see> along with other classes
    /// of
    /// ComponentSaml .NET Edition in case of any error.
    /// <p><b>Severity:</b> Error. This error must be caught and handled.</p>
    /// </summary>
    #if !(NET_1_1 || NET_1_0 || SERVICE_15 || SERVICE_16)
    [Serializable]
    public class SamlException : Exception, ISerializable
    #else
    public class SamlException : Exception
    #endif
    {
        /// <summary>
        /// Status code of the exception.
        /// </summary>
        SamlExceptionStatus _status;

        /// <summary>
        /// Creates a new instance of the SamlException class with a general failure error.
        /// </summary>
        public SamlException()
            : this(SamlExceptionStatus.GeneralFailure)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="SamlException">SamlException</see>
        /// class with a specified SAML exception status and a list of arguments associated with
        /// the exception message.
        /// </summary>
        /// <param name="status"> SAML exception status.</param>
        /// <param name="parameters">Parameters to build the exception message.</param>
        public SamlException(SamlExceptionStatus status, params object[] parameters)
            : this(GetMessage(status, parameters))
        {
            this._status = status;
        }

        /// <summary>
        /// Creates a new instance of the SamlException class with a specified error message.
        /// </summary>
        /// <param name="message">Error message.</param>
        public SamlException(string message)
            : base(message)
        {
            Saml.Diagnostics.SamlTrace.Log(LogLevel.Error, message);
        }

        #if !(NET_1_1 || NET_1_0 || SERVICE_15 || SERVICE_16)
        /// <summary>
        /// Constructs a new instance of the SamlException class with serialized data.
        /// </summary>
        /// <param name="info">SerializationInfo to populate with data.</param>
        /// <param name="context">Destination for this serialization.</param>
        protected SamlException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            this._status = (SamlExceptionStatus) info.GetInt32("Status");
        }
        #endif

        /// <summary>
        /// Creates a new instance of the SamlException class with a specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="innerException">
        /// Exception that is the cause of this exception.
        /// </param>
        /// <returns>
        /// New instance of the <see cref="SamlException">SamlException</see>
        /// class.
        /// </returns>
        public SamlException(
            string message,
            Exception innerException)
            : base(message, innerException)
        {
            SamlTrace.Log(innerException, message);
        }

        /// <summary>
        /// Creates a new instance of the SamlException class with a specified error message,
        /// a specified exception and a list of arguments associated with the exception message.
        /// </summary>
        /// <param name="status">Status of the exception.</param>
        /// <param name="innerException">
        /// Exception that is the cause of this exception.
        /// </param>
        /// <param name="parameters">Parameters to build the exception message.</param>
        /// <returns>
        /// New instance of the <see cref="SamlException">SamlException</see>
        /// class.
        /// </returns>
        public SamlException(
            Exception innerException,
            SamlExceptionStatus status,
            params object[] parameters)
            : this(GetMessage(status, parameters), innerException)
        {
            this._status = status;
        }

        /// <summary>
        /// Build the exception message from the SAML exception status.
        /// </summary>
        /// <param name="status">
        /// Saml exception status.
        /// </param>
        /// <param name="parameters">
        /// Parameters to replace in the message.
        /// </param>
        /// <returns>
        /// Exception message.
        /// </returns>
        internal static string GetMessage(
            SamlExceptionStatus status,
            params object[] parameters)
        {
            string message;

            switch (status)
            {
                case SamlExceptionStatus.GeneralFailure:
                    message =
                        string.Format(
                            null,
                            "General failure.",
                            parameters);
                    break;

                case SamlExceptionStatus.FailedToSendSaml:
                    message =
                        string.Format(
                            null,
                            "Unable to send SAML request over SOAP.", parameters);
                    break;

                case SamlExceptionStatus.FailedToSendSamlHttpPost:
                    message =
                        string.Format(
                            null,
                            "Failed to send SAML message over HTTP POST.", parameters);
                    break;

                case SamlExceptionStatus.MessageIsNotAnHttpPost:
                    message =
                        string.Format(
                            null,
                            "The message is not an HTTP POST.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAction:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not an Action.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAdvice:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not an Advice.", parameters);
                    break;

                case SamlExceptionStatus.InvalidXmlData:
                    message =
                        string.Format(
                            null,
                            "Invalid XML data. This is not a valid SAML v1.1 Assertion.", parameters);
                    break;

                case SamlExceptionStatus.FailedToConvertVersionNumber:
                    message =
                        string.Format(
                            null,
                            "Unable to convert version number to an integer.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAAssertionIdReference:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not a SAML AssertionIDReference.",
                            parameters);
                    break;

                case SamlExceptionStatus.MissingTheAssertionId:
                    message =
                        string.Format(
                            null,
                            "Missing assertion ID.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAttribute:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not an Attribute.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAttributeDesignator:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not an AttributeDesignator.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAttributeStatement:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not an AttributeStatement.", parameters);
                    break;

                case SamlExceptionStatus.FailedToSerializeAttributeValue:
                    message =
                        string.Format(
                            null,
                            "Unable to serialize attribute value.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAttributeValue:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not an AttributeValue.", parameters);
                    break;

                case SamlExceptionStatus.FailedToDeserialize:
                    message =
                        string.Format(
                            null,
                            "Unable to deserialize attribute value.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAudience:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not an Audience.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAudienceRestrictionCondition:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not an AudienceRestrictionCondition.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAudienceRestriction:
                    message =
                        string.Format(
                            null,
                            "Xml is not an audience restriction.",
                            parameters);
                    break;

                case SamlExceptionStatus.AuthenticationStatement:
                    message =
                        string.Format(
                            null,
                            "The XML element is not an AuthenticationStatement.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAuthorityBinding:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not an AuthorityBinding.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAuthorizationDecisionStatement:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not an AuthorizationDecisionStatement.",
                            parameters);
                    break;

                case SamlExceptionStatus.InvalidXmlDecisionAttributeValue:
                    message =
                        string.Format(
                            null,
                            "Invalid XML decision attribute value.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotConditions:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not a Conditions.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAConfirmationMethod:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not a ConfirmationMethod.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotACacheCondition:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not a CacheCondition.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnEvidence:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not an Evidence.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotANameIdentifier:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not a NameIdentifier.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotASubject:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not a Subject.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotASubjectConfirmation:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not a SubjectConfirmation.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotASubjectConfirmationData:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not a SubjectConfirmationData.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotASubjectLocality:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not a subject locality.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotASoapMessage:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not a SOAP message.", parameters);
                    break;

                case SamlExceptionStatus.SoapBodyIsMissing:
                    message =
                        string.Format(
                            null,
                            "Missing SOAP body.", parameters);
                    break;

                case SamlExceptionStatus.SoapBodyIsEmpty:
                    message =
                        string.Format(
                            null, "SOAP body cannot be empty.", parameters);
                    break;

                case SamlExceptionStatus.InvalidSoapVersionNumber:
                    message =
                        string.Format(
                            null,
                            "Invalid SOAP version number.", parameters);
                    break;

                case SamlExceptionStatus.SourceIdLengthIsInvalid:
                    message =
                        string.Format(
                            null,
                            "Invalid source identifier length.", parameters);
                    break;

                case SamlExceptionStatus.AssertionHandleLengthIsInvalid:
                    message =
                        string.Format(
                            null,
                            "The assertion handle length is invalid.",
                            parameters);
                    break;

                case SamlExceptionStatus.ArtifactLengthIsInvalid:
                    message =
                        string.Format(
                            null,
                            "The artifact length is invalid.", parameters);
                    break;

                case SamlExceptionStatus.ArtifactTypeCodeIsInvalid:
                    message =
                        string.Format(
                            null,
                            "The artifact type code is invalid.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAStatusCode:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not a Status Code.", parameters);
                    break;

                case SamlExceptionStatus.FailedToCreateX509CertificateCollection:
                    message =
                        string.Format(
                            null,
                            "Unable to create X.509 certificate collection.",
                            parameters);
                    break;

                case SamlExceptionStatus.FailedToCreateKeyInfoUsingX509Certificate:
                    message =
                        string.Format(
                            null,
                            "Unable to create key info using X.509 certificate.",
                            parameters);
                    break;

                case SamlExceptionStatus.FailedToGenerateXmlSignature:
                    message =
                        string.Format(
                            null,
                            "Unable to generate XML signature.",
                            parameters);
                    break;

                case SamlExceptionStatus.FailedToCreateKeyInfoUsingX509Data:
                    message =
                        string.Format(
                            null,
                            "Unable to create key info using X.509 data.",
                            parameters);
                    break;

                case SamlExceptionStatus.FailedToExtractX509Certificate:
                    message =
                        string.Format(
                            null,
                            "Unable to extract X.509 certificate from XML.",
                            parameters);
                    break;

                case SamlExceptionStatus.FailedToExtractKeyInfoFromXml:
                    message =
                        string.Format(
                            null,
                            "Unable to extract key info from XML.",
                            parameters);
                    break;

                case SamlExceptionStatus.NoSigningKey:
                    message =
                        string.Format(
                            null, "No signing key could be found in the key info.", parameters);
                    break;

                case SamlExceptionStatus.FailedToCreateKeyInfoUsingSigningKey:
                    message =
                        string.Format(
                            null,
                            "Unable to create key info using signing key.",
                            parameters);
                    break;

                case SamlExceptionStatus.FailedToEncodeMessage:
                    message =
                        string.Format(
                            null,
                            "Failed to encode SAML message using deflate.",
                            parameters);
                    break;

                case SamlExceptionStatus.FailedToDecodeMessage:
                    message =
                        string.Format(
                            null,
                            "Failed to decode SAML message.",
                            parameters);
                    break;

                case SamlExceptionStatus.UnableToWriteSendPostForm:
                    message =
                        string.Format(
                            null,
                            "Unable to write Form data to the response stream.", parameters);
                    break;

                case SamlExceptionStatus.TheXmlDoesNotContainAnSignature:
                    message =
                        string.Format(
                            null,
                            "No signature found in the XML.",
                            parameters);
                    break;

                case SamlExceptionStatus.FailedToVerifyTheXmlSignature:
                    message =
                        string.Format(
                            null,
                            "Unable to verify the XML signature.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAStatusDetail:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not a Status Detail.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAuthenticationQuery:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not an authentication query.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotASamlv11RequestMessage:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not a SAML v1.1 request message.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotASamlv11ResponseMessage:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not a SAML v1.1 response message.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAuthorizationDecisionQuery:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not an authorization decision query.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAttributeQuery:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not an attribute query.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAStatusMessage:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not a Status Message.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotARespondWith:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not a respond with.", parameters);
                    break;

                case SamlExceptionStatus.MissingTheResponseId:
                    message =
                        string.Format(
                            null,
                            "Missing response ID.", parameters);
                    break;

                case SamlExceptionStatus.MissingTheRequestId:
                    message =
                        string.Format(
                            null,
                            "Missing request ID.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAStatus:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not a Status.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAssertionArtifact:
                    message =
                        string.Format(
                            null,
                            "Invalid XML element. This is not an assertion artifact.", parameters);
                    break;

                case SamlExceptionStatus.FailedToConvertFromBase64String:
                    message =
                        string.Format(
                            null,
                            "Unable to convert from base 64 string.",
                            parameters);
                    break;

                case SamlExceptionStatus.FailedToConvertToDateTime:
                    message =
                        string.Format(
                            null,
                            "Unable to convert text to date and time. Attribute name '{1}'.",
                            parameters);
                    break;

                case SamlExceptionStatus.FailedToConvertToInt:
                    message =
                        string.Format(
                            null, "Failed to convert to integer. Attribute name '{0}'.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotASaml20Assertion:
                    message =
                        string.Format(
                            null,
                            "Xml is not a saml20 assertion.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAssertionIdRef:
                    message =
                        string.Format(
                            null, "Xml is not an assertion id ref.",
                            parameters);
                    break;

                case SamlExceptionStatus.SamlAssertionDoesNotContainAnIssuer:
                    message =
                        string.Format(
                            null,
                            "Saml assertion does not contain an issuer.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAuthenticatingAuthority:
                    message =
                        string.Format(
                            null,
                            "Xml is not an authenticating authority.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAuthenticationContext:
                    message =
                        string.Format(
                            null,
                            "Xml is not an authentication context.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAuthnContextDecl:
                    message =
                        string.Format(
                            null,
                            "Xml is not an authn context decl.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAuthnContextDeclRef:
                    message =
                        string.Format(
                            null,
                            "Xml is not an authn context decl ref.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAuthnStatement:
                    message =
                        string.Format(
                            null,
                            "Xml is not an authn statement.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAuthzDecisionStatement:
                    message =
                        string.Format(
                            null,
                            "Xml is not an authz decision statement.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAuthnContextClassRef:
                    message =
                        string.Format(
                            null,
                            "Xml is not an authn context class ref.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotABaseId:
                    message =
                        string.Format(
                            null,
                            "Xml is not a base id.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnEncryptedAssertion:
                    message =
                        string.Format(
                            null,
                            "Xml is not an encrypted assertion.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnEncryptedAttribute:
                    message =
                        string.Format(
                            null,
                            "Xml is not an encrypted attribute.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAOneTimeUse:
                    message =
                        string.Format(
                            null, "Xml is not a one time use.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnEncryptedId:
                    message =
                        string.Format(
                            null,
                            "Xml is not an encrypted id.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotANewEncryptedId:
                    message =
                        string.Format(
                            null,
                            "Xml is not a new encrypted id.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAProxyRestriction:
                    message =
                        string.Format(
                            null,
                            "Xml is not a proxy restriction.", parameters);
                    break;

                case SamlExceptionStatus.FailedToConvertCount:
                    message =
                        string.Format(
                            null, "Failed to convert count.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnArtifactResolutionService:
                    message =
                        string.Format(
                            null,
                            "Xml is not an artifact resolution service.", parameters);
                    break;

                case SamlExceptionStatus.KeyTypeIsNotSupported:
                    message =
                        string.Format(
                            null, "Key type '{0}' is not supported.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAdditionalMetadataLocation:
                    message =
                        string.Format(
                            null,
                            "Xml is not an additional metadata location.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAffiliationDescriptor:
                    message =
                        string.Format(
                            null,
                            "Xml is not an affiliation descriptor.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAAttributeAuthorityDescriptor:
                    message =
                        string.Format(
                            null,
                            "Xml is not a attribute authority descriptor.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAttributeConsumingService:
                    message =
                        string.Format(
                            null,
                            "Xml is not an attribute consuming service.",
                            parameters);
                    break;

                case SamlExceptionStatus.FailedToConvertIndexToInteger:
                    message =
                        string.Format(
                            null,
                            "Failed to convert index to integer.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAuthzService:
                    message =
                        string.Format(
                            null,
                            "Xml is not an authz service.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnEntitiesDescriptor:
                    message =
                        string.Format(
                            null,
                            "Xml is not an entities descriptor.",
                            parameters);
                    break;

                case SamlExceptionStatus.FailedToConvertTextToDuration:
                    message =
                        string.Format(
                            null,
                            "Failed to convert text to duration '{0}'.",
                            parameters);
                    break;

                case SamlExceptionStatus.SamlObjectIsNotSigned:
                    message =
                        string.Format(
                            null,
                            "Saml object is not signed.", parameters);
                    break;

                case SamlExceptionStatus.EntityIdUriIsTooLong:
                    message =
                        string.Format(
                            null,
                            "Entity id uri is too long.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnExtensions:
                    message =
                        string.Format(
                            null,
                            "Xml is not an extensions.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnIdpSsoDescriptor:
                    message =
                        string.Format(
                            null,
                            "Xml is not an idp sso descriptor.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAKeyDescriptor:
                    message =
                        string.Format(
                            null,
                            "Xml is not a key descriptor.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnOrganization:
                    message =
                        string.Format(
                            null,
                            "Xml is not an organization.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnOrganizationDisplayName:
                    message =
                        string.Format(
                            null,
                            "Xml is not an organization display name.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnOrganizationName:
                    message =
                        string.Format(
                            null,
                            "Xml is not an organization name.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnOrganizationUrl:
                    message =
                        string.Format(
                            null,
                            "Xml is not an organization url.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAPdpDescriptor:
                    message =
                        string.Format(
                            null,
                            "Xml is not a pdp descriptor.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotARequestedAttribute:
                    message =
                        string.Format(
                            null,
                            "Xml is not a requested attribute.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotARoleDescriptor:
                    message =
                        string.Format(
                            null,
                            "Xml is not a role descriptor.", parameters);
                    break;

                case SamlExceptionStatus.MissingId:
                    message =
                        string.Format(
                            null, "Missing id.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnSpSsoDescriptor:
                    message =
                        string.Format(
                            null,
                            "Xml is not an sp sso descriptor.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnArtifact:
                    message =
                        string.Format(
                            null,
                            "Xml is not an artifact.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnArtifactResponse:
                    message =
                        string.Format(
                            null,
                            "Xml is not an artifact response.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAssertionIdRequest:
                    message =
                        string.Format(
                            null,
                            "Xml is not an assertion id request.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAuthenticationRequest:
                    message =
                        string.Format(
                            null,
                            "Xml is not an authentication request.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAuthenticationDecisionQuery:
                    message =
                        string.Format(
                            null,
                            "Xml is not an authentication decision query.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotALogoutRequest:
                    message =
                        string.Format(
                            null,
                            "Xml is not a logout request.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotALogoutResponse:
                    message =
                        string.Format(
                            null,
                            "Xml is not a logout response.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnIdpEntry:
                    message =
                        string.Format(
                            null,
                            "Xml is not an idp entry.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAGetComplete:
                    message =
                        string.Format(
                            null,
                            "Xml is not a get complete.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnIdpList:
                    message =
                        string.Format(
                            null,
                            "Xml is not an idp list.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAManageNameIdRequest:
                    message =
                        string.Format(
                            null,
                            "Xml is not a manage name id request.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAManageNameIdResponse:
                    message =
                        string.Format(
                            null,
                            "Xml is not a manage name id response.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotANameIdMappingRequest:
                    message =
                        string.Format(
                            null,
                            "Xml is not a name id mapping request.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotANameIdMappingResponse:
                    message =
                        string.Format(
                            null,
                            "Xml is not a name id mapping response.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotANameIdPolicy:
                    message =
                        string.Format(
                            null,
                            "Xml is not a name id policy.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotANewId:
                    message =
                        string.Format(
                            null, "Xml is not a new id.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotRequesterId:
                    message =
                        string.Format(
                            null, "Xml is not requester id.", parameters);
                    break;

                case SamlExceptionStatus.MissingSamlMessageId:
                    message =
                        string.Format(
                            null,
                            "Missing saml message id.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAScoping:
                    message =
                        string.Format(
                            null,
                            "Xml is not a scoping.", parameters);
                    break;

                case SamlExceptionStatus.FailedToConvertProxyCountToInteger:
                    message =
                        string.Format(
                            null,
                            "Failed to convert proxy count to integer.",
                            parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotASessionIndex:
                    message =
                        string.Format(
                            null,
                            "Xml is not a session index.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotASubjectQuery:
                    message =
                        string.Format(
                            null,
                            "Xml is not a subject query.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotATerminate:
                    message =
                        string.Format(
                            null,
                            "Xml is not a terminate.", parameters);
                    break;

                case SamlExceptionStatus.FailedToConvertToBoolean:
                    message =
                        string.Format(
                            null,
                            "Failed to convert to boolean '{0}'. Attribute name '{1}'.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnArtifactResolve:
                    message =
                        string.Format(
                            null,
                            "Xml is not an artifact resolve.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotASamlResponse:
                    message =
                        string.Format(
                            null,
                            "Xml is not a saml response.", parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAContactPerson:
                    message =
                        string.Format(
                            null,
                            "Xml is not a contact person.", parameters);
                    break;

                case SamlExceptionStatus.FailedToReceiveLogoutResponse:
                    message =
                        string.Format(
                            null,
                            "Failed to receive logout response.",
                            parameters);
                    break;

                case SamlExceptionStatus.FailedToReceiveArtifactResolveRequest:
                    message =
                        string.Format(
                            null,
                            "Failed to receive artifact resolve request.",
                            parameters);
                    break;

                case SamlExceptionStatus.FailedToSendArtifactResponse:
                    message =
                        string.Format(
                            null,
                            "Failed to send artifact response.",
                            parameters);
                    break;

                case SamlExceptionStatus.FailedToSendReceiveArtifactRequestResponse:
                    message =
                        string.Format(
                            null,
                            "Failed to send receive artifact request response.",
                            parameters);
                    break;

                case SamlExceptionStatus.FailedToSendLogoutRequest:
                    message =
                        string.Format(
                            null,
                            "Failed to send logout request.", parameters);
                    break;

                case SamlExceptionStatus.FailedToSendArtifact:
                    message =
                        string.Format(
                            null,
                            "Failed to send artifact.", parameters);
                    break;

                case SamlExceptionStatus.FailedToSendReceiveRequestResponseBySoap:
                    message =
                        string.Format(
                            null,
                            "Failed to send request and receive response over SOAP.",
                            parameters);
                    break;

                case SamlExceptionStatus.FailedToSendLogoutResponse:
                    message =
                        string.Format(
                            null,
                            "Failed to send logout response.",
                            parameters);
                    break;

                case SamlExceptionStatus.FailedToReceiveArtifact:
                    message =
                        string.Format(
                            null,
                            "Failed to receive artifact.", parameters);
                    break;

                case SamlExceptionStatus.FailedToReceiveLogoutMessage:
                    message =
                        string.Format(
                            null,
                            "Failed to receive logout message.",
                            parameters);
                    break;

                case SamlExceptionStatus.FailedToReceiveLogoutRequest:
                    message =
                        string.Format(
                            null,
                            "Failed to receive logout request.",
                            parameters);
                    break;

                case SamlExceptionStatus.FailedToDecryptSamlAssertion:
                    message = String.Format(null,
                                            "Failed to decrypt saml assertion.",
                                            parameters);
                    break;

                case SamlExceptionStatus.FailedToDecryptSamlAttribute:
                    message = String.Format(null,
                                            "Failed to decrypt saml attribute.",
                                            parameters);
                    break;

                case SamlExceptionStatus.FailedToEncryptSamlAssertion:
                    message =
                        String.Format(null,
                                      "Failed to encrypt saml assertion.",
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToEncryptSamlAttribute:
                    message = String.Format(null,
                                            "Failed to encrypt saml attribute.",
                                            parameters);
                    break;

                case SamlExceptionStatus.FailedToEncryptId:
                    message =
                        String.Format(null, "Failed to encrypt id.",
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToDecryptId:
                    message =
                        String.Format(null, "Failed to decrypt id.",
                                      parameters);
                    break;

                case SamlExceptionStatus.UnsupportedKeyEncryptionMethod:
                    message =
                        String.Format(null,
                                      "Unsupported key encryption method '{0}'.",
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToDecryptXml:
                    message =
                        String.Format(null, "Failed to decrypt xml.",
                                      parameters);
                    break;

                case SamlExceptionStatus.X509CertificateDoesNotContainAPrivateKey
                    :
                    message =
                        String.Format(null,
                                      "X509 certificate does not contain a private key."
                                      ,
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToEncryptXml:
                    message =
                        String.Format(null, "Failed to encrypt xml.",
                                      parameters);
                    break;

                case SamlExceptionStatus.UnsupportedDataEncryptionMethod:
                    message =
                        String.Format(null,
                                      "Unsupported data encryption method '{0}'."
                                      ,
                                      parameters);
                    break;

                case SamlExceptionStatus.KeySizeDoesNotMatchTheKeyAlgorithm:
                    message =
                        String.Format(null,
                                      "Key size '{0}' does not match the key algorithm '{1}'."
                                      ,
                                      parameters);
                    break;

                case SamlExceptionStatus.EncryptedDataDoesNotContainAnyEncryptedKeyInfo:
                    message =
                        String.Format(null,
                                      "Encrypted data does not contain any encrypted key info."
                                      ,
                                      parameters);
                    break;

                case SamlExceptionStatus.NoDataEncryptionMethodHasBeenSpecified:
                    message =
                        String.Format(null,
                                      "No data encryption method has been specified.",
                                      parameters);
                    break;

                case SamlExceptionStatus.ArtifactEndPointIndexLengthIsInvalid:
                    message =
                        String.Format(null,
                                      "Artifact end point index length is invalid."
                                      ,
                                      parameters);
                    break;

                case SamlExceptionStatus.SamlArtHiddenFieldIsMissing:
                    message =
                        String.Format(null,
                                      "Saml art hidden field is missing.",
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToReceiveArtifactInForm:
                    message =
                        String.Format(null,
                                      "Failed to receive artifact in form.",
                                      parameters);
                    break;

                case SamlExceptionStatus.QueryStringIsMissingSamlArt:
                    message =
                        String.Format(null,
                                      "Query string is missing saml art.",
                                      parameters);
                    break;

                case SamlExceptionStatus.InvalidMessageHandleLength:
                    message =
                        String.Format(null,
                                      "Invalid message handle length.",
                                      parameters);
                    break;

                case SamlExceptionStatus.Type4ArtifactIsTooShort:
                    message =
                        string.Format(null,
                                      "Type4 artifact is too short.",
                                      parameters);
                    break;

                case SamlExceptionStatus.Type4ArtifactIsInvalid:
                    message =
                        string.Format(null,
                                      "Type4 artifact is invalid.",
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToReceiveResponse:
                    message =
                        string.Format(null,
                                      "Failed to receive response.",
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToSendRequest:
                    message =
                        string.Format(null,
                                      "Failed to send request.",
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToSendResponse:
                    message =
                        string.Format(null,
                                      "Failed to send response.",
                                      parameters);
                    break;

                case SamlExceptionStatus.VariableIsMissing:
                    message =
                        string.Format(null, "Variable '{0}' is missing.",
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToConvertSamlMessage:
                    message =
                        string.Format(null,
                                      "Failed to convert saml message posted form from base 64 encoded string.",
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToSendSamlMessageOverSoap:
                    message =
                        string.Format(null,
                                      "Failed to send saml message over SOAP."
                                      ,
                                      parameters);
                    break;

                case SamlExceptionStatus.NoSamlMessageFormVariable:
                    message =
                        string.Format(null,
                                      "No saml message form variable.",
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToReceiveRequest:
                    message =
                        string.Format(null,
                                      "Failed to receive request.",
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToCreateHttpRedirectUrl:
                    message =
                        string.Format(null,
                                      "Failed to create http redirect url.",
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToConvertHttpRedirectEncodedMessage:
                    message =
                        String.Format(null,
                                      "Failed to convert http redirect encoded message."
                                      ,
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToConvertHttpRedirectSignature:
                    message =
                        String.Format(null,
                                      "Failed to convert http redirect signature.",
                                      parameters);
                    break;

                case SamlExceptionStatus.NoSamlMessageQueryStringParameter:
                    message =
                        String.Format(null,
                                      "No saml message query string parameter.",
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToGetRequest:
                    message =
                        string.Format(null,
                                      "Failed to get request.",
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToGetResponse:
                    message =
                        string.Format(null, "Failed to get response.",
                                      parameters);
                    break;

                case SamlExceptionStatus.QueryStringIsMissing:
                    message =
                        string.Format(null,
                                      "Query string is missing '{0}'.",
                                      parameters);
                    break;

                case SamlExceptionStatus.MissingSignatureAlgorithm:
                    message =
                        String.Format(null,
                                      "Missing signature algorithm.",
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToReceiveRequestSoap:
                    message =
                        String.Format(null,
                                      "Failed to receive request over SOAP.",
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToSendResponseSoap:
                    message =
                        String.Format(null,
                                      "Failed to send response over SOAP.",
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToSendResponseOverPaos:
                    message =
                        String.Format(null,
                                      "Failed to send response over PAOS.",
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToReceiveResponseOverPaos:
                    message =
                        String.Format(null,
                                      "Failed to receive response over PAOS."
                                      ,
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToReceiveRequestOverPaos:
                    message =
                        String.Format(null,
                                      "Failed to receive request over PAOS."
                                      ,
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToSendRequestOverPaos:
                    message =
                        String.Format(null,
                                      "Failed to send request over PAOS.",
                                      parameters);
                    break;

                case SamlExceptionStatus.KeyTypeDoesNotMatchTheSignatureAlgorithm
                    :
                    message =
                        String.Format(null,
                                      "Key type does not match the signature algorithm."
                                      ,
                                      parameters);
                    break;

                case SamlExceptionStatus.SignatureAlgorithmIsNotSupported:
                    message =
                        String.Format(null,
                                      "Signature algorithm is not supported.",
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToSendReceiveRequestResponseOverSoap
                    :
                    message =
                        String.Format(null,
                                      "Failed to send receive request response over soap."
                                      ,
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToReceiveId:
                    message =
                        String.Format(null, "Failed to receive id.",
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToSendIdReceiveResponse:
                    message =
                        String.Format(null,
                                      "Failed to send id receive response.",
                                      parameters);
                    break;

                case SamlExceptionStatus.InvalidBinding:
                    message = String.Format(null, "Invalid binding '{0}'.",
                                            parameters);
                    break;

                case SamlExceptionStatus.XmlAttributeIsMissing:
                    message =
                        String.Format(null,
                                      "The required XML attribute {0} is missing.",
                                      parameters);
                    break;

                case SamlExceptionStatus.XmlElementIsMissing:
                    message =
                        String.Format(null,
                                      "The required XML element {0} is missing.",
                                      parameters);
                    break;

                case SamlExceptionStatus.XmlElementUnexpected:
                    message =
                        String.Format(null,
                                      "The XML element {0} is invalid. The expected element name is {1}",
                                      parameters);
                    break;

                case SamlExceptionStatus.XmlInvalidNamespace:
                    message =
                        String.Format(null,
                                      "The XML element {0} with namespace {1} is invalid.",
                                      parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotANameIdFormat:
                    message =
                        String.Format(null,
                                      "Xml is not a name id format.",
                                      parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAttributeProfile:
                    message =
                        String.Format(null,
                                      "Xml is not an attribute profile.",
                                      parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnNameIdMappingService:
                    message =
                        String.Format(null,
                                      "Xml is not an name id mapping service.",
                                      parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnSingleSignOnService:
                    message =
                        String.Format(null,
                                      "Xml is not an single sign on service.",
                                      parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotASingleLogoutService:
                    message =
                        String.Format(null,
                                      "Xml is not a single logout service.",
                                      parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAManageNameIdService:
                    message =
                        String.Format(null,
                                      "Xml is not a manage name id service.",
                                      parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAssertionConsumerService:
                    message =
                        String.Format(null,
                                      "Xml is not an assertion consumer service.",
                                      parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAServiceName:
                    message =
                        String.Format(null,
                                      "Xml is not a service name.",
                                      parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAServiceDescription:
                    message =
                        String.Format(null,
                                      "Xml is not a service description.",
                                      parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAttributeService:
                    message =
                        String.Format(null,
                                      "Xml is not an attribute service.",
                                      parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAuthenticatingAuthorityDescriptor:
                    message =
                        String.Format(null,
                                      "Xml is not an authenticating authority descriptor.",
                                      parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAuthnQueryService:
                    message =
                        String.Format(null,
                                      "Xml is not an authn query service.",
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToSendReceiveIdOverUri:
                    message =
                        String.Format(null,
                                      "Failed to send and receive ID over URI.",
                                      parameters);
                    break;

                case SamlExceptionStatus.FailedToSendResponseOverUri:
                    message =
                        String.Format(null,
                                      "Failed to send response over URI.",
                                      parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnAssertionIdRequestService:
                    message =
                        String.Format(null,
                                      "Xml is not an assertion id request service.",
                                      parameters);
                    break;

                case SamlExceptionStatus.XmlIsNotAnEntityDescriptor:
                    message =
                        String.Format(null,
                                      "Xml is not an entity descriptor.",
                                      parameters);
                    break;

                case SamlExceptionStatus.InternalError:
                    message =
                        String.Format(null,
                                      "Internal error.",
                                      parameters);
                    break;

                case SamlExceptionStatus.UnsupportedEncryptionAlgorithm:
                    message =
                        String.Format(null,
                                      "The encryption algorithm {0} is not supported.",
                                      parameters);
                    break;

                case SamlExceptionStatus.KeySizeDoesntMatchEncryptionMethod:
                    message =
                        String.Format(null,
                                      "The key size {0} does not match the encryption method {1}.",
                                      parameters);
                    break;

                case SamlExceptionStatus.UnsupportedKeyEncryptionAlgorithm:
                    message =
                        String.Format(null,
                                      "The key encryption algorithm {0} is not supported.",
                                      parameters);
                    break;

                case SamlExceptionStatus.CouldNotConvertValueToBoolean:
                    message =
                        String.Format(null,
                                      "Could not convert the value '{0}' to a boolean.",
                                      parameters);
                    break;

                case SamlExceptionStatus.QueryStringDoesNotContainParameter:
                    message =
                        String.Format(null,
                                      "The query string does not contain the parameter {0}.",
                                      parameters);
                    break;

                case SamlExceptionStatus.NoRedirectBindingMessage:
                    message =
                        String.Format(null,
                                      "The query string does not contain the {0} message of the HTTP-Redirect binding.",
                                      parameters);
                    break;

                case SamlExceptionStatus.MissingParameter:
                    message =
                        String.Format(null,
                                      "The parameter {0} is missing.",
                                      parameters);
                    break;

                case SamlExceptionStatus.InvalidAttributeValue:
                    message =
                        String.Format(null,
                                      "The value of the XML attribute {0} is invalid.",
                                      parameters);
                    break;

                default:
                    {
                        message =
                            string.Format(
                                null,
                                "Unrecognized Exception Status ('{0}').",
                                (int) status);
                    }
                    break;
            }
            return message;
        }

        #if !(NET_1_1 || NET_1_0 || SERVICE_15 || SERVICE_16)
        /// <summary>
        /// Populates a SerializationInfo with all the objectdata
        /// stored in the current instance so
        /// that a serialized object can be reconstituted.
        /// </summary>
        /// <param name="info">
        /// Serialization info to populate with data
        /// to be serialized.
        /// </param>
        /// <param name="context">
        /// Destination for this serialization.
        /// </param>
        [System.Security.SecurityCritical]
        public override void GetObjectData(
            SerializationInfo info,
            StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            base.GetObjectData(info, context);

            info.AddValue("Status", (int) this._status, typeof (int));
        }

        [System.Security.SecurityCritical]
        void ISerializable.GetObjectData(
            SerializationInfo info,
            StreamingContext context)
        {
            this.GetObjectData(info, context);
        }
        #endif
    

        /// <summary> Gets or sets the SamlException instance status.</summary>
        public SamlExceptionStatus Status
        {
            get { return _status; }

            set { _status = value; }
        }
    }
}
