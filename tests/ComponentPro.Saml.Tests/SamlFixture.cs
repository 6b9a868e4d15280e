using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using ComponentPro.Saml2;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ComponentPro.Saml.Tests
{
    /// <summary>
    /// The tests begin behind the SAML licence check: they put its managers into the checked, valid state
    /// themselves, by reflection on their private fields. Certificates come from examples/Saml/certs.
    /// </summary>
    static class Saml
    {
        public static readonly string Certs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../examples/Saml/certs"));
        public static readonly X509Certificate2 Idp = new X509Certificate2(Path.Combine(Certs, "idp.pfx"), "password", X509KeyStorageFlags.Exportable);
        public static readonly X509Certificate2 Sp = new X509Certificate2(Path.Combine(Certs, "sp.pfx"), "password", X509KeyStorageFlags.Exportable);

        public static void SetLicenceState(int state)
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
            typeof(Licensing.Saml.LicenseManager).GetField("licenseCheckResult", flags).SetValue(null, state);
            typeof(Licensing.Saml.UltimateLicenseManager).GetField("licenseStatus", flags).SetValue(null, state);
        }

        public static void Accept()
        {
            SetLicenceState(1);
        }

        public static XmlElement Load(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.PreserveWhitespace = true;
            document.LoadXml(xml);
            return document.DocumentElement;
        }

        public static Assertion Assertion(string inResponseTo, TimeSpan validFor)
        {
            Assertion assertion = new Assertion();
            assertion.Issuer = new Issuer("http://idp.saml.test");
            assertion.Subject = new Subject(new NameId("alice@saml.test"));
            SubjectConfirmation confirmation = new SubjectConfirmation("urn:oasis:names:tc:SAML:2.0:cm:bearer");
            confirmation.SubjectConfirmationData = new SubjectConfirmationData(validFor);
            confirmation.SubjectConfirmationData.Recipient = "http://127.0.0.1:16180/sp/acs";
            confirmation.SubjectConfirmationData.InResponseTo = inResponseTo;
            assertion.Subject.SubjectConfirmations.Add(confirmation);
            assertion.Conditions = new Conditions(validFor);
            AudienceRestriction audiences = new AudienceRestriction();
            audiences.Audiences.Add(new Audience("http://sp.saml.test"));
            assertion.Conditions.ConditionsList.Add(audiences);
            AuthnStatement authn = new AuthnStatement();
            authn.AuthnInstant = DateTime.UtcNow;
            authn.SessionIndex = "_session1";
            assertion.Statements.Add(authn);
            assertion.AddAttribute("email", "alice@saml.test");
            return assertion;
        }

        public static Response SignedResponse(string inResponseTo)
        {
            Response response = new Response();
            response.Issuer = new Issuer("http://idp.saml.test");
            response.Destination = "http://127.0.0.1:16180/sp/acs";
            response.InResponseTo = inResponseTo;
            response.Status = new Status("urn:oasis:names:tc:SAML:2.0:status:Success", null);
            Assertion assertion = Assertion(inResponseTo, TimeSpan.FromMinutes(5));
            assertion.Sign(Idp);
            response.Assertions.Add(assertion);
            response.Sign(Idp);
            return response;
        }
    }
}
