/*
 * Holds SAML namespace URIs, prefixes, the protocol version, the success status code and attribute
 * and element names as constants. Several static classes expose the same assertion and protocol
 * namespaces and prefixes under different names for the code that uses each naming. Every alias is
 * defined from SamlConstants rather than repeating the literal, so all the names always carry the
 * same value. Only SamlNamespaces and Constants add values of their own.
 */
namespace ComponentPro.Saml
{
    /// <summary>
    /// SAML namespaces, prefixes and names, under the several names the SAML classes use for them.
    /// </summary>
    internal static class SamlConstants
    {
        public const string NamespaceUriAssertion = "urn:oasis:names:tc:SAML:2.0:assertion";
        public const string NamespaceUriProtocol = "urn:oasis:names:tc:SAML:2.0:protocol";
        public const string PrefixSaml = "saml";
        public const string PrefixSamlProtocol = "samlp";
    }

    internal static class Saml2Constants
    {
        public const string ASSERTION = SamlConstants.NamespaceUriAssertion;
        public const string PROTOCOL = SamlConstants.NamespaceUriProtocol;
    }

    internal static class SamlConst
    {
        public const string ASSERTION_NS = SamlConstants.NamespaceUriAssertion;
        public const string PROTOCOL_NS = SamlConstants.NamespaceUriProtocol;
        public const string SAML_PREFIX = SamlConstants.PrefixSaml;
        public const string SAML_PROTOCOL_PREFIX = SamlConstants.PrefixSamlProtocol;
    }

    internal static class SamlNamespaces
    {
        /// <summary>
        /// The SAML 1.0 assertion and SAML 2.0 metadata namespaces, which no other class here
        /// repeats.
        /// </summary>
        public const string SAML1ASSERT = "urn:oasis:names:tc:SAML:1.0:assertion";
        public const string SAML2META = "urn:oasis:names:tc:SAML:2.0:metadata";
    }

    internal static class Constants
    {
        public const string SAML_NAMESPACE = SamlConstants.NamespaceUriAssertion;
        public const string SAMLP_NAMESPACE = SamlConstants.NamespaceUriProtocol;
        public const string SAML_PREFIX = SamlConstants.PrefixSaml;
        public const string SAMLP_PREFIX = SamlConstants.PrefixSamlProtocol;
        /// <summary>
        /// The protocol version string, matching the 2.0 in the namespace URIs above.
        /// </summary>
        public const string SAML_VERSION = "2.0";
        /// <summary>
        /// The status code value that marks a successful SAML response.
        /// </summary>
        public const string STATUSCODE_SUCCESS = "urn:oasis:names:tc:SAML:2.0:status:Success";

        /// <summary>
        /// Local attribute and element names, without a prefix or namespace.
        /// </summary>
        public const string ID_ATTRIB_NAME = "ID";
        public const string VERSION_ATTRIB_NAME = "Version";
        public const string ISSUEINSTANT_ATTRIB_NAME = "IssueInstant";
        public const string DESTINATION_ATTRIB_NAME = "Destination";
        public const string CONSENT_ATTRIB_NAME = "Consent";
        public const string INRESPONSETO_ATTRIB_NAME = "InResponseTo";
        public const string METHOD_ATTRIB_NAME = "Method";
        public const string VALUE_ATTRIB_NAME = "Value";

        public const string STATUS_ELEMENT_NAME = "Status";
        public const string STATUS_CODE_ELEMENT_NAME = "StatusCode";
        public const string STATUS_MESSAGE_ELEMENT_NAME = "StatusMessage";
        public const string STATUS_DETAIL_ELEMENT_NAME = "StatusDetail";
        public const string SUBJECT_ELEMENT_NAME = "Subject";
        public const string SUBJECTCONFIRMATION_ELEMENT_NAME = "SubjectConfirmation";
    }
}
