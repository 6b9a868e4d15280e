/*
 * Runs a SAML 1.1 exchange. Saml11Job builds and signs an attribute query request, checks its
 * parsed copy and a tampered copy, then sends it over SOAP 1.1 to Saml1Responder on a loopback
 * server. The responder reads the query's subject, uses BuildSaml1Assertion to make an assertion
 * about it (authentication statement plus one mail attribute), signs the assertion and the
 * response, and writes the SOAP reply. The job then checks the reply's link to the request, both
 * signatures and the assertion's contents.
 */
using System;
using System.IO;
using System.Xml;
using ComponentPro.Saml;
using Saml1 = ComponentPro.Saml1;

namespace SamlExample
{
    static partial class Program
    {
        /// <summary>
        /// A new Subject is built on every call, so each statement that takes one gets its own
        /// object. Its name qualifier is "saml.test", its format is null and it uses a bearer
        /// confirmation.
        /// </summary>
        static Saml1.Subject Saml1Subject(string name)
        {
            return new Saml1.Subject(new Saml1.NameIdentifier("saml.test", null, name),
                new Saml1.SubjectConfirmation("urn:oasis:names:tc:SAML:1.0:cm:bearer"));
        }

        /// <summary>
        /// A SAML 1.1 assertion about the subject: how and when it was authenticated, and one attribute.
        /// </summary>
        static Saml1.Assertion BuildSaml1Assertion(string name)
        {
            Saml1.Assertion assertion = new Saml1.Assertion();
            assertion.Issuer = "http://idp.saml.test";
            Saml1.AuthenticationStatement authn = new Saml1.AuthenticationStatement(Saml1.AuthenticationMethodIdenfifiers.Password);
            authn.Subject = Saml1Subject(name);
            assertion.Statements.Add(authn);
            Saml1.AttributeStatement attributes = new Saml1.AttributeStatement();
            // The attribute statement repeats the subject, and its "mail" attribute value is the
            // subject name itself.
            attributes.Subject = Saml1Subject(name);
            attributes.Attributes.Add(new Saml1.Attribute("mail", "urn:mace:dir:attribute-def:mail", name));
            assertion.Statements.Add(attributes);
            return assertion;
        }

        /// <summary>
        /// The SAML 1.1 responder over SOAP: answers an attribute query with a signed response holding a signed
        /// assertion.
        /// </summary>
        internal static void Saml1Responder(MemoryContext context)
        {
            // Parses a SOAP 1.1 request from the incoming HTTP request.
            Saml1.Request request = Saml1.Request.Create(context.Request, SoapVersion.Soapv11);
            // Only the first query is read, and it must be an AttributeQuery, as the cast
            // requires; Saml11Job sends exactly that.
            Saml1.AttributeQuery query = (Saml1.AttributeQuery)request.Queries[0];
            Saml1.Response response = new Saml1.Response();
            response.InResponseTo = request.Id;
            response.Status = new Saml1.Status(Saml1.StatusCodes.Success);
            // The assertion is about the name the query asked about, so its mail attribute echoes
            // that name back.
            Saml1.Assertion assertion = BuildSaml1Assertion(query.Subject.NameIdentifier.Value);
            // The assertion is signed before it is added and the response after, so the response
            // signature covers the signed assertion.
            assertion.Sign(IdpCertificate);
            response.Assertions.Add(assertion);
            response.Sign(IdpCertificate);
            context.Response.ContentType = "text/xml";
            // The reply is written as a SOAP 1.1 envelope to the response stream, matching the
            // version Request.Send uses.
            response.SendSoapMessage(SoapVersion.Soapv11, context.Response.OutputStream);
        }

        static bool Saml11Job()
        {
            // A signed request with an attribute query, serialized and parsed.
            Saml1.Request request = new Saml1.Request();
            // The query carries only a subject, so the responder learns the name from it.
            Saml1.AttributeQuery query = new Saml1.AttributeQuery();
            query.Subject = Saml1Subject("alice@saml.test");
            request.Queries.Add(query);
            request.Sign(SpCertificate);
            string xml = request.GetXml().OuterXml;
            Console.WriteLine(xml);
            // Reparsed through Load so the version and signature checks see the serialized form.
            Saml1.Request parsedRequest = new Saml1.Request(Load(xml));
            // The tampered copy changes only the subject name, which is enough to fail the request
            // signature.
            bool ok = Check("request version 1.1", parsedRequest.MajorVersion == 1 && parsedRequest.MinorVersion == 1)
                & Check("query subject", ((Saml1.AttributeQuery)parsedRequest.Queries[0]).Subject.NameIdentifier.Value == "alice@saml.test")
                & Check("request signature valid", parsedRequest.Validate(SpCertificate))
                & Check("tampered request rejected", !new Saml1.Request(Load(xml.Replace("alice@", "mallory@"))).Validate(SpCertificate));

            // The request over SOAP to the responder, and its response.
            using (LoopbackServer server = new LoopbackServer(16182))
            {
                // Saml1Responder must be mapped and the server started before Send below can reach
                // it.
                server.Map("/idp/saml11", Saml1Responder);
                server.Start();
                // Sends the original signed request object and parses the SOAP reply into a
                // Response.
                Saml1.Response response = request.Send(server.BaseUrl + "/idp/saml11", SoapVersion.Soapv11);
                string responseXml = response.GetXml().OuterXml;
                Console.WriteLine(responseXml);
                // Reserialized and reparsed so both signatures are checked on the XML as it came
                // back from the string.
                Saml1.Response parsed = new Saml1.Response(Load(responseXml));
                Saml1.Assertion assertion = parsed.GetAssertions()[0];
                // The reply must answer this request's Id with success, carry valid signatures on
                // the response and the assertion, and hold one authentication statement plus the
                // echoed mail value.
                ok &= Check("response answers the request", parsed.InResponseTo == request.Id && parsed.Status.IsSuccess())
                    & Check("response signature valid", parsed.Validate(IdpCertificate))
                    & Check("assertion signature valid", assertion.Validate(IdpCertificate))
                    & Check("assertion statements", assertion.AuthenticationStatements.Length == 1
                        && assertion.AttributeStatements[0].Attributes[0].AttributeValues[0].ToString() == "alice@saml.test");
            }
            return ok;
        }
    }
}
