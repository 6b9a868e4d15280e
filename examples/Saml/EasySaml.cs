/*
 * Runs the EasySaml round trip in one process. LoadEasySaml builds a SamlManager for the service
 * provider and one for the identity provider from their JSON files. MapServiceProvider and
 * MapIdentityProvider bind their endpoints to two loopback servers, and Browser acts as the user
 * agent between them. Each exchange starts with Browser.Get, which follows redirects and resubmits
 * auto-post forms until it reaches a plain-text page written by Write. The managers are static
 * fields shared by every handler, so LoadEasySaml must run before either Map method. EasySamlJob
 * runs SP-initiated sign-in, single logout and IdP-initiated sign-in, in that order.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using ComponentPro.Saml2;
using ComponentPro.Saml2.EasySaml;
using ComponentPro.Saml2.EasySaml.Configuration;

namespace SamlExample
{
    /// <summary>
    /// EasySaml between the example's service provider (127.0.0.1:16180) and identity provider (127.0.0.1:16184), each
    /// configured from its JSON file (sp.json, idp.json), and a browser that follows their redirects and auto-post
    /// forms.
    /// </summary>
    static partial class Program
    {
        /// <summary>
        /// Set once by LoadEasySaml and read by every mapped handler; both stay null until it runs,
        /// so mapping first would fail.
        /// </summary>
        internal static SamlManager spManager, idpManager;

        internal static void LoadEasySaml()
        {
            // The certificate paths in the JSON files are relative to the example's folder.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Path.GetFullPath(CertFolder)));
            // SamlProvidersConfig.Load resolves sp.json and idp.json against the current directory
            // changed just above, so that change must come first.
            spManager = new SamlManager();
            spManager.ServiceProvider.Config = SamlProvidersConfig<LocalServiceProviderConfig, PartnerIdentityProviderConfig>.Load("sp.json");
            idpManager = new SamlManager();
            idpManager.IdentityProvider.Config = SamlProvidersConfig<LocalIdentityProviderConfig, PartnerServiceProviderConfig>.Load("idp.json");
        }

        /// <summary>
        /// Marks the reply as plain text so Browser.Send finds no auto-post form and returns it as
        /// the final page.
        /// </summary>
        static void Write(MemoryContext context, string text)
        {
            context.Response.ContentType = "text/plain";
            context.Response.Write(text);
        }

        /// <summary>
        /// The SP handlers capture the one SamlServiceProvider, so every request works against the
        /// same configured provider.
        /// </summary>
        internal static void MapServiceProvider(LoopbackServer server)
        {
            SamlServiceProvider sp = spManager.ServiceProvider;
            // Starts SP-initiated sign-in; "/sp/home" travels as the relay state and every other
            // option is left null.
            server.Map("/sp/login", c => sp.InitiateSingleSignOn(c, "/sp/home", null, null, null, null));
            server.Map("/sp/acs", c =>
            {
                string partnerIdP, authnContext, userName;
                ComponentPro.Saml2.Attribute[] attributes;
                // Reads the IdP's answer posted back to the assertion consumer service and fills
                // the partner, authentication context, user name and attributes.
                sp.ReceiveSingleSignOnRequest(c, out partnerIdP, out authnContext, out userName, out attributes);
                StringBuilder text = new StringBuilder();
                text.AppendFormat("SP: signed in {0} from {1} ({2})", userName, partnerIdP, authnContext);
                // A response with no attributes yields a null array; the empty array lets the loop
                // run zero times. Only each attribute's first value is printed, e.g. ";
                // role=admin".
                foreach (ComponentPro.Saml2.Attribute attribute in attributes ?? new ComponentPro.Saml2.Attribute[0])
                    text.AppendFormat("; {0}={1}", attribute.Name, attribute.Values[0]);
                Write(c, text.ToString());
            });
            // Starts single logout with the user logout reason and "/sp/home" as the return
            // target.
            server.Map("/sp/logout", c => sp.InitiateSingleLogOut(c, "urn:oasis:names:tc:SAML:2.0:logout:user", "/sp/home", null));
            server.Map("/sp/slo", c =>
            {
                bool isRequest;
                string reason, partnerIdP, relayState;
                sp.ReceiveSingleLogOut(c, out isRequest, out reason, out partnerIdP, out relayState);
                // The same endpoint takes both directions: a logout request coming from the IdP
                // gets a logout response, while a logout response ends the SP-initiated logout
                // that /sp/logout began.
                if (isRequest)
                    sp.SendSingleLogOutResponse(c, null);
                else
                    Write(c, "SP: signed out at " + partnerIdP);
            });
            // Reports whether the provider still holds a session for this browser. EasySamlJob
            // reads the trailing "True" or "False".
            server.Map("/sp/status", c => Write(c, "SP: single logout possible: " + sp.CanSlo(c)));
        }

        /// <summary>
        /// One shared set of attributes goes into every response and IdP-initiated sign-in, so the
        /// SP's page always lists the same email and role.
        /// </summary>
        static readonly Dictionary<string, string> UserAttributes = new Dictionary<string, string> { { "email", "alice@saml.test" }, { "role", "admin" } };

        internal static void MapIdentityProvider(LoopbackServer server)
        {
            SamlIdentityProvider idp = idpManager.IdentityProvider;
            // The example's identity provider signs every request in as alice.
            server.Map("/idp/sso", c =>
            {
                string partnerSp;
                // The incoming request is parsed before the response is sent. The partner it names
                // is not used afterwards.
                idp.ReceiveSingleSignOnRequest(c, out partnerSp);
                idp.SendSingleSignOnResponse(c, "alice", UserAttributes);
            });
            // IdP-initiated sign-in with no prior request from the SP. The last two arguments are
            // the relay state and the partner SP the response is sent to.
            server.Map("/idp/initiate", c => idp.InitiateSingleSignOn(c, "alice", UserAttributes, "/sp/home", "http://sp.saml.test"));
            server.Map("/idp/slo", c =>
            {
                bool isRequest, hasCompleted;
                string reason, partnerSp, relayState;
                idp.ReceiveSingleLogOut(c, out isRequest, out hasCompleted, out reason, out partnerSp, out relayState);
                // A request from the SP is answered with a logout response. A completed logout
                // prints the success line. In any other case the handler writes nothing itself.
                if (isRequest)
                    idp.SendSingleLogOut(c, null);
                else if (hasCompleted)
                    Write(c, "IdP: single logout completed");
            });
            server.Map("/idp/status", c => Write(c, "IdP: single logout possible: " + idp.CanSlo(c)));
        }

        /// <summary>
        /// A browser: keeps cookies, follows redirects and submits the auto-post forms it is given.
        /// </summary>
        internal class Browser
        {
            /// <summary>
            /// Shared by every request this browser makes, so the cookies each provider sets come
            /// back on its later calls. This is what makes the status checks report a live session.
            /// </summary>
            readonly CookieContainer cookies = new CookieContainer();

            public string Get(string url)
            {
                return Send(url, null);
            }

            /// <summary>
            /// Each pass sends one request: a GET when form is null, otherwise a form POST. The
            /// pass then either returns the page or reads the next auto-post form and loops.
            /// Redirects inside one pass are followed by HttpWebRequest itself.
            /// </summary>
            string Send(string url, NameValueCollection form)
            {
                while (true)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.CookieContainer = cookies;
                    request.AllowAutoRedirect = true;
                    if (form != null)
                    {
                        // Form fields are URL-encoded by ToQuery and sent as UTF-8. ContentLength
                        // must be set before the request stream is opened.
                        byte[] body = Encoding.UTF8.GetBytes(ToQuery(form));
                        request.Method = "POST";
                        request.ContentType = "application/x-www-form-urlencoded";
                        request.ContentLength = body.Length;
                        using (Stream s = request.GetRequestStream())
                            s.Write(body, 0, body.Length);
                    }
                    string html;
                    // The body is read even for error statuses, so an exception carries the
                    // server's text along with the status code.
                    using (HttpWebResponse response = GetResponse(request))
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        html = reader.ReadToEnd();
                        if ((int)response.StatusCode >= 400)
                            throw new InvalidOperationException(url + ": " + (int)response.StatusCode + " " + html);
                    }
                    // A page without the form's auto-submit script is what a real user would see,
                    // so it ends the loop.
                    if (html.IndexOf("document.forms.theform.submit()", StringComparison.Ordinal) < 0)
                        return html;
                    // Replaces the fields and the target URL, so the next pass posts the form
                    // where it would have gone in a browser.
                    form = HtmlForm.Read(html, out url);
                }
            }

            /// <summary>
            /// An HTTP error status arrives as a WebException that still carries a response.
            /// Returning that response lets Send report the status and body. Failures with no
            /// response at all, such as a refused connection, are rethrown.
            /// </summary>
            static HttpWebResponse GetResponse(HttpWebRequest request)
            {
                try
                {
                    return (HttpWebResponse)request.GetResponse();
                }
                catch (WebException e)
                {
                    if (e.Response == null)
                        throw;
                    return (HttpWebResponse)e.Response;
                }
            }

            static string ToQuery(NameValueCollection form)
            {
                StringBuilder sb = new StringBuilder();
                // Keys and values are encoded with HttpUtility.UrlEncode and joined with "&". For
                // example, RelayState "/sp/home" becomes "RelayState=%2fsp%2fhome". A key with
                // several values gets them comma-joined through the indexer, and an empty
                // collection gives "".
                foreach (string key in form)
                    sb.Append(sb.Length == 0 ? "" : "&").Append(HttpUtility.UrlEncode(key)).Append('=').Append(HttpUtility.UrlEncode(form[key]));
                return sb.ToString();
            }
        }

        static bool EasySamlJob()
        {
            // Loads the configuration before any handler is mapped, because the handlers read the
            // managers when they are mapped.
            LoadEasySaml();
            // Every SAML message meets the licence check; the job meets it here, before it starts its servers.
            new Issuer("http://sp.saml.test");
            // Disposing both servers on the way out stops them even when a check or request
            // throws.
            using (LoopbackServer spServer = new LoopbackServer(16180))
            using (LoopbackServer idpServer = new LoopbackServer(16184))
            {
                MapServiceProvider(spServer);
                MapIdentityProvider(idpServer);
                spServer.Start();
                idpServer.Start();
                Browser browser = new Browser();

                // One Get runs the whole SP-initiated sign-in: redirect to the IdP, the IdP's
                // auto-post back to /sp/acs, then the SP's plain-text result.
                string signedIn = browser.Get(spServer.BaseUrl + "/sp/login");
                Console.WriteLine(signedIn);
                // Non-short-circuit & joins the checks, so every Check prints its line even after
                // one fails. Inside a check, && skips the IdP status call once the SP one fails.
                bool ok = Check("SP-initiated SSO", signedIn.StartsWith("SP: signed in alice from http://idp.saml.test", StringComparison.Ordinal)
                        && signedIn.Contains("email=alice@saml.test"))
                    & Check("sessions at both ends", browser.Get(spServer.BaseUrl + "/sp/status").EndsWith("True") && browser.Get(idpServer.BaseUrl + "/idp/status").EndsWith("True"));

                // Logout runs after sign-in because it needs the sessions that sign-in created.
                // Afterwards both status pages must end in "False".
                string signedOut = browser.Get(spServer.BaseUrl + "/sp/logout");
                Console.WriteLine(signedOut);
                ok &= Check("SP-initiated single logout", signedOut == "SP: signed out at http://idp.saml.test")
                    & Check("no sessions left", browser.Get(spServer.BaseUrl + "/sp/status").EndsWith("False") && browser.Get(idpServer.BaseUrl + "/idp/status").EndsWith("False"));

                // IdP-initiated sign-in runs last, after both sessions were cleared, so success
                // shows a fresh sign-in without any request from the SP.
                string idpInitiated = browser.Get(idpServer.BaseUrl + "/idp/initiate");
                Console.WriteLine(idpInitiated);
                ok &= Check("IdP-initiated SSO", idpInitiated.StartsWith("SP: signed in alice from http://idp.saml.test", StringComparison.Ordinal));
                return ok;
            }
        }
    }
}
