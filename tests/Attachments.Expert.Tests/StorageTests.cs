/*
 * Calls Storage and StorageV1Controller directly in the test process. The constructor adds a
 * storage profile, with a random name and a fresh temporary folder, to a SettingsContext, plus
 * attachment settings for the organization when there are none yet; Dispose deletes the folder.
 * xUnit makes a new instance for each test, so every test gets its own profile and folder.
 * GetRange signs a request the way a client would and hands it straight to the controller. The
 * other tests drive uploads, parts and listings through Storage's static methods, which take the
 * organization and the profile name.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web.Http;
using Attachments.Expert.Code;
using Attachments.Expert.Controllers;
using Attachments.Expert.Models;
using Xunit;

namespace Attachments.Expert.Tests
{
	// Code.Storage and StorageV1Controller in this process, on a local-disk profile added to the settings in memory
	public class StorageTests : IDisposable
	{
		/// <summary>
		/// Key signs the requests in GetRange and, once encrypted, becomes each profile's
		/// Secret_Key; both uses must share the same bytes.
		/// </summary>
		static readonly byte[] Key = Enumerable.Range(0, 32).Select(i => (byte)i).ToArray();
		/// <summary>
		/// Eight hex characters of a Guid give a profile name that is unlikely to clash with
		/// another test's.
		/// </summary>
		readonly string profile = "p" + Guid.NewGuid().ToString("N").Substring(0, 8);
		readonly string folder = Path.Combine(Path.GetTempPath(), "attexp-" + Guid.NewGuid().ToString("N"));

		public StorageTests()
		{
			var context = new DAL.SettingsContext();
			var org = AddProfile(profile, "localdisk", folder);
			// The organization's settings are added only when none exist, so building the class
			// again for each test adds no duplicates.
			if (!context.AttachmentSettings.Any(a => a.Organization.Id == org.Id))
				context.AttachmentSettings.Add(new AttachmentSettings { Organization = org, Debug = true });
		}

		static Organization AddProfile(string name, string type, string baseFolder, string server = null, string user = null, string password = null)
		{
			var context = new DAL.SettingsContext();
			var org = new Organization { Id = AppHost.Org, Name = "Test org" };
			context.StorageSettings.Add(new StorageSettings
			{
				Name = name, Organization = org, Organization_Id = org.Id, Type = type, Base_Folder = baseFolder,
				Server = server, Username = user, Password = password == null ? null : (string)AppHost.Settings("Encrypt", password),
				Secret_Key = (string)AppHost.Settings("Encrypt", Convert.ToBase64String(Key))
			});
			return org;
		}

		// the FTP (tests/hosts/proftpd) and SFTP (tests/hosts/openssh) profiles: one PUT, a multipart upload, list, get, delete
		[Theory]
		[InlineData("ftp", "127.0.0.1:12021", "ftptest", "ftptest")]
		[InlineData("sftp", "127.0.0.1:13022", "cpsftp", "cpsftp-pw")]
		public void RemoteProfilesStoreAssembleListAndDelete(string type, string server, string user, string password)
		{
			string name = type + Guid.NewGuid().ToString("N").Substring(0, 8);
			// The remote base folder is a relative name built from the random profile name, so
			// runs do not share files. The test removes it at the end through DeleteDirectory.
			AddProfile(name, type, "attexp-" + name, server, user, password);
			byte[] data = Encoding.ASCII.GetBytes("remote file");
			// UploadFile returns the MD5 of the stored bytes in Data, and the test compares it
			// with its own MD5 of the 11-byte text.
			Assert.Equal(AppHost.Md5(data), Storage.UploadFile(AppHost.Org, name, new MemoryStream(data), "d/one.txt", null).Data);
			string uploadId = (string)Storage.InitUpload(AppHost.Org, name, "d/two.bin").Data;
			// Parts go up as 2 then 1, both holding the same 11 bytes. Completion lists them as 1
			// then 2 with their MD5s.
			Upload(AppHost.Org, name, uploadId, 2, data);
			Upload(AppHost.Org, name, uploadId, 1, data);
			Assert.Equal(uploadId, Storage.GetUploads(AppHost.Org, name).Single().UploadId);
			Storage.CompleteUpload(AppHost.Org, name, uploadId, new[] { new Storage.Part(1, AppHost.Md5(data)), new Storage.Part(2, AppHost.Md5(data)) });
			Assert.Equal(new[] { "d/one.txt", "d/two.bin" }, Storage.FindFiles(AppHost.Org, name, "d/"));
			// Two 11-byte parts give 22 bytes, which read back as the text twice.
			Assert.Equal(22, Storage.GetLength(AppHost.Org, name, "d/two.bin"));
			Assert.Equal("remote fileremote file", new StreamReader(Storage.GetDownloadStream(AppHost.Org, name, "d/two.bin")).ReadToEnd());
			// Completing the upload takes it off the list of open uploads.
			Assert.Empty(Storage.GetUploads(AppHost.Org, name));
			Storage.DeleteFiles(AppHost.Org, name, new[] { "d/one.txt", "d/two.bin" });
			Assert.Empty(Storage.FindFiles(AppHost.Org, name, ""));
			using (var storage = Storage.GetStorage(AppHost.Org, name))
			{
				storage.Connect();
				// Deleting "" removes the profile's base folder itself, leaving the remote server
				// as it was before the test.
				storage.DeleteDirectory("");
				Assert.False(storage.DoesDirectoryExist(""));
			}
		}

		public void Dispose()
		{
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
		}

		HttpResponseMessage GetRange(string file, string range)
		{
			string path = "/api/v1/" + AppHost.Org + "/" + profile + "/" + file;
			string date = DateTime.UtcNow.ToString("ddd, d MMM yyyy HH:mm:ss K", System.Globalization.CultureInfo.InvariantCulture);
			var request = new HttpRequestMessage(HttpMethod.Get, "http://localhost" + path);
			request.Headers.Add("x-signature-date", date);
			request.Headers.TryAddWithoutValidation("Authorization", "v1:" + AppHost.Sign(Key, "GET", path, date, null));
			request.Headers.Range = RangeHeaderValue.Parse(range);
			// The controller builds its responses from the request, and Web API reads the
			// configuration for that from this request property.
			request.Properties["MS_HttpConfiguration"] = new HttpConfiguration();
			// Calling the controller directly skips routing, so the organization, profile and file
			// are passed as arguments. They must match the signed path.
			return new StorageV1Controller { Request = request }.Get(AppHost.Org, profile, file: file);
		}

		[Fact]
		public void RangeHeadersGiveThePartsAsked()
		{
			byte[] data = Encoding.ASCII.GetBytes("0123456789abcdefghij");
			Storage.UploadFile(AppHost.Org, profile, new MemoryStream(data), "r/data.txt", null);

			// Over the 20-byte text "0123456789abcdefghij", bytes=5-9 takes offsets 5 to 9
			// inclusive, which is "56789". Content-Range reports the total of 20.
			var response = GetRange("r/data.txt", "bytes=5-9");
			Assert.Equal(HttpStatusCode.PartialContent, response.StatusCode);
			Assert.Equal("56789", response.Content.ReadAsStringAsync().Result);
			Assert.Equal("bytes 5-9/20", response.Content.Headers.ContentRange.ToString());

			// bytes=-4 is a suffix range, the last four bytes "ghij"; bytes=15- runs from offset
			// 15 to the end, "fghij".
			Assert.Equal("ghij", GetRange("r/data.txt", "bytes=-4").Content.ReadAsStringAsync().Result);
			Assert.Equal("fghij", GetRange("r/data.txt", "bytes=15-").Content.ReadAsStringAsync().Result);

			// Two ranges in one request come back as multipart/byteranges, one part per range, in
			// the order asked.
			response = GetRange("r/data.txt", "bytes=0-1,18-19");
			Assert.Equal("multipart/byteranges", response.Content.Headers.ContentType.MediaType);
			var parts = response.Content.ReadAsMultipartAsync().Result.Contents;
			Assert.Equal(new[] { "01", "ij" }, parts.Select(p => p.ReadAsStringAsync().Result));

			// A missing file gives 404 even when a range header is present.
			Assert.Equal(HttpStatusCode.NotFound, GetRange("r/none.txt", "bytes=0-1").StatusCode);
		}

		static string Upload(string org, string profile, string uploadId, int part, byte[] data)
		{
			// UploadPart returns the part's ETag in Data. Upload passes the data's own MD5, so the
			// stored bytes are checked on arrival.
			return (string)Storage.UploadPart(org, profile, uploadId, part, new MemoryStream(data), AppHost.Md5(data)).Data;
		}

		[Fact]
		public void MultipartUploadIsAssembledInPartOrderAndChecked()
		{
			// a part of exactly one 4096-byte read block, one over it and a short last part, uploaded out of order
			byte[][] data = { Enumerable.Repeat((byte)'a', 4096).ToArray(), Enumerable.Range(0, 5000).Select(i => (byte)(i % 251)).ToArray(), new byte[] { 1, 2, 3 } };
			string uploadId = (string)Storage.InitUpload(AppHost.Org, profile, "m/whole.bin").Data;
			// Parts go up as 3, 1, 2, and the Part list keeps that order with each part's returned
			// ETag. CompleteUpload must therefore sort by part number itself.
			var parts = new[] { 3, 1, 2 }.Select(n => new Storage.Part(n, Upload(AppHost.Org, profile, uploadId, n, data[n - 1]))).ToArray();

			Error result = Storage.CompleteUpload(AppHost.Org, profile, uploadId, parts);
			byte[] whole = data.SelectMany(d => d).ToArray();
			Assert.Equal(AppHost.Md5(whole), result.Data);
			Assert.Equal(whole, File.ReadAllBytes(Path.Combine(folder, "m", "whole.bin")));
			// The uploads folder named by the upload id, which held the parts, is gone once
			// assembly succeeds.
			Assert.False(Directory.Exists(Path.Combine(folder, "uploads", uploadId)));

			// a part whose ETag is not the MD5 of what was stored stops the assembly
			uploadId = (string)Storage.InitUpload(AppHost.Org, profile, "m/bad.bin").Data;
			Upload(AppHost.Org, profile, uploadId, 1, data[2]);
			// Part 1 holds the 3-byte data[2] but is completed with the MD5 of data[0], which
			// gives ETagDoesNotMatch.
			var e = Assert.Throws<AttachmentException>(() => Storage.CompleteUpload(AppHost.Org, profile, uploadId, new[] { new Storage.Part(1, AppHost.Md5(data[0])) }));
			Assert.Equal(ErrorCode.ETagDoesNotMatch, e.Code);
			// Uploading data[2] with the MD5 of data[1] gives ContentCorrupted: the MD5 given with
			// a part is checked against the bytes received.
			Assert.Equal(ErrorCode.ContentCorrupted, Assert.Throws<AttachmentException>(() => Storage.UploadPart(AppHost.Org, profile, uploadId, 2, new MemoryStream(data[2]), AppHost.Md5(data[1]))).Code);
		}
	}
}
