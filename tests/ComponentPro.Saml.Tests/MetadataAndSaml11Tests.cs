using System.Security.Cryptography.Xml;
using ComponentPro.Saml2.Metadata;
using Xunit;
using Saml1 = ComponentPro.Saml1;

namespace ComponentPro.Saml.Tests
{
    /// <summary>
    /// Metadata written, signed, read and verified; SAML 1.1 request, response and assertion.
    /// </summary>
    public class MetadataAndSaml11Tests
    {
        public MetadataAndSaml11Tests() { Saml.Accept(); }

        [Fact]
        public void MetadataSignsAndReadsBack()
        {
            EntityDescriptor entity = new EntityDescriptor();
            entity.EntityId = new EntityIdType("http://idp.saml.test");
            IdpSsoDescriptor idp = new IdpSsoDescriptor();
            idp.ProtocolSupportEnumeration = "urn:oasis:names:tc:SAML:2.0:protocol";
            idp.SingleSignOnServices.Add(new SingleSignOnService("urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect", "http://127.0.0.1:16180/idp/sso", null));
            KeyDescriptor key = new KeyDescriptor();
            key.Use = "signing";
            KeyInfo keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(Saml.Idp));
            key.KeyInfo = keyInfo.GetXml();
            idp.KeyDescriptors.Add(key);
            entity.IdpSsoDescriptors.Add(idp);
            entity.Sign(Saml.Idp);
            string xml = entity.GetXml().OuterXml;

            EntityDescriptor parsed = new EntityDescriptor(Saml.Load(xml));
            Assert.Equal("http://idp.saml.test", parsed.EntityId.Uri);
            Assert.Equal("http://127.0.0.1:16180/idp/sso", parsed.IdpSsoDescriptors[0].SingleSignOnServices[0].Location);
            Assert.True(parsed.Validate(Saml.Idp));
            Assert.False(new EntityDescriptor(Saml.Load(xml.Replace("/idp/sso", "/evil"))).Validate(Saml.Idp));
            Assert.True(Saml.SignedResponse("_req").ValidateUsingMetadata(parsed));
            // The key comes first in the role, as the schema has it, and once again when the read metadata is written.
            Assert.Equal("KeyDescriptor", entity.GetXml().GetElementsByTagName("md:IDPSSODescriptor")[0].FirstChild.LocalName);
            Assert.Equal(1, parsed.GetXml().GetElementsByTagName("md:KeyDescriptor").Count);
        }

        [Fact]
        public void Saml11RequestResponseAndAssertionRoundTrip()
        {
            Saml1.Request request = new Saml1.Request();
            Saml1.AttributeQuery query = new Saml1.AttributeQuery();
            query.Subject = new Saml1.Subject(new Saml1.NameIdentifier(null, null, "alice"), new Saml1.SubjectConfirmation("urn:oasis:names:tc:SAML:1.0:cm:bearer"));
            request.Queries.Add(query);
            request.Sign(Saml.Sp);
            Saml1.Request parsedRequest = new Saml1.Request(Saml.Load(request.GetXml().OuterXml));
            Assert.True(parsedRequest.Validate(Saml.Sp));
            Assert.Equal("alice", ((Saml1.AttributeQuery)parsedRequest.Queries[0]).Subject.NameIdentifier.Value);

            Saml1.Assertion assertion = new Saml1.Assertion();
            assertion.Issuer = "http://idp.saml.test";
            Saml1.AuthenticationStatement authn = new Saml1.AuthenticationStatement(Saml1.AuthenticationMethodIdenfifiers.Password);
            authn.Subject = query.Subject;
            assertion.Statements.Add(authn);
            assertion.Sign(Saml.Idp);
            Saml1.Response response = new Saml1.Response();
            response.InResponseTo = request.Id;
            response.Status = new Saml1.Status(Saml1.StatusCodes.Success);
            response.Assertions.Add(assertion);
            response.Sign(Saml.Idp);
            string xml = response.GetXml().OuterXml;

            Saml1.Response parsed = new Saml1.Response(Saml.Load(xml));
            Assert.True(parsed.Validate(Saml.Idp));
            Assert.True(parsed.Status.IsSuccess());
            Assert.True(parsed.GetAssertions()[0].Validate(Saml.Idp));
            Assert.Equal(Saml1.AuthenticationMethodIdenfifiers.Password, parsed.GetAssertions()[0].AuthenticationStatements[0].AuthenticationMethod);
            Assert.False(new Saml1.Response(Saml.Load(xml.Replace(request.Id, "_other"))).Validate(Saml.Idp));
        }

        [Fact]
        public void Saml11AttributeQueryIsAProtocolElement()
        {
            Saml1.AttributeQuery query = new Saml1.AttributeQuery(Saml.Load("<samlp:AttributeQuery xmlns:samlp=\"urn:oasis:names:tc:SAML:1.0:protocol\" xmlns:saml=\"urn:oasis:names:tc:SAML:1.0:assertion\">"
                + "<saml:Subject><saml:NameIdentifier>alice</saml:NameIdentifier></saml:Subject></samlp:AttributeQuery>"));
            Assert.Equal("alice", query.Subject.NameIdentifier.Value);
            Assert.Equal("urn:oasis:names:tc:SAML:1.0:protocol", query.GetXml(new System.Xml.XmlDocument()).NamespaceURI);
        }

        [Fact]
        public void DurationSecondsKeepTheirPointUnderACommaCulture()
        {
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.Equal("PT1.5S", new Duration(false, 0, 0, 0, 0, 0, 1.5m).ToString());
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
