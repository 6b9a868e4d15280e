/*
 * Runs the SAML redirect and POST bindings in memory: MemoryResponse captures what one side sends,
 * and MemoryRequest replays it to the other. RedirectJob signs the query string with a private key
 * and checks it with the matching public key, including a tampered URL that has to be refused.
 * PostJob signs the XML itself and carries it in an auto-posting HTML form that HtmlForm.Read
 * parses back. Both jobs start from NewAuthnRequest and fold their checks into one result.
 */
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Web;
using ComponentPro.Saml;
using ComponentPro.Saml2;

namespace SamlExample
{
    static partial class Program
    {
        /// <summary>
        /// Both jobs compare the received Id with the one on the object built here, so each job
        /// builds its own request.
        /// </summary>
        static AuthnRequest NewAuthnRequest()
        {
            AuthnRequest request = new AuthnRequest();
            request.Issuer = new Issuer("http://sp.saml.test");
            request.Destination = "http://127.0.0.1:16180/idp/sso";
            request.AssertionConsumerServiceUrl = "http://127.0.0.1:16180/sp/acs";
            return request;
        }

        static bool RedirectJob()
        {
            // SP side: the AuthnRequest goes out as a signed redirect (deflated, base64, RSA-SHA1 URL signature).
            MemoryResponse spResponse = new MemoryResponse();
            AuthnRequest request = NewAuthnRequest();
            request.Redirect(spResponse, "http://127.0.0.1:16180/idp/sso", "state-1", SpCertificate.PrivateKey);
            string location = spResponse.RedirectLocation;
            Console.WriteLine(location);

            // IdP side: the redirect arrives; its signature is checked with the SP's public key.
            AuthnRequest received = AuthnRequest.CreateFromHttpRedirect(MemoryRequest.Get(location), SpCertificate.PublicKey.Key);
            bool ok = Check("signed redirect URL", location.Contains("SAMLRequest=") && location.Contains("Signature=") && location.Contains("SigAlg="))
                & Check("request and relay state received", received.Id == request.Id && received.RelayState == "state-1");

            try
            {
                // Changing the relay state alters the signed query string, so
                // CreateFromHttpRedirect is expected to throw SamlException; if it returns
                // normally, the check is recorded as failed.
                AuthnRequest.CreateFromHttpRedirect(MemoryRequest.Get(location.Replace("state-1", "state-2")), SpCertificate.PublicKey.Key);
                ok &= Check("tampered redirect refused", false);
            }
            catch (SamlException)
            {
                ok &= Check("tampered redirect refused", true);
            }

            // And back: a LogoutResponse from the IdP to the SP by redirect.
            LogoutResponse logoutResponse = new LogoutResponse();
            logoutResponse.Issuer = new Issuer("http://idp.saml.test");
            logoutResponse.InResponseTo = request.Id;
            logoutResponse.Status = new Status("urn:oasis:names:tc:SAML:2.0:status:Success", null);
            MemoryResponse idpResponse = new MemoryResponse();
            // The logout response is signed with the IdP's private key and checked with the IdP's
            // public key, the opposite pair from the AuthnRequest above.
            logoutResponse.Redirect(idpResponse, "http://127.0.0.1:16180/sp/slo", "state-3", IdpCertificate.PrivateKey);
            LogoutResponse back = LogoutResponse.CreateFromHttpRedirect(MemoryRequest.Get(idpResponse.RedirectLocation), IdpCertificate.PublicKey.Key);
            ok &= Check("logout response received by redirect", back.InResponseTo == request.Id && back.IsSuccess() && back.RelayState == "state-3");
            return ok;
        }

        static bool PostJob()
        {
            // SP to IdP: the AuthnRequest in an auto-post form.
            MemoryResponse spResponse = new MemoryResponse();
            AuthnRequest request = NewAuthnRequest();
            // The POST binding carries an XML signature, so the request is signed before
            // SendHttpPost and checked on arrival by Validate, not by a key passed when parsing.
            request.Sign(SpCertificate);
            request.SendHttpPost(spResponse, "http://127.0.0.1:16180/idp/sso", "state-1");
            string action;
            // HtmlForm.Read takes the form's action and fields from the page body, which
            // MemoryRequest.Post then replays as the browser's submission.
            NameValueCollection fields = HtmlForm.Read(spResponse.Body, out action);
            Console.WriteLine(spResponse.Body);
            AuthnRequest received = AuthnRequest.CreateFromHttpPost(MemoryRequest.Post(action, fields));
            bool ok = Check("form posts to the IdP", action == "http://127.0.0.1:16180/idp/sso" && spResponse.Body.Contains("onload=\"document.forms.theform.submit()\""))
                & Check("request received", received.Id == request.Id && received.Validate(SpCertificate));

            // IdP to SP: the signed Response in an auto-post form.
            MemoryResponse idpResponse = new MemoryResponse();
            // The IdP side wraps the signed XML from BuildSignedResponse; the check then validates
            // it with the IdP certificate and reads the subject's name identifier.
            Response response = new Response(BuildSignedResponse());
            response.SendHttpPost(idpResponse, "http://127.0.0.1:16180/sp/acs", "state-1");
            fields = HtmlForm.Read(idpResponse.Body, out action);
            Response back = Response.Create(MemoryRequest.Post(action, fields));
            ok &= Check("response received", back.RelayState == "state-1" && back.Validate(IdpCertificate)
                && back.GetAssertion().Subject.NameId.NameIdentifier == "alice@saml.test");
            return ok;
        }
    }
}
