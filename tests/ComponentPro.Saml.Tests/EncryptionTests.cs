using System.Security.Cryptography.Xml;
using ComponentPro.Saml2;
using Xunit;

namespace ComponentPro.Saml.Tests
{
    /// <summary>
    /// Encryption of assertions, attributes and name identifiers for the SP's certificate.
    /// </summary>
    public class EncryptionTests
    {
        static readonly EncryptionMethod Oaep = new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl);
        static readonly EncryptionMethod Aes256 = new EncryptionMethod(EncryptedXml.XmlEncAES256Url);

        public EncryptionTests() { Saml.Accept(); }

        [Fact]
        public void AssertionIsEncryptedAndDecrypted()
        {
            Assertion assertion = Saml.Assertion("_req", System.TimeSpan.FromMinutes(5));
            assertion.Sign(Saml.Idp);
            Response response = new Response();
            response.Status = new Status("urn:oasis:names:tc:SAML:2.0:status:Success", null);
            response.Assertions.Add(new EncryptedAssertion(assertion, Saml.Sp, Oaep, Aes256));
            string xml = response.GetXml().OuterXml;
            Assert.DoesNotContain("alice@saml.test", xml);

            Assertion decrypted = new Response(Saml.Load(xml)).GetEncryptedAssertion().Decrypt(Saml.Sp, Oaep, Aes256);
            Assert.Equal("alice@saml.test", decrypted.Subject.NameId.NameIdentifier);
            Assert.True(decrypted.Validate(Saml.Idp));
        }

        [Fact]
        public void AttributeAndNameIdAreEncryptedAndDecrypted()
        {
            EncryptedAttribute attribute = new EncryptedAttribute(new Attribute("secret", null, null, "42"), Saml.Sp, Oaep, Aes256);
            Attribute clear = new EncryptedAttribute(Saml.Load(attribute.GetXml().OuterXml)).Decrypt(Saml.Sp, Oaep, Aes256);
            Assert.Equal("secret", clear.Name);
            Assert.Equal("42", clear.Values[0].ToString());

            EncryptedId id = new EncryptedId(new NameId("bob@saml.test"), Saml.Sp, Oaep, Aes256);
            Assert.Equal("bob@saml.test", new EncryptedId(Saml.Load(id.GetXml().OuterXml)).Decrypt(Saml.Sp, Oaep, Aes256).NameIdentifier);
            NewEncryptedId newId = new NewEncryptedId(new NameId("carol@saml.test"), Saml.Sp, Oaep, Aes256);
            Assert.Equal("carol@saml.test", new NewEncryptedId(Saml.Load(newId.GetXml().OuterXml)).Decrypt(Saml.Sp, Oaep, Aes256).NameIdentifier);
        }

        [Fact]
        public void WrongKeyCannotDecrypt()
        {
            EncryptedId id = new EncryptedId(new NameId("bob@saml.test"), Saml.Sp, Oaep, Aes256);
            Assert.Throws<SamlException>(() => id.Decrypt(Saml.Idp, Oaep, Aes256));
        }

        [Fact]
        public void EncryptedAssertionKeepsOneKeyOnRoundTrip()
        {
            EncryptedAssertion encrypted = new EncryptedAssertion(Saml.Assertion("_req", System.TimeSpan.FromMinutes(5)), Saml.Sp, Oaep, Aes256);
            System.Xml.XmlElement xml = new EncryptedAssertion(Saml.Load(encrypted.GetXml().OuterXml)).GetXml();
            Assert.Equal(1, xml.GetElementsByTagName("EncryptedKey", EncryptedXml.XmlEncNamespaceUrl).Count);
        }
    }
}
