/*
 * Runs the storage API end to end over HTTP against an app hosted by AppHost. All the jobs sit in
 * one test because each step builds on the files the step before left. AppHost.Signed builds each
 * signed request, optionally with a content MD5, and Send blocks until the response arrives. The
 * steps go from settings, through single and multipart uploads, listing, reads, deletes and a
 * forged request. Then Stop and Start show that the saved settings survive a restart.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Attachments.Expert.Tests
{
	// The jobs of the signed storage API, with HttpClient as the client of the app under the xsp4 stand-in
	public class StorageJobTests
	{
		const string Api = "/api/v1/" + AppHost.Org + "/" + AppHost.Profile;

		static HttpResponseMessage Send(AppHost app, HttpRequestMessage request)
		{
			// Blocking on Result keeps the test linear, so each job's outcome is checked before
			// the next request goes out.
			return app.Client.SendAsync(request).Result;
		}

		static string Text(HttpResponseMessage response) => response.Content.ReadAsStringAsync().Result;

		[Fact]
		public void SettingsUploadListRangeMultipartDeleteAndRestart()
		{
			using (var app = new AppHost())
			{
				// the admin settings: checked by a test upload, then saved encrypted to App_Data/License.dat
				string body = app.SettingsBody();
				// The ETag asserted next is the quoted MD5 of exactly the body sent, which ties
				// the stored test upload to these settings byte for byte.
				var response = Send(app, app.Signed(HttpMethod.Put, Api + "/settings-test.txt?test=true", new StringContent(body)));
				Assert.Equal(HttpStatusCode.OK, response.StatusCode);
				Assert.Equal("\"" + AppHost.Md5(Encoding.UTF8.GetBytes(body)) + "\"", response.Headers.ETag.Tag);
				// License.dat is read back through AppHost.Settings with "Decrypt", and its JSON
				// must list the profile as the first StorageSettings entry. The listing after the
				// restart at the end depends on that entry.
				string license = (string)AppHost.Settings("Decrypt", File.ReadAllBytes(app.LicenseFile));
				Assert.Equal(AppHost.Profile, (string)JObject.Parse(license)["StorageSettings"][0]["Name"]);

				// one PUT, with the content MD5 signed
				byte[] data = Encoding.UTF8.GetBytes("hello attachments world");
				string md5 = AppHost.Md5(data);
				response = Send(app, app.Signed(HttpMethod.Put, Api + "/docs/a.txt", new ByteArrayContent(data), md5));
				Assert.Equal(HttpStatusCode.OK, response.StatusCode);
				Assert.Equal("\"" + md5 + "\"", response.Headers.ETag.Tag);
				Assert.Equal(data, File.ReadAllBytes(Path.Combine(app.StorageFolder, "docs", "a.txt")));
				// The same PUT to a.txt without the MD5 argument gets 500. The reads below still
				// find the content of the first PUT.
				response = Send(app, app.Signed(HttpMethod.Put, Api + "/docs/a.txt", new ByteArrayContent(data)));
				Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);

				// list by prefix, get, range, head
				response = Send(app, app.Signed(HttpMethod.Get, Api + "?prefix=docs/"));
				Assert.Equal(new[] { "docs/a.txt" }, JsonConvert.DeserializeObject<string[]>(Text(response)));
				response = Send(app, app.Signed(HttpMethod.Get, Api + "/docs/a.txt"));
				Assert.Equal("hello attachments world", Text(response));
				Assert.Equal("text/plain", response.Content.Headers.ContentType.MediaType);
				var range = app.Signed(HttpMethod.Get, Api + "/docs/a.txt");
				// The range 6-16 is inclusive at both ends: 11 bytes, offsets 6 to 16 of the
				// 23-byte text, which is "attachments". ContentRange.Length still gives the full
				// 23.
				range.Headers.Range = new RangeHeaderValue(6, 16);
				response = Send(app, range);
				Assert.Equal(HttpStatusCode.PartialContent, response.StatusCode);
				Assert.Equal("attachments", Text(response));
				Assert.Equal(23, response.Content.Headers.ContentRange.Length);
				response = Send(app, app.Signed(HttpMethod.Head, Api + "/docs/a.txt"));
				Assert.Equal(HttpStatusCode.OK, response.StatusCode);
				// HEAD sends no body, but Content-Length still carries the file's full 23 bytes.
				Assert.Equal(23, response.Content.Headers.ContentLength);

				// multipart upload: init, two parts, the uploads list, complete
				byte[] part1 = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray(), part2 = Encoding.UTF8.GetBytes("tail");
				response = Send(app, app.Signed(HttpMethod.Post, Api + "/docs/b.bin"));
				string uploadId = (string)JObject.Parse(Text(response))["Data"];
				// Parts go up as 2 then 1, so the server must order them by part number at
				// completion, not by arrival.
				foreach (var part in new[] { Tuple.Create(2, part2), Tuple.Create(1, part1) })
				{
					response = Send(app, app.Signed(HttpMethod.Put, Api + "?uploadId=" + uploadId + "&part=" + part.Item1, new ByteArrayContent(part.Item2), AppHost.Md5(part.Item2)));
					Assert.Equal("\"" + AppHost.Md5(part.Item2) + "\"", response.Headers.ETag.Tag);
				}
				// uploads= with an empty value asks for the open uploads instead of a file
				// listing. The upload just started is its first entry.
				response = Send(app, app.Signed(HttpMethod.Get, Api + "?uploads="));
				Assert.Equal(uploadId, (string)JArray.Parse(Text(response))[0]["UploadId"]);
				// The completion body pairs each part number with the ETag the server returned for
				// it, which is the MD5 of that part's bytes.
				string parts = JsonConvert.SerializeObject(new[] { new { PartNumber = 1, ETag = AppHost.Md5(part1) }, new { PartNumber = 2, ETag = AppHost.Md5(part2) } });
				response = Send(app, app.Signed(HttpMethod.Post, Api + "?uploadId=" + uploadId, new StringContent(parts, Encoding.UTF8, "application/json")));
				Assert.Equal(HttpStatusCode.OK, response.StatusCode);
				byte[] whole = part1.Concat(part2).ToArray();
				// The final ETag is the MD5 of part1 followed by part2, so assembling the parts in
				// the wrong order would change it.
				Assert.Equal("\"" + AppHost.Md5(whole) + "\"", response.Headers.ETag.Tag);
				Assert.Equal(whole, Send(app, app.Signed(HttpMethod.Get, Api + "/docs/b.bin")).Content.ReadAsByteArrayAsync().Result);

				// an upload given up, a file deleted
				response = Send(app, app.Signed(HttpMethod.Post, Api + "/docs/c.bin"));
				uploadId = (string)JObject.Parse(Text(response))["Data"];
				// Deleting with the uploadId aborts c.bin: afterwards no uploads are open, and
				// c.bin never appears in a listing.
				Assert.Equal(HttpStatusCode.OK, Send(app, app.Signed(HttpMethod.Delete, Api + "?uploadId=" + uploadId)).StatusCode);
				Assert.Equal("[]", Text(Send(app, app.Signed(HttpMethod.Get, Api + "?uploads="))));
				Assert.Equal(HttpStatusCode.OK, Send(app, app.Signed(HttpMethod.Delete, Api + "/docs/a.txt")).StatusCode);
				response = Send(app, app.Signed(HttpMethod.Get, Api + "/docs/a.txt"));
				Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);

				// a bad signature is refused
				var forged = app.Signed(HttpMethod.Get, Api + "/docs/b.bin");
				forged.RequestUri = new Uri(app.BaseUrl + Api + "/docs/a.txt");
				response = Send(app, forged);
				Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
				Assert.Equal("The received authorization is invalid.", Text(response));

				// after a restart the settings come back from License.dat
				app.Stop();
				app.Start();
				// After the restart, the listing shows only b.bin: a.txt was deleted and c.bin was
				// never completed.
				response = Send(app, app.Signed(HttpMethod.Get, Api + "?prefix=docs/"));
				Assert.Equal(new[] { "docs/b.bin" }, JsonConvert.DeserializeObject<string[]>(Text(response)));
			}
		}
	}
}
