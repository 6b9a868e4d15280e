/*
 * Runs the SAML artifact binding end to end inside one process. ArtifactJob first plays the IdP,
 * which stores a signed Response under a new artifact and redirects with it. It then plays the SP,
 * which resolves the artifact over SOAP at a loopback server whose handler is
 * ArtifactResolutionService. The two sides share only SamlSettings.CacheProvider, where the
 * message is inserted under the artifact text and removed when resolved, so each artifact resolves
 * at most once.
 */
using System;
using System.Xml;
using ComponentPro.Saml;
using ComponentPro.Saml.Binding;
using ComponentPro.Saml2;
using ComponentPro.Saml2.Binding;

namespace SamlExample
{
    static partial class Program
    {
        /// <summary>
        /// The IdP's artifact resolution service: an ArtifactResolve arrives over SOAP; the message kept under its
        /// artifact goes back in a signed ArtifactResponse.
        /// </summary>
        internal static void ArtifactResolutionService(MemoryContext context)
        {
            ArtifactResolve resolve = ArtifactResolve.Create(context.Request);
            ArtifactResponse response = new ArtifactResponse();
            response.Issuer = new Issuer("http://idp.saml.test");
            response.InResponseTo = resolve.Id;
            // Remove takes the message out as it reads it, so a second ArtifactResolve for the
            // same artifact finds null and gets a Requester status with no message.
            object message = SamlSettings.CacheProvider.Remove(resolve.Artifact.ArtifactValue);
            response.Status = new Status(message != null ? "urn:oasis:names:tc:SAML:2.0:status:Success" : "urn:oasis:names:tc:SAML:2.0:status:Requester", null);
            if (message != null)
                response.Message = (XmlElement)message;
            // The response is signed whether or not a message was found, and always before Send.
            response.Sign(IdpCertificate);
            response.Send(context.Response);
        }

        static bool ArtifactJob()
        {
            using (LoopbackServer server = new LoopbackServer(16181))
            {
                server.Map("/idp/artifact", ArtifactResolutionService);
                server.Start();

                // IdP: keeps the signed Response and sends its type-0004 artifact to the SP's ACS by redirect.
                Saml2ArtifactType0004 artifact = new Saml2ArtifactType0004(SamlArtifact.GetSourceId("http://idp.saml.test"), SamlArtifact.GetHandle());
                // The artifact's text is the cache key, the same text the SP later sends as the
                // Artifact value.
                SamlSettings.CacheProvider.Insert(artifact.ToString(), BuildSignedResponse());
                MemoryResponse idpResponse = new MemoryResponse();
                artifact.Redirect(idpResponse, "http://127.0.0.1:16180/sp/acs", "state-1");
                Console.WriteLine(idpResponse.RedirectLocation);

                // SP: reads the artifact and resolves it over SOAP at the IdP's artifact resolution service.
                Saml2ArtifactType0004 received = Saml2ArtifactType0004.CreateFromHttpArtifactQueryString(MemoryRequest.Get(idpResponse.RedirectLocation));
                ArtifactResolve resolve = new ArtifactResolve();
                resolve.Issuer = new Issuer("http://sp.saml.test");
                resolve.Artifact = new Artifact(received.ToString());
                resolve.Sign(SpCertificate);
                XmlElement answer = ArtifactResolve.SendReceiveXml(server.BaseUrl + "/idp/artifact", resolve.GetXml());
                Console.WriteLine(answer.OuterXml);
                ArtifactResponse artifactResponse = new ArtifactResponse(answer);
                Response response = new Response(artifactResponse.Message);

                // The checks are joined with & rather than &&, so every Check runs even after one
                // returns false.
                bool ok = Check("artifact carried", received.ToString() == artifact.ToString() && received.RelayState == "state-1"
                        && Convert.ToBase64String(received.SourceId) == Convert.ToBase64String(SamlArtifact.GetSourceId("http://idp.saml.test")))
                    & Check("artifact response signed by the IdP", artifactResponse.Validate(IdpCertificate) && artifactResponse.InResponseTo == resolve.Id)
                    & Check("response resolved", response.IsSuccess() && response.GetAssertion().Subject.NameId.NameIdentifier == "alice@saml.test");

                // A second resolution of the same artifact finds nothing.
                ArtifactResponse again = new ArtifactResponse(ArtifactResolve.SendReceiveXml(server.BaseUrl + "/idp/artifact", resolve.GetXml()));
                ok &= Check("artifact used once", !again.IsSuccess() && again.Message == null);
                return ok;
            }
        }
    }
}
