/*
 * Holds the fixed English message texts for the library's errors as compile-time string constants,
 * each named by a code from A0000 upward. Callers read them directly, as the artifact parsers do
 * with A0075, or pass the ones that contain {0} or {1} through string.Format to fill in details.
 * The class keeps no state and has no methods, so using it needs no set-up and no particular order
 * of calls.
 */
using System;


namespace ComponentPro
{
	/// <summary>
	/// Being const, every value is copied into each place that reads it when the assembly is built.
	/// Editing a text therefore takes effect only after a rebuild, and renaming a code breaks every
	/// reference to it at compile time.
	/// </summary>
	internal static class Resources
	{
		#region Constants
		/// <summary>
		/// Has one placeholder, so it must be formatted with the status value that could not be
		/// recognised. For example, string.Format(A0000, 7) gives "Unrecognized Exception Status
		/// ('7')."
		/// </summary>
		public const string A0000 = "Unrecognized Exception Status ('{0}').";
		/// <summary>
		/// A0001 to A0004 report a length or type code in an artifact's binary layout that is not
		/// the expected size.
		/// </summary>
		public const string A0001 = "Artifact end point index length is invalid.";
		public const string A0002 = "The artifact length is invalid.";
		public const string A0003 = "The artifact type code is invalid.";
		public const string A0004 = "The assertion handle length is invalid.";
		public const string A0005 = "The XML element is not an AuthenticationStatement.";
		public const string A0006 = "Encrypted data does not contain any encrypted key info.";
		public const string A0007 = "Entity id uri is too long.";
		/// <summary>
		/// A0008 to A0020 cover text that could not be converted to a number, boolean, date,
		/// duration or bytes, whether from base 64 or from an HTTP redirect.
		/// </summary>
		public const string A0008 = "Failed to convert count.";
		public const string A0009 = "Unable to convert from base 64 string.";
		public const string A0010 = "Failed to convert http redirect encoded message.";
		public const string A0011 = "Failed to convert http redirect signature.";
		public const string A0012 = "Failed to convert index to integer.";
		public const string A0013 = "Failed to convert proxy count to integer.";
		public const string A0014 = "Failed to convert saml message posted form from base 64 encoded string.";
		/// <summary>
		/// Filled with the duration text that failed to parse.
		/// </summary>
		public const string A0015= "Failed to convert text to duration '{0}'.";
		/// <summary>
		/// Takes two arguments in order: the text that could not be read as a boolean, then the
		/// name of the XML attribute that held it.
		/// </summary>
		public const string A0017 = "Failed to convert to boolean '{0}'. Attribute name '{1}'.";
		public const string A0018 = "Unable to convert text to date and time. Attribute name '{1}'.";
		/// <summary>
		/// Takes only the attribute name as its single argument, not the value that failed.
		/// </summary>
		public const string A0019 = "Failed to convert to integer. Attribute name '{0}'.";
		public const string A0020 = "Unable to convert version number to an integer.";
		/// <summary>
		/// A0021 to A0025 report failures while building a redirect URL, key info or a certificate
		/// collection.
		/// </summary>
		public const string A0021 = "Failed to create http redirect url.";
		public const string A0022 = "Unable to create key info using signing key.";
		public const string A0023 = "Unable to create key info using X.509 certificate.";
		public const string A0024 = "Unable to create key info using X.509 data.";
		public const string A0025 = "Unable to create X.509 certificate collection.";
		/// <summary>
		/// A0026 to A0036 pair up decoding with encoding and decryption with encryption for IDs,
		/// assertions, attributes and raw XML.
		/// </summary>
		public const string A0026 = "Failed to decode SAML message.";
		public const string A0027 = "Failed to decrypt id.";
		public const string A0028 = "Failed to decrypt saml assertion.";
		public const string A0029 = "Failed to decrypt saml attribute.";
		public const string A0030 = "Failed to decrypt xml.";
		public const string A0031 = "Unable to deserialize attribute value.";
		public const string A0032 = "Failed to encode SAML message using deflate.";
		public const string A0033 = "Failed to encrypt id.";
		public const string A0034 = "Failed to encrypt saml assertion.";
		public const string A0035 = "Failed to encrypt saml attribute.";
		public const string A0036 = "Failed to encrypt xml.";
		public const string A0037 = "Unable to extract key info from XML.";
		public const string A0038 = "Unable to extract X.509 certificate from XML.";
		public const string A0039 = "Unable to generate XML signature.";
		/// <summary>
		/// A0040 to A0071 describe failed protocol exchanges and are named by direction (send or
		/// receive) and by transport, such as HTTP POST, SOAP, PAOS or URI.
		/// </summary>
		public const string A0040 = "Failed to get request.";
		public const string A0041 = "Failed to get response.";
		public const string A0042 = "Failed to receive artifact.";
		public const string A0043 = "Failed to receive artifact in form.";
		public const string A0044 = "Failed to receive artifact resolve request.";
		public const string A0045 = "Failed to receive id.";
		public const string A0046 = "Failed to receive logout message.";
		public const string A0047 = "Failed to receive logout request.";
		public const string A0048 = "Failed to receive logout response.";
		public const string A0049 = "Failed to receive request.";
		public const string A0050 = "Failed to receive request over PAOS.";
		public const string A0051 = "Failed to receive request over SOAP.";
		public const string A0052 = "Failed to receive response.";
		public const string A0053 = "Failed to receive response over PAOS.";
		public const string A0054 = "Failed to send artifact.";
		public const string A0055 = "Failed to send artifact response.";
		public const string A0056 = "Failed to send id receive response.";
		public const string A0057 = "Failed to send logout request.";
		public const string A0058 = "Failed to send logout response.";
		public const string A0059 = "Failed to send receive artifact request response.";
		public const string A0060 = "Failed to send and receive ID over URI.";
		public const string A0061 = "Failed to send request and receive response over SOAP.";
		public const string A0062 = "Failed to send receive request response over soap.";
		public const string A0063 = "Failed to send request.";
		public const string A0064 = "Failed to send request over PAOS.";
		public const string A0065 = "Failed to send response.";
		public const string A0066 = "Failed to send response over PAOS.";
		public const string A0067 = "Failed to send response over URI.";
		public const string A0068 = "Failed to send response over SOAP.";
		public const string A0069 = "Unable to send SAML request over SOAP.";
		public const string A0070 = "Failed to send SAML message over HTTP POST.";
		public const string A0071 = "Failed to send saml message over SOAP.";
		public const string A0072 = "Unable to serialize attribute value.";
		public const string A0073 = "Unable to verify the XML signature.";
		public const string A0074 = "General failure.";
		/// <summary>
		/// Thrown by both the type 0x0001 and type 0x0002 artifact parsers when the first two bytes
		/// of the input differ from that class's two-byte type code.
		/// </summary>
		public const string A0075 = "Artifact is not of appropriate type."; 
		/// <summary>
		/// Matches the rule in the type 0x0001 Handle setter, which rejects any handle whose length
		/// is not 20.
		/// </summary>
		public const string A0076 = "Artifact assertion handle must be 20 bytes long.";
		/// <summary>
		/// The number 42 comes from a 2-byte type code plus a 20-byte source ID plus a 20-byte
		/// handle. The placeholder takes the actual length, so string.Format(A0077, 40) gives
		/// "Artifact length must be 42 bytes it was 40 bytes."
		/// </summary>
		public const string A0077 = "Artifact length must be 42 bytes it was {0} bytes.";
		/// <summary>
		/// The number 20 matches the source ID bytes that the type 0x0001 parser copies from offset
		/// 2 of the artifact.
		/// </summary>
		public const string A0078 = "Artifact source ID must be 20 bytes long.";
		/// <summary>
		/// A0079 to A0088 report values that were read but are not acceptable, such as a binding, a
		/// duration, a SOAP version or a key. Some of them take placeholders.
		/// </summary>
		public const string A0079 = "Invalid binding '{0}'.";
		public const string A0080 = "Duration string is invalid.";
		public const string A0081 = "Invalid message handle length.";
		public const string A0082 = "Invalid SOAP version number.";
		/// <summary>
		/// Refers to the two-byte type codes held by the artifact classes, for example 0x00 0x01
		/// and 0x00 0x02.
		/// </summary>
		public const string A0083 = "Type code was not 2-bytes in size.";
		public const string A0084 = "Invalid XML data. This is not a valid SAML v1.1 Assertion.";
		public const string A0085 = "Invalid XML decision attribute value.";
		/// <summary>
		/// Takes two arguments in order: the key size, then the name of the key algorithm.
		/// </summary>
		public const string A0086 = "Key size '{0}' does not match the key algorithm '{1}'.";
		public const string A0087 = "Key type does not match the signature algorithm.";
		/// <summary>
		/// Filled with the name of the key type that is not supported.
		/// </summary>
		public const string A0088 = "Key type '{0}' is not supported.";
		public const string A0089 = "SamlSettings.LogWriter object must be set.";
		public const string A0090 = "The message is not an HTTP POST.";
		/// <summary>
		/// A0091 to A0112 report a required item that is absent, such as an ID, signature
		/// algorithm, query-string parameter, form field, SOAP body or signature.
		/// </summary>
		public const string A0091 = "Missing id.";
		public const string A0092 = "Missing saml message id.";
		public const string A0093 = "Missing signature algorithm.";
		public const string A0094 = "Missing assertion ID.";
		public const string A0095 = "Missing request ID.";
		public const string A0096 = "Missing response ID.";
		public const string A0097 = "No data encryption method has been specified.";
		public const string A0098 = "No saml message form variable.";
		public const string A0099 = "No saml message query string parameter.";
		public const string A0100 = "No signing key could be found in the key info.";
		/// <summary>
		/// Filled with the name of the parameter that is empty.
		/// </summary>
		public const string A0101 = "Parameter '{0}' cannot be empty.";
		/// <summary>
		/// Filled with the name of the query-string parameter that was not found.
		/// </summary>
		public const string A0102 = "Query string is missing '{0}'.";
		public const string A0103 = "Query string is missing saml art.";
		public const string A0104 = "Saml art hidden field is missing."; 
		public const string A0105 = "Saml assertion does not contain an issuer.";
		public const string A0106 = "Saml object is not loaded from an XML element.";
		public const string A0107 = "Saml object is not signed.";
		public const string A0108 = "Signature algorithm is not supported.";
		public const string A0109 = "SOAP body cannot be empty.";
		public const string A0110 = "Missing SOAP body.";
		public const string A0111 = "Invalid source identifier length.";
		public const string A0112 = "No signature found in the XML.";
		public const string A0113 = "Type4 artifact is invalid.";
		public const string A0114 = "Type4 artifact is too short.";
		public const string A0115 = "Unable to write Form data to the response stream.";
		/// <summary>
		/// A0116 and A0117 are each filled with the URI or name of the encryption method that is
		/// not supported.
		/// </summary>
		public const string A0116 = "Unsupported data encryption method '{0}'.";
		public const string A0117 = "Unsupported key encryption method '{0}'.";
		/// <summary>
		/// Filled with the name of the variable that could not be found.
		/// </summary>
		public const string A0118 = "Variable '{0}' is missing.";
		public const string A0119 = "X509 certificate does not contain a private key.";
		/// <summary>
		/// A0120 to A0225 are raised when an XmlElement handed to a constructor is not the element
		/// that class expects. Element classes decide this with an IsValid check, which compares
		/// LocalName and NamespaceURI before reading any content.
		/// </summary>
		public const string A0120 = "Invalid XML element. This is not a SAML AssertionIDReference.";
		public const string A0121 = "Xml is not a attribute authority descriptor.";
		public const string A0122 = "Xml is not a base id.";
		public const string A0123 = "Invalid XML element. This is not a CacheCondition.";
		public const string A0124 = "Invalid XML element. This is not a ConfirmationMethod.";
		public const string A0125 = "Xml is not a contact person.";
		public const string A0126 = "Xml is not a get complete.";
		public const string A0127 = "Xml is not a key descriptor.";
		public const string A0128 = "Xml is not a logout request.";
		public const string A0129 = "Xml is not a logout response.";
		public const string A0130 = "Xml is not a manage name id request.";
		public const string A0131 = "Xml is not a manage name id response.";
		public const string A0132 = "Xml is not a manage name id service.";
		public const string A0133 = "Invalid XML element. This is not an Action.";
		public const string A0134 = "Xml is not an additional metadata location.";
		public const string A0135 = "Invalid XML element. This is not an Advice.";
		public const string A0136 = "Xml is not an affiliation descriptor.";
		public const string A0137 = "Invalid XML element. This is not a NameIdentifier.";
		public const string A0138 = "Xml is not a name id format.";	
		public const string A0139 = "Xml is not a name id mapping request.";
		public const string A0140 = "Xml is not a name id mapping response.";
		public const string A0141 = "Xml is not a name id policy.";
		public const string A0142 = "Xml is not an artifact.";
		public const string A0143 = "Xml is not an artifact resolution service.";
		public const string A0144 = "Xml is not an artifact resolve.";
		public const string A0145 = "Xml is not an artifact response.";
		public const string A0146 = "Invalid XML element. This is not an assertion artifact.";
		public const string A0147 = "Xml is not an assertion consumer service.";
		public const string A0148 = "Xml is not an assertion id ref.";
		public const string A0149 = "Xml is not an assertion id request.";
		public const string A0150 = "Xml is not an assertion id request service.";
		public const string A0151 = "Invalid XML element. This is not an Attribute.";
		public const string A0152 = "Xml is not an attribute consuming service.";
		public const string A0153 = "Invalid XML element. This is not an AttributeDesignator.";
		public const string A0154 = "Xml is not an attribute profile.";
		public const string A0155 = "Invalid XML element. This is not an attribute query.";
		public const string A0156 = "Xml is not an attribute service.";
		public const string A0157 = "Invalid XML element. This is not an AttributeStatement.";
		public const string A0158 = "Invalid XML element. This is not an AttributeValue.";
		public const string A0159 = "Invalid XML element. This is not an Audience.";
		public const string A0160 = "Xml is not an audience restriction.";
		public const string A0161 = "Invalid XML element. This is not an AudienceRestrictionCondition.";
		public const string A0162 = "Xml is not an authenticating authority.";
		public const string A0163 = "Xml is not an authenticating authority descriptor.";
		public const string A0164 = "Xml is not an authentication context.";
		public const string A0165 = "Xml is not an authentication decision query.";
		public const string A0166 = "Invalid XML element. This is not an authentication query.";
		public const string A0167 = "Xml is not an authentication request.";
		public const string A0168 = "Xml is not an authn context class ref.";
		public const string A0169 = "Xml is not an authn context decl.";
		public const string A0170 = "Xml is not an authn context decl ref.";
		public const string A0171 = "Xml is not an authn query service.";
		public const string A0172 = "Xml is not an authn statement.";
		public const string A0173 = "Invalid XML element. This is not an AuthorityBinding.";
		public const string A0174 = "Invalid XML element. This is not an authorization decision query.";
		public const string A0175 = "Invalid XML element. This is not an AuthorizationDecisionStatement.";
		public const string A0176 = "Xml is not an authz decision statement.";
		public const string A0177 = "Xml is not an authz service.";
		public const string A0178 = "Xml is not an encrypted assertion.";
		public const string A0179 = "Xml is not an encrypted attribute.";
		public const string A0180 = "Xml is not an encrypted id.";
		public const string A0181 = "Xml is not an entities descriptor.";
		public const string A0182 = "Xml is not an entity descriptor.";
		public const string A0183 = "Invalid XML element. This is not an Evidence.";
		public const string A0184 = "Xml is not a new encrypted id.";
		public const string A0185 = "Xml is not a new id.";
		public const string A0186 = "Xml is not an extensions.";
		public const string A0187 = "Xml is not an idp entry.";
		public const string A0188 = "Xml is not an idp list.";
		public const string A0189 = "Xml is not an idp sso descriptor.";
		public const string A0190 = "Xml is not an name id mapping service.";
		public const string A0191 = "Xml is not an organization.";
		public const string A0192 = "Xml is not an organization display name.";
		public const string A0193 = "Xml is not an organization name.";
		public const string A0194 = "Xml is not an organization url.";
		public const string A0195 = "Xml is not an single sign on service.";
		public const string A0196 = "Xml is not an sp sso descriptor.";
		public const string A0197 = "Xml is not a one time use.";
		public const string A0198 = "Xml is not a pdp descriptor.";
		public const string A0199 = "Xml is not a proxy restriction.";
		public const string A0200 = "Xml is not a requested attribute.";
		public const string A0201 = "Invalid XML element. This is not a respond with.";
		public const string A0202 = "Xml is not a role descriptor.";
		public const string A0203 = "Xml is not a saml20 assertion.";
		public const string A0204 = "Xml is not a saml response.";
		/// <summary>
		/// These two texts name SAML v1.1 explicitly, while most other element messages here do not
		/// name a protocol version.
		/// </summary>
		public const string A0206 = "Invalid XML element. This is not a SAML v1.1 request message.";
		public const string A0207 = "Invalid XML element. This is not a SAML v1.1 response message.";
		public const string A0208 = "Xml is not a scoping.";
		public const string A0209 = "Xml is not a service description.";
		public const string A0210 = "Xml is not a service name.";
		public const string A0211 = "Xml is not a session index.";
		public const string A0212 = "Xml is not a single logout service.";
		/// <summary>
		/// Refers to a SOAP envelope rather than a SAML element, yet it uses the same wording style
		/// as the SAML element checks around it.
		/// </summary>
		public const string A0213 = "Invalid XML element. This is not a SOAP message.";
		public const string A0214 = "Invalid XML element. This is not a Status.";
		public const string A0215 = "Invalid XML element. This is not a Status Code.";
		public const string A0216 = "Invalid XML element. This is not a Status Detail.";
		public const string A0217 = "Invalid XML element. This is not a Status Message.";
		/// <summary>
		/// A0218 to A0221 apply to the Saml1 subject types. Their IsValid checks require the
		/// element's namespace to be urn:oasis:names:tc:SAML:1.0:assertion.
		/// </summary>
		public const string A0218 = "Invalid XML element. This is not a Subject.";
		public const string A0219 = "Invalid XML element. This is not a SubjectConfirmation.";
		public const string A0220 = "Invalid XML element. This is not a SubjectConfirmationData.";
		public const string A0221 = "Invalid XML element. This is not a subject locality.";
		public const string A0222 = "Xml is not a subject query.";
		public const string A0223 = "Xml is not a terminate.";
		public const string A0224 = "Invalid XML element. This is not a Conditions.";
		public const string A0225 = "Xml is not requester id.";
		/// <summary>
		/// A0226 and A0227 each take the name of the required XML attribute or element that is
		/// absent.
		/// </summary>
		public const string A0226 = "The required XML attribute {0} is missing.";
		public const string A0227 = "The required XML element {0} is missing.";
		/// <summary>
		/// Takes two arguments in order: the element name that was found, then the element name
		/// that was expected.
		/// </summary>
		public const string A0228 = "The XML element {0} is invalid. The expected element name is {1}";
		/// <summary>
		/// Takes two arguments in order: the element name, then its namespace. This lets a caller
		/// report an element whose local name matches but whose namespace does not.
		/// </summary>
		public const string A0229 = "The XML element {0} with namespace {1} is invalid.";
        #endregion
    }
}
