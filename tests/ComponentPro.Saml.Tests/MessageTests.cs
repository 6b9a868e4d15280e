using System;
using ComponentPro.Licensing.Saml;
using ComponentPro.Saml2;
using Xunit;

namespace ComponentPro.Saml.Tests
{
    /// <summary>
    /// Build, sign, serialize, parse and verify the SAML 2.0 messages; the licence check in front of them.
    /// </summary>
    public class MessageTests
    {
        public MessageTests() { Saml.Accept(); }

        [Fact]
        public void AuthnRequestSignsParsesAndVerifies()
        {
            AuthnRequest request = new AuthnRequest();
            request.Issuer = new Issuer("http://sp.saml.test");
            request.AssertionConsumerServiceUrl = "http://127.0.0.1:16180/sp/acs";
            request.NameIdPolicy = new NameIdPolicy("urn:oasis:names:tc:SAML:2.0:nameid-format:persistent", null, true);
            request.Sign(Saml.Sp);
            string xml = request.GetXml().OuterXml;

            AuthnRequest parsed = new AuthnRequest(Saml.Load(xml));
            Assert.Equal(request.Id, parsed.Id);
            Assert.Equal("http://sp.saml.test", parsed.Issuer.NameIdentifier);
            Assert.Equal("urn:oasis:names:tc:SAML:2.0:nameid-format:persistent", parsed.NameIdPolicy.Format);
            Assert.True(parsed.Validate(Saml.Sp));
            Assert.False(parsed.Validate(Saml.Idp));
            Assert.False(new AuthnRequest(Saml.Load(xml.Replace("/sp/acs", "/evil"))).Validate(Saml.Sp));
        }

        [Fact]
        public void ResponseWithSignedAssertionRoundTrips()
        {
            string xml = Saml.SignedResponse("_req").GetXml().OuterXml;
            Response parsed = new Response(Saml.Load(xml));
            Assertion assertion = parsed.GetSignedAssertion(0, Saml.Idp);

            Assert.True(parsed.Validate(Saml.Idp));
            Assert.True(parsed.IsSuccess());
            Assert.Equal("_req", parsed.InResponseTo);
            Assert.Equal("alice@saml.test", assertion.Subject.NameId.NameIdentifier);
            Assert.Equal("alice@saml.test", assertion.GetAttributeValue("email"));
            Assert.Equal("_session1", assertion.AuthenticationStatements[0].SessionIndex);
            Assert.Equal("http://sp.saml.test", ((AudienceRestriction)assertion.Conditions.ConditionsList[0]).Audiences[0].Uri);
            Assert.False(new Response(Saml.Load(xml.Replace("alice@", "mallory@"))).Validate(Saml.Idp));
        }

        [Fact]
        public void TamperedAssertionInsideResponseIsRefused()
        {
            // The assertion's own signature covers it: a changed attribute fails although the response is not checked.
            string xml = Saml.SignedResponse("_req").GetXml().OuterXml.Replace(">alice@saml.test</saml:AttributeValue>", ">mallory@saml.test</saml:AttributeValue>");
            Response parsed = new Response(Saml.Load(xml));
            Assert.Throws<SamlException>(() => parsed.GetSignedAssertion(0, Saml.Idp));
        }

        [Fact]
        public void LogoutRequestAndResponseRoundTrip()
        {
            LogoutRequest request = new LogoutRequest();
            request.Issuer = new Issuer("http://sp.saml.test");
            request.NameId = new NameId("alice@saml.test");
            request.SessionIndexes.Add(new SessionIndex("_session1"));
            request.Reason = "urn:oasis:names:tc:SAML:2.0:logout:user";
            request.Sign(Saml.Sp);
            LogoutRequest parsedRequest = new LogoutRequest(Saml.Load(request.GetXml().OuterXml));

            LogoutResponse response = new LogoutResponse();
            response.Issuer = new Issuer("http://idp.saml.test");
            response.InResponseTo = parsedRequest.Id;
            response.Status = new Status("urn:oasis:names:tc:SAML:2.0:status:Success", null);
            response.Sign(Saml.Idp);
            LogoutResponse parsedResponse = new LogoutResponse(Saml.Load(response.GetXml().OuterXml));

            Assert.True(parsedRequest.Validate(Saml.Sp));
            Assert.Equal("_session1", parsedRequest.SessionIndexes[0].Value);
            Assert.Equal("urn:oasis:names:tc:SAML:2.0:logout:user", parsedRequest.Reason);
            Assert.True(parsedResponse.Validate(Saml.Idp));
            Assert.Equal(request.Id, parsedResponse.InResponseTo);
        }

