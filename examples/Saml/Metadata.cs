/*
 * Builds the IdP's SAML 2.0 metadata and round-trips it. BuildIdpMetadata fills an
 * EntityDescriptor with the IdP's endpoints, name ID format and signing certificate. MetadataJob
 * signs it, serializes and reparses it, and checks that the parsed copy matches, that its
 * signature holds and that an edited copy fails. It then validates a signed Response against the
 * key that the parsed metadata publishes. The certificate comes from IdpCertificate, which
 * Program.Run loads beforehand.
 */
using System;
using System.Security.Cryptography.Xml;
using System.Xml;
using ComponentPro.Saml2.Metadata;

namespace SamlExample
{
    static partial class Program
    {
        /// <summary>
        /// Standard SAML 2.0 binding identifiers, written into each endpoint and compared again in
        /// MetadataJob.
        /// </summary>
        const string RedirectBinding = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect";
        const string PostBinding = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST";
        const string SoapBinding = "urn:oasis:names:tc:SAML:2.0:bindings:SOAP";

        /// <summary>
        /// The IdP's metadata: its SSO, SLO and artifact resolution endpoints and its signing key.
        /// </summary>
        internal static EntityDescriptor BuildIdpMetadata()
        {
            EntityDescriptor entity = new EntityDescriptor();
            entity.EntityId = new EntityIdType("http://idp.saml.test");
            IdpSsoDescriptor idp = new IdpSsoDescriptor();
            idp.ProtocolSupportEnumeration = "urn:oasis:names:tc:SAML:2.0:protocol";
            // Tells partners that AuthnRequests sent to this IdP must be signed.
            idp.WantAuthnRequestsSigned = true;
            idp.SingleSignOnServices.Add(new SingleSignOnService(RedirectBinding, "http://127.0.0.1:16180/idp/sso", null));
            idp.SingleSignOnServices.Add(new SingleSignOnService(PostBinding, "http://127.0.0.1:16180/idp/sso", null));
            idp.SingleLogoutServices.Add(new SingleLogoutService(RedirectBinding, "http://127.0.0.1:16180/idp/slo", null));
            // The trailing arguments are the endpoint index 0 and the default flag.
            idp.ArtifactResolutionServices.Add(new ArtifactResolutionService(SoapBinding, "http://127.0.0.1:16181/idp/artifact", null, 0, true));
            idp.NameIdFormats.Add(new NameIdFormat("urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified"));
            KeyDescriptor key = new KeyDescriptor();
            key.Use = "signing";
            // The certificate goes in as X509Data inside a KeyInfo, and the descriptor stores that
            // KeyInfo's XML element.
            KeyInfo keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(IdpCertificate));
            key.KeyInfo = keyInfo.GetXml();
            idp.KeyDescriptors.Add(key);
            entity.IdpSsoDescriptors.Add(idp);
            return entity;
        }

        static bool MetadataJob()
        {
            EntityDescriptor entity = BuildIdpMetadata();
            // Signed after it is fully built, since any later change would break the signature.
            entity.Sign(IdpCertificate);
            string xml = entity.GetXml().OuterXml;
            Console.WriteLine(xml);

            // Reparsed from the string through Load, so the checks see only what the serialized
            // XML holds.
            EntityDescriptor parsed = new EntityDescriptor(Load(xml));
            IdpSsoDescriptor idp = parsed.IdpSsoDescriptors[0];
            // & rather than && lets each Check print its line. The tampered copy changes only the
            // artifact port, which is enough to fail validation.
            bool ok = Check("entity ID", parsed.EntityId.Uri == "http://idp.saml.test")
                & Check("endpoints", idp.SingleSignOnServices.Count == 2 && idp.SingleSignOnServices[1].Binding == PostBinding
                    && idp.ArtifactResolutionServices[0].Location == "http://127.0.0.1:16181/idp/artifact")
                & Check("signing key", idp.KeyDescriptors.Count == 1 && idp.KeyDescriptors[0].Use == "signing")
                & Check("metadata signature valid", parsed.Validate(IdpCertificate))
                & Check("tampered metadata rejected", !new EntityDescriptor(Load(xml.Replace("16181", "16199"))).Validate(IdpCertificate));

            // A response from this IdP is checked with the key its metadata publishes.
            ComponentPro.Saml2.Response response = new ComponentPro.Saml2.Response(BuildSignedResponse());
            // BuildSignedResponse signs with IdpCertificate, the same certificate published in the
            // metadata's signing key, so this must succeed.
            ok &= Check("response checked with the metadata key", response.ValidateUsingMetadata(parsed));
            return ok;
        }
    }
}
