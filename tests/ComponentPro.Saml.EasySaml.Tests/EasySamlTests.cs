using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Collections.Specialized;
using ComponentPro.Saml2;
using ComponentPro.Saml2.EasySaml;
using ComponentPro.Saml2.EasySaml.Configuration;
using SamlExample;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ComponentPro.Saml.EasySaml.Tests
{
    /// <summary>
    /// EasySaml through the example's service provider and identity provider, configured from their JSON files. The
    /// tests begin behind the SAML licence check: they set its managers' checked state by reflection.
    /// </summary>
    public class EasySamlTests
    {
        static readonly string Example = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../examples/Saml"));
        static readonly X509Certificate2 Idp = new X509Certificate2(Path.Combine(Example, "certs/idp.pfx"), "password", X509KeyStorageFlags.Exportable);
        static readonly X509Certificate2 Sp = new X509Certificate2(Path.Combine(Example, "certs/sp.pfx"), "password", X509KeyStorageFlags.Exportable);

        public EasySamlTests()
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
            typeof(Licensing.Saml.LicenseManager).GetField("licenseCheckResult", flags).SetValue(null, 1);
            typeof(Licensing.Saml.UltimateLicenseManager).GetField("licenseStatus", flags).SetValue(null, 1);
            Program.CertFolder = Path.Combine(Example, "certs");
            Program.LoadEasySaml();
        }

        static T Run<T>(Func<Program.Browser, LoopbackServer, LoopbackServer, T> flow)
        {
            using (LoopbackServer sp = new LoopbackServer(16180))
            using (LoopbackServer idp = new LoopbackServer(16184))
            {
                Program.MapServiceProvider(sp);
                Program.MapIdentityProvider(idp);
                sp.Start();
                idp.Start();
                return flow(new Program.Browser(), sp, idp);
            }
        }

        [Fact]
        public void ExampleAsShippedReportsTheRefusedLicenceBeforeItsServersStart()
        {
            var start = new System.Diagnostics.ProcessStartInfo("mono", "\"" + Path.Combine(Example, "bin/Debug/net48/SamlExample.exe") + "\" easysaml")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var example = System.Diagnostics.Process.Start(start))
            {
                string output = example.StandardOutput.ReadToEnd();
                string error = example.StandardError.ReadToEnd();
                example.WaitForExit();
                Assert.Equal(3, example.ExitCode);
                Assert.StartsWith("Licence: Your license key for ComponentPro.Saml is expired", error);
                Assert.Equal("", output);
            }
        }

        [Fact]
        public void SpInitiatedSingleSignOnAndLogout()
        {
            Run((browser, sp, idp) =>
            {
                Assert.EndsWith("False", browser.Get(sp.BaseUrl + "/sp/status"));
                string signedIn = browser.Get(sp.BaseUrl + "/sp/login");
                Assert.StartsWith("SP: signed in alice from http://idp.saml.test", signedIn);
                Assert.Contains("email=alice@saml.test", signedIn);
                Assert.EndsWith("True", browser.Get(sp.BaseUrl + "/sp/status"));
                Assert.EndsWith("True", browser.Get(idp.BaseUrl + "/idp/status"));

                Assert.Equal("SP: signed out at http://idp.saml.test", browser.Get(sp.BaseUrl + "/sp/logout"));
                Assert.EndsWith("False", browser.Get(sp.BaseUrl + "/sp/status"));
                Assert.EndsWith("False", browser.Get(idp.BaseUrl + "/idp/status"));
                return 0;
            });
        }

        [Fact]
        public void SpSendsTheAuthnRequestByPostAndRaisesReceiveEvents()
        {
            SamlServiceProvider sp = Program.spManager.ServiceProvider;
            sp.Config.Partners["http://idp.saml.test"].SingleSignOnServiceBinding = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST";
            int receiving = 0, received = 0;
            sp.Receiving += (o, e) => receiving++;
            sp.Received += (o, e) => received++;
            string signedIn = Run((browser, spServer, idpServer) => browser.Get(spServer.BaseUrl + "/sp/login"));
            Assert.StartsWith("SP: signed in alice from http://idp.saml.test", signedIn);
            Assert.Equal(1, receiving);
            Assert.Equal(1, received);
        }

        [Fact]
        public void IdpChecksTheAuthnRequestSignature()
        {
            MemoryContext login = new MemoryContext(MemoryRequest.Get("http://127.0.0.1:16180/sp/login"), new MemorySession());
            Program.spManager.ServiceProvider.InitiateSingleSignOn(login, "state-1", null, null, null, null);
            string location = login.MemoryResponse.RedirectLocation;
            SamlIdentityProvider idp = Program.idpManager.IdentityProvider;
            string partnerSp;

            idp.ReceiveSingleSignOnRequest(new MemoryContext(MemoryRequest.Get(location), new MemorySession()), out partnerSp);
            Assert.Equal("http://sp.saml.test", partnerSp);
            ComponentPro.Saml.SamlException refused = Assert.Throws<ComponentPro.Saml.SamlException>(() => idp.ReceiveSingleSignOnRequest(
                new MemoryContext(MemoryRequest.Get(location.Replace("state-1", "state-2")), new MemorySession()), out partnerSp));
            Assert.Equal(ComponentPro.Saml.SamlExceptionStatus.FailedToVerifyTheXmlSignature, refused.Status);
            string unsigned = location.Substring(0, location.IndexOf("&SigAlg=", StringComparison.Ordinal));
            Assert.Contains("not signed", Assert.ThrowsAny<Exception>(() => idp.ReceiveSingleSignOnRequest(
                new MemoryContext(MemoryRequest.Get(unsigned), new MemorySession()), out partnerSp)).Message);
        }

        [Fact]
        public void IdpReturnsTheRelayStateOfTheAuthnRequest()
        {
            MemoryContext login = new MemoryContext(MemoryRequest.Get("http://127.0.0.1:16180/sp/login"), new MemorySession());
            Program.spManager.ServiceProvider.InitiateSingleSignOn(login, "state-1", null, null, null, null);
            MemoryContext sso = new MemoryContext(MemoryRequest.Get(login.MemoryResponse.RedirectLocation), new MemorySession());
            string partnerSp, action;
            Program.idpManager.IdentityProvider.ReceiveSingleSignOnRequest(sso, out partnerSp);
            Program.idpManager.IdentityProvider.SendSingleSignOnResponse(sso, "alice", new System.Collections.Generic.Dictionary<string, string>());
            Assert.Equal("state-1", HtmlForm.Read(sso.MemoryResponse.Body, out action)["RelayState"]);
        }

        [Fact]
        public void LogoutRequestSignatureIsChecked()
        {
            LogoutRequest request = new LogoutRequest();
            request.Issuer = new Issuer("http://sp.saml.test");
            request.NameId = new NameId("alice");
            MemoryResponse redirect = new MemoryResponse();
            request.Redirect(redirect, "http://127.0.0.1:16184/idp/slo", "state-1", Sp.PrivateKey);
            string location = redirect.RedirectLocation;
            SamlIdentityProvider idp = Program.idpManager.IdentityProvider;
            bool isRequest, hasCompleted;
            string reason, partnerSp, relayState;

            ComponentPro.Saml.SamlException refused = Assert.Throws<ComponentPro.Saml.SamlException>(() => idp.ReceiveSingleLogOut(
                new MemoryContext(MemoryRequest.Get(location.Replace("state-1", "state-2")), new MemorySession()),
                out isRequest, out hasCompleted, out reason, out partnerSp, out relayState));
            Assert.Equal(ComponentPro.Saml.SamlExceptionStatus.FailedToVerifyTheXmlSignature, refused.Status);
            string unsigned = location.Substring(0, location.IndexOf("&SigAlg=", StringComparison.Ordinal));
            Assert.Contains("not signed", Assert.Throws<EasySamlException>(() => idp.ReceiveSingleLogOut(
                new MemoryContext(MemoryRequest.Get(unsigned), new MemorySession()),
                out isRequest, out hasCompleted, out reason, out partnerSp, out relayState)).Message);

            idp.ReceiveSingleLogOut(new MemoryContext(MemoryRequest.Get(location), new MemorySession()),
                out isRequest, out hasCompleted, out reason, out partnerSp, out relayState);
            Assert.True(isRequest);
            Assert.Equal("http://sp.saml.test", partnerSp);
        }

        [Fact]
        public void IdpInitiatedSingleSignOn()
        {
            string signedIn = Run((browser, sp, idp) => browser.Get(idp.BaseUrl + "/idp/initiate"));
            Assert.StartsWith("SP: signed in alice from http://idp.saml.test", signedIn);
        }

        [Fact]
        public void ConfigurationLoadsFromAndSavesToJson()
        {
            SamlProvidersConfig<LocalServiceProviderConfig, PartnerIdentityProviderConfig> config = Program.spManager.ServiceProvider.Config;
            PartnerIdentityProviderConfig idp = config.Partners["http://idp.saml.test"];
            Assert.Equal("http://127.0.0.1:16180/sp/acs", config.Local.AssertionConsumerServiceUrl);
            Assert.Equal("http://127.0.0.1:16184/idp/sso", idp.SingleSignOnServiceUrl);
            Assert.True(idp.ExpectAssertionEncrypted);
            Assert.Equal("certs/idp.cer", idp.PartnerSignatureCertificates[0].CertificateFile);

            var again = SamlProvidersConfig<LocalServiceProviderConfig, PartnerIdentityProviderConfig>.LoadFromString(config.SaveToString());
            Assert.Equal(idp.SingleLogoutServiceUrl, again.Partners["http://idp.saml.test"].SingleLogoutServiceUrl);
            Assert.Equal(config.Local.LocalSignatureCertificates[0].CertificatePassword, again.Local.LocalSignatureCertificates[0].CertificatePassword);
        }

        /// <summary>
        /// Sends the SP an authentication request of its own (kept pending in the session), then posts it the given
        /// response; returns the SP's refusal, if any.
        /// </summary>
        static Exception PostToAcs(Func<string, Response> response, MemorySession session = null)
        {
            session = session ?? new MemorySession();
            MemoryContext login = new MemoryContext(MemoryRequest.Get("http://127.0.0.1:16180/sp/login"), session);
            Program.spManager.ServiceProvider.InitiateSingleSignOn(login, null, null, null, null, null);
            string location = login.MemoryResponse.RedirectLocation;
            string requestId = AuthnRequest.CreateFromHttpRedirect(location, null).Id;

            MemoryResponse form = new MemoryResponse();
            response(requestId).SendHttpPost(form, "http://127.0.0.1:16180/sp/acs", null);
            string action;
            NameValueCollection fields = HtmlForm.Read(form.Body, out action);
            MemoryContext acs = new MemoryContext(MemoryRequest.Post(action, fields), session);
            return Record.Exception(() =>
            {
                string partner, context, user;
                ComponentPro.Saml2.Attribute[] attributes;
                Program.spManager.ServiceProvider.ReceiveSingleSignOnRequest(acs, out partner, out context, out user, out attributes);
            });
        }

        static Response IdpResponse(string inResponseTo, string destination, X509Certificate2 signer, DateTime notBefore, DateTime notOnOrAfter)
        {
            Assertion assertion = new Assertion();
            assertion.Issuer = new Issuer("http://idp.saml.test");
            assertion.Subject = new Subject(new NameId("alice"));
            assertion.Conditions = new Conditions(notBefore, notOnOrAfter);
            AudienceRestriction audiences = new AudienceRestriction();
            audiences.Audiences.Add(new Audience("http://sp.saml.test"));
            assertion.Conditions.ConditionsList.Add(audiences);
            assertion.Sign(signer);
            Response response = new Response();
            response.Issuer = new Issuer("http://idp.saml.test");
            response.InResponseTo = inResponseTo;
            response.Destination = destination;
            response.Status = new Status("urn:oasis:names:tc:SAML:2.0:status:Success", null);
            response.Assertions.Add(new EncryptedAssertion(assertion, Sp, new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), new EncryptionMethod(EncryptedXml.XmlEncAES256Url)));
            return response;
        }

        [Fact]
        public void AcsChecksSignatureDestinationInResponseToAndTime()
        {
            const string acs = "http://127.0.0.1:16180/sp/acs";
            DateTime now = DateTime.UtcNow;
            Assert.Null(PostToAcs(id => IdpResponse(id, acs, Idp, now.AddMinutes(-1), now.AddMinutes(5))));

            Assert.Contains("signature", PostToAcs(id => IdpResponse(id, acs, Sp, now.AddMinutes(-1), now.AddMinutes(5))).Message);
            Assert.Contains("/elsewhere", PostToAcs(id => IdpResponse(id, "http://127.0.0.1:16180/elsewhere", Idp, now.AddMinutes(-1), now.AddMinutes(5))).Message);
            Assert.Contains("InResponseTo _not-the-request", PostToAcs(id => IdpResponse("_not-the-request", acs, Idp, now.AddMinutes(-1), now.AddMinutes(5))).Message);
            Assert.Contains("not valid at this time", PostToAcs(id => IdpResponse(id, acs, Idp, now.AddMinutes(-30), now.AddMinutes(-20))).Message);

            // The same assertion a second time is a replay.
            Response first = null;
            Assert.Null(PostToAcs(id => first = IdpResponse(id, acs, Idp, now.AddMinutes(-1), now.AddMinutes(5))));
            Assert.Contains("already been received", PostToAcs(id => { first.InResponseTo = id; return first; }).Message);
        }

        [Fact]
        public void SpRefusesALogoutResponseReportingFailure()
        {
            MemorySession session = new MemorySession();
            DateTime now = DateTime.UtcNow;
            Assert.Null(PostToAcs(id => IdpResponse(id, "http://127.0.0.1:16180/sp/acs", Idp, now.AddMinutes(-1), now.AddMinutes(5)), session));
            SamlServiceProvider sp = Program.spManager.ServiceProvider;
            MemoryContext logout = new MemoryContext(MemoryRequest.Get("http://127.0.0.1:16180/sp/logout"), session);
            sp.InitiateSingleLogOut(logout, null, null, null);
            LogoutRequest request = LogoutRequest.CreateFromHttpRedirect(logout.MemoryResponse.RedirectLocation, "SAMLRequest", null);

            LogoutResponse response = new LogoutResponse();
            response.Issuer = new Issuer("http://idp.saml.test");
            response.InResponseTo = request.Id;
            response.Status = new Status("urn:oasis:names:tc:SAML:2.0:status:Responder", null);
            MemoryResponse redirect = new MemoryResponse();
            response.Redirect(redirect, "http://127.0.0.1:16180/sp/slo", null, Idp.PrivateKey);
            bool isRequest;
            string reason, partnerIdp, relayState;
            Assert.Contains("did not succeed", Assert.Throws<EasySamlException>(() => sp.ReceiveSingleLogOut(
                new MemoryContext(MemoryRequest.Get(redirect.RedirectLocation), session),
                out isRequest, out reason, out partnerIdp, out relayState)).Message);
        }
    }
}
