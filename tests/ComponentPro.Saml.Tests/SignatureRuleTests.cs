using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.Xml;
using System.Xml;
using ComponentPro.Saml2;
using Xunit;

namespace ComponentPro.Saml.Tests
{
    /// <summary>
    /// The rules the signatures rest on (enveloped, exclusive c14n with the inclusive prefix list, reference to the
    /// signed element's ID), the checks a receiver makes on a response, and the cross-check with xmlsec1.
    /// </summary>
    public class SignatureRuleTests
    {
        const string Ds = "http://www.w3.org/2000/09/xmldsig#";

        public SignatureRuleTests() { Saml.Accept(); }

        [Fact]
        public void SignatureIsEnvelopedExclusiveAndReferencesTheId()
        {
            Assertion assertion = Saml.Assertion("_req", TimeSpan.FromMinutes(5));
            assertion.Sign(Saml.Idp);
            XmlElement xml = assertion.GetXml();
            XmlNamespaceManager ns = new XmlNamespaceManager(xml.OwnerDocument.NameTable);
            ns.AddNamespace("ds", Ds);
            ns.AddNamespace("ec", "http://www.w3.org/2001/10/xml-exc-c14n#");

            XmlElement signature = (XmlElement)xml.SelectSingleNode("ds:Signature", ns);
            Assert.NotNull(signature);
            Assert.Equal("#" + assertion.Id, ((XmlElement)signature.SelectSingleNode("ds:SignedInfo/ds:Reference", ns)).GetAttribute("URI"));
            XmlNodeList transforms = signature.SelectNodes("ds:SignedInfo/ds:Reference/ds:Transforms/ds:Transform", ns);
            Assert.Equal(SignedXml.XmlDsigEnvelopedSignatureTransformUrl, ((XmlElement)transforms[0]).GetAttribute("Algorithm"));
            Assert.Equal(SignedXml.XmlDsigExcC14NTransformUrl, ((XmlElement)transforms[1]).GetAttribute("Algorithm"));
            Assert.Equal("#default saml ds xs xsi", ((XmlElement)transforms[1].SelectSingleNode("ec:InclusiveNamespaces", ns)).GetAttribute("PrefixList"));
            Assert.Equal(SignedXml.XmlDsigExcC14NTransformUrl, ((XmlElement)signature.SelectSingleNode("ds:SignedInfo/ds:CanonicalizationMethod", ns)).GetAttribute("Algorithm"));
        }

        [Fact]
        public void SignatureCanCarryANamespacePrefix()
        {
            Assertion assertion = Saml.Assertion("_req", TimeSpan.FromMinutes(5));
            assertion.SignaturePrefix = "ds";
            assertion.Sign(Saml.Idp);
            string xml = assertion.GetXml().OuterXml;
            Assert.Contains("<ds:Signature", xml);
            Assert.Contains("<ds:SignedInfo>", xml);
            Assert.DoesNotContain("<Signature", xml);
            Assert.True(new Assertion(Saml.Load(xml)).Validate(Saml.Idp));
            Assert.False(new Assertion(Saml.Load(xml.Replace("alice@", "mallory@"))).Validate(Saml.Idp));
        }

        [Fact]
        public void ExclusiveC14nLetsASignedAssertionMoveIntoAnotherMessage()
        {
            // Namespaces declared around the assertion (and not among its inclusive prefixes) do not reach its
            // digest, so it stays valid inside a response with prefixes of its own.
            Assertion assertion = Saml.Assertion("_req", TimeSpan.FromMinutes(5));
            assertion.Sign(Saml.Idp);
            string wrapped = "<p:Envelope xmlns:p=\"urn:test:envelope\" xmlns:other=\"urn:test:other\"><p:Body>" + assertion.GetXml().OuterXml + "</p:Body></p:Envelope>";
            XmlElement moved = (XmlElement)Saml.Load(wrapped).FirstChild.FirstChild;
            Assert.True(new Assertion(moved).Validate(Saml.Idp));
            Assert.True(Assertion.Validate(moved, Saml.Idp));

            // A namespace with one of the inclusive prefixes (xs) declared around it does enter the digest.
            string withXs = "<p:Envelope xmlns:p=\"urn:test:envelope\" xmlns:xs=\"urn:test:not-schema\">" + assertion.GetXml().OuterXml + "</p:Envelope>";
            Assert.False(new Assertion((XmlElement)Saml.Load(withXs).FirstChild).Validate(Saml.Idp));
        }

