using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Web;
using System.Xml;
using ComponentPro.Saml2;
using SamlExample;
using Xunit;

namespace ComponentPro.Saml.Tests
{
    /// <summary>
    /// The response's own Redirect, verbose logging of a received request, and the secure identifier generator.
    /// </summary>
    public class SamlSendAndLogRulesTests
    {
        public SamlSendAndLogRulesTests() { Saml.Accept(); }

        [Fact]
        public void ResponseRedirectSendsASamlResponse()
        {
            Response response = Saml.SignedResponse("_request1");
            MemoryResponse redirect = new MemoryResponse();
            response.Redirect(redirect, "http://127.0.0.1:16180/sp/slo", "state-1", Saml.Idp.PrivateKey, null);

            string relayState;
            bool signed;
            XmlElement received = RedirectUtil.ReceiveResponse(MemoryRequest.Get(redirect.RedirectLocation), out relayState, out signed, Saml.Idp.PublicKey.Key);
            Assert.Equal(response.Id, new Response(received).Id);
            Assert.Equal("state-1", relayState);
            Assert.True(signed);
        }

        [Fact]
        public void PostedRequestWithAJsonCookieIsReadAndLogged()
        {
            AuthnRequest request = new AuthnRequest();
            request.Issuer = new Issuer("http://sp.saml.test");
            MemoryResponse post = new MemoryResponse();
            request.SendHttpPost(post, "http://127.0.0.1:16180/idp/sso", "state-1");
            string action;
            NameValueCollection fields = HtmlForm.Read(post.Body, out action);

            string file = Path.GetTempFileName();
            Diagnostics.FileLogWriter writer = new Diagnostics.FileLogWriter(file, Diagnostics.LogLevel.Verbose, false);
            SamlSettings.LogWriter = writer;
            try
            {
                Assert.Equal(request.Id, AuthnRequest.CreateFromHttpPost(new RequestWithJsonCookie(MemoryRequest.Post(action, fields))).Id);
            }
            finally
            {
                SamlSettings.LogWriter = null;
                writer.Dispose();
            }
            string log = File.ReadAllText(file);
            File.Delete(file);
            Assert.Contains("Cookie: prefs={\"lang\":\"en\"}", log);
        }

        [Fact]
        public void SecureIdentifierGeneratorWithSha256GivesMessageIds()
        {
            ISamlIdentifierGenerator previous = SamlSettings.IdentifierGenerator;
            SamlSettings.IdentifierGenerator = new SecureIdentifierGenerator("SHA256");
            try
            {
                Assert.Matches("^_[0-9a-f]+$", new Response().Id);
                Assert.Matches("^_[0-9a-f]+$", SamlSettings.IdentifierGenerator.Generate(32));
            }
            finally
            {
                SamlSettings.IdentifierGenerator = previous;
            }
        }
    }

    /// <summary>
    /// A browser's POST whose raw headers carry a cookie holding JSON.
    /// </summary>
    class RequestWithJsonCookie : MemoryRequest
    {
        public RequestWithJsonCookie(MemoryRequest post)
            : base(post.HttpMethod, post.Url.ToString(), post.ContentType, new BinaryReader(post.InputStream).ReadBytes(post.ContentLength))
        {
        }

        public override NameValueCollection ServerVariables
        {
            get { return new NameValueCollection { { "SERVER_PROTOCOL", "HTTP/1.1" }, { "ALL_RAW", "Cookie: prefs={\"lang\":\"en\"}\r\n" } }; }
        }
    }
}
