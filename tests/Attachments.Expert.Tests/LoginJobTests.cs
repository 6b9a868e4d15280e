using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using Xunit;

namespace Attachments.Expert.Tests
{
	// HomeController's Salesforce login (username-password token, then the identity URL) against the sign-in stand-in,
	// and the logout, with the app under the xsp4 stand-in on 127.0.0.1:16582
	public class LoginJobTests
	{
		[Fact]
		public void LoginThroughTheSignInServiceAndLogout()
		{
			using (var app = new AppHost(16582))
			using (var oauth = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(app.RepoRoot, "stubs", "SalesforceOAuth", "salesforce_oauth.py") + "\" --port 16581 --user alice@example.com --password secret") { UseShellExecute = false }))
			{
				try
				{
					HttpResponseMessage Login(string password)
					{
						for (int i = 0; ; i++)
						{
							var form = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("instance", "Production"),
								new KeyValuePair<string, string>("username", "alice@example.com"), new KeyValuePair<string, string>("password", password) });
							var response = app.Client.PostAsync(app.BaseUrl + "/Home/Login", form).Result;
							string text = response.Content.ReadAsStringAsync().Result;
							if (i == 20 || !text.Contains("Connection refused"))
								return response;
							Thread.Sleep(250);
						}
					}

					var refused = Login("wrong");
					// A refused login stays on the login page with status 200.
					Assert.Equal(HttpStatusCode.OK, refused.StatusCode);
					Assert.Contains("authentication failure", refused.Content.ReadAsStringAsync().Result);
					Assert.DoesNotContain("alice@example.com", app.Client.GetStringAsync(app.BaseUrl + "/Home/Index").Result);

					var signedIn = Login("secret");
					// A successful login redirects, and the client does not follow redirects, so
					// the status is Found; the session cookie it sets is what lets the next
					// request show the user's name.
					Assert.Equal(HttpStatusCode.Found, signedIn.StatusCode);
					Assert.Contains("Attachments.Expert: alice@example.com", app.Client.GetStringAsync(app.BaseUrl + "/Home/Index").Result);

					Assert.Contains("User has signed out.", app.Client.GetStringAsync(app.BaseUrl + "/Home/Logout").Result);
					Assert.DoesNotContain("alice@example.com", app.Client.GetStringAsync(app.BaseUrl + "/Home/Index").Result);
				}
				finally
				{
					oauth.Kill();
				}
			}
		}
	}
}