        [Fact]
        public void SignatureOfAnotherElementDoesNotCount()
        {
            // A signature moved from one assertion onto another refers to the first one's ID and fails.
            Assertion first = Saml.Assertion("_req", TimeSpan.FromMinutes(5));
            first.Sign(Saml.Idp);
            XmlElement signed = first.GetXml();
            XmlElement other = Saml.Assertion("_req", TimeSpan.FromMinutes(5)).GetXml();
            other.AppendChild(other.OwnerDocument.ImportNode(signed.GetElementsByTagName("Signature", Ds)[0], true));
            Assert.False(new Assertion(Saml.Load(other.OuterXml)).Validate(Saml.Idp));
        }

        [Fact]
        public void ResponseChecksDestinationInResponseToAndTime()
        {
            Response response = new Response(Saml.Load(Saml.SignedResponse("_req").GetXml().OuterXml));
            Assertion assertion = response.GetAssertion();
            SubjectConfirmationData data = assertion.Subject.SubjectConfirmations[0].SubjectConfirmationData;
            Assert.Equal("http://127.0.0.1:16180/sp/acs", response.Destination);
            Assert.Equal("http://127.0.0.1:16180/sp/acs", data.Recipient);
            Assert.Equal("_req", data.InResponseTo);
            Assert.True(assertion.Conditions.IsWithinTimePeriod());
            Assert.True(data.IsWithinTimePeriod());

            Assertion expired = Saml.Assertion("_req", TimeSpan.FromMinutes(5));
            expired.Conditions = new Conditions(DateTime.UtcNow.AddMinutes(-20), DateTime.UtcNow.AddMinutes(-10));
            Conditions parsed = new Assertion(Saml.Load(expired.GetXml().OuterXml)).Conditions;
            Assert.False(parsed.IsWithinTimePeriod());
            Assert.True(parsed.IsWithinTimePeriod(TimeSpan.FromMinutes(15)));
            Assert.False(new Conditions(DateTime.UtcNow.AddMinutes(10), DateTime.UtcNow.AddMinutes(20)).IsWithinTimePeriod());
        }

        static string Xmlsec(params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("xmlsec1", string.Join(" ", args));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode == 0 ? output : null;
            }
        }

        [Fact]
        public void Xmlsec1VerifiesTheSignatureAndDecryptsTheAssertion()
        {
            string file = Path.GetTempFileName();
            try
            {
                string cert = Path.Combine(Saml.Certs, "idp.cer");
                string ids = "--id-attr:ID urn:oasis:names:tc:SAML:2.0:protocol:Response --id-attr:ID urn:oasis:names:tc:SAML:2.0:assertion:Assertion";
                string xml = Saml.SignedResponse("_req").GetXml().OuterXml;
                File.WriteAllText(file, xml);
                Assert.NotNull(Xmlsec("--verify", "--pubkey-cert-pem", cert, ids, file));
                File.WriteAllText(file, xml.Replace("_req", "_xxx"));
                Assert.Null(Xmlsec("--verify", "--pubkey-cert-pem", cert, ids, file));

                EncryptionMethod oaep = new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl), aes = new EncryptionMethod(EncryptedXml.XmlEncAES256Url);
                EncryptedAssertion encrypted = new EncryptedAssertion(Saml.Assertion("_req", TimeSpan.FromMinutes(5)), Saml.Sp, oaep, aes);
                File.WriteAllText(file, encrypted.GetXml().OuterXml);
                string clear = Xmlsec("--decrypt", "--privkey-pem", Path.Combine(Saml.Certs, "sp.key.pem"), file);
                Assert.Contains("<saml:NameID>alice@saml.test</saml:NameID>", clear);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ConditionsWithoutBoundsHoldWithClockSkew()
        {
            Conditions parsed = new Conditions(Saml.Load("<saml:Conditions xmlns:saml=\"urn:oasis:names:tc:SAML:2.0:assertion\" NotBefore=\""
                + DateTime.UtcNow.AddMinutes(-1).ToString("yyyy-MM-ddTHH:mm:ssZ") + "\"/>"));
            Assert.True(parsed.IsWithinTimePeriod(TimeSpan.FromMinutes(5)));
            Assert.True(new Conditions().IsWithinTimePeriod(TimeSpan.FromMinutes(5)));
        }
    }
}
