using System;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using ComponentPro.Saml.Binding;
using ComponentPro.Saml2;
using ComponentPro.Saml2.Binding;
using SamlExample;
using Xunit;

namespace ComponentPro.Saml.Tests
{
    /// <summary>
    /// HTTP-Redirect, HTTP-POST and HTTP-Artifact bindings, through the library's HttpRequestBase/HttpResponseBase
    /// overloads.
    /// </summary>
    public class BindingTests
    {
        public BindingTests() { Saml.Accept(); }

        static AuthnRequest Request()
        {
            AuthnRequest request = new AuthnRequest();
            request.Issuer = new Issuer("http://sp.saml.test");
            request.AssertionConsumerServiceUrl = "http://127.0.0.1:16180/sp/acs";
            return request;
        }

        [Fact]
        public void RedirectCarriesADeflatedMessageAndAUrlSignature()
        {
            AuthnRequest request = Request();
            MemoryResponse response = new MemoryResponse();
            request.Redirect(response, "http://127.0.0.1:16180/idp/sso", "state-1", Saml.Sp.PrivateKey);
            string location = response.RedirectLocation;
            string query = location.Substring(location.IndexOf('?') + 1);
            NameValueCollection parameters = HttpUtility.ParseQueryString(query);

            // SAMLRequest is the raw-deflated, base64 XML.
            using (DeflateStream deflate = new DeflateStream(new MemoryStream(Convert.FromBase64String(parameters["SAMLRequest"])), CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(deflate))
                Assert.Equal(request.Id, new AuthnRequest(Saml.Load(reader.ReadToEnd())).Id);

            // The signature covers SAMLRequest, RelayState and SigAlg as they stand in the query, in that order.
            string signed = query.Substring(0, query.IndexOf("&Signature=", StringComparison.Ordinal));
            Assert.StartsWith("SAMLRequest=", signed);
            Assert.Contains("&RelayState=state-1&SigAlg=", signed);
            RSA rsa = (RSA)Saml.Sp.PublicKey.Key;
            Assert.True(rsa.VerifyData(Encoding.UTF8.GetBytes(signed), Convert.FromBase64String(parameters["Signature"]), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));

            AuthnRequest received = AuthnRequest.CreateFromHttpRedirect(MemoryRequest.Get(location), Saml.Sp.PublicKey.Key);
            Assert.Equal(request.Id, received.Id);
            Assert.Equal("state-1", received.RelayState);
            Assert.Throws<SamlException>(() => AuthnRequest.CreateFromHttpRedirect(MemoryRequest.Get(location.Replace("state-1", "state-2")), Saml.Sp.PublicKey.Key));
            Assert.Throws<SamlException>(() => AuthnRequest.CreateFromHttpRedirect(MemoryRequest.Get(location), Saml.Idp.PublicKey.Key));
        }

        [Fact]
        public void PostFormCarriesBase64MessageBothWays()
        {
            AuthnRequest request = Request();
            MemoryResponse spResponse = new MemoryResponse();
            request.SendHttpPost(spResponse, "http://127.0.0.1:16180/idp/sso", "state-1");
            string action;
            NameValueCollection fields = HtmlForm.Read(spResponse.Body, out action);
            Assert.Equal("http://127.0.0.1:16180/idp/sso", action);
            Assert.Equal(request.Id, new AuthnRequest(Saml.Load(Encoding.UTF8.GetString(Convert.FromBase64String(fields["SAMLRequest"])))).Id);
            Assert.Equal(request.Id, AuthnRequest.CreateFromHttpPost(MemoryRequest.Post(action, fields)).Id);

            MemoryResponse idpResponse = new MemoryResponse();
            Saml.SignedResponse(request.Id).SendHttpPost(idpResponse, "http://127.0.0.1:16180/sp/acs", "state-1");
            fields = HtmlForm.Read(idpResponse.Body, out action);
            Response received = Response.Create(MemoryRequest.Post(action, fields));
            Assert.Equal("state-1", received.RelayState);
            Assert.True(received.Validate(Saml.Idp));
        }

        [Fact]
        public void ArtifactIsType0004WithTheIssuersSourceId()
        {
            Saml2ArtifactType0004 artifact = new Saml2ArtifactType0004(SamlArtifact.GetSourceId("http://idp.saml.test"), SamlArtifact.GetHandle());
            byte[] bytes = Convert.FromBase64String(artifact.ToString());
            Assert.Equal(44, bytes.Length);
            Assert.Equal(new byte[] { 0, 4, 0, 0 }, new[] { bytes[0], bytes[1], bytes[2], bytes[3] });
            Saml2ArtifactType0004 parsed = new Saml2ArtifactType0004(artifact.ToString());
            Assert.Equal(SamlArtifact.GetSourceId("http://idp.saml.test"), parsed.SourceId);
            Assert.Equal(artifact.MessageHandle, parsed.MessageHandle);
            Assert.NotEqual(SamlArtifact.GetSourceId("http://idp.saml.test"), SamlArtifact.GetSourceId("http://sp.saml.test"));
            // The source ID is the SHA-1 of the issuer's URL, as a peer computes it to find the issuer.
            Assert.Equal("AE-90-23-DC-F9-A5-03-32-FA-E2-FD-60-ED-99-C3-4F-37-A8-15-F2", BitConverter.ToString(parsed.SourceId));
        }

        [Fact]
        public void ArtifactBytesParseAsType0004()
        {
            Saml2ArtifactType0004 artifact = new Saml2ArtifactType0004(SamlArtifact.GetSourceId("http://idp.saml.test"), SamlArtifact.GetHandle());
            byte[] bytes = Convert.FromBase64String(artifact.ToString());
            Saml2ArtifactType0004 parsed = Saml2ArtifactType0004.Parse(bytes);
            Assert.Equal(artifact.ToString(), parsed.ToString());
            // A type 0x0001 artifact is not read as type 0x0004.
            bytes[1] = 1;
            Assert.Throws<ArgumentException>(() => Saml2ArtifactType0004.Parse(bytes));
        }

        [Fact]
        public void ArtifactIsResolvedOverSoap()
        {
            using (LoopbackServer server = new LoopbackServer(16183))
            {
                server.Map("/idp/artifact", context =>
                {
                    ArtifactResolve resolve = ArtifactResolve.Create(context.Request);
                    ArtifactResponse answer = new ArtifactResponse();
                    answer.InResponseTo = resolve.Id;
                    answer.Status = new Status("urn:oasis:names:tc:SAML:2.0:status:Success", null);
                    answer.Message = (XmlElement)SamlSettings.CacheProvider.Remove(resolve.Artifact.ArtifactValue);
                    answer.Sign(Saml.Idp);
                    answer.Send(context.Response);
                });
                server.Start();

                Saml2ArtifactType0004 artifact = new Saml2ArtifactType0004(SamlArtifact.GetSourceId("http://idp.saml.test"), SamlArtifact.GetHandle());
                SamlSettings.CacheProvider.Insert(artifact.ToString(), Saml.SignedResponse("_req").GetXml());
                MemoryResponse redirect = new MemoryResponse();
                artifact.Redirect(redirect, "http://127.0.0.1:16180/sp/acs", null);

                Saml2ArtifactType0004 received = Saml2ArtifactType0004.CreateFromHttpArtifactQueryString(MemoryRequest.Get(redirect.RedirectLocation));
                ArtifactResolve request = new ArtifactResolve();
                request.Issuer = new Issuer("http://sp.saml.test");
                request.Artifact = new Artifact(received.ToString());
                ArtifactResponse response = new ArtifactResponse(ArtifactResolve.SendReceiveXml(server.BaseUrl + "/idp/artifact", request.GetXml()));

                Assert.True(response.Validate(Saml.Idp));
                Assert.Equal(request.Id, response.InResponseTo);
                Assert.Equal("_req", new Response(response.Message).InResponseTo);
            }
        }
    }
}
