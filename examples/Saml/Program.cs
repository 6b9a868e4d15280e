/*
 * Holds the example's entry point and most of its SAML 2.0 jobs. Run sets the licence key, reads
 * the optional --certs folder, loads both certificates into static fields and dispatches to one
 * job by name. The exit code is 0 if all checks passed, 1 if any failed, 2 for bad usage and 3
 * when the licence is refused. Each job builds a message, signs it, serializes and reparses it
 * through Load, and reports every result through Check. The jobs in the other partial files share
 * Check, Load, BuildAssertion, BuildSignedResponse and the certificates.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using ComponentPro;
using ComponentPro.Saml;
using ComponentPro.Saml2;

namespace SamlExample
{
    /// <summary>
    /// Runs the SAML unit's jobs named on the command line (certificates from examples/Saml/certs, or the folder
    /// given with --certs):
    ///   SamlExample authn          build, sign, serialize and parse an AuthnRequest; verify it, then a tampered copy
    ///   SamlExample response       a Response with a signed Assertion (attributes, NameID, conditions), signed too
    ///   SamlExample logout         a signed LogoutRequest and LogoutResponse
    ///   SamlExample encrypt        encrypt and decrypt an assertion, an attribute and a NameID
    ///   SamlExample redirect       HTTP-Redirect binding both ways (deflate, URL signature)
    ///   SamlExample post           HTTP-POST binding both ways (auto-post form)
    ///   SamlExample artifact       HTTP-Artifact binding, ArtifactResolve over SOAP to 127.0.0.1:16181
    ///   SamlExample metadata       write, sign, read and verify metadata
    ///   SamlExample saml11         SAML 1.1 request, response and assertion
    ///   SamlExample easysaml       EasySaml: SP-initiated SSO and single logout between the example's SP and IdP,
    ///                              then IdP-initiated SSO; both configured from their JSON files (sp.json, idp.json)
    ///   SamlExample write-signed file   writes a signed Response (for xmlsec1 --verify)
    /// The SAML licence check refuses the placeholder key: every job stops at it, and the example reports the refusal.
    /// </summary>
    static partial class Program
    {
        /// <summary>
        /// The default points three levels up from the binary folder to the certs folder. --certs
        /// replaces it before any certificate is read, and LoadEasySaml also uses it to find the
        /// JSON files.
        /// </summary>
        internal static string CertFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../certs");
        /// <summary>
        /// Filled by Run before any job starts. The IdP signs with its certificate, the SP signs
        /// with its own, and the SP's certificate is also the encryption target.
        /// </summary>
        internal static X509Certificate2 IdpCertificate, SpCertificate;

        /// <summary>
        /// A licence refusal can come from any job, so it is caught once here and turned into exit
        /// code 3. Any other exception is not caught.
        /// </summary>
        static int Main(string[] args)
        {
            try
            {
                return Run(args);
            }
            catch (ComponentPro.Licensing.Saml.UltimateLicenseException ex)
            {
                Console.Error.WriteLine("Licence: " + ex.Message);
                return 3;
            }
        }

        static int Run(string[] args)
        {
            // The key is set before any SAML type is created, since every job's first SAML object
            // meets the licence check.
            ComponentPro.Licensing.Saml.LicenseManager.SetLicenseKey(LicenseKey.Key);

            // Index of the job name. --certs is taken only when a value follows it: "--certs c
            // authn" gives a=2 and job "authn", while "--certs c" alone leaves no job and prints
            // the usage.
            int a = 0;
            if (args.Length > 1 && args[0] == "--certs")
            {
                CertFolder = args[1];
                a = 2;
            }
            if (args.Length <= a)
            {
                Console.Error.WriteLine("usage: SamlExample [--certs folder] (authn|response|logout|encrypt|redirect|post|artifact|metadata|saml11|easysaml|write-signed file)");
                return 2;
            }
            // Both PFX files are loaded with their private keys, marked exportable, before the
            // switch. Any job, even an unknown one, needs them present.
            IdpCertificate = new X509Certificate2(Path.Combine(CertFolder, "idp.pfx"), "password", X509KeyStorageFlags.Exportable);
            SpCertificate = new X509Certificate2(Path.Combine(CertFolder, "sp.pfx"), "password", X509KeyStorageFlags.Exportable);

            bool ok;
            switch (args[a])
            {
                case "authn": ok = AuthnRequestJob(); break;
                case "response": ok = ResponseJob(); break;
                case "logout": ok = LogoutJob(); break;
                case "encrypt": ok = EncryptJob(); break;
                case "redirect": ok = RedirectJob(); break;
                case "post": ok = PostJob(); break;
                case "artifact": ok = ArtifactJob(); break;
                case "metadata": ok = MetadataJob(); break;
                case "saml11": ok = Saml11Job(); break;
                case "easysaml": ok = EasySamlJob(); break;
                // Writes the signed Response XML to the path given after the job name, with no
                // checks run.
                case "write-signed": File.WriteAllText(args[a + 1], BuildSignedResponse().OuterXml); ok = true; break;
                default:
                    Console.Error.WriteLine("unknown job " + args[a]);
                    return 2;
            }
            Console.WriteLine(ok ? "OK" : "FAILED");
            return ok ? 0 : 1;
        }

        /// <summary>
        /// Prints "yes" or "NO" and returns the value, so callers can join checks with &amp; and
        /// still see every line.
        /// </summary>
        static bool Check(string what, bool value)
        {
            Console.WriteLine("{0}: {1}", what, value ? "yes" : "NO");
            return value;
        }

        static bool AuthnRequestJob()
        {
            AuthnRequest request = new AuthnRequest();
            request.Issuer = new Issuer("http://sp.saml.test");
            request.Destination = "http://127.0.0.1:16180/idp/sso";
            request.AssertionConsumerServiceUrl = "http://127.0.0.1:16180/sp/acs";
            request.ProtocolBinding = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST";
            request.NameIdPolicy = new NameIdPolicy("urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified", null, true);
            // Signed last, after every field is set, because the signature covers them all.
            request.Sign(SpCertificate);

            string xml = request.GetXml().OuterXml;
            Console.WriteLine(xml);
            AuthnRequest parsed = new AuthnRequest(Load(xml));
            bool ok = Check("parsed issuer", parsed.Issuer.NameIdentifier == "http://sp.saml.test")
                & Check("parsed ACS URL", parsed.AssertionConsumerServiceUrl == request.AssertionConsumerServiceUrl)
                & Check("signed", parsed.IsSigned())
                & Check("signature valid", parsed.Validate(SpCertificate));

            // Only the ACS URL is changed, so a failed validation shows that the signature covers
            // that field.
            AuthnRequest tampered = new AuthnRequest(Load(xml.Replace("http://127.0.0.1:16180/sp/acs", "http://127.0.0.1:16180/evil")));
            ok &= Check("tampered copy rejected", !tampered.Validate(SpCertificate));
            return ok;
        }

        /// <summary>
        /// Builds the assertion shared by the response, encryption and artifact jobs. It has a
        /// bearer confirmation tied to the ACS URL and to inResponseTo, an audience restriction for
        /// the SP, a password authentication statement with session index "_session1", and two
        /// attributes.
        /// </summary>
        internal static Assertion BuildAssertion(string inResponseTo)
        {
            Assertion assertion = new Assertion();
            assertion.Issuer = new Issuer("http://idp.saml.test");
            assertion.Subject = new Subject(new NameId("alice@saml.test"));
            SubjectConfirmation confirmation = new SubjectConfirmation("urn:oasis:names:tc:SAML:2.0:cm:bearer");
            // Created with a five-minute span. The recipient and InResponseTo added next limit
            // where and in answer to what the assertion may be used.
            confirmation.SubjectConfirmationData = new SubjectConfirmationData(TimeSpan.FromMinutes(5));
            confirmation.SubjectConfirmationData.Recipient = "http://127.0.0.1:16180/sp/acs";
            confirmation.SubjectConfirmationData.InResponseTo = inResponseTo;
            assertion.Subject.SubjectConfirmations.Add(confirmation);
            // Created with a five-minute span that ResponseJob tests through IsWithinTimePeriod.
            assertion.Conditions = new Conditions(TimeSpan.FromMinutes(5));
            AudienceRestriction audienceRestriction = new AudienceRestriction();
            audienceRestriction.Audiences.Add(new Audience("http://sp.saml.test"));
            assertion.Conditions.ConditionsList.Add(audienceRestriction);
            AuthnStatement authn = new AuthnStatement();
            authn.AuthnInstant = DateTime.UtcNow;
            authn.SessionIndex = "_session1";
            authn.AuthnContext = new AuthnContext();
            authn.AuthnContext.AuthnContextClassRef = new AuthnContextClassRef("urn:oasis:names:tc:SAML:2.0:ac:classes:Password");
            assertion.Statements.Add(authn);
            assertion.AddAttribute("email", "alice@saml.test");
            assertion.AddAttribute("role", "admin");
            return assertion;
        }

        /// <summary>
        /// Sign order matters: the assertion is signed before it is added, and the response is
        /// signed after, so the response signature covers the already-signed assertion. Signing the
        /// assertion later would change content the response signature already covers. The
        /// "_request1" value matches in both places.
        /// </summary>
        internal static XmlElement BuildSignedResponse()
        {
            Response response = new Response();
            response.Issuer = new Issuer("http://idp.saml.test");
            response.Destination = "http://127.0.0.1:16180/sp/acs";
            response.InResponseTo = "_request1";
            response.Status = new Status("urn:oasis:names:tc:SAML:2.0:status:Success", null);
            Assertion assertion = BuildAssertion("_request1");
            assertion.Sign(IdpCertificate);
            response.Assertions.Add(assertion);
            response.Sign(IdpCertificate);
            return response.GetXml();
        }

        static bool ResponseJob()
        {
            string xml = BuildSignedResponse().OuterXml;
            Console.WriteLine(xml);
            Response parsed = new Response(Load(xml));
            Assertion assertion = parsed.GetAssertion();
            bool ok = Check("response signature valid", parsed.Validate(IdpCertificate))
                & Check("success", parsed.IsSuccess())
                & Check("in response to", parsed.InResponseTo == "_request1")
                & Check("name ID", assertion.Subject.NameId.NameIdentifier == "alice@saml.test")
                & Check("attribute", assertion.GetAttributeValue("email") == "alice@saml.test")
                & Check("conditions hold now", assertion.Conditions.IsWithinTimePeriod())
                & Check("assertion signature valid", parsed.GetSignedAssertion(0, IdpCertificate) != null);

            // One replacement changes the name ID and the email attribute together. Either change
            // is enough to fail the response signature.
            Response tampered = new Response(Load(xml.Replace("alice@saml.test", "mallory@saml.test")));
            ok &= Check("tampered response rejected", !tampered.Validate(IdpCertificate));
            return ok;
        }

        static bool LogoutJob()
        {
            LogoutRequest request = new LogoutRequest();
            request.Issuer = new Issuer("http://sp.saml.test");
            request.Destination = "http://127.0.0.1:16180/idp/slo";
            request.NameId = new NameId("alice@saml.test");
            request.SessionIndexes.Add(new SessionIndex("_session1"));
            request.Sign(SpCertificate);
            string xml = request.GetXml().OuterXml;
            Console.WriteLine(xml);
            LogoutRequest parsedRequest = new LogoutRequest(Load(xml));

            LogoutResponse response = new LogoutResponse();
            response.Issuer = new Issuer("http://idp.saml.test");
            // Taken from the parsed request. The later check compares it with the original
            // request's Id, so it also shows the ID survived the round trip.
            response.InResponseTo = parsedRequest.Id;
            response.Status = new Status("urn:oasis:names:tc:SAML:2.0:status:Success", null);
            response.Sign(IdpCertificate);
            string responseXml = response.GetXml().OuterXml;
            Console.WriteLine(responseXml);
            LogoutResponse parsedResponse = new LogoutResponse(Load(responseXml));

            // Checks are joined with & so all five print. The tampered request changes only the
            // session index.
            return Check("request signature valid", parsedRequest.Validate(SpCertificate))
                & Check("name ID and session index", parsedRequest.NameId.NameIdentifier == "alice@saml.test"
                    && parsedRequest.SessionIndexes.Count == 1 && parsedRequest.SessionIndexes[0].Value == "_session1")
                & Check("response signature valid", parsedResponse.Validate(IdpCertificate))
                & Check("response answers the request", parsedResponse.InResponseTo == request.Id && parsedResponse.IsSuccess())
                & Check("tampered request rejected", !new LogoutRequest(Load(xml.Replace("_session1", "_session2"))).Validate(SpCertificate));
        }

        static bool EncryptJob()
        {
            // The IdP encrypts for the SP's certificate (RSA-OAEP key transport, AES-256 content); the SP decrypts
            // with its private key.
            EncryptionMethod keyEncryption = new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl);
            // The same two method objects must be passed to each Decrypt call below.
            EncryptionMethod dataEncryption = new EncryptionMethod(EncryptedXml.XmlEncAES256Url);
            Assertion assertion = BuildAssertion("_request1");
            assertion.Sign(IdpCertificate);
            // The assertion is signed before it is encrypted, so after decryption its signature
            // can still be checked against the IdP certificate.
            EncryptedAssertion encryptedAssertion = new EncryptedAssertion(assertion, SpCertificate, keyEncryption, dataEncryption);

            Response response = new Response();
            response.Issuer = new Issuer("http://idp.saml.test");
            response.Status = new Status("urn:oasis:names:tc:SAML:2.0:status:Success", null);
            response.Assertions.Add(encryptedAssertion);
            string xml = response.GetXml().OuterXml;
            Console.WriteLine(xml);
            // Passes only if the user's email appears nowhere in the serialized response, not even
            // in its attribute.
            bool ok = Check("assertion hidden", xml.IndexOf("alice@saml.test", StringComparison.Ordinal) < 0);

            Response parsed = new Response(Load(xml));
            // Only the holder of the SP private key can decrypt. The try at the end shows that the
            // IdP certificate cannot.
            Assertion decrypted = parsed.GetEncryptedAssertion().Decrypt(SpCertificate, keyEncryption, dataEncryption);
            ok &= Check("assertion decrypted", decrypted.Subject.NameId.NameIdentifier == "alice@saml.test")
                & Check("decrypted assertion signature valid", decrypted.Validate(IdpCertificate));

            // Attribute "secret" with value "42". The two nulls leave its name format and friendly
            // name unset.
            ComponentPro.Saml2.Attribute attribute = new ComponentPro.Saml2.Attribute("secret", null, null, "42");
            EncryptedAttribute encryptedAttribute = new EncryptedAttribute(attribute, SpCertificate, keyEncryption, dataEncryption);
            EncryptedAttribute parsedAttribute = new EncryptedAttribute(Load(encryptedAttribute.GetXml().OuterXml));
            ComponentPro.Saml2.Attribute decryptedAttribute = parsedAttribute.Decrypt(SpCertificate, keyEncryption, dataEncryption);
            ok &= Check("attribute decrypted", decryptedAttribute.Name == "secret" && decryptedAttribute.Values[0].ToString() == "42");

            EncryptedId encryptedId = new EncryptedId(new NameId("bob@saml.test"), SpCertificate, keyEncryption, dataEncryption);
            EncryptedId parsedId = new EncryptedId(Load(encryptedId.GetXml().OuterXml));
            ok &= Check("name ID decrypted", parsedId.Decrypt(SpCertificate, keyEncryption, dataEncryption).NameIdentifier == "bob@saml.test");

            NewEncryptedId newId = new NewEncryptedId(new NameId("carol@saml.test"), SpCertificate, keyEncryption, dataEncryption);
            NewEncryptedId parsedNewId = new NewEncryptedId(Load(newId.GetXml().OuterXml));
            ok &= Check("new ID decrypted", parsedNewId.Decrypt(SpCertificate, keyEncryption, dataEncryption).NameIdentifier == "carol@saml.test");

            // Check passes only if decrypting with the IdP certificate throws a SamlException. If
            // it returns normally, the check prints NO.
            try
            {
                parsed.GetEncryptedAssertion().Decrypt(IdpCertificate, keyEncryption, dataEncryption);
                ok &= Check("wrong key refused", false);
            }
            catch (SamlException)
            {
                ok &= Check("wrong key refused", true);
            }
            return ok;
        }

        /// <summary>
        /// Every job reparses through here, so all validation runs on XML that came back from a
        /// string.
        /// </summary>
        internal static XmlElement Load(string xml)
        {
            XmlDocument document = new XmlDocument();
            // Keeps whitespace exactly as it was signed. Letting XmlDocument drop it would change
            // the signed content and make signatures fail.
            document.PreserveWhitespace = true;
            document.LoadXml(xml);
            return document.DocumentElement;
        }
    }
}
