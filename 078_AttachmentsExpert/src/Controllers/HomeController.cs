/*
 * Signs users in and out of the web app. Login trades the user's credentials for a Salesforce
 * OAuth token through the password grant, then fetches the user's identity record with that token.
 * When both calls succeed, the token session and the user go into the ASP.NET session under
 * "sfsession" and "user", and a forms-authentication cookie is issued. When either call fails, the
 * Login view shows the Error returned by RestClient. Logout drops both the cookie and the session.
 */
using Attachments.Expert.Code;
using Attachments.Expert.Models;
using System.Web;
using System.Web.Mvc;
using System.Collections.Generic;
using System;
using System.Web.Security;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Attachments.Expert.Controllers
{
	public class HomeController : Controller
	{
		public ActionResult Index()
		{
			ViewBag.Title = "Home Page";
			return View();
		}

		[HttpGet]
		public ActionResult Login()
		{
			ViewBag.Title = "Login Page";
			return View(new Error(true, "test"));
		}

		[HttpPost]
		public ActionResult Login(string instance, string username, string password)
		{
			string url = System.Configuration.ConfigurationManager.AppSettings["SalesforceTokenUrl"] ?? "https://login.salesforce.com/services/oauth2/token";
			// Any other instance value keeps the production endpoint; each endpoint can be
			// overridden by its app setting.
			if (instance.Equals("Sandbox"))
				url = System.Configuration.ConfigurationManager.AppSettings["SalesforceSandboxTokenUrl"] ?? "https://test.salesforce.com/services/oauth2/token";
			string client_id = "YOUR_SALESFORCE_CLIENT_ID";
			string client_secret = "YOUR_SALESFORCE_CLIENT_SECRET";
			List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
			headers.Add(new KeyValuePair<string, string>("Content-Type", "application/x-www-form-urlencoded; charset=UTF-8"));
			// Username and password are URL-encoded so that characters such as & or = cannot split
			// the form body; client id and secret go in unencoded.
			string body = $"grant_type=password&client_id={client_id}&client_secret={client_secret}&username={HttpUtility.UrlEncode(username)}&password={HttpUtility.UrlEncode(password)}&format=json";
			Error error = RestClient.Post(url, body, headers);
			if (error.Success)
			{
				SalesforceSession sfsession = SalesforceSession.FromSalesforce(error.Data);
				Session["sfsession"] = sfsession;
				// The header list is reused, so it is cleared first to drop the form content type
				// from the identity request.
				headers.Clear();
				headers.Add(new KeyValuePair<string, string>("Authorization", "Bearer " + sfsession.access_token));
				// The id returned with the token is used as the URL of the user's identity record.
				error = RestClient.Get(sfsession.id, null, headers);
				if (error.Success)
				{
					SalesforceUser user = SalesforceUser.FromSalesforce(error.Data);
					Session["user"] = user;
					FormsAuthentication.SetAuthCookie(user.username, false);
					FormsAuthentication.RedirectFromLoginPage(user.username, false);
				}
			}
			// On a failed call, error carries that call's response to the Login view.
			return View("Login", error);
		}

		public ActionResult Logout()
		{
			FormsAuthentication.SignOut();
			Session.Clear();
			Error error = new Error(false, Resources.Messages.SignedOut);
			return View("Login", error);
		}
	}
}