        [Fact]
        public void FailuresAreWrittenToTheTraceLog()
        {
            string file = System.IO.Path.GetTempFileName();
            Diagnostics.FileLogWriter writer = new Diagnostics.FileLogWriter(file, Diagnostics.LogLevel.Verbose, false);
            SamlSettings.LogWriter = writer;
            try
            {
                Assert.Throws<SamlException>(() => new Issuer(Saml.Load("<NotAnIssuer/>")));
            }
            finally
            {
                SamlSettings.LogWriter = null;
                writer.Dispose();
            }
            string log = System.IO.File.ReadAllText(file);
            System.IO.File.Delete(file);
            Assert.Contains("Error", log);
            Assert.Contains("The XML is not an Issuer.", log);
        }

        [Fact]
        public void LicenceCheckRefusesThePlaceholderKey()
        {
            try
            {
                Saml.SetLicenceState(-1);
                LicenseManager.SetLicenseKey("{TrialLicenseKey}");
                UltimateLicenseException e = Assert.Throws<UltimateLicenseException>(() => new Issuer("x"));
                Assert.Equal(UltimateLicenseExceptionStatus.LicenseExpired, e.Status);
                Assert.Throws<UltimateLicenseException>(() => new AuthnRequest());
            }
            finally
            {
                Saml.Accept();
            }
        }

        [Fact]
        public void SecureIdentifierGeneratorMakesIdentifiers()
        {
            Assert.Matches("^_[0-9a-f]+$", new SecureIdentifierGenerator().Generate());
        }

        [Fact]
        public void AttributeQueryParsesBack()
        {
            AttributeQuery query = new AttributeQuery();
            query.Issuer = new Issuer("http://sp.saml.test");
            query.Subject = new Subject(new NameId("alice@saml.test"));
            AttributeQuery parsed = new AttributeQuery(Saml.Load(query.GetXml().OuterXml));
            Assert.Equal("alice@saml.test", parsed.Subject.NameId.NameIdentifier);
        }

        [Fact]
        public void NameIdMappingRequestSignsParsesAndVerifies()
        {
            NameIdMappingRequest request = new NameIdMappingRequest();
            request.Issuer = new Issuer("http://sp.saml.test");
            request.NameId = new NameId("alice@saml.test");
            request.Sign(Saml.Sp);
            string xml = request.GetXml().OuterXml;
            NameIdMappingRequest parsed = new NameIdMappingRequest(Saml.Load(xml));
            Assert.Equal("alice@saml.test", parsed.NameId.NameIdentifier);
            Assert.True(parsed.Validate(Saml.Sp));
            Assert.False(new NameIdMappingRequest(Saml.Load(xml.Replace("alice@", "mallory@"))).Validate(Saml.Sp));
        }

        [Fact]
        public void AssertionAdviceRoundTrips()
        {
            Assertion assertion = Saml.Assertion("_req", TimeSpan.FromMinutes(5));
            assertion.Advice = new Advice();
            assertion.Advice.Children.Add(new AssertionIdRef("_other"));
            Assertion parsed = new Assertion(Saml.Load(assertion.GetXml().OuterXml));
            Assert.Equal("_other", parsed.Advice.AssertionIdReferences[0].Reference);
        }

        [Fact]
        public void StatusDetailWithIndentationWritesBack()
        {
            StatusDetail detail = new StatusDetail(Saml.Load("<samlp:StatusDetail xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\">\n  <reason>locked</reason>\n</samlp:StatusDetail>"));
            Assert.Equal("locked", detail.GetXml(new System.Xml.XmlDocument()).InnerText.Trim());
        }
    }
}
