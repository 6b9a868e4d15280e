/*
 * Tests Security.AuthenticateRequest on hand-built requests, with no server running. Request signs
 * the method, a path with its query and a date with Key, and puts the signature in the
 * Authorization header after a version prefix. Check runs the request against SecretKey for an
 * organization and gives back null on success or the AttachmentException code. Each assertion
 * changes one input away from what was signed, so the code shows which part of the check refused
 * it.
 */
using System;
using System.Globalization;
using System.Net.Http;
using Attachments.Expert.Code;
using Xunit;

namespace Attachments.Expert.Tests
{
	// Code.Security's request check: the v1 HMAC signature in a header or in the link, its date or expiry, the organization
	public class SecurityTests
	{
		const string Path = "/api/v1/" + AppHost.Org + "/default/docs/a.txt";
		static readonly byte[] Key = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
		/// <summary>
		/// SecretKey is Key in base64 after AppHost.Settings with "Encrypt", the form
		/// AuthenticateRequest takes. It must stay in step with Key, or every signature in this
		/// class fails.
		/// </summary>
		static readonly string SecretKey = (string)AppHost.Settings("Encrypt", Convert.ToBase64String(Key));

		/// <summary>
		/// Invariant culture keeps the day and month names fixed whatever the machine's culture. K
		/// writes the zone of a UTC value as "Z".
		/// </summary>
		static string Date(DateTime utc) => utc.ToString("ddd, d MMM yyyy HH:mm:ss K", CultureInfo.InvariantCulture);

		static HttpRequestMessage Request(string pathAndQuery, string signedPath, DateTime utc, string version = "v1")
		{
			var request = new HttpRequestMessage(HttpMethod.Get, "http://localhost" + pathAndQuery);
			request.Headers.Add("x-signature-date", Date(utc));
			request.Headers.TryAddWithoutValidation("Authorization", version + ":" + AppHost.Sign(Key, "GET", signedPath, Date(utc), null));
			return request;
		}

		static ErrorCode? Check(HttpRequestMessage request, string org = AppHost.Org)
		{
			try
			{
				Security.AuthenticateRequest(org, "default", request, SecretKey);
				return null;
			}
			catch (AttachmentException e)
			{
				return e.Code;
			}
		}

		[Fact]
		public void HeaderSignatureIsCheckedAgainstPathQueryAndDate()
		{
			DateTime now = DateTime.UtcNow;
			Assert.Null(Check(Request(Path + "?download=true", Path + "?download=true", now)));
			// The query is part of what is signed: the same path with download=false, against a
			// signature over download=true, is refused.
			Assert.Equal(ErrorCode.InvalidAuthorization, Check(Request(Path + "?download=false", Path + "?download=true", now)));
			Assert.Equal(ErrorCode.InvalidAuthorization, Check(Request(Path.Replace("a.txt", "b.txt"), Path, now)));
			// A date 20 minutes old is already outside the accepted window, while the passing
			// cases use the current time.
			Assert.Equal(ErrorCode.ExpiredAuthorization, Check(Request(Path, Path, now.AddMinutes(-20))));
			Assert.Equal(ErrorCode.AuthorizationVersionNorSupported, Check(Request(Path, Path, now, "v2")));
			Assert.Equal(ErrorCode.InvalidOrganization, Check(Request(Path, Path, now), "00D000000000002AAA"));
			// With neither header present, the check reports a missing authorization rather than
			// an invalid one.
			Assert.Equal(ErrorCode.MissingAuthorization, Check(new HttpRequestMessage(HttpMethod.Get, "http://localhost" + Path)));
		}

		[Fact]
		public void LinkSignatureCarriesItsExpiryInHoursSinceDecember2014()
		{
			// hours counts whole hours since the fixed epoch in this line, the unit the exp
			// parameter uses. So exp = hours + 2 must pass and exp = hours - 2 must give
			// ExpiredLink.
			long hours = (long)(DateTime.UtcNow - new DateTime(2014, 12, 1)).TotalHours;
			foreach (long exp in new[] { hours + 2, hours - 2 })
			{
				string signed = Path + "?exp=" + exp;
				// For a link, the expiry takes the place of the date in the signed text, and the
				// sign parameter itself is not signed. EscapeDataString keeps the base64
				// characters +, / and = intact inside the query.
				string sign = Uri.EscapeDataString("v1:" + AppHost.Sign(Key, "GET", signed, exp.ToString(), null));
				var request = new HttpRequestMessage(HttpMethod.Get, "http://localhost" + signed + "&sign=" + sign);
				Assert.Equal(exp > hours ? (ErrorCode?)null : ErrorCode.ExpiredLink, Check(request));
			}
		}
	}
}
